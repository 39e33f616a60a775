/*
 * Adds one to R[d], sets V, N, Z and S from the new value, and moves on to the next word.
 */
namespace ATMega
{
    using emulare;

    class InstructionINC
        :Instruction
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
                return 0x9403;
            }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            d = OpCode.Extract(instruction, 0x1F0);

            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            R[d]++;

            // V is true only when the new value is 0x80, that is, only when 0x7F was incremented.
            // S is set last because it reads both N and V.
            V = (R[d] == 0x80);
            N = Rb[d][7];
            Z = R[d] == 0x00;
            S = N ^ V;

            PC = this.PC;
        }

        public override Instruction CreateNew()
        {
            return new InstructionINC();
        }

        public override string GetRepresentation()
        {
            return "INC R" + d;
        }
    }
}
