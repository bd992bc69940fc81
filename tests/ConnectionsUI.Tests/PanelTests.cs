/*
 * Drives the Connections panel and the per-type panels through the WinForms controls behind their
 * Eto wrappers. It reads private fields by reflection and raises key and click events directly.
 * InWindow sets up three named lines, runs the given command scripts, shows the host window and
 * passes the document's panel to the test. Type answers command-line prompts from a timer, so a
 * command started by a click can be fed its input. The tests check selection, highlighting,
 * widgets, renaming, deleting and solving again after a value changes.
 */
using System;
using System.Linq;
using System.Reflection;
using ConnectionsHost;
using ConnectionsUI.ConnectionsSDK;
using Rhino;
using Rhino.Geometry;
using Rhino.UI;
using Rhino.UI.Controls;
using Xunit;
using static ConnectionsUI.Tests.Host;
using WF = System.Windows.Forms;

namespace ConnectionsUI.Tests
{
  // The Connections panel and the per-type panels, used in the host's window as a user would.
  public class PanelTests
  {
    /// <summary>
    /// Looks up a non-public instance field by its exact name on the object's runtime type and
    /// casts the value.
    /// </summary>
    static T Field<T>(object o, string name) =>
      (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

    /// <summary>
    /// OnKeyDown is protected, so it is invoked by reflection to raise the key without a real
    /// keystroke.
    /// </summary>
    static void Press(WF.Control control, WF.Keys key) =>
      typeof(WF.Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { new WF.KeyEventArgs(key) });

    /// <summary>
    /// PerformClick on the underlying WinForms button raises the Eto click handlers, as a user's
    /// click would.
    /// </summary>
    static void Click(Eto.Forms.Control button) => ((WF.Button)button.ControlObject).PerformClick();

    // A document with named lines and connections, shown in the host's window.
    static void InWindow(Action<RhinoDoc, HostWindow, ConnectionsPanel> test, params string[] script) => UiThread.Run(() =>
    {
      var doc = NewDoc();
      doc.AddLine("a", P(0, 0), P(3, 0));
      doc.AddLine("b", P(0, 0), P(0, 2));
      doc.AddLine("c", P(5, 0), P(9, 1));
      // Scripts run before the window is created, so the panel starts with their connections
      // already listed.
      foreach (var line in script)
        Assert.True(RhinoApp.RunScript(doc.RuntimeSerialNumber, line, false), line);
      var window = new HostWindow(doc);
      window.Form.Show();
      try
      {
        test(doc, window, Panels.GetPanel<ConnectionsPanel>(doc));
      }
      finally
      {
        window.Form.Close();
      }
    });

    // Answers the command line's prompts with these lines, one each, as the user would type them.
    static void Type(HostWindow window, params string[] lines)
    {
      var commandLine = Field<WF.TextBox>(window, "commandLine");
      var prompt = Field<WF.Label>(window, "prompt");
      var timer = new WF.Timer { Interval = 20 };
      var next = 0;
      timer.Tick += (s, e) =>
      {
        // Skips the tick while no command is asking (the prompt reads Command:) or while the
        // previous answer has not been taken yet. That way each line answers exactly one prompt.
        if (prompt.Text == "Command:" || Field<string>(window, "answer") != null)
          return;
        // Each tick sends at most one line and presses Enter, as a user would.
        commandLine.Text = lines[next++];
        Press(commandLine, WF.Keys.Enter);
        if (next == lines.Length)
          timer.Stop();
      };
      timer.Start();
    }

    static WF.DataGridView Grid(ConnectionsPanel panel) => (WF.DataGridView)Field<Eto.Forms.GridView>(panel, "connectionsView").ControlObject;

    static void Select(ConnectionsPanel panel, int row)
    {
      // Clearing first leaves only the given row selected.
      Grid(panel).ClearSelection();
      Grid(panel).Rows[row].Selected = true;
    }

    [Fact]
    public void ConnectionsUiTestShowsThePanelWithEachConnectionsIconAndName()
    {
      var doc = NewDoc();
      doc.AddLine("a", P(0, 0), P(3, 0));
      Assert.True(RhinoApp.RunScript(doc.RuntimeSerialNumber, "LengthConnection a a 5", false));
      UiThread.Run(() =>
      {
        // The panel does not exist until the ConnectionsUiTest command opens it.
        Assert.Null(Panels.GetPanel<ConnectionsPanel>(doc));
        Assert.True(RhinoApp.RunScript(doc.RuntimeSerialNumber, "ConnectionsUiTest", false));
        Assert.True(Panels.IsPanelVisible(typeof(ConnectionsPanel), true));
        var row = Grid(Panels.GetPanel<ConnectionsPanel>(doc)).Rows.Cast<WF.DataGridViewRow>().Single();
        // Column 1 holds the name and column 0 the icon, drawn at 18×18.
        Assert.Equal("Length 1", row.Cells[1].Value);
        Assert.Equal(new System.Drawing.Size(18, 18), ((System.Drawing.Image)row.Cells[0].Value).Size);
      });
    }

    [Fact]
    public void SelectingRenamingAndDeletingInTheList() => InWindow((doc, window, panel) =>
    {
      var grid = Grid(panel);
      // Editing the name cell renames the stored connection.
      grid.Rows[0].Cells[1].Value = "Beam";
      Assert.Equal("Beam", new Connections(doc).First().Name);

      Select(panel, 0);
      Assert.IsType<LengthConnectionPanel>(Field<Eto.Forms.Panel>(panel, "connectionUiHolder").Content);
      // The selected connection's geometry is drawn with thickness 6.
      var highlighted = (LineCurve)doc.Views.LastDrawn.Drawn.Single(d => d.Thickness == 6).Geometry;
      Assert.Equal(doc.LineOf("a"), highlighted.Line);

      var showWidget = Field<Eto.Forms.Button>(panel, "showWidgetButton");
      Assert.True(showWidget.Enabled);
      Click(showWidget);
      var widget = doc.Views.WidgetLines.Single();
      // After the script, line a runs from -1 to 4. The widget starts at a's start point and shows
      // the target length, 5.
      Assert.Equal(doc.LineOf("a").From, widget.From);
      Assert.Equal(5, widget.Length, 6);
      Assert.Contains(doc.Views.LastDrawn.Drawn, d => ((LineCurve)d.Geometry).Line.Equals(widget));

      Select(panel, 1);
      Assert.IsType<EqualLengthConnectionPanel>(Field<Eto.Forms.Panel>(panel, "connectionUiHolder").Content);
      // The equal-length connection has no widget, so the button is disabled. Both of its lines, b
      // and c, are highlighted.
      Assert.False(showWidget.Enabled);
      Assert.Equal(2, doc.Views.LastDrawn.Drawn.Count(d => d.Thickness == 6));

      // Delete removes the selected row's connection, leaving only the renamed one.
      Press(grid, WF.Keys.Delete);
      Assert.Equal(new[] { "Beam" }, new Connections(doc).Select(c => c.Name));
      Assert.Equal(1, grid.Rows.Count);
    }, "LengthConnection a a 5", "EqualLengthConnection b c");

    [Fact]
    public void AddButtonRunsTheChosenCommandWhichAsksOnTheCommandLine() => InWindow((doc, window, panel) =>
    {
      Click(Field<ImageButton>(panel, "addConnectionButton"));
      var menu = Eto.Forms.ContextMenu.LastShown.ControlObject;
      Assert.Equal(11, menu.Items.Count);
      // Armed before the click, so the timer can answer the two lines and the length that the
      // Length command asks for.
      Type(window, "a", "a", "4");
      menu.Items.Cast<WF.ToolStripItem>().Single(i => i.Text == "Length").PerformClick();
      // Pumps window messages for up to ten seconds, until the solve has made line a 4 long, so
      // the timer ticks and the command can finish.
      for (var end = DateTime.Now.AddSeconds(10); doc.LineOf("a").Length < 3.999 && DateTime.Now < end;)
        WF.Application.DoEvents();
      Assert.Equal(4, doc.LineOf("a").Length, 3);
      Assert.Equal("Length 1", Grid(panel).Rows[0].Cells[1].Value);
    });

    [Fact]
    public void TypePanelsChangeTheConnectionAndSolveAgain() => InWindow((doc, window, panel) =>
    {
      Select(panel, 0);
      // Each value change is written to the selected connection and solved again. Line c, set to 5
      // by the script, becomes 7.
      Field<NumericUpDownWithUnitParsing>(ConnectionPanels.GetPanelForType(Connections.LengthConnectionId), "targetLengthInput").Value = 7;
      Assert.Equal(7, doc.LineOf("c").Length, 3);

      Select(panel, 1);
      Field<NumericUpDownWithUnitParsing>(ConnectionPanels.GetPanelForType(Connections.AngleConnectionId), "targetAngleInput").Value = 45;
      Assert.Equal(45, AngleDegrees(doc.LineOf("a"), doc.LineOf("b")), 1);
      // The panel takes degrees, while the connection stores radians: 45° is stored as π/4.
      Assert.Equal(Math.PI / 4, ((AngleConnection)new Connections(doc).ElementAt(1)).TargetAngle, 6);

      Select(panel, 2);
      Field<NumericUpDownWithUnitParsing>(ConnectionPanels.GetPanelForType(Connections.LengthRatioConnectionId), "ratioInput").Value = 2;
      Assert.Equal(2 * doc.LineOf("a").Length, doc.LineOf("b").Length, 3);

      Select(panel, 3);
      var onLine = ConnectionPanels.GetPanelForType(Connections.OnLineConnectionId);
      // The on-line panel shows the name of the object it moves, line c.
      Assert.Equal("c", Field<Eto.Forms.Label>(onLine, "objectNameLabel").Text);
      // Armed before the click, so the line that the button asks for is answered with a line on y
      // = -5.
      Type(window, "0,-5,0 1,-5,0");
      Click(Field<Eto.Forms.Button>(onLine, "setLineButton"));
      Assert.Equal(-5, doc.LineOf("c").From.Y, 3);
      Assert.Equal(-5, doc.LineOf("c").To.Y, 3);
    }, "LengthConnection c c 5", "AngleConnection a b 90", "LengthRatioConnection a b 1", "OnLineConnection c 0,0,0 1,0,0");
  }
}
