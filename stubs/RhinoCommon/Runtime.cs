// Stand-in for RhinoCommon's runtime: named callbacks, the native parameter list, strings, DIBs
// and geometry pointers of the RhinoCore stand-in, and the host services it is given at start-up.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Rhino.Geometry;

namespace Rhino.Runtime
{
  static class RhinoCore
  {
    const string lib = "RhinoCore";

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate int RunNamedCallbackProc(IntPtr name, IntPtr parameters);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate IntPtr GetObjectGeometryProc(uint doc, ref Guid id);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate int ReplaceObjectGeometryProc(uint doc, ref Guid id, IntPtr geometry);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void RedrawProc(uint doc);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void DrawWidgetLinesProc(uint doc, IntPtr lines, int count);

    [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
    public static extern void RhSetHostServices(RunNamedCallbackProc run, GetObjectGeometryProc get, ReplaceObjectGeometryProc replace, RedrawProc redraw, DrawWidgetLinesProc widgets);
    [DllImport(lib, CallingConvention = CallingConvention.Cdecl)] public static extern void RhObjectDeleted(uint doc, ref Guid id);
    [DllImport(lib, CallingConvention = CallingConvention.Cdecl)] public static extern IntPtr ON_wString_New([MarshalAs(UnmanagedType.LPWStr)] string s);
    [DllImport(lib, CallingConvention = CallingConvention.Cdecl)] public static extern void ON_wString_Delete(IntPtr s);
    [DllImport(lib, CallingConvention = CallingConvention.Cdecl)] public static extern IntPtr ON_wString_Get(IntPtr s, out int length);
    [DllImport(lib, CallingConvention = CallingConvention.Cdecl)] public static extern IntPtr ON_NamedParameters_New();
    [DllImport(lib, CallingConvention = CallingConvention.Cdecl)] public static extern void ON_NamedParameters_Delete(IntPtr p);
    [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe void ON_NamedParameters_Set(IntPtr p, [MarshalAs(UnmanagedType.LPWStr)] string name, int kind, void* bytes, int count);
    [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe int ON_NamedParameters_Get(IntPtr p, [MarshalAs(UnmanagedType.LPWStr)] string name, int kind, void* bytes, int capacity);
    [DllImport(lib, CallingConvention = CallingConvention.Cdecl)] public static extern IntPtr ON_Geometry_New(int type, double[] data, int count);
    [DllImport(lib, CallingConvention = CallingConvention.Cdecl)] public static extern void ON_Geometry_Delete(IntPtr g);
    [DllImport(lib, CallingConvention = CallingConvention.Cdecl)] public static extern int ON_Geometry_Get(IntPtr g, out int type, double[] data, int capacity);
    [DllImport(lib, CallingConvention = CallingConvention.Cdecl)] public static extern void CRhinoDib_Get(IntPtr dib, out int width, out int height, out IntPtr bits);
    [DllImport(lib, CallingConvention = CallingConvention.Cdecl)] public static extern void CRhinoDib_Delete(IntPtr dib);

    static readonly List<Delegate> services = new List<Delegate>();

    // Gives RhinoCore the host's services; called once when the host starts.
    public static void Install()
    {
      if (services.Count > 0)
        return;
      RunNamedCallbackProc run = (name, p) => HostUtils.ExecuteNamedCallback(Marshal.PtrToStringUni(name), new NamedParametersEventArgs(p)) ? 1 : 0;
      GetObjectGeometryProc get = (uint doc, ref Guid id) =>
      {
        var geometry = RhinoDoc.FromRuntimeSerialNumber(doc)?.Objects.FindId(id)?.Geometry;
        return geometry == null ? IntPtr.Zero : ToNative(geometry);
      };
      ReplaceObjectGeometryProc replace = (uint doc, ref Guid id, IntPtr geometry) =>
        RhinoDoc.FromRuntimeSerialNumber(doc)?.Objects.Replace(id, FromNative(geometry)) == true ? 1 : 0;
      RedrawProc redraw = doc => RhinoDoc.FromRuntimeSerialNumber(doc)?.Views.Redraw();
      DrawWidgetLinesProc widgets = (doc, lines, count) =>
      {
        var views = RhinoDoc.FromRuntimeSerialNumber(doc)?.Views;
        if (views != null)
          views.WidgetLines = Enumerable.Range(0, count).Select(i => Marshal.PtrToStructure<Line>(lines + i * Marshal.SizeOf<Line>())).ToList();
      };
      services.AddRange(new Delegate[] { run, get, replace, redraw, widgets });
      RhSetHostServices(run, get, replace, redraw, widgets);
    }

    public static IntPtr ToNative(GeometryBase geometry)
    {
      var data = geometry.ToData();
      return ON_Geometry_New(geometry.TypeCode, data, data.Length);
    }

    public static GeometryBase FromNative(IntPtr geometry)
    {
      var data = new double[ON_Geometry_Get(geometry, out _, null, 0)];
      ON_Geometry_Get(geometry, out int type, data, data.Length);
      return GeometryBase.FromData(type, data);
    }
  }

  public static class HostUtils
  {
    static readonly Dictionary<string, EventHandler<NamedParametersEventArgs>> callbacks = new Dictionary<string, EventHandler<NamedParametersEventArgs>>();

    public static void RegisterNamedCallback(string name, EventHandler<NamedParametersEventArgs> callback)
    {
      RhinoCore.Install();
      callbacks[name] = callback;
    }

    public static bool ExecuteNamedCallback(string name, NamedParametersEventArgs args)
    {
      if (!callbacks.TryGetValue(name, out var callback))
        return false;
      callback(null, args);
      return true;
    }
  }

  // Named values in RhinoCore's parameter list.
  public class NamedParametersEventArgs : EventArgs
  {
    enum Kind { Guid = 1, Guids = 2, UInt = 3, Double = 4, String = 5, Point = 6, Line = 7, Arc = 8, Geometry = 9 }
    readonly IntPtr ptr;
    readonly bool owned;

    public NamedParametersEventArgs()
    {
      ptr = RhinoCore.ON_NamedParameters_New();
      owned = true;
    }

    internal NamedParametersEventArgs(IntPtr parameters) { ptr = parameters; }

    ~NamedParametersEventArgs()
    {
      if (owned)
        RhinoCore.ON_NamedParameters_Delete(ptr);
    }

    unsafe void SetArray<T>(string name, Kind kind, T[] values) where T : unmanaged
    {
      fixed (T* p = values)
        RhinoCore.ON_NamedParameters_Set(ptr, name, (int)kind, p, values.Length * sizeof(T));
    }

    unsafe bool TryGetArray<T>(string name, Kind kind, out T[] values) where T : unmanaged
    {
      int n = RhinoCore.ON_NamedParameters_Get(ptr, name, (int)kind, null, 0);
      values = n < 0 ? null : new T[n / sizeof(T)];
      if (n > 0)
        fixed (T* p = values)
          RhinoCore.ON_NamedParameters_Get(ptr, name, (int)kind, p, n);
      return values != null;
    }

    bool TryGetValue<T>(string name, Kind kind, out T value) where T : unmanaged
    {
      var ok = TryGetArray(name, kind, out T[] values) && values.Length == 1;
      value = ok ? values[0] : default;
      return ok;
    }

    public void Set(string name, Guid value) => SetArray(name, Kind.Guid, new[] { value });
    public void Set(string name, IEnumerable<Guid> values) => SetArray(name, Kind.Guids, values.ToArray());
    public void Set(string name, uint value) => SetArray(name, Kind.UInt, new[] { value });
    public void Set(string name, double value) => SetArray(name, Kind.Double, new[] { value });
    public void Set(string name, string value) => SetArray(name, Kind.String, value.ToCharArray());
    public void Set(string name, Point3d value) => SetArray(name, Kind.Point, new[] { value });
    public void Set(string name, Line value) => SetArray(name, Kind.Line, new[] { value });
    public void Set(string name, Arc value) => SetArray(name, Kind.Arc, new[] { value });
    public void Set(string name, GeometryBase value) => Set(name, new[] { value });
    public void Set(string name, IEnumerable<GeometryBase> values)
    {
      var data = new List<double> { values.Count() };
      foreach (var g in values)
      {
        var d = g.ToData();
        data.Add(d.Length + 1);
        data.Add(g.TypeCode);
        data.AddRange(d);
      }
      SetArray(name, Kind.Geometry, data.ToArray());
    }

    public bool TryGetGuid(string name, out Guid value) => TryGetValue(name, Kind.Guid, out value);
    public bool TryGetGuids(string name, out Guid[] values) => TryGetArray(name, Kind.Guids, out values);
    public bool TryGetUnsignedInt(string name, out uint value) => TryGetValue(name, Kind.UInt, out value);
    public bool TryGetDouble(string name, out double value) => TryGetValue(name, Kind.Double, out value);
    public bool TryGetPoint(string name, out Point3d value) => TryGetValue(name, Kind.Point, out value);
    public bool TryGetLine(string name, out Line value) => TryGetValue(name, Kind.Line, out value);
    public bool TryGetArc(string name, out Arc value) => TryGetValue(name, Kind.Arc, out value);

    public bool TryGetString(string name, out string value)
    {
      var ok = TryGetArray(name, Kind.String, out char[] chars);
      value = ok ? new string(chars) : null;
      return ok;
    }

    public bool TryGetGeometry(string name, out GeometryBase[] values)
    {
      values = null;
      if (!TryGetArray(name, Kind.Geometry, out double[] d) || d.Length == 0)
        return false;
      var list = new List<GeometryBase>();
      for (int i = 0, at = 1; i < (int)d[0]; i++, at += 1 + (int)d[at])
        list.Add(GeometryBase.FromData((int)d[at + 1], d.Skip(at + 2).Take((int)d[at] - 1).ToArray()));
      values = list.ToArray();
      return true;
    }
  }

  public static class Interop
  {
    /// <summary>
    /// Keeps one native copy per geometry, made on first request. RhinoCommon hands out the pointer
    /// of the object that the geometry wraps, so changes made through that pointer show in the
    /// geometry. Here they do not, and later managed changes are not copied over.
    /// </summary>
    static readonly System.Runtime.CompilerServices.ConditionalWeakTable<GeometryBase, object> pointers =
      new System.Runtime.CompilerServices.ConditionalWeakTable<GeometryBase, object>();

    // A RhinoCore copy of the geometry, kept as long as the geometry lives.
    public static IntPtr NativeGeometryNonConstPointer(GeometryBase geometry) =>
      (IntPtr)pointers.GetValue(geometry, g => RhinoCore.ToNative(g));

    // Takes ownership of a RhinoCore geometry pointer.
    public static GeometryBase CreateFromNativePointer(IntPtr pGeometry)
    {
      // Copies the data out and deletes the native object at once, where RhinoCommon wraps the
      // pointer in the new geometry without a copy.
      var geometry = RhinoCore.FromNative(pGeometry);
      RhinoCore.ON_Geometry_Delete(pGeometry);
      return geometry;
    }
  }
}

namespace Rhino.Runtime.InteropWrappers
{
  public class StringWrapper : IDisposable
  {
    public StringWrapper() : this("") { }
    public StringWrapper(string s) { NonConstPointer = RhinoCore.ON_wString_New(s); }
    public IntPtr NonConstPointer { get; private set; }
    public override string ToString() => Marshal.PtrToStringUni(RhinoCore.ON_wString_Get(NonConstPointer, out int length), length);
    public void Dispose()
    {
      RhinoCore.ON_wString_Delete(NonConstPointer);
      NonConstPointer = IntPtr.Zero;
    }
    ~StringWrapper()
    {
      if (NonConstPointer != IntPtr.Zero)
        RhinoCore.ON_wString_Delete(NonConstPointer);
    }
  }

  public static class RhinoDib
  {
    public static System.Drawing.Bitmap ToBitmap(IntPtr pRhinoDib, bool deleteDib)
    {
      RhinoCore.CRhinoDib_Get(pRhinoDib, out int width, out int height, out IntPtr bits);
      var bitmap = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
      var data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.WriteOnly, bitmap.PixelFormat);
      var bytes = new byte[width * height * 4];
      Marshal.Copy(bits, bytes, 0, bytes.Length);
      for (int row = 0; row < height; row++)
        Marshal.Copy(bytes, row * width * 4, data.Scan0 + row * data.Stride, width * 4);
      bitmap.UnlockBits(data);
      if (deleteDib)
        RhinoCore.CRhinoDib_Delete(pRhinoDib);
      return bitmap;
    }
  }
}
