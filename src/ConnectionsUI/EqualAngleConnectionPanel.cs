/*
 * Shows the names of the four objects in an equal-angle connection, two for each angle, in a
 * column of labels. ConnectionToUi fills them from the connection's identifiers and its document
 * serial number, and clears all four when handed any other connection type or null.
 */
using ConnectionsUI.ConnectionsSDK;
using Eto.Drawing;
using Eto.Forms;

namespace ConnectionsUI
{
    class EqualAngleConnectionPanel : ConnectionPanel
    {
        private Label objectOneLabel;
        private Label objectTwoLabel;
        private Label objectThreeLabel;
        private Label objectFourLabel;
        public EqualAngleConnectionPanel()
        {
            objectOneLabel = new Label();
            objectTwoLabel = new Label();
            objectThreeLabel = new Label();
            objectFourLabel = new Label();
            TableLayout content = new TableLayout();
            content.Padding = new Padding(2);
            content.Spacing = new Size(5, 5);

            content.Rows.Add(new TableRow(objectOneLabel));
            content.Rows.Add(new TableRow(objectTwoLabel));
            content.Rows.Add(new TableRow(objectThreeLabel));
            content.Rows.Add(new TableRow(objectFourLabel));
            // The empty trailing row takes the spare height, so the four labels stay at the top.
            content.Rows.Add(null);
            Content = content;
        }
        protected override void ConnectionToUi(Connection connection)
        {
            if (connection is EqualAngleConnection equalAngle)
            {
                // Rows one and two hold the objects that form the first angle, and rows three and
                // four hold those that form the second, in that order.
                objectOneLabel.Text = Utils.GetObjectName(equalAngle.AngleOneIdentifierOne.ObjectId, equalAngle.DocSerialNumber);
                objectTwoLabel.Text = Utils.GetObjectName(equalAngle.AngleOneIdentifierTwo.ObjectId, equalAngle.DocSerialNumber);
                objectThreeLabel.Text = Utils.GetObjectName(equalAngle.AngleTwoIdentifierOne.ObjectId, equalAngle.DocSerialNumber);
                objectFourLabel.Text = Utils.GetObjectName(equalAngle.AngleTwoIdentifierTwo.ObjectId, equalAngle.DocSerialNumber);
            }
            else
            {
                objectOneLabel.Text = "";
                objectTwoLabel.Text = "";
                objectThreeLabel.Text = "";
                objectFourLabel.Text = "";
            }
        }
    }
}
