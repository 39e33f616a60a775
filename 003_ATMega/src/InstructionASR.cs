/*
 * Arithmetic shift right of one register. The old bit 0 goes to C and bit 7 is kept, so the sign
 * survives. N, Z, V and S are set from the result and that bit.
 */
using emulare;

namespace ATMega
{
    /// <summary>
    /// Emulates ASR Rd: shifts right, keeping bit 7.
    /// </summary>
    class InstructionASR : Instruction
    {
        private ushort PC;
        private ushort d;

        public override ushort DecodeMask
        {
            get { return 0xFE0F; }
        }

        public override ushort InstructionValue
        {
            get { return 0x9405; }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            d = OpCode.Extract(instruction, 0x01F0);
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            // C has to be read before the shift overwrites bit 0.
            C = Rb[d][0];
            // e.g. 0xC0 comes from 0x81: C true, N true, V = N ^ C false, S true.
            R[d] = (byte)((R[d] >> 1) | (R[d] & 0x80));
            N = Rb[d][7];
            Z = R[d] == 0;
            V = N ^ C;
            S = N ^ V;
            PC = this.PC;
        }

        public override Instruction CreateNew()
        {
            return new InstructionASR();
        }

        public override string GetRepresentation()
        {
            return "ASR R" + d;
        }
    }
}
