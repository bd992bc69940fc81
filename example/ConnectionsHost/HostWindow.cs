/*
 * Shows the document's geometry in a fitted top view, docks the plug-in's panel beside it, and
 * runs a command line whose history box echoes every RhinoApp.WriteLine. Execute handles a few
 * geometry commands itself and passes any other line to RhinoApp.RunScript. While such a command
 * waits for input, RhinoApp calls Ask through CommandLinePrompt, and Ask pumps window messages
 * until the key handler stores the user's line in answer. Paint turns the document's objects and
 * the last-drawn preview into polylines through PointsOf, scales them all to fit, and runs again
 * whenever the document's views are redrawn.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ConnectionsUI;
using Rhino;
using Rhino.Geometry;
using Rhino.UI;
using Point = Rhino.Geometry.Point;

namespace ConnectionsHost
{
  // The host's window: the top (XY) view on the left, the Connections panel docked on the right,
  // the command line and its history below.
  public class HostWindow
  {
    readonly RhinoDoc doc;
    readonly Eto.Forms.Form main = new Eto.Forms.Form { Title = "ConnectionsHost" };
    readonly Control view = new DoubleBufferedPanel { Dock = DockStyle.Fill, BackColor = Color.White };
    readonly TextBox history = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
    readonly TextBox commandLine = new TextBox { Dock = DockStyle.Bottom };
    readonly Label prompt = new Label { Dock = DockStyle.Bottom, Text = "Command:" };
    /// <summary>
    /// Null while Ask waits; the key handler sets it, and any non-null value, even an empty string,
    /// ends the wait.
    /// </summary>
    string answer;

    public HostWindow(RhinoDoc doc)
    {
      this.doc = doc;
      RhinoEtoApp.MainWindow = main;
      Form.Size = new Size(1000, 700);
      Panels.OpenPanel(typeof(ConnectionsPanel).GUID);
      var panel = Panels.GetPanel<ConnectionsPanel>(doc).ControlObject;
      panel.Dock = DockStyle.Fill;
      var split = new SplitContainer { Dock = DockStyle.Fill };
      split.Panel1.Controls.Add(view);
      split.Panel2.Controls.Add(panel);
      var bottom = new Panel { Dock = DockStyle.Bottom, Height = 150 };
      // WinForms docks the last-added control first, so the command line takes the bottom edge,
      // the prompt sits above it and the history fills the rest.
      bottom.Controls.Add(history);
      bottom.Controls.Add(prompt);
      bottom.Controls.Add(commandLine);
      // For the same reason the 150-pixel bottom strip is laid out before the split container,
      // which fills the remaining area.
      Form.Controls.Add(split);
      Form.Controls.Add(bottom);
      // Set after the split is filled and docked, giving the view 480 pixels on the left.
      split.SplitterDistance = 480;

      view.Paint += (s, e) => Paint(e.Graphics);
      view.Resize += (s, e) => view.Invalidate();
      doc.Views.Redrawn += (s, e) => view.Invalidate();
      Action<string> write = line => history.AppendText(line + Environment.NewLine);
      RhinoApp.CommandHistoryLine += write;
      RhinoApp.CommandLinePrompt = Ask;
      // The static event and the prompt hook outlive this window, so both are undone on close;
      // with the hook null, RhinoApp.NextWord gets no answer and a waiting command is cancelled.
      Form.FormClosed += (s, e) =>
      {
        RhinoApp.CommandHistoryLine -= write;
        RhinoApp.CommandLinePrompt = null;
        RhinoEtoApp.MainWindow = null;
      };
      commandLine.KeyDown += CommandLine_KeyDown;
    }

    public Form Form => (Form)main.ControlObject;
    public bool Exited { get; private set; }

    void CommandLine_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyCode != Keys.Enter && e.KeyCode != Keys.Escape)
        return;
      // Stops the key from reaching the single-line box, which would beep on Enter.
      e.SuppressKeyPress = true;
      // Escape answers with an empty line, which a waiting command takes as cancel.
      var line = e.KeyCode == Keys.Enter ? commandLine.Text : "";
      commandLine.Clear();
      // A prompt other than "Command:" means Ask is waiting, so the line, even a blank one,
      // becomes its answer; otherwise a non-blank line runs as a new command.
      if (answer == null && prompt.Text != "Command:")
        answer = line;
      else if (line.Trim().Length > 0)
        Execute(line);
    }

    // A command waits here for the user's line; with no window it is cancelled.
    string Ask(string question)
    {
      // Before Application.Run shows the form, as when Program runs a script file, a command that
      // needs more words than the script gave is cancelled at once.
      if (!Form.Visible)
        return null;
      prompt.Text = question;
      answer = null;
      // DoEvents lets the key handler run while the command is still inside this call; the loop
      // also ends, returning null, if the window closes.
      while (answer == null && Form.Visible)
      {
        Application.DoEvents();
        Thread.Sleep(10);
      }
      // Restored so that the next line typed is treated as a command.
      prompt.Text = "Command:";
      return answer;
    }

    // The host's own commands make and remove geometry; the others go to the plug-in.
    public void Execute(string line)
    {
      var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
      if (words.Length == 0)
        return;
      // Words from the third on are points and the second is the name: "line L1 0,0 5,5" gives
      // name "L1" and points (0,0,0) and (5,5,0). One unreadable point empties the list, so the
      // guarded cases below fail.
      var parsed = words.Skip(2).Select(ParsePoint).ToArray();
      var points = parsed.Contains(null) ? new Point3d[0] : parsed.Select(p => p.Value).ToArray();
      var name = words.Length > 1 ? words[1] : "";
      switch (words[0].ToLowerInvariant())
      {
        // The first case whose guard holds wins; when a guard fails, the bare labels further down
        // report the line as not doable.
        case "point" when points.Length == 1:
          Add(new Point(points[0]), name, line);
          break;
        case "line" when points.Length == 2:
          Add(new LineCurve(new Line(points[0], points[1])), name, line);
          break;
        case "polyline" when points.Length >= 2:
          Add(new PolylineCurve(points), name, line);
          break;
        case "arc" when points.Length == 3:
          // The arc runs from the first point through the second to the third.
          Add(new ArcCurve(new Arc(points[0], points[1], points[2])), name, line);
          break;
        // With no object of that name the case falls through to the "Cannot do" message.
        case "delete" when doc.Objects.FindByName(name) != null:
          RhinoApp.WriteLine(line);
          doc.Objects.Delete(doc.Objects.FindByName(name).Id, true);
          break;
        case "list":
          // Prints each object's name, its geometry type and the points PointsOf gives for it.
          foreach (var obj in doc.Objects)
            RhinoApp.WriteLine($"{obj.Name} {obj.Geometry.GetType().Name} {string.Join(" ", PointsOf(obj.Geometry).SelectMany(p => p))}");
          break;
        case "exit":
          // Program reads this to skip showing the window when a script ends with exit.
          Exited = true;
          Form.Close();
          break;
        case "point":
        case "line":
        case "polyline":
        case "arc":
        case "delete":
          RhinoApp.WriteLine($"Cannot do: {line}");
          break;
        default:
          // Any other first word is treated as a plug-in command, with the remaining words
          // answering its prompts.
          RhinoApp.RunScript(doc.RuntimeSerialNumber, line, true);
          break;
      }
      doc.Views.Redraw();
    }

    void Add(GeometryBase geometry, string name, string line)
    {
      RhinoApp.WriteLine(line);
      doc.Objects.Add(geometry, name);
    }

    static Point3d? ParsePoint(string word)
    {
      // Takes "x,y" or "x,y,z" with a dot as decimal mark; z defaults to 0, so "3,4" gives
      // (3,4,0), while "3,4,5,6" or "a,4" gives null.
      var c = word.Split(',').Select(s => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : double.NaN).ToArray();
      return c.Length < 2 || c.Length > 3 || c.Any(double.IsNaN) ? (Point3d?)null : new Point3d(c[0], c[1], c.Length > 2 ? c[2] : 0);
    }

    // The polylines that show a geometry in the view.
    static IEnumerable<Point3d[]> PointsOf(GeometryBase geometry)
    {
      // PolyCurve is matched first so it is split into segments, each traced in turn; geometry no
      // case matches, such as a mesh, yields no polylines and is neither drawn nor counted in the
      // bounds.
      switch (geometry)
      {
        case Point point:
          return new[] { new[] { point.Location } };
        case PolyCurve polyCurve:
          return Enumerable.Range(0, polyCurve.SegmentCount).SelectMany(i => PointsOf(polyCurve.SegmentCurve(i)));
        case Curve curve when curve.TryGetArc(out var arc):
          // 33 points make 32 equal angle steps from the start angle, so a half circle is drawn in
          // steps of pi/32.
          return new[] { Enumerable.Range(0, 33).Select(i => arc.PointAt(arc.AngleDomain.T0 + arc.Angle * i / 32)).ToArray() };
        case Curve curve when curve.TryGetPolyline(out var polyline):
          return new[] { polyline.ToArray() };
      }
      return Enumerable.Empty<Point3d[]>();
    }

    void Paint(Graphics g)
    {
      g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
      var objects = doc.Objects.Select(o => (o.Name, shapes: PointsOf(o.Geometry).ToArray())).ToArray();
      // Preview geometry from the last view redraw is drawn in its own color and width, and counts
      // toward the fitted bounds like the objects.
      var drawn = doc.Views.LastDrawn.Drawn.Select(d => (d, shapes: PointsOf(d.Geometry).ToArray())).ToArray();
      var all = objects.SelectMany(o => o.shapes).Concat(drawn.SelectMany(d => d.shapes)).SelectMany(p => p).ToArray();
      // With nothing to draw the view stays blank.
      if (all.Length == 0)
        return;
      double minX = all.Min(p => p.X), maxX = all.Max(p => p.X), minY = all.Min(p => p.Y), maxY = all.Max(p => p.Y);
      // Each extent is kept at least 1e-9 so a single point or an axis-aligned line cannot divide
      // by zero; the tighter axis sets the scale with a 10% margin per side. Example: a 500 by 400
      // view and a 10 by 2 extent give min(50, 200) times 0.8, or 40 pixels per unit.
      var scale = 0.8 * Math.Min(view.Width / Math.Max(maxX - minX, 1e-9), view.Height / Math.Max(maxY - minY, 1e-9));
      // The cap keeps tiny extents from being blown up: one unit never spans more than 80% of the
      // view's shorter side.
      scale = Math.Min(scale, 0.8 * Math.Min(view.Width, view.Height));
      // Centers the bounding box in the view and flips Y, since screen Y grows downward.
      PointF At(Point3d p) => new PointF(
        (float)(view.Width / 2 + (p.X - (minX + maxX) / 2) * scale), (float)(view.Height / 2 - (p.Y - (minY + maxY) / 2) * scale));
      void Draw(Point3d[] shape, Pen pen)
      {
        // A single point is drawn as an 8-pixel cross.
        if (shape.Length == 1)
        {
          var c = At(shape[0]);
          g.DrawLine(pen, c.X - 4, c.Y - 4, c.X + 4, c.Y + 4);
          g.DrawLine(pen, c.X - 4, c.Y + 4, c.X + 4, c.Y - 4);
        }
        else
          g.DrawLines(pen, shape.Select(At).ToArray());
      }
      // Previews are drawn first so the black objects appear over them; each preview's pen is
      // disposed, while the shared Pens.Black is left alone.
      foreach (var (d, shapes) in drawn)
        using (var pen = new Pen(d.Color, d.Thickness))
          foreach (var shape in shapes)
            Draw(shape, pen);
      foreach (var (name, shapes) in objects)
      {
        foreach (var shape in shapes)
          Draw(shape, Pens.Black);
        // The label sits at the middle point of the first polyline: the end point of a two-point
        // line, the midpoint of a sampled arc.
        if (shapes.Length > 0)
          g.DrawString(name, SystemFonts.DefaultFont, Brushes.DimGray, At(shapes[0][shapes[0].Length / 2]));
      }
    }

    class DoubleBufferedPanel : Panel
    {
      /// <summary>
      /// DoubleBuffered is protected in Control, so a subclass is needed to turn it on and avoid
      /// flicker when the whole view repaints.
      /// </summary>
      public DoubleBufferedPanel() { DoubleBuffered = true; }
    }
  }
}
