// Runs the device program (stubs/Device) in a child process with a fresh data folder: the app's runtime is
// one per process, as on a phone. The commands go in on standard input; the screens come back as text.
// Also what the tests share: finding a screen, composing commands, the test user's login, counting, and a
// data folder that goes when the test ends (its server logs, pictures for the camera).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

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
			using var data = new DataFolder ();
			return RunIn (data, commands);
		}

		/// <summary>A phone's data folder no run has used yet (the caller deletes it; a DataFolder does).</summary>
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

		/// <summary>The screen shown after the nth time this command was typed.</summary>
		public static string After (DeviceRun run, string command, int nth = 1) =>
			run.Screens.Where (s => s.StartsWith (command + "\n", StringComparison.Ordinal)).Skip (nth - 1).First ();

		/// <summary>The commands, and the commands of the lists among them, in order.</summary>
		public static string[] Then (params object[] parts) => parts.SelectMany (p => p is string s ? new[] { s } : (string[]) p).ToArray ();

		/// <summary>Logs in as the test user (stubs/Server/Data/users/u-1001.json) from the root's "Log in".</summary>
		public static readonly string[] LogIn = LogInAs ("07700 900123", "1234");

		public static string[] LogInAs (string phone, string pin) =>
			new[] { "tap Log in", "type formTextbox " + phone, "type formTextbox#2 " + pin, "tap cell_button_title_text_view" };

		/// <summary>How many times the text holds what.</summary>
		public static int Count (string text, string what) => (text.Length - text.Replace (what, "").Length) / what.Length;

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

	/// <summary>A phone's data folder that no run has used yet; it goes when disposed. It stands for its path.</summary>
	public sealed class DataFolder : IDisposable
	{
		public string Path { get; } = DeviceRun.NewDataFolder ();

		public static implicit operator string (DataFolder folder) => folder.Path;

		public void Dispose ()
		{
			try { Directory.Delete (Path, true); } catch (IOException) { }
		}

		/// <summary>The lines of one of the server's logs (server/logs/name.jsonl), or none.</summary>
		public List<JObject> ServerLog (string name)
		{
			string file = System.IO.Path.Combine (Path, "server", "logs", name + ".jsonl");
			return File.Exists (file) ? File.ReadAllLines (file).Where (l => l.Trim ().Length > 0).Select (JObject.Parse).ToList () : new List<JObject> ();
		}

		/// <summary>
		/// The content server's shipped data, copied into this phone's server folder with each edit made
		/// (a text in one of the brand's files and what replaces it).
		/// </summary>
		public string ServerData (params (string file, string text, string replacement)[] edits)
		{
			string server = System.IO.Path.Combine (Path, "server");
			Server.ContentServer.CopyFolder (Server.ContentServer.ShippedDataFolder, server);
			foreach (var (file, text, replacement) in edits) {
				string target = System.IO.Path.Combine (server, "brands", "net.galnora.core", file);
				string content = File.ReadAllText (target);
				if (!content.Contains (text))
					throw new ArgumentException (file + " does not hold " + text);
				File.WriteAllText (target, content.Replace (text, replacement));
			}
			return server;
		}

		/// <summary>A PNG picture in the folder (for the camera or the gallery) of these ARGB pixels.</summary>
		public string Picture (int width, int height, int[] argb)
		{
			Directory.CreateDirectory (Path);
			string file = System.IO.Path.Combine (Path, "picture-" + Guid.NewGuid ().ToString ("N").Substring (0, 8) + ".png");
			var bitmap = Android.Graphics.Bitmap.CreateBitmap (width, height, Android.Graphics.Bitmap.Config.Argb8888);
			bitmap.SetPixels (argb, 0, width, 0, 0, width, height);
			using var stream = File.Create (file);
			bitmap.Compress (Android.Graphics.Bitmap.CompressFormat.Png, 100, stream);
			return file;
		}

		/// <summary>A picture of a QR code holding the text, made with ZXing.Net's writer.</summary>
		public string QrCode (string text)
		{
			var writer = new ZXing.BarcodeWriterPixelData {
				Format = ZXing.BarcodeFormat.QR_CODE,
				Options = new ZXing.Common.EncodingOptions { Width = 300, Height = 300, Margin = 2 },
			};
			var pixels = writer.Write (text);
			var argb = new int[pixels.Width * pixels.Height];
			Buffer.BlockCopy (pixels.Pixels, 0, argb, 0, pixels.Pixels.Length);
			return Picture (pixels.Width, pixels.Height, argb);
		}
	}
}
