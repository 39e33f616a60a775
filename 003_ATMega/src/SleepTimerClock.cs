/*
 * Raises tickEvent on each running pulse when it has subscribers; SleepMode's wake-up checks
 * subscribe to it.
 */
using emulare;

namespace ATMega
{
    class SleepTimerClock : AbstractClock
    {
        public override void runningPulse()
        {
            if (tickEvent != null)
            {
                tickEvent();
            }
        }

        public event AbstractClock.Tick tickEvent;
    }
}
