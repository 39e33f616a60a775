/*
 * Emulates an unsigned fractional multiply: Do multiplies R[r] by R[d], sets C from bit 15, then
 * stores the product shifted left once in R[1]:R[0] and sets Z from the shifted value.
 */
namespace ATMega {
    using emulare;

    class InstructionFMUL
        :Instruction
    {
        ushort d;
        ushort r;
        ushort PC;

        public override ushort DecodeMask
        {
            get
            {
                return 0xFF88;
            }
        }

        public override ushort InstructionValue
        {
            get
            {
                return 0x0308;
            }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            // 112 is 0x70 in decimal; with 0x07 below and DecodeMask 0xFF88, the three masks cover
            // all 16 bits without overlap.
            d = OpCode.Extract(instruction, 112);
            d += 16;//Destination
            r = OpCode.Extract(instruction, 7); ;
            r += 16;//Source/second operand
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            //  (1)   R1:R0 <-- Rd x Rr
            //  (2)   C <-- result15
            ushort result = (ushort)(R[r] * R[d]);
            // C has to be read before the shift, because the compound shift casts back to ushort
            // and drops the old bit 15. Example: 0x80 times 0x80 is 0x4000, so C is false; the
            // shift gives 0x8000, so R[1]=0x80 and R[0]=0x00.
            C = BitField.Get(result, 15);
            result <<= 1;
            R[1] = (byte)(result >> 8);
            R[0] = (byte)(result & 0xFF);
            Z = result == 0;

            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionFMUL();
        }

        public override string GetRepresentation()
        {
            return "FMUL R" + d + ", R" + r;
        }
    }
}
