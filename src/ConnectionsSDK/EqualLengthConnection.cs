/*
 * Managed handle over a native equal-length connection with two identifier slots, which are read
 * and written directly on the native object through CppPtr. The parameterless constructor owns its
 * native object, and Dispose deletes it. The pointer constructor, used by ConnectionFromPtr, only
 * borrows one.
 */
using System;
using Rhino.Geometry;

namespace ConnectionsUI.ConnectionsSDK
{
    class EqualLengthConnection : Connection
    {
        public EqualLengthConnection()
        {
            CppPtr = ConnectionNativeMethods.UnsafeNativeMethods.CreateEqualLengthConnection();
            CanDelete = true;
        }

        internal EqualLengthConnection(IntPtr ptr)
        {
            CppPtr = ptr;
            CanDelete = false;
        }

        public ConnectionObjectIdentifier IdentifierOne
        {
            get
            {
                // An untouched result comes back as Guid.Empty with an unset index, which is a
                // whole-object identifier.
                var id = Guid.Empty;
                var index = ComponentIndex.Unset;
                ConnectionNativeMethods.UnsafeNativeMethods.EqualLengthConnectionGetIdentifierOne(CppPtr, ref id, ref index);

                return new ConnectionObjectIdentifier(id, index);
            }
            set
            {
                // value is the setter's copy, so the by-ref ComponentIndex cannot alter the
                // caller's identifier.
                ConnectionNativeMethods.UnsafeNativeMethods.EqualLengthConnectionSetIdentifierOne(CppPtr, value.ObjectId, ref value.ComponentIndex);
            }
        }

        public ConnectionObjectIdentifier IdentifierTwo
        {
            get
            {
                var id = Guid.Empty;
                var index = ComponentIndex.Unset;
                ConnectionNativeMethods.UnsafeNativeMethods.EqualLengthConnectionGetIdentifierTwo(CppPtr, ref id, ref index);

                return new ConnectionObjectIdentifier(id, index);
            }
            set
            {
                ConnectionNativeMethods.UnsafeNativeMethods.EqualLengthConnectionSetIdentifierTwo(CppPtr, value.ObjectId, ref value.ComponentIndex);
            }
        }
    }
}
