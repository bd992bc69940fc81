/*
 * Rhino command that has the user pick two lines one after the other and records both as a
 * CollinearConnection. The connection is the only member of a new Connections set for the document
 * and is solved immediately. Cancelling either pick, or picking the same reference twice, returns
 * Cancel with nothing built.
 */
using Rhino;
using Rhino.Commands;
using ConnectionsUI.ConnectionsSDK;

namespace ConnectionsUI.Commands
{
    // <summary>
    /// CollinearConnectionCmd command
    /// </summary>
    public class CollinearConnectionCmd : Command
    {
      private static CollinearConnectionCmd _instance;
      public CollinearConnectionCmd()
      {
        _instance = this;
      }

      ///<summary>The only instance of the CollinearConnectionCmd command.</summary>
      public static CollinearConnectionCmd Instance => _instance;

      public override string EnglishName => "CollinearConnection";

      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {
        if (!Utils.GetPolyline("Select first line", out Rhino.DocObjects.ObjRef idOneObj, out Rhino.Geometry.Polyline idOne))
        {
          return Result.Cancel;
        }
        // Clears the selection left by the first pick so the second prompt starts with nothing
        // selected.
        doc.Objects.UnselectAll();
        if (!Utils.GetPolyline("Select second line", out Rhino.DocObjects.ObjRef idTwoObj, out Rhino.Geometry.Polyline idTwo))
        {
          return Result.Cancel;
        }
        // Identical ObjRefs from both picks end the command with a message instead of tying a line
        // to itself.
        if (idOneObj == idTwoObj)
        {
          RhinoApp.WriteLine("Selections must be different");
          return Result.Cancel;
        }
        
        CollinearConnection c = new CollinearConnection();
        c.IdentifierOne = Utils.ConnectionIdentifierFromObjRef(idOneObj);
        c.IdentifierTwo = Utils.ConnectionIdentifierFromObjRef(idTwoObj);
        Connections cc = new Connections(doc) { c };
        cc.Solve();
        return Result.Success;
      }
    }
}
