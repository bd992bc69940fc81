/*
 * Rhino command that picks a line object and then has the user draw a separate target line. It
 * stores the picked object's identifier and the drawn line in an OnLineConnection. That connection
 * is solved alone in a new Connections set for the document.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using ConnectionsUI.ConnectionsSDK;
using Rhino.Geometry;

namespace ConnectionsUI.Commands
{
    // <summary>
    /// OnLineConnectionCmd command
    /// </summary>
    public class OnLineConnectionCmd : Command
    {
      private static OnLineConnectionCmd _instance;
      public OnLineConnectionCmd()
      {
        _instance = this;
      }

      ///<summary>The only instance of the OnLineConnectionCmd command.</summary>
      public static OnLineConnectionCmd Instance => _instance;

      public override string EnglishName => "OnLineConnection";

      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {
        if (!Utils.GetPolyline("Select line", out Rhino.DocObjects.ObjRef idObj, out Rhino.Geometry.Polyline idOne))
        {
          return Result.Cancel;
        }
        // The target is entered as two points with RhinoGet.GetLine rather than picked, and only
        // its geometry is kept.
        if (RhinoGet.GetLine(out Line line) != Result.Success) {
          return Result.Cancel;
        }
        OnLineConnection c = new OnLineConnection();
        c.Identifier = Utils.ConnectionIdentifierFromObjRef(idObj);
        c.Line = line;
        Connections cc = new Connections(doc) { c };
        cc.Solve();
        return Result.Success;
      }
    }
}
