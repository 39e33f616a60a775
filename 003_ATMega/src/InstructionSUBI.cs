/*
 * Subtracts an 8-bit constant from one of the upper registers, setting the same flags as register
 * subtraction.
 */
using emulare;

namespace ATMega
{
    class InstructionSUBI : Instruction
    {
        private ushort K;
        private ushort d;
        private ushort PC;

        public override ushort DecodeMask
        {

            get { return 0xF000; }
        }

        public override ushort InstructionValue
        {

            get { return 0x5000; }
        }

        public override void Decode(ushort instruction, ushort PC)
        {

            // K is spread over two nibbles of the word, and d has only four bits. Adding 16 limits
            // the target to R16 to R31, so a d field of 0 selects R16.
            K = OpCode.Extract(instruction, 0x0F0F);
            d = (ushort)(OpCode.Extract(instruction, 0x00F0) + 16);

            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            Ri.content = R[d];
            Rk.content = (byte)K;
            // The byte cast wraps: R16 = 0x05 and K = 0x10 give 0xF5. The formulas below then set
            // C, N and S and leave H, V and Z clear.
            R[d] = (byte)(R[d] - K);

            H = (!Ri[3] && Rk[3]) || (Rk[3] && Rb[d][3]) || (Rb[d][3] && !Ri[3]);

            V = (Ri[7] && !Rk[7] && !Rb[d][7]) || (!Ri[7] && Rk[7] && Rb[d][7]);
            C = (!Ri[7] && Rk[7]) || (Rk[7] && Rb[d][7]) || (Rb[d][7] && !Ri[7]);
            N = Rb[d][7];
            Z = R[d] == 0;
            S = N ^ V;

            PC = this.PC;
        }

        public override Instruction CreateNew()
        {

            return new InstructionSUBI();
        }

        public override string GetRepresentation()
        {

            // K is printed in decimal.
            return "SUBI R" + d + ", " + K;
        }
    }
}
