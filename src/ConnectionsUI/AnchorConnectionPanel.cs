/*
 * Shows the name of the object an anchor connection refers to in a single label. The base panel
 * passes in the connection through ConnectionToUi after it records which connection is shown.
 */
using ConnectionsUI.ConnectionsSDK;
using Eto.Forms;

namespace ConnectionsUI
{
  /// <summary>
  /// Shows as little information as possible without actually breaking the app
  /// </summary>
  class AnchorConnectionPanel : ConnectionPanel
  {
    private Label objectLabel;

    public AnchorConnectionPanel()
    {
      objectLabel = new Label();

      var layout = new TableLayout()
      {
        Padding = 2,
        Spacing = new Eto.Drawing.Size(5, 5),
        Rows =
        {
          new TableRow(objectLabel),
          null,
        }
      };

      this.Content = layout;
    }

    protected override void ConnectionToUi(Connection connection)
    {
      if (connection is AnchorConnection anchor)
      {
        objectLabel.Text = Utils.GetObjectName(anchor.ObjectId, anchor.DocSerialNumber);
      }
      else
      {
        // Blanking the label for any other connection type stops the previous anchor's object name
        // from staying on screen.
        objectLabel.Text = "";
      }
    }
  }
}
