/*
 * Raises tickEvent on each pulse while running; with no subscribers, a pulse does nothing.
 */
namespace ATMega
{
	class AsyncTimerClock : AbstractClock
	{
		public event Tick tickEvent;

		public override void runningPulse()
		{
			if (tickEvent != null)
				tickEvent();
		}
	}
}
