/*
 * Rhino command that picks two distinct lines and records them in a ParallelConnection. That
 * connection is the only member of a new Connections set for the document and is solved at once.
 * Cancelling either pick, or picking the same reference twice, returns Cancel with nothing built.
 */
using Rhino;
using Rhino.Commands;
using ConnectionsUI.ConnectionsSDK;

namespace ConnectionsUI.Commands
{
    // <summary>
    /// ParallelConnectionCmd command
    /// </summary>
    public class ParallelConnectionCmd : Command
    {
      public ParallelConnectionCmd()
      {
        // Each construction overwrites Instance, so it points to the most recently built command
        // object.
        Instance = this;
      }

      ///<summary>The only instance of the ParallelConnectionCmd command.</summary>
      public static ParallelConnectionCmd Instance { get; private set; }

      public override string EnglishName => "ParallelConnection";

      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {
        if (!Utils.GetPolyline("Select first line", out Rhino.DocObjects.ObjRef idOneObj, out Rhino.Geometry.Polyline idOne))
        {
          return Result.Cancel;
        }
        // Clears the first pick's selection so the second prompt starts empty.
        doc.Objects.UnselectAll();
        if (!Utils.GetPolyline("Select second line", out Rhino.DocObjects.ObjRef idTwoObj, out Rhino.Geometry.Polyline idTwo))
        {
          return Result.Cancel;
        }
        if (idOneObj == idTwoObj)
        {
          RhinoApp.WriteLine("Selections must be different");
          return Result.Cancel;
        }
        
        ParallelConnection c = new ParallelConnection();
        c.IdentifierOne = Utils.ConnectionIdentifierFromObjRef(idOneObj);
        c.IdentifierTwo = Utils.ConnectionIdentifierFromObjRef(idTwoObj);
        Connections cc = new Connections(doc) { c };
        cc.Solve();
        return Result.Success;
      }
    }
}
