/*
 * Managed handle over a native on-line connection that holds one object identifier and a Line.
 * Both are kept on the native object and reached through CppPtr. The parameterless constructor
 * owns its native object, and the pointer constructor borrows one.
 */
using System;
using Rhino.Geometry;

namespace ConnectionsUI.ConnectionsSDK
{
    class OnLineConnection : Connection
    {
        public OnLineConnection()
        {
            CppPtr = ConnectionNativeMethods.UnsafeNativeMethods.CreateOnLineConnection();
            CanDelete = true;
        }

        internal OnLineConnection(IntPtr ptr)
        {
            CppPtr = ptr;
            CanDelete = false;
        }
        public ConnectionObjectIdentifier Identifier
        {
            get
            {
                var id = Guid.Empty;
                var index = ComponentIndex.Unset;
                // An identifier the native call leaves unwritten comes back as Guid.Empty with an
                // unset index.
                ConnectionNativeMethods.UnsafeNativeMethods.OnLineConnectionGetIdentifier(CppPtr, ref id, ref index);

                return new ConnectionObjectIdentifier(id, index);
            }
            set
            {
                ConnectionNativeMethods.UnsafeNativeMethods.OnLineConnectionSetIdentifier(CppPtr, value.ObjectId,
                    ref value.ComponentIndex);
            }
        }

        public Line Line
        {
            get
            {
                // Starting from Line.Unset means the caller gets an unset line if the native call
                // writes nothing.
                var res = Line.Unset;
                ConnectionNativeMethods.UnsafeNativeMethods.OnLineConnectionGetLine(CppPtr, ref res);
                return res;
            }
            set
            {
                // value is the setter's copy of the Line struct, so the by-ref pass never changes
                // the caller's line.
                ConnectionNativeMethods.UnsafeNativeMethods.OnLineConnectionSetLine(CppPtr, ref value);
            }
        }
    }
}
