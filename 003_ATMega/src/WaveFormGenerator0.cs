/*
 * Advances timer 0 by one tick per Tick call and updates its two output-compare pins, with one
 * subclass per waveform mode. The caller passes the control registers, the counter, the compare
 * registers and the flag register by reference. Each Tick steps the counter, copies the buffered
 * OCR0A_DB and OCR0B_DB into OCR0A and OCR0B at the point its mode allows, and sets bit 0 of TIFR0
 * on that mode's overflow condition. It also reports through OC0AChanged and OC0BChanged whether a
 * pin level was written. Each channel's two-bit compare output mode is read from TCCR0A by the
 * shared helpers in the base class.
 */
using emulare;

namespace ATMega
{
    /// <summary>
    /// Base for the per-mode generators; WafeFormBuilder0 keeps one instance of each and picks one
    /// by mode.
    /// </summary>
    abstract class WaveFormGenerator0
    {
        /// <summary>
        /// Implementations assign both Changed outputs on every call. A flag means a pin was
        /// written this tick, not necessarily that its level differs.
        /// </summary>
        public abstract void Tick(byte TCCR0A, 
                                  ref byte TCCR0B, 
                                  ref byte TCNT0, 
                                  byte OCR0A_DB, byte OCR0B_DB, 
                                  ref byte OCR0A, ref byte OCR0B,
                                  ref byte TIFR0,
                                  ref PowerLevel OC0A, out bool OC0AChanged, 
                                  ref PowerLevel OC0B, out bool OC0BChanged);

        /// <summary>
        /// Takes bits 7 and 6 of TCCR0A as a value from 0 to 3. For example, 0x80 gives 2, which
        /// the subclasses treat as CLEAR.
        /// </summary>
        protected int GetCompareOutPutMatchA(byte TCCR0A)
        {
            return (TCCR0A & 0xC0) >> 6;
        }

        /// <summary>
        /// Same for channel B, from bits 5 and 4. For example, 0x30 gives 3, treated as SET.
        /// </summary>
        protected int GetCompareOutPutMatchB(byte TCCR0A)
        {
            return (TCCR0A & 0x30) >> 4;
        }
    }

