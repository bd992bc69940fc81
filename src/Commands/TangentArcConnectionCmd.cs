/*
 * Rhino command that ties an arc to two lines it should be tangent to. After picking the arc and
 * two distinct lines, it reduces each line to the segment between its first two vertices. It then
 * asks the native ValidTangentArc check whether the arc connects them, trying the picked order
 * first and then the reverse. The order that passes decides which line becomes LineOne in the
 * resulting TangentArcConnection, which is solved alone in a new Connections set.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using ConnectionsUI.ConnectionsSDK;
using ConnectionNativeMethods;
using Rhino.Geometry;

namespace ConnectionsUI.Commands
{
    // <summary>
    /// TangentArcConnectionCmd command
    /// </summary>
    public class TangentArcConnectionCmd : Command
    {
      private static TangentArcConnectionCmd _instance;
      public TangentArcConnectionCmd()
      {
        _instance = this;
      }

      ///<summary>The only instance of the TangentArcConnectionCmd command.</summary>
      public static TangentArcConnectionCmd Instance => _instance;

      public override string EnglishName => "TangentArcConnection";

      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {
        // retreive arc
        if (!Utils.GetArc("Select arc", out ObjRef arcObj, out Rhino.Geometry.Arc arcCrv))
        {
          return Result.Cancel;
        }
        // retrieve target line 1
        doc.Objects.UnselectAll();
        if (!Utils.GetPolyline("Select first line", out ObjRef targetOneObj, out Rhino.Geometry.Polyline targetOne))
        {
          return Result.Cancel;
        }
        // retreive target line 2
        doc.Objects.UnselectAll();
        if (!Utils.GetPolyline("Select second line", out ObjRef targetTwoObj, out Rhino.Geometry.Polyline targetTwo))
        {
          return Result.Cancel;
        }
        if (targetOneObj == targetTwoObj)
        {
          RhinoApp.WriteLine("Lines must be different");
          return Result.Cancel;
        }

        // Only the first segment of each polyline is used, from vertex 0 to vertex 1.
        Line targetLineOne = new Line(targetOne[0], targetOne[1]);
        Line targetLineTwo = new Line(targetTwo[0], targetTwo[1]);

        bool canProceed = false;
        bool targetsSwitched = false;
        // The lines and arc are passed by reference, matching the native method's signature.
        if (UnsafeNativeMethods.ValidTangentArc(ref targetLineOne, ref targetLineTwo, ref arcCrv))
        {
          canProceed = true;
        }
        else if (UnsafeNativeMethods.ValidTangentArc(ref targetLineTwo, ref targetLineOne, ref arcCrv))
        {
          canProceed = true;
          targetsSwitched = true;
        }
        // If neither order passes, the command stops with a message and creates no connection.
        if (!canProceed)
        {
          RhinoApp.WriteLine("Arc and lines must connect");
          return Result.Cancel;
        }

        TangentArcConnection c = new TangentArcConnection();
        c.ArcIdentifier = Utils.ConnectionIdentifierFromObjRef(arcObj);
        // Line identifiers follow the order that passed the check, so if only (second, first)
        // passes, the second picked line becomes LineOneIdentifier.
        if (targetsSwitched)
        {
          c.LineTwoIdentifier = Utils.ConnectionIdentifierFromObjRef(targetOneObj);
          c.LineOneIdentifier = Utils.ConnectionIdentifierFromObjRef(targetTwoObj);
        }
        else
        {
          c.LineOneIdentifier = Utils.ConnectionIdentifierFromObjRef(targetOneObj);
          c.LineTwoIdentifier = Utils.ConnectionIdentifierFromObjRef(targetTwoObj);
        }
        
        Connections cc = new Connections(doc) { c };
        cc.Solve();
        return Result.Success;
      }
    }
}
