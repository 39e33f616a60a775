using System;

namespace emulare
{
	/// <summary>
	/// Message log for the core and every plug-in; Add may be called from any thread, and the
	/// host's log view listens to MessageAdded.
	/// </summary>
	public class Logger
	{
		public static event EventHandler<LogEventArgs> MessageAdded;

		public static void Add(string message)
		{
			// The handler is copied first, so a subscriber leaving on another thread can't null it.
			EventHandler<LogEventArgs> handler = MessageAdded;
			if (handler != null)
				handler(null, new LogEventArgs(message));
		}
	}

	public class LogEventArgs : EventArgs
	{
		public string Message { get; private set; }

		public LogEventArgs(string message)
		{
			Message = message;
		}
	}
}
