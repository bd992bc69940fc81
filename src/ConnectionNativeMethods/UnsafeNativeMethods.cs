/*
 * Declares the P/Invoke entry points into the native Connections.rhp library. They cover a
 * document's connection collection, connection objects of several kinds with typed getters and
 * setters, a solver, tangent-arc geometry helpers and native identifier arrays. Native objects
 * cross the boundary as IntPtr handles: a collection is looked up from a document serial number,
 * and connections come from the Create functions or from the collection by index. Each referenced
 * piece of geometry is passed as an object Guid plus a ComponentIndex, and reads fill these
 * through ref parameters. Change notifications flow back into managed code through delegates
 * registered with SetEventWatcherHooks.
 */
using System;
using System.Runtime.InteropServices;
using Rhino;
using g=Rhino.Geometry;

namespace ConnectionNativeMethods
{
  /// <summary>
  /// Every extern here uses the Cdecl convention and the library named by Import.lib, so each name
  /// and signature must match an export of that library exactly. A mismatch fails at the first call
  /// rather than at load time.
  /// </summary>
  class UnsafeNativeMethods
  {
    #region connections
    /// <summary>
    /// Looks up a document's native connection collection by the document's runtime serial number,
    /// a uint as on RhinoDoc. The returned pointer is the Connections argument the collection-level
    /// calls below expect.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern IntPtr FromDoc(uint docSerialNumber);

    /// <summary>
    /// Both arguments are native handles: the collection from FromDoc and a connection from a
    /// Create function or from ConnectionsConnectionAtIndex.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void AddConnectionCopy(IntPtr Connections,
      IntPtr Connection);

    /// <summary>
    /// Gives the upper bound for ConnectionsConnectionAtIndex. With a count of 3, the indices to
    /// pass are 0, 1 and 2.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern int CountConnections(IntPtr Connections);

