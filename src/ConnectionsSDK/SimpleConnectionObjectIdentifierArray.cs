/*
 * Temporary native array of object identifiers. The constructor allocates it and native code fills
 * it. ToArray copies each entry into a managed ConnectionObjectIdentifier[], and Dispose frees the
 * native array. Connection.AssociatedIdentifiers uses it inside a using block.
 */
using System;
using System.Runtime.InteropServices;
using Rhino.Geometry;

namespace ConnectionsUI.ConnectionsSDK
{
    class SimpleConnectionObjectIdentifierArray : CppBase, IDisposable
    {
        public IntPtr CppPtr { get; set; } = IntPtr.Zero;

        public bool CanDelete { get; set; } = true;

        public SimpleConnectionObjectIdentifierArray()
        {
            CppPtr = ConnectionNativeMethods.UnsafeNativeMethods.NewIdentifierArray();
        }

        public int Count => ConnectionNativeMethods.UnsafeNativeMethods.IdentifierArrayCount(CppPtr);

        public ConnectionObjectIdentifier[] ToArray()
        {
            // The managed array is sized from Count, and Count is queried again through a native
            // call on each loop test.
            var result = new ConnectionObjectIdentifier[Count];

            for (int i = 0; i < Count; i++)
            {
                var id = Guid.Empty;
                var index = ComponentIndex.Unset;

                ConnectionNativeMethods.UnsafeNativeMethods.IdentifierArrayAt(CppPtr, i, ref id, ref index);

                result[i] = new ConnectionObjectIdentifier(id, index);
            }

            return result;
        }

        public bool Disposed { get; set; }

        public void Dispose()
        {
            // Frees the array once; later calls do nothing. CanDelete defaults to true, so a new
            // instance owns its array.
            if (!Disposed && CanDelete)
            {
                ConnectionNativeMethods.UnsafeNativeMethods.DeleteIdentifierArray(CppPtr);
                CppPtr = IntPtr.Zero;
                Disposed = true;
            }
        }
    }
}
