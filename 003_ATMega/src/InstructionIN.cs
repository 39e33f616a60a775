/*
 * Copies one byte from memory at A plus 32 into R[d], with A and d taken from masks 0x60F and
 * 0x01F0.
 */
namespace ATMega
{
    using emulare;

    class InstructionIN
        : Instruction
    {
        ushort A;
        ushort d;
        ushort PC;

        public override ushort DecodeMask
        {
            get
            {
                return 0xF800;
            }
        }

        public override ushort InstructionValue
        {
            get
            {
                return 0xB000;
            }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            // 0x60F covers six bits, so A runs 0..63 and the read address runs 32..95; A=0x3F
            // reads memory[95].
            A = OpCode.Extract(instruction, 0x60F);
            d = OpCode.Extract(instruction, 0x1F0);

            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            R[d] = memory[A + 32];

            PC = this.PC;
        }

        public override Instruction CreateNew()
        {
            return new InstructionIN();
        }

        public override string GetRepresentation()
        {
            // The text shows A itself, not the address A + 32 that Do reads.
            return "IN R" + d + ", " + A;
        }
    }
}
