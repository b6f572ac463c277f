// Stand-in for the Android Support library's ViewDragHelper (v4): drags a child of its parent with the
// touch events it is given (asking its Callback which child may be captured and where it may go), and
// settles a child at a position. With nothing animated, settling moves the child there at once.
using System;
using Android.Views;

namespace Android.Support.V4.Widget
{
	using View = Android.Views.View;

	public class ViewDragHelper : Java.Lang.Object
	{
		public const int StateIdle = 0;
		public const int StateDragging = 1;
		public const int StateSettling = 2;

		readonly ViewGroup parent;
		readonly Callback callback;
		View captured;
		int state = StateIdle;
		float lastX, lastY, downX, downY;
		long lastTime;
		float velocityX, velocityY;

		ViewDragHelper (ViewGroup parent, Callback callback)
		{
			this.parent = parent ?? throw new ArgumentException ("Parent view may not be null");
			this.callback = callback ?? throw new ArgumentException ("Callback may not be null");
		}
		/// <summary>
		/// Sensitivity is ignored and there is no touch slop; the library scales its touch slop by
		/// sensitivity before a drag starts.
		/// </summary>
		public static ViewDragHelper Create (ViewGroup forParent, float sensitivity, Callback cb) => new ViewDragHelper (forParent, cb);

		public abstract class Callback : Java.Lang.Object
		{
			public virtual void OnViewDragStateChanged (int state) { }
			public virtual void OnViewPositionChanged (View changedView, int left, int top, int dx, int dy) { }
			public virtual void OnViewCaptured (View capturedChild, int activePointerId) { }
			public virtual void OnViewReleased (View releasedChild, float xvel, float yvel) { }
			public virtual int GetViewHorizontalDragRange (View child) => 0;
			public virtual int GetViewVerticalDragRange (View child) => 0;
			public abstract bool TryCaptureView (View child, int pointerId);
			public virtual int ClampViewPositionHorizontal (View child, int left, int dx) => 0;
			public virtual int ClampViewPositionVertical (View child, int top, int dy) => 0;
		}

		void SetState (int newState)
		{
			if (state == newState)
				return;
			state = newState;
			callback.OnViewDragStateChanged (newState);
			if (newState == StateIdle)
				captured = null;
		}

		void CaptureChildView (View childView, int activePointerId)
		{
			captured = childView;
			callback.OnViewCaptured (childView, activePointerId);
			SetState (StateDragging);
		}

		View FindTopChildUnder (int x, int y)
		{
			for (int i = parent.ChildCount - 1; i >= 0; i--) {
				var child = parent.GetChildAt (i);
				if (x >= child.Left && x < child.Right && y >= child.Top && y < child.Bottom)
					return child;
			}
			return null;
		}

		void MoveTo (View child, int left, int top)
		{
			int dx = left - child.Left, dy = top - child.Top;
			if (dx == 0 && dy == 0)
				return;
			child.Layout (left, top, left + child.Width, top + child.Height);
			callback.OnViewPositionChanged (child, left, top, dx, dy);
		}

		public bool ShouldInterceptTouchEvent (MotionEvent ev)
		{
			ProcessTouchEvent (ev);
			return state == StateDragging;
		}

		public void ProcessTouchEvent (MotionEvent ev)
		{
			float x = ev.GetX (), y = ev.GetY ();
			long now = ev.EventTime;
			switch (ev.ActionMasked) {
			// Only the first pointer is tracked, always with pointer id 0; the library follows
			// each pointer by its own id.
			case MotionEventActions.Down:
				downX = lastX = x;
				downY = lastY = y;
				lastTime = now;
				velocityX = velocityY = 0;
				var child = FindTopChildUnder ((int) x, (int) y);
				if (child != null && callback.TryCaptureView (child, 0))
					CaptureChildView (child, 0);
				break;
			case MotionEventActions.Move:
				if (captured == null) {
					var under = FindTopChildUnder ((int) downX, (int) downY);
					if (under != null && callback.TryCaptureView (under, 0))
						CaptureChildView (under, 0);
				}
				if (captured != null && state == StateDragging) {
					int dx = (int) (x - lastX), dy = (int) (y - lastY);
					int left = callback.ClampViewPositionHorizontal (captured, captured.Left + dx, dx);
					int top = callback.ClampViewPositionVertical (captured, captured.Top + dy, dy);
					// A zero horizontal range pins the view's left edge here, while the library
					// uses the ranges only for its slop checks and moves the view to whatever the
					// clamp methods return.
					if (callback.GetViewHorizontalDragRange (captured) == 0)
						left = captured.Left;
					MoveTo (captured, left, top);
				}
				// The velocity comes from the last move alone; the library uses a VelocityTracker
				// over the gesture and clamps the result to the maximum fling velocity.
				long dt = Math.Max (1, now - lastTime);
				velocityX = (x - lastX) * 1000f / dt;
				velocityY = (y - lastY) * 1000f / dt;
				lastX = x;
				lastY = y;
				lastTime = now;
				break;
			case MotionEventActions.Up:
			case MotionEventActions.Cancel:
				if (captured != null && state == StateDragging) {
					callback.OnViewReleased (captured, velocityX, velocityY);
					if (state == StateDragging)
						SetState (StateIdle);
				}
				break;
			}
		}

		/// <summary>Moves the captured view to the position (at once) and settles.</summary>
		public bool SettleCapturedViewAt (int finalLeft, int finalTop)
		{
			if (captured == null)
				throw new InvalidOperationException ("Cannot settleCapturedViewAt outside of a call to Callback#onViewReleased");
			return Settle (captured, finalLeft, finalTop);
		}

		public bool SmoothSlideViewTo (View child, int finalLeft, int finalTop)
		{
			captured = child;
			return Settle (child, finalLeft, finalTop);
		}

		bool Settle (View child, int finalLeft, int finalTop)
		{
			if (child.Left == finalLeft && child.Top == finalTop) {
				SetState (StateIdle);
				return false;
			}
			SetState (StateSettling);
			MoveTo (child, finalLeft, finalTop);
			return true;
		}

		/// <summary>Finishes a settle (the move was made when it started).</summary>
		public bool ContinueSettling (bool deferCallbacks)
		{
			if (state == StateSettling)
				SetState (StateIdle);
			return false;
		}
	}
}
