using emulare;

namespace ATMega
{
    /// <summary>
    /// Emulates ADC Rd, Rr: adds Rr and the carry to Rd.
    /// </summary>
    class InstructionADC : Instruction
    {
        private ushort PC;
        private ushort r;
        private ushort d;

        public override ushort DecodeMask
        {
            get { return 0xFC00; }
        }

        public override ushort InstructionValue
        {
            get { return 0x1C00; }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            r = OpCode.Extract(instruction, 0x020F);
            d = OpCode.Extract(instruction, 0x01F0);
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            // Both operands are copied first, so ADC Rd, Rd still sees the old value.
            Ri.content = R[d];
            Rk.content = R[r];
            R[d] = (byte)(Ri.content + Rk.content + (C ? 1 : 0));
            AdditionFlags(d);
            PC = this.PC;
        }

        public override Instruction CreateNew()
        {
            return new InstructionADC();
        }

        public override string GetRepresentation()
        {
            return "ADC R" + d + ", R" + r;
        }
    }
}
