/*
 * Calls the native connection core through the SDK wrapper types, and calls the
 * UnsafeNativeMethods entry points directly, with no commands or UI. It checks how a connection
 * store copies, names, renames and removes connections, and what it reports through the static
 * event watcher. It also checks each type's name and icon, and the native helpers that build or
 * validate arcs between lines and pick a segment out of a poly curve.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConnectionNativeMethods;
using ConnectionsUI.ConnectionsSDK;
using Rhino.Geometry;
using Xunit;
using static ConnectionsUI.Tests.Host;

namespace ConnectionsUI.Tests
{
  // The native core Connections.rhp through the plug-in's SDK wrappers.
  public class NativeCoreTests
  {
    [Fact]
    public void StoredConnectionKeepsItsFieldsNameAndEvents()
    {
      var doc = NewDoc();
      var lineId = doc.AddLine("a", P(0, 0), P(3, 0));
      var events = new List<string>();
      // The handlers are kept in variables so the finally block can detach them. The watcher is
      // static, so a handler left attached would also see later tests' events.
      EventHandler<ConnectionsEventArgs> added = (s, e) => events.Add("added " + e.Connection.Name);
      EventHandler<ConnectionsEventArgs> removed = (s, e) => events.Add("removed " + e.Connection.Name);
      EventHandler<ConnectionEventArgs> changed = (s, e) => events.Add("changed " + e.Connection.Name);
      ConnectionsEventWatcher.OnConnectionAdded += added;
      ConnectionsEventWatcher.OnConnectionRemoved += removed;
      ConnectionsEventWatcher.OnConnectionChanged += changed;
      try
      {
        var connections = new Connections(doc);
        // Segment 0 of the line's curve. An identifier with a component index counts as a
        // sub-object.
        var segment = new ComponentIndex(ComponentIndexType.PolycurveSegment, 0);
        using (var made = new LengthConnection { Identifier = new ConnectionObjectIdentifier(lineId, segment), TargetLength = 4.5 })
        {
          connections.Add(made);
          // A second, empty connection of the same type gets the next number in the name sequence.
          connections.Add(new LengthConnection());
          var stored = (LengthConnection)connections.FromId(made.Id);
          Assert.Equal(4.5, stored.TargetLength);
          Assert.Equal(lineId, stored.Identifier.ObjectId);
          Assert.Equal(segment, stored.Identifier.ComponentIndex);
          Assert.Equal("Length 1", stored.Name);
          Assert.Equal("Length 2", connections.Last().Name);
          Assert.Equal("Length", stored.TypeName);
          Assert.Equal(Connections.LengthConnectionId, stored.TypeId);
          Assert.Equal(doc.RuntimeSerialNumber, stored.DocSerialNumber);
          Assert.Equal(new[] { lineId }, stored.AssociatedIdentifiers.Select(i => i.ObjectId));
          Assert.True(stored.AssociatedIdentifiers[0].IsSubObject);

          // Renaming the stored connection raises the changed event under the new name.
          stored.Name = "Beam";
          made.TargetLength = 1; // not stored: the store keeps its copy
          Assert.Equal("Beam", connections.FromId(made.Id).Name);
          Assert.Equal(4.5, ((LengthConnection)connections.FromId(made.Id)).TargetLength);
          connections.Remove(made.Id);
          Assert.Null(connections.FromId(made.Id));
          Assert.Single(connections);
        }
      }
      finally
      {
        ConnectionsEventWatcher.OnConnectionAdded -= added;
        ConnectionsEventWatcher.OnConnectionRemoved -= removed;
        ConnectionsEventWatcher.OnConnectionChanged -= changed;
      }
      // Compared after detaching. The changed and removed entries both carry the new name, Beam.
      Assert.Equal(new[] { "added Length 1", "added Length 2", "changed Beam", "removed Beam" }, events);
    }

    [Fact]
    public void EachTypeHasItsTypeNameAndAnIconOfTheAskedSize()
    {
      var doc = NewDoc();
      var connections = new Connections(doc);
      Connection[] made = { new AngleConnection(), new AnchorConnection(), new EqualLengthConnection(), new EqualAngleConnection(),
        new TangentArcConnection(), new CollinearConnection(), new LengthRatioConnection(), new ParallelConnection(),
        new PerpendicularConnection(), new OnLineConnection() };
      foreach (var connection in made)
        connections.Add(connection);
      Assert.Equal(new[] { "Angle", "Anchor", "Equal Length", "Equal Angle", "Tangent Arc", "Collinear", "Length Ratio", "Parallel", "Perpendicular", "On Line" },
        connections.Select(c => c.TypeName));
      Assert.Equal(made.Select(c => c.GetType()), connections.Select(c => c.GetType()));
      // Only the first two types are checked: the angle connection supports a widget and the
      // anchor does not.
      Assert.Equal(new[] { true, false }, connections.Take(2).Select(c => c.SupportsWidget));
      // The icon is drawn at whatever size is asked for, here a non-square 18×20.
      var icon = connections.First().GetIcon(new System.Drawing.Size(18, 20));
      Assert.Equal(new System.Drawing.Size(18, 20), icon.Size);
    }

    [Fact]
    public void GetArcTurnsCounterClockwiseFromLineOneAndRefusesLinesThatDoNotMeet()
    {
      Line one = new Line(P(4, 0), P(0, 0)), two = new Line(P(0, 0), P(0, 2));
      var arc = new Arc();
      Assert.True(UnsafeNativeMethods.GetArc(ref one, ref two, ref arc));
      // The arc turns 90° from line one to line two, with radius 1, centred on the point where the
      // lines meet. Swapping the lines gives the other way round, 270°.
      Assert.Equal(90, arc.AngleDegrees, 6);
      Assert.Equal(1, arc.Radius, 6);
      Assert.Equal(0, arc.Center.DistanceTo(P(0, 0)), 6);
      Assert.True(UnsafeNativeMethods.GetArc(ref two, ref one, ref arc));
      Assert.Equal(270, arc.AngleDegrees, 6);

      Line parallel = new Line(P(0, 0), P(-3, 0)), apart = new Line(P(1, 1), P(1, 5));
      // Refused when the lines meet but run along one direction, and when line two starts away
      // from line one's end.
      Assert.False(UnsafeNativeMethods.GetArc(ref one, ref parallel, ref arc));
      Assert.False(UnsafeNativeMethods.GetArc(ref one, ref apart, ref arc));
    }

    [Fact]
    public void ValidTangentArcNeedsLineOneAtTheStartAndLineTwoAtTheEnd()
    {
      // The arc starts at (0,0) heading +Y and ends at (1,1). Line one must end at the start, and
      // line two must meet the end. Swapping the lines, or using a line that touches neither end,
      // fails.
      var arc = new Arc(P(0, 0), new Vector3d(0, 1, 0), P(1, 1));
      Line one = new Line(P(0, -4), P(0, 0)), two = new Line(P(5, 1), P(1, 1)), elsewhere = new Line(P(3, 3), P(4, 4));
      Assert.True(UnsafeNativeMethods.ValidTangentArc(ref one, ref two, ref arc));
      Assert.False(UnsafeNativeMethods.ValidTangentArc(ref two, ref one, ref arc));
      Assert.False(UnsafeNativeMethods.ValidTangentArc(ref one, ref elsewhere, ref arc));
    }

    [Fact]
    public void PolyCurveSegmentComesBackByComponentIndex()
    {
      var polyCurve = new PolyCurve();
      polyCurve.Append(new LineCurve(new Line(P(0, 0), P(1, 0))));
      polyCurve.Append(new ArcCurve(new Arc(P(1, 0), P(2, 1), P(3, 0))));
      // Index 1 is the second appended segment, the arc through (1,0), (2,1) and (3,0), with
      // centre (2,0). Index 2 is past the last segment and gives null.
      var segment = Utils.CurveFromPolyCurveComponentIndex(polyCurve, new ComponentIndex(ComponentIndexType.PolycurveSegment, 1));
      Assert.True(segment.TryGetArc(out var arc));
      Assert.Equal(0, arc.Center.DistanceTo(P(2, 0)), 6);
      Assert.Null(Utils.CurveFromPolyCurveComponentIndex(polyCurve, new ComponentIndex(ComponentIndexType.PolycurveSegment, 2)));
    }
  }
}
