// Stand-in for the Android Support library's ActionBar (v7): the bar at the top of an activity with
// its title, logo, up button and (in tab navigation mode) its tabs. Two kinds: one that drives the
// Toolbar given to SetSupportActionBar, and one of the window, whose views are put first in the
// activity's content frame. Selecting a tab runs its listener with a fragment transaction of the
// activity's SupportFragmentManager, committed afterwards.
using System;
using System.Collections.Generic;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;

namespace Android.Support.V7.App
{
	public abstract class ActionBar : Java.Lang.Object
	{
		internal const int DisplayShowHome = 2;
		internal const int DisplayHomeAsUp = 4;
		internal const int DisplayShowTitle = 8;

		internal const int NavigationModeTabs = 2;

		internal readonly AppCompatActivity activity;
		readonly List<Tab> tabs = new List<Tab> ();
		Tab selectedTab;
		int displayOptions = DisplayShowHome | DisplayShowTitle;
		int navigationMode;
		int savedTabPosition = -1;
		string title;

		internal ActionBar (AppCompatActivity activity) { this.activity = activity; }

		// ---- what the bar shows ----

		public virtual string Title {
			get => title;
			set {
				title = value;
				Refresh ();
			}
		}

		internal int DisplayOptions {
			get => displayOptions;
			set {
				displayOptions = value;
				Refresh ();
			}
		}

		void SetDisplayOption (int option, bool on) => DisplayOptions = on ? displayOptions | option : displayOptions & ~option;

		public virtual void SetDisplayShowTitleEnabled (bool showTitle) => SetDisplayOption (DisplayShowTitle, showTitle);
		public virtual void SetDisplayHomeAsUpEnabled (bool showHomeAsUp) => SetDisplayOption (DisplayHomeAsUp, showHomeAsUp);

		public virtual void SetHomeButtonEnabled (bool enabled) { }
		public virtual void SetBackgroundDrawable (Drawable d) => BarView?.SetBackground (d);
		/// <summary>
		/// The logo is ignored in this stub, while the library passes it to the bar, which shows it
		/// when the logo display option is on.
		/// </summary>
		public virtual void SetLogo (Drawable logo) { }

		/// <summary>The view that shows the bar (the Toolbar, or the window bar's view).</summary>
		internal abstract View BarView { get; }

		/// <summary>Brings the bar's views up to date with its title, options and tabs.</summary>
		internal abstract void Refresh ();

		// ---- navigation tabs ----

		public virtual int NavigationMode {
			get => navigationMode;
			set {
				if (navigationMode == value)
					return;
				int old = navigationMode;
				navigationMode = value;
				if (old == NavigationModeTabs && value != NavigationModeTabs) {
					savedTabPosition = selectedTab?.Position ?? -1;
					SelectTab (null);
				}
				if (value == NavigationModeTabs && savedTabPosition >= 0 && savedTabPosition < tabs.Count) {
					SelectTab (tabs[savedTabPosition]);
					savedTabPosition = -1;
				}
				Refresh ();
			}
		}

		/// <summary>
		/// Tabs work on both kinds of bar here, while the library's Toolbar-backed bar throws on
		/// tab calls and only the window's bar has tabs.
		/// </summary>
		public virtual Tab NewTab () => new TabImpl (this);

		public virtual void AddTab (Tab tab) => AddTab (tab, tabs.Count, tabs.Count == 0);

		void AddTab (Tab tab, int position, bool setSelected)
		{
			var impl = (TabImpl) tab;
			if (impl.Callback == null)
				throw new InvalidOperationException ("Action Bar Tab must have a Callback");
			tabs.Insert (position, tab);
			Renumber ();
			Refresh ();
			if (setSelected)
				SelectTab (tab);
		}

		public virtual void SetSelectedNavigationItem (int position)
		{
			if (navigationMode == NavigationModeTabs)
				SelectTab (tabs[position]);
		}

		internal void SelectTab (Tab tab)
		{
			if (navigationMode != NavigationModeTabs) {
				savedTabPosition = tab?.Position ?? -1;
				return;
			}
			FragmentTransaction trans = activity.SupportFragmentManager.BeginTransaction ().DisallowAddToBackStack ();
			if (selectedTab == tab) {
				if (selectedTab != null)
					((TabImpl) selectedTab).Callback.OnTabReselected (selectedTab, trans);
			} else {
				if (selectedTab != null)
					((TabImpl) selectedTab).Callback.OnTabUnselected (selectedTab, trans);
				selectedTab = tab;
				if (selectedTab != null)
					((TabImpl) selectedTab).Callback.OnTabSelected (selectedTab, trans);
			}
			if (!trans.IsEmpty)
				trans.Commit ();
			Refresh ();
		}

