/*
 * Emulates an indirect jump: Do sets PC to R[31] times 256 plus R[30] and writes nothing to
 * memory.
 */
namespace ATMega {
    class InstructionIJMP
        : Instruction
    {
        /*1001 0100 0000 1001	IJMP 	None 	PC(15:0) <- Z(15:0)	*/
        public override ushort DecodeMask
        {
            get
            {
                return 0xFFFF;
            }
        }

        public override ushort InstructionValue
        {
            get
            {
                return 0x9409;
            }
        }

        /// <summary>
        /// Nothing needs keeping here, since the target is read from R[30] and R[31] when Do runs,
        /// not at decode time.
        /// </summary>
        public override void Decode(ushort instruction, ushort PC)
        {
        }

        public override void Do(out ushort PC)
        {
            // PC <- Z;
            PC = (ushort)((R[31] << 8) + R[30]);
        }
        public override Instruction CreateNew()
        {
            return new InstructionIJMP();
        }

        public override string GetRepresentation()
        {
            return "IJMP";
        }
	}
}
