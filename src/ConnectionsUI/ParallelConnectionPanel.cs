/*
 * Lists the two objects of a parallel connection as labels, filled when ConnectionToUi is called
 * and cleared for any other connection type or null.
 */
using ConnectionsUI.ConnectionsSDK;
using Eto.Drawing;
using Eto.Forms;

namespace ConnectionsUI
{
    class ParallelConnectionPanel : ConnectionPanel
    {
        private Label objectOneLabel;
        private Label objectTwoLabel;
        public ParallelConnectionPanel()
        {
            objectOneLabel = new Label();
            objectTwoLabel = new Label();
            TableLayout content = new TableLayout();
            content.Padding = new Padding(2);
            content.Spacing = new Size(5, 5);

            content.Rows.Add(new TableRow(objectOneLabel));
            content.Rows.Add(new TableRow(objectTwoLabel));
            // The null row takes the leftover height, so the labels stay at the top of the panel.
            content.Rows.Add(null);
            Content = content;
        }
        protected override void ConnectionToUi(Connection connection)
        {
            if (connection is ParallelConnection parallelConnection)
            {
                // Each name is looked up by object id within the document the connection belongs
                // to, given by its serial number.
                objectOneLabel.Text = Utils.GetObjectName(parallelConnection.IdentifierOne.ObjectId, parallelConnection.DocSerialNumber);
                objectTwoLabel.Text = Utils.GetObjectName(parallelConnection.IdentifierTwo.ObjectId, parallelConnection.DocSerialNumber);
            }
            else
            {
                objectOneLabel.Text = "";
                objectTwoLabel.Text = "";
            }
        }
    }
}
