/*
 * ANDs an 8-bit constant into an upper register. It sets the same flags as the register form,
 * leaving C alone, and continues at the next word.
 */
using emulare;

namespace ATMega
{
    /// <summary>
    /// Emulates ANDI Rd, K (and CBR).
    /// </summary>
    class InstructionANDI : Instruction
    {
        private ushort PC;
        private ushort d;
        private byte K;

        public override ushort DecodeMask
        {
            get { return 0xF000; }
        }

        public override ushort InstructionValue
        {
            get { return 0x7000; }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            // The immediate forms reach R16 to R31 only.
            d = (ushort)(OpCode.Extract(instruction, 0x00F0) + 16);
            // The constant is split over two nibbles of the opcode; the byte cast loses nothing,
            // since the mask holds eight bits.
            K = (byte)OpCode.Extract(instruction, 0x0F0F);
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            R[d] = (byte)(R[d] & K);
            // With V forced false, S equals N; e.g. K = 0x0F on 0xF3 gives 0x03, so N and Z are
            // both false.
            V = false;
            N = Rb[d][7];
            Z = R[d] == 0;
            S = N ^ V;
            PC = this.PC;
        }

        public override Instruction CreateNew()
        {
            return new InstructionANDI();
        }

        public override string GetRepresentation()
        {
            return "ANDI R" + d + ", " + K;
        }
    }
}
