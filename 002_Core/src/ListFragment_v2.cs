using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

using FragmentTransaction = Android.Support.V4.App.FragmentTransaction;

namespace Core
{
	/// <summary>
	/// A list of v2 cells for a set of nodes (CycleHireActivity's drawer, tab, context, pinned and
	/// single lists). Each node gets the cell of its type: ImageFragment_v2 for an image,
	/// ImageToggleFragment_v2 for an image toggle, TextBoxFragment_v2 for a text box,
	/// NodeFragment_v2 for the rest. Cells share a row while their Style.Cell.Width percentages fit
	/// in 100. Nodes shown elsewhere on the screen are left out: the drawer node, the tabs, the
	/// map's GeoTag, the context items (menu), and the pinned nodes unless this is the pinned list.
	/// </summary>
	public class ListFragment_v2 : Android.Support.V4.App.Fragment
	{
		public string parentID;
		public List<INode> listNodes;

		public bool showPinnedToTop;
		public bool isHorizontal;
		public string emptyListMessage;
		public bool showDividers;
		public bool isDrawer;
		public bool isInToolbar;

		public LinearLayout layoutListRoot;

		CoreApplication app;
		Base_ActionBarActivity baseActivity;
		List<Android.Support.V4.App.Fragment> listRowFragments = new List<Android.Support.V4.App.Fragment>();

		public ListFragment_v2()
		{
		}

		public ListFragment_v2(string _parentID, List<INode> _listNodes, bool _showPinnedToTop, bool _isHorizontal, string _emptyListMessage, bool _showDividers, bool _isDrawer, bool _isInToolbar)
		{
			parentID = _parentID;
			listNodes = _listNodes ?? new List<INode>();
			showPinnedToTop = _showPinnedToTop;
			isHorizontal = _isHorizontal;
			emptyListMessage = _emptyListMessage;
			showDividers = _showDividers;
			isDrawer = _isDrawer;
			isInToolbar = _isInToolbar;
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
			outState.PutString("parentID", parentID);
			outState.PutBoolean("showPinnedToTop", showPinnedToTop);
			outState.PutBoolean("isHorizontal", isHorizontal);
			outState.PutString("emptyListMessage", emptyListMessage);
			outState.PutBoolean("showDividers", showDividers);
			outState.PutBoolean("isDrawer", isDrawer);
			outState.PutBoolean("isInToolbar", isInToolbar);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			app = (CoreApplication)Activity.Application;
			baseActivity = Activity as Base_ActionBarActivity;

			// A recreated list takes its flags back and its nodes from the store.
			if (listNodes == null && savedInstanceState != null)
			{
				parentID = savedInstanceState.GetString("parentID");
				showPinnedToTop = savedInstanceState.GetBoolean("showPinnedToTop");
				isHorizontal = savedInstanceState.GetBoolean("isHorizontal");
				emptyListMessage = savedInstanceState.GetString("emptyListMessage");
				showDividers = savedInstanceState.GetBoolean("showDividers");
				isDrawer = savedInstanceState.GetBoolean("isDrawer");
				isInToolbar = savedInstanceState.GetBoolean("isInToolbar");
				listNodes = app.NodeStore.Children(parentID).ToList();
			}

			layoutListRoot = new LinearLayout(Activity);
			layoutListRoot.Orientation = Orientation.Vertical;
			layoutListRoot.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

			AddRowFragments(listNodes ?? new List<INode>());

			return layoutListRoot;
		}

		/// <summary>
		/// Replaces the cells with those of the given nodes (on the UI thread). Before the view
		/// exists the nodes are only kept, for OnCreateView.
		/// </summary>
		public void RefreshRowFragments(IEnumerable<INode> _listNodes, bool _showPinnedToTop)
		{
			listNodes = (_listNodes ?? new List<INode>()).ToList();
			showPinnedToTop = _showPinnedToTop;

			var activity = Activity;
			if (activity == null || layoutListRoot == null) return;

			activity.RunOnUiThread(() =>
			{
				if (!IsAdded || View == null) return;
				FragmentTransaction transaction = ChildFragmentManager.BeginTransaction();
				listRowFragments.ForEach(f => transaction.Remove(f));
				transaction.CommitAllowingStateLoss();
				listRowFragments.Clear();
				layoutListRoot.RemoveAllViews();

				AddRowFragments(listNodes);
			});
		}

