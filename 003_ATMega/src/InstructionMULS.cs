/*
 * Multiplies R[d] and R[r] as signed bytes, each at index 16 plus a four-bit field, and stores the
 * 16-bit result in R[1]:R[0], with C taken from bit 15 and Z from the whole result.
 */
namespace ATMega {
    using emulare;

    class InstructionMULS
        : Instruction
    {
        ushort r;
        ushort d;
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
                return 0x0200;
            }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            // Masks 0x000F and 0x00F0 take four bits each, and together with DecodeMask 0xFF00
            // they cover all 16 bits.
            r = OpCode.Extract(instruction, 0x000F);
            r += 16;//Source/second operand
            d = OpCode.Extract(instruction, 0x00F0);
            d += 16;//Destination
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            /*  (1)   R1:R0 <- Rd x Rr
             *  (2)   C <- resultado15
             *  (3)   Z <- 1 Se R1:R0 contém o valor 0*/
            sbyte signed = (sbyte)R[r];
            sbyte dSigned = (sbyte)R[d];
            // Widening to short keeps the signs, and products run from -16256 to 16384. Example:
            // -128 times 127 is -16256, stored as 0xC080.
            short resultS = (short)((short)signed * (short)dSigned);
            ushort result = (ushort)resultS;

            R[1] = (byte)(result >> 8);
            R[0] = (byte)(result & 0xFF);
            // Unlike InstructionFMULS, no shift is applied, so for 0xC080 R[1]=0xC0, R[0]=0x80 and
            // C is true.
            C = BitField.Get(result, 15);
            Z = result == 0;

            PC = this.PC;
        }

        public override Instruction CreateNew()
        {
            return new InstructionMULS();
        }

        public override string GetRepresentation()
        {
            return "MULS R" + d + ", R" + r;
        }
    }
}