    /// <summary>
    /// Normal mode: the counter runs freely from 0 to 0xFF and wraps, and compare matches act on
    /// the pins but not on the count.
    /// </summary>
    class NormalFormGenerator0 : WaveFormGenerator0
    {
        /// <summary>
        /// Member order gives each name the value of the two-bit field (0 DISCONNECTED, 1 TOGGLE, 2
        /// CLEAR, 3 SET), so the casts below line up with the numeric cases used for the forced
        /// compare.
        /// </summary>
        public enum CompareOutputMode { DISCONNECTED, TOGGLE, CLEAR, SET }
        public override void Tick(byte TCCR0A, 
                                  ref byte TCCR0B, 
                                  ref byte TCNT0,
                                  byte OCR0A_DB, byte OCR0B_DB,
                                  ref byte OCR0A, ref byte OCR0B,
                                  ref byte TIFR0,
                                  ref PowerLevel OC0A, out bool OC0AChanged, 
                                  ref PowerLevel OC0B, out bool OC0BChanged)
        {
            // Byte arithmetic wraps 0xFF to 0, which the overflow test below detects.
            TCNT0++;

            if (TCNT0 == 0) // Overflow
                BitField.Set(ref TIFR0, 0); // TOVn

            // In this mode the buffered compare values are copied on every tick before the
            // compare, so a newly written value is used on the same tick.
            OCR0A = OCR0A_DB;
            OCR0B = OCR0B_DB;

            OC0AChanged = OC0BChanged = false;

            // A set bit 7 in TCCR0B forces a compare action on channel A, using the same mode
            // field as a real match. The bit is then cleared, so the force happens only once.
            if (BitField.Get(TCCR0B, 7)) //FOC0A
            {
                switch (GetCompareOutPutMatchA(TCCR0A))
                {
                    case 1: if (OC0A == PowerLevel.LOW) { OC0AChanged = true; OC0A = PowerLevel.HIGH; }
                            else if (OC0A == PowerLevel.HIGH) { OC0AChanged = true; OC0A = PowerLevel.LOW; }
                            break;
                    case 2: OC0A = PowerLevel.LOW; OC0AChanged = true; break;
                    case 3: OC0A = PowerLevel.HIGH; OC0AChanged = true; break;
                }
                BitField.Clear(ref TCCR0B, 7);
            }

            if (BitField.Get(TCCR0B, 6)) //FOC0B
            {
                switch (GetCompareOutPutMatchB(TCCR0A))
                {
                    case 1: if (OC0B == PowerLevel.LOW) { OC0BChanged = true; OC0B = PowerLevel.HIGH; }
                            else if (OC0B == PowerLevel.HIGH) { OC0BChanged = true; OC0B = PowerLevel.LOW; }
                            break;
                    case 2: OC0B = PowerLevel.LOW; OC0BChanged = true; break;
                    case 3: OC0B = PowerLevel.HIGH; OC0BChanged = true; break;
                }
                BitField.Clear(ref TCCR0B, 6);
            }

            // A forced action and a real match can both run on one tick. The match runs second, so
            // its level wins and the flag stays true.
            if (TCNT0 == OCR0A)
            {
                switch ((CompareOutputMode)GetCompareOutPutMatchA(TCCR0A))
                {
                    case CompareOutputMode.DISCONNECTED: break;
                    case CompareOutputMode.TOGGLE: if (OC0A == PowerLevel.HIGH) OC0A = PowerLevel.LOW;
                                                   else if (OC0A == PowerLevel.LOW) OC0A = PowerLevel.HIGH;
                                                   OC0AChanged = true;
                                                   break;
                    case CompareOutputMode.CLEAR: OC0A = PowerLevel.LOW; OC0AChanged = true; break;
                    case CompareOutputMode.SET: OC0A = PowerLevel.HIGH; OC0AChanged = true; break;
                }
            }

            if (TCNT0 == OCR0B)
            {
                switch ((CompareOutputMode)GetCompareOutPutMatchB(TCCR0A))
                {
                    case CompareOutputMode.DISCONNECTED: break;
                    case CompareOutputMode.TOGGLE: if (OC0B == PowerLevel.HIGH) OC0B = PowerLevel.LOW;
                                                   else if (OC0B == PowerLevel.LOW) OC0B = PowerLevel.HIGH;
                                                   OC0BChanged = true;
                                                   break;
                    case CompareOutputMode.CLEAR: OC0B = PowerLevel.LOW; OC0BChanged = true; break;
                    case CompareOutputMode.SET: OC0B = PowerLevel.HIGH; OC0BChanged = true; break;
                }
            }
        }
    }

