/*
 * Managed handle over a native angle connection that holds two object identifiers and a target
 * angle. Each property forwards straight to a native getter or setter through CppPtr, so nothing
 * is cached on the managed side. The public constructor creates and owns a new native object,
 * which Dispose frees. The internal constructor wraps a pointer owned elsewhere, as
 * Connections.ConnectionFromPtr builds it.
 */
using System;
using System.Runtime.InteropServices;
using Rhino.Geometry;

namespace ConnectionsUI.ConnectionsSDK
{
    class AngleConnection : Connection
    {
        /// <summary>
        /// Creates the native object; setting CanDelete to true makes Connection.Dispose delete it.
        /// </summary>
        public AngleConnection()
        {
            CppPtr = ConnectionNativeMethods.UnsafeNativeMethods.CreateAngleConnection();
            CanDelete = true;
        }

        /// <summary>
        /// Wraps an existing native object; setting CanDelete to false keeps Dispose from deleting
        /// memory this wrapper did not create.
        /// </summary>
        internal AngleConnection(IntPtr ptr)
        {
            CppPtr = ptr;
            CanDelete = false;
        }

        public ConnectionObjectIdentifier IdentifierOne
        {
            get
            {
                // The seeds are Guid.Empty and an unset index. If the native call leaves them
                // untouched, the result has IsSubObject false.
                var id = Guid.Empty;
                var index = ComponentIndex.Unset;
                ConnectionNativeMethods.UnsafeNativeMethods.AngleConnectionGetIdentifierOne(CppPtr, ref id, ref index);

                return new ConnectionObjectIdentifier(id, index);
            }
            set
            {
                // value is the setter's own copy of the struct, so passing its ComponentIndex by
                // ref cannot change the caller's identifier.
                ConnectionNativeMethods.UnsafeNativeMethods.AngleConnectionSetIdentifierOne(CppPtr, value.ObjectId, ref value.ComponentIndex);
            }
        }

        public ConnectionObjectIdentifier IdentifierTwo
        {
            get
            {
                var id = Guid.Empty;
                var index = ComponentIndex.Unset;
                ConnectionNativeMethods.UnsafeNativeMethods.AngleConnectionGetIdentifierTwo(CppPtr, ref id, ref index);

                return new ConnectionObjectIdentifier(id, index);
            }
            set
            {
                ConnectionNativeMethods.UnsafeNativeMethods.AngleConnectionSetIdentifierTwo(CppPtr, value.ObjectId, ref value.ComponentIndex);
            }
        }

        public double TargetAngle
        {
            get
            {
                // Read from the native object on every access; the managed side does no range
                // check or conversion.
                return ConnectionNativeMethods.UnsafeNativeMethods.AngleConnectionGetTargetAngle(CppPtr);
            }
            set
            {
                ConnectionNativeMethods.UnsafeNativeMethods.AngleConnectionSetTargetAngle(CppPtr, value);
            }
        }

    }
}
