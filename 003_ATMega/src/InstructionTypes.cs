using System;
using emulare;
namespace ATMega
{
    /*
     * OUT
     };
    */
    internal class InstructionOUT : Instruction
    {

        /// <summary>
        /// The 6-bit I/O address as written in the opcode, kept separately from addr so
        /// GetRepresentation shows the I/O-space number rather than the data-space one.
        /// </summary>
        private UInt16 A;
        private UInt16 r;
        /// <summary>
        /// Data-space address of the I/O register: I/O space starts 0x20 bytes into data memory, so
        /// addr is always A + 0x20.
        /// </summary>
        private int addr;
        private UInt16 PC;   // the PC that we will set after this instruction is done

        /// <summary>
        /// Size of the opcode I, belongs to. It's AND'ed with binary input, to feed to Decode()
        /// </summary>
        public override UInt16 DecodeMask
        {
            get { return 0xF800; }
        }

        /// <summary>
        /// Binary value, that is used to compare, after applying DecodeMask to input binary.
        ///  1011 1AAr rrrr AAAA
        /// </summary>
        public override UInt16 InstructionValue
        {
            get { return 0xB800; }
        }

        /// <summary>
        /// Initializes this instance along with the opcode parts.
        /// </summary>
        /// <param name="instruction">The instruction as is it in program memory.</param>
        public override void Decode(UInt16 instruction, UInt16 PC)
        {
            // A is built from the bits selected by 0x060F, two bits at 10..9 and four at 3..0,
            // giving a range of 0..63.
            A = emulare.OpCode.Extract(instruction , 0x060F);
            // r comes from bits 8..4, so any of the 32 general registers can be the source.
            r = emulare.OpCode.Extract(instruction, 0x01F0);
            // Example: A = 0x3F addresses data memory 0x5F.
            addr = A + 0x20;
            // OUT is a single-word instruction, so execution continues at the next word.
            this.PC = (UInt16)(PC + 1);
        }
        /// <summary>
        /// Does the task that this instruction is made for. For example ADD performs addition.
        /// </summary>
        /// <param name="PC">The PC, which is set based upon the instruction.</param>
        public override void Do(out UInt16 PC)
        {
            // The register value goes straight into data memory at the I/O-mapped address; no
            // flags change.
            memory[addr] = R[r];
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionOUT();
        }
        public override string GetRepresentation()
        {
            return "OUT " + this.A + ", R" + this.r;
        }
    };

    /*
     * POP
     };
    */
    internal class InstructionPOP : Instruction
    {

        private UInt16 d;
        private UInt16 PC;   // the PC that we will set after this instruction is done

        /// <summary>
        /// Size of the opcode I, belongs to. It's AND'ed with binary input, to feed to Decode()
        /// </summary>
        public override UInt16 DecodeMask
        {
            get { return 0xFE0F; }
        }

        /// <summary>
        /// Binary value, that is used to compare, after applying DecodeMask to input binary.
        ///  1001 000d dddd 1111
        /// </summary>
        public override UInt16 InstructionValue
        {
            get { return 0x900F; }
        }

        /// <summary>
        /// Initializes this instance along with the opcode parts.
        /// </summary>
        /// <param name="instruction">The instruction as is it in program memory.</param>
        public override void Decode(UInt16 instruction, UInt16 PC)
        {
            // The destination register comes from bits 8..4, range R0..R31.
            d = emulare.OpCode.Extract(instruction , 0x01F0);
            this.PC = (UInt16)(PC + 1);
        }
        /// <summary>
        /// Does the task that this instruction is made for. For example ADD performs addition.
        /// </summary>
        /// <param name="PC">The PC, which is set based upon the instruction.</param>
        public override void Do(out UInt16 PC)
        {
            // SP points at the next free stack slot, so POP increments first and then reads. This
            // mirrors PUSH, which writes and then decrements.
            R[d] = memory[++SP];
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionPOP();
        }
        public override string GetRepresentation()
        {
            return "POP R" + d;
        }
    };

    /*
     * PUSH
     };
    */
    internal class InstructionPUSH : Instruction
    {

        private UInt16 d;
        private UInt16 PC;   // the PC that we will set after this instruction is done

        /// <summary>
        /// Size of the opcode I, belongs to. It's AND'ed with binary input, to feed to Decode()
        /// </summary>
        public override UInt16 DecodeMask
        {
            get { return 0xFE0F; }
        }

        /// <summary>
        /// Binary value, that is used to compare, after applying DecodeMask to input binary.
        ///  1001 001d dddd 1111
        /// </summary>
        public override UInt16 InstructionValue
        {
            get { return 0x920F; }
        }

        /// <summary>
        /// Initializes this instance along with the opcode parts.
        /// </summary>
        /// <param name="instruction">The instruction as is it in program memory.</param>
        public override void Decode(UInt16 instruction, UInt16 PC)
        {
            // The source register comes from bits 8..4, range R0..R31.
            d = emulare.OpCode.Extract(instruction, 0x01F0);
            this.PC = (UInt16)(PC + 1);
        }
        /// <summary>
        /// Does the task that this instruction is made for. For example ADD performs addition.
        /// </summary>
        /// <param name="PC">The PC, which is set based upon the instruction.</param>
        public override void Do(out UInt16 PC)
        {
            // Writes at SP and then decrements, so SP always points one below the last pushed
            // byte. POP depends on this ordering.
            memory[SP--] = R[d];
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionPUSH();
        }
        public override string GetRepresentation()
        {
            return "PUSH R" + d;
        }
    };

    /*
     * RCALL
     };
    */
    internal class InstructionRCALL : Instruction
    {

        private UInt16 PC;   // the PC that we will set after this instruction is done
        /// <summary>
        /// Signed word offset of the call, range -2048..2047 relative to the word after RCALL.
        /// </summary>
        private Int16 k1;
        /// <summary>
        /// Low byte of the return address, computed at decode time.
        /// </summary>
        private byte b1;
        /// <summary>
        /// High byte of the return address.
        /// </summary>
        private byte b2;

        /// <summary>
        /// Size of the opcode I, belongs to. It's AND'ed with binary input, to feed to Decode()
        /// </summary>
        public override UInt16 DecodeMask
        {
            get { return 0xF000; }
        }

        /// <summary>
        /// Binary value, that is used to compare, after applying DecodeMask to input binary.
        ///  1101 kkkk kkkk kkkk
        /// </summary>
        public override UInt16 InstructionValue
        {
            get { return 0xD000; }
        }

        /// <summary>
        /// Initializes this instance along with the opcode parts.
        /// </summary>
        /// <param name="instruction">The instruction as is it in program memory.</param>
        public override void Decode(UInt16 instruction, UInt16 PC)
        {
            // The low 12 bits hold the two's-complement offset; bit 11 is its sign.
            UInt16 temp = emulare.OpCode.Extract(instruction, 0x0FFF);

            // When bit 11 is set, the magnitude is taken as the two's complement of the 12 low
            // bits and negated. Example: temp = 0xFFE gives ((~0xFFE + 1) & 0xFFF) = 2, so k1 =
            // -2.
            if (emulare.BitField.Get(temp, 11))
            {
                k1 = (short)-(UInt16)((~temp + 1) & 0xFFF);
            }
            else
            {
                // With bit 11 clear, the 12-bit value is already the positive offset, 0..2047.
                k1 = (Int16)temp;
            }

            // The return address is the word after RCALL, split into bytes for the two stack
            // writes. Example: PC = 0x0123 gives b2 = 0x01 and b1 = 0x24.
            b2 = (byte)((PC + 1) >> 8);
            b1 = (byte)((PC + 1) & 0xFF);

            // The target is relative to PC + 1. Example: PC = 0x0100 with k1 = -2 gives 0x00FF.
            // The UInt16 cast wraps a target below 0 around the top of the address space.
            this.PC = (UInt16)(PC + k1 + 1);
        }

