/*
 * ORs an eight-bit constant K into R[d], where d is 16 plus a four-bit field, and sets V, N, Z and
 * S from the result.
 */
namespace ATMega {
    using emulare;

    class InstructionORI
        :Instruction
    {
        ushort K;
        ushort d;
        ushort PC;

        public override ushort DecodeMask
        {
            get
            {
                return 0xF000;
            }
        }

        public override ushort InstructionValue
        {
            get
            {
                return 0x6000;
            }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            // K is stored as ushort but comes from the eight bits of 0xF0F, so the byte cast in Do
            // loses nothing. Example: K=0x0F sets the low four bits of R[d].
            K = OpCode.Extract(instruction, 0xF0F);
            d = OpCode.Extract(instruction, 0xF0);
            d += 16;
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            // V is cleared before S is computed, so S = N ^ V leaves S equal to N.
            R[d] |= (byte)K;
            //V <- 0
            V = false;
            N = Rb[d][7];
            Z = R[d] == 0x00;
            S = N ^ V;

            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionORI();
        }

        public override string GetRepresentation()
        {
            return "ORI R" + d + ", " + K;
        }
    }
}
