using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using emulare;
using Xunit;

namespace Tests
{
	public class LogViewTests
	{
		/// <summary>
		/// The host window in a domain of its own, whose clock thread and part list are not the
		/// other tests'.
		/// </summary>
		public class Window : MarshalByRefObject
		{
			public string[] LogFromThreads(int threads, int lines, int seconds)
			{
				// An empty library list, which the window loads without a message box.
				Components.Instance().SaveList();
				MainForm form = new MainForm();
				form.Show();
				ListBox log = form.Controls.OfType<ListBox>().Single();
				Thread[] parts = new Thread[threads];
				for (int t = 0; t < threads; t++)
				{
					int part = t;
					parts[t] = new Thread(() => { for (int i = 0; i < lines; i++) Logger.Add(part + ":" + i); });
					parts[t].Start();
				}
				foreach (Thread part in parts)
					part.Join();
				new Thread(() => Logger.Add("last")).Start();
				DateTime end = DateTime.Now.AddSeconds(seconds);
				while (DateTime.Now < end && !log.Items.Contains("last"))
					Application.DoEvents();
				string[] shown = log.Items.Cast<string>().ToArray();
				form.Close();
				return shown;
			}
		}

		[Fact]
		public void LogKeepsUpWithPartsThatLogQuicklyOnOtherThreads()
		{
			AppDomain domain = AppDomain.CreateDomain("window", null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				Window window = (Window)domain.CreateInstanceAndUnwrap(typeof(Window).Assembly.FullName, typeof(Window).FullName);
				string[] shown = window.LogFromThreads(4, 250, 10);
				Assert.Equal("last", shown.Last());
				Assert.Equal(500, shown.Length);
				// Each thread's lines stay in their order.
				for (int t = 0; t < 4; t++)
				{
					int[] numbers = shown.Where(line => line.StartsWith(t + ":")).Select(line => int.Parse(line.Substring(2))).ToArray();
					Assert.Equal(numbers.OrderBy(n => n), numbers);
				}
			}
			finally
			{
				AppDomain.Unload(domain);
			}
		}
	}
}
