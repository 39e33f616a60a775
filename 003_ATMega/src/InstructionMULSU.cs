/*
 * Multiplies a signed R[d] by an unsigned R[r], each at index 16 plus a three-bit field, and
 * stores the 16-bit result in R[1]:R[0], with C from bit 15 and Z from the whole result.
 */
namespace ATMega {
    using emulare;

    class InstructionMULSU
        : Instruction
    {
        ushort r;
        ushort d;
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
                return 0x0300;
            }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            // 0x0007 and 0x0070 fill the bits DecodeMask 0xFF88 leaves clear, so d and r each run
            // 16..23.
            r = OpCode.Extract(instruction, 0x0007);
            r += 16;//Source/second operand
            d = OpCode.Extract(instruction, 0x0070);
            d += 16;//Destination
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            /*  (1)   R1:R0 <- Rd x Rr (Rd com sinal, Rr sem sinal)
             *  (2)   C <- resultado15
             *  (3)   Z <- 1 Se R1:R0 contém o valor 0*/
            byte unsigned = R[r];
            sbyte signed = (sbyte)R[d];
            // R[r] enters as 0..255 and R[d] as -128..127, so the product, -32640 to 32385, fits
            // in short. Example: R[d]=0xFF and R[r]=0xFF give -255, stored as 0xFF01.
            short resultS = (short)((short)unsigned * (short)signed);
            ushort result = (ushort)resultS;

            R[1] = (byte)(result >> 8);
            R[0] = (byte)(result & 0xFF);
            // For 0xFF01, R[1]=0xFF, R[0]=0x01 and C is true; unlike InstructionFMULSU, no shift
            // is applied.
            C = BitField.Get(result, 15);
            Z = result == 0;

            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionMULSU();
        }

        public override string GetRepresentation()
        {
            return "MULSU R" + d + ", R" + r;
        }
    }
}
