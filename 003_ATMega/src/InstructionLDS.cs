/*
 * Emulates a two-word direct load: Decode takes the destination from the first word and a 16-bit
 * address from the second, and Do copies memory[k] into R[d].
 */
namespace ATMega {
    using emulare;

    class InstructionLDS
        :Instruction
    {
        int d;
        int k;
        ushort PC;

        public override ushort DecodeMask
        {
            get
            {
                return 0xFE0F;
            }
        }

        public override ushort InstructionValue
        {
            get
            {
                return 0x9000;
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
            // 0x1F00000 is 0x01F00000, and its upper half 0x01F0 fills the bits DecodeMask 0xFE0F
            // leaves clear. 0xFFFF takes the whole second word as k, 0..65535.
            d = (int)OpCode.Extract(instruction, 0x1F00000u);
            k = (int)OpCode.Extract(instruction, 0x0000FFFFu);
           
            // This adds 2, not 1, to step over both words. InstructionJMP keeps no such value
            // because it replaces PC outright.
            this.PC = (ushort)(PC + 2);
        }

        public override void Do(out ushort PC)
        {
            R[d] = memory[k];

            PC = this.PC;
        }

        public override Instruction CreateNew()
        {
            return new InstructionLDS();
        }

        public override string GetRepresentation()
        {
            return "LDS R" + d + ", " + k;
        }
    }
}
