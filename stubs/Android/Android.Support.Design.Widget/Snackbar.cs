// Stand-in for the Android Support Design library's Snackbar: a short message at the bottom of the
// screen with an optional action. Showing it records its text as a toast does
// (ActivityThread.ShowToast) and puts its view (the message and, with an action, a Button) into the
// nearest CoordinatorLayout or content frame above the given view, where the device sees and taps it;
// the action runs the app's handler and dismisses the snackbar. One snackbar shows at a time; short
// and long ones go away by themselves, indefinite ones when dismissed.
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.Support.Design.Widget
{
	public sealed class Snackbar : Java.Lang.Object
	{
		public const int LengthIndefinite = -2;
		public const int LengthShort = -1;
		public const int LengthLong = 0;

		static Snackbar current;

		readonly ViewGroup targetParent;
		readonly LinearLayout view;
		readonly TextView messageView;
		readonly Button actionView;
		string text;
		int duration;
		bool shown;
		int showCount;

		Snackbar (ViewGroup parent, Context context)
		{
			targetParent = parent;
			view = new LinearLayout (context) { Orientation = Orientation.Horizontal };
			messageView = new TextView (context);
			actionView = new Button (context) { Visibility = ViewStates.Gone };
			view.AddView (messageView);
			view.AddView (actionView);
		}

		public static Snackbar Make (View view, string text, int duration)
		{
			var parent = FindSuitableParent (view);
			if (parent == null)
				throw new ArgumentException ("No suitable parent found from the given view. Please provide a valid view.");
			var snackbar = new Snackbar (parent, parent.Context);
			snackbar.SetText (text);
			snackbar.duration = duration;
			return snackbar;
		}

		static ViewGroup FindSuitableParent (View view)
		{
			ViewGroup fallback = null;
			for (var v = view; v != null; v = v.Parent as View) {
				if (v is CoordinatorLayout cl)
					return cl;
				if (v is FrameLayout fl) {
					if (fl.Id == Android.Resource.Id.Content)
						return fl;
					fallback = fl;
				}
			}
			return fallback ?? view?.RootView as ViewGroup;
		}

		public Snackbar SetText (string message)
		{
			text = message;
			messageView.Text = message ?? "";
			return this;
		}

		public Snackbar SetAction (string text, Action<View> clickHandler)
		{
			actionView.Text = text ?? "";
			actionView.Visibility = string.IsNullOrEmpty (text) || clickHandler == null ? ViewStates.Gone : ViewStates.Visible;
			actionView.Click += (s, e) => {
				clickHandler?.Invoke (actionView);
				Dismiss ();
			};
			return this;
		}

		public void Show ()
		{
			void Run ()
			{
				if (current != null && current != this)
					current.Dismiss ();
				current = this;
				ActivityThread.ShowToast (text);
				if (!shown) {
					shown = true;
					if (view.Parent is ViewGroup old)
						old.RemoveView (view);
					targetParent.AddView (view);
				}
				int token = ++showCount;
				if (duration != LengthIndefinite) {
					int ms = duration == LengthShort ? 1500 : duration == LengthLong ? 2750 : duration;
					Looper.MainLooper.Enqueue (() => {
						if (showCount == token)
							Dismiss ();
					}, ms);
				}
			}
			if (Looper.MainLooper.IsCurrentThread)
				Run ();
			else
				Looper.MainLooper.Enqueue (Run, 0);
		}

		public void Dismiss ()
		{
			void Run ()
			{
				if (current == this)
					current = null;
				if (!shown)
					return;
				shown = false;
				showCount++;
				if (view.Parent is ViewGroup parent)
					parent.RemoveView (view);
			}
			if (Looper.MainLooper.IsCurrentThread)
				Run ();
			else
				Looper.MainLooper.Enqueue (Run, 0);
		}
	}
}
