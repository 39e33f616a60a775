/*
 * Loads an eight-bit constant K into R[d], where d is 16 plus a four-bit field, and changes no
 * flags.
 */
namespace ATMega {
    using emulare;

    class InstructionLDI
        : Instruction
    {
        ushort PC;
        int d;
        byte K;

        public override ushort DecodeMask
        {
            get
            {
                return 0xF000;
            }
        }

        public override ushort InstructionValue
        {
            get
            {
                return 0xE000;
            }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            // Together with DecodeMask 0xF000, the masks 0xF0F and 0xF0 cover all 16 bits. The +16
            // below puts d in 16..31.
            K = (byte)OpCode.Extract(instruction, 0xF0F);
            d = OpCode.Extract(instruction, 0xF0);
            d += 16;
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            R[d] = K;
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionLDI();
        }

        public override string GetRepresentation()
        {
            return "LDI R" + d + ", " + K;
        }
    }
}