        /// <summary>
        /// Does the task that this instruction is made for. For example ADD performs addition.
        /// </summary>
        /// <param name="PC">The PC, which is set based upon the instruction.</param>
        public override void Do(out UInt16 PC)
        {
            // The low byte goes at SP and the high byte one below it. RET and RETI read them back
            // in exactly this layout, so the three must change together.
            memory[SP] = b1;
            memory[SP - 1] = b2;
            // Two bytes were pushed, so SP moves down by two. SP must be at least 1 on entry, or
            // SP - 1 falls below the start of memory.
            SP -= 2;
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionRCALL();
        }
        public override string GetRepresentation()
        {
            return "RCALL " + k1;
        }
    };

    /*
     * RET
     * ;
    */
    internal class InstructionRET : Instruction
    {

        /// <summary>
        /// Size of the opcode I, belongs to. It's AND'ed with binary input, to feed to Decode()
        /// </summary>
        public override UInt16 DecodeMask
        {
            get { return 0xFFFF; }
        }

        /// <summary>
        /// Binary value, that is used to compare, after applying DecodeMask to input binary.
        ///  1001 0101 0000 1000
        /// </summary>
        public override UInt16 InstructionValue
        {
            get { return 0x9508; }
        }

        /// <summary>
        /// Initializes this instance along with the opcode parts.
        /// </summary>
        /// <param name="instruction">The instruction as is it in program memory.</param>
        public override void Decode(UInt16 instruction, UInt16 PC)
        {
        }
        /// <summary>
        /// Does the task that this instruction is made for. For example ADD performs addition.
        /// </summary>
        /// <param name="PC">The PC, which is set based upon the instruction.</param>
        public override void Do(out UInt16 PC)
        {
            // Undoes the two-byte push of a call: after the increment, SP holds the low byte and
            // SP - 1 holds the high byte.
            SP += 2;
            // Example: memory[SP - 1] = 0x01 and memory[SP] = 0x24 return to 0x0124. Nothing is
            // decoded, so the target comes only from the stack at execution time.
            PC = (UInt16)((memory[SP-1] << 8) + (memory[SP]));
        }
        public override Instruction CreateNew()
        {
            return new InstructionRET();
        }
        public override string GetRepresentation()
        {
            return "RET";
        }
    };

    /*
     * RETI
     * ;
    */
    internal class InstructionRETI : Instruction
    {

        /// <summary>
        /// Size of the opcode I, belongs to. It's AND'ed with binary input, to feed to Decode()
        /// </summary>
        public override UInt16 DecodeMask
        {
            get { return 0xFFFF; }
        }

        /// <summary>
        /// Binary value, that is used to compare, after applying DecodeMask to input binary.
        ///  1001 0101 0001 1000
        /// </summary>
        public override UInt16 InstructionValue
        {
            get { return 0x9518; }
        }

        /// <summary>
        /// Initializes this instance along with the opcode parts.
        /// </summary>
        /// <param name="instruction">The instruction as is it in program memory.</param>
        public override void Decode(UInt16 instruction, UInt16 PC)
        {
        }
        /// <summary>
        /// Does the task that this instruction is made for. For example ADD performs addition.
        /// </summary>
        /// <param name="PC">The PC, which is set based upon the instruction.</param>
        public override void Do(out UInt16 PC)
        {
            // The global interrupt flag is set again on return from an interrupt. It does not
            // depend on the stack pop that follows, so the order of these two steps does not
            // matter.
            I = true;
            // Same stack layout as RET: high byte at SP - 1 and low byte at SP after the
            // increment.
            SP += 2;
            PC = (UInt16)((memory[SP - 1] << 8) + (memory[SP]));
        }
        public override Instruction CreateNew()
        {
            return new InstructionRETI();
        }
        public override string GetRepresentation()
        {
            return "RETI";
        }
    };

    /*
     * RJMP
     };
    */
    internal class InstructionRJMP : Instruction
    {

        private UInt16 PC;   // the PC that we will set after this instruction is done
        /// <summary>
        /// Signed word offset, decoded the same way as RCALL's.
        /// </summary>
        private short k1;

        /// <summary>
        /// Size of the opcode I, belongs to. It's AND'ed with binary input, to feed to Decode()
        /// </summary>
        public override UInt16 DecodeMask
        {
            get { return 0xF000; }
        }

        /// <summary>
        /// Binary value, that is used to compare, after applying DecodeMask to input binary.
        ///  1100 kkkk kkkk kkkk
        /// </summary>
        public override UInt16 InstructionValue
        {
            get { return 0xC000; }
        }

        /// <summary>
        /// Initializes this instance along with the opcode parts.
        /// </summary>
        /// <param name="instruction">The instruction as is it in program memory.</param>
        public override void Decode(UInt16 instruction, UInt16 PC)
        {

            UInt16 temp = emulare.OpCode.Extract(instruction , 0x0FFF);

            // Same sign handling as RCALL. Example: temp = 0xFFF gives k1 = -1, so RJMP -1 jumps
            // to itself (PC + (-1) + 1 = PC).
            if (emulare.BitField.Get(temp, 11))
            {
                k1 = (short)-(UInt16)((~temp + 1) & 0xFFF);
            }
            else
            {
                k1 = (Int16)temp;
            }

            // The target is fixed at decode time and Do only hands it back, so a decoded RJMP
            // object is tied to the PC it was decoded at.
            this.PC = (UInt16)(PC + k1 + 1);
        }
        /// <summary>
        /// Does the task that this instruction is made for. For example ADD performs addition.
        /// </summary>
        /// <param name="PC">The PC, which is set based upon the instruction.</param>
        public override void Do(out UInt16 PC)
        {
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionRJMP();
        }
        public override string GetRepresentation()
        {
            return "RJMP " + k1;
        }
    };

    /*
     * ROR
     };
    */
    internal class InstructionROR : Instruction
    {

        private UInt16 d;
        private UInt16 PC;   // the PC that we will set after this instruction is done

        /// <summary>
        /// Size of the opcode I, belongs to. It's AND'ed with binary input, to feed to Decode()
        /// </summary>
        public override UInt16 DecodeMask
        {
            get { return 0xFE0F; }
        }

        /// <summary>
        /// Binary value, that is used to compare, after applying DecodeMask to input binary.
        ///  1001 010d dddd 0111
        /// </summary>
        public override UInt16 InstructionValue
        {
            get { return 0x9407; }
        }

        /// <summary>
        /// Initializes this instance along with the opcode parts.
        /// </summary>
        /// <param name="instruction">The instruction as is it in program memory.</param>
        public override void Decode(UInt16 instruction, UInt16 PC)
        {
            // The register to rotate comes from bits 8..4, range R0..R31.
            d = emulare.OpCode.Extract(instruction , 0x01F0);
            this.PC = (UInt16)(PC + 1);
        }
        /// <summary>
        /// Does the task that this instruction is made for. For example ADD performs addition.
        /// </summary>
        /// <param name="PC">The PC, which is set based upon the instruction.</param>
        public override void Do(out UInt16 PC)
        {
            // Bit 0 must be captured before the shift, because the shift discards it and it
            // becomes the new carry.
            bool L = Rb[d][0];

            // The logical shift leaves bit 7 clear; the old carry is written into it next.
            R[d] = (byte)(R[d] >> 1);

            // The old C goes into bit 7 before C is overwritten; swapping these two lines would
            // rotate the new carry in instead.
            Rb[d][7] = C;
            C = L;

            // Flags are computed from the rotated result. N is the new bit 7, which is the carry
            // that came in.
            Z = R[d] == 0;
            N = Rb[d][7];
            // V is defined as N xor C, using the carry after the rotate. Example: 0x01 with C = 1
            // gives 0x80, N = 1, C = 1, so V = 0 and S = 1.
            V = N ^ C;
            S = N ^ V;

            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionROR();
        }
        public override string GetRepresentation()
        {
            return "ROR R" + d;
        }
    };

