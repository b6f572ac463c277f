// Stand-in for the Android Support library's ViewPager and PagerAdapter (v4): a layout that shows one
// page of its adapter at a time. When an adapter is set (or notifies a change, or the current item
// changes) the pager asks the adapter for the current page and OffscreenPageLimit pages each side of
// it, so their views are its children, ordered by position; CurrentItem is the page on screen.
// Page changes are told to the page change listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.View
{
	public abstract class PagerAdapter : Java.Lang.Object
	{
		public const int PositionUnchanged = -1;
		public const int PositionNone = -2;

		internal ViewPager pager;

		protected PagerAdapter () { }

		public abstract int Count { get; }

		public virtual void StartUpdate (ViewGroup container) { }

		public virtual Java.Lang.Object InstantiateItem (ViewGroup container, int position) =>
			throw new NotSupportedException ("Required method instantiateItem was not overridden");

		public virtual void DestroyItem (ViewGroup container, int position, Java.Lang.Object @object) =>
			throw new NotSupportedException ("Required method destroyItem was not overridden");

		public virtual void SetPrimaryItem (ViewGroup container, int position, Java.Lang.Object @object) { }

		public virtual void FinishUpdate (ViewGroup container) { }

		public abstract bool IsViewFromObject (Android.Views.View view, Java.Lang.Object @object);

		public virtual int GetItemPosition (Java.Lang.Object @object) => PositionUnchanged;

		public virtual Java.Lang.ICharSequence GetPageTitleFormatted (int position) => null;

		public virtual void NotifyDataSetChanged () => pager?.DataSetChanged ();
	}

	public class ViewPager : ViewGroup
	{
		sealed class ItemInfo
		{
			public Java.Lang.Object obj;
			public int position;
		}

		readonly List<ItemInfo> items = new List<ItemInfo> ();
		readonly List<IOnPageChangeListener> listeners = new List<IOnPageChangeListener> ();
		PagerAdapter adapter;
		int curItem;
		int offscreenPageLimit = 1;
		bool populated;
		bool populatePosted;

		public ViewPager (Context context) : base (context) { }
		public ViewPager (Context context, IAttributeSet attrs) : base (context, attrs) { }

		protected override void OnLayout (bool changed, int l, int t, int r, int b) { }

		public interface IOnPageChangeListener : IJavaObject
		{
			void OnPageSelected (int position);
		}

		public void AddOnPageChangeListener (IOnPageChangeListener listener)
		{
			if (listener != null)
				listeners.Add (listener);
		}

		// ---- the adapter and the pages ----

		public PagerAdapter Adapter {
			get => adapter;
			set {
				if (adapter != null) {
					adapter.pager = null;
					adapter.StartUpdate (this);
					foreach (var ii in items.ToList ())
						adapter.DestroyItem (this, ii.position, ii.obj);
					adapter.FinishUpdate (this);
					items.Clear ();
					RemoveAllViews ();
				}
				adapter = value;
				curItem = 0;
				populated = false;
				if (adapter != null) {
					adapter.pager = this;
					SchedulePopulate ();
				}
			}
		}

		public int OffscreenPageLimit {
			get => offscreenPageLimit;
			set {
				offscreenPageLimit = Math.Max (1, value);
				if (populated)
					Populate ();
			}
		}

		public void SetCurrentItem (int item, bool smoothScroll)
		{
			if (adapter == null || adapter.Count <= 0)
				return;
			item = Math.Max (0, Math.Min (item, adapter.Count - 1));
			bool changed = item != curItem;
			curItem = item;
			if (populated)
				Populate ();
			if (changed)
				foreach (var l in listeners.ToList ())
					l.OnPageSelected (item);
		}

		// The pages are made after the code that set the adapter has run (as on Android, at the
		// pager's first layout); a change of the current item after that makes them at once.
		void SchedulePopulate ()
		{
			if (populatePosted)
				return;
			populatePosted = true;
			Looper.MainLooper.Enqueue (() => {
				populatePosted = false;
				if (adapter != null)
					Populate ();
			}, 0);
		}

		internal void DataSetChanged ()
		{
			if (adapter == null)
				return;
			int count = adapter.Count;
			bool updating = false;
			foreach (var ii in items.ToList ()) {
				int newPos = adapter.GetItemPosition (ii.obj);
				if (newPos == PagerAdapter.PositionUnchanged)
					continue;
				if (!updating) {
					adapter.StartUpdate (this);
					updating = true;
				}
				if (newPos == PagerAdapter.PositionNone) {
					items.Remove (ii);
					adapter.DestroyItem (this, ii.position, ii.obj);
					if (curItem == ii.position)
						curItem = Math.Max (0, Math.Min (curItem, count - 1));
				} else {
					if (ii.position == curItem)
						curItem = newPos;
					ii.position = newPos;
				}
			}
			if (updating)
				adapter.FinishUpdate (this);
			if (curItem >= count)
				curItem = Math.Max (0, count - 1);
			if (populated)
				Populate ();
			else
				SchedulePopulate ();
		}

		void Populate ()
		{
			if (adapter == null)
				return;
			populated = true;
			int count = adapter.Count;
			adapter.StartUpdate (this);
			if (count == 0) {
				foreach (var ii in items.ToList ())
					adapter.DestroyItem (this, ii.position, ii.obj);
				items.Clear ();
				adapter.FinishUpdate (this);
				return;
			}
			curItem = Math.Max (0, Math.Min (curItem, count - 1));
			int start = Math.Max (0, curItem - offscreenPageLimit);
			int end = Math.Min (count - 1, curItem + offscreenPageLimit);
			foreach (var ii in items.ToList ())
				if (ii.position < start || ii.position > end) {
					items.Remove (ii);
					adapter.DestroyItem (this, ii.position, ii.obj);
				}
			for (int pos = start; pos <= end; pos++)
				if (!items.Any (ii => ii.position == pos))
					items.Add (new ItemInfo { obj = adapter.InstantiateItem (this, pos), position = pos });
			var cur = items.FirstOrDefault (ii => ii.position == curItem);
			adapter.SetPrimaryItem (this, curItem, cur?.obj);
			adapter.FinishUpdate (this);
			OrderChildren ();
		}

		/// <summary>Orders the page views by their position (other children stay after them).</summary>
		void OrderChildren ()
		{
			var pages = new List<(int pos, Android.Views.View view)> ();
			for (int i = 0; i < ChildCount; i++) {
				var child = GetChildAt (i);
				var ii = items.FirstOrDefault (it => adapter.IsViewFromObject (child, it.obj));
				if (ii != null)
					pages.Add ((ii.position, child));
			}
			var ordered = pages.OrderBy (p => p.pos).ToList ();
			for (int i = 0; i < ordered.Count; i++) {
				var view = ordered[i].view;
				if (IndexOfChild (view) == i)
					continue;
				var lp = view.LayoutParameters;
				RemoveView (view);
				AddView (view, i, lp ?? GenerateDefaultLayoutParams ());
			}
		}

		/// <summary>The view of the page on screen, or null.</summary>
		public Android.Views.View CurrentPageView {
			get {
				if (adapter == null)
					return null;
				var ii = items.FirstOrDefault (it => it.position == curItem);
				if (ii == null)
					return null;
				for (int i = 0; i < ChildCount; i++)
					if (adapter.IsViewFromObject (GetChildAt (i), ii.obj))
						return GetChildAt (i);
				return null;
			}
		}
	}
}
