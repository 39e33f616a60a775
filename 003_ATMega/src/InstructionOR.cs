/*
 * ORs R[r] into R[d], both five-bit indices decoded as in InstructionMOV, and sets Z, N, V and S
 * from the result.
 */
namespace ATMega
{
    using emulare;

    class InstructionOR
        :Instruction
    {
        ushort PC;
        ushort r;
        ushort d;
        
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
                return 0x2800;
            }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            r = OpCode.Extract(instruction, 0x020F);
            d = OpCode.Extract(instruction, 0x01F0);

            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            // Only R[d] changes. With d equal to r, the value stays the same, but the flags are
            // still set.
            R[d] |= R[r];
            Z = R[d] == 0x00;
            N = Rb[d][7];
            // V is always cleared, so S, computed after it, ends equal to N.
            V = false;
            S = N ^ V;

            PC = this.PC;
        }

        public override Instruction CreateNew()
        {
            return new InstructionOR();
        }

        public override string GetRepresentation()
        {
            return "OR R" + d + ", R" + r;
        }
    }
}
