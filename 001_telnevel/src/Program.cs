/*
 * Starts the hotkey window as a single instance, or stops a running one. With --stop it signals a
 * named event and exits. Otherwise it exits when HotKeyEnable is off or the named mutex already
 * exists, and else runs HandleForm until it closes. The running instance waits for that event on a
 * thread-pool thread and then closes the form.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace telnevel
{
static class Program
{
	const string instance_name = @"Local\Telnevel.KakaScreenshot.HotKey.Instance";
	const string stop_event_name = @"Local\Telnevel.KakaScreenshot.HotKey.Stop";

	/// <summary>
	/// アプリケーションのメイン エントリ ポイントです。
	/// </summary>
	[STAThread]
	static void Main(string[] args)
	{
		if (has_argument(args, "--stop"))
		{
			stop();
			return;
		}

		if (!IniFile.ReadBoolValue("Switch", "HotKeyEnable", true))
			return;

		bool created;
		using (var mutex = new Mutex(true, instance_name, out created))
		{
			if (!created) return;

			run();
		}
	}

	static void run()
	{
		Application.EnableVisualStyles();
		Application.SetCompatibleTextRenderingDefault(false);
		using (var stop_event = new EventWaitHandle(false, EventResetMode.AutoReset, stop_event_name))
		{
			var form = new HandleForm();
			var stop_handler = ThreadPool.RegisterWaitForSingleObject(stop_event, (object state, bool timeout) =>
			{
				try
				{
					if (!form.IsDisposed && form.IsHandleCreated)
					{
						// BeginInvoke runs Close on the UI thread; the checks skip invoking before
						// the handle exists or after disposal.
						form.BeginInvoke(new MethodInvoker(form.Close));
					}
				}
				catch
				{
				}
			}, null, Timeout.Infinite, true);

			try
			{
				Application.Run(form);
			}
			finally
			{
				stop_handler.Unregister(null);
			}
		}
	}

	static bool has_argument(string[] args, string name)
	{
		for (int i = 0; i < args.Length; i++)
		{
			if (string.Equals(args[i], name, StringComparison.OrdinalIgnoreCase))
				return true;
		}
		return false;
	}

	static void stop()
	{
		try
		{
			using (var stop_event = EventWaitHandle.OpenExisting(stop_event_name))
			{
				stop_event.Set();
			}
		}
		catch (WaitHandleCannotBeOpenedException)
		{
		}
	}
}
}
