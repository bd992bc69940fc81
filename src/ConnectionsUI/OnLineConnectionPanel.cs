/*
 * Shows the object of an on-line connection and offers a Set line button. The button asks the user
 * to pick a line in Rhino and stores it on the connection through UpdateConnection. ConnectionToUi
 * only updates the name label, and clears it for any other connection or null.
 */
using ConnectionsUI.ConnectionsSDK;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Geometry;
using Rhino.Input;
using System;

namespace ConnectionsUI
{
    class OnLineConnectionPanel : ConnectionPanel
    {
        private Label objectNameLabel;
        private Button setLineButton;
        public OnLineConnectionPanel()
        {
            objectNameLabel = new Label();
            setLineButton = new Button();
            setLineButton.Text = "Set line";
            setLineButton.Click += SetLineButton_Click;
            TableLayout content = new TableLayout();
            content.Padding = new Padding(2);
            content.Spacing = new Size(5, 5);

            content.Rows.Add(new TableRow(objectNameLabel));
            content.Rows.Add(new TableRow(setLineButton));
            content.Rows.Add(null);
            Content = content;
        }

        private void SetLineButton_Click(object sender, EventArgs e)
        {
            // Only a successful pick updates the connection; if the user cancels or the input
            // fails, the connection keeps its current line.
            if (RhinoGet.GetLine(out Line line) == Rhino.Commands.Result.Success)
            {
                UpdateConnection<OnLineConnection>(x => x.Line = line);
            }
        }

        protected override void ConnectionToUi(Connection connection)
        {
            if (connection is OnLineConnection onLineConnection)
            {
                objectNameLabel.Text = Utils.GetObjectName(onLineConnection.Identifier.ObjectId, onLineConnection.DocSerialNumber);
            }
            else
            {
                objectNameLabel.Text = "";
            }
        }
    }
}
