// Stand-in for the host's documents: objects with ids and names, selection, and views that run
// the display conduits.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Display;
using Rhino.Geometry;

namespace Rhino
{
  public class RhinoDoc
  {
    static uint nextSerialNumber = 1;
    static readonly Dictionary<uint, RhinoDoc> docs = new Dictionary<uint, RhinoDoc>();

    RhinoDoc()
    {
      Runtime.RhinoCore.Install();
      RuntimeSerialNumber = nextSerialNumber++;
      Objects = new DocObjects.Tables.ObjectTable(this);
      Views = new Display.ViewTable(this);
      docs[RuntimeSerialNumber] = this;
    }

    // A new, empty document that becomes the active one.
    public static RhinoDoc Create(string modelTemplateFileName) => ActiveDoc = new RhinoDoc();

    public static RhinoDoc ActiveDoc { get; set; }
    public uint RuntimeSerialNumber { get; }
    public DocObjects.Tables.ObjectTable Objects { get; }
    public Display.ViewTable Views { get; }

    public static RhinoDoc FromRuntimeSerialNumber(uint serialNumber) =>
      docs.TryGetValue(serialNumber, out var doc) ? doc : null;
  }
}

namespace Rhino.DocObjects
{
  [Flags]
  public enum ObjectType : uint { None = 0, Point = 1, Curve = 4, Mesh = 32, AnyObject = 0xFFFFFFFF }

  public class RhinoObject
  {
    internal RhinoObject(Guid id, string name, GeometryBase geometry) { Id = id; Name = name; Geometry = geometry; }
    public Guid Id { get; }
    public string Name { get; set; }
    public GeometryBase Geometry { get; internal set; }
    /// <summary>
    /// A settable flag in this stub; RhinoCommon's RhinoObject instead has IsSelected(bool) as a
    /// method that returns an int.
    /// </summary>
    public bool IsSelected { get; internal set; }
    internal bool Matches(ObjectType filter) =>
      filter == ObjectType.AnyObject || (filter.HasFlag(ObjectType.Curve) && Geometry is Curve) ||
      (filter.HasFlag(ObjectType.Point) && Geometry is Point) || (filter.HasFlag(ObjectType.Mesh) && Geometry is Mesh);
  }

  public class ObjRef
  {
    readonly RhinoDoc doc;
    internal ObjRef(RhinoDoc doc, Guid objectId, ComponentIndex componentIndex)
    {
      this.doc = doc;
      ObjectId = objectId;
      GeometryComponentIndex = componentIndex;
    }

    public Guid ObjectId { get; }
    public ComponentIndex GeometryComponentIndex { get; }
    public RhinoObject Object() => doc.Objects.FindId(ObjectId);

    // The picked curve: for a sub-object pick, the segment of the polyline or polycurve.
    public Curve Curve()
    {
      var curve = Object()?.Geometry as Curve;
      if (curve == null || GeometryComponentIndex.IsUnset())
        return curve;
      var index = GeometryComponentIndex.Index;
      if (curve is PolyCurve polyCurve)
        return polyCurve.SegmentCurve(index);
      if (curve.TryGetPolyline(out var polyline) && index >= 0 && index < polyline.SegmentCount)
        return new LineCurve(polyline.SegmentAt(index));
      return null;
    }

    public static bool operator ==(ObjRef a, ObjRef b) =>
      ReferenceEquals(a, b) || (a is object && b is object && a.ObjectId == b.ObjectId && a.GeometryComponentIndex.Equals(b.GeometryComponentIndex));
    public static bool operator !=(ObjRef a, ObjRef b) => !(a == b);
    public override bool Equals(object obj) => obj is ObjRef o && this == o;
    public override int GetHashCode() => ObjectId.GetHashCode() ^ GeometryComponentIndex.Index;
  }
}

namespace Rhino.DocObjects.Tables
{
  public class ObjectTable : IEnumerable<RhinoObject>
  {
    readonly RhinoDoc doc;
    readonly List<RhinoObject> objects = new List<RhinoObject>();
    internal ObjectTable(RhinoDoc doc) { this.doc = doc; }

    public Guid Add(GeometryBase geometry, string name)
    {
      var obj = new RhinoObject(Guid.NewGuid(), name, geometry);
      objects.Add(obj);
      return obj.Id;
    }

    public RhinoObject FindId(Guid id) => objects.FirstOrDefault(o => o.Id == id);
    public RhinoObject Find(Guid id) => FindId(id);
    public RhinoObject FindByName(string name) => objects.FirstOrDefault(o => o.Name == name);

    public bool Replace(Guid id, GeometryBase geometry)
    {
      var obj = FindId(id);
      if (obj == null || geometry == null)
        return false;
      obj.Geometry = geometry;
      return true;
    }

    // Deleting raises the host's deleted-object event in RhinoCore.
    public bool Delete(Guid id, bool quiet)
    {
      var obj = FindId(id);
      if (obj == null)
        return false;
      objects.Remove(obj);
      Runtime.RhinoCore.RhObjectDeleted(doc.RuntimeSerialNumber, ref id);
      // Unlike RhinoCommon, where deleting leaves the redraw to a later Views.Redraw call, this
      // stub redraws every time an object is deleted.
      doc.Views.Redraw();
      return true;
    }

    public bool Select(Guid id) => FindId(id) is RhinoObject obj && (obj.IsSelected = true);

    public int UnselectAll()
    {
      var count = objects.Count(o => o.IsSelected);
      objects.ForEach(o => o.IsSelected = false);
      return count;
    }

    public IEnumerator<RhinoObject> GetEnumerator() => objects.ToList().GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}

namespace Rhino.Display
{
  public class ViewTable
  {
    readonly RhinoDoc doc;
    internal ViewTable(RhinoDoc doc) { this.doc = doc; }

    // What the last redraw drew over the objects: display conduits and widgets.
    public DisplayPipeline LastDrawn { get; private set; } = new DisplayPipeline();
    public List<Line> WidgetLines { get; internal set; } = new List<Line>();
    public event EventHandler Redrawn;

    /// <summary>
    /// Draws the conduits into a recorded pipeline rather than onto a screen, so LastDrawn holds
    /// what was drawn.
    /// </summary>
    public void Redraw()
    {
      LastDrawn = DisplayConduit.DrawAll(doc);
      foreach (var line in WidgetLines)
        LastDrawn.DrawLine(line, System.Drawing.Color.Blue, 2);
      Redrawn?.Invoke(this, EventArgs.Empty);
    }
  }
}
