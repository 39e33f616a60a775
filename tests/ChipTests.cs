/*
 * Exercises an emulated ATMega328 on boards built through Bench: running a HEX example against an
 * LED and an LCD, halting the board's clock thread at a breakpoint, and driving two of the chip's
 * windows. Parts are found by title, their pins by name, and wires join pin indexes that double as
 * snap point indexes. The Crystal collection shares one running BoardCrystal with the other tests
 * that need it.
 */
using System.Collections.Generic;
using System.IO;
using ATMega;
using emulare;
using HD44780Lcd.Display.Components;
using SimpleDiag;
using Xunit;

namespace Tests
{
	[Collection("Crystal")]
	public class ChipTests
	{
		static string Example(string name)
		{
			// Walks up from the run folder until one holds an examples folder; at the root
			// GetDirectoryName returns null and Path.Combine then throws.
			string folder = System.AppDomain.CurrentDomain.BaseDirectory;
			while (!Directory.Exists(Path.Combine(folder, "examples")))
				folder = Path.GetDirectoryName(folder);
			return Path.Combine(folder, "examples", name);
		}

		static int Pin(IElectronicComponent part, string name)
		{
			// Gives -1 when no pin has the name; otherwise the index Bench.Wire takes into
			// SnapPoints.
			return part.GetPins().FindIndex(pin => pin.Name == name);
		}

		[Fact]
		public void ExampleProgramBlinksWritesTheLcdAndPrints()
		{
			Board board = new Board();
			ATMega328 chip = (ATMega328)Bench.Create("ATMega328");
			IElectronicComponent led = Bench.Create("Led");
			HD44780Lcd.HD44780Lcd lcd = (HD44780Lcd.HD44780Lcd)Bench.Create("HD44780Lcd");
			DiagramObject dchip = Bench.Place(board, chip);
			DiagramObject dled = Bench.Place(board, led, 200);
			DiagramObject dlcd = Bench.Place(board, lcd, 300);
			Bench.Wire(board, dchip, Pin(chip, "PB5"), dled, 0);
			Bench.Wire(board, dchip, Pin(chip, "PD4"), dlcd, Pin(lcd, "E"));
			Bench.Wire(board, dchip, Pin(chip, "PD5"), dlcd, Pin(lcd, "RS"));
			for (int i = 0; i < 4; i++)
				Bench.Wire(board, dchip, Pin(chip, "PB" + i), dlcd, Pin(lcd, "DATA" + i));

			List<string> log = new List<string>();
			// Collects Logger messages so the USART output can be checked; it is detached once the
			// run ends.
			System.EventHandler<LogEventArgs> listener = (sender, e) => log.Add(e.Message);
			Logger.MessageAdded += listener;
			Assert.True(chip.LoadProgram(Example("blink.hex")));
			List<double> levels = new List<double>();
			Pin plus = led.GetPins()[0];
			// Stops after 400000 ticks or once three levels are seen, whichever comes first.
			for (int tick = 0; tick < 400000 && levels.Count < 3; tick++)
			{
				board.Tick();
				// Records only changes, so the list reads as start level and transitions: 0, 5, 0
				// is one full blink of PB5.
				if (levels.Count == 0 || levels[levels.Count - 1] != plus.Voltage)
					levels.Add(plus.Voltage);
			}
			Logger.MessageAdded -= listener;

			Assert.Equal(new List<double> { 0.0, 5.0, 0.0 }, levels);
			CharacterLcdDisplay screen = (CharacterLcdDisplay)lcd.GetDisplayableDevice();
			// The display is indexed [column, row]; this reads the first five cells of row 0.
			Assert.Equal("Hello", new string(new[] { screen[0, 0], screen[1, 0], screen[2, 0], screen[3, 0], screen[4, 0] }));
			Assert.Contains("USART: Hello from the ATmega", log);
		}

		[Fact]
		public void BreakPointHaltsTheRunningBoardAtItsAddress()
		{
			// The board gets a name because PrepareRunningBoard selects it by that name.
			BoardCollection.Instance().AddBoard("breakpoint");
			ATMega328 chip = (ATMega328)Bench.Create("ATMega328");
			Bench.Place(BoardCollection.Instance().GetBoard("breakpoint").board, chip);
			ProgramMemory program = (ProgramMemory)chip.deviceManager[DeviceManager.Devices.PROGRAMMEMORY];
			CPU cpu = (CPU)chip.deviceManager[DeviceManager.Devices.CPU];
			// LDI R16, 0; INC R16; RJMP .-2
			ushort[] words = { 0xE000, 0x9503, 0xCFFE };
			for (int i = 0; i < words.Length; i++)
				program[i] = words[i];
			// Word address 2 is the RJMP, so the halt comes right after the first INC.
			cpu.AddBreakPoint(2);
			BoardCollection.Instance().PrepareRunningBoard("breakpoint");
			BoardCollection.Instance().StartRunningBoard();
			System.Threading.Thread.Sleep(100);
			// Polls for up to about ten more seconds, because the clock runs on its own thread.
			for (int wait = 0; wait < 100 && !BoardCrystal.Instance().isHalted(); wait++)
				System.Threading.Thread.Sleep(100);
			cpu.ClearAllBreakPoints();
			Assert.True(BoardCrystal.Instance().isHalted());
			Assert.Equal(2, cpu.getPC());
			// R16 sits at data address 16; a value of 1 shows that exactly one INC ran before the
			// halt.
			Assert.Equal(1, ((DataMemory)chip.deviceManager[DeviceManager.Devices.DATA_MEMORY])[16]);
		}

		[Fact]
		public void ChipWindowsOpenAndFuseBitsAreWrittenBack()
		{
			ATMega328 chip = new ATMega328();
			using (ATMega.Display.ADCConverter adc = new ATMega.Display.ADCConverter(chip.deviceManager, new ATMegaPins()))
			{
				adc.Show();
				Assert.True(adc.Visible);
				// The temperature input while the window is hidden (where each marker reads as not
				// shown), then shown again: the ADC0 marker is off.
				System.Windows.Forms.Control adc0 = adc.Controls.Find("pbConnected11", true)[0];
				// The register is written while the window is hidden, so Show must refresh the
				// marker from memory.
				adc.Hide();
				((DataMemory)chip.deviceManager[DeviceManager.Devices.DATA_MEMORY])[0x7C] = 0x08;
				adc.Show();
				Assert.False(adc0.Visible);
			}
			ATMega.Display.FuseBitsScreen fuses = new ATMega.Display.FuseBitsScreen(chip.deviceManager);
			fuses.Show();
			System.Windows.Forms.CheckBox wdton = (System.Windows.Forms.CheckBox)fuses.Controls.Find("cbWDTON", true)[0];
			Assert.True(((System.Windows.Forms.CheckBox)fuses.Controls.Find("cbSPIEN", true)[0]).Checked);
			Assert.False(wdton.Checked);
			wdton.Checked = true;
			((System.Windows.Forms.Button)fuses.Controls.Find("btnOk", true)[0]).PerformClick();
			try
			{
				Assert.True(FuseBits.IsFuseProgrammed(FuseBits.Bits.WDTON));
			}
			finally
			{
				// FuseBits state outlives this chip, so WDTON is reset even when the assertion
				// fails.
				new FuseBits().ProgramFuse(FuseBits.Bits.WDTON, FuseBits.State.UNPROGRAMMED);
			}
		}
	}
}
