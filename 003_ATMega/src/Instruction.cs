using emulare;

namespace ATMega
{
    /// <summary>
    /// Base of every AVR instruction: the builder matches a program word against DecodeMask and
    /// InstructionValue, Decode takes the operands apart, and Do runs it on its last cycle.
    /// </summary>
    internal abstract class Instruction
    {
        protected DeviceManager deviceManager;
        protected InstructionBuilder builder;
        protected DataMemory memory;
        protected RegisterFile R;
        protected RegisterBits Rb;
        protected ByteIndexer Ri = new ByteIndexer();
        protected ByteIndexer Rk = new ByteIndexer();
        private ByteIndexer result = new ByteIndexer();
        private StatusRegister status;
        private int cycles;

        public abstract ushort DecodeMask { get; }
        public abstract ushort InstructionValue { get; }

        public virtual bool is32Bit
        {
            get { return false; }
        }

        public virtual void Decode(ushort instruction, ushort PC)
        {
        }

        public virtual void Decode(uint instruction, ushort PC)
        {
        }

        public abstract void Do(out ushort PC);
        public abstract Instruction CreateNew();
        public abstract string GetRepresentation();

        public void SetDeviceManager(DeviceManager deviceManager)
        {
            this.deviceManager = deviceManager;
        }

        public void SetInstructionBuilder(InstructionBuilder builder)
        {
            this.builder = builder;
        }

        public virtual void Initialise()
        {
            memory = (DataMemory)deviceManager[DeviceManager.Devices.DATA_MEMORY];
            R = (RegisterFile)deviceManager[DeviceManager.Devices.REGISTER_FILE];
            Rb = new RegisterBits(R);
            status = (StatusRegister)deviceManager[DeviceManager.Devices.STATUSREGISTER];
        }

        /// <summary>
        /// Cycles the decoded instruction takes, after the instruction set manual. A conditional
        /// branch counts one more when taken; the skips count their plain, not-skipping time.
        /// </summary>
        public int Ticks(ushort word)
        {
            if (this is InstructionBRBS)
                return BitField.Get(status.flag, word & 7) ? 2 : 1;
            if (this is InstructionBRBC)
                return BitField.Get(status.flag, word & 7) ? 1 : 2;
            // The count depends on the class only, so it is worked out once per instance.
            if (cycles == 0)
                cycles = Cycles(GetType().Name);
            return cycles;
        }

        private static int Cycles(string name)
        {
            switch (name)
            {
                case "InstructionCALL":
                case "InstructionRET":
                case "InstructionRETI":
                    return 4;
                case "InstructionJMP":
                case "InstructionRCALL":
                case "InstructionICALL":
                case "InstructionLPM_1":
                case "InstructionLPM_2":
                case "InstructionLPM_3":
                    return 3;
                case "InstructionADIW":
                case "InstructionSBIW":
                case "InstructionMUL":
                case "InstructionMULS":
                case "InstructionMULSU":
                case "InstructionFMUL":
                case "InstructionFMULS":
                case "InstructionFMULSU":
                case "InstructionRJMP":
                case "InstructionIJMP":
                case "InstructionLDS":
                case "InstructionSTS":
                case "InstructionPUSH":
                case "InstructionPOP":
                case "InstructionCBI":
                case "InstructionSBI":
                    return 2;
            }
            return name.StartsWith("InstructionLD_") || name.StartsWith("InstructionST_") ? 2 : 1;
        }

        /// <summary>
        /// Flags of Rd + Rr (+ C) for ADD and ADC: Ri holds Rd and Rk holds Rr from before, R[d]
        /// the result.
        /// </summary>
        protected void AdditionFlags(int d)
        {
            result.content = R[d];
            H = (Ri[3] && Rk[3]) || (Rk[3] && !result[3]) || (!result[3] && Ri[3]);
            V = (Ri[7] && Rk[7] && !result[7]) || (!Ri[7] && !Rk[7] && result[7]);
            C = (Ri[7] && Rk[7]) || (Rk[7] && !result[7]) || (!result[7] && Ri[7]);
            N = result[7];
            Z = result.content == 0;
            S = N ^ V;
        }

        /// <summary>
        /// Flags of the compare Rd - Rr (- C) = value, with Ri holding Rd and Rk holding Rr. A
        /// compare with carry only keeps Z set, as SBC does.
        /// </summary>
        protected void CompareFlags(byte value, bool withCarry)
        {
            result.content = value;
            H = (!Ri[3] && Rk[3]) || (Rk[3] && result[3]) || (result[3] && !Ri[3]);
            V = (Ri[7] && !Rk[7] && !result[7]) || (!Ri[7] && Rk[7] && result[7]);
            C = (!Ri[7] && Rk[7]) || (Rk[7] && result[7]) || (result[7] && !Ri[7]);
            N = result[7];
            Z = withCarry ? (value == 0) && Z : value == 0;
            S = N ^ V;
        }

        /// <summary>
        /// The stack pointer, SPH:SPL at data addresses 0x5E and 0x5D.
        /// </summary>
        protected ushort SP
        {
            get { return (ushort)(memory[0x5E] << 8 | memory[0x5D]); }
            set
            {
                memory[0x5E] = (byte)(value >> 8);
                memory[0x5D] = (byte)(value & 0xFF);
            }
        }

        private bool GetFlag(StatusRegister.Flags flag)
        {
            return BitField.Get(status.flag, (int)flag);
        }

        private void SetFlag(StatusRegister.Flags flag, bool value)
        {
            BitField.Set(ref status.flag, (int)flag, value);
        }

        protected bool C { get { return GetFlag(StatusRegister.Flags.CARRY); } set { SetFlag(StatusRegister.Flags.CARRY, value); } }
        protected bool Z { get { return GetFlag(StatusRegister.Flags.ZERO); } set { SetFlag(StatusRegister.Flags.ZERO, value); } }
        protected bool N { get { return GetFlag(StatusRegister.Flags.NEGATIVE); } set { SetFlag(StatusRegister.Flags.NEGATIVE, value); } }
        protected bool V { get { return GetFlag(StatusRegister.Flags.TC_OVERFLOW); } set { SetFlag(StatusRegister.Flags.TC_OVERFLOW, value); } }
        protected bool S { get { return GetFlag(StatusRegister.Flags.SIGN); } set { SetFlag(StatusRegister.Flags.SIGN, value); } }
        protected bool H { get { return GetFlag(StatusRegister.Flags.HALF_CARRY); } set { SetFlag(StatusRegister.Flags.HALF_CARRY, value); } }
        protected bool T { get { return GetFlag(StatusRegister.Flags.BIT_COPY); } set { SetFlag(StatusRegister.Flags.BIT_COPY, value); } }
        protected bool I { get { return GetFlag(StatusRegister.Flags.INTERRUPT); } set { SetFlag(StatusRegister.Flags.INTERRUPT, value); } }

        /// <summary>
        /// Rb[register][bit]: reads and writes one bit of a general purpose register.
        /// </summary>
        protected class RegisterBits
        {
            private RegisterFile file;

            public RegisterBits(RegisterFile file)
            {
                this.file = file;
            }

            public RegisterBit this[int register]
            {
                get { return new RegisterBit(file, register); }
            }
        }

        protected class RegisterBit
        {
            private RegisterFile file;
            private int register;

            public RegisterBit(RegisterFile file, int register)
            {
                this.file = file;
                this.register = register;
            }

            public bool this[int bit]
            {
                get { return BitField.Get(file[register], bit); }
                set
                {
                    byte content = file[register];
                    BitField.Set(ref content, bit, value);
                    file[register] = content;
                }
            }
        }
    }
}
