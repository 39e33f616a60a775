/*
 * Keeps the status flags in one public byte that code can change directly or through the
 * read-write register at file address 0x5f; Reset clears it to zero.
 */
using System;
using System.Windows.Forms;

namespace ATMega
{
	internal class StatusRegister : AVRDevice
	{
		public enum Flags
		{
			CARRY=0,
			ZERO=1,
			NEGATIVE=2,
			TC_OVERFLOW=3,
			SIGN=4,
			HALF_CARRY=5,
			BIT_COPY=6,
			INTERRUPT=7
		}

		public byte flag;

		public StatusRegister(DeviceManager deviceManager, RegisterFile file, ClockSource clockSource)
		{
			this.deviceManager = deviceManager;

			// Status Register
			file.getRegister(0x5f).makeReadWriteRegister(() =>
			{
				return flag;
			},
			(content) =>
			{
				flag = content;
			});
		}

		public override void Reset()
		{
			flag = 0;
		}
    }
}
