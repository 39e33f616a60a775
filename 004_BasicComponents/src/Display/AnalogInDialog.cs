/*
 * Builds a form with one NumericUpDown that starts at the input's present voltage. Each change is
 * written straight back to the AnalogIn, so it takes effect while the form is open.
 */
using System.Drawing;
using System.Windows.Forms;
using emulare;

namespace BasicComponents.Display
{
    /// <summary>
    /// Sets the analog input's voltage, from 0 V to VCC.
    /// </summary>
    public class AnalogInDialog : Form
    {
        public AnalogInDialog(AnalogIn analogIn)
        {
            Text = analogIn.GetTitle();
            ClientSize = new Size(200, 40);
            NumericUpDown voltage = new NumericUpDown();
            // Steps of 0.1 V shown to two decimals; Minimum stays at the control's default of 0.
            voltage.DecimalPlaces = 2;
            voltage.Increment = 0.1m;
            voltage.Maximum = (decimal)VoltageReference.VCC;
            voltage.Value = (decimal)analogIn.Voltage;
            voltage.Dock = DockStyle.Top;
            voltage.ValueChanged += delegate { analogIn.Voltage = (double)voltage.Value; };
            Controls.Add(voltage);
        }
    }
}
