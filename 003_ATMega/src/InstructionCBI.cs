/*
 * Clears bit b of one of the first 32 I/O registers by a read-modify-write through data memory. No
 * flag changes, and execution continues at the next word.
 */
using emulare;

namespace ATMega
{
    /// <summary>
    /// Emulates CBI A, b: clears a bit of I/O register 0 to 31.
    /// </summary>
    class InstructionCBI : Instruction
    {
        private ushort PC;
        private ushort A;
        private ushort b;

        public override ushort DecodeMask
        {
            get { return 0xFF00; }
        }

        public override ushort InstructionValue
        {
            get { return 0x9800; }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            // A is five bits, 0 to 31; b is three bits, 0 to 7.
            A = OpCode.Extract(instruction, 0x00F8);
            b = OpCode.Extract(instruction, 0x0007);
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            // I/O register A sits at data address A + 0x20, so A = 8 reads address 0x28.
            byte content = memory[A + 0x20];
            // BitField.Clear needs a ref byte, which an indexer cannot supply, so the bit is
            // cleared in this local.
            BitField.Clear(ref content, b);
            memory[A + 0x20] = content;
            PC = this.PC;
        }

        public override Instruction CreateNew()
        {
            return new InstructionCBI();
        }

        public override string GetRepresentation()
        {
            return "CBI " + A + ", " + b;
        }
    }
}
