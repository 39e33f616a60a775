/*
 * xUnit tests that build small circuits on a Board and advance it by ticking. xUnit gives each
 * test a new class instance, so each test gets a fresh board. The helpers wire VCC, an optional
 * part and an LED in series to ground, and judge the LED by whether its image object changed. The
 * tests drive a push button, a switch, an analog input and an ATMega328 running a short loaded
 * program, then check pin voltages.
 */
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

		/// <summary>
		/// Every test ticks after a change and only then reads a voltage or an image.
		/// </summary>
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
			// With null, the LED connects straight to VCC. Otherwise the part's pin 0 takes VCC
			// and its pin 1 feeds the LED's pin 0.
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

		/// <summary>
		/// Lit means the LED now returns a different Image object from the one captured before
		/// ticking; Image does not overload !=, so this compares references.
		/// </summary>
		static bool IsLit(Led led, Image off)
		{
			return led.GetNormalImage() != off;
		}

		[Fact]
		public void LedLightsBetweenVccAndGround()
		{
			Led led = Circuit(null);
			// Captured before the first tick, while the LED is still unpowered, to serve as the
			// off image.
			Image off = led.GetNormalImage();
			Tick();
			Assert.True(IsLit(led, off));
			// Pin 0 is the LED end wired to VCC.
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
			// False closes the button, as the dialog's MouseDown does.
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
			// The assertions expect each ShowDialog call to flip the switch: closed after the
			// first call, open after the second.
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
			// Disposing the form at the end of the block does not undo the voltage, because
			// ValueChanged has already copied it into the input.
			using (Form dialog = new BasicComponents.Display.AnalogInDialog(input))
			{
				NumericUpDown voltage = (NumericUpDown)dialog.Controls[0];
				Assert.Equal((decimal)VoltageReference.VCC, voltage.Maximum);
				// Setting Value raises ValueChanged, which writes 2.5 into the AnalogIn.
				voltage.Value = 2.5m;
			}
			Tick();
			Assert.Equal(2.5, probe.GetPins()[0].Voltage);
		}

		[Theory]
		[InlineData("HResistor")]
		[InlineData("VResistor")]
		public void ResistorPassesVccToAChipInputUntilThePinDrivesItsLatch(string title)
		{
			// VCC → resistor → PC1, an input from reset. The program waits 300 clocks, then makes
			// PC1 an output, whose PORTC bit is 0: LDI R17,100; DEC R17; BRNE -2; LDI R16,2;
			// OUT DDRC,R16; RJMP -1.
			ATMega.ATMega328 chip = (ATMega.ATMega328)Bench.Create("ATMega328");
			DiagramObject dchip = Bench.Place(board, chip);
			IElectronicComponent resistor = Bench.Create(title);
			DiagramObject dresistor = Bench.Place(board, resistor, 200);
			Bench.Wire(board, Bench.Place(board, Bench.Create("VCC"), 300), 0, dresistor, 0);
			// The chip pin for PC1 is found by name, and its index in the pin list is the pin
			// number Bench.Wire takes.
			Pin pc1 = chip.GetPins().Find(pin => pin.Name == "PC1");
			Bench.Wire(board, dresistor, 1, dchip, chip.GetPins().IndexOf(pc1));
			ushort[] words = { 0xE614, 0x951A, 0xF7F1, 0xE002, 0xB907, 0xCFFF };
			ATMega.ProgramMemory program = (ATMega.ProgramMemory)chip.deviceManager[ATMega.DeviceManager.Devices.PROGRAMMEMORY];
			// The program words are loaded from word 0.
			for (int i = 0; i < words.Length; i++)
				program[i] = words[i];
			// After 50 ticks PC1 is still an input, so it reads the VCC passed through the
			// resistor.
			Tick(50);
			Assert.Equal(5.0, pc1.Voltage);
			// After 400 more ticks the pin drives 0 V, and the resistor's pin 1 reads 0 V as well.
			Tick(400);
			Assert.Equal(0.0, pc1.Voltage);
			Assert.Equal(0.0, resistor.GetPins()[1].Voltage);
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void ResistorWiredToAnInputThatHasFloatedPassesVccWithNoReset(bool chipEndFirst)
		{
			ATMega.ATMega328 chip = (ATMega.ATMega328)Bench.Create("ATMega328");
			DiagramObject dchip = Bench.Place(board, chip);
			// RJMP -1, with PC1 an input from reset.
			((ATMega.ProgramMemory)chip.deviceManager[ATMega.DeviceManager.Devices.PROGRAMMEMORY])[0] = 0xCFFF;
			// The chip runs a few ticks with PC1 unconnected before the resistor is placed.
			Tick();
			DiagramObject dresistor = Bench.Place(board, Bench.Create("HResistor"), 200);
			Bench.Wire(board, Bench.Place(board, Bench.Create("VCC"), 300), 0, dresistor, 0);
			Pin pc1 = chip.GetPins().Find(pin => pin.Name == "PC1");
			int chipPin = chip.GetPins().IndexOf(pc1);
			// Both wiring directions are expected to give the same voltage.
			if (chipEndFirst)
				Bench.Wire(board, dchip, chipPin, dresistor, 1);
			else
				Bench.Wire(board, dresistor, 1, dchip, chipPin);
			// With no reset between, the newly wired input must read VCC.
			Tick();
			Assert.Equal(5.0, pc1.Voltage);
		}
	}
}
