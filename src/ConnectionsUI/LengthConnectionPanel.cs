/*
 * Editor for a length connection. It shows the object's name and a spinner for the target length,
 * which has three decimals and a minimum of 0.001. User edits are written to the connection
 * through the base UpdateConnection, which also solves the connections. Loading a connection sets
 * the spinner with its change handler detached, so showing a value does not write it back or start
 * a solve.
 */
using System;
using ConnectionsUI.ConnectionsSDK;
using Eto.Forms;
using Rhino.UI.Controls;

namespace ConnectionsUI
{
  public class LengthConnectionPanel : ConnectionPanel
  {
    private Label objectNameLabel;
    private Label targetLengthLabel;
    private NumericUpDownWithUnitParsing targetLengthInput;

    public LengthConnectionPanel()
    {
      this.objectNameLabel = new Label();
      this.targetLengthLabel = new Label();
      this.targetLengthInput = new NumericUpDownWithUnitParsing(true);
      this.targetLengthInput.DecimalPlaces = 3;
      this.targetLengthInput.ValueChanged += TargetLengthInput_ValueChanged;
      this.targetLengthInput.MinValue = 0.001;

      this.targetLengthLabel.Text = "Target length: ";

      var layout = new TableLayout()
      {
        Padding = 2,
        Spacing = new Eto.Drawing.Size(5, 5),
        Rows =
        {
          new TableRow(objectNameLabel, null),
          new TableRow(targetLengthLabel, targetLengthInput),
          null,
        }
      };

      this.Content = layout;
    }

    private void TargetLengthInput_ValueChanged(object? sender, EventArgs e)
    {
      // The spinner's value is stored as it is, with no unit conversion, unlike the angle editor.
      var metricLength = targetLengthInput.Value;

      UpdateConnection<LengthConnection>(length =>
      {
        length.TargetLength = metricLength;
      });
    }

    protected override void ConnectionToUi(Connection connection)
    {
      if (connection is LengthConnection link)
      {
        targetLengthInput.Enabled = true;

        objectNameLabel.Text = Utils.GetObjectName(link.Identifier.ObjectId, link.DocSerialNumber);

        SetTargetLengthInput(link.TargetLength);
      }
      else
      {
        objectNameLabel.Text = "";

        // For a connection that is not a length connection, the spinner keeps its last value but
        // is disabled.
        targetLengthInput.Enabled = false;
      }
    }

    private void SetTargetLengthInput(double targetLength)
    {
      // Detaching the handler around the assignment keeps a programmatic load from re-entering
      // TargetLengthInput_ValueChanged and re-solving with the value just read.
      targetLengthInput.ValueChanged -= TargetLengthInput_ValueChanged;
      targetLengthInput.Value = targetLength;
      targetLengthInput.ValueChanged += TargetLengthInput_ValueChanged;
    }
  }
}
