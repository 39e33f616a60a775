/*
 * Sets the status register flag numbered s, 0 to 7 from three opcode bits. SREG is read from data
 * address 0x5F, changed and written back, and execution continues at the next word.
 */
using emulare;

namespace ATMega
{
    /// <summary>
    /// Emulates BSET s (SEC, SEI, ...): sets one SREG flag.
    /// </summary>
    class InstructionBSET : Instruction
    {
        private ushort PC;
        private ushort s;

        public override ushort DecodeMask
        {
            get { return 0xFF8F; }
        }

        public override ushort InstructionValue
        {
            get { return 0x9408; }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            s = OpCode.Extract(instruction, 0x0070);
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            // BitField.Set takes the byte by ref and an indexer cannot be passed by ref, so the
            // change goes through this local.
            byte sreg = memory[0x5F];
            BitField.Set(ref sreg, s);
            memory[0x5F] = sreg;
            PC = this.PC;
        }

        public override Instruction CreateNew()
        {
            return new InstructionBSET();
        }

        public override string GetRepresentation()
        {
            return "BSET " + s;
        }
    }
}
