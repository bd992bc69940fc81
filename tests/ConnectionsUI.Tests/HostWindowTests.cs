/*
 * Drives the host window's command line with plain text, records what Rhino prints to the command
 * history, and checks the geometry created, listed and deleted, the solve and the Exit flag. The
 * whole test runs on the UI thread because the window's form is shown.
 */
using System.Collections.Generic;
using System.Linq;
using ConnectionsHost;
using ConnectionsUI.ConnectionsSDK;
using Rhino;
using Rhino.Geometry;
using Xunit;
using static ConnectionsUI.Tests.Host;

namespace ConnectionsUI.Tests
{
  // The start: the host window's own commands beside the plug-in's.
  public class HostWindowTests
  {
    [Fact]
    public void HostCommandsMakeListAndDeleteGeometry() => UiThread.Run(() =>
    {
      var doc = NewDoc();
      var window = new HostWindow(doc);
      window.Form.Show();
      var lines = new List<string>();
      // Kept in a variable so that the same delegate can be unsubscribed in the finally block.
      System.Action<string> record = lines.Add;
      RhinoApp.CommandHistoryLine += record;
      try
      {
        foreach (var line in new[] { "Point p 1,2,0", "Line a 0,0,0 3,0,0", "Polyline pl 0,1 2,1 2,3", "Arc r 0,0,0 1,1,0 2,0,0", "Line bad 0,0,0", "LengthConnection a a 5", "List" })
          window.Execute(line);
        Assert.Contains("Cannot do: Line bad 0,0,0", lines);
        // List prints one line per object as the last output, so the final four history lines are
        // its listing. Line a reads -1,0,0 4,0,0 because the length goal stretched it from 0..3 to
        // length 5 about its middle: 1.5 minus and plus 2.5.
        var listed = lines.Skip(lines.Count - 4).ToArray();
        Assert.Equal(new[] { "p Point 1,2,0", "a LineCurve -1,0,0 4,0,0", "pl PolylineCurve 0,1,0 2,1,0 2,3,0" }, listed.Take(3));
        Assert.StartsWith("r ArcCurve 0,0,0", listed[3]);
        Assert.EndsWith("2,0,0", listed[3]);

        window.Execute("Delete r");
        Assert.Null(doc.Objects.FindByName("r"));
        // Armed before the delete. Removing a, which a connection references, opens this dialog,
        // and the dialog must be owned by the window's form.
        UiThread.ClickWhenShown("Remove Connections", "OK", dialog => Assert.Same(window.Form, dialog.Owner));
        window.Execute("Delete a");
        Assert.Empty(new Connections(doc));
        window.Execute("Exit");
        Assert.True(window.Exited);
      }
      finally
      {
        RhinoApp.CommandHistoryLine -= record;
        window.Form.Close();
      }
    });
  }
}
