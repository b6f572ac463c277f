using System;
using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Core
{
	/// <summary>
	/// Slim cell for an image toggle node: its off and on images, one shown at a time, scaled to the
	/// cell width with the node's aspect ratio. A tap flips it and keeps the node's OnValue or
	/// OffValue in app.FormValues under the node ID; with Style.FormControl.UpdateContentOnChange
	/// the screen's scripted content is evaluated again.
	/// </summary>
	public class Slim_ImageToggle_Fragment : Browser_Base_Fragment
	{
		public CoreApplication app;
		public int fragInnerHorizMargin = 0, fragInnerHorizPadding = 0;

		public RelativeLayout layoutRoot;
		public RelativeLayout layoutInner;
		public float rowWidth;
		public int nodePercentageWidth;
		public int fragIntWidthPx;
		public SlimFragmentViewHelper.BaseLayoutObject baseLayoutObject;

		public Node.FormControls.ImageToggle nodeImageToggle;
		private ImageView imgViewOff, imgViewOn;
		private int imageViewWidthPx, imageViewHeightPx;
		private bool boolState = false;
		private bool updateContentOnChange = false;

		public static Slim_ImageToggle_Fragment newInstance(INode _node, string _tagName, float parentRowWidth)
		{
			Slim_ImageToggle_Fragment fragment = new Slim_ImageToggle_Fragment
			{
				node = _node,
				tagName = _tagName,
				rowWidth = parentRowWidth,
				nodePercentageWidth = 100,
			};

			// "50%" gives 50; an unreadable width keeps 100.
			string cellPercentage = _node.GetTag("Style.Cell.Width");
			int percentage;
			if (!string.IsNullOrEmpty(cellPercentage) && int.TryParse(cellPercentage.TrimEnd('%', ' '), out percentage) && percentage > 0)
				fragment.nodePercentageWidth = percentage;

			return fragment;
		}

		public Slim_ImageToggle_Fragment()
		{
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
		{
			app = (CoreApplication)Activity.Application;

			RestoreStateFromBundle(bundle, app);

			if (node != null)
			{
				try
				{
					if (node.Tags != null && node.Tags.ContainsKey("Node.HasJavascript") && node.Tags["Node.HasJavascript"] == "1")
					{
						INode parentNode = app.NodeStore.NodeWithID(node.ParentID);
						node = Utilities.EvaluateNodeJavascript(app, node, parentNode, activity != null ? activity.orderableToAddCount : 0);
						hasEvaluatedJavascript = true;
					}
				}
				catch
				{
					// dodgy javascript keeps the stored node
				}

				updateContentOnChange = node.HasTag("Style.FormControl.UpdateContentOnChange");

				layoutRoot = new RelativeLayout(Activity);
				layoutInner = new RelativeLayout(Activity);
				layoutInner.LayoutParameters = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
				layoutRoot.AddView(layoutInner);

				baseLayoutObject = new SlimFragmentViewHelper.BaseLayoutObject(layoutRoot, fragIntWidthPx, fragInnerHorizMargin, fragInnerHorizPadding).SetUpBaseLayoutObject(activity, fragIntWidthPx, rowWidth, nodePercentageWidth, layoutRoot, layoutInner, node, fragInnerHorizMargin, fragInnerHorizPadding);
				fragmentView = baseLayoutObject.baseView;

				imgViewOff = new ImageView(Activity);
				imgViewOff.Id = View.GenerateViewId();
				layoutInner.AddView(imgViewOff);

				imgViewOn = new ImageView(Activity);
				imgViewOn.Id = View.GenerateViewId();
				layoutInner.AddView(imgViewOn);

				imgViewOff.Click += (sender, e) => Toggle();
				imgViewOn.Click += (sender, e) => Toggle();

				SetUpCustomView();
				SetUpToggleValue();
				ToggleImageViews();

				CheckPinning();

				TagView();
			}

			return fragmentView;
		}

		/// <summary>
		/// Sizes the two images to the cell's inner width (height from the node's SizeX/SizeY) and
		/// loads them.
		/// </summary>
		public void SetUpCustomView()
		{
			nodeImageToggle = node as Node.FormControls.ImageToggle;
			if (nodeImageToggle == null) return;

			imageViewWidthPx = baseLayoutObject.innerWidthPx;
			imageViewHeightPx = nodeImageToggle.SizeX > 0 ? Convert.ToInt32((float)nodeImageToggle.SizeY / (float)nodeImageToggle.SizeX * imageViewWidthPx) : ViewGroup.LayoutParams.WrapContent;

			imgViewOff.LayoutParameters = new RelativeLayout.LayoutParams(imageViewWidthPx, imageViewHeightPx);
			imgViewOn.LayoutParameters = new RelativeLayout.LayoutParams(imageViewWidthPx, imageViewHeightPx);

			if (node.HasTag("Style.Cell.CenterVertically"))
				layoutInner.SetVerticalGravity(GravityFlags.CenterVertical);
			if (node.HasTag("Style.Accessibility.Label.On"))
				imgViewOn.ContentDescription = node.GetTag("Style.Accessibility.Label.On");
			if (node.HasTag("Style.Accessibility.Label.Off"))
				imgViewOff.ContentDescription = node.GetTag("Style.Accessibility.Label.Off");

			// A loaded image shows its view, so the state is shown again after each load.
			int loadHeightPx = Math.Max(imageViewHeightPx, 0);
			var taskOff = new Task(async () =>
			{
				await BrowserViewHelper.GetImageViewImage(activity, imgViewOff, nodeImageToggle.OffImageUri, imageViewWidthPx, loadHeightPx, true);
				ToggleImageViews();
			});
			taskOff.Start();

			var taskOn = new Task(async () =>
			{
				await BrowserViewHelper.GetImageViewImage(activity, imgViewOn, nodeImageToggle.OnImageUri, imageViewWidthPx, loadHeightPx, true);
				ToggleImageViews();
			});
			taskOn.Start();
		}

		/// <summary>
		/// A stored form value wins; otherwise the state starts as the inverse of the node's State,
		/// as the other toggles do, and that value is stored.
		/// </summary>
		public void SetUpToggleValue()
		{
			if (nodeImageToggle == null) return;
			boolState = !nodeImageToggle.State;

			string val = app.FormValues.ContainsKey(nodeImageToggle.ID) ? app.FormValues[nodeImageToggle.ID] : string.Empty;
			if (!string.IsNullOrEmpty(val))
				boolState = nodeImageToggle.OnValue == val;
			else
				val = boolState ? nodeImageToggle.OnValue : nodeImageToggle.OffValue;

			app.FormValues[nodeImageToggle.ID] = val;
		}

		void Toggle()
		{
			if (nodeImageToggle == null) return;
			boolState = !boolState;
			app.FormValues[nodeImageToggle.ID] = boolState ? nodeImageToggle.OnValue : nodeImageToggle.OffValue;
			ToggleImageViews();

			if (updateContentOnChange)
				ReevaluateJavascriptContentOnChange();
		}

		public void ToggleImageViews()
		{
			Activity.RunOnUiThread(() =>
			{
				imgViewOff.Visibility = boolState ? ViewStates.Gone : ViewStates.Visible;
				imgViewOn.Visibility = boolState ? ViewStates.Visible : ViewStates.Gone;
			});
		}

		/// <summary>
		/// Takes the refreshed node and shows it again on the UI thread.
		/// </summary>
		public override void UpdateContent(INode _node)
		{
			ShowRefreshedNode(_node, () =>
			{
				SetUpCustomView();
				SetUpToggleValue();
				ToggleImageViews();
			});
		}

		public override void OnResume()
		{
			base.OnResume();

			// A value cleared while away (e.g. the basket emptied) is written back from the shown
			// state.
			if (fragmentIsActive && nodeImageToggle != null && !app.FormValues.ContainsKey(nodeImageToggle.ID))
				app.FormValues[nodeImageToggle.ID] = boolState ? nodeImageToggle.OnValue : nodeImageToggle.OffValue;

			fragmentIsActive = true;
		}
	}
}
