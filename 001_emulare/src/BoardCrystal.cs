/*
 * A background thread drives all boards. While neither halted nor halting, it ticks the running
 * board on every loop pass. halt only sets halting, and the thread then sets halted, so a caller
 * that must wait polls isHalted. resume clears both flags, and stop makes the thread return on its
 * next pass.
 */
namespace emulare
{
	using System.Threading;

	public class BoardCrystal
	{
		bool halting = false;
		bool halted = true;
		bool stopped = false;
		
		static BoardCrystal _instance = new BoardCrystal();
		public static BoardCrystal Instance()
		{
			return _instance;
		}

		// Constructor
		public BoardCrystal()
		{
		}

		// Runtime methods

		internal void runningThread()
		{
			while (true)
			{
				bool bStopped;
				lock (this)
				{
					bStopped = stopped;
				}

				if (bStopped)
					return;

				bool halted2, halting2;
				lock (this)
				{
					halted2 = halted;
					halting2 = halting;
				}

				if (!(halted2 || halting2))
				{
					BoardCollection.Instance().TickRunningBoard();
				}
				else if (halting2)
				{
					// Only if no resume came after the read above.
					lock (this)
					{
						if (halting)
							halted = true;
					}
				}

				// Sleeping only while halted keeps the idle loop from spinning; a running board
				// gets no pause between ticks.
				if (halted)
					Thread.Sleep(100);
			}
		}

		// Thread control
		public void start()
		{
			// The thread starts idle and ticks nothing until resume is called.
			halting = false;
			halted = true;
			ThreadStart threadDelegate = new ThreadStart(runningThread);
			Thread newThread = new Thread(threadDelegate);
			newThread.Start();
		}

		public void stop()
		{
			lock (this)
			{
				stopped = true;
			}
		}

		public bool halt(bool bLog)
		{
			bool bresult = halt();
			if (bLog)
			{
				Logger.Add("Simulation stopped");
			}
			return bresult;
		}

		public bool halt()
		{
			bool bresult = true;
			lock (this)
			{
				// Reports whether the thread was already halted before this request.
				bresult = halted;
				halting = true;
			}
			return bresult;
		}

		public bool isHalted()
		{
			bool bresult;
			lock (this)
			{
				bresult = halted;
			}
			return bresult;
		}

		public void resume(bool bLog)
		{
			if (bLog)
			{
				Logger.Add("Program started");
			}
			resume();
		}

		public void resume()
		{
			lock (this)
			{
				halted = false;
				halting = false;
			}
		}
	}
}
