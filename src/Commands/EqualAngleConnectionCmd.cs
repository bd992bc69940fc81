/*
 * Rhino command that asks for two angles in turn, each defined by two objects picked through
 * Utils.GetAngle. It stores the four object identifiers in an EqualAngleConnection. That
 * connection is solved alone in a new Connections set for the document. Cancelling either angle
 * pick returns Cancel before anything is built.
 */
using Rhino;
using Rhino.Commands;
using ConnectionsUI.ConnectionsSDK;
using Rhino.DocObjects;

namespace ConnectionsUI.Commands
{
    // <summary>
    /// EqualAngleConnectionCmd command
    /// </summary>
    public class EqualAngleConnectionCmd : Command
    {
      private static EqualAngleConnectionCmd _instance;
      public EqualAngleConnectionCmd()
      {
        _instance = this;
      }

      ///<summary>The only instance of the EqualAngleConnectionCmd command.</summary>
      public static EqualAngleConnectionCmd Instance => _instance;

      public override string EnglishName => "EqualAngleConnection";

      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {
        if (!Utils.GetAngle(doc, out ObjRef angleOneObjIdOne, out ObjRef angleOneObjIdTwo, out Rhino.Geometry.Arc angleOneArc))
        {
          return Result.Cancel;
        }

        /* Deselect previous selection */
        doc.Objects.UnselectAll();
        // The second angle is read only after the first pick's selection is cleared, so the two
        // angles come from separate selections.
        if (!Utils.GetAngle(doc, out ObjRef angleTwoObjIdOne, out ObjRef angleTwoObjIdTwo, out Rhino.Geometry.Arc angleTwoArc))
        {
          return Result.Cancel;
        }

        // Identifiers are grouped by angle: the AngleOne pair comes from the first GetAngle call
        // and the AngleTwo pair from the second, each in the order GetAngle returned them.
        EqualAngleConnection c = new EqualAngleConnection();
        c.AngleOneIdentifierOne = Utils.ConnectionIdentifierFromObjRef(angleOneObjIdOne);
        c.AngleOneIdentifierTwo = Utils.ConnectionIdentifierFromObjRef(angleOneObjIdTwo);
        c.AngleTwoIdentifierOne = Utils.ConnectionIdentifierFromObjRef(angleTwoObjIdOne);
        c.AngleTwoIdentifierTwo = Utils.ConnectionIdentifierFromObjRef(angleTwoObjIdTwo);
        Connections cc = new Connections(doc) { c };
        cc.Solve();
        return Result.Success;
      }
    }
}
