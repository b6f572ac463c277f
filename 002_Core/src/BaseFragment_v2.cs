using System;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Core
{
	/// <summary>
	/// Base of the v2 cells that ListFragment_v2 lays out (NodeFragment_v2, ImageFragment_v2,
	/// ImageToggleFragment_v2, TextBoxFragment_v2). It keeps the node and the cell's share of its
	/// row, builds the sized and styled cell (layoutRoot holding layoutInner, where the subclass adds
	/// its views) and opens what the node leads to when the cell is tapped.
	/// </summary>
	public class BaseFragment_v2 : Android.Support.V4.App.Fragment
	{
		public INode node;
		public float rowWidth;
		public int nodePercentageWidth = 100;

		public CoreApplication app;
		public Base_ActionBarActivity baseActivity;

		public RelativeLayout layoutRoot;
		public RelativeLayout layoutInner;

		/// <summary>Width left for the content, inside the cell's margin and padding.</summary>
		public int fragIntWidthPx;

		public bool hasEvaluatedJavascript = false;

		public override void OnAttach(Context context)
		{
			base.OnAttach(context);
			baseActivity = context as Base_ActionBarActivity;
			app = (CoreApplication)Activity.Application;
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
			if (node != null)
			{
				outState.PutString("nodeID", node.ID);
				outState.PutFloat("rowWidth", rowWidth);
				outState.PutInt("nodePercentageWidth", nodePercentageWidth);
			}
		}

		/// <summary>
		/// Builds the cell: its outer width is nodePercentageWidth of rowWidth (of the screen when
		/// rowWidth is 0), then the node's Style.Cell margin, padding and background colours apply.
		/// A recreated fragment takes its node back from the store by the saved ID.
		/// </summary>
		public View InitialiseBaseLayout(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			if (node == null && savedInstanceState != null)
			{
				node = app.NodeStore.NodeWithID(savedInstanceState.GetString("nodeID"));
				rowWidth = savedInstanceState.GetFloat("rowWidth");
				nodePercentageWidth = savedInstanceState.GetInt("nodePercentageWidth", 100);
			}

			float parentWidthPx = rowWidth > 0 ? rowWidth : (baseActivity != null ? baseActivity.activityWidthPx : Resources.DisplayMetrics.WidthPixels);
			int percentage = nodePercentageWidth > 0 ? nodePercentageWidth : 100;
			int outerWidthPx = (int)Math.Round(parentWidthPx * percentage / 100f);

			layoutRoot = new RelativeLayout(Activity);
			layoutRoot.LayoutParameters = new ViewGroup.LayoutParams(outerWidthPx, ViewGroup.LayoutParams.WrapContent);

			layoutInner = new RelativeLayout(Activity);
			layoutInner.LayoutParameters = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
			layoutRoot.AddView(layoutInner);

			// Margin and padding go on the root (the margin colour, or else the cell colour, is its
			// background); what is left is the width the content has. With both colours the cell
			// colour goes on layoutInner.
			fragIntWidthPx = BrowserViewHelper.SetContainerStyles(baseActivity, new BrowserViewHelper.CellStyle(node), layoutRoot, node != null ? node.ID : string.Empty, outerWidthPx);

			if (node != null && node.HasTag("Style.Cell.Margin.BackgroundColor") && node.HasTag("Style.Cell.BackgroundColor"))
			{
				try
				{
					layoutInner.SetBackgroundColor(Utilities.GetColorFromHexString(node.GetTag("Style.Cell.BackgroundColor")));
				}
				catch
				{
				}
			}

			return layoutRoot;
		}

		public float SetFontSizeInSp(string fontSize)
		{
			return BrowserViewHelper.SetFontSizeInSp(fontSize);
		}

		/// <summary>
		/// Opens what the cell's node leads to. A GeoTag in a cycle hire list selects its marker on
		/// the map; a plain leaf node, or an image with no link, goes nowhere.
		/// </summary>
		public void Navigate_Click(object sender, EventArgs e)
		{
			if (node == null || baseActivity == null) return;

			baseActivity.ProcessAnalyticsNode(node);

			var cycleHireActivity = baseActivity as CycleHireActivity;
			if (cycleHireActivity != null && node is Node.GeoTag && cycleHireActivity.mapFragment != null)
			{
				cycleHireActivity.SelectMapMarker((Node.GeoTag)node);
				return;
			}

			if (node.Type == "Node" && string.Equals(node.TreeMode, "leaf", StringComparison.OrdinalIgnoreCase)) return;
			if (node is Node.Media.Image && string.IsNullOrEmpty(((Node.Media.Image)node).LinkUri)) return;
			if (node is Node.FormControls.TextBox || node is Node.FormControls.ImageToggle) return;

			NavigationProcessor.StartNavigationIntent(node, baseActivity);
		}
	}
}
