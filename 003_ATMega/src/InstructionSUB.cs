/*
 * Implements the register subtraction Rd = Rd - Rr with the full set of status flags, matching
 * words whose top six bits are 000110. Decode stores the operands and the next address, and Do
 * performs the subtraction and returns that address.
 */
using emulare;

namespace ATMega
{
    class InstructionSUB : Instruction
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

            get { return 0x1800; }
        }

        public override void Decode(ushort instruction, ushort PC)
        {

            // Mask 0x020F selects bit 9 and bits 0-3 for r, and 0x01F0 selects bits 4-8 for d, so
            // both range over R0 to R31.
            r = OpCode.Extract(instruction, 0x020F);
            d = OpCode.Extract(instruction, 0x01F0);
            // This is a one-word instruction, so execution continues at the next word.
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            // Ri and Rk keep the old Rd and Rr, because the flag formulas below need the
            // operands' bits after R[d] has been overwritten, also when r == d.
            Ri.content = R[d];
            Rk.content = R[r];
            R[d] = (byte)(R[d] - Rk.content);

            // Worked example: 0x10 - 0x01 gives 0x0F. The old bit 3 is 0 and Rr bit 3 is 1, so H
            // is set, while C, V, N and Z are 0. By contrast, 0x00 - 0x01 gives 0xFF with C, N and
            // S set.
            H = (!Ri[3] && Rk[3]) || (Rk[3] && Rb[d][3]) || (Rb[d][3] && !Ri[3]);
            N = Rb[d][7];
            Z = R[d] == 0;

            V = (Ri[7] && !Rk[7] && !Rb[d][7]) || (!Ri[7] && Rk[7] && Rb[d][7]);
            C = (!Ri[7] && Rk[7]) || (Rk[7] && Rb[d][7]) || (Rb[d][7] && !Ri[7]);
            S = N ^ V;

            PC = this.PC;
        }

        public override Instruction CreateNew()
        {

            return new InstructionSUB();
        }

        public override string GetRepresentation()
        {

            return "SUB R" + d + ", R" + r;
        }
    }
}
