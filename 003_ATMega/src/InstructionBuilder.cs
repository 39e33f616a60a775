/*
 * Decodes 16-bit program words into instruction objects by matching them against one prototype per
 * supported instruction. The constructor gives every prototype the device manager and this
 * builder, then initialises it. The indexer scans the prototypes in array order and returns a
 * fresh copy of the first one whose masked bits match, so the CPU can decode and cache each
 * address independently. An unmatched word is logged and halts the board crystal.
 */
using emulare;
namespace ATMega
{
    class InstructionBuilder
    {
        private Instruction[] instructions;

        internal InstructionBuilder(DeviceManager deviceManager)
        {

            // Array order is the match order: the first prototype whose DecodeMask and
            // InstructionValue fit wins. A prototype with a looser mask placed earlier would take
            // words meant for a later, more specific one.
            this.instructions = new Instruction[] {
                new ATMega.InstructionADC(), new ATMega.InstructionADD(), new ATMega.InstructionADIW(),
                new ATMega.InstructionAND(), new ATMega.InstructionANDI(), new ATMega.InstructionASR(),
                new ATMega.InstructionBCLR(), new ATMega.InstructionBLD(), new ATMega.InstructionBRBC(),
                new ATMega.InstructionBRBS(), new ATMega.InstructionBREAK(), new ATMega.InstructionBSET(),
                new ATMega.InstructionBST(), new ATMega.InstructionCALL(), new ATMega.InstructionCBI(),
                new ATMega.InstructionCOM(), new ATMega.InstructionCP(), new ATMega.InstructionCPC(),
                new ATMega.InstructionCPI(), new ATMega.InstructionCPSE(), new ATMega.InstructionDEC(),
                new ATMega.InstructionEOR(), new ATMega.InstructionFMUL(), new ATMega.InstructionFMULS(),
                new ATMega.InstructionFMULSU(), new ATMega.InstructionICALL(), new ATMega.InstructionIJMP(),
                new ATMega.InstructionIN(), new ATMega.InstructionINC(), new ATMega.InstructionJMP(), 
                new ATMega.InstructionLD_X_1(), new ATMega.InstructionLD_X_2(), new ATMega.InstructionLD_X_3(),
                new ATMega.InstructionLD_Y_1(), new ATMega.InstructionLD_Y_2(),  new ATMega.InstructionLD_Y_3(),
                new ATMega.InstructionLD_Y_4(),

                new ATMega.InstructionLD_Z_1(), new ATMega.InstructionLD_Z_2(), new ATMega.InstructionLD_Z_3(),
                new ATMega.InstructionLD_Z_4(), new ATMega.InstructionLDI(), new ATMega.InstructionLDS(),
                new ATMega.InstructionLPM_1(), new ATMega.InstructionLPM_2(), new ATMega.InstructionLPM_3(), 
                new ATMega.InstructionLSR(), new ATMega.InstructionMOV(), new ATMega.InstructionMOVW(),
                new ATMega.InstructionMUL(), new ATMega.InstructionMULS(), new ATMega.InstructionMULSU(),
                new ATMega.InstructionNEG(), new ATMega.InstructionNOP(), new ATMega.InstructionOR(),
                new ATMega.InstructionORI(), new ATMega.InstructionOUT(), new ATMega.InstructionPOP(), 
                new ATMega.InstructionPUSH(),

                new ATMega.InstructionRCALL(), new ATMega.InstructionRET(), new ATMega.InstructionRETI(),
                new ATMega.InstructionRJMP(), new ATMega.InstructionROR(), new ATMega.InstructionSBC(),
                new ATMega.InstructionSBCI(), new ATMega.InstructionSBI(), new ATMega.InstructionSBIC(),
                new ATMega.InstructionSBIS(), new ATMega.InstructionSBIW(), new ATMega.InstructionSBRC(), 
                new ATMega.InstructionSBRS(), new ATMega.InstructionSLEEP(), new ATMega.InstructionSPM(),
                new ATMega.InstructionSPM_2(), new ATMega.InstructionSPM_3(), new ATMega.InstructionST_X_1(), 
                new ATMega.InstructionST_X_2(), new ATMega.InstructionST_X_3(), new ATMega.InstructionST_Y_1(),

                new ATMega.InstructionST_Y_2(), new ATMega.InstructionST_Y_3(), new ATMega.InstructionST_Y_4(),
                new ATMega.InstructionST_Z_1(), new ATMega.InstructionST_Z_2(), new ATMega.InstructionST_Z_3(),
                new ATMega.InstructionST_Z_4(), new ATMega.InstructionSTS(), new ATMega.InstructionSUB(), 
                new ATMega.InstructionSUBI(), new ATMega.InstructionSWAP(), new ATMega.InstructionWDR() };

            foreach (Instruction instruction in this.instructions)
            {

                // Prototypes are set up only here. Copies returned by the indexer get only the
                // builder, so callers such as the CPU set the device manager and call Initialise
                // themselves.
                instruction.SetDeviceManager(deviceManager);
                instruction.SetInstructionBuilder(this);
                instruction.Initialise();
            }
        }

        public Instruction this[ushort word]
        {

            get
            {
                for (int i = 0; i < instructions.Length; i++)
                {

                    // For example, 0x1A05 & 0xFC00 is 0x1800, which is SUB's InstructionValue, so
                    // a new InstructionSUB is returned unless an earlier prototype matches first.
                    if ((word & instructions[i].DecodeMask) == instructions[i].InstructionValue)
                    {

                        // A new object is returned on every call because each decoded instance
                        // keeps its own operands and PC.
                        Instruction ret = instructions[i].CreateNew();
                        ret.SetInstructionBuilder(this);
                        return ret;
                    }
                }

                // Once the board is halted, unknown words return null without logging again.
                // disAssemble prints these as NO INSTRUCTION.
                if (BoardCrystal.Instance().isHalted())
                    return null;

                Logger.Add("Unknown opcode!");
                BoardCrystal.Instance().halt(true);

                // On the first unknown word the board halts, and a copy of the first prototype is
                // returned so the caller still gets an object.
                return instructions[0].CreateNew();
            }
        }
    }
}
