using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json.Linq;

namespace Core
{
	/// <summary>
	/// The base of every fragment that shows one node on a browser screen. It holds the node, the
	/// tag the fragment was added under and its view, saves and restores them across recreation,
	/// and reaches the list it sits in for pinning, collapsing and re-evaluating content. It also
	/// holds what the cells have in common: the view's tag, redrawing a refreshed node, a
	/// control's confirmation and its click posted to the server, and the basket's maximum. Some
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

		/// <summary>Tags the view with the node it shows and this fragment's tag (the list finds its cells by it).</summary>
		protected void TagView()
		{
			fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(new FragmentViewTag(node, tagName));
		}

		/// <summary>
		/// The usual UpdateContent: the refreshed node replaces the shown one and tags the view,
		/// then redraw shows it on the UI thread.
		/// </summary>
		protected void ShowRefreshedNode(INode _node, Action redraw)
		{
			try
			{
				node = _node;
				TagView();
				activity.RunOnUiThread(redraw);
			}
			catch
			{
			}
		}

		/// <summary>The node's name as the title; its subtitle under it, or no subtitle line.</summary>
		protected void ShowNameAndSubtitle(TextView txtTitle, TextView txtSubtitle)
		{
			txtTitle.Text = Utilities.StripTagsCharArray(Utilities.CleanText(node.Name));
			if (!string.IsNullOrEmpty(node.Subtitle))
			{
				txtSubtitle.Text = Utilities.StripTagsCharArray(Utilities.CleanText(node.Subtitle));
				txtSubtitle.Visibility = ViewStates.Visible;
			}
			else
			{
				txtSubtitle.Visibility = ViewStates.Gone;
			}
		}

		/// <summary>The tag's value when the node has the tag set, else null.</summary>
		protected string TagIfSet(string key)
		{
			return node.HasTag(key) ? node.GetTag(key) : null;
		}

		/// <summary>
		/// Runs confirmed, after asking first when the node has a ConfirmationMessage (titled with
		/// its ConfirmationTitle, else "Are you sure"); the dialog's buttons read yesKey and noKey.
		/// </summary>
		protected void ConfirmIfAsked(string yesKey, string noKey, Action confirmed)
		{
			string message = TagIfSet("ConfirmationMessage");
			if (string.IsNullOrEmpty(message))
			{
				confirmed();
				return;
			}

			var localisation = ((CoreApplication)Activity.Application).Localisation;
			string title = TagIfSet("ConfirmationTitle");
			var dialog = new AlertDialog.Builder(Activity);
			dialog.SetTitle(!string.IsNullOrEmpty(title) ? title : localisation.GetStringWithKey("AreYouSure"));
			dialog.SetMessage(message);
			dialog.SetPositiveButton(localisation.GetStringWithKey(yesKey), (btn, e) => confirmed());
			dialog.SetNegativeButton(localisation.GetStringWithKey(noKey), (btn, e) => ((AlertDialog)btn).Dismiss());
			dialog.Show();
		}

		/// <summary>
		/// Posts the control's click to the server (InitType HandleControlClickEvent, with the
		/// node's SlowRequestMessage shown while it works) and opens the answer: a link where it
		/// leads, anything else as the next screen. Offline a toast says so and nothing is sent.
		/// With DisableOnClick the view is disabled and click unhooked until ReEnableIfAsked;
		/// sending runs just before the request goes.
		/// </summary>
		protected void PostControlClick(EventHandler click, Action sending = null)
		{
			var localisation = ((CoreApplication)Activity.Application).Localisation;
			switch (Utilities.DeviceIsConnected(activity))
			{
				case Utilities.DeviceConnectionStatus.Connected:
					break;
				case Utilities.DeviceConnectionStatus.Connecting:
					Toast.MakeText(activity, localisation.GetStringWithKey("NetworkConnecting"), ToastLength.Short).Show();
					return;
				default:
					Toast.MakeText(activity, localisation.GetStringWithKey("NetworkNotConnected"), ToastLength.Short).Show();
					return;
			}

			if (node.HasTag("DisableOnClick"))
			{
				// A visual cue, and no second request until a client action re-enables it.
				fragmentView.Enabled = false;
				fragmentView.Click -= click;
			}

			sending?.Invoke();

			var initData = new Dictionary<string, string> {
				{ "InitType", "HandleControlClickEvent" },
				{ "ControlNodeID", node.ID }
			};
			string caption = TagIfSet("SlowRequestMessage");
			if (!string.IsNullOrEmpty(caption)) initData["ProgressCaption"] = caption;

			NavigationProcessor.GetNodeForNavAction(initData, activity, answer =>
			{
				if (answer == null) return;
				activity.RunOnUiThread(() =>
				{
					if (answer is Node.Link)
						NavigationProcessor.StartNavigationIntent(answer, activity);
					else
						activity.OpenBrowserActivity(answer.ID);
				});
			});
		}

		/// <summary>
		/// The server re-enables a control disabled by DisableOnClick (ReEnableControl); the ID is
		/// then taken off the list so this happens once.
		/// </summary>
		protected void ReEnableIfAsked(EventHandler click)
		{
			try
			{
				var app = (CoreApplication)Activity.Application;
				if (node != null && node.HasTag("DisableOnClick") && app.ControlsToReEnableByClientAction.Contains(node.ID))
				{
					fragmentView.Enabled = true;
					fragmentView.Click -= click;
					fragmentView.Click += click;
					app.ControlsToReEnableByClientAction.Remove(node.ID);
				}
			}
			catch
			{
			}
		}

		/// <summary>How many items the orderable's basket (its Bucket.ID) holds.</summary>
		protected int PendingBasketItems(INode orderable)
		{
			IBucket bucket = ((CoreApplication)Activity.Application).Buckets.FirstOrDefault(b => b.ID == orderable.GetTag("Bucket.ID"));
			return bucket != null ? bucket.Count() : 0;
		}

		/// <summary>
		/// Whether the screen's count of the orderable fits in its basket: the app's maximum (0
		/// means no limit) may be reached but not passed. When it does not fit, a snackbar says so.
		/// </summary>
		protected bool FitsInBasket(INode orderable)
		{
			var app = (CoreApplication)Activity.Application;
			if (app.MaximumBucketItems == 0 || PendingBasketItems(orderable) + activity.orderableToAddCount <= app.MaximumBucketItems) return true;

			Android.Support.Design.Widget.Snackbar.Make(fragmentView, string.Format(app.Localisation.GetStringWithKey("MaxBucketItems"), app.MaximumBucketItems), Android.Support.Design.Widget.Snackbar.LengthIndefinite)
				.SetAction(app.Localisation.GetStringWithKey("OK"), (View view) => { })
				.Show();
			return false;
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
