// Stands in for ZXing.Net.Mobile's camera scanner (ZXing.Mobile: MobileBarcodeScanner,
// MobileBarcodeScanningOptions and its full-screen scanner activity). There is no camera: the
// device hands the picture the camera sees to MobileBarcodeScanner.CameraPicture (the path of a
// PNG file). Scan() opens the scanner screen (the app's custom overlay, when it gives one) and
// reads every picture the camera is given with ZXing.Net until one holds a barcode; the scan then
// closes with that result, and the picture is used up. Back on the scanner screen cancels the
// scan (the result is null).
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace ZXing.Mobile
{
	public class MobileBarcodeScanningOptions
	{
		public bool? AutoRotate { get; set; }
	}

	public class MobileBarcodeScanner
	{
		static readonly object gate = new object ();
		static string cameraPicture;
		static MobileBarcodeScanner scanning;
		static Context appContext;

		TaskCompletionSource<Result> pending;
		MobileBarcodeScanningOptions options;
		ZxingActivity screen;

		/// <summary>The device's camera: the path of the PNG picture it sees now (null: nothing).
		/// Setting it lets a running scan read it.</summary>
		public static string CameraPicture {
			get { lock (gate) return cameraPicture; }
			set {
				MobileBarcodeScanner active;
				lock (gate) {
					cameraPicture = value;
					active = scanning;
				}
				if (value != null)
					active?.Look ();
			}
		}

		public static void Initialize (Application app) => appContext = app;

		public bool UseCustomOverlay { get; set; }
		public View CustomOverlay { get; set; }
		public bool IsTorchOn { get; private set; }

		public void ToggleTorch () => IsTorchOn = !IsTorchOn;

		public Task<Result> Scan (MobileBarcodeScanningOptions options)
		{
			var context = appContext ?? Application.Context ?? throw new InvalidOperationException ("MobileBarcodeScanner.Initialize was not called");
			var tcs = new TaskCompletionSource<Result> (TaskCreationOptions.RunContinuationsAsynchronously);
			MobileBarcodeScanner previous;
			lock (gate) {
				previous = scanning;
				scanning = this;
				pending = tcs;
				this.options = options ?? new MobileBarcodeScanningOptions ();
			}
			previous?.Cancel ();
			ZxingActivity.Next = this;
			var intent = new Intent (context, typeof (ZxingActivity));
			intent.AddFlags (ActivityFlags.NewTask);
			context.StartActivity (intent);
			return tcs.Task;
		}

		/// <summary>Closes the scanner screen; the scan's result is null.</summary>
		public void Cancel () => Complete (null);

		internal void Shown (ZxingActivity activity)
		{
			screen = activity;
			Look ();
		}

		// Reads the camera's picture off the UI thread; a barcode ends the scan.
		void Look ()
		{
			string path = CameraPicture;
			if (path == null || pending == null)
				return;
			var opts = options;
			System.Threading.Tasks.Task.Run (() => {
				Result result;
				try {
					result = Decode (path, opts);
				} catch (Exception e) {
					Console.Error.WriteLine ("MobileBarcodeScanner: cannot read " + path + ": " + e.Message);
					return;
				}
				if (result == null)
					return;
				lock (gate) {
					if (cameraPicture == path)
						cameraPicture = null;
				}
				Complete (result);
			});
		}

		void Complete (Result result)
		{
			TaskCompletionSource<Result> tcs;
			lock (gate) {
				tcs = pending;
				pending = null;
				if (scanning == this)
					scanning = null;
			}
			if (tcs == null)
				return;
			// The result reaches the caller before the scanner's screen closes (as on a phone, where
			// the screen below resumes only after the system has closed the scanner).
			Looper.MainLooper.Enqueue (() => {
				var activity = screen;
				screen = null;
				tcs.TrySetResult (result);
				if (activity != null && !activity.IsFinishing)
					activity.Finish ();
			}, 0);
		}

		internal void ScreenClosed (ZxingActivity activity)
		{
			if (screen == activity)
				Complete (null);
		}

		/// <summary>Looks for a barcode in a PNG picture with ZXing.Net; null when there is none.</summary>
		public static Result Decode (string pngPath, MobileBarcodeScanningOptions options = null)
		{
			var picture = Android.Graphics.BitmapFactory.DecodeFile (pngPath) ?? throw new System.IO.InvalidDataException ("not a picture: " + pngPath);
			// ARGB ints lie in memory as B, G, R, A bytes.
			var bgra = System.Runtime.InteropServices.MemoryMarshal.AsBytes (picture.Pixels.AsSpan ()).ToArray ();
			var reader = new BarcodeReaderGeneric {
				AutoRotate = options?.AutoRotate ?? false,
			};
			reader.Options.TryHarder = true;
			var source = new RGBLuminanceSource (bgra, picture.Width, picture.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
			return reader.Decode (source);
		}
	}

	/// <summary>The full-screen scanner: shows the app's overlay (or the scanner's own texts) over the camera.</summary>
	internal sealed class ZxingActivity : Activity
	{
		internal static MobileBarcodeScanner Next;
		MobileBarcodeScanner scanner;

		public ZxingActivity () { }

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			scanner = Interlocked.Exchange (ref Next, null);
			View content;
			if (scanner != null && scanner.UseCustomOverlay && scanner.CustomOverlay != null) {
				content = scanner.CustomOverlay;
				(content.Parent as ViewGroup)?.RemoveView (content);
			} else {
				var layout = new LinearLayout (this) { Orientation = Orientation.Vertical };
				layout.AddView (new TextView (this) { Text = "Place a barcode in the camera viewfinder to scan it." });
				layout.AddView (new TextView (this) { Text = "Try to avoid shadows and glare." });
				content = layout;
			}
			SetContentView (content);
			if (scanner == null)
				Finish ();
		}

		protected override void OnResume ()
		{
			base.OnResume ();
			scanner?.Shown (this);
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			scanner?.ScreenClosed (this);
		}
	}
}
