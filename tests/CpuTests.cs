using System.IO;
using ATMega;
using emulare;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Small programs (assembled with Debian's avr-as, words copied here) run on the chip's own
	/// DeviceManager and ClockSource.
	/// </summary>
	[Collection("Crystal")]
	public partial class CpuTests
	{
		ATMega328 chip = new ATMega328();

		DeviceManager Devices
		{
			get { return chip.deviceManager; }
		}

		byte this[int address]
		{
			get { return ((DataMemory)Devices[DeviceManager.Devices.DATA_MEMORY])[address]; }
		}

		ushort PC
		{
			get { return ((CPU)Devices[DeviceManager.Devices.CPU]).getPC(); }
		}

		void Run(ushort[] words, int ticks)
		{
			ProgramMemory program = (ProgramMemory)Devices[DeviceManager.Devices.PROGRAMMEMORY];
			for (int i = 0; i < words.Length; i++)
				program[i] = words[i];
			Tick(ticks);
		}

		[Fact]
		public void ArithmeticSetsResultsAndFlags()
		{
			// ADD with carry out, ADC, SUB R19,R19 of 0x80, CPI, CP then CPC, LSR, ROR, ASR.
			Run(new ushort[] { 0xEF00, 0xE210, 0x0F01, 0xE020, 0x1F22, 0xE830, 0x1B33, 0xB74F, 0xE055, 0x3056, 0xB76F, 0xE070, 0xE081, 0x1778, 0x0777, 0xB78F, 0x9516, 0x9507, 0x9535, 0xCFFF }, 200);
			Assert.Equal(0x08, this[16]);
			Assert.Equal(0x10, this[17]);
			Assert.Equal(1, this[18]);
			Assert.Equal(0x02, this[20]);
			Assert.Equal(0x35, this[22]);
			Assert.Equal(0x35, this[24]);
			Assert.Equal(19, PC);
		}

		[Fact]
		public void CallsBranchesSkipsStackAndMemory()
		{
			// RCALL and CALL, a DEC/BRNE loop, CPSE over JMP, SBRS over RJMP, PUSH/POP, ST X+,
			// ST -X, LD X+, MUL.
			Run(new ushort[] { 0xE008, 0xBF0E, 0xEF0F, 0xBF0D, 0xE040, 0xD018, 0x940E, 0x0020, 0xE013, 0x951A, 0xF7F1, 0x1311, 0x940C, 0x001C, 0xFF40, 0xC00C, 0x934F, 0x915F, 0xE0A0, 0xE0B1, 0x934D, 0xE067, 0x936E, 0x917D, 0xE02C, 0xE03B, 0x9F23, 0xCFFF, 0xEE9E, 0xCFFE, 0x9543, 0x9508, 0x5F4E, 0x9508 }, 300);
			Assert.Equal(27, PC);
			Assert.Equal(3, this[20]);
			Assert.Equal(0, this[17]);
			Assert.Equal(3, this[21]);
			Assert.Equal(7, this[0x100]);
			Assert.Equal(7, this[23]);
			Assert.Equal(132, this[0]);
			Assert.Equal(0x08FF, this[0x5E] << 8 | this[0x5D]);
		}

		[Fact]
		public void RelativeJumpReachesBackTwoKiloWords()
		{
			ushort[] words = new ushort[2049];
			words[0] = 0xC7FF;      // RJMP .+2047 → 2048
			words[1] = 0xE505;      // LDI R16, 0x55
			words[2] = 0xCFFF;      // RJMP .
			words[2048] = 0xC800;   // RJMP .-2048 → 1
			Run(words, 20);
			Assert.Equal(0x55, this[16]);
			Assert.Equal(2, PC);
		}

		[Fact]
		public void TimerInterruptIsEnteredAndLeftWithReti()
		{
			// Timer 0 at clk/1 with its overflow interrupt; the handler counts in R20.
			ushort[] words = new ushort[64];
			words[0] = 0x940C; words[1] = 0x0034;
			words[32] = 0xC01D;
			new ushort[] { 0xE008, 0xBF0E, 0xEF0F, 0xBF0D, 0xE001, 0x9300, 0x006E, 0xBD05, 0x9478, 0xCFFF, 0x9543, 0x9518 }.CopyTo(words, 52);
			Run(words, 2000);
			Assert.True(this[20] >= 2, "overflows counted: " + this[20]);
			Assert.True(PC == 61 || PC == 62 || PC == 63 || PC == 32, "PC " + PC);
		}

		[Fact]
		public void ProgramFilesLoadOrAreRefused()
		{
			ProgramMemory program = (ProgramMemory)Devices[DeviceManager.Devices.PROGRAMMEMORY];
			string file = Path.GetTempFileName();
			File.WriteAllText(file, ":0400000000000000FF\n:00000001FF\n");
			Assert.Throws<InvalidHexException>(() => program.Load(file));

			file = Path.GetTempFileName();
			File.WriteAllText(file, "");
			program.Load(file);
			Assert.Equal(0xFFFF, program[0]);

			File.WriteAllBytes(file, new byte[] { 0x05, 0xE5, 0xFF, 0xCF });
			Assert.True(chip.LoadProgram(file));
			Tick(10);
			Assert.Equal(0x55, this[16]);
			Assert.Equal(0xFFFF, program[200]);
			string listing = ((CPU)Devices[DeviceManager.Devices.CPU]).disAssemble(0);
			Assert.Contains("LDI R16, 85", listing);
			Assert.Contains("RJMP -1", listing);
			File.Delete(file);
		}
	
		[Fact]
		public void PortDrivesAndReadsPinsAndEepromKeepsHighAddresses()
		{
			ChipPin("PD6").Voltage = 5.0;
			// DDRB/PORTB bit 5, IN PIND, EEPROM write of 0xA5 at 0x210 and read back, read of 0x000.
			Run(new ushort[] { 0xE200, 0xB904, 0xB905, 0xB119, 0xE022, 0xBD22, 0xE120, 0xBD21, 0xEA25, 0xBD20, 0x9AFA, 0x9AF9, 0x99F9, 0xCFFE, 0xE020, 0xBD20, 0x9AF8, 0xB530, 0xE020, 0xBD22, 0xBD21, 0x9AF8, 0xB540, 0xCFFF }, 100000);
			Assert.Equal(5.0, ChipPin("PB5").Voltage);
			Assert.True((this[17] & 0x40) != 0);
			Assert.Equal(0xA5, this[19]);
			Assert.NotEqual(0xA5, this[20]);
			Assert.Equal(23, PC);

			// Write-only mode at 0 on an EEPROM file holding 0xF0: EEDR = 0x3C, EECR = EEPM1 |
			// EEMPE, then EEPE. Only bits set in the file's byte stay: 0x30.
			chip = new ATMega328();
			string file = Path.GetTempFileName();
			File.WriteAllBytes(file, new byte[] { 0xF0 });
			((EEPROM)Devices[DeviceManager.Devices.EEPROM]).EepromFile = file;
			Run(new ushort[] { 0xE3EC, 0xBDE0, 0xE2E4, 0xBBEF, 0x9AF9, 0xCFFF }, 100);
			Assert.Equal(0x30, File.ReadAllBytes(file)[0]);
			File.Delete(file);
		}
	
		[Theory]
		[InlineData(new ushort[] { 0xE200, 0xB905, 0xB904, 0xCFFF }, 5.0)]
		[InlineData(new ushort[] { 0xE200, 0xB905, 0xB904, 0xB903, 0xCFFF }, 0.0)]
		public void OutputTakesTheLatchAndPinWriteTogglesIt(ushort[] words, double pb5)
		{
			// PORTB5 latched first, then DDRB5 set; the second program also writes 1 to PINB5.
			Run(words, 20);
			Assert.Equal(pb5, ChipPin("PB5").Voltage);
		}
	}
}