    /*
     * SBC
     };
    */
    internal class InstructionSBC : Instruction
    {

        private UInt16 PC;   // the PC that we will set after this instruction is done
        /// <summary>
        /// r combines bit 9 with bits 3..0, range R0..R31.
        /// </summary>
        private UInt16 r;
        /// <summary>
        /// d comes from bits 8..4, range R0..R31.
        /// </summary>
        private UInt16 d;

        /// <summary>
        /// Size of the opcode I, belongs to. It's AND'ed with binary input, to feed to Decode()
        /// </summary>
        public override UInt16 DecodeMask
        {
            get { return 0xFC00; }
        }

        /// <summary>
        /// Binary value, that is used to compare, after applying DecodeMask to input binary.
        ///  0000 10rd dddd rrrr
        /// </summary>
        public override UInt16 InstructionValue
        {
            get { return 0x0800; }
        }


        /// <summary>
        /// Initializes this instance along with the opcode parts.
        /// </summary>
        /// <param name="instruction">The instruction as is it in program memory.</param>
        public override void Decode(UInt16 instruction, UInt16 PC)
        {
            r = emulare.OpCode.Extract(instruction , 0x020F);
            d = emulare.OpCode.Extract(instruction , 0x01F0);
            this.PC = (UInt16)(PC + 1);
        }
        /// <summary>
        /// Does the task that this instruction is made for. For example ADD performs addition.
        /// </summary>
        /// <param name="PC">The PC, which is set based upon the instruction.</param>
        public override void Do(out UInt16 PC)
        {
            // The operands are copied before R[d] is overwritten, because H, V and C need the
            // original Rd and Rr bits. This also keeps Rr intact when r == d.
            Ri.content = R[d];
            Rk.content = R[r];

            // The result wraps to a byte. Example: 0x10 - 0x20 - 1 = 0xEF, and the borrow shows up
            // in C below.
            R[d] = (byte)(R[d] - R[r] - (C ? 1 : 0));
            // Half-carry is the borrow out of bit 3, computed from Rd bit 3 before, Rr bit 3 and
            // result bit 3.
            H = (!Ri[3] && Rk[3]) || (Rk[3] && Rb[d][3]) || (Rb[d][3] && !Ri[3]);
            // Overflow occurs when operands of differing sign give a result whose sign differs
            // from Rd's.
            V = (Ri[7] && !Rk[7] && !Rb[d][7]) || (!Ri[7] && Rk[7] && Rb[d][7]);
            // Carry is the borrow out of bit 7, so it is set when the unsigned Rr + C exceeds Rd.
            C = (!Ri[7] && Rk[7]) || (Rk[7] && Rb[d][7]) || (Rb[d][7] && !Ri[7]);
            // Z can only stay set, never become set. Chained multi-byte subtractions therefore
            // report zero only if every byte of the result was zero, which requires Z to be set
            // before the first SBC (usually by a SUB or CP).
            Z = (R[d] == 0) && Z;
            N = Rb[d][7];
            S = N ^ V;

            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionSBC();
        }
        public override string GetRepresentation()
        {
            return "SBC R" + d + ", R" + r;
        }
    };

    /*
     * SBCI
     };
    */
    internal class InstructionSBCI : Instruction
    {

        private UInt16 K;
        private UInt16 d;
        private UInt16 PC;   // the PC that we will set after this instruction is done

        /// <summary>
        /// Size of the opcode I, belongs to. It's AND'ed with binary input, to feed to Decode()
        /// </summary>
        public override UInt16 DecodeMask
        {
            get { return 0xF000; }
        }

        /// <summary>
        /// Binary value, that is used to compare, after applying DecodeMask to input binary.
        ///  0100 KKKK dddd KKKK
        /// </summary>
        public override UInt16 InstructionValue
        {
            get { return 0x4000; }
        }

        /// <summary>
        /// Initializes this instance along with the opcode parts.
        /// </summary>
        /// <param name="instruction">The instruction as is it in program memory.</param>
        public override void Decode(UInt16 instruction, UInt16 PC)
        {
            // K gathers bits 11..8 and 3..0 into an 8-bit immediate, range 0..255.
            K = emulare.OpCode.Extract(instruction , 0x0F0F);
            // Only four register bits are encoded, so d is limited to R16..R31. Example: field 0
            // is R16 and field 15 is R31.
            d = (UInt16)(emulare.OpCode.Extract(instruction , 0x00F0) + 0x10);
            this.PC = (UInt16)(PC + 1);
        }
        /// <summary>
        /// Does the task that this instruction is made for. For example ADD performs addition.
        /// </summary>
        /// <param name="PC">The PC, which is set based upon the instruction.</param>
        public override void Do(out UInt16 PC)
        {
            Ri.content = R[d];
            // The immediate is copied into Rk so the flag formulas can be shared with SBC.
            Rk.content = (byte)K;

            // Same wrap-to-byte arithmetic as SBC, with K in place of Rr.
            R[d] = (byte)(R[d] - K - (C ? 1 : 0));
            H = (!Ri[3] && Rk[3]) || (Rk[3] && Rb[d][3]) || (Rb[d][3] && !Ri[3]);
            V = (Ri[7] && !Rk[7] && !Rb[d][7]) || (!Ri[7] && Rk[7] && Rb[d][7]);
            C = (!Ri[7] && Rk[7]) || (Rk[7] && Rb[d][7]) || (Rb[d][7] && !Ri[7]);
            // As in SBC, Z can only be cleared here, so a multi-byte chain reports zero only when
            // all bytes were zero.
            Z = (R[d] == 0) && Z;
            N = Rb[d][7];
            S = N ^ V;

            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionSBCI();
        }
        public override string GetRepresentation()
        {
            return "SBCI R" + d + ", " + K;
        }
    };

    /*
     * SBI
     };
    */
    internal class InstructionSBI : Instruction
    {

        private UInt16 b;
        private UInt16 PC;   // the PC that we will set after this instruction is done
        /// <summary>
        /// Data-space address of the I/O register being modified.
        /// </summary>
        private int addr;
        private UInt16 A;

        /// <summary>
        /// Size of the opcode I, belongs to. It's AND'ed with binary input, to feed to Decode()
        /// </summary>
        public override UInt16 DecodeMask
        {
            get { return 0xFF00; }
        }

        /// <summary>
        /// Binary value, that is used to compare, after applying DecodeMask to input binary.
        ///  1001 1010 AAAA Abbb
        /// </summary>
        public override UInt16 InstructionValue
        {
            get { return 0x9A00; }
        }
        /// <summary>
        /// Initializes this instance along with the opcode parts.
        /// </summary>
        /// <param name="instruction">The instruction as is it in program memory.</param>
        public override void Decode(UInt16 instruction, UInt16 PC)
        {
            // A comes from bits 7..3, so only the first 32 I/O registers can be reached. The bit
            // number comes from bits 2..0.
            A = emulare.OpCode.Extract(instruction , 0x00F8);
            b = emulare.OpCode.Extract(instruction , 0x0007);
            // Example: A = 0x05 addresses data memory 0x25.
            addr = A + 0x20;
            this.PC = (UInt16)(PC + 1);
        }
        /// <summary>
        /// Does the task that this instruction is made for. For example ADD performs addition.
        /// </summary>
        /// <param name="PC">The PC, which is set based upon the instruction.</param>
        public override void Do(out UInt16 PC)
        {
            // Read-modify-write, so the other seven bits of the register keep their values.
            byte temB = memory[addr];
            BitField.Set(ref temB , b);
            memory[addr] = temB;
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionSBI();
        }
        public override string GetRepresentation()
        {
            return "SBI " + A + ", " + b;
        }
    };
    /*
         *  SBIC
         * };
    */
    internal class InstructionSBIC : Instruction
    {

