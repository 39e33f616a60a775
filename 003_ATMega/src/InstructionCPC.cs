/*
 * Compares Rd with Rr minus the current C, for the upper bytes of a multi-byte compare. The
 * operands go into Ri and Rk and the difference into CompareFlags, with true as the second
 * argument. No register is written.
 */
using emulare;

namespace ATMega
{
    /// <summary>
    /// Emulates CPC Rd, Rr: compares with the carry; Z only stays set, as with SBC.
    /// </summary>
    class InstructionCPC : Instruction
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
            get { return 0x0400; }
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
            // C is read before CompareFlags replaces it, so the result of the earlier compare
            // feeds in; e.g. 0x00 - 0x00 with C set gives 0xFF.
            byte value = (byte)(Ri.content - Rk.content - (C ? 1 : 0));
            CompareFlags(value, true);
            PC = this.PC;
        }

        public override Instruction CreateNew()
        {
            return new InstructionCPC();
        }

        public override string GetRepresentation()
        {
            return "CPC R" + d + ", R" + r;
        }
    }
}
