/*
 * Runs each connection command through RhinoApp.RunScript on a document holding named lines,
 * points, arcs or polylines. It then reads the geometry back by name and checks where the solve
 * left it. The refusal tests capture the command history to match the exact message, and they
 * compare every object's geometry before and after the run. The last test deletes a referenced
 * object and checks that confirming the dialog removes only the connections that use it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConnectionsUI.ConnectionsSDK;
using Rhino;
using Rhino.Geometry;
using Xunit;
using static ConnectionsUI.Tests.Host;

namespace ConnectionsUI.Tests
{
  // Each command typed as a user would, then the document read back.
  public class SolveCommandTests
  {
    const int Digits = 3;
    /// <summary>
    /// xUnit creates a new instance of the class for each test, so each test gets its own new
    /// document.
    /// </summary>
    readonly RhinoDoc doc = NewDoc();

    /// <summary>
    /// Echo is on. The script text becomes the failure message if the command returns false.
    /// </summary>
    void Run(string script) => Assert.True(RhinoApp.RunScript(doc.RuntimeSerialNumber, script, true), script);

    static void Near(Point3d expected, Point3d actual) => Assert.True(expected.DistanceTo(actual) < 1e-3, $"{actual} is not {expected}");

    [Fact]
    public void AnchorConnectionHoldsThePointWhileOthersSolve()
    {
      doc.Objects.Add(new Point(P(0, 0)), "p");
      doc.AddLine("a", P(0, 0), P(3, 0));
      Run("AnchorConnection p");
      // The anchor pins a's start at the origin. Line a therefore grows only at its end, to (5,0),
      // instead of about its middle as in the next test.
      Run("LengthConnection a a 5");
      Near(P(0, 0), ((Point)doc.Objects.FindByName("p").Geometry).Location);
      Near(P(0, 0), doc.LineOf("a").From);
      Near(P(5, 0), doc.LineOf("a").To);
    }

    [Fact]
    public void LengthConnectionStretchesTheLineAboutItsMiddle()
    {
      doc.AddLine("a", P(0, 0), P(3, 0));
      doc.AddLine("other", P(0, 5), P(1, 5));
      // The leading underscore asks Rhino for the English command name. Length 3 becomes 5 about
      // the middle, 1.5, so the ends go to 1.5 minus and plus 2.5, that is -1 and 4. The
      // unconnected line must stay exactly as it was.
      Run("_LengthConnection a a 5");
      Near(P(-1, 0), doc.LineOf("a").From);
      Near(P(4, 0), doc.LineOf("a").To);
      Assert.Equal(new Line(P(0, 5), P(1, 5)), doc.LineOf("other"));
    }

    [Fact]
    public void AngleConnectionTurnsTheLinesToTheTargetAngle()
    {
      doc.AddLine("a", P(4, 0), P(0, 0));
      doc.AddLine("b", P(0, 0), P(0, 3));
      Run("AngleConnection a b 60");
      var a = doc.LineOf("a");
      var b = doc.LineOf("b");
      Near(a.To, b.From);
      // Line a points into the shared corner, so it is reversed to measure the angle from the
      // corner outwards.
      Assert.Equal(60, AngleDegrees(new Line(a.To, a.From), b), 1);
    }

    [Fact]
    public void EqualLengthConnectionMakesLengthsEqual()
    {
      doc.AddLine("a", P(0, 0), P(2, 0));
      doc.AddLine("b", P(0, 3), P(6, 3));
      Run("EqualLengthConnection a b");
      Assert.Equal(4, doc.LineOf("a").Length, Digits);
      Assert.Equal(4, doc.LineOf("b").Length, Digits);
    }

    [Fact]
    public void EqualAngleConnectionMakesAnglesEqual()
    {
      doc.AddLine("a", P(0, 0), P(4, 0));
      doc.AddLine("b", P(0, 0), P(0, 4));
      doc.AddLine("c", P(10, 0), P(14, 0));
      doc.AddLine("d", P(10, 0), P(13, 3));
      Run("EqualAngleConnection a b c d");
      Assert.Equal(AngleDegrees(doc.LineOf("a"), doc.LineOf("b")), AngleDegrees(doc.LineOf("c"), doc.LineOf("d")), 1);
    }

    [Theory]
    [InlineData(2, -3)]
    [InlineData(2, -1)] // line b points back through the end of line a
    public void TangentArcConnectionJoinsTheArcAndMakesItTangentToLineOne(double x, double y)
    {
      // A quarter arc from (0,1) to (1,0). Line a ends at the arc's start and line b starts at its
      // end; the data rows vary only b's far end.
      var arcId = doc.Objects.Add(new ArcCurve(new Arc(P(0, 1), P(0.7071, 0.7071), P(1, 0))), "r");
      doc.AddLine("a", P(-3, 0), P(0, 1));
      doc.AddLine("b", P(1, 0), P(x, y));
      Run("TangentArcConnection r a b");
      var arc = ((ArcCurve)doc.Objects.FindId(arcId).Geometry).Arc;
      Near(doc.LineOf("a").To, arc.StartPoint);
      Near(doc.LineOf("b").From, arc.EndPoint);
      // An arc's tangent at its start is its plane's Y axis, so line a must be within 1° of
      // parallel to that axis.
      Assert.InRange(AngleDegrees(doc.LineOf("a"), new Line(arc.StartPoint, arc.StartPoint + arc.Plane.YAxis)), 0, 1);
    }

    [Fact]
    public void CollinearConnectionPutsBothLinesOnOneLine()
    {
      doc.AddLine("a", P(0, 0), P(4, 0));
      doc.AddLine("b", P(5, 1), P(9, 1));
      Run("CollinearConnection a b");
      var a = doc.LineOf("a");
      var b = doc.LineOf("b");
      Assert.Equal(0, Vector3d.CrossProduct(a.Direction, b.From - a.From).Length, Digits);
      // Both ends of b must lie on a's carrier line. A zero cross product with a's direction means
      // there is no sideways offset.
      Assert.Equal(0, Vector3d.CrossProduct(a.Direction, b.To - a.From).Length, Digits);
    }

    [Fact]
    public void LengthRatioConnectionScalesTheSecondLine()
    {
      doc.AddLine("a", P(0, 0), P(2, 0));
      doc.AddLine("b", P(0, 3), P(2, 3));
      Run("LengthRatioConnection a b 3");
      Assert.Equal(3 * doc.LineOf("a").Length, doc.LineOf("b").Length, Digits);
    }

    [Fact]
    public void ParallelConnectionMakesLinesParallel()
    {
      doc.AddLine("a", P(0, 0), P(4, 0));
      doc.AddLine("b", P(0, 2), P(4, 3));
      Run("ParallelConnection a b");
      Assert.Equal(0, AngleDegrees(doc.LineOf("a"), doc.LineOf("b")), 1);
    }

    [Fact]
    public void PerpendicularConnectionMakesLinesPerpendicular()
    {
      doc.AddLine("a", P(0, 0), P(4, 0));
      doc.AddLine("b", P(0, 0), P(3, 0));
      // Both lines start from the origin along X. The solve must turn them to 90° while keeping
      // the shared start and staying in the XY plane.
      Run("PerpendicularConnection a b");
      Assert.Equal(90, AngleDegrees(doc.LineOf("a"), doc.LineOf("b")), 1);
      Near(doc.LineOf("a").From, doc.LineOf("b").From);
      Assert.All(new[] { doc.LineOf("a"), doc.LineOf("b") }.SelectMany(l => new[] { l.From, l.To }), p => Assert.Equal(0, p.Z, Digits));
    }

    [Fact]
    public void OnLineConnectionPutsTheLineOnTheGivenLine()
    {
      doc.AddLine("a", P(0, 1), P(4, 2));
      Run("OnLineConnection a 0,5,0 1,5,0");
      Near(P(0, 5), doc.LineOf("a").From);
      Near(P(4, 5), doc.LineOf("a").To);
    }

    [Fact]
    public void PolylineSegmentStaysJoinedToTheRest()
    {
      doc.Objects.Add(new PolylineCurve(new[] { P(0, 0), P(2, 0), P(2, 2) }), "pl");
      // pl:0 picks the first polyline segment, from (0,0) to (2,0). Stretched from 2 to 4 about
      // its middle it runs from -1 to 3. That drags the shared vertex to (3,0), while the last
      // vertex stays at (2,2).
      Run("LengthConnection pl:0 pl:0 4");
      var polyline = doc.PolylineOf("pl");
      Assert.Equal(3, polyline.Count);
      Assert.Equal(4, polyline.SegmentAt(0).Length, Digits);
      Near(P(-1, 0), polyline[0]);
      Near(P(3, 0), polyline[1]);
      Near(P(2, 2), polyline[2]);
    }

    [Theory]
    [InlineData("ParallelConnection a a", "Selections must be different")]
    [InlineData("AngleConnection a c 30", "Unable to create arc from lines")]
    [InlineData("TangentArcConnection r a c", "Arc and lines must connect")]
    [InlineData("AngleConnection a r", "Not a polyline")]
    public void RefusedInputLeavesTheDocumentUnchanged(string script, string message)
    {
      // Line a ends at (4,0), where arc r starts. Line c starts at (1,1), away from a's end, so no
      // arc joins a and c. Arc r is not a polyline.
      doc.AddLine("a", P(0, 0), P(4, 0));
      doc.AddLine("c", P(1, 1), P(1, 5));
      doc.Objects.Add(new ArcCurve(new Arc(P(4, 0), P(5, 1), P(6, 0))), "r");
      // Geometry is captured first. A refused command must leave every object as it was and add no
      // connection.
      var before = doc.Objects.Select(o => o.Geometry).ToArray();
      var lines = new List<string>();
      Action<string> record = lines.Add;
      RhinoApp.CommandHistoryLine += record;
      try
      {
        // Run with echo off. The history must then hold the refusal message and nothing else.
        Assert.False(RhinoApp.RunScript(doc.RuntimeSerialNumber, script, false));
      }
      finally
      {
        RhinoApp.CommandHistoryLine -= record;
      }
      Assert.Equal(new[] { message }, lines);
      Assert.Equal(before, doc.Objects.Select(o => o.Geometry));
      Assert.Empty(new Connections(doc));
    }

    [Fact]
    public void DeletingAReferencedObjectAsksWhichConnectionsToRemove()
    {
      var a = doc.AddLine("a", P(0, 0), P(3, 0));
      doc.AddLine("b", P(0, 2), P(3, 2));
      Run("LengthConnection a a 5");
      Run("ParallelConnection a b");
      Run("LengthConnection b b 2");
      // Deleting opens a dialog, so the delete runs on the UI thread with the OK click armed
      // beforehand.
      UiThread.Run(() =>
      {
        UiThread.ClickWhenShown("Remove Connections", "OK");
        doc.Objects.Delete(a, true);
      });
      // Confirming removes the connections that use line a, Length 1 and the parallel connection.
      // It keeps Length 2, which uses only line b.
      Assert.Equal(new[] { "Length 2" }, new Connections(doc).Select(c => c.Name));
    }
  }
}
