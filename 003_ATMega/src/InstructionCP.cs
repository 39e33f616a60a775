using emulare;

namespace ATMega
{
    /// <summary>
    /// Emulates CP Rd, Rr: compares by subtracting, storing nothing.
    /// </summary>
    class InstructionCP : Instruction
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
            get { return 0x1400; }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            r = OpCode.Extract(instruction, 0x020F);
            d = OpCode.Extract(instruction, 0x01F0);
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            Ri.content = R[d];
            Rk.content = R[r];
            byte value = (byte)(Ri.content - Rk.content);
            ByteIndexer result = new ByteIndexer();
            result.content = value;
            H = (!Ri[3] && Rk[3]) || (Rk[3] && result[3]) || (result[3] && !Ri[3]);
            V = (Ri[7] && !Rk[7] && !result[7]) || (!Ri[7] && Rk[7] && result[7]);
            C = (!Ri[7] && Rk[7]) || (Rk[7] && result[7]) || (result[7] && !Ri[7]);
            N = result[7];
            Z = value == 0;
            S = N ^ V;
            PC = this.PC;
        }

        public override Instruction CreateNew()
        {
            return new InstructionCP();
        }

        public override string GetRepresentation()
        {
            return "CP R" + d + ", R" + r;
        }
    }
}
