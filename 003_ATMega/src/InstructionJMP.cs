/*
 * Emulates a two-word absolute jump: is32Bit makes Decode take a uint, and Do sets PC to the
 * decoded target without adding anything to it.
 */
namespace ATMega {
    using emulare;

    class InstructionJMP
        :Instruction
    {
        ushort k;

        public override ushort DecodeMask
        {
            get
            {
                return 0xFE0E;
            }
        }

        public override ushort InstructionValue
        {
            get
            {
                return 0x940C;
            }
        }

        public override bool is32Bit
        {
            get
            {
                return true;
            }
        }

        public override void Decode(uint instruction, ushort PC)
        {
            // The upper half of 0x01F1FFFF, 0x01F1, covers exactly the bits DecodeMask 0xFE0E
            // leaves clear, so the opcode word sits in the upper 16 bits. The ushort cast keeps
            // only the low 16 bits of the extracted target.
            k = (ushort)OpCode.Extract(instruction, 0x01F1FFFFu);
        }

        public override void Do(out ushort PC)
        {
            PC = k;
        }
        public override Instruction CreateNew()
        {
            return new InstructionJMP();
        }

        public override string GetRepresentation()
        {
            return "JMP " + k;
        }
    }
}
