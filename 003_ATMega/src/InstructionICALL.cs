/*
 * Emulates an indirect call: Decode splits the address of the next word into two bytes, and Do
 * stores them at SP and SP-1, lowers SP by two and jumps to the address built from R[31] and
 * R[30].
 */
namespace ATMega {
    class InstructionICALL
		:Instruction
    {
		byte b1;
		byte b2;
        /*	1001 0101 0000 1001	ICALL 	None 	PC(15:0) <- Z(15:0) */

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
                return 0x9509;
            }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
			// The return address is fixed at decode time. Example: at PC 0x1234 it is 0x1235, so
			// b1=0x35 and b2=0x12.
			b1 = (byte)((PC+1)&0xFF);
			b2 = (byte)((PC+1)>>8);
        }

        /// <summary>
        /// The low byte goes to memory[SP] and the high byte to memory[SP-1] before SP drops by 2.
        /// R[31] gives the high byte of the target, so R[31]=0x01 and R[30]=0x20 jump to 0x0120.
        /// </summary>
        public override void Do(out ushort PC)
        {
            // PC <- Z;
            memory[SP] = (byte)b1;
            memory[SP - 1] = (byte)b2;
            SP -= 2;
            PC = (ushort)((R[31] << 8) + R[30]);
        }
        public override Instruction CreateNew()
        {
            return new InstructionICALL();
        }

        public override string GetRepresentation()
        {
            return "ICALL";
        }
	}
}
