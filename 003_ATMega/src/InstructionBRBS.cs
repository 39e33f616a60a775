using emulare;

namespace ATMega
{
    /// <summary>
    /// Emulates BRBS s, k (BREQ, BRCS, BRLT, ...): branches when an SREG flag is set.
    /// </summary>
    class InstructionBRBS : Instruction
    {
        private ushort PC_T;
        private ushort PC_F;
        private ushort s;
        private short k;

        public override ushort DecodeMask
        {
            get { return 0xFC00; }
        }

        public override ushort InstructionValue
        {
            get { return 0xF000; }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            s = OpCode.Extract(instruction, 0x0007);
            // k is a 7-bit two's complement word offset, -64 to 63.
            ushort temp = OpCode.Extract(instruction, 0x03F8);
            k = (short)(BitField.Get(temp, 6) ? temp - 128 : temp);
            PC_T = (ushort)(PC + k + 1);
            PC_F = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            PC = BitField.Get(memory[0x5F], s) ? PC_T : PC_F;
        }

        public override Instruction CreateNew()
        {
            return new InstructionBRBS();
        }

        public override string GetRepresentation()
        {
            return "BRBS " + s + ", " + k;
        }
    }
}
