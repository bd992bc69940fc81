// Stand-in for RhinoCommon's geometry: points, vectors, lines, planes, arcs, polylines and
// transforms with real math. Struct layouts match the RhinoCore stand-in's C++ structs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Rhino
{
  public static class RhinoMath
  {
    /// <summary>
    /// This tolerance is 1e-12, far below RhinoCommon's ZeroTolerance of about 2.3e-10. Unitize and
    /// the parallel test in LineLine therefore treat nearly zero lengths as usable, where
    /// RhinoCommon would reject them.
    /// </summary>
    public const double ZeroTolerance = 1.0e-12;
    public static double ToRadians(double degrees) => degrees * Math.PI / 180.0;
    public static double ToDegrees(double radians) => radians * 180.0 / Math.PI;
  }
}

namespace Rhino.Geometry
{
  [StructLayout(LayoutKind.Sequential)]
  public struct Point3d
  {
    public double X, Y, Z;
    public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
    public static Point3d Origin => new Point3d(0, 0, 0);
    public static Point3d Unset => new Point3d(-1.23432101234321e+308, -1.23432101234321e+308, -1.23432101234321e+308);
    public double DistanceTo(Point3d other) => (this - other).Length;
    public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    public static Point3d operator +(Point3d a, Vector3d v) => new Point3d(a.X + v.X, a.Y + v.Y, a.Z + v.Z);
    public static Point3d operator -(Point3d a, Vector3d v) => new Point3d(a.X - v.X, a.Y - v.Y, a.Z - v.Z);
    public static Point3d operator +(Point3d a, Point3d b) => new Point3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
    public static Point3d operator *(Point3d a, double s) => new Point3d(a.X * s, a.Y * s, a.Z * s);
    public static Point3d operator /(Point3d a, double s) => new Point3d(a.X / s, a.Y / s, a.Z / s);
    public override string ToString() => FormattableString.Invariant($"{X:0.###},{Y:0.###},{Z:0.###}");
  }

  [StructLayout(LayoutKind.Sequential)]
  public struct Vector3d
  {
    public double X, Y, Z;
    public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
    public Vector3d(Vector3d v) { X = v.X; Y = v.Y; Z = v.Z; }
    public static Vector3d Zero => new Vector3d(0, 0, 0);
    public static Vector3d ZAxis => new Vector3d(0, 0, 1);
    public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
    public bool Unitize()
    {
      var l = Length;
      if (l <= RhinoMath.ZeroTolerance)
        return false;
      X /= l; Y /= l; Z /= l;
      return true;
    }
    public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
    public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    public static Vector3d operator -(Vector3d a) => new Vector3d(-a.X, -a.Y, -a.Z);
    public static Vector3d operator *(Vector3d a, double s) => new Vector3d(a.X * s, a.Y * s, a.Z * s);
    public static Vector3d operator *(double s, Vector3d a) => a * s;
    public static Vector3d operator /(Vector3d a, double s) => new Vector3d(a.X / s, a.Y / s, a.Z / s);
    public static double operator *(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
    public static Vector3d CrossProduct(Vector3d a, Vector3d b) =>
      new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
    public static double VectorAngle(Vector3d a, Vector3d b)
    {
      if (!a.Unitize() || !b.Unitize())
        return double.NaN;
      return Math.Acos(Math.Max(-1.0, Math.Min(1.0, a * b)));
    }
  }

  [StructLayout(LayoutKind.Sequential)]
  public struct Interval
  {
    public double T0, T1;
    public Interval(double t0, double t1) { T0 = t0; T1 = t1; }
    public double Length => T1 - T0;
  }

  [StructLayout(LayoutKind.Sequential)]
  public struct Line
  {
    public Point3d From, To;
    public Line(Point3d from, Point3d to) { From = from; To = to; }
    public static Line Unset => new Line(Point3d.Unset, Point3d.Unset);
    public Vector3d Direction => To - From;
    public double Length => From.DistanceTo(To);
    public Point3d PointAt(double t) => From + Direction * t;
    public bool Transform(Transform xform)
    {
      From = xform * From;
      To = xform * To;
      return true;
    }
  }

  [StructLayout(LayoutKind.Sequential)]
  public struct Plane
  {
    public Point3d Origin;
    public Vector3d XAxis, YAxis, ZAxis;
    public Plane(Point3d origin, Vector3d xAxis, Vector3d yAxis)
    {
      xAxis.Unitize();
      var z = Vector3d.CrossProduct(xAxis, yAxis);
      z.Unitize();
      Origin = origin;
      XAxis = xAxis;
      YAxis = Vector3d.CrossProduct(z, xAxis);
      ZAxis = z;
    }
    public static Plane WorldXY => new Plane(Point3d.Origin, new Vector3d(1, 0, 0), new Vector3d(0, 1, 0));
  }

  [StructLayout(LayoutKind.Sequential)]
  public struct Arc
  {
    public Plane Plane;
    public double Radius;
    public Interval AngleDomain;

