/*
 * Keeps one clock per Clocks value, stored at that value's integer index, and passes Tick and
 * StartAll on to every stored clock.
 */
namespace ATMega
{
	public class ClockSource
	{
		public enum Clocks
		{
			clkCPU,
			clkIO,
			clkFLASH,
			clkASY,
			clkADC,
			clkWDT,
			clkSLEEP,
			clkT0
		};

		private IClock[] clocks;

		private static ClockSource _instance = new ClockSource();

		public ClockSource()
		{
			// Eight slots, one per Clocks member, so each enum value's integer is a valid index.
			clocks = new IClock[8];

			clocks[(int)Clocks.clkCPU] = new CPUClock();
			clocks[(int)Clocks.clkIO] = new IOClock();
			clocks[(int)Clocks.clkFLASH] = new FlashClock();
			clocks[(int)Clocks.clkASY] = new AsyncTimerClock();
			clocks[(int)Clocks.clkADC] = new ADCClock();
			clocks[(int)Clocks.clkWDT] = new WDTClock();
			clocks[(int)Clocks.clkSLEEP] = new SleepTimerClock();
			clocks[(int)Clocks.clkT0] = new T0Clock();
		}

		public IClock getClock(Clocks clock)
		{
			return clocks[(int)clock];
		}

		public void Tick()
		{
			// Clocks are pulsed in enum order, clkCPU first and clkT0 last.
			foreach (IClock c in clocks)
			{
				c.pulse();
			}
		}

		public void StartAll()
		{
			foreach (IClock c in clocks)
			{
				c.start();
			}
		}
	}
}
