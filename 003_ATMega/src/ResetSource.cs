/*
 * Keeps three reset-cause flags in a private byte and attaches per-bit handlers to register 0x54,
 * so reads and writes of those bits are answered from that byte.
 */
using emulare;
using System.Windows.Forms;

namespace ATMega
{
	/// <summary>
	/// Holds the restart-cause flags of the MCU status register and exposes them as individual bits
	/// of register 0x54 (MCUSR) through read and write handlers.
	/// </summary>
	class ResetSource : AVRDevice
	{
		/// <summary>
		/// Only bits 0 to 2 are ever touched; the other bits stay 0.
		/// </summary>
		private byte MCUSR;

		#region MCU status register
		/// <summary>
		/// Each constant is the bit index both within MCUSR and within register 0x54.
		/// </summary>
		private const int BORF = 2;
		private const int EXTRF = 1;
		private const int PORF = 0;
		#endregion

		public ResetSource(DeviceManager deviceManager, RegisterFile file , ClockSource clockSource)
		{
			this.deviceManager = deviceManager;

			// Each flag gets a read and write handler pair on the same bit.
			file.getRegister(0x54).registerBitReadHandler(BORF, new RegisterBitReadHandler1(this.ReadBorf));
			file.getRegister(0x54).registerBitWriteHandler(BORF, new RegisterBitWriteHandler1(this.WriteBorf));

            file.getRegister(0x54).registerBitReadHandler(EXTRF, new RegisterBitReadHandler1(this.ReadEXTRF));
			file.getRegister(0x54).registerBitWriteHandler(EXTRF, new RegisterBitWriteHandler1(this.WriteEXTRF));

			file.getRegister(0x54).registerBitReadHandler(PORF, new RegisterBitReadHandler1(this.ReadPORF));
			file.getRegister(0x54).registerBitWriteHandler(PORF, new RegisterBitWriteHandler1(this.WritePORF));
		}

		public override void Reset()
		{
			// Clears all three flags, so every read handler returns false until a write sets its
			// bit.
			this.MCUSR = 0;
		}

		#region Register methods
		private bool ReadBorf()
		{
			return BitField.Get(MCUSR, BORF);
		}

		private void WriteBorf(bool value)
		{
			// Only the BORF bit changes; the other bits of MCUSR keep their values.
			BitField.Set(ref MCUSR, BORF, value);
		}

		private bool ReadEXTRF()
		{
			return BitField.Get(MCUSR, EXTRF);
		}

		private void WriteEXTRF(bool value)
		{
			BitField.Set(ref MCUSR, EXTRF, value);
		}

		private bool ReadPORF()
		{
			return BitField.Get(MCUSR, PORF);
		}

		private void WritePORF(bool value)
		{
			BitField.Set(ref MCUSR, PORF, value);
		}
		#endregion
	}
}
