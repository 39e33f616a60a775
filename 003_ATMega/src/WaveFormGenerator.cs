/*
 * Steps timer 1's 16-bit counter by one count per call, with one generator class per waveform mode
 * family. The caller passes the timer registers and both compare-output pin levels by reference.
 * Tick then moves TCNT, loads OCR1A and OCR1B from their buffered _DB values, sets TOV1 (bit 0)
 * and ICF1 (bit 5) in TIFR1, and reports through OC1AChanged and OC1BChanged whether each pin was
 * driven. The normal and CTC generators also act on the force-compare strobes, bits 7 and 6 of
 * TCCR1C. The two dual-slope generators keep their counting direction in an instance field, so one
 * instance must serve consecutive ticks of the timer. TOP is a fixed 8-, 9- or 10-bit value, ICR1
 * or OCR1A, depending on the mode reported by TimerClock1.GetWFGMode.
 */
using System;

namespace ATMega
{
    /// <summary>
    /// Base of the mode generators; its helpers decode the two compare-output fields of TCCR1A that
    /// every subclass switches on.
    /// </summary>
    abstract class WaveFormGenerator1
    {
        /// <summary>
        /// TCCR1C, TCNT, OCR1A, OCR1B, TIFR1 and the pin levels are ref, so changes go straight
        /// back into the caller's state; the two change flags are out and must be set on every
        /// call.
        /// </summary>
        public abstract void Tick(byte TCCR1A, byte TCCR1B, ref byte TCCR1C, ref UInt16 TCNT, UInt16 ICR1, UInt16 OCR1A_DB, UInt16 OCR1B_DB, ref UInt16 OCR1A, ref UInt16 OCR1B, ref byte TIFR1, ref emulare.PowerLevel OC1A, out bool OC1AChanged, ref emulare.PowerLevel OC1B, out bool OC1BChanged);

        /// <summary>
        /// The top two bits of TCCR1A, giving 0 to 3. For TCCR1A = 0xA0 this is 2, and the B helper
        /// gives (0xA0 &gt;&gt; 4) &amp; 3 = 2.
        /// </summary>
        protected int GetCompareOutPutMatchA(byte TCCR1A) { return (TCCR1A >> 6); }
        protected int GetCompareOutPutMatchB(byte TCCR1A) { return ((TCCR1A >> 4) & 0x3); }
    }

    class NormalFormGenerator1 : WaveFormGenerator1
    {

        /// <summary>
        /// Numbering of a two-bit compare-output field as the switches below read it; each
        /// generator repeats the same values.
        /// </summary>
        public enum CompareOutputMode : int
        {
            DISCONNECTED = 0,
            TOGGLE = 1,
            CLEAR = 2,
            SET = 3
        }