        private int addr;
        private UInt16 b;
        /// <summary>
        /// Target when the skip is taken: past the next instruction.
        /// </summary>
        private UInt16 PC_T;
        /// <summary>
        /// Target when the skip is not taken: the next word.
        /// </summary>
        private UInt16 PC_F;
        private UInt16 A;

        /// <summary>
        /// Size of the opcode I, belongs to. It's AND'ed with binary input, to feed to Decode()
        /// </summary>
        public override UInt16 DecodeMask
        {
            get { return 0xFF00; }
        }

        /// <summary>
        /// Binary value, that is used to compare, after applying DecodeMask to input binary.
        ///  1001 1001 AAAA Abbb
        /// </summary>
        public override UInt16 InstructionValue
        {
            get { return 0x9900; }
        }

        /// <summary>
        /// Initializes this instance along with the opcode parts.
        /// </summary>
        /// <param name="instruction">The instruction as is it in program memory.</param>
        public override void Decode(UInt16 instruction, UInt16 PC)
        {
            // Program memory is read at decode time, so the skip distance is fixed when the
            // instruction is decoded.
            var cpu = (ProgramMemory)deviceManager[DeviceManager.Devices.PROGRAMMEMORY];

            A = emulare.OpCode.Extract(instruction , 0x00F8);
            b = emulare.OpCode.Extract(instruction , 0x0007);
            // The word after this instruction is looked up only to learn its size. This read needs
            // PC + 1 to be a valid program address, including when the skip instruction is the
            // last word.
            UInt16 nextInstr = cpu[(UInt16)(PC + 1)];

            Instruction nextInstrObj = builder[nextInstr];
            // A 32-bit successor occupies two words, so skipping it means advancing three words in
            // total instead of two.
            if (nextInstrObj.is32Bit)
            {
                PC_T = (UInt16)(PC + 3);
            }
            else
            {
                PC_T = (UInt16)(PC + 2);
            }

            PC_F = (UInt16)(PC + 1);

            // Bits 7..3 give an I/O address of 0..31, offset by 0x20 into data space.
            addr = A + 0x20;
        }
        /// <summary>
        /// Does the task that this instruction is made for. For example ADD performs addition.
        /// </summary>
        /// <param name="PC">The PC, which is set based upon the instruction.</param>
        public override void Do(out UInt16 PC)
        {

            byte temB = memory[addr];

            // SBIC skips when the bit is clear; SBIS below has the opposite test with identical
            // targets.
            if(!BitField.Get(temB,b))
                PC = PC_T;
            else
                PC = PC_F;
        }
        public override Instruction CreateNew()
        {
            return new InstructionSBIC();
        }
        public override string GetRepresentation()
        {
            return "SBIC " + A + ", " + b;
        }
    };
    /*
     * SBIS
     * };
    */
    internal class InstructionSBIS : Instruction
    {

        private int addr;
        private UInt16 A;
        private UInt16 b;
        private UInt16 PC_T;
        private UInt16 PC_F;


        /// <summary>
        /// Size of the opcode I, belongs to. It's AND'ed with binary input, to feed to Decode()
        /// </summary>
        public override UInt16 DecodeMask
        {
            get { return 0xFF00; }
        }

        /// <summary>
        /// Binary value, that is used to compare, after applying DecodeMask to input binary.
        ///  1001 1011 AAAA Abbb
        /// </summary>
        public override UInt16 InstructionValue
        {
            get { return 0x9B00; }
        }

        /// <summary>
        /// Initializes this instance along with the opcode parts.
        /// </summary>
        /// <param name="instruction">The instruction as is it in program memory.</param>
        public override void Decode(UInt16 instruction, UInt16 PC)
        {
            // As in SBIC, the skip distance is resolved once here from the following instruction's
            // size.
            var cpu = (ProgramMemory)deviceManager[DeviceManager.Devices.PROGRAMMEMORY];

            A = emulare.OpCode.Extract(instruction , 0x00F8);
            b = emulare.OpCode.Extract(instruction , 0x0007);
            UInt16 nextInstr = cpu[(UInt16)(PC + 1)];

            Instruction nextInstrObj = builder[nextInstr];
            // A two-word successor (for example an STS) needs PC + 3 to land past both words.
            if (nextInstrObj.is32Bit)
            {
                PC_T = (UInt16)(PC + 3);
            }
            else
            {
                PC_T = (UInt16)(PC + 2);
            }

            PC_F = (UInt16)(PC + 1);

            addr = A + 0x20;
        }
        /// <summary>
        /// Does the task that this instruction is made for. For example ADD performs addition.
        /// </summary>
        /// <param name="PC">The PC, which is set based upon the instruction.</param>
        public override void Do(out UInt16 PC)
        {
            byte temB = memory[addr];

            // The skip is taken when the selected I/O bit is set.
            if (BitField.Get(temB,b))
                PC = PC_T;
            else
                PC = PC_F;

        }
        public override Instruction CreateNew()
        {
            return new InstructionSBIS();
        }
        public override string GetRepresentation()
        {
            return "SBIS " + A + ", " + b;
        }
    };

    /*
     * SBIW
     * };
    */
    internal class InstructionSBIW : Instruction
    {

        private UInt16 K;
        private UInt16 d;
        private UInt16 PC;   // the PC that we will set after this instruction is done

        /// <summary>
        /// Size of the opcode I, belongs to. It's AND'ed with binary input, to feed to Decode()
        /// </summary>
        public override UInt16 DecodeMask
        {
            get { return 0xFF00; }
        }

        /// <summary>
        /// Binary value, that is used to compare, after applying DecodeMask to input binary.
        ///  1001 0111 KKdd KKKK
        /// </summary>
        public override UInt16 InstructionValue
        {
            get { return 0x9700; }
        }

        /// <summary>
        /// Initializes this instance along with the opcode parts.
        /// </summary>
        /// <param name="instruction">The instruction as is it in program memory.</param>
        public override void Decode(UInt16 instruction, UInt16 PC)
        {
            // K is a 6-bit immediate gathered from bits 7..6 and 3..0, range 0..63.
            K = emulare.OpCode.Extract(instruction , 0x00CF);
            // The two d bits select one of the pairs R25:R24, R27:R26, R29:R28 or R31:R30.
            // Example: field 2 gives d = 28, the Y pair.
            d = (UInt16)(emulare.OpCode.Extract(instruction , 0x0030) * 2 + 24);
            this.PC = (UInt16)(PC + 1);
        }
        /// <summary>
        /// Does the task that this instruction is made for. For example ADD performs addition.
        /// </summary>
        /// <param name="PC">The PC, which is set based upon the instruction.</param>
        public override void Do(out UInt16 PC)
        {
            // The high byte is saved before the write-back; C and V compare its bit 7 before and
            // after.
            Ri.content = (byte)R[(int)d + 1];

            // The pair is treated as one 16-bit value, with R[d + 1] as the high byte. Example:
            // 0x0100 - 1 = 0x00FF. The UInt16 cast wraps 0x0000 - 1 to 0xFFFF.
            UInt16 temp = (UInt16)((R[d + 1] << 8) + R[d] - K);

            R[d + 1] = (byte)(temp >> 8);
            R[d] = (byte)(temp & 0xFF);

            // Z covers all 16 bits of the result, not only one byte.
            Z = temp == 0 ? true : false;
            // C is set when bit 15 went from 0 to 1, which with K <= 63 happens only when the
            // subtraction wrapped below zero.
            C = (!Ri[7] && Rb[(int)d + 1][7]);
            // V is set when bit 15 went from 1 to 0, meaning a negative value became positive.
            V = (Ri[7] && !Rb[d + 1][7]);
            // N is bit 15 of the 16-bit result.
            N = BitField.Get(temp , 15);
            S = N ^ V;

            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionSBIW();
        }
        public override string GetRepresentation()
        {
            return "SBIW " + (d + 1) + ":" + d + ", " + K;
        }
    };

