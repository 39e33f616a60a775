/*
 * Replaces Rd with its one's complement and sets the flags. C is always set and V always cleared,
 * so S always equals N.
 */
using emulare;

namespace ATMega
{
    /// <summary>
    /// Emulates COM Rd: the one's complement.
    /// </summary>
    class InstructionCOM : Instruction
    {
        private ushort PC;
        private ushort d;

        public override ushort DecodeMask
        {
            get { return 0xFE0F; }
        }

        public override ushort InstructionValue
        {
            get { return 0x9400; }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            d = OpCode.Extract(instruction, 0x01F0);
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            // For a byte, 0xFF - x equals ~x: 0x3C gives 0xC3, so N is true and Z false. Only 0xFF
            // gives Z.
            R[d] = (byte)(0xFF - R[d]);
            C = true;
            V = false;
            N = Rb[d][7];
            Z = R[d] == 0;
            S = N ^ V;
            PC = this.PC;
        }

        public override Instruction CreateNew()
        {
            return new InstructionCOM();
        }

        public override string GetRepresentation()
        {
            return "COM R" + d;
        }
    }
}
