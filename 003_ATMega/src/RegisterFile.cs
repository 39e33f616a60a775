/*
 * Holds 256 Register objects addressed 0 to 255 and forwards reads, writes and handler setup to
 * them; devices attach their behaviour to addresses through getRegister.
 */
namespace ATMega
{
	public class RegisterFile : AVRDevice
	{
		private Register[] registers;
		
		public RegisterFile(DeviceManager deviceManager, ClockSource clockSource)
		{
			registers = new Register[256];
			for(int i = 0; i < 256; i++)
			{
				registers[i] = new Register();
			}
			this.deviceManager = deviceManager;
		}

		public void SetRegisterBitWriteHandler(int address, int bit, RegisterBitWriteHandler handler)
		{
			registers[address].registerBitWriteHandler(bit, handler);
		}
		
		public void SetRegisterBitReadHandler(int address, int bit, RegisterBitReadHandler handler)
		{
			registers[address].registerBitReadHandler(bit, handler);
		}

		/// <summary>
		/// Reading or writing runs that register's handlers; an index outside 0..255 throws.
		/// </summary>
		public byte this[int index]
		{
			get{return(registers[index].content);}
			set{registers[index].content = value;}
		}

		public Register getRegister(int address)
		{
			return(registers[address]);
		}

		public override void Reset()
		{
		}
		
	}
}