        public override void Tick(byte TCCR1A, byte TCCR1B, ref byte TCCR1C, ref UInt16 TCNT, UInt16 ICR1, UInt16 OCR1A_DB, UInt16 OCR1B_DB, ref UInt16 OCR1A, ref UInt16 OCR1B, ref byte TIFR1, ref emulare.PowerLevel OC1A, out bool OC1AChanged, ref emulare.PowerLevel OC1B, out bool OC1BChanged)
        {
            // The counter runs the full 16-bit range: incrementing 0xFFFF gives 0, and that is the
            // tick that sets TOV1 below.
            TCNT++;

            // Compare registers follow their buffers on every tick, so a new OCR1A or OCR1B takes
            // effect at once in this mode.
            OCR1A = OCR1A_DB;
            OCR1B = OCR1B_DB;

            if (TCNT == 0)
                emulare.BitField.Set(ref TIFR1, 0); // TOV1

            OC1AChanged = OC1BChanged = false;

            // A forced compare applies the channel's compare action without a match, then clears
            // its strobe bit so it acts once per write. It runs before the match check, so if TCNT
            // also equals OCR1A on this tick the pin can change twice.
            if (emulare.BitField.Get(TCCR1C, 7)) // FOC1A
            {
                switch (GetCompareOutPutMatchA(TCCR1A))
                {
                    case 1:                             // Toggle
                        // A forced toggle reports a change only when the level was High or Low;
                        // any other PowerLevel is left untouched.
                        if (OC1A == emulare.PowerLevel.High)
                        {
                            OC1AChanged = true;
                            OC1A = emulare.PowerLevel.Low;
                        }
                        else if(OC1A == emulare.PowerLevel.Low)
                        {
                            OC1AChanged = true;
                            OC1A = emulare.PowerLevel.High;
                        }
                        break;
                    case 2:                             // Clear
                        OC1A = emulare.PowerLevel.Low;
                        OC1AChanged = true;
                        break;
                    case 3:                             // Set
                        OC1A = emulare.PowerLevel.High;
                        OC1AChanged = true;
                        break;
                    default:
                        break;
                }

                emulare.BitField.Clear(ref TCCR1C, 7);
            }

            if (emulare.BitField.Get(TCCR1C, 6)) // FOC1B
            {
                switch (GetCompareOutPutMatchB(TCCR1A))
                {
                    case 1:                             // Toggle
                        if (OC1B == emulare.PowerLevel.Low)
                        {
                            OC1BChanged = true;
                            OC1B = emulare.PowerLevel.High;
                        }
                        else if(OC1B == emulare.PowerLevel.High)
                        {
                            OC1BChanged = true;
                            OC1B = emulare.PowerLevel.Low;
                        }
                        break;
                    case 2:                             // Clear
                        OC1B = emulare.PowerLevel.Low;
                        OC1BChanged = true;
                        break;
                    case 3:                             // Set
                        OC1B = emulare.PowerLevel.High;
                        OC1BChanged = true;
                        break;
                }

                emulare.BitField.Clear(ref TCCR1C, 6);
            }

            // The match is tested on the incremented value. With OCR1A = 10, the action happens on
            // the tick that moves TCNT from 9 to 10.
            if (TCNT == OCR1A)
            {
                switch ((CompareOutputMode)GetCompareOutPutMatchA(TCCR1A))
                {
                    case CompareOutputMode.DISCONNECTED:
                        break;
                    case CompareOutputMode.TOGGLE:
                        if (OC1A == emulare.PowerLevel.High)
                            OC1A = emulare.PowerLevel.Low;
                        else if (OC1A == emulare.PowerLevel.Low)
                            OC1A = emulare.PowerLevel.High;
                        // In the match path the change flag is set even when the level was neither
                        // High nor Low.
                        OC1AChanged = true;
                        break;
                    case CompareOutputMode.CLEAR:
                        OC1A = emulare.PowerLevel.Low;
                        OC1AChanged = true;
                        break;
                    case CompareOutputMode.SET:
                        OC1A = emulare.PowerLevel.High;
                        OC1AChanged = true;
                        break;
                }
            }

            if (TCNT == OCR1B)
            {
                switch ((CompareOutputMode)GetCompareOutPutMatchB(TCCR1A))
                {
                    case CompareOutputMode.DISCONNECTED:
                        break;
                    case CompareOutputMode.TOGGLE:
                        if (OC1B == emulare.PowerLevel.High)
                            OC1B = emulare.PowerLevel.Low;
                        else if (OC1B == emulare.PowerLevel.Low)
                            OC1B = emulare.PowerLevel.High;
                        OC1BChanged = true;
                        break;
                    case CompareOutputMode.CLEAR:
                        OC1B = emulare.PowerLevel.Low;
                        OC1BChanged = true;
                        break;
                    case CompareOutputMode.SET:
                        OC1B = emulare.PowerLevel.High;
                        OC1BChanged = true;
                        break;
                }
            }
        }
    }

