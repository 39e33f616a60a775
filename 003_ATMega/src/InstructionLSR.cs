/*
 * Shifts R[d] right by one, sets C from the bit that drops out, and then sets Z, N, V and S from
 * the result.
 */
namespace ATMega {
    using emulare;

    class InstructionLSR
        : Instruction
    {
        ushort d;
        ushort PC;

        public override ushort DecodeMask
        {
            get
            {
                return 0xFE0F;
            }
        }

        public override ushort InstructionValue
        {
            get
            {
                return 0x9406;
            }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            d = OpCode.Extract(instruction, 0x000001F0);

            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            // This is read before the shift changes R[d].
            C = Rb[d][0];
            R[d] >>= 1;
            Z = R[d] == 0;
            N = false;
            // With N forced false, V ends equal to C and S equal to V, so all three follow the bit
            // read into C.
            V = N ^ C;
            S = N ^ V;
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionLSR();
        }

        public override string GetRepresentation()
        {
            return "LSR R" + d;
        }
    }
}
