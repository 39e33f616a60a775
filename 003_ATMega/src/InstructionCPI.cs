/*
 * Compares an upper register with an 8-bit constant. Decode adds 16 to the 4-bit register field
 * and gathers K from two nibbles. Do subtracts K from Rd into a discarded byte and leaves the
 * flags to CompareFlags, as CP does.
 */
using emulare;

namespace ATMega
{
    /// <summary>
    /// Emulates CPI Rd, K: compares with an immediate.
    /// </summary>
    class InstructionCPI : Instruction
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
            get { return 0x3000; }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            // The immediate forms reach R16 to R31 only.
            d = (ushort)(OpCode.Extract(instruction, 0x00F0) + 16);
            // K spans 0 to 255; the byte cast keeps all eight bits under the mask.
            K = (byte)OpCode.Extract(instruction, 0x0F0F);
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            Ri.content = R[d];
            Rk.content = K;
            // e.g. R20 = 3 and K = 5 give 0xFE after wrapping; R20 itself is never written.
            byte value = (byte)(Ri.content - Rk.content);
            CompareFlags(value, false);
            PC = this.PC;
        }

        public override Instruction CreateNew()
        {
            return new InstructionCPI();
        }

        public override string GetRepresentation()
        {
            return "CPI R" + d + ", " + K;
        }
    }
}