    /*
     * SBRC
     * };
    */
    internal class InstructionSBRC : Instruction
    {

        private UInt16 b;
        /// <summary>
        /// r comes from bits 8..4, range R0..R31; b comes from bits 2..0.
        /// </summary>
        private UInt16 r;
        private UInt16 PC_T;
        private UInt16 PC_F; // the PC that we will set after this instruction is done


        /// <summary>
        /// Size of the opcode I, belongs to. It's AND'ed with binary input, to feed to Decode()
        /// </summary>
        public override UInt16 DecodeMask
        {
            // The mask includes bit 3, so only encodings with bit 3 clear match.
            get { return 0xFE08; }
        }

        /// <summary>
        /// Binary value, that is used to compare, after applying DecodeMask to input binary.
        ///  1111 110r rrrr 0bbb
        /// </summary>
        public override UInt16 InstructionValue
        {
            get { return 0xFC00; }
        }

        /// <summary>
        /// Initializes this instance along with the opcode parts.
        /// </summary>
        /// <param name="instruction">The instruction as is it in program memory.</param>
        public override void Decode(UInt16 instruction, UInt16 PC)
        {
            var cpu = (ProgramMemory)deviceManager[DeviceManager.Devices.PROGRAMMEMORY];

            r = emulare.OpCode.Extract(instruction , 0x01F0);
            b = emulare.OpCode.Extract(instruction , 0x0007);
            UInt16 nextInstr = cpu[(UInt16)(PC + 1)];

            Instruction nextInstrObj = builder[nextInstr];
            // The skip distance is fixed at decode time from the size of the following
            // instruction, as in SBIC.
            if (nextInstrObj.is32Bit)
            {
                PC_T = (UInt16)(PC + 3);
            }
            else
            {
                PC_T = (UInt16)(PC + 2);
            }

            PC_F = (UInt16)(PC + 1);
        }
        /// <summary>
        /// Does the task that this instruction is made for. For example ADD performs addition.
        /// </summary>
        /// <param name="PC">The PC, which is set based upon the instruction.</param>
        public override void Do(out UInt16 PC)
        {
            // SBRC skips when the register bit is clear.
            if(!BitField.Get(R[r], b))
                PC = PC_T;
            else
                PC = PC_F;
        }
        public override Instruction CreateNew()
        {
            return new InstructionSBRC();
        }
        public override string GetRepresentation()
        {
            return "SBRC R" + r + ", " + b;
        }
    };

    /*
     * SBRS
     * };
    */
    internal class InstructionSBRS : Instruction
    {

        private UInt16 b;
        private UInt16 r;
        private UInt16 PC_T;
        private UInt16 PC_F;


        /// <summary>
        /// Size of the opcode I, belongs to. It's AND'ed with binary input, to feed to Decode()
        /// </summary>
        public override UInt16 DecodeMask
        {
            get { return 0xFE08; }
        }

        /// <summary>
        /// Binary value, that is used to compare, after applying DecodeMask to input binary.
        ///  1111 111r rrrr 0bbb
        /// </summary>
        public override UInt16 InstructionValue
        {
            get { return 0xFE00; }
        }

        /// <summary>
        /// Initializes this instance along with the opcode parts.
        /// </summary>
        /// <param name="instruction">The instruction as is it in program memory.</param>
        public override void Decode(UInt16 instruction, UInt16 PC)
        {
            var cpu = (ProgramMemory)deviceManager[DeviceManager.Devices.PROGRAMMEMORY];

            r = emulare.OpCode.Extract(instruction , 0x01F0);
            b = emulare.OpCode.Extract(instruction , 0x0007);
            UInt16 nextInstr = cpu[(UInt16)(PC + 1)];

            Instruction nextInstrObj = builder[nextInstr];
            // Same skip-distance resolution as SBRC.
            if (nextInstrObj.is32Bit)
            {
                PC_T = (UInt16)(PC + 3);
            }
            else
            {
                PC_T = (UInt16)(PC + 2);
            }

            PC_F = (UInt16)(PC + 1);
        }
        /// <summary>
        /// Does the task that this instruction is made for. For example ADD performs addition.
        /// </summary>
        /// <param name="PC">The PC, which is set based upon the instruction.</param>
        public override void Do(out UInt16 PC)
        {
            // SBRS skips when the register bit is set.
            if (BitField.Get(R[r],b))
                PC = PC_T;
            else
                PC = PC_F;

        }
        public override Instruction CreateNew()
        {
            return new InstructionSBRS();
        }
        public override string GetRepresentation()
        {
            return "SBRS R" + r + ", " + b;
        }
    };

    /*
     * SLEEP
     * };
    */
    internal class InstructionSLEEP : Instruction
    {

        private UInt16 PC;   // the PC that we will set after this instruction is done

        /// <summary>
        /// Size of the opcode I, belongs to. It's AND'ed with binary input, to feed to Decode()
        /// </summary>
        public override UInt16 DecodeMask
        {
            get { return 0xFFFF; }
        }

        /// <summary>
        /// Binary value, that is used to compare, after applying DecodeMask to input binary.
        ///  1001 0101 1000 1000
        /// </summary>
        public override UInt16 InstructionValue
        {
            get { return 0x9588; }
        }

        /// <summary>
        /// Initializes this instance along with the opcode parts.
        /// </summary>
        /// <param name="instruction">The instruction as is it in program memory.</param>
        public override void Decode(UInt16 instruction, UInt16 PC)
        {
            this.PC = (UInt16)(PC + 1);
        }
        /// <summary>
        /// Does the task that this instruction is made for. For example ADD performs addition.
        /// </summary>
        /// <param name="PC">The PC, which is set based upon the instruction.</param>
        public override void Do(out UInt16 PC)
        {
            // Sleep handling is delegated to the device registered under SLEEPMODE. The PC still
            // advances, so execution resumes after SLEEP once that device lets the core continue.
            var sleepMode = (SleepMode)deviceManager[DeviceManager.Devices.SLEEPMODE];
            sleepMode.sleep();
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionSLEEP();
        }
        public override string GetRepresentation()
        {
            return "SLEEP";
        }
    };

    /*
     * SPM
     * };
    */
    internal class InstructionSPM : Instruction
    {

        private UInt16 PC;   // the PC that we will set after this instruction is done

        /// <summary>
        /// Size of the opcode I, belongs to. It's AND'ed with binary input, to feed to Decode()
        /// </summary>
        public override UInt16 DecodeMask
        {
            get { return 0xFFFF; }
        }

        /// <summary>
        /// Binary value, that is used to compare, after applying DecodeMask to input binary.
        ///  1001 0101 1110 1000
        /// </summary>
        public override UInt16 InstructionValue
        {
            get { return 0x95E8; }
        }

        /// <summary>
        /// Initializes this instance along with the opcode parts.
        /// </summary>
        /// <param name="instruction">The instruction as is it in program memory.</param>
        public override void Decode(UInt16 instruction, UInt16 PC)
        {
            this.PC = (UInt16)(PC + 1);
        }
        /// <summary>
        /// Does the task that this instruction is made for. For example ADD performs addition.
        /// </summary>
        /// <param name="PC">The PC, which is set based upon the instruction.</param>
        public override void Do(out UInt16 PC)
        {   // this instruction is not implemented 
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionSPM();
        }
        public override string GetRepresentation()
        {
            return "SPM (not implemented)";
        }
    };

