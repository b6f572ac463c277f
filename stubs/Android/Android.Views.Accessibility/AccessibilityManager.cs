// Stand-in for Android's AccessibilityManager: no accessibility service runs on the device.

namespace Android.Views.Accessibility
{
	/// <summary>The device's accessibility manager (what Context.AccessibilityService gives).</summary>
	public sealed class AccessibilityManager : Java.Lang.Object
	{
		public static readonly AccessibilityManager Instance = new AccessibilityManager ();

		AccessibilityManager () { }

		/// <summary>False: no screen reader runs, unless the device turns one on.</summary>
		public bool IsEnabled { get; set; }
	}
}
