/*
 * Managed wrappers over a native connection store. Connection is the common base for typed
 * connection handles: every property calls the native library through CppPtr, and CanDelete
 * records whether Dispose may free that native object. ConnectionObjectIdentifier names an object
 * by id plus an optional component index. Connections wraps a document's native connection list.
 * It enumerates the list by turning each native pointer into a typed wrapper through
 * ConnectionFromPtr, passes connections in through Add and triggers the solver through Solve.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rhino;
using Rhino.Runtime.InteropWrappers;

namespace ConnectionsUI.ConnectionsSDK
{
    /// <summary>
    /// Derived classes set CppPtr and CanDelete in their constructors. Until then, the protected
    /// constructor leaves CppPtr at IntPtr.Zero.
    /// </summary>
    public abstract class Connection : CppBase, IDisposable
    {
        public bool CanDelete { get; set; }
        public bool Disposed { get; set; }

        /// <summary>
        /// Read from the native object on each access; Connections.FromId matches on this value.
        /// </summary>
        public Guid Id => ConnectionNativeMethods.UnsafeNativeMethods.ConnectionId(CppPtr);

        public string Name
        {
            get
            {
                // The native call writes the name into the wrapper's buffer, and the using block
                // frees that buffer after the string is copied out.
                using (var sw = new StringWrapper())
                {
                    ConnectionNativeMethods.UnsafeNativeMethods.ConnectionName(CppPtr, sw.NonConstPointer);

                    return sw.ToString();
                }
            }
            set
            {
                // The managed string is copied into a native buffer for the call, and that buffer
                // is freed when the using block ends.
                using (var sw = new StringWrapper(value))
                {
                    ConnectionNativeMethods.UnsafeNativeMethods.ConnectionSetName(CppPtr, sw.NonConstPointer);
                }
            }
        }

        public ConnectionObjectIdentifier[] AssociatedIdentifiers
        {
            get
            {
                // The native call fills a temporary native array, which is copied into a managed
                // array and then freed at the end of the using block. The returned array therefore
                // does not depend on native memory.
                using (var identifierArray = new SimpleConnectionObjectIdentifierArray())
                {
                    ConnectionNativeMethods.UnsafeNativeMethods.ConnectionGetAssociatedObjects(CppPtr, identifierArray.CppPtr);

                    return identifierArray.ToArray();
                }
            }
        }

        public bool SupportsWidget => ConnectionNativeMethods.UnsafeNativeMethods.ConnectionSupportsWidget(CppPtr);
        public void ShowWidget()
        {
            ConnectionNativeMethods.UnsafeNativeMethods.ConnectionShowWidget(CppPtr);
        }

        public Guid TypeId => ConnectionNativeMethods.UnsafeNativeMethods.ConnectionTypeId(CppPtr);

        public string TypeName
        {
            get
            {
                using (var sw = new StringWrapper())
                {
                    ConnectionNativeMethods.UnsafeNativeMethods.ConnectionTypeName(CppPtr, sw.NonConstPointer);

                    return sw.ToString();
                }
            }
        }

        /// <summary>
        /// Reads the serial number of the document the native connection is associated with,
        /// straight from the native object.
        /// </summary>
        public uint DocSerialNumber => ConnectionNativeMethods.UnsafeNativeMethods.ConnectionDocAssociation(CppPtr);

        public System.Drawing.Bitmap GetIcon(System.Drawing.Size size)
        {
            var ptr = ConnectionNativeMethods.UnsafeNativeMethods.ConnectionGetIcon(CppPtr, size.Width, size.Height);
            // A zero pointer means no icon, so the method returns null and callers must check for
            // it.
            if (ptr != IntPtr.Zero)
            {
                return RhinoDib.ToBitmap(ptr, true);
            }

            return null;
        }

        public void Dispose()
        {
            // Only owned objects that are not yet freed are deleted. A second call, or any call on
            // a borrowed wrapper, does nothing. After deletion CppPtr is reset to zero and
            // Disposed is set.
            if (CanDelete && !Disposed)
            {
                ConnectionNativeMethods.UnsafeNativeMethods.DeleteConnection(CppPtr);
                CppPtr = IntPtr.Zero;
                Disposed = true;
            }
        }

        public IntPtr CppPtr { get; set; } = IntPtr.Zero;

        protected Connection()
        {
        }
    }

    public struct ConnectionObjectIdentifier
    {
        public Guid ObjectId;
        public Rhino.Geometry.ComponentIndex ComponentIndex;

        public ConnectionObjectIdentifier(Guid objectId, Rhino.Geometry.ComponentIndex componentIndex)
        {
            ObjectId = objectId;
            ComponentIndex = componentIndex;
        }

        /// <summary>
        /// True when the identifier points at a component of the object rather than the whole
        /// object; ComponentIndex.Unset gives false.
        /// </summary>
        public bool IsSubObject => !ComponentIndex.IsUnset();
    }

    public class Connections : CppBase, IDisposable, IEnumerable<Connection>
    {
        public Connections(RhinoDoc doc)
        {
            // With a null document, CppPtr stays IntPtr.Zero and no native lookup is made.
            if (doc != null)
            {
                CppPtr = ConnectionNativeMethods.UnsafeNativeMethods.FromDoc(doc.RuntimeSerialNumber);
            }
        }

        /// <summary>
        /// Wraps a pointer handed in from native callbacks, as ConnectionsEventArgs does.
        /// </summary>
        internal Connections(IntPtr ptr)
        {
            CppPtr = ptr;
        }

        public Connections(uint docRuntimeSerialNumber)
        {
            CppPtr = ConnectionNativeMethods.UnsafeNativeMethods.FromDoc(docRuntimeSerialNumber);
        }

        public IntPtr CppPtr { get; set; }

        /// <summary>
        /// Always returns false and the setter ignores values, so this wrapper never claims
        /// ownership of the document's native list.
        /// </summary>
        public bool CanDelete
        {
            get => false;
            set { }
        }

        //Begin constant IDs.
        public static readonly Guid AngleConnectionId = new Guid("CD4BBE35-8C28-4AC4-B560-9630CBCD3928");
        public static readonly Guid LengthConnectionId = new Guid("C9F91DF8-B2C4-41C7-BA98-9BE1D6067259");
        public static readonly Guid AnchorConnectionId = new Guid("8AE0DDFE-9A52-486F-82DA-CCB02CCC2873");
        public static readonly Guid EqualLengthConnectionId = new Guid("47961ACC-2FC3-44C2-BA34-2F061968DAEB");
        public static readonly Guid EqualAngleConnectionId = new Guid("D94AA751-ECC5-4E73-B592-488CE6E58AEE");
        public static readonly Guid TangentArcConnectionId = new Guid("E0543DF1-53EF-41BF-9B8B-F9F5EAB1C163");
        public static readonly Guid CollinearConnectionId = new Guid("2BB7A223-0D62-48F9-B9BC-1ACC487E9E28");
        public static readonly Guid LengthRatioConnectionId = new Guid("9538963F-A0C1-4468-9D95-0979E9550A2E");
        public static readonly Guid ParallelConnectionId = new Guid("883160BD-7F9B-4C98-ADE5-8FE2A2ACD36E");
        public static readonly Guid PerpendicularConnectionId = new Guid("CF5F7865-9E77-4458-AC64-84ABA46B5B89");
        public static readonly Guid OnLineConnectionId = new Guid("F7C6E72A-0373-4145-B1EC-268FFEDCC5B6");
        //End constant IDs.

        public bool Disposed { get; set; }

        /// <summary>
        /// Fetched from the native list on each access. Solve passes this number rather than the
        /// pointer, so solving works per document.
        /// </summary>
        public uint DocSerialNumber => ConnectionNativeMethods.UnsafeNativeMethods.ConnectionsDocSerialNumber(CppPtr);

        /// <summary>
        /// A linear scan over a fresh enumeration. It returns the first wrapper whose Id matches,
        /// or null when none matches or when the match has a type ConnectionFromPtr does not
        /// recognise.
        /// </summary>
        public Connection FromId(Guid id)
        {
            foreach (var connection in this)
            {
                if (connection.Id == id)
                {
                    return connection;
                }
            }

            return null;
        }

        public void Add(Connection connection)
        {
            // The native call receives the wrapper's pointer. The wrapper keeps its own CanDelete,
            // so an owned wrapper is still freed only by its own Dispose.
            ConnectionNativeMethods.UnsafeNativeMethods.AddConnectionCopy(CppPtr, connection.CppPtr);
        }

        public void Remove(Guid connectionId)
        {
            // Removal is keyed by connection Id, not by wrapper; the native side decides what an
            // unknown id does.
            ConnectionNativeMethods.UnsafeNativeMethods.ConnectionsRemoveConnection(CppPtr, connectionId);
        }

        public void Dispose()
        {
            // Only sets the flag; no native memory is freed, which matches CanDelete always being
            // false.
            Disposed = true;
        }

        public IEnumerator<Connection> GetEnumerator()
        {
            // The count is read once, so the loop covers the list as it stood at the start. Each
            // step fetches the pointer at index i anew.
            var numConnections = ConnectionNativeMethods.UnsafeNativeMethods.CountConnections(CppPtr);
            for (var i = 0; i < numConnections; i++)
            {
                var connectionPtr = ConnectionNativeMethods.UnsafeNativeMethods.ConnectionsConnectionAtIndex(CppPtr, i);
                // Zero pointers are skipped, and so are types that ConnectionFromPtr does not
                // recognise. The number of connections yielded can therefore be lower than
                // numConnections.
                if (connectionPtr != IntPtr.Zero)
                {
                    // Each enumeration builds new wrapper objects, so compare connections by Id
                    // rather than by reference.
                    var connection = ConnectionFromPtr(connectionPtr);

                    if (connection != null)
                    {
                        yield return connection;
                    }
                }
            }
        }

        public bool Solve()
        {
            // Returns the native solver's bool for this list's document.
            return ConnectionNativeMethods.UnsafeNativeMethods.SolverSolveConnections(DocSerialNumber);
        }

        /// <summary>
        /// Picks the wrapper class by comparing the native TypeId against the eleven constant ids
        /// above, in order. An id outside those eleven yields null, so adding a type needs both a
        /// new constant and a new branch here.
        /// </summary>
        public static Connection ConnectionFromPtr(IntPtr ptr)
        {
            var typeId = ConnectionNativeMethods.UnsafeNativeMethods.ConnectionTypeId(ptr);

            if (typeId == LengthConnectionId)
            {
                return new LengthConnection(ptr);
            }

            if (typeId == AngleConnectionId)
            {
                return new AngleConnection(ptr);
            }

            if (typeId == AnchorConnectionId)
            {
                return new AnchorConnection(ptr);
            }

            if (typeId == EqualLengthConnectionId)
            {
                return new EqualLengthConnection(ptr);
            }

            if (typeId == EqualAngleConnectionId)
            {
                return new EqualAngleConnection(ptr);
            }

            if (typeId == TangentArcConnectionId)
            {
                return new TangentArcConnection(ptr);
            }

            if (typeId == CollinearConnectionId)
            {
                return new CollinearConnection(ptr);
            }

            if (typeId == LengthRatioConnectionId)
            {
                return new LengthRatioConnection(ptr);
            }

            if (typeId == ParallelConnectionId)
            {
                return new ParallelConnection(ptr);
            }

            if (typeId == PerpendicularConnectionId)
            {
                return new PerpendicularConnection(ptr);
            }

            if (typeId == OnLineConnectionId)
            {
                return new OnLineConnection(ptr);
            }

            return null;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
