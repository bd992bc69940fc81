/*
 * Rhino command that asks the user to pick one point object and stores its id in a new
 * AnchorConnection. It then hands that connection to the active document's connection set and asks
 * the solver to solve the document's connections.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Input;

using ConnectionsUI.ConnectionsSDK;

namespace ConnectionsUI.Commands
{
    public class AnchorConnectionCmd : Command
    {
        /// <summary>
        /// Holds the most recently constructed instance, because the constructor overwrites it each
        /// time.
        /// </summary>
        static AnchorConnectionCmd _instance;

        public AnchorConnectionCmd()
        {
            _instance = this;
        }


        ///<summary>The only instance of the AnchorConnectionCmd command.</summary>
        public static AnchorConnectionCmd Instance => _instance;

        public override string EnglishName => "AnchorConnection";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Any result other than Success, including the user pressing Escape, ends the command
            // as Cancel before anything is created.
            if (RhinoGet.GetOneObject("Select point object", false,
                Rhino.DocObjects.ObjectType.Point, out Rhino.DocObjects.ObjRef objRef) != Result.Success)
            {
                return Result.Cancel;
            }

            var sdkConnection = new AnchorConnection();
            sdkConnection.ObjectId = objRef.ObjectId;

            // The collection initializer calls Add and then Solve runs for the document. The bool
            // that Solve returns is not checked, so the command reports Success either way.
            new Connections(doc) {sdkConnection}.Solve();

            return Result.Success;
        }
    }
}
