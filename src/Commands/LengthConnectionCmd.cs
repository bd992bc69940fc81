/*
 * Rhino command that sets a fixed length on a picked line. It first runs a curve pick that allows
 * sub-object selection. It then picks the line through Utils.GetPolyline and prompts for a length,
 * pre-filled with the line's current length. Finally it solves a LengthConnection for that line
 * alone in a new Connections set for the document.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using ConnectionsUI.ConnectionsSDK;

namespace ConnectionsUI.Commands
{
    // <summary>
    /// LengthConnectionCmd command
    /// </summary>
    public class LengthConnectionCmd : Command
    {
      private static LengthConnectionCmd _instance;
      public LengthConnectionCmd()
      {
        _instance = this;
      }

      ///<summary>The only instance of the LengthConnectionCmd command.</summary>
      public static LengthConnectionCmd Instance => _instance;

      public override string EnglishName => "LengthConnection";

      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {
        // Temporary additions for debug
        Rhino.Input.Custom.GetObject go = new Rhino.Input.Custom.GetObject();
        go.GeometryFilter = Rhino.DocObjects.ObjectType.Curve;
        // Sub-object selection lets one part of an object, such as a single edge, be picked
        // instead of the whole object.
        go.SubObjectSelect = true;
        if (go.Get() == Rhino.Input.GetResult.Object)
        {
          go.Object(0).Curve();
          RhinoApp.Write("");
        }
        //end temporary additions

        if (!Utils.GetPolyline("Select line", out Rhino.DocObjects.ObjRef idObj, out Rhino.Geometry.Polyline idOne))
        {
          return Result.Cancel;
        }
        // The prompt starts at the measured polyline length, so confirming it unchanged keeps the
        // current length as the target.
        double distance = idOne.Length;
        if (RhinoGet.GetNumber("Enter desired length", false, ref distance) != Result.Success)
        {
          return Result.Cancel;
        }
        LengthConnection c = new LengthConnection();
        c.Identifier = Utils.ConnectionIdentifierFromObjRef(idObj);
        // The number is stored as entered, in the same units as the measured default.
        c.TargetLength = distance;
        Connections cc = new Connections(doc) { c };
        cc.Solve();
        return Result.Success;
      }
    }
}
