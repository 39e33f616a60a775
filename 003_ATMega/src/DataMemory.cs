using System;

namespace ATMega
{
    /// <summary>
    /// The data space: addresses below 0x100 are the registers and I/O registers of the register
    /// file, 0x100 to 0x8FF the SRAM.
    /// </summary>
    public class DataMemory : AVRDevice
    {
        private const int RegisterSpace = 0x100;
        private byte[] sram = new byte[0x900];
        private RegisterFile file;

        public event EventHandler<RegisterChangedEventArgs> RegisterChanged;

        public DataMemory(DeviceManager deviceManager, ClockSource clockSource)
        {
            this.deviceManager = deviceManager;
            file = (RegisterFile)deviceManager[DeviceManager.Devices.REGISTER_FILE];
        }

        public byte this[int address]
        {
            get
            {
                if (address < RegisterSpace)
                    return file[address];
                return sram[address];
            }
            set
            {
                if (address < RegisterSpace)
                {
                    file[address] = value;
                    IndicateRegisterChange(address);
                }
                else
                    sram[address] = value;
            }
        }

        /// <summary>
        /// Tells listeners, such as the ADC window, that a register changed.
        /// </summary>
        public void IndicateRegisterChange(int address)
        {
            EventHandler<RegisterChangedEventArgs> handler = RegisterChanged;
            if (handler != null)
                handler(this, new RegisterChangedEventArgs(address));
        }

        public override void Reset()
        {
        }
    }

    public class RegisterChangedEventArgs : EventArgs
    {
        public int address;

        public RegisterChangedEventArgs(int address)
        {
            this.address = address;
        }
    }

    /// <summary>
    /// A device driven by one of the clocks.
    /// </summary>
    public abstract class ClockedAVRDevice : AVRDevice, IClockedAVRDevice
    {
        public abstract void Tick();
    }
}
