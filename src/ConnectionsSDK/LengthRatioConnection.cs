/*
 * Managed handle over a native length-ratio connection that links two identified objects with a
 * ratio value. Every property is a direct native get or set through CppPtr, so reading right after
 * writing returns whatever the native side stored. The parameterless constructor creates and owns
 * a native object for Dispose to free. The pointer constructor borrows one.
 */
using System;
using Rhino.Geometry;

namespace ConnectionsUI.ConnectionsSDK
{
    class LengthRatioConnection : Connection
    {
        public LengthRatioConnection()
        {
            CppPtr = ConnectionNativeMethods.UnsafeNativeMethods.CreateLengthRatioConnection();
            CanDelete = true;
        }

        internal LengthRatioConnection(IntPtr ptr)
        {
            CppPtr = ptr;
            CanDelete = false;
        }

        public ConnectionObjectIdentifier IdentifierOne
        {
            get
            {
                // Guid.Empty and an unset index become the result if the native call does not fill
                // them.
                var id = Guid.Empty;
                var index = ComponentIndex.Unset;
                ConnectionNativeMethods.UnsafeNativeMethods.LengthRatioConnectionGetIdentifierOne(CppPtr, ref id, ref index);
                return new ConnectionObjectIdentifier(id, index);
            }
            set
            {
                // The id is sent by value and the component index by ref, both from the setter's
                // own copy of the struct.
                ConnectionNativeMethods.UnsafeNativeMethods.LengthRatioConnectionSetIdentifierOne(CppPtr, value.ObjectId,
                    ref value.ComponentIndex);
            }
        }

        public ConnectionObjectIdentifier IdentifierTwo
        {
            get
            {
                var id = Guid.Empty;
                var index = ComponentIndex.Unset;
                ConnectionNativeMethods.UnsafeNativeMethods.LengthRatioConnectionGetIdentifierTwo(CppPtr, ref id, ref index);
                return new ConnectionObjectIdentifier(id, index);
            }
            set
            {
                ConnectionNativeMethods.UnsafeNativeMethods.LengthRatioConnectionSetIdentifierTwo(CppPtr, value.ObjectId,
                    ref value.ComponentIndex);
            }
        }

        public double Ratio
        {
            get
            {
                // The managed side does no validation, so a zero or negative ratio is passed
                // through unchanged.
                return ConnectionNativeMethods.UnsafeNativeMethods.LengthRatioConnectionGetLengthRatio(CppPtr);
            }
            set
            {
                ConnectionNativeMethods.UnsafeNativeMethods.LengthRatioConnectionSetLengthRatio(CppPtr, value);
            }
        }
    }
}
