/*
 * Compares Rd with Rr by computing their 8-bit difference and throwing it away. The operands go
 * into Ri and Rk and the difference into CompareFlags, with false where CPC passes true. Both
 * registers keep their values.
 */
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
            // The byte cast wraps: 0x05 - 0x10 = -11 becomes 0xF5.
            byte value = (byte)(Ri.content - Rk.content);
            CompareFlags(value, false);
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
