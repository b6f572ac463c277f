// Stand-in for Android's Vibrator: the device records that it vibrated and for how long.
using System;

namespace Android.OS
{
	public class Vibrator : Java.Lang.Object
	{
		public Vibrator () { }

		/// <summary>Total milliseconds the device has been asked to vibrate.</summary>
		public long VibratedMillis { get; private set; }

		public virtual void Vibrate (long milliseconds) { VibratedMillis += Math.Max (0, milliseconds); }
	}
}
