using emulare;

namespace ATMega
{
    /// <summary>
    /// Emulates BREAK: stops the simulation. The CPU also runs a fresh, undecoded one at a
    /// breakpoint and after a single step, so it touches no register.
    /// </summary>
    class InstructionBREAK : Instruction
    {
        private ushort PC;

        public override ushort DecodeMask
        {
            get { return 0xFFFF; }
        }

        public override ushort InstructionValue
        {
            get { return 0x9598; }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            BoardCrystal.Instance().halt(true);
            PC = this.PC;
        }

        public override Instruction CreateNew()
        {
            return new InstructionBREAK();
        }

        public override string GetRepresentation()
        {
            return "BREAK";
        }
    }
}
