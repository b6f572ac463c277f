// The app's own services: the script engine's functions (dialogs that wait for the user, a scan, the
// node store), the content provider other apps query, social login, the news feed, the rating and
// request dialogs, the permission prompts, the app's timer, the root check, image prefetching and the
// home screen widget.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Tests
{
	public class AppTests
	{
		static string After (DeviceRun run, string command) => run.Screens.First (s => s.StartsWith (command + "\n"));

		static void Delete (string folder)
		{
			try { Directory.Delete (folder, true); } catch (IOException) { }
		}

		/// <summary>A PNG picture of a QR code holding the text, made with ZXing.Net's writer.</summary>
		static string QrCode (string text)
		{
			string path = Path.Combine (Path.GetTempPath (), "app-code-" + Guid.NewGuid ().ToString ("N").Substring (0, 8) + ".png");
			var writer = new ZXing.BarcodeWriterPixelData {
				Format = ZXing.BarcodeFormat.QR_CODE,
				Options = new ZXing.Common.EncodingOptions { Width = 300, Height = 300, Margin = 2 },
			};
			var pixels = writer.Write (text);
			var argb = new int[pixels.Width * pixels.Height];
			Buffer.BlockCopy (pixels.Pixels, 0, argb, 0, pixels.Pixels.Length);
			var bitmap = Android.Graphics.Bitmap.CreateBitmap (pixels.Width, pixels.Height, Android.Graphics.Bitmap.Config.Argb8888);
			bitmap.SetPixels (argb, 0, pixels.Width, 0, 0, pixels.Width, pixels.Height);
			using var file = File.Create (path);
			bitmap.Compress (Android.Graphics.Bitmap.CompressFormat.Png, 100, file);
			return path;
		}

		// A screen whose script waits for the user keeps a thread busy until the answer: the device
		// shows it when its wait runs out, so these runs wait less.
		static readonly string[] ShortWait = { "--timeout", "10" };

		[Fact]
		public void A_pages_script_asks_the_user_scans_a_code_and_writes_the_quote_into_the_page ()
		{
			string data = DeviceRun.NewDataFolder (), code = QrCode ("CP-17");
			try {
				var run = DeviceRun.RunIn (data, null, ShortWait, "tap OK", "tap Cost calculator", "type \"Minutes of charging\" 30",
					"tap m_toggle_Switch", "tap OK", "tap m_toggle_Switch#2", "camera " + code, "back", "tap Cost calculator",
					"tap m_toggle_Switch", "tap Close");
				Assert.Contains ("\"Choose the minutes and the charger for a quote\"", run.Screens[2]);
				Assert.Contains ("TextView #title \"A note for quote " + Base64 ("S0") + "\"", run.Screens[2]);
				Assert.Contains ("\"Standard rate: 30 minutes cost £6.00\"", run.Screens[3]);
				// confirm: a question that waits for OK or Cancel; OK takes the rapid rate (toast).
				Assert.Contains ("TextView #message \"Rapid chargers cost more. Use the rapid rate?\"", run.Screens[4]);
				Assert.Contains ("toast: Rapid rate applied", run.Screens[5]);
				Assert.Contains ("\"Rapid rate: 30 minutes cost £10.50\"", run.Screens[5]);
				// scanBarcode: the scanner opens and its code comes back to the script.
				Assert.StartsWith ("tap m_toggle_Switch#2\n== ZxingActivity", run.Screens[6]);
				Assert.Contains ("\"Rapid rate: 30 minutes cost £10.50 at charge point CP-17\"", run.Screens[7]);
				// Opened again: the page's saved quote, and the note's title made with byteProcessor.
				Assert.Contains ("\"Rapid rate: 30 minutes cost £10.50 at charge point CP-17\"", run.Screens[9]);
				Assert.Contains ("TextView #title \"A note for quote " + Base64 ("R30CP-17") + "\"", run.Screens[9]);
				// alert: a message that waits for Close.
				Assert.Contains ("TextView #message \"Back to the standard rate\"", run.Screens[10]);
				Assert.Contains ("\"Standard rate: 30 minutes cost £6.00 at charge point CP-17\"", run.Last);
				Assert.DoesNotContain ("-- dialog", run.Last);
				Assert.DoesNotContain ("crash:", run.Output);
			} finally {
				File.Delete (code);
				Delete (data);
			}
		}

		static string Base64 (string text) => Convert.ToBase64String (Encoding.UTF8.GetBytes (text));
	}
}
