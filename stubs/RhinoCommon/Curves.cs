// Stand-in for RhinoCommon's geometry objects: points, curves and meshes. Each crosses to the
// RhinoCore stand-in as a type code and the doubles that define it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public abstract class GeometryBase
  {
    internal abstract int TypeCode { get; }
    internal abstract double[] ToData();

    internal static GeometryBase FromData(int type, double[] d)
    {
      switch (type)
      {
        case 1: return new Point(new Point3d(d[0], d[1], d[2]));
        case 2: return new LineCurve(new Line(new Point3d(d[0], d[1], d[2]), new Point3d(d[3], d[4], d[5])));
        case 3:
          var v = Enumerable.Range(0, 4).Select(i => new Vector3d(d[3 * i], d[3 * i + 1], d[3 * i + 2])).ToArray();
          return new ArcCurve(new Arc
          {
            Plane = new Plane { Origin = new Point3d(v[0].X, v[0].Y, v[0].Z), XAxis = v[1], YAxis = v[2], ZAxis = v[3] },
            Radius = d[12], AngleDomain = new Interval(d[13], d[14])
          });
        case 4: return new PolylineCurve(Points(d, 0, d.Length / 3));
        case 5:
          var polyCurve = new PolyCurve();
          for (int i = 0, at = 1; i < (int)d[0]; i++, at += 2 + (int)d[at + 1])
            polyCurve.Append((Curve)FromData((int)d[at], d.Skip(at + 2).Take((int)d[at + 1]).ToArray()));
          return polyCurve;
        case 6:
          var mesh = new Mesh();
          int nv = (int)d[0], nf = (int)d[1 + 3 * nv];
          mesh.Vertices.AddRange(Points(d, 1, nv));
          for (int i = 0; i < nf; i++)
            mesh.Faces.Add(d.Skip(2 + 3 * nv + 4 * i).Take(4).Select(x => (int)x).ToArray());
          return mesh;
      }
      return null;
    }

    static IEnumerable<Point3d> Points(double[] d, int start, int count) =>
      Enumerable.Range(0, count).Select(i => new Point3d(d[start + 3 * i], d[start + 3 * i + 1], d[start + 3 * i + 2]));

    internal static double[] PointData(IEnumerable<Point3d> points) => points.SelectMany(p => new[] { p.X, p.Y, p.Z }).ToArray();
  }

  public class Point : GeometryBase
  {
    public Point(Point3d location) { Location = location; }
    public Point3d Location { get; set; }
    internal override int TypeCode => 1;
    internal override double[] ToData() => new[] { Location.X, Location.Y, Location.Z };
  }

  public abstract class Curve : GeometryBase
  {
    public virtual bool TryGetPolyline(out Polyline polyline)
    {
      polyline = null;
      return false;
    }

    public virtual bool TryGetArc(out Arc arc)
    {
      arc = Arc.Unset;
      return false;
    }
  }

  public class LineCurve : Curve
  {
    public LineCurve(Line line) { Line = line; }
    public Line Line { get; set; }
    internal override int TypeCode => 2;
    internal override double[] ToData() => PointData(new[] { Line.From, Line.To });
    public override bool TryGetPolyline(out Polyline polyline)
    {
      polyline = new Polyline { Line.From, Line.To };
      return true;
    }
  }

  public class ArcCurve : Curve
  {
    public ArcCurve(Arc arc) { Arc = arc; }
    public Arc Arc { get; set; }
    internal override int TypeCode => 3;
    internal override double[] ToData()
    {
      var p = Arc.Plane;
      return new[] { p.Origin.X, p.Origin.Y, p.Origin.Z, p.XAxis.X, p.XAxis.Y, p.XAxis.Z, p.YAxis.X, p.YAxis.Y, p.YAxis.Z,
        p.ZAxis.X, p.ZAxis.Y, p.ZAxis.Z, Arc.Radius, Arc.AngleDomain.T0, Arc.AngleDomain.T1 };
    }
    public override bool TryGetArc(out Arc arc)
    {
      arc = Arc;
      return true;
    }
  }

  public class PolylineCurve : Curve
  {
    readonly Polyline points;
    public PolylineCurve(IEnumerable<Point3d> points) { this.points = new Polyline(points); }
    internal override int TypeCode => 4;
    internal override double[] ToData() => PointData(points);
    public override bool TryGetPolyline(out Polyline polyline)
    {
      polyline = new Polyline(points);
      return true;
    }
  }

  public class PolyCurve : Curve
  {
    readonly List<Curve> segments = new List<Curve>();
    public int SegmentCount => segments.Count;
    public Curve SegmentCurve(int index) => index >= 0 && index < segments.Count ? segments[index] : null;
    /// <summary>
    /// Append always returns true and keeps the segment as given, whereas RhinoCommon moves its
    /// start onto the polycurve's end and can refuse some segments, such as a closed one.
    /// </summary>
    public bool Append(Curve curve)
    {
      segments.Add(curve);
      return true;
    }
    internal override int TypeCode => 5;
    internal override double[] ToData() => new double[] { segments.Count }
      .Concat(segments.SelectMany(s => new double[] { s.TypeCode, s.ToData().Length }.Concat(s.ToData()))).ToArray();
  }

  public class Mesh : GeometryBase
  {
    public List<Point3d> Vertices { get; } = new List<Point3d>();
    public List<int[]> Faces { get; } = new List<int[]>();
    internal override int TypeCode => 6;
    internal override double[] ToData() => new double[] { Vertices.Count }.Concat(PointData(Vertices))
      .Concat(new double[] { Faces.Count }).Concat(Faces.SelectMany(f => f.Select(i => (double)i))).ToArray();
  }
}