    class CTCFormGenerator1 : WaveFormGenerator1
    {
        public enum CompareOutputMode : int
        {
            DISCONNECTED = 0,
            TOGGLE = 1,
            CLEAR = 2,
            SET = 3
        }

        public override void Tick(byte TCCR1A, byte TCCR1B, ref byte TCCR1C, ref UInt16 TCNT, UInt16 ICR1, UInt16 OCR1A_DB, UInt16 OCR1B_DB, ref UInt16 OCR1A, ref UInt16 OCR1B, ref byte TIFR1, ref emulare.PowerLevel OC1A, out bool OC1AChanged, ref emulare.PowerLevel OC1B, out bool OC1BChanged)
        {
            // Compare registers are refreshed every tick, so in the OCR1A-as-TOP variant a new
            // OCR1A becomes TOP immediately.
            OCR1A = OCR1A_DB;
            OCR1B = OCR1B_DB;

            UInt16 TOP;
            // Bit 4 of TCCR1B selects ICR1 as TOP; otherwise the just-loaded OCR1A is TOP.
            bool bCTC_ICR = emulare.BitField.Get(TCCR1B, 4);
            if (bCTC_ICR)
                TOP = ICR1;
            else
                TOP = OCR1A;

            // Reaching TOP takes one tick and returning to 0 takes the next, so a period is TOP+1
            // ticks. For example, with TOP = 3 the counter runs 0,1,2,3,0. TOV1 is set only when
            // the counter goes from MAX to 0.
            if (TCNT == 0xFFFF)
                emulare.BitField.Set(ref TIFR1, 0); // TOV1
            // If TOP is lowered below the current count, the counter runs on to 0xFFFF and wraps
            // to 0 rather than clearing, setting TOV1 on the way.
            if (TCNT == TOP)
            {
                TCNT = 0;
            }
            else
            {
                TCNT++;
                // Only the ICR1 variant raises ICF1 on arrival at TOP; with OCR1A as TOP this step
                // sets no flag.
                if (TCNT == TOP)
                {
                    if (bCTC_ICR)
                        emulare.BitField.Set(ref TIFR1, 5); // ICF1
                }
            }

            OC1AChanged = OC1BChanged = false;

            // Forced compares work as in the normal generator, after the count has been stepped
            // for this tick.
            if (emulare.BitField.Get(TCCR1C, 7)) // FOC1A
            {
                switch (GetCompareOutPutMatchA(TCCR1A))
                {
                    case 1:                             // Toggle
                        if (OC1A == emulare.PowerLevel.High)
                        {
                            OC1AChanged = true;
                            OC1A = emulare.PowerLevel.Low;
                        }
                        else if(OC1A == emulare.PowerLevel.Low)
                        {
                            OC1AChanged = true;
                            OC1A = emulare.PowerLevel.High;
                        }
                        break;
                    case 2:                             // Clear
                        OC1A = emulare.PowerLevel.Low;
                        OC1AChanged = true;
                        break;
                    case 3:                             // Set
                        OC1A = emulare.PowerLevel.High;
                        OC1AChanged = true;
                        break;
                    default:
                        break;
                }

                emulare.BitField.Clear(ref TCCR1C, 7);
            }

            if (emulare.BitField.Get(TCCR1C, 6)) // FOC1B
            {
                switch (GetCompareOutPutMatchB(TCCR1A))
                {
                    case 1:                             // Toggle
                        if (OC1B == emulare.PowerLevel.Low)
                        {
                            OC1BChanged = true;
                            OC1B = emulare.PowerLevel.High;
                        }
                        else if(OC1B == emulare.PowerLevel.High)
                        {
                            OC1BChanged = true;
                            OC1B = emulare.PowerLevel.Low;
                        }
                        break;
                    case 2:                             // Clear
                        OC1B = emulare.PowerLevel.Low;
                        OC1BChanged = true;
                        break;
                    case 3:                             // Set
                        OC1B = emulare.PowerLevel.High;
                        OC1BChanged = true;
                        break;
                }

                emulare.BitField.Clear(ref TCCR1C, 6);
            }

            // Each channel acts on a match with its own compare register, whichever register is
            // TOP.
            if (TCNT == OCR1A)
            {
                switch ((CompareOutputMode)GetCompareOutPutMatchA(TCCR1A))
                {
                    case CompareOutputMode.DISCONNECTED:
                        break;
                    case CompareOutputMode.TOGGLE:
                        if (OC1A == emulare.PowerLevel.High)
                            OC1A = emulare.PowerLevel.Low;
                        else if (OC1A == emulare.PowerLevel.Low)
                            OC1A = emulare.PowerLevel.High;
                        OC1AChanged = true;
                        break;
                    case CompareOutputMode.CLEAR:
                        OC1A = emulare.PowerLevel.Low;
                        OC1AChanged = true;
                        break;
                    case CompareOutputMode.SET:
                        OC1A = emulare.PowerLevel.High;
                        OC1AChanged = true;
                        break;
                }
            }
            if (TCNT == OCR1B)
            {
                switch ((CompareOutputMode)GetCompareOutPutMatchB(TCCR1A))
                {
                    case CompareOutputMode.DISCONNECTED:
                        break;
                    case CompareOutputMode.TOGGLE:
                        if (OC1B == emulare.PowerLevel.High)
                            OC1B = emulare.PowerLevel.Low;
                        else if (OC1B == emulare.PowerLevel.Low)
                            OC1B = emulare.PowerLevel.High;
                        OC1BChanged = true;
                        break;
                    case CompareOutputMode.CLEAR:
                        OC1B = emulare.PowerLevel.Low;
                        OC1BChanged = true;
                        break;
                    case CompareOutputMode.SET:
                        OC1B = emulare.PowerLevel.High;
                        OC1BChanged = true;
                        break;
                }
            }
        }
    }