    /// <summary>
    /// CTC mode: the counter clears to 0 on the tick after it equals OCR0A, instead of running on
    /// to 0xFF. With OCR0A at 3 the count goes 0, 1, 2, 3, 0, so a period is OCR0A plus one ticks.
    /// </summary>
    class CTCFormGenerator0 : WaveFormGenerator0
    {
        public enum CompareOutputMode { DISCONNECTED, TOGGLE, CLEAR, SET }
        public override void Tick(byte TCCR0A,
                                  ref byte TCCR0B, 
                                  ref byte TCNT0,
                                  byte OCR0A_DB, byte OCR0B_DB,
                                  ref byte OCR0A, ref byte OCR0B,
                                  ref byte TIFR0,
                                  ref PowerLevel OC0A, out bool OC0AChanged, 
                                  ref PowerLevel OC0B, out bool OC0BChanged)
        {
            // Compared against the OCR0A value left from the previous tick, before the buffered
            // value is copied in below.
            // TOV is set only when the counter goes from MAX to 0.
            if (TCNT0 == 0xFF)
                BitField.Set(ref TIFR0, 0); //TOVn
            if (TCNT0 == OCR0A)
            {
                TCNT0 = 0;
            }
            else
            {
                TCNT0++;
            }

            // Buffered values are copied on every tick, after the clear check, so a new OCR0A sets
            // the wrap point from the next tick on.
            OCR0A = OCR0A_DB;
            OCR0B = OCR0B_DB;

            OC0AChanged = OC0BChanged = false;

            // Force handling is the same as in normal mode: act once per set bit, then clear the
            // bit.
            if (BitField.Get(TCCR0B, 7)) //FOC0A
            {
                switch (GetCompareOutPutMatchA(TCCR0A))
                {
                    case 1: if (OC0A == PowerLevel.LOW) { OC0AChanged = true; OC0A = PowerLevel.HIGH; }
                            else if (OC0A == PowerLevel.HIGH) { OC0AChanged = true; OC0A = PowerLevel.LOW; }
                            break;
                    case 2: OC0A = PowerLevel.LOW; OC0AChanged = true; break;
                    case 3: OC0A = PowerLevel.HIGH; OC0AChanged = true; break;
                }
                BitField.Clear(ref TCCR0B, 7);
            }

            if (BitField.Get(TCCR0B, 6)) //FOC0B
            {
                switch (GetCompareOutPutMatchB(TCCR0A))
                {
                    case 1: if (OC0B == PowerLevel.LOW) { OC0BChanged = true; OC0B = PowerLevel.HIGH; }
                            else if (OC0B == PowerLevel.HIGH) { OC0BChanged = true; OC0B = PowerLevel.LOW; }
                            break;
                    case 2: OC0B = PowerLevel.LOW; OC0BChanged = true; break;
                    case 3: OC0B = PowerLevel.HIGH; OC0BChanged = true; break;
                }
                BitField.Clear(ref TCCR0B, 6);
            }

            // Each channel acts on a match with its own compare register.
            if (TCNT0 == OCR0A)
            {
                // Because the count clears on the tick after reaching OCR0A, channel A matches
                // once per period. With both values steady, channel B matches only if OCR0B is not
                // above OCR0A.
                switch ((CompareOutputMode)GetCompareOutPutMatchA(TCCR0A))
                {
                    case CompareOutputMode.DISCONNECTED: break;
                    case CompareOutputMode.TOGGLE: if (OC0A == PowerLevel.HIGH) OC0A = PowerLevel.LOW;
                                                   else if (OC0A == PowerLevel.LOW) OC0A = PowerLevel.HIGH;
                                                   OC0AChanged = true;
                                                   break;
                    case CompareOutputMode.CLEAR: OC0A = PowerLevel.LOW; OC0AChanged = true; break;
                    case CompareOutputMode.SET: OC0A = PowerLevel.HIGH; OC0AChanged = true; break;
                }
            }
            if (TCNT0 == OCR0B)
            {
                switch ((CompareOutputMode)GetCompareOutPutMatchB(TCCR0A))
                {
                    case CompareOutputMode.DISCONNECTED: break;
                    case CompareOutputMode.TOGGLE: if (OC0B == PowerLevel.HIGH) OC0B = PowerLevel.LOW;
                                                   else if (OC0B == PowerLevel.LOW) OC0B = PowerLevel.HIGH;
                                                   OC0BChanged = true;
                                                   break;
                    case CompareOutputMode.CLEAR: OC0B = PowerLevel.LOW; OC0BChanged = true; break;
                    case CompareOutputMode.SET: OC0B = PowerLevel.HIGH; OC0BChanged = true; break;
                }
            }
        }
    }

    /// <summary>
    /// Fast PWM: the counter runs up from 0 to top and restarts at 0, writing each pin once at 0
    /// and once at its compare match. Buffered compare values are loaded only when the counter is
    /// at 0 or at top.
    /// </summary>
    class FastPWMGenerator0 : WaveFormGenerator0
    {
        /// <summary>
        /// False makes top 0xFF. True makes top the current OCR0A and enables toggling of pin A on
        /// its match.
        /// </summary>
        private bool useRegister;

        public FastPWMGenerator0(bool useRegister)
        {
            this.useRegister = useRegister;
        }

