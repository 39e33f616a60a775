using emulare;

namespace ATMega
{
    /// <summary>
    /// Emulates CPSE Rd, Rr: skips the next instruction when the registers are equal.
    /// </summary>
    class InstructionCPSE : Instruction
    {
        private ushort r;
        private ushort d;
        private ushort PC_T;
        private ushort PC_F;

        public override ushort DecodeMask
        {
            get { return 0xFC00; }
        }

        public override ushort InstructionValue
        {
            get { return 0x1000; }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            r = OpCode.Extract(instruction, 0x020F);
            d = OpCode.Extract(instruction, 0x01F0);
            // The size of the next instruction decides how far a skip goes.
            var program = (ProgramMemory)deviceManager[DeviceManager.Devices.PROGRAMMEMORY];
            Instruction next = builder[program[(ushort)(PC + 1)]];
            PC_T = (ushort)(PC + (next != null && next.is32Bit ? 3 : 2));
            PC_F = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            PC = R[d] == R[r] ? PC_T : PC_F;
        }

        public override Instruction CreateNew()
        {
            return new InstructionCPSE();
        }

        public override string GetRepresentation()
        {
            return "CPSE R" + d + ", R" + r;
        }
    }
}
