/*
 * Emulates the AVR core's fetch, decode and execute cycle, driven by the CPU clock's tick event,
 * which the constructor subscribes to. When the tick countdown is zero, an instruction is fetched
 * and decoded, and it is executed when the countdown is one, so its effects land on its last
 * cycle. Pending interrupts are checked before each fetch and use the same countdown. Decoded
 * instructions are cached per program address and shared with disAssemble, which reuses the same
 * word and instruction fields. Breakpoints and single stepping run an instruction built from a
 * fixed opcode constant, either in place of the current one or after it.
 */
using System;
using emulare;

namespace ATMega {

	public class CPU : ClockedAVRDevice {

        /// <summary>
        /// Decoded instruction objects indexed by word address. An entry is built only once and a
        /// cache hit never decodes again, so after program memory changes, clearCache must run or
        /// the old decoding stays in use.
        /// </summary>
        private Instruction[] InstructionCache = new Instruction[16384];
        /// <summary>
        /// Cycles left in the current instruction or interrupt entry. Zero means the next tick
        /// fetches.
        /// </summary>
        private int ticks;

		private ProgramMemory memory;
        private DataMemory dmemory;
        private InterruptController controller;

        private ushort PC;
        /// <summary>
        /// Raw word at PC. It is kept for Ticks and for the comparison made after the instruction
        /// executes.
        /// </summary>
        private ushort word;
		private Instruction instruction;
		private InstructionBuilder builder;
		private bool inInterruptHandling;
        private InterruptController.InterruptVectors vector;
        private StatusRegister statusRegister;

        private ushort bootStart;
        /// <summary>
        /// Stack pointer kept in data memory, with the high byte at 0x5E and the low byte at 0x5D.
        /// For example, 0x08 and 0xFF read as 0x08FF.
        /// </summary>
        protected ushort SP
        {

            get { return (ushort)(dmemory[0x5E] << 0x08 | dmemory[0x5D]); }
            set
            {

                dmemory[0x5E] = (byte)(value >> 0x08);
                dmemory[0x5D] = (byte)(value & 0xFF);
            }
        }
        private System.Collections.Generic.List<ushort> breakpoints
            = new System.Collections.Generic.List<ushort>();
        /// <summary>
        /// Address whose breakpoint has just fired, so the next pass at that address runs the real
        /// instruction. 0xFFFF means none.
        /// </summary>
        private ushort breakLocation = 0xFFFF;

        /// <summary>
        /// Set by SingleStep. While it is true, every executed instruction is followed by the
        /// constant-built instruction.
        /// </summary>
        private bool doOneInstruction;

		public CPU(DeviceManager deviceManager,ClockSource clockSource) {
            Reset();
            this.deviceManager = deviceManager;
            this.memory = (ProgramMemory)deviceManager[DeviceManager.Devices.PROGRAMMEMORY];
            this.dmemory = (DataMemory)deviceManager[DeviceManager.Devices.DATA_MEMORY];
            this.controller = (InterruptController)deviceManager[DeviceManager.Devices.INTERRUPTCONTROLLER];
            this.builder = new InstructionBuilder(deviceManager);
            bootStart = ProgramMemory.GetBootStart();
            statusRegister = (StatusRegister)deviceManager[DeviceManager.Devices.STATUSREGISTER];
            ((CPUClock)clockSource.getClock(ClockSource.Clocks.clkCPU)).tickEvent +=
                new AbstractClock.Tick(Tick);
        }

        public void AddBreakPoint(ushort address)
        {
            // Duplicates are refused, so a single RemoveBreakPoint call removes the address
            // entirely.
            if (!HasBreakPoint(address)) breakpoints.Add(address);
        }

        public void RemoveBreakPoint(ushort address)
        {
            breakpoints.Remove(address);
        }

        public bool HasBreakPoint(ushort address)
        {
            if (breakpoints.Count == 0)
            {
                return false;
            }
            else
            {
                return breakpoints.Contains(address);
            }
        }

        public void ClearAllBreakPoints()
        {
            breakpoints.Clear();
        }

        public void SingleStep()
        {
            doOneInstruction = true;
        }

        public void StopSingleStep()
        {
            doOneInstruction = false;
        }

        /// <summary>
        /// Drops every decoded entry, so each address is rebuilt from program memory on its next
        /// fetch or disassembly.
        /// </summary>
        public void clearCache()
        {
            for (int i = 0; i < InstructionCache.Length; i++)
            {
                InstructionCache[i] = null;
            }
        }

