// Stand-in for the Android Support library's Toolbar (v7) and AppCompatImageButton: a bar that holds
// a navigation button, a title and the app's own child views. As on Android, the navigation button
// and the title are views of the toolbar (the button first), created when they are needed. When the
// toolbar is an activity's action bar, its navigation button sends the home item to the activity,
// unless the app (or an ActionBarDrawerToggle) gave it another click listener.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.V7.Widget
{
	public class Toolbar : ViewGroup
	{
		AppCompatImageButton navButton;
		TextView titleView;
		string title;
		Color? titleColor;
		Drawable navigationIcon;
		bool actionBarUp;
		AppCompatActivity actionBarHost;
		View.IOnClickListener navigationListener;

		public Toolbar (Context context) : base (context) { }
		public Toolbar (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			string t = attrs?.GetAttributeValue (LayoutInflater.AndroidNamespace, "title");
			if (!string.IsNullOrEmpty (t))
				Title = LayoutInflater.ResolveText (context, t);
		}

		protected override void OnLayout (bool changed, int l, int t, int r, int b) { }

		// ---- title ----

		public virtual string Title {
			get => title;
			set {
				title = value;
				if (!string.IsNullOrEmpty (value)) {
					if (titleView == null) {
						titleView = new TextView (Context);
						if (titleColor.HasValue)
							titleView.SetTextColor (titleColor.Value);
					}
					titleView.Text = value;
					if (titleView.Parent == null)
						AddView (titleView, navButton != null && navButton.Parent == this ? 1 : 0);
				} else if (titleView != null && titleView.Parent == this)
					RemoveView (titleView);
			}
		}

		public void SetTitleTextColor (int color) => SetTitleTextColor (new Color (color));

		public void SetTitleTextColor (Color color)
		{
			titleColor = color;
			titleView?.SetTextColor (color);
		}

		// ---- navigation button ----

		public Drawable NavigationIcon {
			get => navigationIcon;
			set {
				navigationIcon = value;
				UpdateNavButton ();
			}
		}

		public void SetNavigationIcon (Drawable icon) => NavigationIcon = icon;

		internal string NavigationContentDescription { get; set; }

		public event EventHandler<NavigationClickEventArgs> NavigationClick {
			add => navigationListener = new NavigationClickListener { Handler = value };
			remove => navigationListener = null;
		}

		public class NavigationClickEventArgs : EventArgs
		{
			public NavigationClickEventArgs (View view) { View = view; }
			public View View { get; }
		}

		sealed class NavigationClickListener : Java.Lang.Object, View.IOnClickListener
		{
			public EventHandler<NavigationClickEventArgs> Handler;
			public void OnClick (View v) => Handler?.Invoke (v, new NavigationClickEventArgs (v));
		}

		internal void SetActionBarHost (AppCompatActivity host) => actionBarHost = host;

		/// <summary>The action bar's up button (home as up).</summary>
		internal void ShowActionBarNavigation (bool up)
		{
			actionBarUp = up;
			UpdateNavButton ();
		}

		/// <summary>The action bar's title (null when the bar does not show a title).</summary>
		internal void ShowTitle (string text) => Title = text;

		void UpdateNavButton ()
		{
			bool show = navigationIcon != null || actionBarUp;
			if (show) {
				if (navButton == null) {
					navButton = new AppCompatImageButton (Context);
					navButton.Click += (s, e) => OnNavigationClick ();
				}
				navButton.ContentDescription = NavigationContentDescription ?? "Navigate up";
				navButton.SetImageDrawable (navigationIcon);
				if (navButton.Parent == null)
					AddView (navButton, 0);
			} else if (navButton != null && navButton.Parent == this)
				RemoveView (navButton);
		}

		void OnNavigationClick ()
		{
			if (navigationListener != null)
				navigationListener.OnClick (navButton);
			else
				actionBarHost?.NavigateHome ();
		}

		// ---- menu ----

		public Drawable OverflowIcon { get; set; }
	}

	public class AppCompatImageButton : ImageButton
	{
		public AppCompatImageButton (Context context) : base (context) { }
	}
}