    public static Arc Unset => new Arc { Radius = -1 };
    public double Angle => AngleDomain.Length;
    public double AngleDegrees => RhinoMath.ToDegrees(Angle);
    public Point3d Center => Plane.Origin;
    public Point3d PointAt(double t) => Plane.Origin + Plane.XAxis * (Radius * Math.Cos(t)) + Plane.YAxis * (Radius * Math.Sin(t));
    public Point3d StartPoint => PointAt(AngleDomain.T0);
    public Point3d EndPoint => PointAt(AngleDomain.T1);
    public Point3d MidPoint => PointAt(0.5 * (AngleDomain.T0 + AngleDomain.T1));

    // The arc from start to end that leaves start along tangent.
    public Arc(Point3d start, Vector3d tangent, Point3d end) : this()
    {
      var chord = end - start;
      tangent.Unitize();
      var normal = Vector3d.CrossProduct(tangent, chord);
      if (!normal.Unitize())
      {
        this = Unset;
        return;
      }
      var toCenter = Vector3d.CrossProduct(normal, tangent);
      var center = start + toCenter * ((chord * chord) / (2.0 * (chord * toCenter)));
      Set(center, start, normal, end);
    }

    // The arc through three points.
    public Arc(Point3d start, Point3d mid, Point3d end) : this()
    {
      Vector3d a = start - end, b = mid - end, axb = Vector3d.CrossProduct(a, b);
      var normal = Vector3d.CrossProduct(mid - start, end - mid);
      if (!normal.Unitize())
      {
        this = Unset;
        return;
      }
      var center = end + Vector3d.CrossProduct(b * (a * a) - a * (b * b), axb) / (2.0 * (axb * axb));
      Set(center, start, normal, end);
    }

    void Set(Point3d center, Point3d start, Vector3d normal, Point3d end)
    {
      var x = start - center;
      Radius = x.Length;
      x.Unitize();
      Plane = new Plane { Origin = center, XAxis = x, YAxis = Vector3d.CrossProduct(normal, x), ZAxis = normal };
      var e = end - center;
      var angle = Math.Atan2(e * Plane.YAxis, e * Plane.XAxis);
      AngleDomain = new Interval(0, angle <= 0 ? angle + 2 * Math.PI : angle);
    }
  }

  public struct Transform
  {
    /// <summary>
    /// A default Transform has a null matrix here, so applying it to a point throws a
    /// NullReferenceException. A default RhinoCommon Transform holds zeros and does not throw.
    /// </summary>
    double[,] m;

    // Rotation about the world Z axis through center.
    public static Transform Rotation(double angleRadians, Point3d rotationCenter)
    {
      double c = Math.Cos(angleRadians), s = Math.Sin(angleRadians);
      var x = rotationCenter;
      return new Transform
      {
        m = new double[,] { { c, -s, 0, x.X - c * x.X + s * x.Y }, { s, c, 0, x.Y - s * x.X - c * x.Y }, { 0, 0, 1, 0 }, { 0, 0, 0, 1 } }
      };
    }

    public static Point3d operator *(Transform t, Point3d p) => new Point3d(
      t.m[0, 0] * p.X + t.m[0, 1] * p.Y + t.m[0, 2] * p.Z + t.m[0, 3],
      t.m[1, 0] * p.X + t.m[1, 1] * p.Y + t.m[1, 2] * p.Z + t.m[1, 3],
      t.m[2, 0] * p.X + t.m[2, 1] * p.Y + t.m[2, 2] * p.Z + t.m[2, 3]);
  }

  public class Polyline : List<Point3d>
  {
    public Polyline() { }
    public Polyline(IEnumerable<Point3d> points) : base(points) { }
    public int SegmentCount => Math.Max(0, Count - 1);
    /// <summary>
    /// An index outside 0 to SegmentCount-1 throws ArgumentOutOfRangeException from the list
    /// indexer here, whereas RhinoCommon's Polyline.SegmentAt returns Line.Unset.
    /// </summary>
    public Line SegmentAt(int index) => new Line(this[index], this[index + 1]);
    public Line[] GetSegments() => Enumerable.Range(0, SegmentCount).Select(SegmentAt).ToArray();
    public double Length => GetSegments().Sum(s => s.Length);
  }

  public enum ComponentIndexType { InvalidType = 0, PolycurveSegment = 31 }

  [StructLayout(LayoutKind.Sequential)]
  public struct ComponentIndex
  {
    public ComponentIndexType ComponentIndexType;
    public int Index;
    public ComponentIndex(ComponentIndexType type, int index) { ComponentIndexType = type; Index = index; }
    public static ComponentIndex Unset => new ComponentIndex(ComponentIndexType.InvalidType, -1);
    public bool IsUnset() => ComponentIndexType == ComponentIndexType.InvalidType;
  }
}

namespace Rhino.Geometry.Intersect
{
  public static class Intersection
  {
    // Parameters of the closest points of two infinite lines; false when they are parallel.
    public static bool LineLine(Line lineA, Line lineB, out double a, out double b)
    {
      Vector3d u = lineA.Direction, v = lineB.Direction, w = lineA.From - lineB.From;
      double uu = u * u, uv = u * v, vv = v * v, uw = u * w, vw = v * w, d = uu * vv - uv * uv;
      if (Math.Abs(d) <= RhinoMath.ZeroTolerance * uu * vv)
      {
        a = b = 0;
        return false;
      }
      a = (uv * vw - vv * uw) / d;
      b = (uu * vw - uv * uw) / d;
      return true;
    }
  }
}
