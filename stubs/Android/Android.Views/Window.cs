// Stand-in for Android's Window, WindowManager and Display: the one screen of the device.
// An activity's or dialog's Window keeps its flags, features and layout attributes.
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
	[Flags]
	public enum WindowManagerFlags
	{
		Secure = 8192,
	}

	public enum WindowFeatures
	{
		NoTitle = 1,
	}

	public class Window : Java.Lang.Object
	{
		public Window (Context context) { }

		public WindowManagerFlags Flags { get; private set; }

		public void AddFlags (WindowManagerFlags flags) => Flags |= flags;

		public bool RequestFeature (WindowFeatures featureId)
		{
			Features |= 1 << (int) featureId;
			return true;
		}

		public int Features { get; private set; }

		// The window's size and background are a matter of drawing only.
		public void SetLayout (int width, int height) { }

		/// <summary>The window's layout attributes (e.g. the screen brightness it asks for).</summary>
		public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams ();

		public void SetBackgroundDrawable (Drawable drawable) { }
	}

	public class WindowManagerLayoutParams : ViewGroup.LayoutParams
	{
		public WindowManagerLayoutParams () : base (MatchParent, MatchParent) { }

		/// <summary>0 (dark) to 1 (full); below 0 the user's brightness stays.</summary>
		public float ScreenBrightness { get; set; } = -1f;
	}

	public interface IWindowManager : IJavaObject
	{
		Display DefaultDisplay { get; }
	}

	/// <summary>The device's window manager (what Context.WindowService and Activity.WindowManager give).</summary>
	public sealed class WindowManager : Java.Lang.Object, IWindowManager
	{
		public static readonly WindowManager Instance = new WindowManager ();
		WindowManager () { }
		public Display DefaultDisplay => Display.Default;
	}

	public class Display : Java.Lang.Object
	{
		internal static readonly Display Default = new Display ();

		Display () { }

		public void GetMetrics (DisplayMetrics outMetrics) => outMetrics.SetTo (DisplayMetrics.Screen);
		public void GetRealMetrics (DisplayMetrics outMetrics) => outMetrics.SetTo (DisplayMetrics.Screen);
	}
}
