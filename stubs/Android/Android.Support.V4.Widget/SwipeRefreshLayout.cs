// Stand-in for the Android Support library's SwipeRefreshLayout (v4): a layout around one scrolling
// child that a downward pull refreshes. A pull (touch down, move down far enough, lift) while enabled
// and not refreshing sets Refreshing and tells the refresh listeners; the app clears Refreshing.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.Widget
{
	public class SwipeRefreshLayout : ViewGroup
	{
		const float PullDistance = 64f * 3;

		IOnRefreshListener listener;
		float downY = float.NaN;

		public SwipeRefreshLayout (Context context) : base (context) { }
		public SwipeRefreshLayout (Context context, IAttributeSet attrs) : base (context, attrs) { }

		protected override void OnLayout (bool changed, int l, int t, int r, int b) { }

		public interface IOnRefreshListener : IJavaObject
		{
			void OnRefresh ();
		}

		sealed class RefreshListener : Java.Lang.Object, IOnRefreshListener
		{
			public EventHandler Handler;
			public void OnRefresh () => Handler?.Invoke (this, EventArgs.Empty);
		}

		public event EventHandler Refresh {
			add => listener = new RefreshListener { Handler = value };
			remove => listener = null;
		}

		public bool Refreshing { get; set; }

		public override bool OnInterceptTouchEvent (MotionEvent ev)
		{
			if (!Enabled || Refreshing)
				return false;
			switch (ev.ActionMasked) {
			case MotionEventActions.Down:
				downY = ev.GetY ();
				return false;
			case MotionEventActions.Move:
				return !float.IsNaN (downY) && ev.GetY () - downY > 8;
			}
			return false;
		}

		public override bool OnTouchEvent (MotionEvent ev)
		{
			if (!Enabled || Refreshing)
				return false;
			switch (ev.ActionMasked) {
			case MotionEventActions.Down:
				downY = ev.GetY ();
				return true;
			case MotionEventActions.Up:
				bool pulled = !float.IsNaN (downY) && ev.GetY () - downY >= PullDistance;
				downY = float.NaN;
				if (pulled) {
					Refreshing = true;
					listener?.OnRefresh ();
				}
				return true;
			case MotionEventActions.Cancel:
				downY = float.NaN;
				return true;
			}
			return true;
		}
	}
}