    class FastPWMFormGenerator1 : WaveFormGenerator1
    {
        public enum CompareOutputMode : int
        {
            DISCONNECTED = 0,
            TOGGLE = 1,
            CLEAR = 2,
            SET = 3
        }

        public override void Tick(byte TCCR1A, byte TCCR1B, ref byte TCCR1C, ref UInt16 TCNT, UInt16 ICR1, UInt16 OCR1A_DB, UInt16 OCR1B_DB, ref UInt16 OCR1A, ref UInt16 OCR1B, ref byte TIFR1, ref emulare.PowerLevel OC1A, out bool OC1AChanged, ref emulare.PowerLevel OC1B, out bool OC1BChanged)
        {
            // TOP stays 0 if the mode is none of the five fast-PWM modes, which holds TCNT at 0
            // once it reaches 0.
            UInt16 TOP = 0;
            // The reload at BOTTOM happens before TOP is chosen, so FAST_PWM_OCR uses the new
            // OCR1A as TOP for the coming cycle.
            if (TCNT == 0)
            {
                OCR1A = OCR1A_DB;
                OCR1B = OCR1B_DB;
            }

            TimerClock1.WGMode wfgm = TimerClock1.GetWFGMode(TCCR1A, TCCR1B);
            switch (wfgm)
            {
                case TimerClock1.WGMode.FAST_PWM_8Bit:
                    TOP = 0x00FF;
                    // In the fixed-resolution modes the compare values are cut to the counter
                    // width, so a match can fall within 0 to TOP. For example, OCR1A = 0x1234
                    // becomes 0x34 in 8-bit mode.
                    OCR1A &= 0x00FF;
                    OCR1B &= 0x00FF;
                    break;
                case TimerClock1.WGMode.FAST_PWM_9Bit:
                    TOP = 0x01FF;
                    OCR1A &= 0x01FF;
                    OCR1B &= 0x01FF;
                    break;
                case TimerClock1.WGMode.FAST_PWM_10Bit:
                    TOP = 0x03FF;
                    OCR1A &= 0x03FF;
                    OCR1B &= 0x03FF;
                    break;
                case TimerClock1.WGMode.FAST_PWM_ICR:
                    TOP = ICR1;
                    break;
                case TimerClock1.WGMode.FAST_PWM_OCR:
                    TOP = OCR1A;
                    break;
            }

            // Going from TOP back to 0 takes a tick of its own, so a cycle is TOP + 1 ticks: 256
            // in 8-bit mode. The buffered compare values are loaded on that wrap.
            if (TCNT == TOP)
            {
                TCNT = 0;
                OCR1A = OCR1A_DB;
                OCR1B = OCR1B_DB;
            }
            else
            {
                TCNT++;
                if (TCNT == TOP)
                {
                    // TOV1 is raised on arrival at TOP rather than on the wrap to 0; in the ICR1
                    // mode ICF1 is raised with it.
                    emulare.BitField.Set(ref TIFR1, 0);     // TOV1
                    if (TimerClock1.GetWFGMode(TCCR1A, TCCR1B) == TimerClock1.WGMode.FAST_PWM_ICR)
                        emulare.BitField.Set(ref TIFR1, 5); // ICF1
                }
            }

            OC1AChanged = OC1BChanged = false;

            // At BOTTOM each pin takes the level opposite to its compare action: mode 2 (CLEAR)
            // drives High and mode 3 (SET) drives Low. Toggle and disconnected leave the pin alone
            // here.
            if (TCNT == 0)
            {
                switch ((CompareOutputMode)GetCompareOutPutMatchA(TCCR1A))
                {
                    case CompareOutputMode.CLEAR:
                        OC1A = emulare.PowerLevel.High;
                        OC1AChanged = true;
                        break;
                    case CompareOutputMode.SET:
                        OC1A = emulare.PowerLevel.Low;
                        OC1AChanged = true;
                        break;
                }

                switch ((CompareOutputMode)GetCompareOutPutMatchB(TCCR1A))
                {
                    case CompareOutputMode.CLEAR:
                        OC1B = emulare.PowerLevel.High;
                        OC1BChanged = true;
                        break;
                    case CompareOutputMode.SET:
                        OC1B = emulare.PowerLevel.Low;
                        OC1BChanged = true;
                        break;
                }
            }

            // Checked after the BOTTOM step, so with OCR1A = 0 the compare action overrides the
            // BOTTOM level on the same tick. Example: in 8-bit mode with OCR1A = 64 and mode 2,
            // the pin is High for counts 0 to 63 and Low for counts 64 to 255.
            if (TCNT == OCR1A)
            {
                switch ((CompareOutputMode)GetCompareOutPutMatchA(TCCR1A))
                {
                    case CompareOutputMode.TOGGLE:
                        if (TimerClock1.GetWFGMode(TCCR1A, TCCR1B) == TimerClock1.WGMode.FAST_PWM_ICR ||
                            TimerClock1.GetWFGMode(TCCR1A, TCCR1B) == TimerClock1.WGMode.FAST_PWM_OCR)
                        {
                            // Toggle should only applied if in WGM1 is 14 or 15
                            if (OC1A == emulare.PowerLevel.High)
                                OC1A = emulare.PowerLevel.Low;
                            else if (OC1A == emulare.PowerLevel.Low)
                                OC1A = emulare.PowerLevel.High;
                            OC1AChanged = true;
                        }
                        break;
                    case CompareOutputMode.CLEAR:
                        OC1A = emulare.PowerLevel.Low;
                        OC1AChanged = true;
                        break;
                    case CompareOutputMode.SET:
                        OC1A = emulare.PowerLevel.High;
                        OC1AChanged = true;
                        break;
                }
            }

            // Channel B has no toggle action; only modes 2 and 3 act here.
            if (TCNT == OCR1B)
            {
                switch ((CompareOutputMode)GetCompareOutPutMatchB(TCCR1A))
                {
                    case CompareOutputMode.CLEAR:
                        OC1B = emulare.PowerLevel.Low;
                        OC1BChanged = true;
                        break;
                    case CompareOutputMode.SET:
                        OC1B = emulare.PowerLevel.High;
                        OC1BChanged = true;
                        break;
                }
            }

        }
    }