        public enum CompareOutputMode { DISCONNECTED, TOGGLE, CLEAR, SET }
        public override void Tick(byte TCCR0A,              ref byte TCCR0B, 
                                  ref byte TCNT0,
                                  byte OCR0A_DB, byte OCR0B_DB,
                                  ref byte OCR0A, ref byte OCR0B,
                                  ref byte TIFR0,
                                  ref PowerLevel OC0A, out bool OC0AChanged, 
                                  ref PowerLevel OC0B, out bool OC0BChanged)
        {
            // Loads the buffers while the counter sits at 0, before it steps to 1.
            if (TCNT0 == 0)
            {
                OCR0A = OCR0A_DB;
                OCR0B = OCR0B_DB;
            }

            byte top;
            // With useRegister true, top is read from OCR0A before the reload below, so the value
            // in effect when the counter got here decides the wrap.
            if (useRegister == true) top = OCR0A; else top = 0xFF;

            // Reaching top restarts the count on this same tick and loads the buffers, so the new
            // OCR0A and OCR0B apply for the whole next period.
            if (TCNT0 == top)
            {
                TCNT0 = 0;
                OCR0A = OCR0A_DB;
                OCR0B = OCR0B_DB;
            }
            else
            {
                TCNT0++;
            }
            
            

            OC0AChanged = OC0BChanged = false;

            // At 0, CLEAR mode drives the pin HIGH and SET drives it LOW, the opposite of what
            // they do on a match. Example with top 0xFF, OCR0A 64 and mode CLEAR: pin A goes HIGH
            // at 0 and LOW at 64, so it is high for 64 of every 256 ticks.
            if (TCNT0 == 0)
            {
                switch ((CompareOutputMode)GetCompareOutPutMatchA(TCCR0A))
                {
                    case CompareOutputMode.CLEAR: OC0A = PowerLevel.HIGH;
                                                  OC0AChanged = true;
                                                  break;
                    case CompareOutputMode.SET:   OC0A = PowerLevel.LOW;
                                                  OC0AChanged = true;
                                                  break;
                }

                switch ((CompareOutputMode)GetCompareOutPutMatchB(TCCR0A))
                {
                    case CompareOutputMode.CLEAR: OC0B = PowerLevel.HIGH;
                                                  OC0BChanged = true;
                                                  break;
                    case CompareOutputMode.SET:   OC0B = PowerLevel.LOW;
                                                  OC0BChanged = true;
                                                  break;
                }
            }

            // Runs after the step at 0, so if OCR0A is 0 the match level overrides the one just
            // written. TOGGLE acts only when top comes from OCR0A, where the match falls on top;
            // with top 0xFF, mode 1 leaves the pin alone.
            if (TCNT0 == OCR0A)
            {
                switch ((CompareOutputMode)GetCompareOutPutMatchA(TCCR0A))
                {
                    case CompareOutputMode.TOGGLE: if (useRegister)
                                                   { 
                                                       if (OC0A == PowerLevel.HIGH) OC0A = PowerLevel.LOW; 
                                                       else if (OC0A == PowerLevel.LOW) OC0A = PowerLevel.HIGH;
                                                       OC0AChanged = true;
                                                   }
                                                   break;
                    case CompareOutputMode.CLEAR: OC0A = PowerLevel.LOW; OC0AChanged = true; break;
                    case CompareOutputMode.SET: OC0A = PowerLevel.HIGH; OC0AChanged = true; break;
                }
            }

            // Channel B has no TOGGLE case, so mode 1 leaves pin B untouched in this mode.
            if (TCNT0 == OCR0B)
            {
                switch ((CompareOutputMode)GetCompareOutPutMatchB(TCCR0A))
                {
                    case CompareOutputMode.CLEAR: OC0B = PowerLevel.LOW; OC0BChanged = true; break;
                    case CompareOutputMode.SET: OC0B = PowerLevel.HIGH; OC0BChanged = true; break;
                }
            }

            // The overflow flag is raised when the counter arrives at top, one tick before it
            // restarts at 0.
            if (TCNT0 == top)
                BitField.Set(ref TIFR0, 0); //TOVn
        }
    }

    /// <summary>
    /// Phase-correct PWM: the counter climbs from 0 to top and then counts back down. Each compare
    /// match drives the pin one way going up and the other way going down. Buffered compare values
    /// load only at top.
    /// </summary>
    class PhaseCorrectPWM0 : WaveFormGenerator0
    {
        private bool useRegister = false;
        
