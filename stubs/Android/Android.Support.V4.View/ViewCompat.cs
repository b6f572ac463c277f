// Stand-in for the Android Support library's view helpers (v4): ViewCompat, GravityCompat,
// MenuItemCompat and MenuCompat. With nothing drawn, invalidation runs the view's ComputeScroll on
// the UI thread (as the next animation frame would).
using Android.OS;
using Android.Views;

namespace Android.Support.V4.View
{
	public static class ViewCompat
	{
		/// <summary>On the next frame the view computes its scroll (a settling drag helper moves on).</summary>
		public static void PostInvalidateOnAnimation (Android.Views.View view)
		{
			if (view == null)
				return;
			Looper.MainLooper.Enqueue (view.ComputeScroll, 16);
		}
	}

	public static class GravityCompat
	{
		public const int Start = 8388611;
		public const int End = 8388613;
		public const int RelativeHorizontalGravityMask = 8388615;
	}

	public static class MenuItemCompat
	{
		public const int ShowAsActionIfRoom = 1;

		// Whether an item shows in the bar or the overflow is a matter of drawing: every item is in the menu.
		public static void SetShowAsAction (IMenuItem item, int actionEnum) { }
	}

	public static class MenuCompat
	{
		public static void SetShowAsAction (IMenuItem item, int actionEnum) => MenuItemCompat.SetShowAsAction (item, actionEnum);
	}
}
