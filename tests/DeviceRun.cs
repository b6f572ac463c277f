// Runs the device program (stubs/Device) in a child process with a fresh data folder: the app's runtime is
// one per process, as on a phone. The commands go in on standard input; the screens come back as text.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Tests
{
	public sealed class DeviceRun
	{
		/// <summary>All the device printed.</summary>
		public string Output { get; private set; }

		/// <summary>The screen once the app had started, then the screen after each command, in order.</summary>
		public List<string> Screens { get; } = new List<string> ();

		public string Last => Screens.Last ();

		/// <summary>Starts the app on the device against the in-process content server, types the commands, quits.</summary>
		public static DeviceRun Run (params string[] commands)
		{
			string data = NewDataFolder ();
			try {
				return RunIn (data, commands);
			} finally {
				try { Directory.Delete (data, true); } catch (IOException) { }
			}
		}

		/// <summary>A phone's data folder no run has used yet (the caller deletes it).</summary>
		public static string NewDataFolder () => Path.Combine (Path.GetTempPath (), "device-test-" + Guid.NewGuid ().ToString ("N").Substring (0, 8));

		/// <summary>As Run, on this data folder, which stays: a later run on it is the same phone started again.</summary>
		public static DeviceRun RunIn (string data, params string[] commands) => RunIn (data, null, commands);

		/// <summary>As RunIn, with these environment variables on the phone (e.g. TZ: its time zone).</summary>
		public static DeviceRun RunIn (string data, IDictionary<string, string> environment, params string[] commands) => RunIn (data, environment, null, commands);

		/// <summary>As RunIn, with more of the device's options (e.g. "--server", URL: a content server already running).</summary>
		public static DeviceRun RunIn (string data, IDictionary<string, string> environment, IEnumerable<string> options, params string[] commands)
		{
			var start = new ProcessStartInfo (Environment.GetEnvironmentVariable ("DOTNET_HOST_PATH") ?? "dotnet") {
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				UseShellExecute = false,
				WorkingDirectory = AppContext.BaseDirectory,
			};
			foreach (var variable in environment ?? new Dictionary<string, string> ())
				start.Environment[variable.Key] = variable.Value;
			foreach (var arg in new[] { Path.Combine (AppContext.BaseDirectory, "Device.dll"), "--data", data, "--timeout", "20" }.Concat (options ?? Enumerable.Empty<string> ()))
				start.ArgumentList.Add (arg);
			using var process = Process.Start (start);
			foreach (var command in commands)
				process.StandardInput.WriteLine (command);
			process.StandardInput.WriteLine ("quit");
			process.StandardInput.Close ();
			var reading = process.StandardOutput.ReadToEndAsync ();
			if (!process.WaitForExit (180000)) {
				process.Kill (true);
				throw new TimeoutException ("The device did not finish: " + (reading.IsCompleted ? reading.Result : ""));
			}
			var run = new DeviceRun { Output = reading.Result };
			run.Split ();
			if (run.Screens.Count != commands.Length + 1)
				throw new InvalidOperationException ("The device stopped early:\n" + run.Output);
			return run;
		}

		// Each command's echo ("> command") starts the part the screen after it is in; the screen first shown
		// starts at the first "== " line.
		void Split ()
		{
			var parts = ("\n" + Output.Replace ("\r", "")).Split ("\n> ");
			int first = parts[0].IndexOf ("\n== ", StringComparison.Ordinal);
			Screens.Add (first < 0 ? parts[0] : parts[0].Substring (first + 1));
			Screens.AddRange (parts.Skip (1));
		}
	}
}
