/*
 * Shows the emulated ADC's setup in a form and lets the user enter a temperature. ShowSate halts
 * the board crystal, copies the ADMUX (0x7c), ADCSRA (0x7a) and ADCSRB (0x7b) registers, the
 * conversion result and the PC0–PC5 pin voltages, and resumes the crystal. It then decodes the
 * copied bits into text and picks which connection images are visible. Load subscribes to
 * data-memory register changes and FormClosed unsubscribes, both while the crystal is halted.
 * RegisterHandler compares live values with the cached copy and only then queues a redraw on the
 * UI thread.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using emulare;

namespace ATMega.Display
{
	public partial class ADCConverter : Form
	{
		/// <summary>
		/// Gives access to the data memory and the converter devices, cast from the indexer each
		/// time they are needed.
		/// </summary>
		private DeviceManager deviceManager;
		/// <summary>
		/// Source of the PC0–PC5 voltages shown in the ADC0–ADC5 boxes.
		/// </summary>
		private ATMegaPins pins;
		/// <summary>
		/// Cached register copy written by ShowSate. Load calls ShowSate before RegisterHandler is
		/// subscribed, so the comparison there always sees real register values.
		/// </summary>
		private byte ADMUX = 0xFF;
		private byte ADCSRA = 0xFF;
		private byte ADCSRB = 0xFF;
		/// <summary>
		/// Conversion result from the last ShowSate, compared with the live value to decide whether
		/// to redraw.
		/// </summary>
		private ushort result = 0xFFFF;
		/// <summary>
		/// Only stores the references; the emulator is not touched until the Load event.
		/// </summary>
		public ADCConverter(DeviceManager deviceManager, ATMegaPins pins)
		{
			InitializeComponent();
			// preapare defaults
			this.deviceManager = deviceManager;
			this.pins = pins;
		}
		/// <summary>
		/// Closing raises FormClosed, which detaches the register handler.
		/// </summary>
		private void btnClose_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Draws the whole source into a new bitmap of the requested size with bicubic smoothing.
		/// The caller owns the returned bitmap, and the source is left for the caller to dispose.
		/// </summary>
		private Image resizeImage(Image imgToResize, int width, int height)
		{
			// Create new Bitmap
			Bitmap b = new Bitmap(width, height);
			
			Graphics g = Graphics.FromImage((Image)b);
			g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
			g.DrawImage(imgToResize, 0, 0, width, height);
			g.Dispose();
			return (Image)b;
		}

		private void ShowSate()
		{
			// The old image is kept until the scaled copy exists, because resizeImage reads it;
			// only then is it disposed.
			Image previous = pbInputMux.Image;
			pbInputMux.Image = this.resizeImage(pbInputMux.Image, pbInputMux.Width, pbInputMux.Height);
			previous.Dispose();

			// take snapshot
			bool wasRunning = BoardCrystal.Instance().halt();
			// Polls every 100 ms until the crystal reports halted, so the register, result and
			// voltage reads below all come from one paused moment.
			while (!BoardCrystal.Instance().isHalted())
				Thread.Sleep(100);

			DataMemory dataMemory = (DataMemory)deviceManager[DeviceManager.Devices.DATA_MEMORY];
			ADMUX = dataMemory[0x7c];
			ADCSRA = dataMemory[0x7a];
			ADCSRB = dataMemory[0x7b];

			// take snapshot
			AnalogDigitalConverter analogDigitalConverter = (AnalogDigitalConverter)deviceManager[DeviceManager.Devices.ANALOGTODIGITAL];
			result = analogDigitalConverter.GetADCValue();

			double[] volts = new double[6];
			volts[0] = pins.GetVoltage(ATMegaPins.Pins.PC0);
			volts[1] = pins.GetVoltage(ATMegaPins.Pins.PC1);
			volts[2] = pins.GetVoltage(ATMegaPins.Pins.PC2);
			volts[3] = pins.GetVoltage(ATMegaPins.Pins.PC3);
			volts[4] = pins.GetVoltage(ATMegaPins.Pins.PC4);
			volts[5] = pins.GetVoltage(ATMegaPins.Pins.PC5);

			// Resume only when halt returned false. All emulator reads happen before this point;
			// the decoding below uses only the copies.
			if (!wasRunning)
				BoardCrystal.Instance().resume();

			string reference = "";
			// Bits 7–6 of ADMUX pick the reference, e.g. ADMUX 0x40 gives (0x40 & 0xC0) >> 6 = 1,
			// so "AVcc".
			switch ((ADMUX & 0xC0) >> 6)
			{
				case 0: reference = "AREF"; break;
				case 1: reference = "AVcc"; break;
				case 2: reference = "reserved"; break;
				case 3: reference = "internal 1.1V"; break;
			}
			string adjustmentisLeft;

			// Bit 5 of ADMUX chooses left or right adjustment of the result.
			if (BitField.Get(ADMUX, 5))
				adjustmentisLeft = "left";
			else
				adjustmentisLeft = "right";

			string source = "";
			// The low four bits select the input, e.g. ADMUX 0x4E gives 14, so "1.1V (Vbg)".
			switch (ADMUX & 0x0f)
			{
				case 0: source = "ADC0"; break;
				case 1: source = "ADC1"; break;
				case 2: source = "ADC2"; break;
				case 3: source = "ADC3"; break;
				case 4: source = "ADC4"; break;
				case 5: source = "ADC5"; break;
				case 6: source = "ADC6"; break;
				case 7: source = "ADC7"; break;
				case 8: source = "Temperature (ADC8)"; break;
				case 9:
				case 10:
				case 11:
				case 12:
				case 13: source = "reserved"; break;
				case 14: source = "1.1V (Vbg)"; break;
				case 15: source = "0V (GND)"; break;
			}

			string adcEnabled;
			// Bit 7 of ADCSRA is the enable flag.
			if (BitField.Get(ADCSRA, 7))
				adcEnabled = "enabled";
			else
				adcEnabled = "disabled";

			string autoTriggerEnabled;
			// Bit 5 of ADCSRA is the auto-trigger flag.
			if (BitField.Get(ADCSRA, 5))
				autoTriggerEnabled = "enabled";
			else
				autoTriggerEnabled = "disabled";

			string prescaler = "";
			// The low three bits of ADCSRA set the prescaler; codes 0 and 1 both give a divisor of
			// 2.
			switch (ADCSRA & 0x07)
			{
				case 0: prescaler = "2"; break;
				case 1: prescaler = "2"; break;
				case 2: prescaler = "4"; break;
				case 3: prescaler = "8"; break;
				case 4: prescaler = "16"; break;
				case 5: prescaler = "32"; break;
				case 6: prescaler = "64"; break;
				case 7: prescaler = "128"; break;
			}

			string triggerSource = "";
			// The low three bits of ADCSRB choose the auto-trigger source.
			switch (ADCSRB & 0x07)
			{
				case 0: triggerSource = "free running"; break;
				case 1: triggerSource = "analog comparator"; break;
				case 2: triggerSource = "INT0"; break;
				case 3: triggerSource = "Timer/Counter0 compare match A"; break;
				case 4: triggerSource = "Timer/Counter0 overflow"; break;
				case 5: triggerSource = "Timer/Counter1 compare match B"; break;
				case 6: triggerSource = "Timer/Counter1 overflow"; break;
				case 7: triggerSource = "Timer/Counter1 capture event"; break;

			}

			// show
			tbState.Text =
				"ADC is " + adcEnabled
				+ "\r\nReference is " + reference
				+ "\r\nAdjustment is " + adjustmentisLeft
				+ "\r\nInput source is " + source
				+ "\r\nAuto trigger is " + autoTriggerEnabled
				+ "\r\nTrigger source is " + triggerSource
				+ "\r\nPrescaler is " + prescaler
				+ "\r\n";
			// The result is shown as a raw decimal count, not as a voltage.
			tbResult.Text = result.ToString();

			// connection
			switch (ADMUX & 0x0f)
			{
				// Each connected image sits at the same place as its not-connected twin. Each case
				// shows one connected image, hides the rest, then hides that twin and shows the
				// other not-connected images. Mapping: ADC0 uses image 11, ADC1 uses 10, and so on
				// down to ADC5 using 6; temperature uses 1, Vbg uses 3 and GND uses 2. Input codes
				// 6, 7 and 9–13 match no case, so the images stay as they were.
				case 0:
					if (!pbConnected11.Visible)
					{
						pbConnected1.Hide();
						pbConnected2.Hide();
						pbConnected3.Hide();
						pbConnected6.Hide();
						pbConnected7.Hide();
						pbConnected8.Hide();
						pbConnected9.Hide();
						pbConnected10.Hide();
						pbConnected11.Show();
					}
					if (pbConnected11.Visible)
					{
						pbNotConnected1.Show();
						pbNotConnected2.Show();
						pbNotConnected3.Show();
						pbNotConnected6.Show();
						pbNotConnected7.Show();
						pbNotConnected8.Show();
						pbNotConnected9.Show();
						pbNotConnected10.Show();
						pbNotConnected11.Hide();
					}
					break;
				case 1:
					if (!pbConnected10.Visible)
					{
						pbConnected1.Hide();
						pbConnected2.Hide();
						pbConnected3.Hide();
						pbConnected6.Hide();
						pbConnected7.Hide();
						pbConnected8.Hide();
						pbConnected9.Hide();
						pbConnected10.Show();
						pbConnected11.Hide();
					}
					if (pbConnected10.Visible)
					{
						pbNotConnected1.Show();
						pbNotConnected2.Show();
						pbNotConnected3.Show();
						pbNotConnected6.Show();
						pbNotConnected7.Show();
						pbNotConnected8.Show();
						pbNotConnected9.Show();
						pbNotConnected10.Hide();
						pbNotConnected11.Show();
					}
					break;
				case 2:
					if (!pbConnected9.Visible)
					{
						pbConnected1.Hide();
						pbConnected2.Hide();
						pbConnected3.Hide();
						pbConnected6.Hide();
						pbConnected7.Hide();
						pbConnected8.Hide();
						pbConnected9.Show();
						pbConnected10.Hide();
						pbConnected11.Hide();
					}
					if (pbConnected9.Visible)
					{
						pbNotConnected1.Show();
						pbNotConnected2.Show();
						pbNotConnected3.Show();
						pbNotConnected6.Show();
						pbNotConnected7.Show();
						pbNotConnected8.Show();
						pbNotConnected9.Hide();
						pbNotConnected10.Show();
						pbNotConnected11.Show();
					}
					break;
				case 3:
					if (!pbConnected8.Visible)
					{
						pbConnected1.Hide();
						pbConnected2.Hide();
						pbConnected3.Hide();
						pbConnected6.Hide();
						pbConnected7.Hide();
						pbConnected8.Show();
						pbConnected9.Hide();
						pbConnected10.Hide();
						pbConnected11.Hide();
					}
					if (pbConnected8.Visible)
					{
						pbNotConnected1.Show();
						pbNotConnected2.Show();
						pbNotConnected3.Show();
						pbNotConnected6.Show();
						pbNotConnected7.Show();
						pbNotConnected8.Hide();
						pbNotConnected9.Show();
						pbNotConnected10.Show();
						pbNotConnected11.Show();
					}
					break;
				case 4:
					if (!pbConnected7.Visible)
					{
						pbConnected1.Hide();
						pbConnected2.Hide();
						pbConnected3.Hide();
						pbConnected6.Hide();
						pbConnected7.Show();
						pbConnected8.Hide();
						pbConnected9.Hide();
						pbConnected10.Hide();
						pbConnected11.Hide();
					}
					if (pbConnected7.Visible)
					{
						pbNotConnected1.Show();
						pbNotConnected2.Show();
						pbNotConnected3.Show();
						pbNotConnected6.Show();
						pbNotConnected7.Hide();
						pbNotConnected8.Show();
						pbNotConnected9.Show();
						pbNotConnected10.Show();
						pbNotConnected11.Show();
					}
					break;
				case 5:
					if (!pbConnected6.Visible)
					{
						pbConnected1.Hide();
						pbConnected2.Hide();
						pbConnected3.Hide();
						pbConnected6.Show();
						pbConnected7.Hide();
						pbConnected8.Hide();
						pbConnected9.Hide();
						pbConnected10.Hide();
						pbConnected11.Hide();
					}
					if (pbConnected6.Visible)
					{
						pbNotConnected1.Show();
						pbNotConnected2.Show();
						pbNotConnected3.Show();
						pbNotConnected6.Hide();
						pbNotConnected7.Show();
						pbNotConnected8.Show();
						pbNotConnected9.Show();
						pbNotConnected10.Show();
						pbNotConnected11.Show();
					}
					break;
				case 8:
					if (!pbConnected1.Visible)
					{
						pbConnected1.Show();
						pbConnected2.Hide();
						pbConnected3.Hide();
						pbConnected6.Hide();
						pbConnected7.Hide();
						pbConnected8.Hide();
						pbConnected9.Hide();
						pbConnected10.Hide();
						pbConnected11.Hide();
					}
					if (pbConnected1.Visible)
					{
						pbNotConnected1.Hide();
						pbNotConnected2.Show();
						pbNotConnected3.Show();
						pbNotConnected6.Show();
						pbNotConnected7.Show();
						pbNotConnected8.Show();
						pbNotConnected9.Show();
						pbNotConnected10.Show();
						pbNotConnected11.Show();
					}
					break;
				case 14:
					if (!pbConnected3.Visible)
					{
						pbConnected1.Hide();
						pbConnected2.Hide();
						pbConnected3.Show();
						pbConnected6.Hide();
						pbConnected7.Hide();
						pbConnected8.Hide();
						pbConnected9.Hide();
						pbConnected10.Hide();
						pbConnected11.Hide();
					}
					if (pbConnected3.Visible)
					{
						pbNotConnected1.Show();
						pbNotConnected2.Show();
						pbNotConnected3.Hide();
						pbNotConnected6.Show();
						pbNotConnected7.Show();
						pbNotConnected8.Show();
						pbNotConnected9.Show();
						pbNotConnected10.Show();
						pbNotConnected11.Show();
					}
					break;
				case 15:
					if (!pbConnected2.Visible)
					{
						pbConnected1.Hide();
						pbConnected2.Show();
						pbConnected3.Hide();
						pbConnected6.Hide();
						pbConnected7.Hide();
						pbConnected8.Hide();
						pbConnected9.Hide();
						pbConnected10.Hide();
						pbConnected11.Hide();
					}
					if (pbConnected2.Visible)
					{
						pbNotConnected1.Show();
						pbNotConnected2.Hide();
						pbNotConnected3.Show();
						pbNotConnected6.Show();
						pbNotConnected7.Show();
						pbNotConnected8.Show();
						pbNotConnected9.Show();
						pbNotConnected10.Show();
						pbNotConnected11.Show();
					}
					break;
			}
			// values
			this.tbADC0.Text = volts[0].ToString();
			this.tbADC1.Text = volts[1].ToString();
			this.tbADC2.Text = volts[2].ToString();
			this.tbADC3.Text = volts[3].ToString();
			this.tbADC4.Text = volts[4].ToString();
			this.tbADC5.Text = volts[5].ToString();
		}

		/// <summary>
		/// Can be raised on the emulation thread for any register write; everything except the
		/// three ADC registers is ignored at once.
		/// </summary>
		void RegisterHandler(object sender, RegisterChangedEventArgs e)
		{
			if (e.address != 0x7a
				&& e.address != 0x7b
				&& e.address != 0x7c)
				return;
			// The check runs on the calling thread without halting the crystal. ADCSRA is masked
			// with 0xaf (binary 1010 1111), which ignores bits 6 and 4. ShowSate does not display
			// those bits, so a change to them alone causes no redraw.
			if (this.InvokeRequired)
			{
				// use snapshot to check, if we do realy need to update
				DataMemory dataMemory = (DataMemory)deviceManager[DeviceManager.Devices.DATA_MEMORY];
				AnalogDigitalConverter adc = (AnalogDigitalConverter)deviceManager[DeviceManager.Devices.ANALOGTODIGITAL];
				if (ADMUX == dataMemory[0x7c]
					&& (ADCSRA & 0xaf) == (dataMemory[0x7a] & 0xaf)
					&& ADCSRB == dataMemory[0x7b]
					&& adc.GetADCValue() == result)
					return;
				// do it
				MethodInvoker method = delegate
				{
					this.RegisterHandler(sender, e);
				};
				// BeginInvoke queues this handler on the UI thread without blocking the emulator.
				// There InvokeRequired is false, so the call falls through to ShowSate.
				this.BeginInvoke(method);
				return;
			}
			ShowSate();
		}
		/// <summary>
		/// The first ShowSate fills the cached registers before the handler is attached, so later
		/// comparisons have real values to check against.
		/// </summary>
		private void AnalogDigitalConverter_Load(object sender, EventArgs e)
		{
			ShowSate();
			bool wasRunning = BoardCrystal.Instance().halt();
			while (!BoardCrystal.Instance().isHalted())
				Thread.Sleep(100);

			DataMemory dataMemory = (DataMemory)deviceManager[DeviceManager.Devices.DATA_MEMORY];
			dataMemory.RegisterChanged += new EventHandler<RegisterChangedEventArgs>(RegisterHandler);

			if (!wasRunning)
				BoardCrystal.Instance().resume();
		}

		/// <summary>
		/// Removing a new delegate instance works because delegates compare equal by target and
		/// method. This detaches the handler from data memory.
		/// </summary>
		private void ADCConverter_FormClosed(object sender, FormClosedEventArgs e)
		{
			bool wasRunning = BoardCrystal.Instance().halt();
			while (!BoardCrystal.Instance().isHalted())
				Thread.Sleep(100);
			
			DataMemory dataMemory = (DataMemory)deviceManager[DeviceManager.Devices.DATA_MEMORY];
			dataMemory.RegisterChanged -= new EventHandler<RegisterChangedEventArgs>(RegisterHandler);
			if (!wasRunning)
				BoardCrystal.Instance().resume();
		}

		/// <summary>
		/// Lets tb_Leave apply a parsed value to the converter without knowing which setter is
		/// used.
		/// </summary>
		private delegate void SetValue(AnalogDigitalConverter conv, float value);
		/// <summary>
		/// Halts the crystal around the update. The text is parsed with the current culture, and
		/// only non-negative numbers are applied: "25" sets 25, while "-5" or "abc" change nothing
		/// and show no message.
		/// </summary>
		private void tb_Leave(string text, SetValue setValue)
		{
			// take snapshot
			bool wasRunning = BoardCrystal.Instance().halt();
			while (!BoardCrystal.Instance().isHalted())
				Thread.Sleep(100);

			AnalogDigitalConverter conv = (AnalogDigitalConverter)deviceManager[DeviceManager.Devices.ANALOGTODIGITAL];
			float val;
			if (float.TryParse(text,out val) && val >= 0 )
				setValue(conv, val);

			if (!wasRunning)
				BoardCrystal.Instance().resume();
		}

		private void tbTemperature_Leave(object sender, EventArgs e)
		{
			// Pushes the typed temperature into the converter through SetTemperature.
			tb_Leave(this.tbTemperature.Text, (AnalogDigitalConverter conv,float value) => { conv.SetTemperature(value); });
		}

		private void tbTemperature_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Enter commits the value as if focus had left the box; marking the key handled keeps
			// the carriage return out of the text.
			if (e.KeyChar == '\r')
			{
				this.tbTemperature_Leave(sender, e);
				e.Handled = true;
			}
		}

		/// <summary>
		/// Shared by the AREF, AVcc, temperature and ADC0–ADC5 boxes; only Return is acted on, and
		/// other keys pass through unchanged.
		/// </summary>
		private void tb_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				e.SuppressKeyPress = true;
			}
		}
	}
}
