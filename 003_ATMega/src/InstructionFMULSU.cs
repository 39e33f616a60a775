/*
 * Emulates a fractional multiply of a signed R[d] by an unsigned R[r], each at index 16 plus a
 * three-bit field, with the same C, shift and Z steps as InstructionFMUL.
 */
namespace ATMega {
    using emulare;

    class InstructionFMULSU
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
                return 0x0388;
            }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            d = OpCode.Extract(instruction, 112);
            d += 16;//Destination
            r = OpCode.Extract(instruction, 7);
            r += 16;//Source/second operand
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            /*  (1)   R1:R0 <- Rd x Rr, RESULTADO FRAÇÃO 
             *  (2)   C<- resultado15
             *  (3)   Z<- 1 Se R1:R0 contém o valor 0 */
            byte signed = R[r];
            // R[r] enters as 0..255 and R[d] as -128..127, so the product spans -32640 to 32385
            // and fits in short.
            sbyte unsigned = (sbyte)R[d];
            // Example: R[d]=0xFF (-1) and R[r]=0x80 (128) give -128, or 0xFF80. C is then true,
            // and the shift leaves 0xFF00, so R[1]=0xFF and R[0]=0x00.
            short resultSigned = (short)((short)signed * (short)unsigned);
            ushort result = (ushort)resultSigned;

            C = BitField.Get(result, 15);
            result <<= 1;
            R[1] = (byte)(result >> 8);
            R[0] = (byte)(result & 0xFF);
            Z = result == 0;
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionFMULSU();
        }

        public override string GetRepresentation()
        {
            return "FMULSU R" + d + ", R" + r;
        }
    }
}
