/*
 * Restarts the watchdog timer when executed, then moves on to the next word.
 */
using emulare;

namespace ATMega
{
    class InstructionWDR : Instruction
    {
        private ushort PC;

        public override ushort DecodeMask
        {

            // With mask 0xFFFF, only the exact word 0x95A8 matches, and the instruction has no
            // operands.
            get { return 0xFFFF; }
        }

        public override ushort InstructionValue
        {

            get { return 0x95A8; }
        }

        public override void Decode(ushort instruction, ushort PC)
        {

            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            // The WDT is looked up on every execution, so the device manager must already be set
            // on this instance, as the CPU does after building it.
            WDT wdt = (WDT)deviceManager[DeviceManager.Devices.WDT];
            wdt.WDR();
            PC = this.PC;
        }

        public override Instruction CreateNew()
        {

            return new InstructionWDR();
        }

        public override string GetRepresentation()
        {

            return "WDR";
        }
    }
}
