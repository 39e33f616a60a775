using emulare;

namespace ATMega
{
    /// <summary>
    /// Emulates BRBC s, k (BRNE, BRCC, BRGE, ...): branches when an SREG flag is clear.
    /// </summary>
    class InstructionBRBC : Instruction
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
            get { return 0xF400; }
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
            PC = BitField.Get(memory[0x5F], s) ? PC_F : PC_T;
        }

        public override Instruction CreateNew()
        {
            return new InstructionBRBC();
        }

        public override string GetRepresentation()
        {
            return "BRBC " + s + ", " + k;
        }
    }
}
