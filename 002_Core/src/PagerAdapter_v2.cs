using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Core
{
	/// <summary>
	/// The pages of a screen's tabs (CycleHireActivity's slider, a browser screen's
	/// Node.Container.Tabs): one ListFragment_v2 per TabNodeGroup, showing the group's nodes. Each
	/// page is recorded on the activity as "tabListFragment_" + position, the keys CycleHireActivity's
	/// RefreshLists refreshes.
	/// </summary>
	public class PagerAdapter_v2 : Android.Support.V4.App.FragmentPagerAdapter
	{
		Base_ActionBarActivity activity;
		List<TabNodeGroup> listTabNodeGroups;

		public PagerAdapter_v2(Android.Support.V4.App.FragmentManager fm, List<TabNodeGroup> _listTabNodeGroups, Base_ActionBarActivity _activity) : base(fm)
		{
			activity = _activity;
			listTabNodeGroups = _listTabNodeGroups ?? new List<TabNodeGroup>();
		}

		public override int Count
		{
			get { return listTabNodeGroups.Count; }
		}

		public override Android.Support.V4.App.Fragment GetItem(int position)
		{
			TabNodeGroup group = listTabNodeGroups[position];
			ListFragment_v2 listFragment = new ListFragment_v2(group.ID, group.Nodes ?? new List<INode>(), false, false, string.Empty, true, false, false);
			activity.dictActivityTabListFragments["tabListFragment_" + position] = listFragment;
			return listFragment;
		}

		/// <summary>
		/// The tab's custom view: the group's name, in the group's Style.Cell.ForegroundColor and
		/// Style.Cell.FontSize when it has them.
		/// </summary>
		public View GetTabView(int position, TabNodeGroup tabNodeGroup)
		{
			TextView tv = new TextView(activity);
			tv.Text = tabNodeGroup.Name;
			tv.Gravity = GravityFlags.Center;
			tv.SetTextColor(Color.ParseColor("#000000"));

			INode node = tabNodeGroup.Node;
			if (node != null && node.HasTags())
			{
				try
				{
					if (node.HasTag("Style.Cell.ForegroundColor"))
						tv.SetTextColor(Color.ParseColor(node.GetTag("Style.Cell.ForegroundColor")));
					if (node.HasTag("Style.Cell.FontSize"))
						tv.SetTextSize(ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(node.GetTag("Style.Cell.FontSize")));
					if (node.HasTag("Style.Cell.FontName"))
					{
						Typeface tf = ((CoreApplication)activity.Application).GetTypeFace(activity, node.GetTag("Style.Cell.FontName") + ".ttf");
						if (tf != null) tv.SetTypeface(tf, TypefaceStyle.Normal);
					}
				}
				catch
				{
				}
			}

			return tv;
		}
	}
}
