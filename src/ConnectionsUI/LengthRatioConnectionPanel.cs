/*
 * Shows the two objects of a length-ratio connection and lets the user edit its ratio.
 * ConnectionToUi loads the names and the ratio into the controls, and a value changed in the ratio
 * box is written back through UpdateConnection. SetRatio silences the change handler while
 * loading, so only user edits reach the connection.
 */
using ConnectionsUI.ConnectionsSDK;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI.Controls;
using System;

namespace ConnectionsUI
{
    class LengthRatioConnectionPanel : ConnectionPanel
    {
        private Label objectOneLabel;
        private Label objectTwoLabel;
        private Label ratioLabel;
        private NumericUpDownWithUnitParsing ratioInput;
        public LengthRatioConnectionPanel()
        {
            objectOneLabel = new Label();
            objectTwoLabel = new Label();
            ratioLabel = new Label();
            ratioInput = new NumericUpDownWithUnitParsing(true);
            ratioLabel.Text = "Ratio: ";
            ratioInput.ValueChanged += RatioInput_ValueChanged;
            // The ratio cannot go below 0.001, so zero or a negative ratio cannot be entered;
            // values are shown to three decimals.
            ratioInput.MinValue = 0.001;
            ratioInput.DecimalPlaces = 3;
            TableLayout content = new TableLayout();

            content.Rows.Add(new TableRow(objectOneLabel, null));
            content.Rows.Add(new TableRow(objectTwoLabel, null));
            content.Rows.Add(new TableRow(ratioLabel, ratioInput));
            content.Rows.Add(null);
            Content = content;
        }
        protected override void ConnectionToUi(Connection connection)
        {
            if (connection is LengthRatioConnection lengthRatioConnection)
            {
                objectOneLabel.Text = Utils.GetObjectName(lengthRatioConnection.IdentifierOne.ObjectId, lengthRatioConnection.DocSerialNumber);
                objectTwoLabel.Text = Utils.GetObjectName(lengthRatioConnection.IdentifierTwo.ObjectId, lengthRatioConnection.DocSerialNumber);
                SetRatio(lengthRatioConnection.Ratio);
                ratioInput.Enabled = true;
            }
            else
            {
                objectOneLabel.Text = "";
                objectTwoLabel.Text = "";
                // With no length-ratio connection, the box shows a neutral 1 and is disabled, so
                // the user cannot edit it.
                SetRatio(1);
                ratioInput.Enabled = false;
            }
        }

        private void SetRatio(double value)
        {
            // Detaching the handler first keeps this programmatic set from firing
            // RatioInput_ValueChanged, which would otherwise write the loaded value straight back
            // to the connection.
            ratioInput.ValueChanged -= RatioInput_ValueChanged;
            ratioInput.Value = value;
            ratioInput.ValueChanged += RatioInput_ValueChanged;
        }

        private void RatioInput_ValueChanged(object sender, EventArgs e)
        {
            UpdateConnection<LengthRatioConnection>(x => x.Ratio = ratioInput.Value);
        }
    }
}
