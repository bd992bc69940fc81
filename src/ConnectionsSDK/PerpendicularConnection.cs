/*
 * Managed handle over a native perpendicular connection between two identified objects. Each
 * identifier is fetched from or stored on the native object through CppPtr rather than kept in
 * managed fields. The parameterless constructor creates an owned object that Dispose deletes. The
 * pointer constructor borrows one, as ConnectionFromPtr uses it.
 */
using System;
using Rhino.Geometry;

namespace ConnectionsUI.ConnectionsSDK
{
    class PerpendicularConnection : Connection
    {
        public PerpendicularConnection()
        {
            CppPtr = ConnectionNativeMethods.UnsafeNativeMethods.CreatePerpendicularConnection();
            CanDelete = true;
        }

        /// <summary>
        /// Setting CanDelete to false keeps Dispose from freeing a native object this wrapper did
        /// not create.
        /// </summary>
        internal PerpendicularConnection(IntPtr ptr)
        {
            CppPtr = ptr;
            CanDelete = false;
        }

        public ConnectionObjectIdentifier IdentifierOne
        {
            get
            {
                // If the native getter leaves these unwritten, the identifier comes back empty
                // with IsSubObject false.
                var id = Guid.Empty;
                var index = ComponentIndex.Unset;
                ConnectionNativeMethods.UnsafeNativeMethods.PerpendicularConnectionGetIdentifierOne(CppPtr, ref id, ref index);

                return new ConnectionObjectIdentifier(id, index);
            }
            set
            {
                // Works on the setter's copy of the struct, so the caller's ComponentIndex is
                // unaffected by the by-ref pass.
                ConnectionNativeMethods.UnsafeNativeMethods.PerpendicularConnectionSetIdentifierOne(CppPtr, value.ObjectId,
                    ref value.ComponentIndex);
            }
        }

        public ConnectionObjectIdentifier IdentifierTwo
        {
            get
            {
                var id = Guid.Empty;
                var index = ComponentIndex.Unset;
                ConnectionNativeMethods.UnsafeNativeMethods.PerpendicularConnectionGetIdentifierTwo(CppPtr, ref id, ref index);

                return new ConnectionObjectIdentifier(id, index);
            }
            set
            {
                ConnectionNativeMethods.UnsafeNativeMethods.PerpendicularConnectionSetIdentifierTwo(CppPtr, value.ObjectId,
                    ref value.ComponentIndex);
            }
        }
    }
}
