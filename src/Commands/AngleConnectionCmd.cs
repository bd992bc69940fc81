/*
 * Rhino command that measures the angle between two objects picked through Utils.GetAngle and asks
 * for a target angle, pre-filled with the measured arc angle. It records both objects in an
 * AngleConnection. That connection is the only member of a new Connections set for the document,
 * which is solved at once. Cancelling either prompt returns Cancel before any connection is built.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using ConnectionsUI.ConnectionsSDK;

namespace ConnectionsUI.Commands
{
    // <summary>
    /// AngleConnectionCmd command
    /// </summary>
    public class AngleConnectionCmd : Command
    {
      private static AngleConnectionCmd _instance;
      public AngleConnectionCmd()
      {
        _instance = this;
      }

      ///<summary>The only instance of the AngleConnectionCmd command.</summary>
      public static AngleConnectionCmd Instance => _instance;

      public override string EnglishName => "AngleConnection";

      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {
        if (!Utils.GetAngle(doc, out Rhino.DocObjects.ObjRef idOneObj, out Rhino.DocObjects.ObjRef idTwoObj, out Rhino.Geometry.Arc arc))
        {
          return Result.Cancel;
        }
        double angle = arc.AngleDegrees;
        if (RhinoGet.GetNumber("Enter target angle in degrees", false, ref angle) != Result.Success)
        {
          return Result.Cancel;
        }

        AngleConnection c = new AngleConnection();
        c.IdentifierOne = Utils.ConnectionIdentifierFromObjRef(idOneObj);
        c.IdentifierTwo = Utils.ConnectionIdentifierFromObjRef(idTwoObj);
        // The prompt works in degrees but the connection holds radians, so entering 90 stores
        // about 1.5708.
        c.TargetAngle = RhinoMath.ToRadians(angle);
        Connections cc = new Connections(doc) { c };
        cc.Solve();
        return Result.Success;
      }
    }
}
