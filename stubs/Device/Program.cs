// Stand-in for the phone: the command line.
//   Device [--data FOLDER] [--server URL] [--timeout SECONDS] [--package NAME] [--install PACKAGE[:same-key]]...
// --package: the app is installed under this package (built for that brand); --install: another app is on
// the phone beside it (signed by another maker, or with the app's own key).
// Starts the content server in-process (data in FOLDER/server) unless --server names a running one,
// starts the app (data in FOLDER/app), shows the screen, and then takes one command a line from the
// terminal or from standard input, showing the screen after each and whenever the app settles on a
// new one by itself. The server's and the app's own console lines go to FOLDER/device.log.
using System;
using System.IO;
using System.Threading;

namespace Device
{
	public static class Program
	{
		public static int Main (string[] args)
		{
			string data = "device-data", server = null;
			int timeout = 30;
			var others = new System.Collections.Generic.List<string> ();
			for (int i = 0; i < args.Length; i++) {
				switch (args[i]) {
				case "--data" when i + 1 < args.Length: data = args[++i]; break;
				case "--server" when i + 1 < args.Length: server = args[++i]; break;
				case "--timeout" when i + 1 < args.Length && int.TryParse (args[i + 1], out timeout): i++; break;
				case "--package" when i + 1 < args.Length: Android.App.ActivityThread.InstalledAs = args[++i]; break;
				case "--install" when i + 1 < args.Length: others.Add (args[++i]); break;
				default:
					Console.Error.WriteLine ("usage: Device [--data FOLDER] [--server URL] [--timeout SECONDS] [--package NAME] [--install PACKAGE[:same-key]]...");
					return 2;
				}
			}

			var output = Console.Out;
			Directory.CreateDirectory (data);
			var log = TextWriter.Synchronized (new StreamWriter (Path.Combine (data, "device.log"), true) { AutoFlush = true });
			Console.SetOut (log);
			Console.SetError (log);

			using var phone = new Phone (data, server, log) { TimeoutMs = timeout * 1000 };
			foreach (var other in others)
				phone.Install (other);
			var gate = new object ();
			string last = null;

			void Show (bool always)
			{
				bool settled = phone.WaitIdle ();
				string screen = phone.Screen ();
				if (!always && screen == last)
					return;
				last = screen;
				output.Write (screen);
				if (!settled)
					output.WriteLine ("(still busy: " + phone.Busy + ")");
				output.WriteLine ();
				output.Flush ();
			}

			phone.Start ();
			output.WriteLine ("Content server: " + phone.ServerAddress + (phone.Server != null ? " (in-process, data in " + phone.Server.DataFolder + ")" : ""));
			output.WriteLine ("App data: " + phone.AppFolder);
			output.WriteLine (Phone.Help);
			output.WriteLine ();
			lock (gate)
				Show (true);

			// The screen again whenever the app settles on something new by itself (a timer, a late reply).
			bool running = true;
			var watcher = new Thread (() => {
				while (Volatile.Read (ref running)) {
					Thread.Sleep (500);
					if (!Monitor.TryEnter (gate))
						continue;
					try {
						if (Volatile.Read (ref running) && phone.Quiet && phone.WaitIdle (phone.SettleMs * 2))
							Show (false);
					} finally {
						Monitor.Exit (gate);
					}
				}
			}) { IsBackground = true, Name = "device-watcher" };
			watcher.Start ();

			bool prompt = !Console.IsInputRedirected;
			while (true) {
				if (prompt) {
					output.Write ("> ");
					output.Flush ();
				}
				string line = Console.In.ReadLine ();
				if (line == null || line.Trim () == "quit" || line.Trim () == "exit")
					break;
				if (line.Trim ().Length == 0)
					continue;
				lock (gate) {
					if (!prompt)
						output.WriteLine ("> " + line.Trim ());
					string error = phone.Run (line);
					if (error != null)
						output.WriteLine (error);
					Show (true);
				}
			}
			Volatile.Write (ref running, false);
			return 0;
		}
	}
}
