/*
 * Implements one clock tick of an 8-bit timer in four modes: normal counting, reset on compare
 * match, single-slope PWM and dual-slope PWM. Each Tick takes the control registers, counter,
 * buffered and live compare values, flag register and both output pin levels by reference. It
 * advances the counter, copies the buffered compare values into the live ones at its mode's update
 * point, and sets bit 0 of TIFR2 at a mode-specific point. It then changes OC2A and OC2B according
 * to the compare-output mode bits, and the changed flags tell the caller which pin levels moved.
 */
using emulare;

namespace ATMega
{
    /// <summary>
    /// Free-running counter: TCNT2 counts 0 to 255 and wraps, the compare values are copied on
    /// every tick, and matches use the full toggle, clear and set table.
    /// </summary>
    class NormalFormGenerator2 : WaveFormGenerator2
    {
        /// <summary>
        /// The ordinals 0 to 3 match the integer cases 1, 2 and 3 used in the force blocks, so the
        /// same mode value gives the same action in both places.
        /// </summary>
        public enum CompareOutputMode
        {
            DISCONNECTED,
            TOGGLE,
            CLEAR,
            SET
        }

        /// <summary>
        /// The _DB arguments are copied into OCR2A and OCR2B, and those live values are the ones
        /// the counter is compared with.
        /// </summary>
        public override void Tick(byte TCCR2A, ref byte TCCR2B, ref byte TCNT2, byte OCR2A_DB, byte OCR2B_DB, ref byte OCR2A, ref byte OCR2B, ref byte TIFR2, ref PowerLevel OC2A, out bool OC2AChanged, ref PowerLevel OC2B, out bool OC2BChanged)
        {
            // In the default unchecked context byte arithmetic wraps, so 255 + 1 gives 0 and the
            // test below catches exactly the overflow tick.
            TCNT2++;
            if (TCNT2 == 0)
                BitField.Set(ref TIFR2, 0);

            // In this mode the buffered values take effect at once, so the match tests below
            // already use them.
            OCR2A = OCR2A_DB;
            OCR2B = OCR2B_DB;

            OC2AChanged = OC2BChanged = false;

            // Bit 7 of TCCR2B is a one-shot force request for channel A. The compare action runs
            // once without a match, and the bit is cleared so it does not repeat next tick. Case 1
            // flips the level only if it was LOW or HIGH, and mode 0 does nothing.
            if (BitField.Get(TCCR2B, 7))
            {
                switch (GetCompareOutPutMatchA(TCCR2A))
                {
                    case 1:
                        if (OC2A == PowerLevel.LOW)
                        {
                            OC2AChanged = true;
                            OC2A = PowerLevel.HIGH;                            
                        }
                        else if(OC2A == PowerLevel.HIGH)
                        {
                            OC2AChanged = true;
                            OC2A = PowerLevel.LOW;
                        }                        
                        break;
                    case 2:
                        OC2A = PowerLevel.LOW;
                        OC2AChanged = true;
                        break;
                    case 3:
                        OC2A = PowerLevel.HIGH;
                        OC2AChanged = true;
                        break;
                }

                BitField.Clear(ref TCCR2B, 7);
            }

            // This is the same one-shot force for channel B, using bit 6 of TCCR2B and the B mode
            // bits.
            if (BitField.Get(TCCR2B, 6))
            {
                switch (GetCompareOutPutMatchB(TCCR2A))
                {
                    case 1:
                        if (OC2B == PowerLevel.LOW)
                        {
                            OC2BChanged = true;
                            OC2B = PowerLevel.HIGH;
                        }
                        else if (OC2B == PowerLevel.HIGH)
                        {
                            OC2BChanged = true;
                            OC2B = PowerLevel.LOW;
                        }
                        break;
                    case 2:
                        OC2B = PowerLevel.LOW;
                        OC2BChanged = true;
                        break;
                    case 3:
                        OC2B = PowerLevel.HIGH;
                        OC2BChanged = true;
                        break;
                }

                BitField.Clear(ref TCCR2B, 6);
            }

            // The compare uses the count after the increment, so with OCR2A = 10 the action
            // happens on the tick where TCNT2 becomes 10. A force and a match in the same tick
            // both apply, in that order, so two toggles can cancel out.
            if (TCNT2 == OCR2A)
            {                
                switch ((CompareOutputMode)GetCompareOutPutMatchA(TCCR2A))
                {
                    case CompareOutputMode.DISCONNECTED:
                        break;
                    case CompareOutputMode.TOGGLE:
                        if (OC2A == PowerLevel.HIGH)
                            OC2A = PowerLevel.LOW;
                        else if(OC2A == PowerLevel.LOW)
                            OC2A = PowerLevel.HIGH;
                        OC2AChanged = true;
                        break;
                    case CompareOutputMode.CLEAR:
                        OC2A = PowerLevel.LOW;
                        OC2AChanged = true;
                        break;
                    case CompareOutputMode.SET:
                        OC2A = PowerLevel.HIGH;
                        OC2AChanged = true;
                        break;
                }
            }

            // Channel B has its own compare value and mode bits but shares the counter, so A and B
            // can both act in one tick.
            if(TCNT2 == OCR2B)
            {
                switch ((CompareOutputMode)GetCompareOutPutMatchB(TCCR2A))
                {
                    case CompareOutputMode.DISCONNECTED:
                        break;
                    case CompareOutputMode.TOGGLE:
                        if (OC2B == PowerLevel.HIGH)
                            OC2B = PowerLevel.LOW;
                        else if (OC2B == PowerLevel.LOW)
                            OC2B = PowerLevel.HIGH;
                        OC2BChanged = true;
                        break;
                    case CompareOutputMode.CLEAR:
                        OC2B = PowerLevel.LOW;
                        OC2BChanged = true;
                        break;
                    case CompareOutputMode.SET:
                        OC2B = PowerLevel.HIGH;
                        OC2BChanged = true;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// The counter restarts at 0 on the tick after it equals OCR2A, giving a period of OCR2A + 1
    /// ticks. The compare values are copied every tick.
    /// </summary>
    class CTCFormGenerator2 : WaveFormGenerator2
    {
        public enum CompareOutputMode
        {
            DISCONNECTED,
            TOGGLE,
            CLEAR,
            SET
        }

        public override void Tick(byte TCCR2A, ref byte TCCR2B, ref byte TCNT2, byte OCR2A_DB, byte OCR2B_DB, ref byte OCR2A, ref byte OCR2B, ref byte TIFR2, ref PowerLevel OC2A, out bool OC2AChanged, ref PowerLevel OC2B, out bool OC2BChanged)
        {
            // The test uses the OCR2A value from the previous tick, because the reload happens
            // below this check.
            // TIFR2 bit 0 (TOV2) is set only when the counter goes from MAX to 0.
            if (TCNT2 == 0xFF)
                BitField.Set(ref TIFR2, 0);
            // With OCR2A = 3 the count runs 0, 1, 2, 3, 0. The count reaches 0xFF, and so sets the
            // flag, only when OCR2A is 0xFF or the counter was already above OCR2A and has to wrap
            // round.
            if (TCNT2 == OCR2A)
            {
                TCNT2 = 0;
            }
            else
            {                
                TCNT2++;                
            }

            // The copy comes after the reset decision, so a new OCR2A_DB moves the reset point
            // from the next tick on. The match tests further down already see the new value.
            OCR2A = OCR2A_DB;
            OCR2B = OCR2B_DB;

            OC2AChanged = OC2BChanged = false;

            // Force requests behave as in the normal mode: they act once and their bit is cleared.
            if (BitField.Get(TCCR2B, 7))
            {
                switch (GetCompareOutPutMatchA(TCCR2A))
                {
                    case 1:
                        if (OC2A == PowerLevel.LOW)
                        {
                            OC2AChanged = true;
                            OC2A = PowerLevel.HIGH;
                        }
                        else if (OC2A == PowerLevel.HIGH)
                        {
                            OC2AChanged = true;
                            OC2A = PowerLevel.LOW;
                        }
                        break;
                    case 2:
                        OC2A = PowerLevel.LOW;
                        OC2AChanged = true;
                        break;
                    case 3:
                        OC2A = PowerLevel.HIGH;
                        OC2AChanged = true;
                        break;
                }

                BitField.Clear(ref TCCR2B, 7);
            }

            if (BitField.Get(TCCR2B, 6))
            {
                switch (GetCompareOutPutMatchB(TCCR2A))
                {
                    case 1:
                        if (OC2B == PowerLevel.LOW)
                        {
                            OC2BChanged = true;
                            OC2B = PowerLevel.HIGH;
                        }
                        else if (OC2B == PowerLevel.HIGH)
                        {
                            OC2BChanged = true;
                            OC2B = PowerLevel.LOW;
                        }
                        break;
                    case 2:
                        OC2B = PowerLevel.LOW;
                        OC2BChanged = true;
                        break;
                    case 3:
                        OC2B = PowerLevel.HIGH;
                        OC2BChanged = true;
                        break;
                }

                BitField.Clear(ref TCCR2B, 6);
            }
            // This match uses the stepped count and the freshly copied OCR2A. With OCR2A = 3 it
            // fires on the tick the counter becomes 3, one tick before the counter returns to 0.
            if (TCNT2 == OCR2A)
            {
                switch ((CompareOutputMode)GetCompareOutPutMatchA(TCCR2A))
                {
                    case CompareOutputMode.DISCONNECTED:
                        break;
                    case CompareOutputMode.TOGGLE:
                        if (OC2A == PowerLevel.HIGH)
                            OC2A = PowerLevel.LOW;
                        else if (OC2A == PowerLevel.LOW)
                            OC2A = PowerLevel.HIGH;
                        OC2AChanged = true;
                        break;
                    case CompareOutputMode.CLEAR:
                        OC2A = PowerLevel.LOW;
                        OC2AChanged = true;
                        break;
                    case CompareOutputMode.SET:
                        OC2A = PowerLevel.HIGH;
                        OC2AChanged = true;
                        break;
                }
            }
            // Channel B acts on its own match the same way.
            if (TCNT2 == OCR2B)
            {
                switch ((CompareOutputMode)GetCompareOutPutMatchB(TCCR2A))
                {
                    case CompareOutputMode.DISCONNECTED:
                        break;
                    case CompareOutputMode.TOGGLE:
                        if (OC2B == PowerLevel.HIGH)
                            OC2B = PowerLevel.LOW;
                        else if (OC2B == PowerLevel.LOW)
                            OC2B = PowerLevel.HIGH;
                        OC2BChanged = true;
                        break;
                    case CompareOutputMode.CLEAR:
                        OC2B = PowerLevel.LOW;
                        OC2BChanged = true;
                        break;
                    case CompareOutputMode.SET:
                        OC2B = PowerLevel.HIGH;
                        OC2BChanged = true;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Single-slope PWM: the count climbs to top, then restarts at 0. Top is 0xFF, or OCR2A when
    /// useRegister is true. The pins are driven at bottom and at the compare match.
    /// </summary>
    class FastPWMGenerator2 : WaveFormGenerator2
    {
        /// <summary>
        /// Selects the top value: false gives a fixed 0xFF and true gives OCR2A.
        /// </summary>
        private bool useRegister;

        public FastPWMGenerator2(bool useRegister)
        {            
            this.useRegister = useRegister;
        }

        public enum CompareOutputMode
        {
            DISCONNECTED,
            TOGGLE,
            CLEAR,
            SET
        }

        public override void Tick(byte TCCR2A, ref byte TCCR2B, ref byte TCNT2, byte OCR2A_DB, byte OCR2B_DB, ref byte OCR2A, ref byte OCR2B, ref byte TIFR2, ref PowerLevel OC2A, out bool OC2AChanged, ref PowerLevel OC2B, out bool OC2BChanged)
        {
            // The buffers are copied only while the counter sits at 0, before the step, so duty
            // changes take effect once per period and never mid-cycle.
            if (TCNT2 == 0)
            {
                OCR2A = OCR2A_DB;
                OCR2B = OCR2B_DB;
            }
            byte compare = 0xFF;
            if (useRegister)
            {
                compare = OCR2A;
            }
            // With useRegister and OCR2A = 4 the count runs 0 to 4 and back to 0, a period of 5
            // ticks. Without useRegister the period is 256 ticks.
            if (TCNT2 == compare)
            {
                TCNT2 = 0;
            }
            else
            {
                TCNT2++;
            }

            OC2AChanged = OC2BChanged = false;

            // At bottom, CLEAR drives the pin HIGH and SET drives it LOW, the opposite of their
            // match actions below; together the two actions form the pulse. TOGGLE and
            // DISCONNECTED do nothing here.
            if (TCNT2 == 0)
            {
                switch ((CompareOutputMode)GetCompareOutPutMatchA(TCCR2A))
                {
                    case CompareOutputMode.CLEAR:
                        OC2A = PowerLevel.HIGH;
                        OC2AChanged = true;
                        break;
                    case CompareOutputMode.SET:
                        OC2A = PowerLevel.LOW;
                        OC2AChanged = true;
                        break;
                }

                switch ((CompareOutputMode)GetCompareOutPutMatchB(TCCR2A))
                {
                    case CompareOutputMode.CLEAR:
                        OC2B = PowerLevel.HIGH;
                        OC2BChanged = true;
                        break;
                    case CompareOutputMode.SET:
                        OC2B = PowerLevel.LOW;
                        OC2BChanged = true;
                        break;
                }
            }

            // Example with CLEAR, top 0xFF and OCR2A = 64: the pin is HIGH from count 0 to 63 and
            // LOW from 64 to 255, so it is high for 64 of 256 ticks. With OCR2A = 0, the bottom
            // and match actions run in the same tick and the match wins because it is applied
            // last.
            if (TCNT2 == OCR2A)
            {
                switch ((CompareOutputMode)GetCompareOutPutMatchA(TCCR2A))
                {
                    // A toggle acts only when top is OCR2A. Match and top then coincide, so the
                    // pin flips once per period.
                    case CompareOutputMode.TOGGLE:
                        if (useRegister)
                        {
                            if (OC2A == PowerLevel.HIGH)
                                OC2A = PowerLevel.LOW;
                            else if (OC2A == PowerLevel.LOW)
                                OC2A = PowerLevel.HIGH;
                            OC2AChanged = true;
                        }
                        break;
                    case CompareOutputMode.CLEAR:
                        OC2A = PowerLevel.LOW;
                        OC2AChanged = true;
                        break;
                    case CompareOutputMode.SET:
                        OC2A = PowerLevel.HIGH;
                        OC2AChanged = true;
                        break;
                }
            }

            // Channel B handles only clear and set here; its bottom action was already applied
            // above.
            if (TCNT2 == OCR2B)
            {
                switch ((CompareOutputMode)GetCompareOutPutMatchB(TCCR2A))
                {
                    case CompareOutputMode.CLEAR:
                        OC2B = PowerLevel.LOW;
                        OC2BChanged = true;
                        break;
                    case CompareOutputMode.SET:
                        OC2B = PowerLevel.HIGH;
                        OC2BChanged = true;
                        break;
                }
            }

            // The flag is set on the tick the counter reaches top, one tick before it wraps to 0.
            if (TCNT2 == compare)
            {
                BitField.Set(ref TIFR2, 0);
            }
        }
    }
        
        /// <summary>
        /// Dual-slope PWM: the count rises from 0 to top, then falls back to 0, and the compare
        /// actions depend on the slope direction. Top is 0xFF, or OCR2A when useRegister is true.
        /// </summary>
        class PhaseCorrectPWM2 : WaveFormGenerator2
    {
        private enum Direction
        {
            UP,
            DOWN
        }

        bool useRegister;
        /// <summary>
        /// The slope state is kept between calls. It starts UP and changes only when the counter is
        /// at top or at 0.
        /// </summary>
        Direction direction = Direction.UP;

        public PhaseCorrectPWM2(bool useRegister)
        {
            this.useRegister = useRegister;
        }

        public enum CompareOutputMode
        {
            DISCONNECTED,
            TOGGLE,
            CLEAR,
            SET
        }

        public override void Tick(byte TCCR2A, ref byte TCCR2B, ref byte TCNT2, byte OCR2A_DB, byte OCR2B_DB, ref byte OCR2A, ref byte OCR2B, ref byte TIFR2, ref PowerLevel OC2A, out bool OC2AChanged, ref PowerLevel OC2B, out bool OC2BChanged)
        {
            byte compare = 0xFF;
            if(useRegister)
            {
                compare = OCR2A;
            }
            // At top the direction turns DOWN and the buffers are copied, so new compare values
            // apply from the falling slope. With top 4 the count runs 0, 1, 2, 3, 4, 3, 2, 1, then
            // 0 again, a period of 8 ticks.
            if (TCNT2 == compare)
            {
                direction = Direction.DOWN;
                TCNT2--;
                OCR2A = OCR2A_DB;
                OCR2B = OCR2B_DB;
            }
            else if (TCNT2 == 0)
            {
                // At bottom the direction turns UP. The top test is checked first.
                direction = Direction.UP;
                TCNT2++;
            }
            else if (direction == Direction.UP)
            {
                TCNT2++;                
            }
            else
            {
                TCNT2--;
            }

            OC2AChanged = OC2BChanged = false;

            // Matches see the count after the step, together with the slope that produced it.
            // Reaching top on the way up still reads UP, and reaching 0 on the way down still
            // reads DOWN.
            if (TCNT2 == OCR2A)
            {
                switch ((CompareOutputMode)GetCompareOutPutMatchA(TCCR2A))
                {
                    // A toggle acts only when OCR2A is top, which is reached once per period; with
                    // top 0xFF it is ignored.
                    case CompareOutputMode.TOGGLE:
                        if (useRegister)
                        {
                            if (OC2A == PowerLevel.HIGH)
                                OC2A = PowerLevel.LOW;
                            else if (OC2A == PowerLevel.LOW)
                                OC2A = PowerLevel.HIGH;
                            OC2AChanged = true;
                        }
                        break;
                    // Example with top 0xFF and OCR2A = 100: the pin goes LOW at 100 on the way up
                    // and HIGH at 100 on the way down. It stays LOW through the top and HIGH
                    // through the bottom.
                    case CompareOutputMode.CLEAR:
                        if (direction == Direction.UP)
                        {
                            OC2A = PowerLevel.LOW;
                            
                        }
                        else
                        {
                            OC2A = PowerLevel.HIGH;                            
                        }
                        OC2AChanged = true;
                        break;
                    // SET mirrors CLEAR: HIGH on the up-count match and LOW on the down-count
                    // match.
                    case CompareOutputMode.SET:
                        if (direction == Direction.UP)
                        {
                            OC2A = PowerLevel.HIGH;                            
                        }
                        else
                        {
                            OC2A = PowerLevel.LOW;                            
                        }
                        OC2AChanged = true;
                        break;
                }
            }

            // Channel B uses the same slope-dependent clear and set but has no toggle action.
            if (TCNT2 == OCR2B)
            {
                switch ((CompareOutputMode)GetCompareOutPutMatchB(TCCR2A))
                {
                    case CompareOutputMode.CLEAR:
                        if (direction == Direction.UP)                        
                            OC2B = PowerLevel.LOW;                            
                        else                        
                            OC2B = PowerLevel.HIGH;                                                    
                        OC2BChanged = true;
                        break;
                    case CompareOutputMode.SET:
                        if (direction == Direction.UP)                        
                            OC2B = PowerLevel.HIGH;                            
                        else                        
                            OC2B = PowerLevel.LOW;                        
                        OC2BChanged = true;
                        break;
                }
            }

            // The flag is set on the tick the falling slope ends at 0.
            if (TCNT2 == 0)
            {
                BitField.Set(ref TIFR2, 0);
            }
        }
    }
}
