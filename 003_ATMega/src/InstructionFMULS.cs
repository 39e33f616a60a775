/*
 * Emulates a signed fractional multiply: both operands, at index 16 plus a three-bit field, are
 * read as sbyte, and the 16-bit product goes through the same C, shift and Z steps as
 * InstructionFMUL before it lands in R[1]:R[0].
 */
namespace ATMega {
    using emulare;

    class InstructionFMULS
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
                return 0x0380;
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
            /*  (1)   R1:R0 <- Rd * Rr, RESULTADO EM FRAÇÃO
             *  (2)   C <- MSB do resultado
             *  (3)   Z<- 1 Se R1:R0 contém o valor 0  */
            sbyte signed = (sbyte)R[r];
            sbyte signed2 = (sbyte)R[d];
            // Widening to short keeps the sign, and the product runs from -16256 to 16384, so it
            // always fits. Example: 0x80 (-128) times 0x40 (64) is -8192, stored as 0xE000.
            short resultSigned = (short)((short)signed * (short)signed2);
            ushort result = (ushort)resultSigned;

            // For 0xE000, C is true and the shift leaves 0xC000, so R[1]=0xC0 and R[0]=0x00.
            C = BitField.Get(result, 15);
            result <<= 1;
            R[1] = (byte)(result >> 8);
            R[0] = (byte)(result & 0xFF);
            Z = result == 0;
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionFMULS();
        }

        public override string GetRepresentation()
        {
            return "FMULS R" + d + ", R" + r;
        }
    }
}
