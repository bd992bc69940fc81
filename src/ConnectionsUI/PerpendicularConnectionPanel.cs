/*
 * Lists the two objects of a perpendicular connection in stacked labels, filled from the
 * connection when ConnectionToUi is called and emptied for any other connection type or null.
 */
using ConnectionsUI.ConnectionsSDK;
using Eto.Drawing;
using Eto.Forms;

namespace ConnectionsUI
{
    class PerpendicularConnectionPanel : ConnectionPanel
    {
        private Label objectOneLabel;
        private Label objectTwoLabel;
        public PerpendicularConnectionPanel()
        {
            objectOneLabel = new Label();
            objectTwoLabel = new Label();
            TableLayout content = new TableLayout();
            content.Padding = new Padding(2);
            content.Spacing = new Size(5, 5);

            content.Rows.Add(new TableRow(objectOneLabel));
            content.Rows.Add(new TableRow(objectTwoLabel));
            // The empty last row absorbs extra height, keeping both labels at the top.
            content.Rows.Add(null);
            Content = content;
        }
        protected override void ConnectionToUi(Connection connection)
        {
            if (connection is PerpendicularConnection perpendicularConnection)
            {
                // Both lookups use the connection's own document serial number, so the names come
                // from that connection's document.
                objectOneLabel.Text = Utils.GetObjectName(perpendicularConnection.IdentifierOne.ObjectId, perpendicularConnection.DocSerialNumber);
                objectTwoLabel.Text = Utils.GetObjectName(perpendicularConnection.IdentifierTwo.ObjectId, perpendicularConnection.DocSerialNumber);
            }
            else
            {
                objectOneLabel.Text = "";
                objectTwoLabel.Text = "";
            }
        }
    }
}
