using System;
namespace ATMega
{
	/// <summary>
	/// Event data holding one sent string, set once at construction.
	/// </summary>
	public class USARTSendEventArgs : EventArgs
	{
		public string data
		{
			get;
			private set;
		}
		
		public USARTSendEventArgs(string data)
		{
			this.data = data;
		}
	}
}
