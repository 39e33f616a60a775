using System.Windows.Forms;
using System.Runtime.Remoting.Lifetime;

using Timer=System.Windows.Forms.Timer;
using ArrayList=System.Collections.ArrayList;

namespace ATMega
{
/// <summary>
/// Exposes the stack pointer's high and low bytes as I/O registers 0x5e and 0x5d, backed by these
/// fields.
/// </summary>
public class StackPointer : AVRDevice
{
	private byte SPH = 0x8;
	private byte SPL = 0xff;
	public StackPointer(DeviceManager deviceManager, RegisterFile file,
	                    ClockSource clockSource)
	{
		// The stack pointer has two addressable bytes, but they
		// don't correspond to a real device.  So we'll just
		// borrow a clock device.
		file.getRegister(0x5e).makeReadWriteRegister((() => {return SPH;}), 
			(byte content) => {SPH = content;});
		file.getRegister(0x5d).makeReadWriteRegister((() => {return SPL;}), 
			(byte content) => {SPL = content;});
		this.deviceManager = deviceManager;
	}
	
	/// <summary>
	/// Reset sets the pointer to the top of the SRAM, 0x08FF.
	/// </summary>
	public override void Reset()
	{
		SPH = 0x8;
		SPL = 0xff;
	}
}
}
