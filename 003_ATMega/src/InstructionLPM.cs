/*
 * Emulates three reads from program memory at the address in R[0x1F]:R[0x1E], with R[0x1F] as the
 * high byte. InstructionLPM_1 writes the byte to R[0x00], InstructionLPM_2 writes it to R[d], and
 * InstructionLPM_3 writes it to R[d] and then adds one to the pair. Each Decode looks up the
 * ProgramMemory device through deviceManager and keeps it in pmem. Do must therefore follow
 * Decode, or pmem is still null.
 */
namespace ATMega {
    using emulare;

    class InstructionLPM_1
        : Instruction
    {
        ProgramMemory pmem;
        ushort PC;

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
                return 0x95C8;
            }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            // The cast throws InvalidCastException if the entry under PROGRAMMEMORY is of another
            // type.
            pmem = (ProgramMemory)deviceManager[DeviceManager.Devices.PROGRAMMEMORY];
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            // read receives an int from 0 to 0xFFFF. Example: R[0x1F]=0x12 and R[0x1E]=0x34 read
            // at 0x1234.
            R[0x00] = pmem.read((R[0x1F] << 8) + R[0x1E]);
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionLPM_1();
        }

        public override string GetRepresentation()
        {
            return "LPM";
        }
    }

    class InstructionLPM_2
        : Instruction
    {
        ushort d;
        ProgramMemory pmem;
        ushort PC;

        public override ushort DecodeMask
        {
            get
            {
                return 0xFE0F;
            }
        }

        public override ushort InstructionValue
        {
            get
            {
                return 0x9004;
            }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            d = OpCode.Extract(instruction, 0x000001F0);
            pmem = (ProgramMemory)deviceManager[DeviceManager.Devices.PROGRAMMEMORY];
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            // Unlike InstructionLPM_1, the destination comes from mask 0x01F0, so it can be any of
            // R[0]..R[31].
            R[d] = pmem.read((R[0x1F] << 8) + R[0x1E]);
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionLPM_2();
        }

        public override string GetRepresentation()
        {
            return "LPM R" + d + ", Z";
        }
    }

    class InstructionLPM_3
        : Instruction
    {
        ushort d;
        ProgramMemory pmem;
        ushort PC;

        public override ushort DecodeMask
        {
            get
            {
                return 0xFE0F;
            }
        }

        public override ushort InstructionValue
        {
            get
            {
                return 0x9005;
            }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            d = OpCode.Extract(instruction, 0x000001F0);
            pmem = (ProgramMemory)deviceManager[DeviceManager.Devices.PROGRAMMEMORY];
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            ushort tmp = (ushort)((R[0x1F] << 8) + R[0x1E]);
            // tmp++ hands read the old address, and the pair then holds the address plus one,
            // wrapping 0xFFFF to 0x0000. If d is 0x1E or 0x1F, that write-back replaces the byte
            // just read.
            R[d] = pmem.read(tmp++);
            R[0x1F] = (byte)(tmp >> 8);
            R[0x1E] = (byte)(tmp & 0xFF);
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionLPM_3();
        }

        public override string GetRepresentation()
        {
            return "LPM R" + d + ", Z+";
        }
    }

}
