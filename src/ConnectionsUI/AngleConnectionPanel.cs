/*
 * Lets the user view and edit the target angle of an angle connection, next to the names of its
 * two objects. The spinner works in degrees from 0.001 to 359.999, while the connection stores
 * radians. User edits are converted with ToRadians and written through the base UpdateConnection,
 * which also solves the connections. Values loaded from a connection are converted with ToDegrees
 * and set with the change handler detached, so showing a value never writes it back.
 */
using System;
using ConnectionsUI.ConnectionsSDK;
using Eto.Forms;
using Rhino;
using Rhino.UI.Controls;

namespace ConnectionsUI
{
  public class AngleConnectionPanel : ConnectionPanel
  {
    private Label objectOneLabel;
    private Label objectTwoLabel;
    private Label targetAngleLabel;
    private NumericUpDownWithUnitParsing targetAngleInput;

    public AngleConnectionPanel()
    {
      this.objectOneLabel = new Label();
      this.objectTwoLabel = new Label();
      this.targetAngleLabel = new Label();
      this.targetAngleInput = new NumericUpDownWithUnitParsing(true);
      this.targetAngleInput.DecimalPlaces = 3;
      this.targetAngleInput.Suffix = "°";
      this.targetAngleInput.MinValue = 0.001;
      this.targetAngleInput.MaxValue = 359.999;
      this.targetAngleInput.ValueChanged += TargetAngleInput_ValueChanged;

      this.targetAngleLabel.Text = "Target angle: ";

      var layout = new TableLayout()
      {
        Padding = 2,
        Spacing = new Eto.Drawing.Size(5, 5),
        Rows =
        {
          new TableRow(objectOneLabel, objectTwoLabel),
          new TableRow(targetAngleLabel, targetAngleInput),
          null,
        }
      };

      this.Content = layout;
    }

    private void TargetAngleInput_ValueChanged(object? sender, EventArgs e)
    {
      // The spinner holds degrees and the connection expects radians; for example, 90 becomes
      // about 1.5708.
      var angleInRadians = RhinoMath.ToRadians(targetAngleInput.Value);

      UpdateConnection<AngleConnection>(angle =>
      {
        angle.TargetAngle = angleInRadians;
      });
    }

    protected override void ConnectionToUi(Connection connection)
    {
      if (connection is AngleConnection angle)
      {
        targetAngleInput.Enabled = true;

        objectOneLabel.Text = Utils.GetObjectName(angle.IdentifierOne.ObjectId, angle.DocSerialNumber);
        objectTwoLabel.Text = Utils.GetObjectName(angle.IdentifierTwo.ObjectId, angle.DocSerialNumber);

        SetTargetAngleInput(RhinoMath.ToDegrees(angle.TargetAngle));
      }
      else
      {
        objectOneLabel.Text = "";
        objectTwoLabel.Text = "";

        // For a non-angle connection the spinner keeps its last value but cannot be edited.
        targetAngleInput.Enabled = false;
      }
    }

    private void SetTargetAngleInput(double targetAngle)
    {
      // Unhooking the handler while Value is assigned keeps a programmatic load from firing
      // TargetAngleInput_ValueChanged. Without it, the value just read would be written back and
      // the connections solved again.
      targetAngleInput.ValueChanged -= TargetAngleInput_ValueChanged;
      targetAngleInput.Value = targetAngle;
      targetAngleInput.ValueChanged += TargetAngleInput_ValueChanged;
    }
  }
}
