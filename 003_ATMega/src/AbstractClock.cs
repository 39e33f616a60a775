/*
 * Gates clock ticks on a running flag: pulse calls the subclass's runningPulse only between start
 * (or resume) and halt.
 */
namespace ATMega
{
	abstract class AbstractClock : IClock
	{
		protected bool running;
		public delegate void Tick();

		public abstract void runningPulse();

		public void pulse()
		{
			if (running) runningPulse();
		}

		public void start()
		{
			running = true;
		}

		public void halt()
		{
			running = false;
		}

		public void resume()
		{
			start();
		}
	}
}