        private enum Direction { UP, DOWN }
        /// <summary>
        /// Direction persists between ticks and between periods. It is the only state that tells
        /// rising from falling while the counter is between 0 and top.
        /// </summary>
        private Direction direction = Direction.UP;

        public PhaseCorrectPWM0(bool useRegister)
        {
            this.useRegister = useRegister;
        }

        public enum CompareOutputMode { DISCONNECTED, TOGGLE, CLEAR, SET }
        public override void Tick(byte TCCR0A, 
                                  ref byte TCCR0B, 
                                  ref byte TCNT0,
                                  byte OCR0A_DB, byte OCR0B_DB,
                                  ref byte OCR0A, ref byte OCR0B,
                                  ref byte TIFR0,
                                  ref PowerLevel OC0A, out bool OC0AChanged,
                                  ref PowerLevel OC0B, out bool OC0BChanged)
        {
            byte top;
            if (useRegister == true) top = OCR0A; else top = 0xFF;

            // At top, turn and step down on this same tick, so top is held for a single tick. A
            // top of 0 holds the counter at 0.
            if (TCNT0 == top)
            {
                direction = Direction.DOWN;
                if (top != 0)
                    TCNT0--;
                
                // The buffers load after top was read, so the compare below and the next top
                // already use the new values.
                OCR0A = OCR0A_DB;
                OCR0B = OCR0B_DB;
            }
            else if (TCNT0 == 0)
            {
                // At 0 the counter turns upward and steps to 1 on this same tick, so 0 is held for
                // a single tick, as top is.
                direction = Direction.UP;
                TCNT0++;
            }
            else
            {
                if (direction == Direction.UP) TCNT0++;
                else TCNT0--;
            }

            OC0AChanged = OC0BChanged = false;

            // Matching uses the direction after the step above. Example with top 0xFF, OCR0A 100
            // and mode CLEAR: rising to 100 drives pin A LOW and falling back to 100 drives it
            // HIGH. The pin then stays high from that downward 100 through 0 and back up to 99.
            if (TCNT0 == OCR0A)
            {
                switch((CompareOutputMode)GetCompareOutPutMatchA(TCCR0A))
                {
                    // TOGGLE acts only when top comes from OCR0A.
                    case CompareOutputMode.TOGGLE: if (useRegister)
                                                   {
                                                       if (OC0A == PowerLevel.HIGH) OC0A = PowerLevel.LOW;
                                                       else if (OC0A == PowerLevel.LOW) OC0A = PowerLevel.HIGH;
                                                       OC0AChanged = true;
                                                   }
                                                   break;
                    case CompareOutputMode.CLEAR: if (direction == Direction.UP) OC0A = PowerLevel.LOW;
                                                  else OC0A = PowerLevel.HIGH;
                                                  OC0AChanged = true;
                                                  break;
                    case CompareOutputMode.SET:   if (direction == Direction.UP) OC0A = PowerLevel.HIGH;
                                                  else OC0A = PowerLevel.LOW;
                                                  OC0AChanged = true;
                                                  break;
                }
            }

            // As in fast PWM, channel B has no TOGGLE case.
            if (TCNT0 == OCR0B)
            {
                switch ((CompareOutputMode)GetCompareOutPutMatchB(TCCR0A))
                {
                    case CompareOutputMode.CLEAR: if (direction == Direction.UP) OC0B = PowerLevel.LOW;
                                                  else OC0B = PowerLevel.HIGH;
                                                  OC0BChanged = true;
                                                  break;
                    case CompareOutputMode.SET:   if (direction == Direction.UP) OC0B = PowerLevel.HIGH;
                                                  else OC0B = PowerLevel.LOW;
                                                  OC0BChanged = true;
                                                  break;
                }
            }

            // The overflow flag is raised when the counter arrives at 0, which happens once per
            // full up-and-down cycle, or on every tick when top is 0.
            if (TCNT0 == 0)
                BitField.Set(ref TIFR0, 0); //TOVn
        }
    }
}
