/*
 * Static helpers for connection commands. They let the user pick a curve as an arc or as a
 * two-point line, build an arc from two such lines through a native call, look up object names by
 * document serial, and convert object references and polycurve component indices. GetAngle builds
 * on GetPolyline, and both use RhinoGet.GetOneObject. On failure each helper returns false, an
 * empty string or null, and some also print a message to the command line.
 */
using System;
using System.Runtime.InteropServices;
using ConnectionsUI.ConnectionsSDK;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Runtime;

namespace ConnectionsUI
{
  static class Utils
  {
    public static bool GetArc(string prompt, out ObjRef rhObj, out Arc arc)
    {
      // Setting arc to Unset first gives the out value a defined state when the pick is cancelled
      // or fails.
      arc = Arc.Unset;
      if (RhinoGet.GetOneObject(prompt, false, ObjectType.Curve, out rhObj) !=
          Result.Success)
        return false;

      var curve = rhObj.Curve();
      if (curve == null)
        return false;
      
      // Returns false for curves that cannot be read as an arc.
      return curve.TryGetArc(out arc);
    }

    public static bool GetPolyline(string prompt, out ObjRef rhObj, out Polyline polyline)
    {
      polyline = null;
      if (RhinoGet.GetOneObject(prompt, false, ObjectType.Curve, out rhObj) != Result.Success)
        return false;

      var curve = rhObj.Curve();
      if (curve == null)
      {
        RhinoApp.WriteLine("Could not get curve");
        return false;
      }

      if (!curve.TryGetPolyline(out polyline))
      {
        RhinoApp.WriteLine("Not a polyline");
        return false;
      }
      // Only a single straight segment is accepted, so a three-point polyline is rejected.
      if (polyline.Count != 2)
      {
        RhinoApp.WriteLine("Polyline can only have two points");
        return false;
      }

      return true;
    }

    public static bool GetAngle(RhinoDoc doc, out ObjRef objOne, out ObjRef objTwo, out Arc arc)
    {
      objOne = null;
      objTwo = null;
      arc = new Arc();

      if (!GetPolyline("Select first line", out objOne, out var polyline))
        return false;

      // Clearing the selection between picks makes the second prompt start with nothing selected.
      doc.Objects.UnselectAll();
      if (!GetPolyline("Select second line", out objTwo, out var polyline2))
        return false;

      if (objOne == objTwo)
      {
        RhinoApp.WriteLine("Items must be different");
        return false;
      }

      
      var segments1 = polyline.GetSegments();
      var segments2 = polyline2.GetSegments();

      // GetPolyline guarantees exactly two points, so each polyline has one segment and index 0 is
      // that line.
      var line1 = segments1[0];
      var line2 = segments2[0];

      // The native call fills arc through ref from the two lines. A false return is reported and
      // the method fails.
      if (!ConnectionNativeMethods.UnsafeNativeMethods.GetArc(
        ref line1, ref line2, ref arc))
      {
        RhinoApp.WriteLine("Unable to create arc from lines");
        return false;
      }

      return true;
    }

    public static string GetObjectName(Guid objectId, uint docSerial)
    {
      var doc = RhinoDoc.FromRuntimeSerialNumber(docSerial);
      if (doc == null)
        return "";

      var obj = doc.Objects.FindId(objectId);
      if (obj == null)
        return "";

      return obj.Name;
    }

    public static ConnectionObjectIdentifier ConnectionIdentifierFromObjRef(this ObjRef objRef)
    {
      return new ConnectionObjectIdentifier
      {
        ObjectId = objRef.ObjectId,
        ComponentIndex = objRef.GeometryComponentIndex
      };
    }

    public static Curve CurveFromPolyCurveComponentIndex(PolyCurve polyCurve, ComponentIndex componentIndex)
    {
      var ptr = ConnectionNativeMethods.UnsafeNativeMethods.CurveFromPolyCurveComponentIndex(
        Interop.NativeGeometryNonConstPointer(polyCurve), ref componentIndex);

      // A zero pointer means no curve matched the index, and the as cast also yields null if the
      // wrapped object is not a Curve.
      if (ptr == IntPtr.Zero)
        return null;

      return Interop.CreateFromNativePointer(ptr) as Curve;
    }
  }
}
