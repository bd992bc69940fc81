// Stand-in for Kangaroo's goals: each computes, from the particles' positions, the moves that
// would meet it exactly.
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace KangarooSolver.Goals
{
  static class Moves
  {
    public static Vector3d Rotate(Vector3d v, Vector3d axis, double angle)
    {
      axis.Unitize();
      return v * Math.Cos(angle) + Vector3d.CrossProduct(axis, v) * Math.Sin(angle) + axis * ((axis * v) * (1 - Math.Cos(angle)));
    }

    // An axis about which a turns towards b.
    public static Vector3d Axis(Vector3d a, Vector3d b)
    {
      var axis = Vector3d.CrossProduct(a, b);
      if (axis.Unitize())
        return axis;
      return Math.Abs(a.Z) < 0.9 * a.Length ? Vector3d.ZAxis : new Vector3d(1, 0, 0); // parallel: about Z, in the plug-in's XY plane
    }

    // Moves that scale the segment p[i]-p[j] about its middle to length.
    public static void Scale(Point3d[] p, Vector3d[] move, int i, int j, double length)
    {
      var d = p[j] - p[i];
      if (!d.Unitize())
        return;
      var change = 0.5 * (length - p[i].DistanceTo(p[j]));
      move[i] = -d * change;
      move[j] = d * change;
    }

    public static Vector3d ToLine(Point3d p, Point3d origin, Vector3d direction)
    {
      direction.Unitize();
      var v = p - origin;
      return direction * (v * direction) - v;
    }
  }

  // A goal on two lines: particles A.From, A.To, B.From, B.To.
  public abstract class LinePairGoal : GoalObject
  {
    protected LinePairGoal(Line lineA, Line lineB, double[] weighting)
    {
      PPos = new[] { lineA.From, lineA.To, lineB.From, lineB.To };
      Move = new Vector3d[4];
      Weighting = weighting;
    }

    public void GetLines(List<Particle> p, out Line lineA, out Line lineB)
    {
      lineA = new Line(p[PIndex[0]].Position, p[PIndex[1]].Position);
      lineB = new Line(p[PIndex[2]].Position, p[PIndex[3]].Position);
    }
  }

  public class Spring : GoalObject
  {
    readonly double restLength;
    public Spring(Point3d start, Point3d end, double restLength, double strength)
    {
      this.restLength = restLength;
      PPos = new[] { start, end };
      Move = new Vector3d[2];
      Weighting = new[] { strength, strength };
    }

    public override void Calculate(List<Particle> p)
    {
      var points = GetCurrentPositions(p);
      Moves.Scale(points, Move, 0, 1, restLength);
    }

    public override object Output(List<Particle> p) => new Line(p[PIndex[0]].Position, p[PIndex[1]].Position);
  }

  public class Anchor : GoalObject
  {
    readonly Point3d target;
    public Anchor(Point3d point, double strength)
    {
      target = point;
      PPos = new[] { point };
      Move = new Vector3d[1];
      Weighting = new[] { strength };
    }

    public override void Calculate(List<Particle> p) => Move[0] = target - p[PIndex[0]].Position;
  }

  // The angle from line A to line B, counter-clockwise about the plane's normal; each line turns about its start.
  public class SignedAngle : LinePairGoal
  {
    readonly double angle;
    readonly Vector3d normal;
    public SignedAngle(Line lineA, Line lineB, double angle, Plane plane, double strength)
      : base(lineA, lineB, new[] { 0, strength, 0, strength })
    {
      this.angle = angle;
      normal = plane.ZAxis;
    }

    public override void Calculate(List<Particle> p)
    {
      var x = GetCurrentPositions(p);
      Vector3d a = x[1] - x[0], b = x[3] - x[2];
      var y = Vector3d.CrossProduct(normal, a);
      var current = Math.Atan2((b * y) / y.Length, (b * a) / a.Length);
      var delta = Math.IEEERemainder(angle - current, 2 * Math.PI);
      Move[1] = x[0] + Moves.Rotate(a, normal, -0.5 * delta) - x[1];
      Move[3] = x[2] + Moves.Rotate(b, normal, 0.5 * delta) - x[3];
    }
  }

  // The unsigned angle between two lines; each line turns about its start.
  public class Angle2 : LinePairGoal
  {
    readonly double angle;
    public Angle2(Line lineA, Line lineB, double angle, double strength)
      : base(lineA, lineB, new[] { 0, strength, 0, strength })
    {
      this.angle = angle;
    }

    public override void Calculate(List<Particle> p)
    {
      var x = GetCurrentPositions(p);
      Vector3d a = x[1] - x[0], b = x[3] - x[2], axis = Moves.Axis(a, b);
      var delta = angle - Vector3d.VectorAngle(a, b);
      Move[1] = x[0] + Moves.Rotate(a, axis, -0.5 * delta) - x[1];
      Move[3] = x[2] + Moves.Rotate(b, axis, 0.5 * delta) - x[3];
    }
  }

  public class EqualLength : LinePairGoal
  {
    public EqualLength(Line lineA, Line lineB, double strength) : base(lineA, lineB, new[] { strength, strength, strength, strength }) { }

    public override void Calculate(List<Particle> p)
    {
      var x = GetCurrentPositions(p);
      var length = 0.5 * (x[0].DistanceTo(x[1]) + x[2].DistanceTo(x[3]));
      Moves.Scale(x, Move, 0, 1, length);
      Moves.Scale(x, Move, 2, 3, length);
    }

    public bool GetLinesOut(List<Particle> p, out Line lineA, out Line lineB)
    {
      GetLines(p, out lineA, out lineB);
      return true;
    }
  }

  // The angle between A[i] and B[i] is the same for every i. Particles per pair: A.From, B.From, A.To, B.To.
  public class EqualAngle : GoalObject
  {
    public EqualAngle(List<Line> linesA, List<Line> linesB, double strength)
    {
      PPos = linesA.Zip(linesB, (a, b) => new[] { a.From, b.From, a.To, b.To }).SelectMany(x => x).ToArray();
      Move = new Vector3d[PPos.Length];
      Weighting = PPos.Select((_, i) => i % 4 < 2 ? 0.0 : strength).ToArray();
    }

    public override void Calculate(List<Particle> p)
    {
      var x = GetCurrentPositions(p);
      var pairs = Enumerable.Range(0, x.Length / 4).Select(i => (a: x[4 * i + 2] - x[4 * i], b: x[4 * i + 3] - x[4 * i + 1])).ToArray();
      var target = pairs.Average(pair => Vector3d.VectorAngle(pair.a, pair.b));
      for (int i = 0; i < pairs.Length; i++)
      {
        var (a, b) = pairs[i];
        var axis = Moves.Axis(a, b);
        var delta = target - Vector3d.VectorAngle(a, b);
        Move[4 * i + 2] = x[4 * i] + Moves.Rotate(a, axis, -0.5 * delta) - x[4 * i + 2];
        Move[4 * i + 3] = x[4 * i + 1] + Moves.Rotate(b, axis, 0.5 * delta) - x[4 * i + 3];
      }
    }
  }

  // All points onto their best-fit line.
  public class CoLinear : GoalObject
  {
    public CoLinear(List<Point3d> points, double strength)
    {
      PPos = points.ToArray();
      Move = new Vector3d[PPos.Length];
      Weighting = PPos.Select(_ => strength).ToArray();
    }

    public override void Calculate(List<Particle> p)
    {
      var x = GetCurrentPositions(p);
      var centre = x.Aggregate(Point3d.Origin, (s, q) => s + q) / x.Length;
      var direction = x[x.Length - 1] - x[0];
      for (int n = 0; n < 20; n++) // the principal axis, by power iteration
      {
        direction = x.Aggregate(Vector3d.Zero, (s, q) => s + (q - centre) * ((q - centre) * direction));
        direction.Unitize();
      }
      for (int i = 0; i < x.Length; i++)
        Move[i] = Moves.ToLine(x[i], centre, direction);
    }
  }

  // |B| = ratio · |A|.
  public class LengthRatio : LinePairGoal
  {
    readonly double ratio;
    public LengthRatio(Line lineA, Line lineB, double ratio, double strength) : base(lineA, lineB, new[] { strength, strength, strength, strength })
    {
      this.ratio = ratio;
    }

    public override void Calculate(List<Particle> p)
    {
      var x = GetCurrentPositions(p);
      var a = (x[0].DistanceTo(x[1]) + ratio * x[2].DistanceTo(x[3])) / (1 + ratio * ratio);
      Moves.Scale(x, Move, 0, 1, a);
      Moves.Scale(x, Move, 2, 3, ratio * a);
    }
  }

  // Points onto an infinite line.
  public class OnLine : GoalObject
  {
    readonly Line line;
    public OnLine(Point3d[] points, Line line, double strength)
    {
      this.line = line;
      PPos = points;
      Move = new Vector3d[points.Length];
      Weighting = points.Select(_ => strength).ToArray();
    }

    public override void Calculate(List<Particle> p)
    {
      for (int i = 0; i < PIndex.Length; i++)
        Move[i] = Moves.ToLine(p[PIndex[i]].Position, line.From, line.Direction);
    }
  }

  // Moves nothing; gives its geometry back rebuilt from its particles.
  public class Locator : GoalObject
  {
    readonly object geometry;
    Locator(object geometry, IEnumerable<Point3d> points)
    {
      this.geometry = geometry;
      PPos = points.ToArray();
      Move = new Vector3d[PPos.Length];
      Weighting = new double[PPos.Length];
    }

    public Locator(PolylineCurve curve) : this(curve, curve.TryGetPolyline(out var polyline) ? polyline : new Polyline()) { }
    public Locator(Line line) : this(line, new[] { line.From, line.To }) { }
    public Locator(Arc arc) : this(arc, new[] { arc.StartPoint, arc.MidPoint, arc.EndPoint }) { }
    public Locator(Mesh mesh) : this(mesh, mesh.Vertices) { }

    public override void Calculate(List<Particle> p) { }

    public override object Output(List<Particle> p)
    {
      var x = GetCurrentPositions(p);
      switch (geometry)
      {
        case PolylineCurve _: return new Polyline(x);
        case Line _: return new Line(x[0], x[1]);
        case Arc _: return new Arc(x[0], x[1], x[2]);
        case Mesh mesh:
          var result = new Mesh();
          result.Vertices.AddRange(x);
          result.Faces.AddRange(mesh.Faces);
          return new GH_Mesh(result);
      }
      return null;
    }
  }
}
