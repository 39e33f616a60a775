/*
 * Drives the HD44780 emulation through a Probe whose pins are wired by index to the LCD: E, RS,
 * RW, then D0 to D7. Send sets RS and the data bits, then pulses E; Write splits a byte into two
 * nibbles in 4-bit mode. Each test gets its own instance, so each starts from a fresh board and
 * LCD.
 */
using System.Windows.Forms;
using emulare;
using HD44780Lcd.Display.Components;
using Xunit;

namespace Tests
{
	public class LcdTests
	{
		Board board = new Board();
		Probe bus = new Probe("E", "RS", "RW", "D0", "D1", "D2", "D3", "D4", "D5", "D6", "D7");
		HD44780Lcd.HD44780Lcd lcd = (HD44780Lcd.HD44780Lcd)Bench.Create("HD44780Lcd");

		public LcdTests()
		{
			var dbus = Bench.Place(board, bus);
			var dlcd = Bench.Place(board, lcd, 200);
			// Pins are paired by index, so the probe's name order has to match the LCD's pin
			// order.
			for (int pin = 0; pin < 11; pin++)
				Bench.Wire(board, dbus, pin, dlcd, pin);
		}

		void Pin(int index, bool high)
		{
			bus.GetPins()[index].Level = high ? PowerLevel.HIGH : PowerLevel.LOW;
		}

		/// <summary>
		/// Puts the bits on DATA0.., DATA0 the most significant, and pulses E.
		/// </summary>
		void Send(bool data, int value, int width)
		{
			Pin(1, data);
			for (int i = 0; i < width; i++)
				Pin(3 + i, (value & (1 << (width - 1 - i))) != 0);
			// E goes high then low, one falling edge per nibble or byte.
			Pin(0, true);
			Pin(0, false);
		}

		void Write(bool data, int value, bool fourBit)
		{
			if (fourBit)
			{
				// High nibble first, then the low one.
				Send(data, value >> 4, 4);
				Send(data, value & 0x0F, 4);
			}
			else
				Send(data, value, 8);
		}

		void HelloWorld(bool fourBit)
		{
			foreach (int instruction in new[] { fourBit ? 0x28 : 0x38, 0x0C, 0x06, 0x01 })
				Write(false, instruction, fourBit);
			foreach (char c in "Hello")
				Write(true, c, fourBit);
			// The instruction between the words moves the cursor to the second row, where "World"
			// is read back.
			Write(false, 0xC0, fourBit);
			foreach (char c in "World")
				Write(true, c, fourBit);
		}

		string Line(int y)
		{
			CharacterLcdDisplay screen = (CharacterLcdDisplay)lcd.GetDisplayableDevice();
			string text = "";
			for (int x = 0; x < 5; x++)
				text += screen[x, y];
			return text;
		}

		[Fact]
		public void EightBitBusWritesTwoLines()
		{
			HelloWorld(false);
			Assert.Equal("Hello", Line(0));
			Assert.Equal("World", Line(1));
		}

		[Fact]
		public void FourBitBusWritesTwoLines()
		{
			// The 8-bit wake-up, then the switch to 4 bits, as a driver does it.
			Send(false, 0x3, 4);
			Send(false, 0x3, 4);
			Send(false, 0x3, 4);
			Send(false, 0x2, 4);
			HelloWorld(true);
			Assert.Equal("Hello", Line(0));
			Assert.Equal("World", Line(1));

			// A data read (R/W high, two nibbles) writes nothing: the next character follows.
			Pin(2, true);
			Send(true, 0xF, 4);
			Send(true, 0xF, 4);
			Pin(2, false);
			Write(true, '!', true);
			// "World" fills columns 0 to 4 of row 1, so the next character lands at column 5.
			Assert.Equal('!', ((CharacterLcdDisplay)lcd.GetDisplayableDevice())[5, 1]);
		}

		[Fact]
		public void WindowShowsTheTextAndKeepsItWhenReopened()
		{
			HelloWorld(false);
			lcd.ShowDialog();
			Form window = lcd.GetDisplayableDevice().FindForm();
			Assert.True(window.Visible);
			// Closing the window only hides it; the text survives and the same form is shown
			// again.
			window.Close();
			Assert.False(window.Visible);
			Assert.False(window.IsDisposed);
			lcd.ShowDialog();
			Assert.True(window.Visible);
			Assert.Equal("Hello", Line(0));
			// Disposing the LCD also disposes its window.
			lcd.Dispose();
			Assert.True(window.IsDisposed);
		}
	}
}
