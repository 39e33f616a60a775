/*
 * Passes each running pulse on to the tickEvent subscribers, and skips the call when there are
 * none.
 */
namespace ATMega
{
    class CPUClock : AbstractClock
    {
        public event AbstractClock.Tick tickEvent;

        public override void runningPulse()
        {
            if (tickEvent != null)
                tickEvent();
        }
    };
}
