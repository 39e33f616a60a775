/*
 * Adds a 6-bit immediate to one of four upper register pairs as a 16-bit value. Decode turns the
 * two pair bits into the low register number and keeps K. Do reads the pair as high:low, writes
 * the sum back as two bytes and sets the flags from the old high byte's bit 7 and the result's bit
 * 15.
 */
using emulare;

namespace ATMega
{
    /// <summary>
    /// Emulates ADIW Rd+1:Rd, K: adds 0 to 63 to a register pair.
    /// </summary>
    class InstructionADIW : Instruction
    {
        private ushort PC;
        private ushort d;
        private ushort K;

        public override ushort DecodeMask
        {
            get { return 0xFF00; }
        }

        public override ushort InstructionValue
        {
            get { return 0x9600; }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            // The six bits under this mask give K from 0 to 63.
            K = OpCode.Extract(instruction, 0x00CF);
            // The pair is R25:R24, R27:R26, R29:R28 or R31:R30.
            d = (ushort)(OpCode.Extract(instruction, 0x0030) * 2 + 24);
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            Ri.content = R[d + 1];
            // The ushort cast wraps at 16 bits: 0xFFFF + 1 gives 0, so Z is set, and C is set
            // because old bit 15 was 1 and new bit 15 is 0.
            ushort result = (ushort)((R[d + 1] << 8) + R[d] + K);
            R[d + 1] = (byte)(result >> 8);
            R[d] = (byte)(result & 0xFF);
            V = !Ri[7] && BitField.Get(result, 15);
            C = Ri[7] && !BitField.Get(result, 15);
            N = BitField.Get(result, 15);
            Z = result == 0;
            S = N ^ V;
            PC = this.PC;
        }

        public override Instruction CreateNew()
        {
            return new InstructionADIW();
        }

        public override string GetRepresentation()
        {
            return "ADIW R" + (d + 1) + ":R" + d + ", " + K;
        }
    }
}
