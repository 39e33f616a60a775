/*
 * Copies bit b of Rd into T. Decode takes d and b from the opcode, and Do leaves Rd unchanged and
 * always continues at the next word.
 */
using emulare;

namespace ATMega
{
    /// <summary>
    /// Emulates BST Rd, b: copies a register bit into T.
    /// </summary>
    class InstructionBST : Instruction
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
            get { return 0xFA00; }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            d = OpCode.Extract(instruction, 0x01F0);
            b = OpCode.Extract(instruction, 0x0007);
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            // e.g. BST R5, 3 sets T when R5 is 0x08 and clears it when R5 is 0xF7.
            T = Rb[d][b];
            PC = this.PC;
        }

        public override Instruction CreateNew()
        {
            return new InstructionBST();
        }

        public override string GetRepresentation()
        {
            return "BST R" + d + ", " + b;
        }
    }
}
