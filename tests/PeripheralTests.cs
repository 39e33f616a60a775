using ATMega;
using emulare;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Peripherals driven by small programs on the chip. Every vector n runs INC Rn; RETI, so Rn
	/// counts the entries of vector n; the program itself starts at word 0x34 and keeps to
	/// R26..R31.
	/// </summary>
	public partial class CpuTests
	{
		void RunWithVectors(ushort[] main, int ticks)
		{
			ushort[] words = new ushort[0x34 + main.Length];
			words[0] = 0x940C;
			words[1] = 0x0034;
			for (int n = 1; n < 26; n++)
			{
				words[2 * n] = (ushort)(0x9403 | n << 4);
				words[2 * n + 1] = 0x9518;
			}
			main.CopyTo(words, 0x34);
			Run(words, ticks);
		}

		void Tick(int ticks)
		{
			for (int i = 0; i < ticks; i++)
				chip.Tick();
		}

		Pin ChipPin(string name)
		{
			return chip.GetPins().Find(pin => pin.Name == name);
		}

		/// <summary>
		/// Runs the chip and counts the changes of each named pin.
		/// </summary>
		int[] Toggles(int ticks, params string[] names)
		{
			int[] toggles = new int[names.Length];
			for (int i = 0; i < ticks; i++)
			{
				double[] before = System.Array.ConvertAll(names, name => ChipPin(name).Voltage);
				chip.Tick();
				for (int n = 0; n < names.Length; n++)
					if (ChipPin(names[n]).Voltage != before[n]) toggles[n]++;
			}
			return toggles;
		}

		[Fact]
		public void EdgesOnPd2EnterInt0AndItsPinChangeInterrupt()
		{
			// INT0 on a rising edge, PCINT18 (PD2) in pin-change group 2, PCINT0 (PB0) masked in
			// while its group stays off, then SEI.
			RunWithVectors(new ushort[] { 0xE0E3, 0x93E0, 0x0069, 0xE0E1, 0xBBED, 0x93E0, 0x006B, 0xE0E4, 0x93E0, 0x0068, 0x93E0, 0x006D, 0x9478, 0xCFFF }, 100);
			ChipPin("PD2").Voltage = 0.0;
			Tick(100);
			ChipPin("PD2").Voltage = 5.0;
			Tick(100);
			Assert.Equal(1, this[1]);
			Assert.Equal(2, this[5]);

			// A disabled group keeps its flag until a 1 is written to it.
			ChipPin("PB0").Voltage = 5.0;
			Tick(100);
			DataMemory memory = (DataMemory)Devices[DeviceManager.Devices.DATA_MEMORY];
			Assert.Equal(1, memory[0x3B]);
			memory[0x3B] = 1;
			Assert.Equal(0, memory[0x3B]);
		}

		[Fact]
		public void Int0LevelSenseRequestsOnlyWhileEnabledAndEdgesCountOncePerRise()
		{
			// PD2 low for 300 clocks under the reset default (level-low, INT0 masked), then INT0
			// enabled on a rising edge: LDI R26,100; DEC R26; BRNE -2; EICRA = 3; EIMSK = 1; SEI.
			ChipPin("PD2").Voltage = 0.0;
			RunWithVectors(new ushort[] { 0xE6A4, 0x95AA, 0xF7F1, 0xE0E3, 0x93E0, 0x0069, 0xE0E1, 0xBBED, 0x9478, 0xCFFF }, 400);
			Assert.Equal(0, this[1]);
			for (int rise = 1; rise <= 2; rise++)
			{
				ChipPin("PD2").Voltage = 5.0;
				Tick(100);
				ChipPin("PD2").Voltage = 0.0;
				Tick(100);
				Assert.Equal(rise, this[1]);
			}

			// Level-low enabled, on a new chip: entered again and again while PD2 is held low.
			chip = new ATMega328();
			ChipPin("PD2").Voltage = 0.0;
			RunWithVectors(new ushort[] { 0xE0E1, 0xBBED, 0x9478, 0xCFFF }, 400);
			Assert.InRange(this[1], 10, 255);
		}

		[Fact]
		public void TimersRaiseCompareAndOverflowInterruptsAndDriveTheirPins()
		{
			// Timer 1 CTC on OCR1A = 99 at clk/8 toggling OC1A, OCR1B = 50 read back into R26;
			// timer 0 CTC on OCR0A = 199 at clk/8; timer 2 fast PWM on OC2A, OCR2A = 128, clk/32.
			// The board runs, so the 16-bit registers go through TEMP as in a program run.
			BoardCrystal.Instance().resume();
			RunWithVectors(new ushort[] { 0xE6E3, 0xE0F0, 0x93F0, 0x0089, 0x93E0, 0x0088, 0xE3E2, 0x93F0, 0x008B, 0x93E0, 0x008A, 0x91A0, 0x008A, 0xE4E0, 0x93E0, 0x0080, 0xE0E7, 0x93E0, 0x006F, 0xE0EA, 0x93E0, 0x0081, 0xECE7, 0xBDE7, 0xE0E2, 0xBDE4, 0xE0E3, 0x93E0, 0x006E, 0xE0E2, 0xBDE5, 0xE8E0, 0x93E0, 0x00B3, 0xE8E3, 0x93E0, 0x00B0, 0xE0E3, 0x93E0, 0x0070, 0x93E0, 0x00B1, 0xE0EA, 0xB9E4, 0x9478, 0xCFFF }, 100);
			int pb1 = 0, pb3 = 0;
			double lastPb1 = ChipPin("PB1").Voltage, lastPb3 = ChipPin("PB3").Voltage;
			for (int i = 0; i < 50000; i++)
			{
				chip.Tick();
				if (ChipPin("PB1").Voltage != lastPb1) { pb1++; lastPb1 = ChipPin("PB1").Voltage; }
				if (ChipPin("PB3").Voltage != lastPb3) { pb3++; lastPb3 = ChipPin("PB3").Voltage; }
			}
			BoardCollection.Instance().HaltRunningBoard();
			Assert.Equal(50, this[26]);
			Assert.InRange(this[11], 60, 64);
			Assert.InRange(this[12], 60, 65);
			Assert.Equal(0, this[13]);
			Assert.InRange(this[14], 30, 33);
			Assert.Equal(0, this[16]);
			Assert.Equal(6, this[9]);
			Assert.InRange(this[7], 6, 7);
			Assert.InRange(pb1, 60, 64);
			Assert.InRange(pb3, 11, 13);
		}

		[Fact]
		public void CompareRegistersShapeEachTimersWaveform()
		{
			// CTC on OCRxA = 99 at clk/8 with channel B toggling at OCRxB = 50, on timers 0, 1 and
			// 2: OC0B on PD5, OC1B on PB2, OC2B on PD3.
			RunWithVectors(new ushort[] { 0xE2E8, 0xB9EA, 0xE0E4, 0xB9E4, 0xE6E3, 0xBDE7, 0xE3E2, 0xBDE8, 0xE1E2, 0xBDE4, 0xE0E2, 0xBDE5, 0xE0F0, 0xE6E3, 0x93F0, 0x0089, 0x93E0, 0x0088, 0xE3E2, 0x93F0, 0x008B, 0x93E0, 0x008A, 0xE1E0, 0x93E0, 0x0080, 0xE0EA, 0x93E0, 0x0081, 0xE6E3, 0x93E0, 0x00B3, 0xE3E2, 0x93E0, 0x00B4, 0xE1E2, 0x93E0, 0x00B0, 0xE0E2, 0x93E0, 0x00B1, 0xCFFF }, 100);
			foreach (int toggles in Toggles(20000, "PD5", "PB2", "PD3"))
				Assert.InRange(toggles, 23, 26);

			// Timer 0 phase correct with OCR0A as top, started while OCR0A is still 0, then
			// OCR0A = 100: the count stays within 0..100.
			chip = new ATMega328();
			RunWithVectors(new ushort[] { 0xE0E1, 0xBDE4, 0xE0E9, 0xBDE5, 0xE6E4, 0xBDE7, 0xCFFF }, 1);
			int top = 0;
			for (int i = 0; i < 1000; i++)
			{
				chip.Tick();
				top = System.Math.Max(top, this[0x46]);
			}
			Assert.Equal(100, top);

			// Timer 1 phase and frequency correct with OCR1A = 100 as top, written while the
			// count is 0: it counts to 100. ICNC1 and ICES1 are set: a rise of PB0 is captured.
			// A reset clears the buffered OCR1A.
			chip = new ATMega328();
			RunWithVectors(new ushort[] { 0xE0F0, 0xE6E4, 0x93F0, 0x0089, 0x93E0, 0x0088, 0xE0E1, 0x93E0, 0x0080, 0xEDE1, 0x93E0, 0x0081, 0xCFFF }, 21);
			top = 0;
			for (int i = 0; i < 1000; i++)
			{
				chip.Tick();
				top = System.Math.Max(top, this[0x85] << 8 | this[0x84]);
			}
			Assert.Equal(100, top);
			ChipPin("PB0").Voltage = 5.0;
			Tick(20);
			Assert.True((this[0x36] & 0x20) != 0, "ICF1");
			chip.Reset();
			Assert.Equal(0, this[0x88]);
		}

		[Fact]
		public void Timer2KeepsItsPrescaleAfterAChangeAndCountsRisingEdgesOfTosc1()
		{
			// clk/1 for a while, then clk/8 with the overflow interrupt (vector 9).
			RunWithVectors(new ushort[] { 0xE0E1, 0x93E0, 0x00B1, 0xE6A4, 0x95AA, 0xF7F1, 0xE0E2, 0x93E0, 0x00B1, 0xE0E1, 0x93E0, 0x0070, 0x9478, 0xCFFF }, 10000);
			Assert.InRange(this[9], 4, 5);

			// ASSR = EXCLK | AS2, TCCR2B = 1; ten clock cycles on TOSC1 (PB6).
			chip = new ATMega328();
			RunWithVectors(new ushort[] { 0xE6E0, 0x93E0, 0x00B6, 0xE0E1, 0x93E0, 0x00B1, 0xCFFF }, 20);
			for (int i = 0; i < 10; i++)
			{
				ChipPin("PB6").Voltage = 5.0;
				ChipPin("PB6").Voltage = 0.0;
			}
			Assert.Equal(10, this[0xB2]);
		}

		[Fact]
		public void AnalogInputsAreConvertedAndCompared()
		{
			ChipPin("PC0").Voltage = 2.5;
			ChipPin("PC1").Voltage = 5.0;
			ChipPin("PD6").Voltage = 3.0;
			ChipPin("PD7").Voltage = 1.0;
			// Comparator interrupt on; ADC0 then ADC1 against AVcc into R27:R26 and R29:R28;
			// then ACSR read into R31.
			RunWithVectors(new ushort[] { 0xE0E8, 0xBFE0, 0x9478, 0xE4E0, 0x93E0, 0x007C, 0xECE1, 0x93E0, 0x007A, 0x91E0, 0x007A, 0xFDE6, 0xCFFC, 0x91A0, 0x0078, 0x91B0, 0x0079, 0xE4E1, 0x93E0, 0x007C, 0xECE1, 0x93E0, 0x007A, 0x91E0, 0x007A, 0xFDE6, 0xCFFC, 0x91C0, 0x0078, 0x91D0, 0x0079, 0xB7F0, 0xCFFE }, 2000);
			Assert.Equal(512, this[27] << 8 | this[26]);
			Assert.Equal(1023, this[29] << 8 | this[28]);
			Assert.Equal(1, this[23]);
			Assert.True((this[31] & 0x20) != 0);

			// ADC on at clk/128, a delay, then channel 6 (no pin: 0) at clk/2; R28 = 1 at the end.
			chip = new ATMega328();
			RunWithVectors(new ushort[] { 0xE8E7, 0x93E0, 0x007A, 0xE1AE, 0x95AA, 0xF7F1, 0xE4E6, 0x93E0, 0x007C, 0xECE1, 0x93E0, 0x007A, 0x91E0, 0x007A, 0xFDE6, 0xCFFC, 0x91A0, 0x0078, 0x91B0, 0x0079, 0xE0C1, 0xCFFF }, 1000);
			Assert.Equal(1, this[28]);
			Assert.Equal(0, this[27] << 8 | this[26]);
		}

		[Fact]
		public void SerialInterfacesExchangeBytesWithTheHost()
		{
			USART0 usart = (USART0)Devices[DeviceManager.Devices.USART0];
			SPI spi = (SPI)Devices[DeviceManager.Devices.SPI];
			TwoWire twi = (TwoWire)Devices[DeviceManager.Devices.TWI];
			string sent = "";
			usart.DataSend += (sender, e) => sent += e.data;
			usart.AddUserData(new ushort[] { 'A' });
			spi.AddInterfaceByte(0x99);
			twi.SetInterfaceSlaveAddress(0x50);
			// USART byte in and back plus one; SPI master sends 0x3C; TWI master START, SLA+W
			// to 0x50, data 0x5A, STOP.
			Run(new ushort[] { 0xE1E8, 0x93E0, 0x00C1, 0x91E0, 0x00C0, 0xFFE7, 0xCFFC, 0x91A0, 0x00C6, 0x95A3, 0x93A0, 0x00C6, 0xE5E0, 0xBDEC, 0xE3EC, 0xBDEE, 0xB5ED, 0xFFE7, 0xCFFD, 0xB5BE, 0xEAE4, 0x93E0, 0x00BC, 0x91E0, 0x00BC, 0xFFE7, 0xCFFC, 0x91C0, 0x00B9, 0xEAE0, 0x93E0, 0x00BB, 0xE8E4, 0x93E0, 0x00BC, 0x91E0, 0x00BC, 0xFFE7, 0xCFFC, 0x91D0, 0x00B9, 0xE5EA, 0x93E0, 0x00BB, 0xE8E4, 0x93E0, 0x00BC, 0x91E0, 0x00BC, 0xFFE7, 0xCFFC, 0xE9E4, 0x93E0, 0x00BC, 0xCFFF }, 1000);
			Assert.Equal("B", sent);
			Assert.Equal(0x99, this[27]);
			Assert.Equal(new byte[] { 0x3C }, spi.GetInterfaceInBytes().ToArray());
			Assert.Equal(0x08, this[28]);
			Assert.Equal(0x18, this[29]);
			twi.GetSlaveSent(out byte data, out bool waiting);
			Assert.True(waiting);
			Assert.Equal(0x5A, data);
			Assert.Equal(54, PC);

			// SPI slave: SPCR = SPE, SPDR = 0x3C; the host clocks 0x99 in and gets 0x3C.
			chip = new ATMega328();
			spi = (SPI)Devices[DeviceManager.Devices.SPI];
			Run(new ushort[] { 0xE4E0, 0xBDEC, 0xE3EC, 0xBDEE, 0xCFFF }, 10);
			spi.AddInterfaceByte(0x99);
			Assert.True(spi.InterfaceClock());
			Assert.Equal(new byte[] { 0x3C }, spi.GetInterfaceInBytes().ToArray());
			Assert.Equal(0x99, this[0x4E]);
		}

		[Fact]
		public void WatchdogInInterruptModeInterruptsOnEveryTimeout()
		{
			// WDTCSR = WDIE at 2048 cycles, SEI.
			RunWithVectors(new ushort[] { 0xE4E0, 0x93E0, 0x0060, 0x9478, 0xCFFF }, 7000);
			Assert.Equal(3, this[6]);
		}

		[Fact]
		public void TimerOverflowWakesTheChipFromIdle()
		{
			// Timer 0 overflow interrupt at clk/8, SMCR = IDLE with SE, then SLEEP; INC R26 in a
			// loop.
			RunWithVectors(new ushort[] { 0xE0E1, 0x93E0, 0x006E, 0xBFE3, 0xE0E2, 0xBDE5, 0x9478, 0x9588, 0x95A3, 0xCFFD }, 7000);
			Assert.Equal(3, this[16]);
			Assert.Equal(3, this[26]);

			// The timed brown-out disable: MCUCR = BODS | BODSE, then BODS alone; IN R26, MCUCR.
			chip = new ATMega328();
			Run(new ushort[] { 0xE6E0, 0xBFE5, 0xE4E0, 0xBFE5, 0xB7A5, 0xCFFF }, 10);
			Assert.True((this[26] & 0x40) != 0, "BODS");
		}
	}
}
