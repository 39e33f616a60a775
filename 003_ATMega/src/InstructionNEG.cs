/*
 * Replaces R[d] with its two's-complement negation and sets H, V, N, Z, S and C from the old and
 * new values.
 */
namespace ATMega
{
    using emulare;

    class InstructionNEG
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
                return 0x9401;
            }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            d = OpCode.Extract(instruction, 0x1F0);

            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            // Ri.content takes the old value before R[d] changes, so H can combine Ri[3] with
            // Rb[d][3] afterward.
            Ri.content = R[d];
            // R[d] is widened to int, negated and cut back to a byte. So 0x01 gives 0xFF, and 0x80
            // stays 0x80, the one case that makes V true.
            R[d] = (byte)(-R[d]);
            H = (Ri[3] || Rb[d][3]);
            V = R[d] == 0x80;
            N = Rb[d][7];
            Z = R[d] == 0x00;
            S = N ^ V;
            // This relies on Z being set above: C is false only when the result, and so the input,
            // is 0x00.
            C = !Z;
            PC = this.PC;
        }

        public override Instruction CreateNew()
        {
            return new InstructionNEG();
        }

        public override string GetRepresentation()
        {
            return "NEG R" + d;
        }
    }
}
