/*
 * Shows the names of the two objects held by a collinear connection in a column of labels, filling
 * them whenever ConnectionToUi is called and blanking both for any other kind of connection or
 * null, since a null connection fails the type test.
 */
using ConnectionsUI.ConnectionsSDK;
using Eto.Drawing;
using Eto.Forms;

namespace ConnectionsUI
{
    class CollinearConnectionPanel : ConnectionPanel
    {
        private Label objectOneLabel;
        private Label objectTwoLabel;
        public CollinearConnectionPanel()
        {
            objectOneLabel = new Label();
            objectTwoLabel = new Label();
            TableLayout content = new TableLayout();
            content.Padding = new Padding(2);
            content.Spacing = new Size(5, 5);

            content.Rows.Add(new TableRow(objectOneLabel));
            content.Rows.Add(new TableRow(objectTwoLabel));
            // The null row is an empty row that takes the remaining height, keeping the two labels
            // pinned to the top of the panel.
            content.Rows.Add(null);
            Content = content;
        }
        protected override void ConnectionToUi(Connection connection)
        {
            if (connection is CollinearConnection collinearConnection)
            {
                objectOneLabel.Text = Utils.GetObjectName(collinearConnection.IdentifierOne.ObjectId, collinearConnection.DocSerialNumber);
                objectTwoLabel.Text = Utils.GetObjectName(collinearConnection.IdentifierTwo.ObjectId, collinearConnection.DocSerialNumber);
            }
            else
            {
                objectOneLabel.Text = "";
                objectTwoLabel.Text = "";
            }
        }
    }
}
