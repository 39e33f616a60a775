/*
 * Exchanges the high and low nibbles of a register without changing any flag.
 */
using emulare;

namespace ATMega
{
    class InstructionSWAP : Instruction
    {
        private ushort d;
        private ushort PC;

        public override ushort DecodeMask
        {

            // Every bit is fixed except the five register bits 4-8.
            get { return 0xFE0F; }
        }

        public override ushort InstructionValue
        {

            get { return 0x9402; }
        }

        public override void Decode(ushort instruction, ushort PC)
        {

            d = OpCode.Extract(instruction, 0x01F0);

            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            // For example, 0x3C becomes 0xC3. The two shifted nibbles occupy different bits, so
            // adding them cannot carry.
            R[d] = (byte)(((R[d] & 0x0F) << 4) + ((R[d] & 0xF0) >> 4));
            PC = this.PC;
        }

        public override Instruction CreateNew()
        {

            return new InstructionSWAP();
        }

        public override string GetRepresentation()
        {

            return "SWAP R" + d;
        }
    }
}