		void Renumber ()
		{
			for (int i = 0; i < tabs.Count; i++)
				((TabImpl) tabs[i]).position = i;
		}

		public interface ITabListener : IJavaObject
		{
			void OnTabSelected (Tab tab, FragmentTransaction ft);
			void OnTabUnselected (Tab tab, FragmentTransaction ft);
			void OnTabReselected (Tab tab, FragmentTransaction ft);
		}

		public abstract class Tab : Java.Lang.Object
		{
			public abstract int Position { get; }
			public abstract Tab SetText (string text);
			public abstract Tab SetTag (Java.Lang.Object obj);
			public abstract Tab SetTabListener (ITabListener listener);
			public abstract void Select ();
		}

		internal sealed class TabImpl : Tab
		{
			readonly ActionBar bar;
			internal int position = -1;
			internal string text;
			internal ITabListener Callback;

			public TabImpl (ActionBar bar) { this.bar = bar; }

			public override int Position => position;

			public override Tab SetText (string text) { this.text = text; Changed (); return this; }
			/// <summary>
			/// The tag is dropped in this stub, while the library stores it so that it can be read
			/// back from the tab.
			/// </summary>
			public override Tab SetTag (Java.Lang.Object obj) => this;
			public override Tab SetTabListener (ITabListener listener) { Callback = listener; return this; }
			public override void Select () => bar.SelectTab (this);

			void Changed ()
			{
				if (position >= 0)
					bar.Refresh ();
			}
		}

		// ---- the tab strip both kinds of bar show ----

		internal void FillTabStrip (LinearLayout strip)
		{
			strip.RemoveAllViews ();
			strip.Visibility = navigationMode == NavigationModeTabs && tabs.Count > 0 ? ViewStates.Visible : ViewStates.Gone;
			if (navigationMode != NavigationModeTabs)
				return;
			foreach (var t in tabs) {
				var tab = (TabImpl) t;
				var tabView = new TextView (activity) { Text = tab.text ?? "" };
				tabView.Clickable = true;
				tabView.Selected = tab == selectedTab;
				tabView.Click += (s, e) => tab.Select ();
				strip.AddView (tabView);
			}
		}
	}

	/// <summary>The action bar of a Toolbar given to SetSupportActionBar.</summary>
	internal sealed class ToolbarActionBar : ActionBar
	{
		readonly Android.Support.V7.Widget.Toolbar toolbar;

		public ToolbarActionBar (Android.Support.V7.Widget.Toolbar toolbar, AppCompatActivity activity) : base (activity)
		{
			this.toolbar = toolbar;
			toolbar.SetActionBarHost (activity);
			base.Title = toolbar.Title ?? activity.Title;
		}

		internal override View BarView => toolbar;

		internal override void Refresh ()
		{
			toolbar.ShowTitle ((DisplayOptions & DisplayShowTitle) != 0 ? Title : null);
			toolbar.ShowActionBarNavigation ((DisplayOptions & DisplayHomeAsUp) != 0);
		}
	}

	/// <summary>The action bar of the window (no Toolbar): its views go first in the content frame.</summary>
	internal sealed class WindowDecorActionBar : ActionBar
	{
		readonly LinearLayout root;
		readonly Android.Support.V7.Widget.Toolbar bar;
		readonly LinearLayout tabStrip;

		public WindowDecorActionBar (AppCompatActivity activity) : base (activity)
		{
			root = new LinearLayout (activity) { Orientation = Orientation.Vertical };
			bar = new Android.Support.V7.Widget.Toolbar (activity);
			bar.SetActionBarHost (activity);
			root.AddView (bar);
			tabStrip = new LinearLayout (activity) { Orientation = Orientation.Horizontal, Visibility = ViewStates.Gone };
			root.AddView (tabStrip);
			base.Title = activity.Title;
		}

		internal override View BarView => root;

		internal void AttachToContent ()
		{
			var content = activity.ContentFrame;
			if (root.Parent == content && content.IndexOfChild (root) == 0)
				return;
			if (root.Parent is ViewGroup old)
				old.RemoveView (root);
			content.AddView (root, 0);
			Refresh ();
		}

		internal void DetachFromContent ()
		{
			if (root.Parent is ViewGroup old)
				old.RemoveView (root);
		}

		internal override void Refresh ()
		{
			bar.ShowTitle ((DisplayOptions & DisplayShowTitle) != 0 ? Title : null);
			bar.ShowActionBarNavigation ((DisplayOptions & DisplayHomeAsUp) != 0);
			FillTabStrip (tabStrip);
		}
	}
}
