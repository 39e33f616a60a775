/*
 * Adds Rr to Rd without carry. Decode pulls the two register numbers out of the opcode and
 * precomputes the next PC. Do performs the add, calls the shared AdditionFlags and returns that
 * PC.
 */
using emulare;

namespace ATMega
{
    /// <summary>
    /// Emulates ADD Rd, Rr (and LSL Rd as ADD Rd, Rd).
    /// </summary>
    class InstructionADD : Instruction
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
            get { return 0x0C00; }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            r = OpCode.Extract(instruction, 0x020F);
            d = OpCode.Extract(instruction, 0x01F0);
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            // Ri and Rk keep the operands as they were before R[d] is overwritten; with d equal to
            // r, as for LSL, both hold the old value.
            Ri.content = R[d];
            Rk.content = R[r];
            // The byte cast drops the ninth bit, e.g. 0xF0 + 0x20 = 0x110 stores 0x10.
            R[d] = (byte)(Ri.content + Rk.content);
            AdditionFlags(d);
            PC = this.PC;
        }

        public override Instruction CreateNew()
        {
            return new InstructionADD();
        }

        public override string GetRepresentation()
        {
            return "ADD R" + d + ", R" + r;
        }
    }
}
