/*
 * Shows the two lines and the arc of a tangent-arc connection, one label each, filled by
 * ConnectionToUi from the connection's identifiers when the connection is a TangentArcConnection.
 */
using ConnectionsUI.ConnectionsSDK;
using Eto.Drawing;
using Eto.Forms;

namespace ConnectionsUI
{
    class TangentArcConnectionPanel : ConnectionPanel
    {
        private Label lineOneLabel;
        private Label lineTwoLabel;
        private Label arcLabel;
        public TangentArcConnectionPanel()
        {
            lineOneLabel = new Label();
            lineTwoLabel = new Label();
            arcLabel = new Label();
            TableLayout content = new TableLayout();
            content.Padding = new Padding(2);
            content.Spacing = new Size(5, 5);

            content.Rows.Add(new TableRow(lineOneLabel));
            content.Rows.Add(new TableRow(lineTwoLabel));
            content.Rows.Add(new TableRow(arcLabel));
            // The empty last row takes the spare height, keeping the three labels at the top.
            content.Rows.Add(null);
            Content = content;
        }
        protected override void ConnectionToUi(Connection connection)
        {
            if (connection is TangentArcConnection tanArcConnection)
            {
                // connection and tanArcConnection are the same object here, so each name is looked
                // up in the connection's own document.
                lineOneLabel.Text = Utils.GetObjectName(tanArcConnection.LineOneIdentifier.ObjectId, connection.DocSerialNumber);
                lineTwoLabel.Text = Utils.GetObjectName(tanArcConnection.LineTwoIdentifier.ObjectId, connection.DocSerialNumber);
                arcLabel.Text = Utils.GetObjectName(tanArcConnection.ArcIdentifier.ObjectId, connection.DocSerialNumber);
            }
        }
    }
}
