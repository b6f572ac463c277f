// Stand-in for Android's input events (MotionEvent, KeyEvent, Keycode), GestureDetector,
// ViewConfiguration and KeyCharacterMap. The device makes the events with Obtain / the KeyEvent
// constructor and hands them to View.DispatchTouchEvent / View.DispatchKeyEvent.
using System;
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
	public enum MotionEventActions
	{
		Down = 0,
		Up = 1,
		Move = 2,
		Cancel = 3,
		Mask = 255,
	}

	public sealed class MotionEvent : Java.Lang.Object
	{
		float x, y, rawX, rawY;

		MotionEvent () { }

		public static MotionEvent Obtain (long downTime, long eventTime, MotionEventActions action, float x, float y, MetaKeyStates metaState) =>
			new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, x = x, y = y, rawX = x, rawY = y };

		public static MotionEvent Obtain (MotionEvent other) =>
			new MotionEvent { DownTime = other.DownTime, EventTime = other.EventTime, Action = other.Action, x = other.x, y = other.y, rawX = other.rawX, rawY = other.rawY };

		public long DownTime { get; private set; }
		public long EventTime { get; private set; }
		public MotionEventActions Action { get; set; }
		public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;
		public float GetX () => x;
		public float GetY () => y;
		public float RawY => rawY;
	}

	[Flags]
	public enum MetaKeyStates
	{
		None = 0,
	}

	public enum KeyEventActions
	{
		Down = 0,
		Up = 1,
	}

	public enum Keycode
	{
		Back = 4,
		DpadCenter = 23,
		Enter = 66,
	}

	public class KeyEvent : Java.Lang.Object
	{
		public KeyEvent (KeyEventActions action, Keycode code)
		{
			Action = action;
			KeyCode = code;
		}

		public KeyEventActions Action { get; }
		public Keycode KeyCode { get; }
	}

	public class GestureDetector : Java.Lang.Object
	{
		readonly IOnGestureListener listener;
		MotionEvent down;

		public interface IOnGestureListener : IJavaObject
		{
			bool OnDown (MotionEvent e);
			bool OnFling (MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
			bool OnScroll (MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
			bool OnSingleTapUp (MotionEvent e);
		}

		public GestureDetector (IOnGestureListener listener) { this.listener = listener; }

		/// <summary>Down -> OnDown; Move -> OnScroll; Up -> OnSingleTapUp when it did not move, else OnFling.</summary>
		public virtual bool OnTouchEvent (MotionEvent e)
		{
			switch (e.ActionMasked) {
			case MotionEventActions.Down:
				down = MotionEvent.Obtain (e);
				return listener.OnDown (e);
			case MotionEventActions.Move:
				// The distances are measured from the down point each time, where Android's
				// onScroll gets the distance since the previous scroll event.
				return down != null && listener.OnScroll (down, e, down.GetX () - e.GetX (), down.GetY () - e.GetY ());
			case MotionEventActions.Up:
				if (down == null)
					return false;
				var start = down;
				down = null;
				float dx = e.GetX () - start.GetX (), dy = e.GetY () - start.GetY ();
				// A fixed 8-pixel slop stands in for Android's scaled touch slop, and any larger
				// move ends in OnFling at the average speed; Android flings only above its minimum
				// fling velocity.
				if (Math.Abs (dx) < 8 && Math.Abs (dy) < 8)
					return listener.OnSingleTapUp (e);
				float seconds = Math.Max (1, e.EventTime - start.EventTime) / 1000f;
				return listener.OnFling (start, e, dx / seconds, dy / seconds);
			}
			return false;
		}
	}

	public class ViewConfiguration : Java.Lang.Object
	{
		static readonly ViewConfiguration instance = new ViewConfiguration ();

		public static ViewConfiguration Get (Context context) => instance;

		/// <summary>The device has no hardware menu key.</summary>
		public bool HasPermanentMenuKey => false;
	}

	public class KeyCharacterMap : Java.Lang.Object
	{
		/// <summary>The device has a back key (the device program's back command).</summary>
		public static bool DeviceHasKey (Keycode keyCode) => keyCode == Keycode.Back;
	}
}
