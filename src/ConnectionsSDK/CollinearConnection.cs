/*
 * Managed handle over a native collinear connection that links two identified objects. Both
 * identifier properties read and write the native object directly through CppPtr. The
 * parameterless constructor owns its native object, and the pointer constructor only borrows one.
 */
using System;
using Rhino.Geometry;

namespace ConnectionsUI.ConnectionsSDK
{
    class CollinearConnection : Connection
    {
        public CollinearConnection()
        {
            CppPtr = ConnectionNativeMethods.UnsafeNativeMethods.CreateCollinearConnection();
            CanDelete = true;
        }

        /// <summary>
        /// Unlike its sibling types, this pointer constructor is public. It still only borrows:
        /// CanDelete false leaves the native object alone on Dispose.
        /// </summary>
        public CollinearConnection(IntPtr ptr)
        {
            CppPtr = ptr;
            CanDelete = false;
        }


        public ConnectionObjectIdentifier IdentifierOne
        {
            get
            {
                // Starting from Guid.Empty and an unset index means an untouched result reads as
                // an empty, whole-object identifier.
                var id = Guid.Empty;
                var index = ComponentIndex.Unset;
                ConnectionNativeMethods.UnsafeNativeMethods.CollinearConnectionGetIdentifierOne(CppPtr, ref id, ref index);

                return new ConnectionObjectIdentifier(id, index);
            }
            set
            {
                // The setter works on its own copy of the struct, so the by-ref ComponentIndex
                // cannot flow back to the caller.
                ConnectionNativeMethods.UnsafeNativeMethods.CollinearConnectionSetIdentifierOne(CppPtr, value.ObjectId, ref value.ComponentIndex);
            }
        }

        public ConnectionObjectIdentifier IdentifierTwo
        {
            get
            {
                var id = Guid.Empty;
                var index = ComponentIndex.Unset;
                ConnectionNativeMethods.UnsafeNativeMethods.CollinearConnectionGetIdentifierTwo(CppPtr, ref id, ref index);

                return new ConnectionObjectIdentifier(id, index);
            }
            set
            {
                ConnectionNativeMethods.UnsafeNativeMethods.CollinearConnectionSetIdentifierTwo(CppPtr, value.ObjectId, ref value.ComponentIndex);
            }
        }
    }
}
