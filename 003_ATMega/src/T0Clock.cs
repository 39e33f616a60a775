/*
 * Samples pin PD4 on each runningPulse and raises tickEvent when the level moved between _0 and
 * _1, in either direction, since the previous pulse. SetPins must be called before the first
 * pulse.
 */
using emulare;

namespace ATMega
{
    class T0Clock : AbstractClock
    {
        public event Tick tickEvent;
        bool bHasPrevValue = false;
        PowerLevel prevValue;
        ATMegaPins pins = null;

        public void SetPins(ATMegaPins pins)
        {
            this.pins = pins;
        }

        public override void runningPulse()
        {
            PowerLevel currentValue = this.pins[ATMegaPins.Pins.PD4];
            // The first pulse only records a level. Example: PD4 at _0, _1, _1 ticks once, on the
            // second pulse.
            if (this.bHasPrevValue)
            {
                if ((prevValue == PowerLevel._1 && currentValue == PowerLevel._0) || (prevValue == PowerLevel._0 && currentValue == PowerLevel._1))
                {
                    if (this.tickEvent != null)
                    {
                        tickEvent();
                    }
                }
            }
            prevValue = currentValue;
            bHasPrevValue = true;
        }
    }
}