    /*
     * SPM
     * };
    */
    internal class InstructionSPM_2 : Instruction
    {

        private UInt16 PC;   // the PC that we will set after this instruction is done

        /// <summary>
        /// Size of the opcode I, belongs to. It's AND'ed with binary input, to feed to Decode()
        /// </summary>
        public override UInt16 DecodeMask
        {
            get { return 0xFFFF; }
        }

        /// <summary>
        /// Binary value, that is used to compare, after applying DecodeMask to input binary.
        ///  1001 0101 1110 1000
        /// </summary>
        public override UInt16 InstructionValue
        {
            get { return 0x95E8; }
        }

        /// <summary>
        /// Initializes this instance along with the opcode parts.
        /// </summary>
        /// <param name="instruction">The instruction as is it in program memory.</param>
        public override void Decode(UInt16 instruction, UInt16 PC)
        {
            this.PC = (UInt16)(PC + 1);
        }
        /// <summary>
        /// Does the task that this instruction is made for. For example ADD performs addition.
        /// </summary>
        /// <param name="PC">The PC, which is set based upon the instruction.</param>
        public override void Do(out UInt16 PC)
        {   // this instruction is not implemented 
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionSPM_2();
        }
        public override string GetRepresentation()
        {
            return "SPM (not implemented)";
        }
    };

    /*
     * SPM
     * ;
    */
    internal class InstructionSPM_3 : Instruction
    {

        private UInt16 PC;   // the PC that we will set after this instruction is done

        /// <summary>
        /// Size of the opcode I, belongs to. It's AND'ed with binary input, to feed to Decode()
        /// </summary>
        public override UInt16 DecodeMask
        {
            get { return 0xFFFF; }
        }

        /// <summary>
        /// Binary value, that is used to compare, after applying DecodeMask to input binary.
        ///  1001 0101 1111 1000
        /// </summary>
        public override UInt16 InstructionValue
        {
            get { return 0x95F8; }
        }

        /// <summary>
        /// Initializes this instance along with the opcode parts.
        /// </summary>
        /// <param name="instruction">The instruction as is it in program memory.</param>
        public override void Decode(UInt16 instruction, UInt16 PC)
        {
            this.PC = (UInt16)(PC + 1);
        }
        /// <summary>
        /// Does the task that this instruction is made for. For example ADD performs addition.
        /// </summary>
        /// <param name="PC">The PC, which is set based upon the instruction.</param>
        public override void Do(out UInt16 PC)
        {   // this instruction is not implemented
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionSPM_3();
        }
        public override string GetRepresentation()
        {
            return "SPM (not implemented)";
        }
    };

    /*
     * ST
     * X
     * };
    */
    internal class InstructionST_X_1 : Instruction
    {

        private UInt16 r;
        private UInt16 PC;   // the PC that we will set after this instruction is done

        /// <summary>
        /// Size of the opcode I, belongs to. It's AND'ed with binary input, to feed to Decode()
        /// </summary>
        public override UInt16 DecodeMask
        {
            get { return 0xFE0F; }
        }

        /// <summary>
        /// Binary value, that is used to compare, after applying DecodeMask to input binary.
        ///  1001 001r rrrr 1100
        /// </summary>
        public override UInt16 InstructionValue
        {
            get { return 0x920C; }
        }

        /// <summary>
        /// Initializes this instance along with the opcode parts.
        /// </summary>
        /// <param name="instruction">The instruction as is it in program memory.</param>
        public override void Decode(UInt16 instruction, UInt16 PC)
        {
            r = emulare.OpCode.Extract(instruction , 0x01F0);
            this.PC = (UInt16)(PC + 1);
        }
        /// <summary>
        /// Does the task that this instruction is made for. For example ADD performs addition.
        /// </summary>
        /// <param name="PC">The PC, which is set based upon the instruction.</param>
        public override void Do(out UInt16 PC)
        {
            // X is R27:R26 with R27 as the high byte. Example: R27 = 0x01 and R26 = 0x00 address
            // 0x0100.
            UInt16 X = (UInt16)((R[27] << 8) + R[26]);
            // No write-back happens, so X is left unchanged.
            memory[X] = R[r];
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionST_X_1();
        }
        public override string GetRepresentation()
        {
            return "ST X, R" + r;
        }
    };

    /*
     * ST
     * X
     * +
     * };
    */
    internal class InstructionST_X_2 : Instruction
    {

        private UInt16 r;
        private UInt16 PC;   // the PC that we will set after this instruction is done

        /// <summary>
        /// Size of the opcode I, belongs to. It's AND'ed with binary input, to feed to Decode()
        /// </summary>
        public override UInt16 DecodeMask
        {
            get { return 0xFE0F; }
        }

        /// <summary>
        /// Binary value, that is used to compare, after applying DecodeMask to input binary.
        ///  1001 001r rrrr 1101
        /// </summary>
        public override UInt16 InstructionValue
        {
            get { return 0x920D; }
        }

        /// <summary>
        /// Initializes this instance along with the opcode parts.
        /// </summary>
        /// <param name="instruction">The instruction as is it in program memory.</param>
        public override void Decode(UInt16 instruction, UInt16 PC)
        {
            r = emulare.OpCode.Extract(instruction , 0x01F0);
            this.PC = (UInt16)(PC + 1);
        }
        /// <summary>
        /// Does the task that this instruction is made for. For example ADD performs addition.
        /// </summary>
        /// <param name="PC">The PC, which is set based upon the instruction.</param>
        public override void Do(out UInt16 PC)
        {
            UInt16 X = (UInt16)((R[27] << 8) + R[26]);
            // Post-increment: the store uses the old X, then X + 1 is written back. The UInt16
            // wraps 0xFFFF to 0x0000.
            memory[X++] = R[r];
            // Both halves are rewritten, so a carry from R26 into R27 is kept. Example: 0x00FF
            // becomes 0x0100.
            R[26] = (byte)(X & 0xFF);
            R[27] = (byte)(X >> 8);
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionST_X_2();
        }
        public override string GetRepresentation()
        {
            return "ST X+, R" + r;
        }
    };

    /*
     * ST
     * X
     * -
     * };
    */
    internal class InstructionST_X_3 : Instruction
    {

        private UInt16 r;
        private UInt16 PC;   // the PC that we will set after this instruction is done

        /// <summary>
        /// Size of the opcode I, belongs to. It's AND'ed with binary input, to feed to Decode()
        /// </summary>
        public override UInt16 DecodeMask
        {
            get { return 0xFE0F; }
        }

        /// <summary>
        /// Binary value, that is used to compare, after applying DecodeMask to input binary.
        ///  1001 001r rrrr 1110
        /// </summary>
        public override UInt16 InstructionValue
        {
            get { return 0x920E; }
        }

        /// <summary>
        /// Initializes this instance along with the opcode parts.
        /// </summary>
        /// <param name="instruction">The instruction as is it in program memory.</param>
        public override void Decode(UInt16 instruction, UInt16 PC)
        {
            r = emulare.OpCode.Extract(instruction , 0x01F0);
            this.PC = (UInt16)(PC + 1);
        }
        /// <summary>
        /// Does the task that this instruction is made for. For example ADD performs addition.
        /// </summary>
        /// <param name="PC">The PC, which is set based upon the instruction.</param>
        public override void Do(out UInt16 PC)
        {
            UInt16 X = (UInt16)((R[27] << 8) + R[26]);
            // Pre-decrement: X is lowered first and the store goes to the new address, which is
            // then written back.
            memory[--X] = R[r];
            R[26] = (byte)(X & 0xFF);
            R[27] = (byte)(X >> 8);
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionST_X_3();
        }
        public override string GetRepresentation()
        {
            return "ST -X, R" + r;
        }
    };

