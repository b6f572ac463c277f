/*
 * Hosts a row of child fragments that are supplied already built, adding them all into the row's
 * layout_root in one child-fragment transaction. When the row is pinned to the top or bottom, it
 * waits for the first layout pass and then reports its tallest child's height to the fragment
 * tagged "list" (a CoreListFragment). UpdateContent swaps the node and runs SetUpView again on the
 * UI thread.
 */
using System;
using System.Collections.Generic;

using static Core.Utilities;
using Android.OS;
using Android.Content;

using Android.Views;
using Android.Widget;
using Android.Runtime;
using Android.Webkit;
using Android.Support.V4.App;
using Android.Graphics;
using GlobalLayoutListener = Core.CycleHireActivity.GlobalLayoutListener;


namespace Core
{
	public class Browser_Row_Fragment : Browser_Base_Fragment
	{ 
		public CoreApplication app;
		private float parentWidthPx;
		private LinearLayout layoutRoot;
		private List<Browser_Base_Fragment> listChildRowNodeDataViews;
		/// <summary>
		/// Kept from newInstance; not read by the methods in this class.
		/// </summary>
		public string nodeJSON = null;
		public int RowMinimumHeight = 0;
		/// <summary>
		/// Counts calls to AddRowChildren, not the number of fragments added.
		/// </summary>
		public int ChildFragmentCount = 0;

		public static Browser_Row_Fragment newInstance(INode _node, string _tagName, List<Browser_Base_Fragment> _listChildRowNodeDataViews, string _nodeJSON, float _parentWidthPx = 0)
		{
			var fragment = new Browser_Row_Fragment();
			fragment.node = _node;
			fragment.tagName = _tagName;
			fragment.parentWidthPx = _parentWidthPx;
			fragment.listChildRowNodeDataViews = _listChildRowNodeDataViews;
			fragment.nodeJSON = _nodeJSON;
			return fragment;
		}

		public override void OnAttach(Android.App.Activity _activity)
		{
			base.OnAttach(_activity);
			this.activity = (ABS_Browser_Activity)_activity;        
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
		{ 
			app = (CoreApplication)activity.Application;
			this.fragmentView = inflater.Inflate(Resource.Layout.fragment_row, container, false);

			RestoreStateFromBundle(bundle, app);

			if (node != null)
			{
				SetUpView();
				FragmentViewTag viewTag = new FragmentViewTag(node, this.tagName);
				this.fragmentView.Tag = new JavaLangObjectWrapper<FragmentViewTag>(viewTag);
			}

			try
			{
				if (isPinnedToTop) MeasureChildren("top");
				if (isPinnedToBottom) MeasureChildren("bottom");
			}
			catch {}

			return fragmentView;
		}

		/// <summary>
		/// Measures after the first global layout because views have no size earlier. Each child is
		/// measured with unspecified width and height, so its natural height is used, and the
		/// largest is passed to the list fragment. The listener removes itself, so it reports once
		/// per call; gll is declared first so the lambda can refer to it.
		/// </summary>
		public void MeasureChildren(string location)
		{
			var fragmentViewGroup = this.fragmentView as ViewGroup;
			GlobalLayoutListener gll = null;
			gll = new GlobalLayoutListener(() =>
			{
				int maxHeight = 0;
				for (var i = 0; i < fragmentViewGroup.ChildCount; i++)
				{
					var child = fragmentViewGroup.GetChildAt(i);
					child.Measure(View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified),
										  View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
					int measuredHeight = child.MeasuredHeight;
					if (measuredHeight > maxHeight) maxHeight = measuredHeight;
				}

				var listFrag = (CoreListFragment)activity.SupportFragmentManager.FindFragmentByTag("list");
				if (listFrag != null)
				{
					if (location == "top") listFrag.OnMeasuredPinToTopHeight(maxHeight, this);
					else listFrag.OnMeasuredPinToBottomHeight(maxHeight, this);
				}

				this.fragmentView.ViewTreeObserver.RemoveOnGlobalLayoutListener(gll);
			});

			this.fragmentView.ViewTreeObserver.AddOnGlobalLayoutListener(gll);
		}

		public void SetUpView()
		{
			this.layoutRoot = this.fragmentView.FindViewById(Resource.Id.layout_root) as LinearLayout;
			AddRowChildren();
		}

		public override void UpdateContent(INode _node)
		{      
			try
			{
				this.node = _node;

				FragmentViewTag viewTag = new FragmentViewTag(node, this.tagName);
				this.fragmentView.Tag = new JavaLangObjectWrapper<FragmentViewTag>(viewTag);

				activity.RunOnUiThread(() =>
				{
					SetUpView();
				});
			}
			catch {}
		}

		/// <summary>
		/// One transaction adds every non-null child fragment under its own tagName. It is
		/// committed even when the list is empty or null.
		/// </summary>
		public void AddRowChildren()
		{				
			var fragmentTransaction = this.ChildFragmentManager.BeginTransaction();
			ChildFragmentCount++;

			if (this.listChildRowNodeDataViews != null && this.listChildRowNodeDataViews.Count > 0)
			{
				this.listChildRowNodeDataViews.ForEach((childFragment) =>
				{
					if (childFragment != null)
					{
						// Clears the layout's minimum height so the row can shrink to its
						// children.
						this.layoutRoot.SetMinimumHeight(0);
						fragmentTransaction.Add(this.layoutRoot.Id, (Android.Support.V4.App.Fragment)childFragment, childFragment.tagName);
					}
				});
			}
			fragmentTransaction.Commit();
		}

		public override void OnActivityCreated(Bundle p0)
		{
			base.OnActivityCreated(p0);
		}
			
		/// <summary>
		/// Returns "#" plus six uppercase hex digits from 0 to 0xFFFFFF; for example 255 gives
		/// "#0000FF". A new Random is made on each call.
		/// </summary>
		public static string RandomHexString()
		{
			var r = new Random();
			var s = String.Format("#{0:X6}", r.Next(0x1000000));
			return s.ToString();
		} 
	}
}
