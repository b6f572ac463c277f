using System;
using Android.App;
using Android.OS;
using Android.Views;
using Newtonsoft.Json.Linq;

namespace Core
{
	/// <summary>
	/// The base of every fragment that shows one node on a browser screen. It holds the node, the
	/// tag the fragment was added under and its view, saves and restores them across recreation,
	/// and reaches the list it sits in for pinning, collapsing and re-evaluating content. Some
	/// subclasses live on other screens and re-declare activity with another type, so activity is
	/// only set here when the host is a browser screen.
	/// </summary>
	public abstract class Browser_Base_Fragment : Android.Support.V4.App.Fragment
	{
		public INode node;
		public string tagName;
		public ABS_Browser_Activity activity;
		public View fragmentView;

		public bool hasEvaluatedJavascript = false;
		public bool fragmentIsActive = false;
		public bool isPinnedToTop = false;
		public bool isPinnedToBottom = false;

		public override void OnAttach(Activity _activity)
		{
			base.OnAttach(_activity);
			activity = _activity as ABS_Browser_Activity;
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			if (node != null)
			{
				outState.PutString("nodeID", node.ID);
				if (node.HasTags() && node.Tags.ContainsKey("nodeJSON"))
					outState.PutString("nodeJSON", node.Tags["nodeJSON"]);
			}
			outState.PutString("tagName", tagName);
			base.OnSaveInstanceState(outState);
		}

		/// <summary>
		/// After a recreation the fields set by newInstance are gone: the node is taken from the
		/// store by its saved ID, else rebuilt from the saved JSON, and the tag comes back too.
		/// </summary>
		public void RestoreStateFromBundle(Bundle bundle, CoreApplication app)
		{
			if (bundle == null) return;

			if (node == null)
			{
				string nodeID = bundle.GetString("nodeID");
				if (!string.IsNullOrEmpty(nodeID) && app != null) node = app.NodeStore.NodeWithID(nodeID);
				if (node == null && !string.IsNullOrEmpty(bundle.GetString("nodeJSON")))
				{
					try { node = NodeFactory.GetNode(JObject.Parse(bundle.GetString("nodeJSON"))); }
					catch { }
				}
			}

			if (tagName == null) tagName = bundle.GetString("tagName");
		}

		/// <summary>
		/// Marks the fragment as pinned when its node asks to be, and once the view is laid out
		/// tells the list the height of the pinned-to-top row.
		/// </summary>
		public void CheckPinning()
		{
			if (node == null || !node.HasTags()) return;
			if (node.Tags.ContainsKey("Style.Cell.PinToTop")) isPinnedToTop = true;
			if (node.Tags.ContainsKey("Style.Cell.PinToBottom")) isPinnedToBottom = true;

			if (isPinnedToTop && fragmentView != null)
			{
				CycleHireActivity.GlobalLayoutListener gll = null;
				gll = new CycleHireActivity.GlobalLayoutListener(() =>
				{
					fragmentView.Measure(View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified), View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
					HostListFragment?.OnMeasuredPinToTopHeight(fragmentView.MeasuredHeight, this);
					fragmentView.ViewTreeObserver.RemoveOnGlobalLayoutListener(gll);
				});
				fragmentView.ViewTreeObserver.AddOnGlobalLayoutListener(gll);
			}
		}

		/// <summary>
		/// Flips the shown/hidden state of a collapse set: a set in state true shows its
		/// default-visible items and hides its default-hidden ones, false the reverse.
		/// </summary>
		public void AddCollapseTrigger(string setID)
		{
			if (string.IsNullOrEmpty(setID)) return;
			var browser = Activity as ABS_Browser_Activity;
			var list = HostListFragment;
			if (browser == null || list == null) return;

			bool state = browser.collapseGroupState.ContainsKey(setID) && browser.collapseGroupState[setID];
			browser.collapseGroupState[setID] = !state;

			if (!state)
				list.ShowDefaultVisibleItems(setID);
			else
				list.HideDefaultVisibleItems(setID);
		}

		/// <summary>
		/// A form value changed: the list re-evaluates the content of its form controls (after a
		/// short delay, so a burst of changes runs once).
		/// </summary>
		public void ReevaluateJavascriptContentOnChange()
		{
			try
			{
				HostListFragment?.ReevaluateChildContent();
			}
			catch (Exception ex)
			{
				Utilities.ConsoleLog(ex);
			}
		}

		/// <summary>
		/// The basket was emptied: the form values that went with it are dropped (values kept on
		/// the device, FormValuesLocal, stay).
		/// </summary>
		public void ClearFormValuesOnBucketEmpty()
		{
			var app = Activity?.Application as CoreApplication;
			if (app != null && app.FormValues != null) app.FormValues.Clear();
		}

		/// <summary>The list this fragment sits in: a parent fragment, else the screen's "list".</summary>
		protected CoreListFragment HostListFragment
		{
			get
			{
				for (var parent = ParentFragment; parent != null; parent = parent.ParentFragment)
				{
					if (parent is CoreListFragment list) return list;
				}
				return Activity?.SupportFragmentManager.FindFragmentByTag("list") as CoreListFragment;
			}
		}

		public abstract void UpdateContent(INode node);
	}
}