    /*
     * ST
     * Y
     * };
    */
    internal class InstructionST_Y_1 : Instruction
    {

        private UInt16 r;
        private UInt16 PC;   // the PC that we will set after this instruction is done

        /// <summary>
        /// Size of the opcode I, belongs to. It's AND'ed with binary input, to feed to Decode()
        /// </summary>
        public override UInt16 DecodeMask
        {
            get { return 0xFE0F; }
        }

        /// <summary>
        /// Binary value, that is used to compare, after applying DecodeMask to input binary.
        ///  1000 001r rrrr 1000
        /// </summary>
        public override UInt16 InstructionValue
        {
            get { return 0x8208; }
        }

        /// <summary>
        /// Initializes this instance along with the opcode parts.
        /// </summary>
        /// <param name="instruction">The instruction as is it in program memory.</param>
        public override void Decode(UInt16 instruction, UInt16 PC)
        {
            r = emulare.OpCode.Extract(instruction , 0x01F0);
            this.PC = (UInt16)(PC + 1);
        }
        /// <summary>
        /// Does the task that this instruction is made for. For example ADD performs addition.
        /// </summary>
        /// <param name="PC">The PC, which is set based upon the instruction.</param>
        public override void Do(out UInt16 PC)
        {
            // Y is R29:R28 with R29 as the high byte.
            UInt16 Y = (UInt16)((R[29] << 8) + R[28]);
            memory[Y] = R[r];
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionST_Y_1();
        }
        public override string GetRepresentation()
        {
            return "ST Y, R" + r;
        }
    };

    /*
     * ST
     * Y
     * +
     * };
    */
    internal class InstructionST_Y_2 : Instruction
    {

        private UInt16 r;
        private UInt16 PC;   // the PC that we will set after this instruction is done

        /// <summary>
        /// Size of the opcode I, belongs to. It's AND'ed with binary input, to feed to Decode()
        /// </summary>
        public override UInt16 DecodeMask
        {
            get { return 0xFE0F; }
        }

        /// <summary>
        /// Binary value, that is used to compare, after applying DecodeMask to input binary.
        ///  1001 001r rrrr 1001
        /// </summary>
        public override UInt16 InstructionValue
        {
            get { return 0x9209; }
        }

        /// <summary>
        /// Initializes this instance along with the opcode parts.
        /// </summary>
        /// <param name="instruction">The instruction as is it in program memory.</param>
        public override void Decode(UInt16 instruction, UInt16 PC)
        {
            r = emulare.OpCode.Extract(instruction , 0x01F0);
            this.PC = (UInt16)(PC + 1);
        }
        /// <summary>
        /// Does the task that this instruction is made for. For example ADD performs addition.
        /// </summary>
        /// <param name="PC">The PC, which is set based upon the instruction.</param>
        public override void Do(out UInt16 PC)
        {
            UInt16 Y = (UInt16)((R[29] << 8) + R[28]);
            // Post-increment through Y, with the carry into R29 kept by the full write-back.
            memory[Y++] = R[r];
            R[28] = (byte)(Y & 0xFF);
            R[29] = (byte)(Y >> 8);
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionST_Y_2();
        }
        public override string GetRepresentation()
        {
            return "ST Y+, R" + r;
        }
    };

    /*
     * ST
     * Y
     * -
     * };
    */
    internal class InstructionST_Y_3 : Instruction
    {

        private UInt16 r;
        private UInt16 PC;   // the PC that we will set after this instruction is done

        /// <summary>
        /// Size of the opcode I, belongs to. It's AND'ed with binary input, to feed to Decode()
        /// </summary>
        public override UInt16 DecodeMask
        {
            get { return 0xFE0F; }
        }

        /// <summary>
        /// Binary value, that is used to compare, after applying DecodeMask to input binary.
        ///  1001 001r rrrr 1010
        /// </summary>
        public override UInt16 InstructionValue
        {
            get { return 0x920A; }
        }

        /// <summary>
        /// Initializes this instance along with the opcode parts.
        /// </summary>
        /// <param name="instruction">The instruction as is it in program memory.</param>
        public override void Decode(UInt16 instruction, UInt16 PC)
        {
            r = emulare.OpCode.Extract(instruction , 0x01F0);
            this.PC = (UInt16)(PC + 1);
        }
        /// <summary>
        /// Does the task that this instruction is made for. For example ADD performs addition.
        /// </summary>
        /// <param name="PC">The PC, which is set based upon the instruction.</param>
        public override void Do(out UInt16 PC)
        {
            UInt16 Y = (UInt16)((R[29] << 8) + R[28]);
            // Pre-decrement through Y; the decremented pointer is what is stored back.
            memory[--Y] = R[r];
            R[28] = (byte)(Y & 0xFF);
            R[29] = (byte)(Y >> 8);
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionST_Y_3();
        }
        public override string GetRepresentation()
        {
            return "ST -Y, R" + r;
        }
    };

    /*
     * STD
     * Y
     * };
    */
    internal class InstructionST_Y_4 : Instruction
    {

        private UInt16 r;
        private UInt16 q;
        private UInt16 PC;   // the PC that we will set after this instruction is done

        /// <summary>
        /// Size of the opcode I, belongs to. It's AND'ed with binary input, to feed to Decode()
        /// </summary>
        public override UInt16 DecodeMask
        {
            // The mask leaves the q bits (13, 11, 10, 2..0) out of the comparison, so any
            // displacement matches, with bit 3 set for Y.
            get { return 0xD208; }
        }

        /// <summary>
        /// Binary value, that is used to compare, after applying DecodeMask to input binary.
        ///  10q0 qq1r rrrr 1qqq
        /// </summary>
        public override UInt16 InstructionValue
        {
            get { return 0x8208; }
        }

        /// <summary>
        /// Initializes this instance along with the opcode parts.
        /// </summary>
        /// <param name="instruction">The instruction as is it in program memory.</param>
        public override void Decode(UInt16 instruction, UInt16 PC)
        {
            r = emulare.OpCode.Extract(instruction , 0x01F0);
            // q gathers the displacement from bits 13, 11..10 and 2..0, range 0..63.
            q = emulare.OpCode.Extract(instruction , 0x2c07);
            this.PC = (UInt16)(PC + 1);
        }
        /// <summary>
        /// Does the task that this instruction is made for. For example ADD performs addition.
        /// </summary>
        /// <param name="PC">The PC, which is set based upon the instruction.</param>
        public override void Do(out UInt16 PC)
        {
            // The displacement is added only for this access and Y itself is unchanged. Example: Y
            // = 0x0100 and q = 5 store to 0x0105.
            UInt16 Y = (UInt16)((R[29] << 8) + R[28] + q);
            memory[Y] = R[r];
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionST_Y_4();
        }
        public override string GetRepresentation()
        {
            return "STD Y+" + q + ", R" + r;
        }
    };

    /*
     * ST
     * Z
     * };
    */
    internal class InstructionST_Z_1 : Instruction
    {

        private UInt16 r;
        private UInt16 PC;   // the PC that we will set after this instruction is done

        /// <summary>
        /// Size of the opcode I, belongs to. It's AND'ed with binary input, to feed to Decode()
        /// </summary>
        public override UInt16 DecodeMask
        {
            get { return 0xFE0F; }
        }

        /// <summary>
        /// Binary value, that is used to compare, after applying DecodeMask to input binary.
        ///  1000 001r rrrr 0000
        /// </summary>
        public override UInt16 InstructionValue
        {
            get { return 0x8200; }
        }

