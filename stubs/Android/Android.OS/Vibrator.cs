// Stand-in for Android's Vibrator: the device records that it vibrated and for how long.
using System;
using Android.Runtime;

namespace Android.OS
{
	public class Vibrator : Java.Lang.Object
	{
		public Vibrator () { }
		public Vibrator (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		/// <summary>Total milliseconds the device has been asked to vibrate.</summary>
		public long VibratedMillis { get; private set; }

		public virtual void Vibrate (long milliseconds) { VibratedMillis += Math.Max (0, milliseconds); }
		public virtual void Cancel () { }
	}
}
