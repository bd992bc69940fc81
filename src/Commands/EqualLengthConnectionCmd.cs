/*
 * Rhino command that has the user pick two lines in turn and records both in an
 * EqualLengthConnection. It takes no target value, only the two object identifiers. The connection
 * is the only member of a new Connections set for the document and is solved at once. Cancelling
 * either pick returns Cancel with nothing built.
 */
using Rhino;
using Rhino.Commands;
using ConnectionsUI.ConnectionsSDK;

namespace ConnectionsUI.Commands
{
    // <summary>
    /// EqualLengthConnectionCmd command
    /// </summary>
    public class EqualLengthConnectionCmd : Command
    {
      private static EqualLengthConnectionCmd _instance;
      public EqualLengthConnectionCmd()
      {
        _instance = this;
      }

      ///<summary>The only instance of the EqualLengthConnectionCmd command.</summary>
      public static EqualLengthConnectionCmd Instance => _instance;

      public override string EnglishName => "EqualLengthConnection";

      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {
        if (!Utils.GetPolyline("Select first line", out Rhino.DocObjects.ObjRef idOneObj, out Rhino.Geometry.Polyline idOne))
        {
          return Result.Cancel;
        }
        // Clears the first pick's selection before the second prompt.
        doc.Objects.UnselectAll();
        if (!Utils.GetPolyline("Select second line", out Rhino.DocObjects.ObjRef idTwoObj, out Rhino.Geometry.Polyline idTwo))
        {
          return Result.Cancel;
        }
        // Picking the same ObjRef twice ends the command with a message, since equal length needs
        // two separate lines.
        if (idOneObj == idTwoObj)
        {
          RhinoApp.WriteLine("Selections must be different");
          return Result.Cancel;
        }
        
        EqualLengthConnection c = new EqualLengthConnection();
        c.IdentifierOne = Utils.ConnectionIdentifierFromObjRef(idOneObj);
        c.IdentifierTwo = Utils.ConnectionIdentifierFromObjRef(idTwoObj);
        Connections cc = new Connections(doc) { c };
        cc.Solve();
        return Result.Success;
      }
    }
}
