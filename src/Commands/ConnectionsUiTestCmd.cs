using Eto.Forms;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Commands;
using Rhino.Input.Custom;

namespace ConnectionsUI.Commands
{
    // <summary>
    /// Represents a temporary command created to test the connections user interface
    /// </summary>
    public class ConnectionsUiTestCmd : Command
    {
      private static ConnectionsUiTestCmd _instance;
      /// <summary>
      /// Rhino constructs the command; the constructor records that object for Instance.
      /// </summary>
      public ConnectionsUiTestCmd()
      {
        _instance = this;
      }

      ///<summary>The only instance of the ConnectionsUiTestCmd command.</summary>
      public static ConnectionsUiTestCmd Instance => _instance;

      public override string EnglishName => "ConnectionsUiTest";

      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {
        // Opens the panel registered under ConnectionsPanel's GUID. The command takes no input and
        // always reports success.
        Rhino.UI.Panels.OpenPanel(typeof(ConnectionsPanel).GUID);
        return Result.Success;
      }
    }
}
