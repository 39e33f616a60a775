/*
 * Clears the status register flag numbered s, 0 to 7 from three opcode bits. SREG is read from
 * data address 0x5F, changed and written back, and execution continues at the next word.
 */
using emulare;

namespace ATMega
{
    /// <summary>
    /// Emulates BCLR s (CLC, CLI, ...): clears one SREG flag.
    /// </summary>
    class InstructionBCLR : Instruction
    {
        private ushort PC;
        private ushort s;

        public override ushort DecodeMask
        {
            get { return 0xFF8F; }
        }

        public override ushort InstructionValue
        {
            get { return 0x9488; }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            s = OpCode.Extract(instruction, 0x0070);
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            // A local copy is needed because BitField.Clear takes its byte by ref, and C# cannot
            // pass an indexer by ref.
            byte sreg = memory[0x5F];
            BitField.Clear(ref sreg, s);
            memory[0x5F] = sreg;
            PC = this.PC;
        }

        public override Instruction CreateNew()
        {
            return new InstructionBCLR();
        }

        public override string GetRepresentation()
        {
            return "BCLR " + s;
        }
    }
}
