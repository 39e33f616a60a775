/*
 * Emulates four loads that address memory through the pair R[0x1F]:R[0x1E], with R[0x1F] as the
 * high byte, in the same four forms as the Y loads: plain, post-increment, pre-decrement and
 * displacement q. Each Do declares a local named Z for the address, which hides the Z that other
 * instructions assign, so none of these classes change that Z. All four Decode methods keep d from
 * 0x01F0 and the next word address.
 */
namespace ATMega {
    using emulare;

    class InstructionLD_Z_1
        : Instruction
    {
        ushort d;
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
                // As with the Y forms, a word matching 0x8000 under 0xFE0F also matches
                // InstructionLD_Z_4's 0x8000 under 0xD208, with the displacement bits zero.
                return 0x8000;
            }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            d = OpCode.Extract(instruction, 0x000001F0);
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            // Example: R[0x1F]=0x01 and R[0x1E]=0x20 read memory[0x0120].
            ushort Z = (ushort)((R[0x1F] << 8) + R[0x1E]);
            R[d] = memory[Z];
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionLD_Z_1();
        }

        public override string GetRepresentation()
        {
            return "LD R" + d + ", Z";
        }
    }

    class InstructionLD_Z_2
        :Instruction
    {
        ushort d;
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
                return 0x9001;
            }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            d = OpCode.Extract(instruction, 0x000001F0);
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            ushort Z = (ushort)((R[0x1F] << 8) + R[0x1E]);
            // The read uses the old value, and then the pair gets Z+1, wrapping 0xFFFF to 0x0000.
            // With d at 0x1E or 0x1F, the write-back replaces the loaded byte.
            R[d] = memory[Z++];
            R[0x1F] = (byte)(Z >> 8);
            R[0x1E] = (byte)(Z & 0xFF);
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionLD_Z_2();
        }

        public override string GetRepresentation()
        {
            return "LD R" + d + ", Z+";
        }
    }

    class InstructionLD_Z_3
        :Instruction
    {
        ushort d;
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
                return 0x9002;
            }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            d = OpCode.Extract(instruction, 0x000001F0);
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            ushort Z = (ushort)((R[0x1F] << 8) + R[0x1E]);
            // Example: Z=0x0300 becomes 0x02FF, which is used both for the read and for the
            // write-back.
            Z--;
            R[d] = memory[Z];
            R[0x1F] = (byte)(Z >> 8);
            R[0x1E] = (byte)(Z & 0xFF);
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionLD_Z_3();
        }

        public override string GetRepresentation()
        {
            return "LD R" + d + ", -Z";
        }
    }

    class InstructionLD_Z_4
        :Instruction
    {
        ushort PC;
        ushort d;
        ushort q;

        public override ushort DecodeMask
        {
            get
            {
                return 0xD208;
            }
        }

        public override ushort InstructionValue
        {
            get
            {
                return 0x8000;
            }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            // q comes from the six bits under 0x002C07, the same mask as 0x2C07, so it runs 0..63.
            d = OpCode.Extract(instruction, 0x000001F0);
            //Combine offset bits
            q = OpCode.Extract(instruction, 0x002C07);

            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            // The ushort cast wraps the sum, so 0xFFF0 plus 0x20 reads memory[0x0010], and the
            // pair keeps its value.
            ushort Z = (ushort)((R[0x1F] << 8) + R[0x1E]+q);
            R[d] = memory[Z];
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionLD_Z_4();
        }

        public override string GetRepresentation()
        {
            return "LDD R" + d + ", Z+"+q;
        }
    }
}
