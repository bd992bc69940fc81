/*
 * Test helpers. Host loads the plug-in through PlugIn.LoadPlugIn, makes a new document, adds line
 * curves under names and reads geometry back by name. UiThread runs actions one at a time on one
 * background STA thread, blocks the caller until each action ends and rethrows its exception on
 * the caller. ClickWhenShown uses a WinForms timer, which only ticks while its thread pumps
 * messages. It must therefore be called on that thread before code that shows a window and pumps
 * messages, such as a modal dialog.
 */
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

    /// <summary>
    /// Takes the first object with that name. A missing name, or geometry that is not a LineCurve,
    /// throws.
    /// </summary>
    public static Line LineOf(this RhinoDoc doc, string name) => ((LineCurve)doc.Objects.FindByName(name).Geometry).Line;

    public static Polyline PolylineOf(this RhinoDoc doc, string name)
    {
      ((Curve)doc.Objects.FindByName(name).Geometry).TryGetPolyline(out var polyline);
      return polyline;
    }

    /// <summary>
    /// Compares directions rather than lines, so the result runs from 0 to 180: lines along +X and
    /// -X give 180, not 0.
    /// </summary>
    public static double AngleDegrees(Line a, Line b) => RhinoMath.ToDegrees(Vector3d.VectorAngle(a.Direction, b.Direction));
  }
}

namespace ConnectionsUI.Tests
{
  // WinForms wants one thread for all its windows: the tests that show any run on this one.
  static class UiThread
  {
    static readonly System.Collections.Concurrent.BlockingCollection<Action> work = new System.Collections.Concurrent.BlockingCollection<Action>();

    static UiThread()
    {
      var thread = new System.Threading.Thread(() => { foreach (var action in work.GetConsumingEnumerable()) action(); }) { IsBackground = true };
      thread.SetApartmentState(System.Threading.ApartmentState.STA);
      thread.Start();
    }

    /// <summary>
    /// Called from the UI thread itself this never returns, since the queued action waits behind
    /// the one that is running.
    /// </summary>
    public static void Run(Action action)
    {
      Exception error = null;
      using (var done = new System.Threading.ManualResetEventSlim())
      {
        work.Add(() =>
        {
          try { action(); }
          catch (Exception e) { error = e; }
          finally { done.Set(); }
        });
        done.Wait();
      }
      if (error != null)
        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
    }

    // Clicks the named button of the first open window with that title, once it shows.
    public static void ClickWhenShown(string title, string button, Action<System.Windows.Forms.Form> check = null)
    {
      var timer = new System.Windows.Forms.Timer { Interval = 50 };
      timer.Tick += (s, e) =>
      {
        var form = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().FirstOrDefault(f => f.Text == title && f.Visible);
        var target = form == null ? null : Find(form, button);
        // The timer keeps running, so it polls again every 50 ms until both the window and the
        // button show.
        if (target == null)
          return;
        timer.Stop();
        check?.Invoke(form);
        target.PerformClick();
      };
      timer.Start();
    }

    static System.Windows.Forms.Button Find(System.Windows.Forms.Control control, string text) =>
      control is System.Windows.Forms.Button b && b.Text == text ? b
        : control.Controls.Cast<System.Windows.Forms.Control>().Select(c => Find(c, text)).FirstOrDefault(c => c != null);
  }
}
