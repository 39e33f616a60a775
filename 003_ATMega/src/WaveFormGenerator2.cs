/*
 * Base for timer 2 waveform modes: subclasses implement Tick over the caller's register bytes,
 * passed by reference, and the helpers read the compare-output mode fields.
 */
using emulare;

namespace ATMega
{
    abstract class WaveFormGenerator2
    {
        public abstract void Tick(byte TCCR2A, ref byte TCCR2B, ref byte TCNT2, byte OCR2A_DB, byte OCR2B_DB, ref byte OCR2A, ref byte OCR2B, ref byte TIFR2, ref PowerLevel OC2A, out bool OC2AChanged, ref PowerLevel OC2B, out bool OC2BChanged);
        protected int GetCompareOutPutMatchA(byte TCCR2A)
        {
            return TCCR2A >> 6;
        }
        protected int GetCompareOutPutMatchB(byte TCCR2A)
        {
            // Bits 5:4; for example, 0b0010_0000 gives 2.
            return (TCCR2A >> 4) & 0b_0000_0011;
        }
    }
}
