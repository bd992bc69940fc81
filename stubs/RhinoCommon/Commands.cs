// Stand-in for the host's command line, commands, input and plug-in loading.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino
{
  public static class RhinoApp
  {
    static readonly Queue<string> words = new Queue<string>();
    internal static RhinoDoc CommandDoc;

    // The host window's command line: asks the user for a line while a command waits; null cancels.
    public static Func<string, string> CommandLinePrompt { get; set; }
    public static event Action<string> CommandHistoryLine;

    public static void Write(string message) => Console.Write(message);

    public static void WriteLine(string message)
    {
      Console.WriteLine(message);
      CommandHistoryLine?.Invoke(message);
    }

    public static bool RunScript(string script, bool echo) => RunScript(RhinoDoc.ActiveDoc?.RuntimeSerialNumber ?? 0, script, echo);

    // The first word is the command, the next words answer its prompts in order.
    public static bool RunScript(uint documentSerialNumber, string script, bool echo)
    {
      var doc = RhinoDoc.FromRuntimeSerialNumber(documentSerialNumber);
      var scriptWords = script.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
      var name = scriptWords.FirstOrDefault()?.TrimStart('_', '!');
      if (doc == null || name == null || !Command.Commands.TryGetValue(name, out var command))
      {
        WriteLine($"Unknown command: {name}");
        return false;
      }
      if (echo)
        WriteLine(script);
      words.Clear();
      foreach (var word in scriptWords.Skip(1))
        words.Enqueue(word);
      CommandDoc = doc;
      var result = command.Run(doc);
      words.Clear();
      return result == Result.Success;
    }

    // The next answer: from the script, else from the user's line; null cancels.
    internal static string NextWord(string prompt)
    {
      if (words.Count > 0)
        return words.Dequeue();
      var line = CommandLinePrompt?.Invoke(prompt);
      if (string.IsNullOrWhiteSpace(line))
        return null;
      foreach (var word in line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
        words.Enqueue(word);
      return words.Dequeue();
    }
  }
}

namespace Rhino.Commands
{
  public enum Result { Success = 0, Cancel = 1, Nothing = 2, Failure = 3 }
  public enum RunMode { Interactive = 0, Scripted = 1 }

  public abstract class Command
  {
    internal static readonly Dictionary<string, Command> Commands = new Dictionary<string, Command>(StringComparer.OrdinalIgnoreCase);
    public abstract string EnglishName { get; }
    protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);
    /// <summary>
    /// Commands always get RunMode.Scripted here, even when their answers come from the user's
    /// line, whereas Rhino passes Interactive to a command typed without a leading dash.
    /// </summary>
    internal Result Run(RhinoDoc doc) => RunCommand(doc, RunMode.Scripted);
  }
}

namespace Rhino.PlugIns
{
  public enum LoadReturnCode { Success = 1, ErrorShowDialog = 0, ErrorNoDialog = -1 }
  public enum PlugInLoadTime { Disabled = 0, AtStartup = 1, WhenNeeded = 2 }

  public abstract class PlugIn
  {
    static readonly Dictionary<Assembly, PlugIn> loaded = new Dictionary<Assembly, PlugIn>();
    protected virtual LoadReturnCode OnLoad(ref string errorMessage) => LoadReturnCode.Success;
    public virtual PlugInLoadTime LoadTime => PlugInLoadTime.WhenNeeded;

    // Loads a plug-in as the host does: its PlugIn, every Command, then OnLoad.
    public static PlugIn LoadPlugIn(Assembly assembly)
    {
      if (loaded.TryGetValue(assembly, out var plugIn))
        return plugIn;
      var types = assembly.GetTypes().Where(t => !t.IsAbstract).ToArray();
      plugIn = (PlugIn)Activator.CreateInstance(types.Single(t => typeof(PlugIn).IsAssignableFrom(t)));
      foreach (var type in types.Where(t => typeof(Command).IsAssignableFrom(t)))
      {
        var command = (Command)Activator.CreateInstance(type);
        Command.Commands[command.EnglishName] = command;
      }
      string errorMessage = "";
      if (plugIn.OnLoad(ref errorMessage) != LoadReturnCode.Success)
        throw new InvalidOperationException(errorMessage);
      loaded[assembly] = plugIn;
      return plugIn;
    }
  }
}

