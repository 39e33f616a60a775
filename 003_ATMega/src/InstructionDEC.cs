/*
 * Decrements Rd with byte wraparound and sets V, N, Z and S. C is left unchanged, and execution
 * continues at the next word.
 */
using emulare;

namespace ATMega
{
    /// <summary>
    /// Emulates DEC Rd.
    /// </summary>
    class InstructionDEC : Instruction
    {
        private ushort PC;
        private ushort d;

        public override ushort DecodeMask
        {
            get { return 0xFE0F; }
        }

        public override ushort InstructionValue
        {
            get { return 0x940A; }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            d = OpCode.Extract(instruction, 0x01F0);
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            // The byte cast wraps 0x00 to 0xFF, which sets N and leaves V false.
            R[d] = (byte)(R[d] - 1);
            // Overflow only from 0x80 to 0x7F.
            V = R[d] == 0x7F;
            N = Rb[d][7];
            Z = R[d] == 0;
            S = N ^ V;
            PC = this.PC;
        }

        public override Instruction CreateNew()
        {
            return new InstructionDEC();
        }

        public override string GetRepresentation()
        {
            return "DEC R" + d;
        }
    }
}
