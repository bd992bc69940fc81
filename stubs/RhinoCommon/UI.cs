// Stand-in for the host's user interface: dockable per-document panels, the main window,
// image resources (blank placeholder art) and the numeric input control.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Rhino.PlugIns;
using WF = System.Windows.Forms;

namespace Rhino.UI
{
  public enum PanelType { PerDoc = 0, System = 1 }
  public enum ShowPanelReason { Show = 0, Hide = 1 }

  public interface IPanel
  {
    void PanelShown(uint documentSerialNumber, ShowPanelReason reason);
    void PanelHidden(uint documentSerialNumber, ShowPanelReason reason);
    void PanelClosing(uint documentSerialNumber, bool onCloseDocument);
  }

  public static class Panels
  {
    static readonly Dictionary<Guid, Type> registered = new Dictionary<Guid, Type>();
    static readonly Dictionary<(Guid, uint), object> instances = new Dictionary<(Guid, uint), object>();
    static readonly HashSet<object> visible = new HashSet<object>();

    /// <summary>
    /// Only the type is kept, keyed by its GUID. The plug-in, caption, icon and panel type are
    /// ignored, unlike RhinoCommon, which uses them for the panel's tab.
    /// </summary>
    public static void RegisterPanel(PlugIn plugin, Type type, string caption, Assembly iconAssembly, string iconResourceId, PanelType panelType) =>
      registered[type.GUID] = type;

    // Opens the panel for the active document and tells it it is shown.
    public static void OpenPanel(Guid panelId)
    {
      var doc = RhinoDoc.ActiveDoc;
      if (doc == null || !registered.TryGetValue(panelId, out var type))
        return;
      if (!instances.TryGetValue((panelId, doc.RuntimeSerialNumber), out var panel))
        instances[(panelId, doc.RuntimeSerialNumber)] = panel = Activator.CreateInstance(type);
      if (visible.Add(panel))
        (panel as IPanel)?.PanelShown(doc.RuntimeSerialNumber, ShowPanelReason.Show);
    }

    public static T GetPanel<T>(RhinoDoc doc) where T : class =>
      instances.TryGetValue((typeof(T).GUID, doc.RuntimeSerialNumber), out var panel) ? panel as T : null;

    /// <summary>
    /// isSelectedTab is ignored and visibility is checked across all documents. In RhinoCommon,
    /// passing true also requires the panel to be the selected tab.
    /// </summary>
    public static bool IsPanelVisible(Type panelType, bool isSelectedTab) => visible.Any(p => p.GetType() == panelType);
  }

  public static class RhinoEtoApp
  {
    public static Eto.Forms.Window MainWindow { get; set; }
  }

  public static class EtoExtensions
  {
    public static Eto.Drawing.Bitmap ToEto(this System.Drawing.Bitmap bitmap) => bitmap == null ? null : new Eto.Drawing.Bitmap(bitmap);
  }

  public static class ImageResources
  {
    public static string SvgFromResourceId(string resourceId, Assembly assembly)
    {
      using (var stream = assembly.GetManifestResourceStream(resourceId))
        return stream == null ? null : new StreamReader(stream).ReadToEnd();
    }
  }
}

namespace Rhino.UI.Controls
{
  public class ImageButton : Eto.Forms.Button
  {
    Eto.Drawing.Image image;
    public Eto.Drawing.Image Image
    {
      get => image;
      set
      {
        image = value;
        ControlObject.MinimumSize = new System.Drawing.Size(24, 24);
        ((WF.Button)ControlObject).Image = value?.ControlObject;
      }
    }
  }

  public class NumericUpDownWithUnitParsing : Eto.Forms.Control
  {
    /// <summary>
    /// allowNegative is ignored and Suffix is only stored, so negative input stays possible and no
    /// unit text is shown or parsed, unlike the host control.
    /// </summary>
    public NumericUpDownWithUnitParsing(bool allowNegative) : base(new WF.NumericUpDown { Minimum = -1000000000, Maximum = 1000000000 })
    {
      Input.ValueChanged += (s, e) => ValueChanged?.Invoke(this, EventArgs.Empty);
    }

    WF.NumericUpDown Input => (WF.NumericUpDown)ControlObject;
    public int DecimalPlaces { get => Input.DecimalPlaces; set => Input.DecimalPlaces = value; }
    public double MinValue { get => (double)Input.Minimum; set => Input.Minimum = (decimal)value; }
    public double MaxValue { get => (double)Input.Maximum; set => Input.Maximum = (decimal)value; }
    public string Suffix { get; set; }
    public double Value
    {
      get => (double)Input.Value;
      set => Input.Value = Math.Max(Input.Minimum, Math.Min(Input.Maximum, (decimal)value));
    }
    public event EventHandler<EventArgs> ValueChanged;
  }
}

namespace Rhino.Resources
{
  public static class ResourceIds
  {
    public const string ConnectionsWindowsSvg = "ConnectionsWindowsSvg";
    public const string AddItemPng = "AddItemPng";
  }
}

namespace Rhino.Resources.Assets.Rhino.Eto
{
  public static class Bitmaps
  {
    public static global::Eto.Drawing.Bitmap Get(string resourceId)
    {
      using (var stream = typeof(Bitmaps).Assembly.GetManifestResourceStream(resourceId))
        return stream == null ? null : new global::Eto.Drawing.Bitmap(new System.Drawing.Bitmap(stream));
    }
  }

  public static class Icons
  {
    // Renderer stand-in: a blank icon of the asked size for each SVG resource.
    public static global::Eto.Drawing.Icon TryGet(string resourceId, global::Eto.Drawing.Size size) =>
      typeof(Icons).Assembly.GetManifestResourceInfo(resourceId) == null ? null
        : new global::Eto.Drawing.Icon(new System.Drawing.Bitmap(size.Width, size.Height));
  }
}

namespace Rhino.UI.Forms
{
  // The namespace is imported by the plug-in; nothing in it is used.
  static class NamespaceMarker { }
}

namespace Rhino.Collections
{
  // The namespace is imported by the plug-in; nothing in it is used.
  static class NamespaceMarker { }
}
