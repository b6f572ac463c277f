// Stand-in for the Android Support Design library's TabLayout: a strip of tabs, each a clickable view
// (its custom view, or a TextView with its text) that selects the tab; selecting tells the tab
// selected listeners. TabLayoutOnPageChangeListener keeps the selected tab in step with a ViewPager.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.Design.Widget
{
	public class TabLayout : FrameLayout
	{
		public const int GravityFill = 0;

		readonly List<Tab> tabs = new List<Tab> ();
		readonly List<IOnTabSelectedListener> listeners = new List<IOnTabSelectedListener> ();
		IOnTabSelectedListener setListener;
		readonly LinearLayout strip;
		Tab selectedTab;

		public TabLayout (Context context) : this (context, null) { }
		public TabLayout (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			strip = new LinearLayout (context) { Orientation = Orientation.Horizontal };
			AddView (strip);
		}

		public interface IOnTabSelectedListener : IJavaObject
		{
			void OnTabSelected (Tab tab);
			void OnTabUnselected (Tab tab);
			void OnTabReselected (Tab tab);
		}

		/// <summary>
		/// The gravity is only stored here and never changes the strip's layout, whereas the
		/// library uses it to fill or center the tabs.
		/// </summary>
		public int TabGravity { get; set; } = GravityFill;
		/// <summary>
		/// Does nothing in this stub; the library's TabLayout draws its selection indicator in this
		/// color.
		/// </summary>
		public void SetSelectedTabIndicatorColor (int color) { }

		public int TabCount => tabs.Count;
		public int SelectedTabPosition => selectedTab?.Position ?? -1;

		public Tab NewTab () => new Tab (this);
		public Tab GetTabAt (int index) => index >= 0 && index < tabs.Count ? tabs[index] : null;

		public void AddTab (Tab tab) => AddTab (tab, tabs.Count == 0);
		public void AddTab (Tab tab, bool setSelected) => AddTab (tab, tabs.Count, setSelected);

		public void AddTab (Tab tab, int position, bool setSelected)
		{
			if (tab.parent != this)
				throw new ArgumentException ("Tab belongs to a different TabLayout.");
			tabs.Insert (position, tab);
			for (int i = 0; i < tabs.Count; i++)
				tabs[i].position = i;
			strip.AddView (tab.view, position);
			if (setSelected)
				tab.Select ();
		}

		public void SetOnTabSelectedListener (IOnTabSelectedListener listener)
		{
			if (setListener != null)
				listeners.Remove (setListener);
			setListener = listener;
			if (listener != null)
				AddOnTabSelectedListener (listener);
		}

		public void AddOnTabSelectedListener (IOnTabSelectedListener listener)
		{
			if (listener != null && !listeners.Contains (listener))
				listeners.Add (listener);
		}

		internal void SelectTab (Tab tab)
		{
			if (selectedTab == tab) {
				if (selectedTab != null)
					foreach (var l in listeners.ToList ())
						l.OnTabReselected (tab);
				return;
			}
			var old = selectedTab;
			if (old != null) {
				old.view.Selected = false;
				foreach (var l in listeners.ToList ())
					l.OnTabUnselected (old);
			}
			selectedTab = tab;
			if (tab != null) {
				tab.view.Selected = true;
				foreach (var l in listeners.ToList ())
					l.OnTabSelected (tab);
			}
		}

		public sealed class Tab : Java.Lang.Object
		{
			internal readonly TabLayout parent;
			internal readonly LinearLayout view;
			internal int position = -1;
			readonly TextView textView;

			internal Tab (TabLayout parent)
			{
				this.parent = parent;
				view = new LinearLayout (parent.Context) { Clickable = true };
				view.Click += (s, e) => Select ();
				textView = new TextView (parent.Context);
				view.AddView (textView);
			}

			public int Position => position;

			public Tab SetCustomView (View view)
			{
				this.view.RemoveAllViews ();
				if (view != null) {
					if (view.Parent is ViewGroup old)
						old.RemoveView (view);
					this.view.AddView (view);
				} else
					this.view.AddView (textView);
				return this;
			}

			public void Select () => parent.SelectTab (this);
		}

		public class TabLayoutOnPageChangeListener : Java.Lang.Object, Android.Support.V4.View.ViewPager.IOnPageChangeListener
		{
			readonly WeakReference<TabLayout> tabLayout;

			public TabLayoutOnPageChangeListener (TabLayout tabLayout)
			{
				this.tabLayout = new WeakReference<TabLayout> (tabLayout);
			}

			/// <summary>
			/// Only page selection is followed here; the library's listener also moves the
			/// indicator as the pager scrolls.
			/// </summary>
			public virtual void OnPageSelected (int position)
			{
				if (tabLayout.TryGetTarget (out var tl) && tl.SelectedTabPosition != position && position < tl.TabCount)
					tl.SelectTab (tl.GetTabAt (position));
			}
		}
	}
}
