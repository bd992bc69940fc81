/*
 * Managed handle over a native length connection that holds one object identifier and a target
 * length. Both are stored on the native object and reached through CppPtr. Ownership follows the
 * constructor used: Dispose deletes objects this wrapper created and leaves wrapped pointers
 * alone.
 */
using System;
using System.Runtime.InteropServices;
using Rhino.Geometry;

namespace ConnectionsUI.ConnectionsSDK
{
    class LengthConnection : Connection
    {
        public LengthConnection()
        {
            CppPtr = ConnectionNativeMethods.UnsafeNativeMethods.CreateLengthConnection();
            CanDelete = true;
        }

        internal LengthConnection(IntPtr ptr)
        {
            CppPtr = ptr;
            CanDelete = false;
        }

        public ConnectionObjectIdentifier Identifier
        {
            get
            {
                // These defaults are what the getter returns if the native call leaves them
                // unwritten.
                var id = Guid.Empty;
                var index = ComponentIndex.Unset;
                ConnectionNativeMethods.UnsafeNativeMethods.LengthConnectionGetObjectIdentifier(CppPtr, ref id, ref index);

                return new ConnectionObjectIdentifier(id, index);
            }
            set
            {
                // The setter's copy of the struct supplies the by-ref index, so the caller's value
                // is never modified.
                ConnectionNativeMethods.UnsafeNativeMethods.LengthConnectionSetObjectIdentifier(CppPtr, value.ObjectId, ref value.ComponentIndex);
            }
        }

        public double TargetLength
        {
            get
            {
                // Read from the native object on every access; nothing is cached.
                return ConnectionNativeMethods.UnsafeNativeMethods.LengthConnectionGetTargetLength(CppPtr);
            }
            set
            {
                ConnectionNativeMethods.UnsafeNativeMethods.LengthConnectionSetTargetLength(CppPtr, value);
            }
        }
    }
}