		void AddRowFragments(List<INode> nodes)
		{
			float rowWidthPx = baseActivity != null && baseActivity.activityWidthPx > 0 ? baseActivity.activityWidthPx : Resources.DisplayMetrics.WidthPixels;

			List<INode> listCellNodes = new List<INode>();
			foreach (INode node in nodes.Where(n => n != null))
			{
				if (!ShowsAsCell(node)) continue;
				listCellNodes.Add(node);
				// The drawer shows each group with its children under it.
				if (isDrawer && node.Type == "Node.Group")
					listCellNodes.AddRange(app.NodeStore.Children(node.ID).Where(ShowsAsCell));
			}

			if (listCellNodes.Count == 0)
			{
				if (!string.IsNullOrEmpty(emptyListMessage))
				{
					TextView txtEmpty = new TextView(Activity);
					txtEmpty.Text = emptyListMessage;
					txtEmpty.Gravity = GravityFlags.Center;
					int padding = (int)(15 * Resources.DisplayMetrics.Density + 0.5f);
					txtEmpty.SetPadding(padding, padding, padding, padding);
					layoutListRoot.AddView(txtEmpty);
				}
				return;
			}

			FragmentTransaction transaction = ChildFragmentManager.BeginTransaction();
			LinearLayout layoutRow = null;
			int rowPercentage = 0;

			foreach (INode node in listCellNodes)
			{
				int nodePercentageWidth = CellPercentageWidth(node);

				// A new row starts when this cell would take the row over 100%.
				if (layoutRow == null || (!isHorizontal && rowPercentage + nodePercentageWidth > 100))
				{
					if (layoutRow != null && showDividers) AddDivider();
					layoutRow = new LinearLayout(Activity);
					layoutRow.Id = View.GenerateViewId();
					layoutRow.Orientation = Orientation.Horizontal;
					layoutRow.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
					layoutListRoot.AddView(layoutRow);
					rowPercentage = 0;
				}
				rowPercentage += nodePercentageWidth;

				Android.Support.V4.App.Fragment cellFragment = NewCellFragment(node, rowWidthPx, nodePercentageWidth);
				if (cellFragment == null) continue;
				transaction.Add(layoutRow.Id, cellFragment, node.ID);
				listRowFragments.Add(cellFragment);
			}
			if (showDividers) AddDivider();

			transaction.CommitAllowingStateLoss();
		}

		Android.Support.V4.App.Fragment NewCellFragment(INode node, float rowWidthPx, int nodePercentageWidth)
		{
			if (node is Node.Media.Image)
				return ImageFragment_v2.newInstance(node, rowWidthPx, nodePercentageWidth);
			if (node is Node.FormControls.ImageToggle)
				return ImageToggleFragment_v2.newInstance(node, rowWidthPx, nodePercentageWidth);
			if (node is Node.FormControls.TextBox)
			{
				// An autocomplete box goes in the cycle hire toolbar; its results refill the list.
				var cycleHireActivity = baseActivity as CycleHireActivity;
				if (cycleHireActivity != null && !isInToolbar && node.HasTag("Style.Cell.AutoCompleteParentID") && node.HasTag("Style.Cell.PostbackUri"))
				{
					cycleHireActivity.AddAutoCompleteTextBoxToToolbar(node);
					return null;
				}
				return TextBoxFragment_v2.newInstance(node, rowWidthPx, nodePercentageWidth, isInToolbar);
			}
			return NodeFragment_v2.newInstance(node, rowWidthPx, nodePercentageWidth);
		}

		bool ShowsAsCell(INode node)
		{
			if (node is Node.Container.Tabs || node is Node.FormControls.ContextItem) return false;
			if (node.HasTag("Style.Page.Drawer")) return false;
			if (!showPinnedToTop && node.HasTag("Style.Cell.PinToTop")) return false;
			var cycleHireActivity = baseActivity as CycleHireActivity;
			if (node is Node.GeoTag && cycleHireActivity != null && cycleHireActivity.geoTagNode != null && cycleHireActivity.geoTagNode.ID == node.ID) return false;
			return true;
		}

		/// <summary>Style.Cell.Width ("50%") as a percentage; 100 when absent or unreadable.</summary>
		static int CellPercentageWidth(INode node)
		{
			string width = node.GetTag("Style.Cell.Width");
			int percentage;
			if (!string.IsNullOrEmpty(width) && int.TryParse(width.TrimEnd('%', ' '), out percentage) && percentage > 0)
				return Math.Min(percentage, 100);
			return 100;
		}

		void AddDivider()
		{
			var viewDivider = new View(Activity);
			viewDivider.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, (int)(1 * Resources.DisplayMetrics.Density + 0.5f));
			viewDivider.SetBackgroundColor(Color.ParseColor("#CCCCCC"));
			layoutListRoot.AddView(viewDivider);
		}
	}
}
