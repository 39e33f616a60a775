using System.Drawing;
using System.Windows.Forms;
using BasicComponents;
using emulare;
using SimpleDiag;
using Xunit;

namespace Tests
{
	public class BasicComponentsTests
	{
		Board board = new Board();

		void Tick(int count = 3)
		{
			for (int i = 0; i < count; i++)
				board.Tick();
		}

		/// <summary>
		/// VCC → (switching part) → LED + and LED − → Ground; returns the LED.
		/// </summary>
		Led Circuit(IElectronicComponent between)
		{
			DiagramObject vcc = Bench.Place(board, Bench.Create("VCC"));
			Led led = (Led)Bench.Create("Led");
			DiagramObject dled = Bench.Place(board, led, 200);
			DiagramObject ground = Bench.Place(board, Bench.Create("Ground"), 300);
			if (between == null)
			{
				Bench.Wire(board, vcc, 0, dled, 0);
			}
			else
			{
				DiagramObject dbetween = Bench.Place(board, between, 100);
				Bench.Wire(board, vcc, 0, dbetween, 0);
				Bench.Wire(board, dbetween, 1, dled, 0);
			}
			Bench.Wire(board, dled, 1, ground, 0);
			return led;
		}

		static bool IsLit(Led led, Image off)
		{
			return led.GetNormalImage() != off;
		}

		[Fact]
		public void LedLightsBetweenVccAndGround()
		{
			Led led = Circuit(null);
			Image off = led.GetNormalImage();
			Tick();
			Assert.True(IsLit(led, off));
			Assert.Equal(5.0, led.GetPins()[0].Voltage);
			Assert.Equal(led.GetNormalImage().Size, led.GetSize());
		}

		[Fact]
		public void PushButtonLightsTheLedOnlyWhileHeld()
		{
			PushButton button = (PushButton)Bench.Create("PushButton");
			Led led = Circuit(button);
			Image off = led.GetNormalImage();
			Tick();
			Assert.False(IsLit(led, off));
			button.IsOpen = false;
			Tick();
			Assert.True(IsLit(led, off));
			button.IsOpen = true;
			Tick();
			Assert.False(IsLit(led, off));
		}

		[Fact]
		public void SwitchTogglesOnEachDialog()
		{
			IElectronicComponent toggle = Bench.Create("Switch");
			Led led = Circuit(toggle);
			Image off = led.GetNormalImage();
			toggle.ShowDialog();
			Tick();
			Assert.True(IsLit(led, off));
			toggle.ShowDialog();
			Tick();
			Assert.False(IsLit(led, off));
		}

		[Fact]
		public void AnalogInDrivesTheVoltageSetInItsDialog()
		{
			AnalogIn input = (AnalogIn)Bench.Create("AnalogIn");
			Probe probe = new Probe("in");
			Bench.Wire(board, Bench.Place(board, input), 0, Bench.Place(board, probe, 100), 0);
			using (Form dialog = new BasicComponents.Display.AnalogInDialog(input))
			{
				NumericUpDown voltage = (NumericUpDown)dialog.Controls[0];
				Assert.Equal((decimal)VoltageReference.VCC, voltage.Maximum);
				voltage.Value = 2.5m;
			}
			Tick();
			Assert.Equal(2.5, probe.GetPins()[0].Voltage);
		}

		[Theory]
		[InlineData("HResistor")]
		[InlineData("VResistor")]
		public void ResistorPassesTheDrivenSideToTheFloatingSide(string title)
		{
			IElectronicComponent resistor = Bench.Create(title);
			Probe source = new Probe("out");
			Probe sink = new Probe("in");
			DiagramObject dresistor = Bench.Place(board, resistor, 100);
			Bench.Wire(board, Bench.Place(board, source), 0, dresistor, 0);
			Bench.Wire(board, dresistor, 1, Bench.Place(board, sink, 200), 0);
			source.GetPins()[0].Voltage = 5.0;
			Tick();
			Assert.Equal(0.0, sink.GetPins()[0].Voltage);
			sink.GetPins()[0].Tristate();
			Tick();
			Assert.Equal(5.0, sink.GetPins()[0].Voltage);
		}
	}
}
