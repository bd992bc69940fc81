using System;
using System.Linq;
using ConnectionsUI;
using Rhino;
using Rhino.Geometry;
using Rhino.PlugIns;

namespace ConnectionsUI.Tests
{
  // Loads the plug-in as the host does and makes documents with named geometry.
  static class Host
  {
    public static RhinoDoc NewDoc()
    {
      PlugIn.LoadPlugIn(typeof(ConnectionsUIPlugIn).Assembly);
      return RhinoDoc.Create(null);
    }

    public static Point3d P(double x, double y) => new Point3d(x, y, 0);

    public static Guid AddLine(this RhinoDoc doc, string name, Point3d a, Point3d b) => doc.Objects.Add(new LineCurve(new Line(a, b)), name);

    public static Line LineOf(this RhinoDoc doc, string name) => ((LineCurve)doc.Objects.FindByName(name).Geometry).Line;

    public static Polyline PolylineOf(this RhinoDoc doc, string name)
    {
      ((Curve)doc.Objects.FindByName(name).Geometry).TryGetPolyline(out var polyline);
      return polyline;
    }

    public static double AngleDegrees(Line a, Line b) => RhinoMath.ToDegrees(Vector3d.VectorAngle(a.Direction, b.Direction));
  }
}