    /// <summary>
    /// Returns a native connection handle that can be passed to any Connection-prefixed function
    /// below.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern IntPtr ConnectionsConnectionAtIndex(IntPtr Connections,
      int Index);

    /// <summary>
    /// Returns the serial number of the document that owns the collection, the same kind of value
    /// FromDoc takes, so a caller can go from a collection handle back to its document.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern uint ConnectionsDocSerialNumber(IntPtr Connections);

    /// <summary>
    /// The bool is marshalled as one byte (U1) to match a one-byte native bool; the default
    /// four-byte BOOL marshalling would read bytes the native side never set. The connection is
    /// named by the Guid that ConnectionId returns.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool ConnectionsRemoveConnection(IntPtr Connections,
      Guid ConnectionId);

    /// <summary>
    /// The Guid comes back by value and is the key used to remove the connection from its
    /// collection.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern Guid ConnectionId(IntPtr Connection);

    /// <summary>
    /// The type id tells which kind of connection a handle holds, and so which typed getters and
    /// setters below apply to it.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern Guid ConnectionTypeId(IntPtr Connection);

    /// <summary>
    /// Returns a uint, the same type as the document serial numbers used by FromDoc and
    /// ConnectionsDocSerialNumber.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern uint ConnectionDocAssociation(IntPtr Connection);

    /// <summary>
    /// After this call the handle must not be passed to any other function here.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void DeleteConnection(IntPtr Connection);

    /// <summary>
    /// The name is not marshalled as a managed string. The caller passes a native string handle in
    /// NameOut and reads the text from it after the call.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void ConnectionName(IntPtr Connection, IntPtr NameOut);

    /// <summary>
    /// Like ConnectionName, this takes a native string handle, so the caller builds that native
    /// string before the call.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void ConnectionSetName(IntPtr Connection, IntPtr Name);

    /// <summary>
    /// Fills an array created by NewIdentifierArray. The caller then reads it with
    /// IdentifierArrayCount and IdentifierArrayAt and releases it with DeleteIdentifierArray.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void ConnectionGetAssociatedObjects(IntPtr Connection,
      IntPtr Identifiers);

    /// <summary>
    /// One-byte bool, as for ConnectionsRemoveConnection. It tells whether ConnectionShowWidget has
    /// anything to show for this connection.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool ConnectionSupportsWidget(IntPtr Connection);

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void ConnectionShowWidget(IntPtr Connection);

    /// <summary>
    /// Uses the same native-string-handle pattern as ConnectionName, with TypeNameOut read after
    /// the call.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void ConnectionTypeName(IntPtr Connection,
      IntPtr TypeNameOut);

    /// <summary>
    /// The requested width and height are passed straight through, and the result is a raw native
    /// pointer that the caller must turn into an image itself.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern IntPtr ConnectionGetIcon(IntPtr Connection,
      int width, int height);

    /// <summary>
    /// Each Create function returns a handle to a new native connection of one kind. Only the
    /// getters and setters with the matching name prefix, plus the generic Connection functions,
    /// should be used on that handle.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern IntPtr CreateLengthConnection();

    /// <summary>
    /// The ref parameters make the marshaller pass the addresses of the caller's Guid and
    /// ComponentIndex so native code can write into them. C# requires both to be initialised before
    /// the call.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void LengthConnectionGetObjectIdentifier(IntPtr Connection,
      ref Guid ObjectIdOut, ref g.ComponentIndex ComponentIndexOut);

    /// <summary>
    /// The Guid goes by value, but the ComponentIndex goes by ref, so native code receives its
    /// address even though it is an input.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void LengthConnectionSetObjectIdentifier(IntPtr Connection,
      Guid ObjectId, ref g.ComponentIndex ComponentIndex);

    /// <summary>
    /// The target length is a plain double, read and written by the getter and setter pair.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern double LengthConnectionGetTargetLength(IntPtr Connection);

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void LengthConnectionSetTargetLength(IntPtr Connection,
      double Length);

    /// <summary>
    /// An angle connection refers to two pieces of geometry, read and written as IdentifierOne and
    /// IdentifierTwo, plus a target angle.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern IntPtr CreateAngleConnection();

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void AngleConnectionGetIdentifierOne(IntPtr Connection,
      ref Guid ObjectIdOut, ref g.ComponentIndex ComponentIndexOut);

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void AngleConnectionSetIdentifierOne(IntPtr Connection,
      Guid ObjectId, ref g.ComponentIndex ComponentIndex);

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void AngleConnectionGetIdentifierTwo(IntPtr Connection,
      ref Guid ObjectIdOut, ref g.ComponentIndex ComponentIndexOut);

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void AngleConnectionSetIdentifierTwo(IntPtr Connection,
      Guid ObjectId, ref g.ComponentIndex ComponentIndex);

    /// <summary>
    /// The target angle is a plain double, paired with AngleConnectionSetTargetAngle.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern double AngleConnectionGetTargetAngle(IntPtr Connection);

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void AngleConnectionSetTargetAngle(IntPtr Connection,
      double Angle);

    /// <summary>
    /// An anchor connection stores only an object Guid with no ComponentIndex, so it refers to a
    /// whole object rather than a sub-part.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern IntPtr CreateAnchorConnection();

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern Guid AnchorConnectionGetObjectId(IntPtr Connection);

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void AnchorConnectionSetObjectId(IntPtr Connection,
      Guid ObjectId);

    /// <summary>
    /// An equal-length connection holds two identifiers and, unlike the length connection, no
    /// target value.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern IntPtr CreateEqualLengthConnection();

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void EqualLengthConnectionGetIdentifierOne(IntPtr Connection,
      ref Guid ObjectIdOut, ref g.ComponentIndex ComponentIndexOut);

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void EqualLengthConnectionSetIdentifierOne(IntPtr Connection,
      Guid ObjectId, ref g.ComponentIndex ComponentIndex);

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void EqualLengthConnectionGetIdentifierTwo(IntPtr Connection,
      ref Guid ObjectIdOut, ref g.ComponentIndex ComponentIndexOut);

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void EqualLengthConnectionSetIdentifierTwo(IntPtr Connection,
      Guid ObjectId, ref g.ComponentIndex ComponentIndex);

    /// <summary>
    /// An equal-angle connection holds four identifiers: two for the first angle (AngleOne) and two
    /// for the second (AngleTwo), each with its own getter and setter.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern IntPtr CreateEqualAngleConnection();

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void EqualAngleConnectionGetAngleOneIdentifierOne(IntPtr Connection,
      ref Guid ObjectIdOut, ref g.ComponentIndex ComponentIndexOut);

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void EqualAngleConnectionSetAngleOneIdentifierOne(IntPtr Connection,
      Guid ObjectId, ref g.ComponentIndex ComponentIndex);

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void EqualAngleConnectionGetAngleOneIdentifierTwo(IntPtr Connection,
      ref Guid ObjectIdOut, ref g.ComponentIndex ComponentIndexOut);

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void EqualAngleConnectionSetAngleOneIdentifierTwo(IntPtr Connection,
      Guid ObjectId, ref g.ComponentIndex ComponentIndex);

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void EqualAngleConnectionGetAngleTwoIdentifierOne(IntPtr Connection,
      ref Guid ObjectIdOut, ref g.ComponentIndex ComponentIndexOut);

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void EqualAngleConnectionSetAngleTwoIdentifierOne(IntPtr Connection,
      Guid ObjectId, ref g.ComponentIndex ComponentIndex);

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void EqualAngleConnectionGetAngleTwoIdentifierTwo(IntPtr Connection,
      ref Guid ObjectIdOut, ref g.ComponentIndex ComponentIndexOut);

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void EqualAngleConnectionSetAngleTwoIdentifierTwo(IntPtr Connection,
      Guid ObjectId, ref g.ComponentIndex ComponentIndex);

    /// <summary>
    /// A tangent-arc connection holds three identifiers: two lines and one arc. The arc is the kind
    /// of geometry GetArc and ValidTangentArc compute and check.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern IntPtr CreateTangentArcConnection();

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void TangentArcConnectionGetLineOneIdentifier(IntPtr Connection,
      ref Guid ObjectIdOut, ref g.ComponentIndex ComponentIndexOut);

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void TangentArcConnectionSetLineOneIdentifier(IntPtr Connection,
      Guid ObjectId, ref g.ComponentIndex ComponentIndex);

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void TangentArcConnectionGetLineTwoIdentifier(IntPtr Connection,
      ref Guid ObjectIdOut, ref g.ComponentIndex ComponentIndexOut);

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void TangentArcConnectionSetLineTwoIdentifier(IntPtr Connection,
      Guid ObjectId, ref g.ComponentIndex ComponentIndex);

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void TangentArcConnectionGetArcIdentifier(IntPtr Connection,
      ref Guid ObjectIdOut, ref g.ComponentIndex ComponentIndexOut);

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void TangentArcConnectionSetArcIdentifier(IntPtr Connection,
      Guid ObjectId, ref g.ComponentIndex ComponentIndex);

    /// <summary>
    /// A collinear connection holds two identifiers with the usual getter and setter pairs and no
    /// numeric target.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern IntPtr CreateCollinearConnection();

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void CollinearConnectionGetIdentifierOne(IntPtr Connection,
      ref Guid ObjectIdOut, ref g.ComponentIndex ComponentIndexOut);

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void CollinearConnectionSetIdentifierOne(IntPtr Connection,
      Guid ObjectId, ref g.ComponentIndex ComponentIndex);

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void CollinearConnectionGetIdentifierTwo(IntPtr Connection,
      ref Guid ObjectIdOut, ref g.ComponentIndex ComponentIndexOut);

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void CollinearConnectionSetIdentifierTwo(IntPtr Connection,
      Guid ObjectId, ref g.ComponentIndex ComponentIndex);

    /// <summary>
    /// A length-ratio connection holds two identifiers plus a ratio stored as a double.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern IntPtr CreateLengthRatioConnection();

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void LengthRatioConnectionGetIdentifierOne(IntPtr Connection,
      ref Guid ObjectIdOut, ref g.ComponentIndex ComponentIndexOut);

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void LengthRatioConnectionSetIdentifierOne(IntPtr Connection,
      Guid ObjectId, ref g.ComponentIndex ComponentIndex);

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void LengthRatioConnectionGetIdentifierTwo(IntPtr Connection,
      ref Guid ObjectIdOut, ref g.ComponentIndex ComponentIndexOut);

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void LengthRatioConnectionSetIdentifierTwo(IntPtr Connection,
      Guid ObjectId, ref g.ComponentIndex ComponentIndex);

    /// <summary>
    /// The ratio is read and written as a plain double with no range check on the managed side.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern double LengthRatioConnectionGetLengthRatio(IntPtr Connection);

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void LengthRatioConnectionSetLengthRatio(IntPtr Connection,
      double Ratio);

    /// <summary>
    /// A parallel connection holds two identifiers and no numeric target.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern IntPtr CreateParallelConnection();

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void ParallelConnectionGetIdentifierOne(IntPtr Connection,
      ref Guid ObjectIdOut, ref g.ComponentIndex ComponentIndexOut);

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void ParallelConnectionSetIdentifierOne(IntPtr Connection,
      Guid ObjectId, ref g.ComponentIndex ComponentIndex);

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void ParallelConnectionGetIdentifierTwo(IntPtr Connection,
      ref Guid ObjectIdOut, ref g.ComponentIndex ComponentIndexOut);

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void ParallelConnectionSetIdentifierTwo(IntPtr Connection,
      Guid ObjectId, ref g.ComponentIndex ComponentIndex);

    /// <summary>
    /// A perpendicular connection holds two identifiers and no numeric target.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern IntPtr CreatePerpendicularConnection();

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void PerpendicularConnectionGetIdentifierOne(IntPtr Connection,
      ref Guid ObjectIdOut, ref g.ComponentIndex ComponentIndexOut);

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void PerpendicularConnectionSetIdentifierOne(IntPtr Connection,
      Guid ObjectId, ref g.ComponentIndex ComponentIndex);

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void PerpendicularConnectionGetIdentifierTwo(IntPtr Connection,
      ref Guid ObjectIdOut, ref g.ComponentIndex ComponentIndexOut);

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void PerpendicularConnectionSetIdentifierTwo(IntPtr Connection,
      Guid ObjectId, ref g.ComponentIndex ComponentIndex);

    /// <summary>
    /// An on-line connection holds one identifier plus a stored Rhino Line.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern IntPtr CreateOnLineConnection();

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void OnLineConnectionGetIdentifier(IntPtr Connection,
      ref Guid ObjectIdOut, ref g.ComponentIndex ComponentIndexOut);

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void OnLineConnectionSetIdentifier(IntPtr Connection,
      Guid ObjectId, ref g.ComponentIndex ComponentIndex);

    /// <summary>
    /// The Line struct is passed by address and written in place. Its layout, two 3D points of
    /// doubles, must match the native line type field for field.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void OnLineConnectionGetLine(IntPtr Connection,
      ref g.Line LineOut);

    /// <summary>
    /// The Line is passed by ref so native code reads it by address, as with the getter.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void OnLineConnectionSetLine(IntPtr Connection,
      ref g.Line Line);

    /// <summary>
    /// Runs the solver for a whole document chosen by serial number. The one-byte bool result is
    /// its success flag.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool SolverSolveConnections(uint docSerialNumber);

    /// <summary>
    /// Takes two lines and writes an arc into ArcOut. The one-byte bool result tells whether an arc
    /// was produced, so ArcOut should only be used when it is true.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool GetArc(ref g.Line LineOne, ref g.Line LineTwo,
      ref g.Arc ArcOut);

    /// <summary>
    /// Checks an arc against two lines and returns a one-byte bool. All three structs are passed by
    /// address.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool ValidTangentArc(ref g.Line LineOne, ref g.Line LineTwo,
      ref g.Arc Arc);

    /// <summary>
    /// PolyCurve is a native pointer, not a managed PolyCurve object. The ComponentIndex selects a
    /// part of it, and the result is another native pointer.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern IntPtr CurveFromPolyCurveComponentIndex(IntPtr PolyCurve,
      ref g.ComponentIndex ComponentIndex);

    /// <summary>
    /// Creates the identifier array that ConnectionGetAssociatedObjects fills. It stays valid until
    /// DeleteIdentifierArray.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern IntPtr NewIdentifierArray();

    /// <summary>
    /// Gives the bound for IdentifierArrayAt: indices 0 to count minus one.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern int IdentifierArrayCount(IntPtr Array);

    /// <summary>
    /// Writes the Guid and ComponentIndex at Index into the caller's variables through ref, like
    /// the connection getters.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void IdentifierArrayAt(IntPtr Array, int Index,
      ref Guid ObjectIdOut, ref g.ComponentIndex ComponentIndexOut);

    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void DeleteIdentifierArray(IntPtr Array);

    /// <summary>
    /// Callback shape for collection-level events. It receives the collection handle and the
    /// affected connection handle.
    /// </summary>
    internal delegate void ConnectionsChangedProc(IntPtr Connections,
      IntPtr Connection);

    /// <summary>
    /// Callback shape for a change to a single connection. It receives only that connection's
    /// handle.
    /// </summary>
    internal delegate void ConnectionChangedProc(IntPtr Connection);

    /// <summary>
    /// Registers three managed callbacks with native code. The caller must keep references to these
    /// delegates for as long as native code may call them, because the native function pointer does
    /// not keep the delegate alive and a collected delegate makes the next callback fail.
    /// </summary>
    [DllImport(Import.lib, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void SetEventWatcherHooks(ConnectionsChangedProc ConnectionAdded,
      ConnectionsChangedProc ConnectionRemoved,
      ConnectionChangedProc ConnectionChanged);
    #endregion

    #region locator type definition
    /// <summary>
    /// The int base type and explicit values make each member line up with a native integer of the
    /// same value.
    /// </summary>
    internal enum LocatorType : int
    {
      Unknown = 0, // The locator type is not set.
      PolylineCurve = 1,
      Line = 2,
      Arc = 3,
      Mesh = 4
    }
    #endregion

    // private constructor to prevent instance creation
    private UnsafeNativeMethods() {}
  }
}
