/*
 * Multiplies R[r] by R[d] as unsigned bytes into R[1]:R[0], then sets C and Z; r and d are
 * five-bit indices decoded as in InstructionMOV.
 */
namespace ATMega {
    using emulare;

    class InstructionMUL
        : Instruction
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
                return 0x9C00;
            }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            r = (ushort)OpCode.Extract(instruction, 0x020F);
            d = (ushort)OpCode.Extract(instruction, 0x01F0);
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            // The product is formed before R[0] and R[1] are written, so operands at index 0 or 1
            // are read first. The largest case, 0xFF times 0xFF, is 0xFE01, giving R[0]=0x01 and
            // R[1]=0xFE.
            ushort result = (ushort)(R[r] * R[d]);
            R[0] = (byte)(result & 0xFF);
            R[1] = (byte)(result >> 8);
            // C is set only after R[1] is written. Z is true exactly when either operand is zero.
            C = Rb[1][7];
            Z = result == 0;

            PC = this.PC;
        }

        public override Instruction CreateNew()
        {
            return new InstructionMUL();
        }

        public override string GetRepresentation()
        {
            return "MUL R" + d + ", R" + r;
        }
    }
}
