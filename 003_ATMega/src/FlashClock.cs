/*
 * Raises tickEvent to all its subscribers on every runningPulse call, and does nothing when none
 * are attached.
 */
namespace ATMega
{
    class FlashClock : AbstractClock
    {
        public event Tick tickEvent;

        public override void runningPulse()
        {
            if (this.tickEvent != null)
            {
                tickEvent();
            }
        }
    }
}
