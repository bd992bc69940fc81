/*
 * Managed handle over a native tangent-arc connection that references three objects: two line
 * identifiers and one arc identifier. Each property reads or writes its slot on the native object
 * through CppPtr, with nothing stored on the managed side. An object made by the parameterless
 * constructor is owned and freed by Dispose. One wrapping a given pointer is borrowed and left
 * alone.
 */
using System;
using Rhino.Geometry;

namespace ConnectionsUI.ConnectionsSDK
{
    class TangentArcConnection : Connection
    {
        /// <summary>
        /// Creates a new native object; setting CanDelete to true lets Dispose delete it later.
        /// </summary>
        public TangentArcConnection()
        {
            CppPtr = ConnectionNativeMethods.UnsafeNativeMethods.CreateTangentArcConnection();
            CanDelete = true;
        }

        /// <summary>
        /// Called by ConnectionFromPtr for native connections whose type id equals
        /// TangentArcConnectionId.
        /// </summary>
        internal TangentArcConnection(IntPtr ptr)
        {
            CppPtr = ptr;
            CanDelete = false;
        }

        public ConnectionObjectIdentifier LineOneIdentifier
        {
            get
            {
                // An empty id and an unset index are returned as they are when the native call
                // does not write them, so the identifier names no object.
                var lineOneId = Guid.Empty;
                var lineOneIndex = ComponentIndex.Unset;
                ConnectionNativeMethods.UnsafeNativeMethods.TangentArcConnectionGetLineOneIdentifier(CppPtr, ref lineOneId,
                    ref lineOneIndex);
                return new ConnectionObjectIdentifier(lineOneId, lineOneIndex);
            }
            set
            {
                // value is the setter's copy of the struct, so the native call cannot change the
                // caller's identifier through the by-ref index.
                ConnectionNativeMethods.UnsafeNativeMethods.TangentArcConnectionSetLineOneIdentifier(CppPtr, value.ObjectId,
                    ref value.ComponentIndex);
            }
        }

        public ConnectionObjectIdentifier LineTwoIdentifier
        {
            get
            {
                var lineTwoId = Guid.Empty;
                var lineTwoIndex = ComponentIndex.Unset;
                ConnectionNativeMethods.UnsafeNativeMethods.TangentArcConnectionGetLineTwoIdentifier(CppPtr, ref lineTwoId,
                    ref lineTwoIndex);
                return new ConnectionObjectIdentifier(lineTwoId, lineTwoIndex);
            }
            set
            {
                ConnectionNativeMethods.UnsafeNativeMethods.TangentArcConnectionSetLineTwoIdentifier(CppPtr, value.ObjectId,
                    ref value.ComponentIndex);
            }
        }

        /// <summary>
        /// Uses its own pair of native calls, distinct from the two line slots.
        /// </summary>
        public ConnectionObjectIdentifier ArcIdentifier
        {
            get
            {
                var arcId = Guid.Empty;
                var arcIndex = ComponentIndex.Unset;
                ConnectionNativeMethods.UnsafeNativeMethods.TangentArcConnectionGetArcIdentifier(CppPtr, ref arcId, ref arcIndex);
                return new ConnectionObjectIdentifier(arcId, arcIndex);
            }
            set
            {
                ConnectionNativeMethods.UnsafeNativeMethods.TangentArcConnectionSetArcIdentifier(CppPtr, value.ObjectId,
                    ref value.ComponentIndex);
            }
        }
    }
}
