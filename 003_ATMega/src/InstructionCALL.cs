using emulare;

namespace ATMega
{
    /// <summary>
    /// Emulates CALL k: a two-word call to an absolute address.
    /// </summary>
    class InstructionCALL : Instruction
    {
        private ushort PC;
        private ushort k;
        private byte b1;
        private byte b2;

        public override ushort DecodeMask
        {
            get { return 0xFE0E; }
        }

        public override ushort InstructionValue
        {
            get { return 0x940E; }
        }

        public override bool is32Bit
        {
            get { return true; }
        }

        public override void Decode(uint instruction, ushort PC)
        {
            k = (ushort)OpCode.Extract(instruction, 0x01F1FFFFu);
            // The return address is the word after both words, stacked as RCALL does.
            b2 = (byte)((PC + 2) >> 8);
            b1 = (byte)((PC + 2) & 0xFF);
            this.PC = k;
        }

        public override void Do(out ushort PC)
        {
            memory[SP] = b1;
            memory[SP - 1] = b2;
            SP -= 2;
            PC = this.PC;
        }

        public override Instruction CreateNew()
        {
            return new InstructionCALL();
        }

        public override string GetRepresentation()
        {
            return "CALL " + k;
        }
    }
}
