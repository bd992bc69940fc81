/*
 * Calls the goal callbacks registered by name under the Kangaroo prefix in the order the native
 * core uses them. That order is: create a physical system, create one goal from named inputs, add
 * the goal to the system, solve, then read the goal's output. Each test builds a goal's input
 * parameters and lets Solve run that sequence on a new document. It then checks the solved lines,
 * points, arcs or meshes read back from the returned arguments.
 */
using System;
using Rhino.Geometry;
using Rhino.Runtime;
using Xunit;
using static ConnectionsUI.Tests.Host;

namespace ConnectionsUI.Tests
{
  // The "Kangaroo.*" named callbacks that the plug-in registers, called as the native core calls them.
  public class KangarooGoalTests
  {
    /// <summary>
    /// ExecuteNamedCallback reports whether a callback with that name handled the call, so an
    /// unregistered name fails the test here.
    /// </summary>
    static void Call(string name, NamedParametersEventArgs args) => Assert.True(HostUtils.ExecuteNamedCallback("Kangaroo." + name, args));

    // One goal in a new physical system, solved; returns what the goal's output callback gives.
    static NamedParametersEventArgs Solve(string create, Action<NamedParametersEventArgs> input, string output)
    {
      NewDoc();
      var system = new NamedParametersEventArgs();
      // The system must exist first. Its id is written back into these arguments and read out
      // after the goal is made.
      Call("CreatePhysicalSystem", system);
      var goal = new NamedParametersEventArgs();
      input(goal);
      Call(create, goal);
      Assert.True(system.TryGetGuid("physicalSystemId", out var systemId));
      Assert.True(goal.TryGetGuid("goalId", out var goalId));
      var args = new NamedParametersEventArgs();
      args.Set("physicalSystemId", systemId);
      args.Set("goalId", goalId);
      // One argument object carries both ids through add, solve and output. The output callback
      // writes its results beside them, and the caller reads them from the returned object.
      Call("AddGoalToPhysicalSystem", args);
      Call("SolvePhysicalSystem", args);
      Call(output, args);
      return args;
    }

    static Line Out(NamedParametersEventArgs args, string name)
    {
      // The parameter name doubles as the failure message, so a missing output says which one.
      Assert.True(args.TryGetLine(name, out var line), name);
      return line;
    }

    static Action<NamedParametersEventArgs> Lines(Line one, Line two, Action<NamedParametersEventArgs> more = null) => args =>
    {
      args.Set("lineOne", one);
      args.Set("lineTwo", two);
      // Extra inputs are set after the two lines, so a goal can add its target value or further
      // lines.
      more?.Invoke(args);
    };

    [Fact]
    public void LengthGoalsReachTheirLengths()
    {
      // A 3-unit line with target 5 must come out 5 long, within three decimals.
      var length = Solve("CreateLengthGoal", a => { a.Set("line", new Line(P(0, 0), P(3, 0))); a.Set("targetLength", 5.0); }, "GetLengthGoalLine");
      Assert.Equal(5, Out(length, "lineOut").Length, 3);

      var equal = Solve("CreateEqualLengthGoal", Lines(new Line(P(0, 0), P(2, 0)), new Line(P(0, 5), P(6, 5))), "GetEqualLengthGoalLines");
      Assert.Equal(Out(equal, "lineOneOut").Length, Out(equal, "lineTwoOut").Length, 3);

      var ratio = Solve("CreateLengthRatioGoal", Lines(new Line(P(0, 0), P(2, 0)), new Line(P(0, 5), P(2, 5)), a => a.Set("ratio", 3.0)), "GetLengthRatioGoalOutput");
      // Both lines start 2 long. Ratio 3 makes line two's length three times line one's.
      Assert.Equal(3 * Out(ratio, "lineOne").Length, Out(ratio, "lineTwo").Length, 3);
    }

    [Fact]
    public void AngleGoalsReachTheirAngles()
    {
      // A target of 1.5π (270°) still measures as 90° between the lines. Only the sign of the
      // cross product tells it apart from a 90° result.
      var signed = Solve("CreateAngleGoal", Lines(new Line(P(0, 0), P(4, 0)), new Line(P(0, 0), P(3, 3)), a => a.Set("targetAngle", Math.PI * 1.5)), "GetAngleGoalLines");
      var one = Out(signed, "lineOneOut");
      var two = Out(signed, "lineTwoOut");
      Assert.Equal(90, AngleDegrees(one, two), 1);
      Assert.True(Vector3d.CrossProduct(one.Direction, two.Direction).Z < 0, "counter-clockwise 270° from line one");

      var unsigned = Solve("CreateUnsignedAngleGoal", Lines(new Line(P(0, 0), P(4, 0)), new Line(P(0, 0), P(3, 1)), a => a.Set("angle", Math.PI / 2)), "GetUnsignedAngleGoalOutput");
      Assert.Equal(90, AngleDegrees(Out(unsigned, "lineOne"), Out(unsigned, "lineTwo")), 1);

      var parallel = Solve("CreateParallelGoal", Lines(new Line(P(0, 0), P(4, 0)), new Line(P(0, 2), P(4, 3))), "GetParallelGoalOutput");
      Assert.Equal(0, AngleDegrees(Out(parallel, "lineOne"), Out(parallel, "lineTwo")), 1);

      var equal = Solve("CreateEqualAngleGoal", args =>
      {
        Lines(new Line(P(0, 0), P(4, 0)), new Line(P(0, 0), P(0, 4)))(args);
        args.Set("lineThree", new Line(P(10, 0), P(14, 0)));
        args.Set("lineFour", new Line(P(10, 0), P(13, 3)));
      }, "GetEqualAngleGoalLines");
      Assert.Equal(AngleDegrees(Out(equal, "lineOne"), Out(equal, "lineTwo")), AngleDegrees(Out(equal, "lineThree"), Out(equal, "lineFour")), 1);
    }

