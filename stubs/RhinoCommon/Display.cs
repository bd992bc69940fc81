// Stand-in for the host's display: conduits draw into a pipeline that records what was drawn.
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
  public enum PointStyle { Simple, X }

  public class DrawnItem
  {
    public GeometryBase Geometry;
    public Color Color;
    public int Thickness;
  }

  public class DisplayPipeline
  {
    public List<DrawnItem> Drawn { get; } = new List<DrawnItem>();
    public void DrawLine(Line line, Color color, int thickness) => DrawCurve(new LineCurve(line), color, thickness);
    public void DrawCurve(Curve curve, Color color, int thickness) => Drawn.Add(new DrawnItem { Geometry = curve, Color = color, Thickness = thickness });
    /// <summary>
    /// Point style is ignored here and the radius is kept in Thickness, whereas RhinoCommon draws
    /// the point in the given style and radius.
    /// </summary>
    public void DrawPoint(Point3d point, PointStyle style, int radius, Color color) =>
      Drawn.Add(new DrawnItem { Geometry = new Rhino.Geometry.Point(point), Color = color, Thickness = radius });
  }

  public class DrawEventArgs : EventArgs
  {
    internal DrawEventArgs(RhinoDoc doc, DisplayPipeline display) { RhinoDoc = doc; Display = display; }
    public RhinoDoc RhinoDoc { get; }
    public DisplayPipeline Display { get; }
  }

  public class DisplayConduit
  {
    static readonly List<DisplayConduit> conduits = new List<DisplayConduit>();
    public DisplayConduit() { conduits.Add(this); }
    public bool Enabled { get; set; }
    protected virtual void PostDrawObjects(DrawEventArgs e) { }

    internal static DisplayPipeline DrawAll(RhinoDoc doc)
    {
      var args = new DrawEventArgs(doc, new DisplayPipeline());
      foreach (var conduit in conduits.ToArray())
        if (conduit.Enabled)
          conduit.PostDrawObjects(args);
      return args.Display;
    }
  }
}
