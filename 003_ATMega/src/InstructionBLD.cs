/*
 * Writes T into bit b of register Rd. Decode takes d, 0 to 31, and b, 0 to 7, from the opcode; Do
 * writes only that one bit and continues at the next word.
 */
using emulare;

namespace ATMega
{
    /// <summary>
    /// Emulates BLD Rd, b: copies T into a register bit.
    /// </summary>
    class InstructionBLD : Instruction
    {
        private ushort PC;
        private ushort d;
        private ushort b;

        public override ushort DecodeMask
        {
            get { return 0xFE08; }
        }

        public override ushort InstructionValue
        {
            get { return 0xF800; }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            d = OpCode.Extract(instruction, 0x01F0);
            b = OpCode.Extract(instruction, 0x0007);
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            // Only bit b of Rd changes; no flag is written, T included.
            Rb[d][b] = T;
            PC = this.PC;
        }

        public override Instruction CreateNew()
        {
            return new InstructionBLD();
        }

        public override string GetRepresentation()
        {
            return "BLD R" + d + ", " + b;
        }
    }
}