namespace Rhino.Input
{
  public enum GetResult { NoResult = 0, Cancel = 1, Nothing = 2, Object = 12, Number = 3, Point = 4 }

  public static class RhinoGet
  {
    // "name" or an object id; "name:i" picks segment i (a sub-object pick).
    internal static ObjRef PickObject(string prompt, ObjectType filter)
    {
      var doc = RhinoApp.CommandDoc;
      for (string word; (word = RhinoApp.NextWord(prompt)) != null;)
      {
        var parts = word.Split(':');
        var obj = Guid.TryParse(parts[0], out var id) ? doc.Objects.FindId(id) : doc.Objects.FindByName(parts[0]);
        var index = ComponentIndex.Unset;
        if (parts.Length == 2 && int.TryParse(parts[1], out var i))
          index = new ComponentIndex(ComponentIndexType.PolycurveSegment, i);
        if (obj != null && obj.Matches(filter))
        {
          doc.Objects.Select(obj.Id);
          return new ObjRef(doc, obj.Id, index);
        }
        RhinoApp.WriteLine($"No suitable object named {word}");
      }
      return null;
    }

    internal static bool TryParsePoint(string word, out Point3d point)
    {
      var c = word.Split(',').Select(s => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : double.NaN).ToArray();
      // Only "x,y,z" with three numbers counts as a point, whereas Rhino's command line also takes
      // "x,y" on the construction plane.
      point = c.Length == 3 && !c.Any(double.IsNaN) ? new Point3d(c[0], c[1], c[2]) : Point3d.Unset;
      return c.Length == 3 && !c.Any(double.IsNaN);
    }

    /// <summary>
    /// acceptNothing is ignored here and in GetNumber, so an empty answer cancels, whereas Rhino
    /// returns Result.Nothing for it when acceptNothing is true.
    /// </summary>
    public static Result GetOneObject(string prompt, bool acceptNothing, ObjectType filter, out ObjRef rhObject)
    {
      rhObject = PickObject(prompt, filter);
      return rhObject == null ? Result.Cancel : Result.Success;
    }

    public static Result GetNumber(string prompt, bool acceptNothing, ref double outputNumber)
    {
      for (string word; (word = RhinoApp.NextWord($"{prompt} <{outputNumber.ToString(CultureInfo.InvariantCulture)}>")) != null;)
      {
        if (double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
        {
          outputNumber = value;
          return Result.Success;
        }
        RhinoApp.WriteLine($"Not a number: {word}");
      }
      return Result.Cancel;
    }

    public static Result GetLine(out Line line)
    {
      line = Line.Unset;
      var points = new List<Point3d>();
      for (string word; points.Count < 2 && (word = RhinoApp.NextWord(points.Count == 0 ? "Start of line" : "End of line")) != null;)
      {
        if (TryParsePoint(word, out var point))
          points.Add(point);
        else
          RhinoApp.WriteLine($"Not a point: {word}");
      }
      if (points.Count < 2)
        return Result.Cancel;
      line = new Line(points[0], points[1]);
      return Result.Success;
    }
  }
}

namespace Rhino.Input.Custom
{
  public class GetObject
  {
    ObjRef picked;
    public ObjectType GeometryFilter { get; set; } = ObjectType.AnyObject;
    /// <summary>
    /// SubObjectSelect is never read, so a "name:i" answer picks a segment whether or not it is
    /// set, and Object returns that pick for any index.
    /// </summary>
    public bool SubObjectSelect { get; set; }

    public GetResult Get()
    {
      picked = RhinoGet.PickObject("Select object", GeometryFilter);
      return picked == null ? GetResult.Cancel : GetResult.Object;
    }

    public ObjRef Object(int index) => picked;
  }
}
