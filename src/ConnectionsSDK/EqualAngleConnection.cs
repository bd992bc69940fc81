/*
 * Managed handle over a native equal-angle connection that holds four object identifiers: two for
 * angle one and two for angle two. Each property reads or writes one of those four slots on the
 * native object through CppPtr, with its own native getter and setter. The parameterless
 * constructor creates and owns a native object that Dispose frees. The pointer constructor wraps
 * one owned elsewhere.
 */
using System;
using Rhino.Geometry;

namespace ConnectionsUI.ConnectionsSDK
{
    class EqualAngleConnection : Connection
    {
        /// <summary>
        /// Used by Connections.ConnectionFromPtr; setting CanDelete to false leaves the native
        /// object to its owner.
        /// </summary>
        internal EqualAngleConnection(IntPtr ptr)
        {
            CppPtr = ptr;
            CanDelete = false;
        }

        /// <summary>
        /// Creates a new native object; setting CanDelete to true lets Dispose delete it.
        /// </summary>
        public EqualAngleConnection()
        {
            CppPtr = ConnectionNativeMethods.UnsafeNativeMethods.CreateEqualAngleConnection();
            CanDelete = true;
        }

        public ConnectionObjectIdentifier AngleOneIdentifierOne
        {
            get
            {
                // Guid.Empty and an unset index remain as the result if the native call does not
                // write them, giving an identifier with IsSubObject false.
                var id = Guid.Empty;
                var index = ComponentIndex.Unset;
                ConnectionNativeMethods.UnsafeNativeMethods.EqualAngleConnectionGetAngleOneIdentifierOne(CppPtr, ref id, ref index);

                return new ConnectionObjectIdentifier(id, index);
            }
            set
            {
                // The setter's value is a local copy, so passing its ComponentIndex by ref leaves
                // the caller's struct unchanged whatever the native side does with it.
                ConnectionNativeMethods.UnsafeNativeMethods.EqualAngleConnectionSetAngleOneIdentifierOne(CppPtr, value.ObjectId, ref value.ComponentIndex);
            }
        }

        public ConnectionObjectIdentifier AngleOneIdentifierTwo
        {
            get
            {
                var id = Guid.Empty;
                var index = ComponentIndex.Unset;
                ConnectionNativeMethods.UnsafeNativeMethods.EqualAngleConnectionGetAngleOneIdentifierTwo(CppPtr, ref id, ref index);

                return new ConnectionObjectIdentifier(id, index);
            }
            set
            {
                ConnectionNativeMethods.UnsafeNativeMethods.EqualAngleConnectionSetAngleOneIdentifierTwo(CppPtr, value.ObjectId, ref value.ComponentIndex);
            }
        }

        public ConnectionObjectIdentifier AngleTwoIdentifierOne
        {
            get
            {
                // Seeded the same way as the AngleOne slots, so an unwritten slot also reads as an
                // empty whole-object identifier.
                var id = Guid.Empty;
                var index = ComponentIndex.Unset;
                ConnectionNativeMethods.UnsafeNativeMethods.EqualAngleConnectionGetAngleTwoIdentifierOne(CppPtr, ref id, ref index);

                return new ConnectionObjectIdentifier(id, index);
            }
            set
            {
                ConnectionNativeMethods.UnsafeNativeMethods.EqualAngleConnectionSetAngleTwoIdentifierOne(CppPtr, value.ObjectId, ref value.ComponentIndex);
            }
        }

        public ConnectionObjectIdentifier AngleTwoIdentifierTwo
        {
            get
            {
                var id = Guid.Empty;
                var index = ComponentIndex.Unset;
                ConnectionNativeMethods.UnsafeNativeMethods.EqualAngleConnectionGetAngleTwoIdentifierTwo(CppPtr, ref id, ref index);

                return new ConnectionObjectIdentifier(id, index);
            }
            set
            {
                ConnectionNativeMethods.UnsafeNativeMethods.EqualAngleConnectionSetAngleTwoIdentifierTwo(CppPtr, value.ObjectId, ref value.ComponentIndex);
            }
        }
    }
}
