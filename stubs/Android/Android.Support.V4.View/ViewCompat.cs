// Stand-in for the Android Support library's view helpers (v4): ViewCompat, GravityCompat,
// MenuItemCompat and MenuCompat. With nothing drawn, invalidation runs the view's ComputeScroll on
// the UI thread (as the next animation frame would); a menu item keeps how it shows in the bar.
using System;
using System.Runtime.CompilerServices;
using Android.OS;
using Android.Runtime;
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

		static readonly ConditionalWeakTable<IMenuItem, Box> showAsAction = new ConditionalWeakTable<IMenuItem, Box> ();

		sealed class Box { public int value; }

		public static void SetShowAsAction (IMenuItem item, int actionEnum) => showAsAction.GetOrCreateValue (item).value = actionEnum;
	}

	public static class MenuCompat
	{
		[Obsolete ("deprecated")]
		public static void SetShowAsAction (IMenuItem item, int actionEnum) => MenuItemCompat.SetShowAsAction (item, actionEnum);
	}
}