    class PhaseCorrectPWMFormGenerator1 : WaveFormGenerator1
    {
        public enum CompareOutputMode : int
        {
            DISCONNECTED = 0,
            TOGGLE = 1,
            CLEAR = 2,
            SET = 3
        }

        private enum Direction
        {
            UP,
            DOWN
        }

        /// <summary>
        /// Counting direction kept between ticks; it starts as UP, the enum's default value.
        /// </summary>
        Direction direction;

        public override void Tick(byte TCCR1A, byte TCCR1B, ref byte TCCR1C, ref UInt16 TCNT, UInt16 ICR1, UInt16 OCR1A_DB, UInt16 OCR1B_DB, ref UInt16 OCR1A, ref UInt16 OCR1B, ref byte TIFR1, ref emulare.PowerLevel OC1A, out bool OC1AChanged, ref emulare.PowerLevel OC1B, out bool OC1BChanged)
        {
            UInt16 TOP = 0;

            TimerClock1.WGMode wfgm = TimerClock1.GetWFGMode(TCCR1A, TCCR1B);
            switch (wfgm)
            {
                case TimerClock1.WGMode.PWM_PHASE_CORRECT_8Bit:
                    TOP = 0x00FF;
                    OCR1A &= 0x00FF;
                    OCR1B &= 0x00FF;
                    break;
                case TimerClock1.WGMode.PWM_PHASE_CORRECT_9Bit:
                    TOP = 0x01FF;
                    OCR1A &= 0x01FF;
                    OCR1B &= 0x01FF;
                    break;
                case TimerClock1.WGMode.PWM_PHASE_CORRECT_10Bit:
                    TOP = 0x03FF;
                    OCR1A &= 0x03FF;
                    OCR1B &= 0x03FF;
                    break;
                case TimerClock1.WGMode.PWM_PHASE_CORRECT_ICR:
                    TOP = ICR1;
                    break;
                case TimerClock1.WGMode.PWM_PHASE_CORRECT_OCR:
                    TOP = OCR1A;
                    break;
            }

            // In this mode the compare registers are loaded from their buffers both here at BOTTOM
            // and at TOP below.
            if (TCNT == 0)
            {
                OCR1A = OCR1A_DB;
                OCR1B = OCR1B_DB;
            }

            // TOP is tested before BOTTOM, so with TOP = 0 the counter stays at 0 with direction
            // DOWN. For TOP = 3, starting at 0, the count runs 1, 2, 3, 2, 1, 0, 1, giving a cycle
            // of 2 × TOP = 6 ticks.
            if (TCNT == TOP)
            {
                direction = Direction.DOWN;
                if(TOP != 0)
                    TCNT--;

                // Because the registers also load at TOP, a compare value written during the up
                // slope can take effect on the down slope.
                OCR1A = OCR1A_DB;
                OCR1B = OCR1B_DB;
            }
            else if (TCNT == 0x0000)
            {
                direction = Direction.UP;
                TCNT++;
            }
            else
            {
                // A count above TOP while counting UP, as after TOP is lowered, keeps rising and
                // wraps through 0xFFFF to 0.
                switch (direction)
                {
                    case Direction.UP: TCNT++; break;
                    case Direction.DOWN: TCNT--; break;
                }
            }

            OC1AChanged = OC1BChanged = false;

            // The action uses the direction after the step: CLEAR drives Low on the way up and
            // High on the way down, and SET does the reverse. With TOP = 255, OCR1A = 100 and mode
            // 2, the pin goes Low when the count climbs to 100 and High when it falls back to 100,
            // so it is High while the count is below 100.
            if (TCNT == OCR1A)
            {
                switch ((CompareOutputMode)GetCompareOutPutMatchA(TCCR1A))
                {
                    case CompareOutputMode.TOGGLE:
                        // Channel A toggles only in the mode where OCR1A itself is TOP.
                        if (TimerClock1.GetWFGMode(TCCR1A, TCCR1B) == TimerClock1.WGMode.PWM_PHASE_CORRECT_OCR)
                        {
                            if (OC1A == emulare.PowerLevel.High)
                                OC1A = emulare.PowerLevel.Low;
                            else if (OC1A == emulare.PowerLevel.Low)
                                OC1A = emulare.PowerLevel.High;
                            OC1AChanged = true;
                        }
                        break;
                    case CompareOutputMode.CLEAR:
                        if (direction == Direction.UP)
                            OC1A = emulare.PowerLevel.Low;
                        else
                            OC1A = emulare.PowerLevel.High;
                        OC1AChanged = true;
                        break;
                    case CompareOutputMode.SET:
                        if (direction == Direction.UP)
                            OC1A = emulare.PowerLevel.High;
                        else
                            OC1A = emulare.PowerLevel.Low;
                        OC1AChanged = true;
                        break;
                }
            }

            if (TCNT == OCR1B)
            {
                // Channel B has no toggle action; only modes 2 and 3 act.
                switch ((CompareOutputMode)GetCompareOutPutMatchB(TCCR1A))
                {
                    case CompareOutputMode.CLEAR:
                        if (direction == Direction.UP)
                            OC1B = emulare.PowerLevel.Low;
                        else
                            OC1B = emulare.PowerLevel.High;
                        OC1BChanged = true;
                        break;
                    case CompareOutputMode.SET:
                        if (direction == Direction.UP)
                            OC1B = emulare.PowerLevel.High;
                        else
                            OC1B = emulare.PowerLevel.Low;
                        OC1BChanged = true;
                        break;
                }
            }

            // Flags follow the new count: ICF1 on arrival at TOP in the ICR1 mode, and TOV1 on
            // arrival at 0. With TOP = 0, TOV1 is set on every tick.
            if (TCNT == TOP)
            {
                if (TimerClock1.GetWFGMode(TCCR1A, TCCR1B) == TimerClock1.WGMode.PWM_PHASE_CORRECT_ICR)
                    emulare.BitField.Set(ref TIFR1, 5); // ICF1
            }

            if (TCNT == 0)
            {
                emulare.BitField.Set(ref TIFR1, 0); // TOV1
            }
        }
    }

