/*
 * Shows the names of the two objects tied by an equal-length connection, one label per row, with
 * nothing to edit. The base panel supplies the connection through ConnectionToUi. Any other
 * connection type clears both labels so that earlier names do not linger.
 */
using ConnectionsUI.ConnectionsSDK;
using Eto.Forms;

namespace ConnectionsUI
{
  class EqualLengthConnectionPanel : ConnectionPanel
  {
    private Label objectOneLabel;
    private Label objectTwoLabel;

    public EqualLengthConnectionPanel()
    {
      this.objectOneLabel = new Label();
      this.objectTwoLabel = new Label();

      var layout = new TableLayout()
      {
        Padding = 2,
        Spacing = new Eto.Drawing.Size(5, 5),
        Rows =
        {
          new TableRow(objectOneLabel),
          new TableRow(objectTwoLabel),
          null,
        }
      };

      this.Content = layout;
    }

    protected override void ConnectionToUi(Connection connection)
    {
      if (connection is EqualLengthConnection eqLength)
      {
        // Object names are looked up in the connection's own document, found by its serial number.
        objectOneLabel.Text = Utils.GetObjectName(eqLength.IdentifierOne.ObjectId, eqLength.DocSerialNumber);
        objectTwoLabel.Text = Utils.GetObjectName(eqLength.IdentifierTwo.ObjectId, eqLength.DocSerialNumber);
      }
      else
      {
        objectOneLabel.Text = "";
        objectTwoLabel.Text = "";
      }
    }
  }
}
