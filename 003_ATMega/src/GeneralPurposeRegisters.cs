/*
 * Backs register slots 0 to 31 of the register file with a private 32-byte array, which Reset sets
 * back to zero.
 */
using System.Windows.Forms;

namespace ATMega
{
	public class GeneralPurposeRegisters : AVRDevice
	{
		byte[] R;

		/// <summary>
		/// Each closure captures this call's index, so register slot i always reads and writes
		/// element R[i].
		/// </summary>
		void makeRegister(RegisterFile file, int index)
		{
			file.getRegister(index).makeReadWriteRegister(
			() =>
			{
				return R[index];
			},
			(content) =>
			{
				R[index] = content;
			});
		}

		public GeneralPurposeRegisters(DeviceManager deviceManager, RegisterFile file, ClockSource clockSource)
		{
			R = new byte[32];

			for (int i = 0; i < 32; ++i ) makeRegister(file, i);

			this.deviceManager = deviceManager;
		}

		public override void Reset()
		{
			for (int i = 0; i < 32; ++i) R[i] = 0;
		}
	}
}