    /// <summary>
    /// Phase- and frequency-correct PWM counts the same dual slope. It differs from phase-correct
    /// only in that the compare registers are reloaded from the buffered values at BOTTOM alone.
    /// </summary>
    class PhaseFrequencyCorrectPWMFormGenerator1 : WaveFormGenerator1
    {
        public enum CompareOutputMode : int
        {
            DISCONNECTED = 0,
            TOGGLE = 1,
            CLEAR = 2,
            SET = 3
        }

        private enum Direction
        {
            UP,
            DOWN
        }

        /// <summary>
        /// Counting direction kept between ticks; it starts as UP, the enum's default value.
        /// </summary>
        Direction direction;

        public override void Tick(byte TCCR1A, byte TCCR1B, ref byte TCCR1C, ref UInt16 TCNT, UInt16 ICR1, UInt16 OCR1A_DB, UInt16 OCR1B_DB, ref UInt16 OCR1A, ref UInt16 OCR1B, ref byte TIFR1, ref emulare.PowerLevel OC1A, out bool OC1AChanged, ref emulare.PowerLevel OC1B, out bool OC1BChanged)
        {
            UInt16 TOP = 0;

            TimerClock1.WGMode wfgm = TimerClock1.GetWFGMode(TCCR1A, TCCR1B);
            // Only the two variable-TOP modes set TOP. For any other mode TOP stays 0, and once
            // TCNT reaches 0 it stays there.
            switch (wfgm)
            {
                case TimerClock1.WGMode.PWM_PHASE_FREQUENCY_CORRECT_ICR:
                    TOP = ICR1;
                    break;
                case TimerClock1.WGMode.PWM_PHASE_FREQUENCY_CORRECT_OCR:
                    TOP = OCR1A;
                    break;
            }

            // This is the only place the compare registers change, so in the OCR1A-as-TOP mode TOP
            // is fixed for the rest of the cycle.
            if (TCNT == 0)
            {
                OCR1A = OCR1A_DB;
                OCR1B = OCR1B_DB;
            }

            OC1AChanged = OC1BChanged = false;

            // Steps as in the phase-correct generator: down from TOP (unless TOP is 0), up from 0,
            // and otherwise onward in the stored direction.
            if (TCNT == TOP)
            {
                direction = Direction.DOWN;
                if (TOP != 0)
                    TCNT--;
            }
            else if (TCNT == 0x0000)
            {
                direction = Direction.UP;
                TCNT++;
            }
            else
            {
                switch (direction)
                {
                    case Direction.UP: TCNT++; break;
                    case Direction.DOWN: TCNT--; break;
                }
            }

            // Within a cycle this code changes OCR1A only at BOTTOM, so the up-slope and
            // down-slope matches compare against the same value and the pulse is centred in the
            // cycle.
            if (TCNT == OCR1A)
            {
                switch ((CompareOutputMode)GetCompareOutPutMatchA(TCCR1A))
                {
                    case CompareOutputMode.TOGGLE:
                        if (TimerClock1.GetWFGMode(TCCR1A, TCCR1B) == TimerClock1.WGMode.PWM_PHASE_FREQUENCY_CORRECT_OCR)
                        {
                            if (OC1A == emulare.PowerLevel.High)
                                OC1A = emulare.PowerLevel.Low;
                            else if (OC1A == emulare.PowerLevel.Low)
                                OC1A = emulare.PowerLevel.High;
                            OC1AChanged = true;
                        }
                        break;
                    case CompareOutputMode.CLEAR:
                        if (direction == Direction.UP)
                            OC1A = emulare.PowerLevel.Low;
                        else
                            OC1A = emulare.PowerLevel.High;
                        OC1AChanged = true;
                        break;
                    case CompareOutputMode.SET:
                        if (direction == Direction.UP)
                            OC1A = emulare.PowerLevel.High;
                        else
                            OC1A = emulare.PowerLevel.Low;
                        OC1AChanged = true;
                        break;
                }
            }

            if (TCNT == OCR1B)
            {
                // Channel B has no toggle action; only modes 2 and 3 act.
                switch ((CompareOutputMode)GetCompareOutPutMatchB(TCCR1A))
                {
                    case CompareOutputMode.CLEAR:
                        if (direction == Direction.UP)
                            OC1B = emulare.PowerLevel.Low;
                        else
                            OC1B = emulare.PowerLevel.High;
                        OC1BChanged = true;
                        break;
                    case CompareOutputMode.SET:
                        if (direction == Direction.UP)
                            OC1B = emulare.PowerLevel.High;
                        else
                            OC1B = emulare.PowerLevel.Low;
                        OC1BChanged = true;
                        break;
                }
            }

            if (TCNT == TOP)
            {
                if (TimerClock1.GetWFGMode(TCCR1A, TCCR1B) == TimerClock1.WGMode.PWM_PHASE_FREQUENCY_CORRECT_ICR)
                    emulare.BitField.Set(ref TIFR1, 5); // ICF1
            }

            // TOV1 is set on arrival at BOTTOM, after ICF1 has been handled for arrival at TOP in
            // the ICR1 mode.
            if (TCNT == 0)
            {
                emulare.BitField.Set(ref TIFR1, 0); // TOV1
            }
        }
    }
}
