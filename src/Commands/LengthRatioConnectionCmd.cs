/*
 * Rhino command that picks two distinct lines and prompts for a length ratio, pre-filled with the
 * ratio measured between them. It stores the two identifiers and the ratio in a
 * LengthRatioConnection. That connection is solved alone in a new Connections set for the
 * document. Cancelling any prompt, or picking the same reference twice, returns Cancel.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using ConnectionsUI.ConnectionsSDK;

namespace ConnectionsUI.Commands
{
    // <summary>
    /// LengthRatioConnectionCmd command
    /// </summary>
    public class LengthRatioConnectionCmd : Command
    {
      private static LengthRatioConnectionCmd _instance;
      public LengthRatioConnectionCmd()
      {
        _instance = this;
      }

      ///<summary>The only instance of the LengthRatioConnectionCmd command.</summary>
      public static LengthRatioConnectionCmd Instance => _instance;

      public override string EnglishName => "LengthRatioConnection";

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
        if (idOneObj == idTwoObj)
        {
          RhinoApp.WriteLine("Selections must be different");
          return Result.Cancel;
        }

        double length = idOne.Length;
        // The suggested ratio is the second length over the first: lines of 4 and 6 units give
        // 1.5, so the prompt describes the second line relative to the first.
        double ratio = idTwo.Length / length;
        if (RhinoGet.GetNumber("Enter desired ratio", false, ref ratio) != Result.Success)
        {
          return Result.Cancel;
        }
        LengthRatioConnection c = new LengthRatioConnection();
        c.IdentifierOne = Utils.ConnectionIdentifierFromObjRef(idOneObj);
        c.IdentifierTwo = Utils.ConnectionIdentifierFromObjRef(idTwoObj);
        c.Ratio = ratio;
        Connections cc = new Connections(doc) { c };
        cc.Solve();
        return Result.Success;
      }
    }
}
