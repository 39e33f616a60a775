/*
 * Copies the byte pair R[r+1]:R[r] into R[d+1]:R[d], where each pair start is a four-bit field
 * times two.
 */
namespace ATMega {
    using emulare;

    class InstructionMOVW
        : Instruction
    {
        ushort d;
        ushort d1;
        ushort r;
        ushort r1;
        ushort PC;

        public override ushort DecodeMask
        {
            get
            {
                return 0xFF00;
            }
        }

        public override ushort InstructionValue
        {
            get
            {
                return 0x0100;
            }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            // Doubling makes d and r even, 0 to 30. A field of 3 gives d=6 and d1=7, shown as
            // R7:R6.
            d = (ushort)(OpCode.Extract(instruction, 0xF0) * 2);
            r = (ushort)(OpCode.Extract(instruction, 0x0F) * 2);
            d1 = (ushort)(d + 1);
            r1 = (ushort)(r + 1);
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            // Both pairs start on even indices, so they are either the same pair or disjoint.
            // Copying the low byte first therefore cannot overwrite a byte that is still to be
            // read.
            R[d] = R[r];
            R[d1] = R[r1];
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionMOVW();
        }

        public override string GetRepresentation()
        {
            return "MOVW R" + d1 + ":R" + d + ", R" + r1 + ":R" + r;
        }
    }
}
