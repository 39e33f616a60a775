/*
 * Base for emulated devices holding a DeviceManager; subclasses implement Reset.
 */
namespace ATMega
{
	public abstract class AVRDevice : IAVRDevice
	{
		protected DeviceManager deviceManager;

		public abstract void Reset();

		public void SetDeviceManager(DeviceManager deviceManager)
		{
			this.deviceManager = deviceManager;
		}
	}
}
