/*
 * Highlights the objects of the connection selected in the connections panel after Rhino has drawn
 * its objects. On each pass it checks that the panel exists and is visible, then reads the
 * selected connection id and looks that connection up in the document being drawn. Each associated
 * identifier gets a color from a fixed palette. A sub-object identifier draws one segment of a
 * polyline or one component of a polycurve. A whole object draws as a curve, or as an X-style
 * point.
 */
using System;
using ConnectionsUI.ConnectionsSDK;
using Rhino;
using Rhino.Display;
using System.Drawing;

namespace ConnectionsUI
{
  class ConnectionsDisplayConduit : DisplayConduit
  {
    /// <summary>
    /// Colors are picked by the identifier's position in the connection's list.
    /// </summary>
    static readonly Color[] ContrastColors = new Color[] {
      Color.FromArgb(unchecked((int)0xFFFFB300)), // "FFB300"
      Color.FromArgb(unchecked((int)0xFF803E75)), // "803E75"
      Color.FromArgb(unchecked((int)0xFFFF6800)), // "FF6800"
      Color.FromArgb(unchecked((int)0xFFA6BDD7)), // "A6BDD7"
      Color.FromArgb(unchecked((int)0xFFC10020)), // "C10020"
      Color.FromArgb(unchecked((int)0xFFCEA262)), // "CEA262"
      Color.FromArgb(unchecked((int)0xFF817066)), // "817066"
    };

    public ConnectionsDisplayConduit()
    {
      // Turned on when it is created, so it draws from then on with no further call.
      Enabled = true;
    }

    protected override void PostDrawObjects(DrawEventArgs e)
    {
      if (e.RhinoDoc is null)
        return;

      var panel = Rhino.UI.Panels.GetPanel<ConnectionsPanel>(e.RhinoDoc);
      var isVisible = Rhino.UI.Panels.IsPanelVisible(typeof(ConnectionsPanel), true);

      if (panel is not null && isVisible)
      {
        var connectionId = panel.SelectedConnection;

        // Guid.Empty means the panel has no row selected, so nothing is drawn.
        if (connectionId != Guid.Empty)
        {
          var connections = new Connections(e.RhinoDoc);
          var connection = connections.FromId(connectionId);

          if (connection is not null)
          {
            var identifiers = connection.AssociatedIdentifiers;

            for (int i = 0; i < identifiers.Length; i++)
            {
              // The index wraps modulo the seven palette colors, so the eighth identifier (i = 7)
              // reuses the first color.
              var color = ContrastColors[i % ContrastColors.Length];

              HighlightIdentifier(e.RhinoDoc, identifiers[i], e.Display, color);
            }
          }
        }
      }
    }

    private void HighlightIdentifier(RhinoDoc doc, ConnectionObjectIdentifier identifier, DisplayPipeline pipe, Color color)
    {
      var rhinoObject = doc.Objects.Find(identifier.ObjectId);

      if (rhinoObject is null)
        return;

      if (identifier.IsSubObject)
      {
        var curve = rhinoObject.Geometry as Rhino.Geometry.Curve;

        if (curve is null)
          return;

        // The component index is used as a segment number. Indices outside 0 to SegmentCount - 1
        // draw nothing instead of reaching SegmentAt.
        var index = identifier.ComponentIndex.Index;

        if (curve.TryGetPolyline(out var polyline))
        {
          if (index >= 0 && index < polyline.SegmentCount)
            pipe.DrawLine(polyline.SegmentAt(index), color, 6);
        }
        else if (curve is Rhino.Geometry.PolyCurve polycurve)
        {
          // Curves that are neither polylines nor polycurves get no sub-object highlight.
          var component = Utils.CurveFromPolyCurveComponentIndex(polycurve, identifier.ComponentIndex);

          if (component is not null)
            pipe.DrawCurve(component, color, 6);
        }
      }
      else
      {
        // Whole-object geometry other than curves and points is not highlighted.
        if (rhinoObject.Geometry is Rhino.Geometry.Curve curve)
        {
          pipe.DrawCurve(curve, color, 6);
        }
        else if (rhinoObject.Geometry is Rhino.Geometry.Point point)
        {
          /* The default point display style may be hard to notice
           * due to the color of the point being highlighted. For this
           * reason the simple X style is used instead.
           */
          var style = PointStyle.X;

          pipe.DrawPoint(point.Location, style, 6, color);
        }
      }
    }
  }
}
