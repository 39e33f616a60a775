/*
 * Emulates four loads that address memory through the pair R[0x1D]:R[0x1C], with R[0x1D] as the
 * high byte. InstructionLD_Y_1 reads at the pair, InstructionLD_Y_2 reads and then adds one,
 * InstructionLD_Y_3 subtracts one and then reads, and InstructionLD_Y_4 reads at the pair plus a
 * displacement q without changing the pair. All four Decode methods keep d from mask 0x01F0 and
 * the next word address for Do.
 */
namespace ATMega {
    using emulare;

    class InstructionLD_Y_1
        :Instruction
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
                // Any word this value matches under 0xFE0F also matches InstructionLD_Y_4's 0x8008
                // under 0xD208, with the displacement bits all zero.
                return 0x8008;
            }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            d = OpCode.Extract(instruction, 0x000001F0);
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            // Example: R[0x1D]=0x02 and R[0x1C]=0x10 read memory[0x0210].
            ushort Y = (ushort)((R[0x1D] << 8) + R[0x1C]);
            R[d] = memory[Y];
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionLD_Y_1();
        }

        public override string GetRepresentation()
        {
            return "LD R" + d + ", Y";
        }
    }

    class InstructionLD_Y_2
        :Instruction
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
                return 0x9009;
            }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            d = OpCode.Extract(instruction, 0x000001F0);
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            ushort Y = (ushort)((R[0x1D] << 8) + R[0x1C]);
            // Y++ reads at the old value and wraps 0xFFFF to 0x0000. The write-back comes after
            // the load, so it replaces the loaded byte when d is 0x1C or 0x1D.
            R[d] = memory[Y++];
            R[0x1D] = (byte)(Y >> 8);
            R[0x1C] = (byte)(Y & 0xFF);
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionLD_Y_2();
        }

        public override string GetRepresentation()
        {
            return "LD R" + d + ", Y+";
        }
    }

    class InstructionLD_Y_3
        :Instruction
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
                return 0x900A;
            }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            d = OpCode.Extract(instruction, 0x000001F0);
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            ushort Y = (ushort)((R[0x1D] << 8) + R[0x1C]);
            // Example: Y=0x0200 becomes 0x01FF, which is both the address read and the value
            // written back to R[0x1D]:R[0x1C].
            Y--;
            R[d] = memory[Y];
            R[0x1D] = (byte)(Y >> 8);
            R[0x1C] = (byte)(Y & 0xFF);
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionLD_Y_3();
        }

        public override string GetRepresentation()
        {
            return "LD R" + d + ", -Y";
        }
    }

    class InstructionLD_Y_4
        : Instruction
    {
        ushort d;
        ushort q;
        ushort PC;

        public override ushort DecodeMask
        {
            get
            {
                // 0xD208 leaves clear exactly the bits of 0x01F0 and 0x2C07, and the three masks
                // together cover all 16 bits.
                return 0xD208;
            }
        }

        public override ushort InstructionValue
        {
            get
            {
                return 0x8008;
            }
        }

        public override void Decode(ushort instruction, ushort PC)
        {
            // 0x2C07 spans six bits, namely bit 13, bits 11-10 and bits 2-0, so q ranges 0..63.
            d = OpCode.Extract(instruction, 0x000001F0);
            //Combine q bits
            q = OpCode.Extract(instruction, 0x2C07);
            
            this.PC = (ushort)(PC + 1);
        }

        public override void Do(out ushort PC)
        {
            // The sum is cast to ushort, so Y=0xFFF0 with q=0x20 wraps to 0x0010. The pair itself
            // is never written back.
            ushort Y = (ushort)((R[0x1D] << 8) + R[0x1C] + q);
            R[d] = memory[Y];
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionLD_Y_4();
        }

        public override string GetRepresentation()
        {
            return "LDD R" + d + ", Y+" + q;
        }
    }
}
