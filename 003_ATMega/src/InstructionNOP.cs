/*
 * Only advances execution: Decode stores the address of the following word, and Do hands it back
 * as PC.
 */
namespace ATMega
{
    using emulare;

    class InstructionNOP
        : Instruction
    {
        ushort PC;

        public override ushort DecodeMask
        {
            get
            {
                return 0xFFFF;
            }
        }

        public override ushort InstructionValue
        {
            get
            {
                return 0x0000;
            }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            // DecodeMask is 0xFFFF with value 0x0000, so no operand bits are left for Decode to
            // read.
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionNOP();
        }

        public override string GetRepresentation()
        {
            return "NOP";
        }
    }
}
