/*
 * Holds three general purpose I/O registers in private byte fields. The constructor links each
 * register address to a read handler and a write handler, and Reset zeroes all three fields.
 */
namespace ATMega
{
    class GeneralPurposeIO : AVRDevice
    {
        private byte GPIOR2;
        private byte GPIOR1;
        private byte GPIOR0;

        public GeneralPurposeIO(DeviceManager deviceManager, RegisterFile file, ClockSource clockSource)
        {
            file.getRegister(0x4b).makeReadWriteRegister(() => { return GPIOR2; }, (content) => { GPIOR2 = content; });
            file.getRegister(0x4a).makeReadWriteRegister(() => { return GPIOR1; }, (content) => { GPIOR1 = content; });
            file.getRegister(0x3e).makeReadWriteRegister(() => { return GPIOR0; }, (content) => { GPIOR0 = content; });
            
            this.deviceManager = deviceManager;
        }

        public override void Reset()
        {
            // Reset clears only the stored values, and the handlers registered in the constructor
            // stay attached.
            GPIOR2 = 0;
            GPIOR1 = 0;
            GPIOR0 = 0;
        }
    }
}
