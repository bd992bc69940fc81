/*
 * Managed handle over a native parallel connection between two identified objects. Both
 * identifiers are read from and written to the native object through CppPtr on each access.
 * Objects made with the parameterless constructor are owned and freed by Dispose; those wrapping a
 * given pointer are not.
 */
using System;
using Rhino.Geometry;

namespace ConnectionsUI.ConnectionsSDK
{
    class ParallelConnection : Connection
    {
        public ParallelConnection()
        {
            CppPtr = ConnectionNativeMethods.UnsafeNativeMethods.CreateParallelConnection();
            CanDelete = true;
        }

        internal ParallelConnection(IntPtr ptr)
        {
            CppPtr = ptr;
            CanDelete = false;
        }

        public ConnectionObjectIdentifier IdentifierOne
        {
            get
            {
                // Fallback values for when the native getter writes nothing: an empty id and an
                // unset index, so IsSubObject is false.
                var id = Guid.Empty;
                var index = ComponentIndex.Unset;

                ConnectionNativeMethods.UnsafeNativeMethods.ParallelConnectionGetIdentifierOne(CppPtr, ref id, ref index);
                return new ConnectionObjectIdentifier(id, index);
            }
            set
            {
                // The struct passed to the setter is a copy, so the by-ref component index does
                // not flow back to the caller.
                ConnectionNativeMethods.UnsafeNativeMethods.ParallelConnectionSetIdentifierOne(CppPtr, value.ObjectId,
                    ref value.ComponentIndex);
            }
        }

        public ConnectionObjectIdentifier IdentifierTwo
        {
            get
            {
                var id = Guid.Empty;
                var index = ComponentIndex.Unset;

                ConnectionNativeMethods.UnsafeNativeMethods.ParallelConnectionGetIdentifierTwo(CppPtr, ref id, ref index);
                return new ConnectionObjectIdentifier(id, index);
            }
            set
            {
                ConnectionNativeMethods.UnsafeNativeMethods.ParallelConnectionSetIdentifierTwo(CppPtr, value.ObjectId,
                    ref value.ComponentIndex);
            }
        }
    }
}