        /// <summary>
        /// Initializes this instance along with the opcode parts.
        /// </summary>
        /// <param name="instruction">The instruction as is it in program memory.</param>
        public override void Decode(UInt16 instruction, UInt16 PC)
        {
            r = emulare.OpCode.Extract(instruction , 0x01F0);
            this.PC = (UInt16)(PC + 1);
        }
        /// <summary>
        /// Does the task that this instruction is made for. For example ADD performs addition.
        /// </summary>
        /// <param name="PC">The PC, which is set based upon the instruction.</param>
        public override void Do(out UInt16 PC)
        {
            // A local Z pointer built from R31:R30; it hides the Z flag only inside this method.
            UInt16 Z = (UInt16)((R[31] << 8) + R[30]);
            memory[Z] = R[r];
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionST_Z_1();
        }
        public override string GetRepresentation()
        {
            return "ST Z, R" + r;
        }
    };

    /*
     * ST
     * Z
     * +
     * };
    */
    internal class InstructionST_Z_2 : Instruction
    {

        private UInt16 r;
        private UInt16 PC;   // the PC that we will set after this instruction is done

        /// <summary>
        /// Size of the opcode I, belongs to. It's AND'ed with binary input, to feed to Decode()
        /// </summary>
        public override UInt16 DecodeMask
        {
            get { return 0xFE0F; }
        }

        /// <summary>
        /// Binary value, that is used to compare, after applying DecodeMask to input binary.
        ///  1001 001r rrrr 0001
        /// </summary>
        public override UInt16 InstructionValue
        {
            get { return 0x9201; }
        }

        /// <summary>
        /// Initializes this instance along with the opcode parts.
        /// </summary>
        /// <param name="instruction">The instruction as is it in program memory.</param>
        public override void Decode(UInt16 instruction, UInt16 PC)
        {
            r = emulare.OpCode.Extract(instruction , 0x01F0);
            this.PC = (UInt16)(PC + 1);
        }
        /// <summary>
        /// Does the task that this instruction is made for. For example ADD performs addition.
        /// </summary>
        /// <param name="PC">The PC, which is set based upon the instruction.</param>
        public override void Do(out UInt16 PC)
        {
            UInt16 Z = (UInt16)((R[31] << 8) + R[30]);
            // Post-increment through Z; both halves are written back so the carry reaches R31.
            memory[Z++] = R[r];
            R[30] = (byte)(Z & 0xFF);
            R[31] = (byte)(Z >> 8);
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionST_Z_2();
        }
        public override string GetRepresentation()
        {
            return "ST Z+, R" + r;
        }
    };

    /*
     * ST
     * Z
     * -
     * };
    */
    internal class InstructionST_Z_3 : Instruction
    {

        private UInt16 r;
        private UInt16 PC;   // the PC that we will set after this instruction is done

        /// <summary>
        /// Size of the opcode I, belongs to. It's AND'ed with binary input, to feed to Decode()
        /// </summary>
        public override UInt16 DecodeMask
        {
            get { return 0xFE0F; }
        }

        /// <summary>
        /// Binary value, that is used to compare, after applying DecodeMask to input binary.
        ///  1001 001r rrrr 0010
        /// </summary>
        public override UInt16 InstructionValue
        {
            get { return 0x9202; }
        }

        /// <summary>
        /// Initializes this instance along with the opcode parts.
        /// </summary>
        /// <param name="instruction">The instruction as is it in program memory.</param>
        public override void Decode(UInt16 instruction, UInt16 PC)
        {
            r = emulare.OpCode.Extract(instruction , 0x01F0);
            this.PC = (UInt16)(PC + 1);
        }
        /// <summary>
        /// Does the task that this instruction is made for. For example ADD performs addition.
        /// </summary>
        /// <param name="PC">The PC, which is set based upon the instruction.</param>
        public override void Do(out UInt16 PC)
        {
            UInt16 Z = (UInt16)((R[31] << 8) + R[30]);
            // Pre-decrement through Z; the lowered pointer is stored back into R31:R30.
            memory[--Z] = R[r];
            R[30] = (byte)(Z & 0xFF);
            R[31] = (byte)(Z >> 8);
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionST_Z_3();
        }
        public override string GetRepresentation()
        {
            return "ST -Z, R" + r;
        }
    };

    /*
     * STD
     * Z
     * +q
     * };
    */
    internal class InstructionST_Z_4 : Instruction
    {

        private UInt16 r;
        private UInt16 q;
        private UInt16 PC;   // the PC that we will set after this instruction is done

        /// <summary>
        /// Size of the opcode I, belongs to. It's AND'ed with binary input, to feed to Decode()
        /// </summary>
        public override UInt16 DecodeMask
        {
            // Same displacement mask as STD Y, with bit 3 required clear for Z.
            get { return 0xD208; }
        }

        /// <summary>
        /// Binary value, that is used to compare, after applying DecodeMask to input binary.
        ///  10q0 qq1r rrrr 0qqq
        /// </summary>
        public override UInt16 InstructionValue
        {
            get { return 0x8200; }
        }

        /// <summary>
        /// Initializes this instance along with the opcode parts.
        /// </summary>
        /// <param name="instruction">The instruction as is it in program memory.</param>
        public override void Decode(UInt16 instruction, UInt16 PC)
        {
            r = emulare.OpCode.Extract(instruction , 0x01F0);
            // q gathers bits 13, 11..10 and 2..0, range 0..63.
            q = emulare.OpCode.Extract(instruction , 0x2c07);
            this.PC = (UInt16)(PC + 1);
        }
        /// <summary>
        /// Does the task that this instruction is made for. For example ADD performs addition.
        /// </summary>
        /// <param name="PC">The PC, which is set based upon the instruction.</param>
        public override void Do(out UInt16 PC)
        {
            // Z + q is used only for the address; R31:R30 are left unchanged.
            UInt16 Z = (UInt16)((R[31] << 8) + R[30] + q);
            memory[Z] = R[r];
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionST_Z_4();
        }
        public override string GetRepresentation()
        {
            return "STD Z+" + q + ", R" + r;
        }
    };

    /*
     * STS
     * };
    */
    internal class InstructionSTS : Instruction
    {

        private int d;
        private int k;
        private UInt16 PC;   // the PC that we will set after this instruction is done

        /// <summary>
        /// Size of the opcode I, belongs to. It's AND'ed with binary input, to feed to Decode()
        /// </summary>
        public override UInt16 DecodeMask
        {
            get { return 0xFE0F; }
        }

        /// <summary>
        /// Binary value, that is used to compare, after applying DecodeMask to input binary.
        ///  1001 001d dddd 0000
        /// </summary>
        public override UInt16 InstructionValue
        {
            get { return 0x9200; }
        }

        /// <summary>
        /// Is this instruction size 32 bit as oppossed to usual 16 bit.
        /// </summary>
        public override bool is32Bit
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Initializes this instance along with the opcode parts.
        /// </summary>
        /// <param name="instruction">The instruction as is it in program memory.</param>
        public override void Decode(UInt32 instruction, UInt16 PC)
        {
            // In the 32-bit form the opcode word is in the upper half, so d comes from bits
            // 24..20.
            d = (int)emulare.OpCode.Extract(instruction, 0x01F00000u);
            // The lower half is the second program word and holds the full 16-bit data address.
            k = (int)emulare.OpCode.Extract(instruction, 0x0000FFFFu);
            // STS occupies two words, so the next instruction is at PC + 2. The skip instructions
            // rely on is32Bit to step over it.
            this.PC = (UInt16)(PC + 2);
        }

        /// <summary>
        /// Does the task that this instruction is made for. For example ADD performs addition.
        /// </summary>
        /// <param name="PC">The PC, which is set based upon the instruction.</param>
        public override void Do(out UInt16 PC)
        {
            memory[k] = R[d];
            PC = this.PC;
        }
        public override Instruction CreateNew()
        {
            return new InstructionSTS();
        }
        public override string GetRepresentation()
        {
            return "STS " + k + ", R" + d;
        }
    };
}
