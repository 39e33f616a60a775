/*
 * Relays each running pulse to tickEvent handlers; with none attached, the pulse is dropped.
 */
namespace ATMega
{
    class ADCClock : AbstractClock
    {

        public event Tick tickEvent;

        public override void runningPulse()
        {
            if (tickEvent != null)
            {
                tickEvent();
            }
        }
    }
}