    [Fact]
    public void PositionGoalsPlaceTheirPoints()
    {
      var anchor = Solve("CreateAnchorGoal", a => a.Set("point", new Point3d(1, 2, 3)), "AnchorGoalGetPoint");
      Assert.True(anchor.TryGetPoint("pointOut", out var point));
      Assert.Equal(0, point.DistanceTo(new Point3d(1, 2, 3)), 6);

      var collinear = Solve("CreateCollinearGoal", Lines(new Line(P(0, 0), P(4, 0)), new Line(P(5, 1), P(9, 1))), "GetCollinearGoalOutput");
      var one = Out(collinear, "lineOne");
      var two = Out(collinear, "lineTwo");
      Assert.Equal(0, Vector3d.CrossProduct(one.Direction, two.From - one.From).Length, 3);
      Assert.Equal(0, Vector3d.CrossProduct(one.Direction, two.To - one.From).Length, 3);

      // Line two lies on y = 5, so both ends of the first line are moved onto it.
      var onLine = Solve("CreateOnLineGoal", Lines(new Line(P(0, 1), P(4, 2)), new Line(P(0, 5), P(1, 5))), "GetOnLineGoalOutput");
      Assert.Equal(5, Out(onLine, "line").From.Y, 3);
      Assert.Equal(5, Out(onLine, "line").To.Y, 3);

      // line one ends where the arc starts, line two starts where it ends: the arc comes back tangent to both
      var tangent = Solve("CreateTangentArcGoal", Lines(new Line(P(0, -4), P(0, 0)), new Line(P(1, 1), P(5, 1)),
        a => a.Set("arc", new Arc(P(0, 0), P(0.6, 0.8), P(1, 1)))), "GetTangentArcGoalOutput");
      Assert.True(tangent.TryGetArc("arc", out var arc));
      // The only circle tangent to the vertical line at (0,0) and to the horizontal line at (1,1)
      // has centre (1,0) and radius 1. The given arc's middle point (0.6,0.8) lies off that
      // circle, so the solve has to move it.
      Assert.Equal(0, arc.Center.DistanceTo(P(1, 0)), 3);
      Assert.Equal(1, arc.Radius, 3);
    }

    [Fact]
    public void LocatorsGiveTheirGeometryBack()
    {
      // Locator goals carry their input through the solve unchanged, so each output is compared
      // with what went in.
      var polyline = Solve("CreatePolylineLocatorGoal", a => a.Set("polyline", new PolylineCurve(new[] { P(0, 0), P(1, 0), P(1, 1) })), "GetLocatorGoalPolyline");
      Assert.True(polyline.TryGetGeometry("polylineCurveOut", out var curves));
      Assert.True(((Curve)curves[0]).TryGetPolyline(out var points));
      Assert.Equal(new[] { P(0, 0), P(1, 0), P(1, 1) }, points);

      var line = Solve("CreateLineLocatorGoal", a => a.Set("line", new Line(P(0, 0), P(2, 1))), "GetLocatorGoalLine");
      Assert.Equal(new Line(P(0, 0), P(2, 1)), Out(line, "lineOut"));

      // The arc through (1,0), (0,1) and (-1,0) is a half circle about the origin, hence 180°.
      var arc = Solve("CreateArcLocatorGoal", a => a.Set("arc", new Arc(P(1, 0), P(0, 1), P(-1, 0))), "GetLocatorGoalArc");
      Assert.True(arc.TryGetArc("arcOut", out var arcOut));
      Assert.Equal(0, arcOut.Center.DistanceTo(P(0, 0)), 6);
      Assert.Equal(180, arcOut.AngleDegrees, 6);

      var mesh = new Mesh();
      mesh.Vertices.AddRange(new[] { P(0, 0), P(1, 0), P(1, 1), P(0, 1) });
      mesh.Faces.Add(new[] { 0, 1, 2, 3 });
      // A single quad face over four vertices. The output must keep both the vertex list and the
      // face list.
      var meshOut = Solve("CreateMeshLocatorGoal", a => a.Set("mesh", mesh), "GetLocatorGoalMesh");
      Assert.True(meshOut.TryGetGeometry("meshOut", out var meshes));
      Assert.Equal(mesh.Vertices, ((Mesh)meshes[0]).Vertices);
      Assert.Equal(mesh.Faces, ((Mesh)meshes[0]).Faces);
    }
  }
}
