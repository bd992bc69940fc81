/*
 * Wraps a native anchor connection: the public constructor creates a new native object and marks
 * it deletable, the internal one wraps an existing pointer without that flag, and ObjectId reads
 * and writes natively.
 */
using System;

namespace ConnectionsUI.ConnectionsSDK
{
    internal class AnchorConnection : Connection
    {
        public AnchorConnection()
        {
            CppPtr = ConnectionNativeMethods.UnsafeNativeMethods.CreateAnchorConnection();
            CanDelete = true;
        }

        internal AnchorConnection(IntPtr ptr)
        {
            CppPtr = ptr;
            CanDelete = false;
        }

        public Guid ObjectId
        {
            get => ConnectionNativeMethods.UnsafeNativeMethods.AnchorConnectionGetObjectId(CppPtr);
            set => ConnectionNativeMethods.UnsafeNativeMethods.AnchorConnectionSetObjectId(CppPtr, value);
        }
    }
}
