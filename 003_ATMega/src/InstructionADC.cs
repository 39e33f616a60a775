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
            H = (Ri[3] && Rk[3]) || (Rk[3] && !Rb[d][3]) || (!Rb[d][3] && Ri[3]);
            V = (Ri[7] && Rk[7] && !Rb[d][7]) || (!Ri[7] && !Rk[7] && Rb[d][7]);
            C = (Ri[7] && Rk[7]) || (Rk[7] && !Rb[d][7]) || (!Rb[d][7] && Ri[7]);
            N = Rb[d][7];
            Z = R[d] == 0;
            S = N ^ V;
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
