/*
 * Bitwise AND of two registers into Rd, with d and r taken from the opcode; Do sets V, N, Z and S,
 * leaves C untouched and returns the precomputed next PC.
 */
using emulare;

namespace ATMega
{
    /// <summary>
    /// Emulates AND Rd, Rr.
    /// </summary>
    class InstructionAND : Instruction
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
            get { return 0x2000; }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            r = OpCode.Extract(instruction, 0x020F);
            d = OpCode.Extract(instruction, 0x01F0);
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            R[d] = (byte)(R[d] & R[r]);
            // A logical result cannot overflow, so V is cleared and S ends up equal to N.
            V = false;
            N = Rb[d][7];
            Z = R[d] == 0;
            S = N ^ V;
            PC = this.PC;
        }

        public override Instruction CreateNew()
        {
            return new InstructionAND();
        }

        public override string GetRepresentation()
        {
            return "AND R" + d + ", R" + r;
        }
    }
}
