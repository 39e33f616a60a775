/*
 * Emulates the three loads that address memory through the pair R[0x1B]:R[0x1A], with R[0x1B] as
 * the high byte. InstructionLD_X_1 reads without changing the pair, InstructionLD_X_2 reads and
 * then adds one, and InstructionLD_X_3 subtracts one and then reads. All three Decode methods keep
 * d from mask 0x01F0 and the next word address, so Do must run after Decode.
 */
namespace ATMega {
    using emulare;

    class InstructionLD_X_1
        : Instruction
    {
        ushort PC;
        ushort d;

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
                return 0x900C;
            }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            d = OpCode.Extract(instruction, 0x000001F0);
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            // Example: R[0x1B]=0x01 and R[0x1A]=0x20 read memory[0x0120].
            R[d] = memory[(R[0x1B] << 8) + R[0x1A]];
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionLD_X_1();
        }

        public override string GetRepresentation()
        {
            return "LD R" + d + ", X";
        }
    }

    class InstructionLD_X_2
        : Instruction
    {
        ushort PC;
        ushort d;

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
                return 0x900D;
            }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            d = OpCode.Extract(instruction, 0x000001F0);
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            ushort x = (ushort)((R[0x1B] << 8) + R[0x1A]);
            // x++ yields the old address for the read and leaves x one higher, and ushort
            // arithmetic wraps 0xFFFF to 0x0000. Example: 0x00FF reads memory[0x00FF] and writes
            // back R[0x1B]=0x01, R[0x1A]=0x00.
            R[d] = memory[x++];
            // The write-back follows the load, so if d is 0x1A or 0x1B, the loaded byte is
            // replaced by the new address byte.
            R[0x1B] = (byte)(x >> 8);
            R[0x1A] = (byte)(x & 0xFF);
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionLD_X_2();
        }

        public override string GetRepresentation()
        {
            return "LD R" + d + ", X+";
        }
    }

    class InstructionLD_X_3
        : Instruction
    {
        ushort PC;
        ushort d;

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
                return 0x900E;
            }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            d = OpCode.Extract(instruction, 0x000001F0);
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            ushort x = (ushort)((R[0x1B] << 8) + R[0x1A]);
            // Decrementing before the read means 0x0100 reads memory[0x00FF], and 0x0000 wraps to
            // 0xFFFF. As in InstructionLD_X_2, the write-back follows the load.
            x--;
            R[d] = memory[x];
            R[0x1B] = (byte)(x >> 8);
            R[0x1A] = (byte)(x & 0xFF);
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionLD_X_3();
        }

        public override string GetRepresentation()
        {
            return "LD R" + d + ", -X";
        }
    }
}
