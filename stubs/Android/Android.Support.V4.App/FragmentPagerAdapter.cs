// Stand-in for the Android Support library's FragmentPagerAdapter (v4): a PagerAdapter whose pages
// are fragments, added to the pager (their container) through the given FragmentManager under the tag
// "android:switcher:<pager id>:<item id>"; pages that leave the pager's range are detached, pages
// that come back are attached again.
using System;
using Android.Views;

namespace Android.Support.V4.App
{
	using View = Android.Views.View;

	public abstract class FragmentPagerAdapter : Android.Support.V4.View.PagerAdapter
	{
		readonly FragmentManager fragmentManager;
		FragmentTransaction curTransaction;
		Fragment currentPrimaryItem;

		protected FragmentPagerAdapter (FragmentManager fm) { fragmentManager = fm; }

		public abstract Fragment GetItem (int position);

		public virtual long GetItemId (int position) => position;

		static string MakeFragmentName (int viewId, long id) => "android:switcher:" + viewId + ":" + id;

		public override void StartUpdate (ViewGroup container)
		{
			if (container.Id == -1)
				throw new InvalidOperationException ("ViewPager with adapter " + this + " requires a view id");
		}

		public override Java.Lang.Object InstantiateItem (ViewGroup container, int position)
		{
			curTransaction ??= fragmentManager.BeginTransaction ();
			long itemId = GetItemId (position);
			string name = MakeFragmentName (container.Id, itemId);
			var fragment = fragmentManager.FindFragmentByTag (name);
			if (fragment != null)
				curTransaction.Attach (fragment);
			else {
				fragment = GetItem (position);
				curTransaction.Add (container.Id, fragment, name);
			}
			if (fragment != currentPrimaryItem) {
				fragment.SetMenuVisibility (false);
				fragment.UserVisibleHint = false;
			}
			return fragment;
		}

		public override void DestroyItem (ViewGroup container, int position, Java.Lang.Object @object)
		{
			curTransaction ??= fragmentManager.BeginTransaction ();
			curTransaction.Detach ((Fragment) @object);
		}

		public override void SetPrimaryItem (ViewGroup container, int position, Java.Lang.Object @object)
		{
			var fragment = @object as Fragment;
			if (fragment == currentPrimaryItem)
				return;
			if (currentPrimaryItem != null) {
				currentPrimaryItem.SetMenuVisibility (false);
				currentPrimaryItem.UserVisibleHint = false;
			}
			if (fragment != null) {
				fragment.SetMenuVisibility (true);
				fragment.UserVisibleHint = true;
			}
			currentPrimaryItem = fragment;
		}

		public override void FinishUpdate (ViewGroup container)
		{
			if (curTransaction != null) {
				var t = curTransaction;
				curTransaction = null;
				t.CommitNowAllowingStateLoss ();
			}
		}

		public override bool IsViewFromObject (View view, Java.Lang.Object @object) => ((Fragment) @object).View == view;
	}
}
