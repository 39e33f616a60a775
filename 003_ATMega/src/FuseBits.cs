/*
 * Keeps the three fuse bytes as static fields and reads or writes one fuse at a time by mapping
 * each Bits member to a byte and a bit position within it. A fuse counts as programmed when its
 * bit is 0 and unprogrammed when it is 1, so both methods invert the bit. IsFuseProgrammed is
 * static and ProgramFuse is an instance method, yet both touch the same static bytes, so a write
 * through any instance is seen by every reader.
 */
using emulare;

namespace ATMega
{
    class FuseBits
    {
        /// <summary>
        /// Members are grouped by byte: the first three live in ExtendedFuseByte, the next eight in
        /// HighByte and the last eight in LowByte. Their enum values are not bit positions; the
        /// switches below map each one to the constant of the same name.
        /// </summary>
        public enum Bits { BODLEVEL2, BODLEVEL1, BODLEVEL0, RSTDISBL, DWEN, SPIEN, WDTON, EESAVE, BOOTSZ1, BOOTSZ0, BOOTRST, CKDIV8, CKOUT, SUT1, SUT0, CKSEL3, CKSEL2, CKSEL1, CKSEL0}
        public enum State {PROGRAMMED, UNPROGRAMMED}

        /// <summary>
        /// Bit positions within a fuse byte. The same number recurs across bytes (BODLEVEL0,
        /// BOOTRST and CKSEL0 are all 0), so a position only has meaning together with the byte the
        /// switch picks.
        /// </summary>
        public const int BODLEVEL2 = 2;
        public const int BODLEVEL1 = 1;
        public const int BODLEVEL0 = 0;

        public const int RSTDISBL = 7;
        public const int DWEN = 6;
        public const int SPIEN = 5;
        public const int WDTON = 4;
        public const int EESAVE = 3;
        public const int BOOTSZ1 = 2;
        public const int BOOTSZ0 = 1;
        public const int BOOTRST = 0;

        public const int CKDIV8 = 7;
        public const int CKOUT = 6;
        public const int SUT1 = 5;
        public const int SUT0 = 4;
        public const int CKSEL3 = 3;
        public const int CKSEL2 = 2;
        public const int CKSEL1 = 1;
        public const int CKSEL0 = 0;

        /// <summary>
        /// Starting fuse values. For example, HighByte 0xD9 is binary 11011001: bit 5 (SPIEN) is 0,
        /// so IsFuseProgrammed(Bits.SPIEN) returns true, while bit 7 (RSTDISBL) is 1, so that fuse
        /// reads as unprogrammed.
        /// </summary>
        public static byte ExtendedFuseByte = 0x07;
        public static byte HighByte = 0xD9;
        public static byte LowByte = 0x62;

        public static bool IsFuseProgrammed(Bits fuse)
        {
            switch (fuse)
            {
                case Bits.BODLEVEL2: return !BitField.Get(ExtendedFuseByte, BODLEVEL2);
                case Bits.BODLEVEL1: return !BitField.Get(ExtendedFuseByte, BODLEVEL1);
                case Bits.BODLEVEL0: return !BitField.Get(ExtendedFuseByte, BODLEVEL0);
                case Bits.RSTDISBL: return !BitField.Get(HighByte, RSTDISBL);
                case Bits.DWEN: return !BitField.Get(HighByte, DWEN);
                case Bits.SPIEN: return !BitField.Get(HighByte, SPIEN);
                case Bits.WDTON: return !BitField.Get(HighByte, WDTON);
                case Bits.EESAVE: return !BitField.Get(HighByte, EESAVE);
                case Bits.BOOTSZ1: return !BitField.Get(HighByte, BOOTSZ1);
                case Bits.BOOTSZ0: return !BitField.Get(HighByte, BOOTSZ0);
                case Bits.BOOTRST: return !BitField.Get(HighByte, BOOTRST);
                case Bits.CKDIV8: return !BitField.Get(LowByte, CKDIV8);
                case Bits.CKOUT: return !BitField.Get(LowByte, CKOUT);
                case Bits.SUT1: return !BitField.Get(LowByte, SUT1);
                case Bits.SUT0: return !BitField.Get(LowByte, SUT0);
                case Bits.CKSEL3: return !BitField.Get(LowByte, CKSEL3);
                case Bits.CKSEL2: return !BitField.Get(LowByte, CKSEL2);
                case Bits.CKSEL1: return !BitField.Get(LowByte, CKSEL1);
                case Bits.CKSEL0: return !BitField.Get(LowByte, CKSEL0);
                // Reached only for a value outside the declared Bits members, which is reported as
                // not programmed.
                default: return false;
            }
        }

        public void ProgramFuse(Bits fuse, State state)
        {
            // PROGRAMMED maps to a 0 bit and UNPROGRAMMED to a 1 bit, matching the inversion in
            // IsFuseProgrammed.
            bool bit = state == State.PROGRAMMED ? false : true;
            // There is no default case, so a value outside the declared Bits members leaves all
            // three bytes unchanged.
            switch (fuse)
            {
                case Bits.BODLEVEL2: BitField.Set(ref ExtendedFuseByte, BODLEVEL2, bit); break;
                case Bits.BODLEVEL1: BitField.Set(ref ExtendedFuseByte, BODLEVEL1, bit); break;
                case Bits.BODLEVEL0: BitField.Set(ref ExtendedFuseByte, BODLEVEL0, bit); break;

                case Bits.RSTDISBL: BitField.Set(ref HighByte, RSTDISBL, bit); break;
                case Bits.DWEN: BitField.Set(ref HighByte, DWEN, bit); break;
                case Bits.SPIEN: BitField.Set(ref HighByte, SPIEN, bit); break;
                case Bits.WDTON: BitField.Set(ref HighByte, WDTON, bit); break;
                case Bits.EESAVE: BitField.Set(ref HighByte, EESAVE, bit); break;
                case Bits.BOOTSZ1: BitField.Set(ref HighByte, BOOTSZ1, bit); break;
                case Bits.BOOTSZ0: BitField.Set(ref HighByte, BOOTSZ0, bit); break;
                case Bits.BOOTRST: BitField.Set(ref HighByte, BOOTRST, bit); break;

                case Bits.CKDIV8: BitField.Set(ref LowByte, CKDIV8, bit); break;
                case Bits.CKOUT: BitField.Set(ref LowByte, CKOUT, bit); break;
                case Bits.SUT1: BitField.Set(ref LowByte, SUT1, bit); break;
                case Bits.SUT0: BitField.Set(ref LowByte, SUT0, bit); break;
                case Bits.CKSEL3: BitField.Set(ref LowByte, CKSEL3, bit); break;
                case Bits.CKSEL2: BitField.Set(ref LowByte, CKSEL2, bit); break;
                case Bits.CKSEL1: BitField.Set(ref LowByte, CKSEL1, bit); break;
                case Bits.CKSEL0: BitField.Set(ref LowByte, CKSEL0, bit); break;
            }
        }
    }
}
