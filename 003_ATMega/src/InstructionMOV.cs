/*
 * Copies R[r] into R[d], using two five-bit indices, leaves the flags alone and moves to the next
 * word.
 */
namespace ATMega
{
    using emulare;

    class InstructionMOV
        :Instruction
    {
        ushort r;
        ushort d;
        ushort PC;

        public override ushort DecodeMask
        {
            get
            {
                return 0xFC00;
            }
        }

        public override ushort InstructionValue
        {
            get
            {
                return 0x2C00;
            }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            // 0x020F gathers r from bit 9 and bits 3-0, which are split apart in the word. With
            // 0x01F0 for d and DecodeMask 0xFC00, the three masks cover all 16 bits.
            r = OpCode.Extract(instruction, 0x020F);
            d = OpCode.Extract(instruction, 0x01F0);

            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            // d equal to r is allowed and leaves R[d] unchanged.
            R[d] = R[r];
            PC = this.PC;
        }

        public override Instruction CreateNew()
        {
            return new InstructionMOV();
        }

        public override string GetRepresentation()
        {
            return "MOV R" + d + ", R" + r;
        }
    }
}