        public override void Tick() {
			// Interrupts are only considered between instructions, when the countdown has reached
			// zero.
			if (this.ticks == 0) {
                // Bit 7 of the status register is the global interrupt enable. Only while it is
                // set is the first pending vector taken.
                if (((statusRegister.flag & (1 << 7)) == (1 << 7)) &&
                    (PC < bootStart || LockBits.BLB02 == LockBits.State.UNPROGRAMMED &&
                    LockBits.BLB02 == LockBits.State.UNPROGRAMMED)) {

                    vector = controller.GetFirstPending();

                    if (vector != InterruptController.InterruptVectors.NONE) {

                        inInterruptHandling = true;
                        // Interrupt entry takes four ticks: this tick sets 4 and the decrement
                        // below leaves 3, and the push and jump happen on the fourth tick, when
                        // ticks is 1.
                        ticks = 4;
                    }
				}

                // When an interrupt was just taken, no instruction is fetched this tick.
                if (!inInterruptHandling) {

                    if (InstructionCache[PC] != null)
                    {
                        // The word is still read on a cache hit because Ticks and the comparison
                        // after execution both use it.
                        word = memory[PC];
                        instruction = InstructionCache[PC];
                    }
                    else
                    {
                        word = memory[PC];
                        this.instruction = this.builder[word];
                        instruction.SetDeviceManager(this.deviceManager);
                        instruction.Initialise();
                        // A two-word instruction gets the current word in the upper half and the
                        // next word in the lower half. For example, 0x1234 followed by 0x5678
                        // decodes as 0x12345678.
                        if (this.instruction.is32Bit)
                        {
                            uint fw = (uint)(word << 16);
                            fw += memory[PC + 1];
                            this.instruction.Decode(fw, PC);
                        }
                        else
                        {
                            this.instruction.Decode(word, PC);
                        }
                        InstructionCache[PC] = instruction;
                    }
                    // For example, a Ticks of 2 is decremented to 1 at the end of this tick and
                    // executes on the next one. A Ticks of 1 fetches and executes in the same
                    // tick.
                    ticks = this.instruction.Ticks(word);
				}
			}

			if (this.ticks == 0x01) {
                if (inInterruptHandling) {

                    // The return address is written low byte at SP and high byte at SP-1, then SP
                    // drops by two. The instruction at PC has not run yet, so it resumes there
                    // after the handler.
                    this.dmemory[SP] = (byte)(PC & 0x00FF);
                    this.dmemory[SP - 1] = (byte)(PC >> 0x08);
                    SP = (ushort)(SP - 0x02);
                    PC = (ushort)vector;

                    // Clearing the global enable keeps further interrupts from being taken until
                    // the flag is set again.
                    BitField.Clear(ref statusRegister.flag, (int)StatusRegister.Flags.INTERRUPT);
                    controller.ClearPending(vector);
                    inInterruptHandling = false;

                } else if (HasBreakPoint(PC)  && this.breakLocation!= PC) {
                    // A breakpoint fires only on the first arrival at its address. The real
                    // instruction is skipped, PC stays put because the output goes to tmpPC, and
                    // the next fetch at the same PC finds breakLocation equal and runs it.
                    ushort tmpPC = PC;

                    this.breakLocation = PC;
                    instruction = builder[(ushort)38296];

                    instruction.Do(out tmpPC);
                }
                else
                {
                    // Resetting breakLocation lets the same breakpoint fire again on a later
                    // visit, such as the next loop iteration.
                    this.breakLocation = 0xFFFF;
                    this.instruction.Do(out PC);
                    // When the executed word matches this constant, the interrupt controller is
                    // given the vector of the last interrupt taken.
                    if (this.word == (ushort)38168) {
                        this.controller.reti(this.vector);
                    }

                    if (doOneInstruction)
                    {
                        // This runs after the real instruction with its PC output discarded, so PC
                        // already points at the next instruction.
                        ushort tmpPC = PC;
                        instruction = builder[(ushort)38296];
                        instruction.Do(out tmpPC);
                    }
				}
			}

			// This runs on every tick. After an execute at 1 it leaves 0, so the next tick
			// fetches.
			this.ticks -= 0x01;
		}

        public ushort getPC()
        {
            return this.PC;
        }

        public void setPC(ushort PC)
        {
            this.PC = PC;
        }

        /// <summary>
        /// Picks the start address from the BOOTRST fuse: if it is programmed, execution starts at
        /// the boot section, otherwise at 0.
        /// </summary>
        public override void Reset()
        {
            // A reset drops an instruction or interrupt still in progress.
            ticks = 0;
            inInterruptHandling = false;
            bootStart = ProgramMemory.GetBootStart();
            if (FuseBits.IsFuseProgrammed(FuseBits.Bits.BOOTRST))
            {
                this.PC = bootStart;
            }
            else
            {
                this.PC = 0;
            }
        }

        /// <summary>
        /// Lists one 1024-word block upward from block*1024 as lines of address, hex word or double
        /// word, and text. For example, block 2 covers 0x0800 to 0x0BFF. It fills the cache and
        /// overwrites the word and instruction fields that Tick executes from.
        /// </summary>
        public string disAssemble(int block)
        {
            string ret = "";
            ushort tmp =(ushort)(block*1024);
            while (tmp<(block+1) * 1024) {
                ret += (tmp.ToString("x").PadLeft(4, '0') + " ");
                if (InstructionCache[tmp] != null)
                {
                    word = memory[tmp];
                    instruction = InstructionCache[tmp];
                }
                else
                {
                    word = memory[tmp];
                    this.instruction = this.builder[word];
                    // The builder returns null once the board is halted. Such addresses are cached
                    // as null and printed as NO INSTRUCTION.
                    if (instruction != null)
                    {
                        instruction.SetDeviceManager(this.deviceManager);
                        instruction.Initialise();
                    }
                    InstructionCache[tmp] = instruction;
                }

                if (this.instruction != null)
                {
                    if (this.instruction.is32Bit)
                    {
                        uint fw = (uint)(word << 16);
                        fw += memory[tmp + 1];
                        this.instruction.Decode(fw, tmp);
                        // A two-word instruction advances by two so its operand word is not listed
                        // as an instruction.
                        tmp = (ushort)(tmp + 2);
                        ret += (fw.ToString("x").PadLeft(8,' ') + " ");
                    }
                    else
                    {
                        this.instruction.Decode(word, tmp);
                        tmp = (ushort)(tmp + 1);
                        ret += (word.ToString("x").PadLeft(8, ' ') + " ");
                    }
                    ret += (this.instruction.GetRepresentation()+"\r\n");
                }
                else
                {
                    ret += (word.ToString("x").PadLeft(8, ' ') + " ");
                    ret += "NO INSTRUCTION\r\n";
                    tmp++;
                }
            }
            return ret;
        }

	}
}
