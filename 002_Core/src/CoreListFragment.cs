/*
 * Builds a scrolling page from the host activity's root node and its children.
 * PopulateListsAndAddFragments settles collapse defaults, filters and expands the children into
 * listChildNodeData, turns each node into a child fragment, groups width-tagged fragments into row
 * fragments, and commits them into the flow layout, the pin-to-top row or the footer.
 * UpdateViewData and RefreshIterators later rebuild the node list and compare it with the existing
 * fragments by node ID. Iterators expand template nodes into copies after defining a script
 * variable for each item in app.jsEngine. Scrolling to the end pages in nodes that follow
 * Navigation.Paging.Break markers. OnAttach and OnCreateView must run first, because they set
 * activity and app.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Views.Animations;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using ChipDNA;
using Android.Gms.Location;
using Android.Graphics;
using Card.IO;
using Android.App;
using Android.Content;
using Com.Naxam.Pdflibrary.Activity;
using Android.Graphics.Pdf;
using ZXing.Mobile;
using ZXing;
using Org.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Timers;
using Xamarin.Auth;
using CommonMark;
using CommonMark.Syntax;
using Android.Gms.Wallet;
using Android.Media;
using Java.Lang;
using Java.IO;
using Android.Graphics.Drawables;
using Microsoft.AppCenter.Analytics;
using Android.Support.V7.App;
using GlobalLayoutListener = Core.CycleHireActivity.GlobalLayoutListener;


namespace Core {
	/// <summary>
	/// Registered as the scroll listener of its own EndlessScrollView in OnCreateView, so
	/// OnScrollChanged drives both the swipe-refresh toggle and paging.
	/// </summary>
	public class CoreListFragment : Android.Support.V4.App.Fragment, EndlessScrollView.ScrollViewListener {

		public CoreApplication app;
		/// <summary>
		/// Set by the cast in OnAttach. Nearly every method reads page state from it: nodeRoot,
		/// listChildren, collapseGroupState, voucherStatus and the bucket flags.
		/// </summary>
		internal ABS_Browser_Activity activity;
		public View listFragmentView;
		/// <summary>
		/// Fragments that describe the root node itself (price, add-to-bucket button, description).
		/// They are added to the flow layout before any child fragment, and UpdateViewData
		/// refreshes them with activity.nodeRoot.
		/// </summary>
		public List<Browser_Base_Fragment> listParentNodeDataViews;
		/// <summary>
		/// The filtered and expanded child nodes in display order. Paging looks up break positions
		/// in it, and UpdateViewData compares fragments against it by ID.
		/// </summary>
		public List<INode> listChildNodeData;
		public List<INode> listChildNodeDataToPinToBottom;
		/// <summary>
		/// Rebuilt by ProcessNodesToPinToTop and ProcessNodesToPinToBottom from nodes carrying the
		/// matching tag. Fragments are matched against these nodes by a substring test on node ID.
		/// </summary>
		public List<INode> listChildNodeDataToPinToTop;
		/// <summary>
		/// Holds one fragment per displayed node, plus the row fragments that
		/// ProcessAdjacentViewsIntoRows appends. Collapse show and hide, and UpdateViewData, find
		/// fragments here by node ID.
		/// </summary>
		public List<Browser_Base_Fragment> listChildNodeDataViews;
		/// <summary>
		/// Replaced with a new list on every ProcessAdjacentViewsIntoRows call, so
		/// FragmentIsRowChildItem sees only the rows of the most recent batch of fragments.
		/// </summary>
		public List<RowAdjacentView> listRowAdjacentViews;
		/// <summary>
		/// One-shot delay timer created in SetUpTimerReevaluateChildren and restarted by
		/// ReevaluateChildContent; OnDestroy stops and disposes it.
		/// </summary>
		public System.Timers.Timer timerReevaluateChildren;

		/// <summary>
		/// Passed by value to ProcessVoucherIterators as the first ID suffix. The increments inside
		/// that method change only its own copy, so each call starts numbering from this field's
		/// current value.
		/// </summary>
		public int iteratorIndex = 1;
		public EndlessScrollView scrollView = null;
		public FlowLayout flowLayoutView = null;
		public LinearLayout layoutFooter = null;
		public LinearLayout layoutPinToTopRow = null;
		public RelativeLayout layoutBucketBar = null;
		public RelativeLayout layoutDisabledBucketBar = null;
		public Button btnBucket = null;
		public Button btnBucketDisabledInfo = null;
		/// <summary>
		/// Read by OnActivityResult to build the tag of the image picker fragment that should
		/// receive an activity result.
		/// </summary>
		public string activeFormImagePickerFragmentID = string.Empty;

		/// <summary>
		/// Filled by ProcessCollapseSets. Each item is the default-visible or default-hidden member
		/// of a collapse set, keyed by SetID.
		/// </summary>
		private List<CollapseItem> listDefaultVisibleItems = new List<CollapseItem>();
		private List<CollapseItem> listDefaultHiddenItems = new List<CollapseItem>();
		/// <summary>
		/// Pairs of a break node's ID and the number of earlier children that passed the hide
		/// filters. PageNextNodesOnScrollEnd uses only the ID key to find positions in
		/// listChildNodeData.
		/// </summary>
		private List<KeyValuePair<string, int>> listPagingBreaks = new List<KeyValuePair<string, int>>();

		/// <summary>
		/// The flow layout's child count when paging last ran. Paging waits until the layout holds
		/// more children than this.
		/// </summary>
		public int ScrolledCurrentFlowLayoutCount = 0;
		/// <summary>
		/// Index into listPagingBreaks of the next break whose nodes should be paged in.
		/// </summary>
		public int CurrentPageNumber = 0;

		/// <summary>
		/// One member of a collapse set. ProcessCollapseSets fills NodeID, SetID and Type, and
		/// SetID groups the items that ShowDefaultVisibleItems and HideDefaultVisibleItems toggle
		/// together.
		/// </summary>
		public class CollapseItem {
			public string NodeID { get; set; }
			public string SetID { get; set; }
			public string Type { get; set; }
			public bool DefaultVisibility { get; set; }
			public bool InvertState { get; set; }
		}

		#region overrideFragmentLifecycle
		public override void OnAttach(Activity _activity) {
			base.OnAttach(_activity);
			// The host must be an ABS_Browser_Activity; any other activity makes this cast throw.
			activity = (ABS_Browser_Activity)_activity;
		}

		public override void OnCreate(Bundle savedInstanceState) {
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle) {
			// app is first assigned here. Methods that read app, such as
			// PopulateListsAndAddFragments, rely on OnCreateView having run.
			app = (CoreApplication)Activity.Application;
			listFragmentView = inflater.Inflate(Resource.Layout.coreListFragment, container, false);
			scrollView = listFragmentView.FindViewById<EndlessScrollView>(Resource.Id.endlessScrollView);
			flowLayoutView = listFragmentView.FindViewById<FlowLayout>(Resource.Id.flow_layout);
			// Registers this fragment for scroll callbacks, which feed OnScrollChanged.
			scrollView.setOnScrollViewListener(this);
			// add condition to disable scrolling if allowed config on iterated nodes
			if (activity.disableScrolling) 
			scrollView.scrollable = false;
			return listFragmentView;
		}
		public override void OnActivityCreated(Bundle savedInstanceState) {
			base.OnActivityCreated(savedInstanceState);

			// With a non-null bundle, the child fragment manager restores the child fragments
			// itself. Building them again here would add duplicates under the same tags.
			if (savedInstanceState == null) {
				PopulateListsAndAddFragments();
			}

			activity.activityCreated = true;
			if (!activity.activityUpdatingDisabled)
			CheckNodeCacheExpires(); 

			// Example: HideBuiltInBucketBar false, page has a bucket, HideBucketWhenEmpty true and
			// a bucket with 0 items gives SetUpBucketBar followed by HideBucketBar, so the footer
			// is Gone. With 2 items the footer is made Visible.
			if (app.HideBuiltInBucketBar == false) {
				if (activity.activityHasBucket) {
					SetUpBucketBar();
					if (app.HideBucketWhenEmpty == false) {
						ShowBucketBar();
					}
					else {
				
						IBucket currentBucket = app.Buckets.FirstOrDefault(_ => _.ID == activity.nodeRoot.Tags["Bucket.ID"]);
						if (currentBucket != null && currentBucket.Count() > 0) {
							ShowBucketBar();
						}
						else {
							HideBucketBar();
						}
					}
				}
			}


			// Even with the built-in bar hidden, footer visibility follows the bucket's item count
			// when any child fragment's node carries Style.Cell.HideEmptyBucket. Any exception in
			// this block, for instance from a missing bucket, leaves the footer unchanged.
			if (app.HideBuiltInBucketBar) {
				try{
					int hideEmptyBucketCount 	= listChildNodeDataViews.Where(frag => frag.node.Tags.ContainsKey("Style.Cell.HideEmptyBucket")).Count();
					if (hideEmptyBucketCount > 0) {
						
						IBucket currentBucket = app.Buckets.FirstOrDefault(_ => _.ID == activity.nodeRoot.Tags["Bucket.ID"]);
						if (currentBucket.Count() > 0) {
							ShowBucketBar();
						}
						else {
							HideBucketBar();
						}

					}
				} catch{
				}
			}



			// In a tab container the scroll view is laid out below the pin-to-top row, and its
			// surrounding frame wraps its content instead of using the layout's own size.
			if (activity.activityHasTabContainer) {
				RelativeLayout.LayoutParams scrollViewLayoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
				scrollViewLayoutParams.AddRule(LayoutRules.Below, Resource.Id.layoutPinToTopRow);
				scrollView.LayoutParameters = scrollViewLayoutParams;

				RelativeLayout frameLayScrollView = Activity.FindViewById<RelativeLayout>(Resource.Id.framelayout_scrollview);
				frameLayScrollView.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
			}

			// Done last, so the timer exists before anything can call ReevaluateChildContent.
			SetUpTimerReevaluateChildren();

		}
		/// <summary>
		/// Creates the timer once. Each Elapsed event updates every form-control fragment and then
		/// stops the timer, so it fires once per Start. System.Timers.Timer raises Elapsed on a
		/// thread-pool thread, so UpdateContent runs off the UI thread.
		/// </summary>
		public void SetUpTimerReevaluateChildren()
		{
			if (timerReevaluateChildren == null)
			{
				timerReevaluateChildren  = new System.Timers.Timer();
				// 100 ms delay between the last ReevaluateChildContent call and the update.
				timerReevaluateChildren.Interval = 100;
				timerReevaluateChildren.Elapsed += delegate(object tsender, ElapsedEventArgs te) {
					// Update everything
					listChildNodeDataViews.ForEach((Browser_Base_Fragment fragment) =>
					{
						// Only fragments whose node type begins with Node.FormControls are
						// refreshed. Other fragments keep their content.
						if (fragment.node.Type.StartsWith("Node.FormControls"))
						fragment.UpdateContent(fragment.node);
					});
					timerReevaluateChildren.Stop();
				};
			}
		}

		/// <summary>
		/// Resets the three core lists. The pin lists and row list are replaced by their own
		/// builders.
		/// </summary>
		public void InitialiseDataLists() { 
			listParentNodeDataViews = new List<Browser_Base_Fragment>();
			listChildNodeData = new List<INode>();
			listChildNodeDataViews = new List<Browser_Base_Fragment>();
		}

		/// <summary>
		/// Runs the full build. It resolves data first, then creates fragments, then commits up to
		/// three transactions: the main flow layout, the pin-to-top row and the footer. The pin
		/// transactions run after the main commit because their containers are found during pin
		/// processing.
		/// </summary>
		public void PopulateListsAndAddFragments()
		{

			List<Browser_Base_Fragment> listPinnedToTopFragments = new List<Browser_Base_Fragment>();
			List<Browser_Base_Fragment> listPinnedToBottomFragments = new List<Browser_Base_Fragment>();

			InitialiseDataLists();

			var fragmentTransaction = this.ChildFragmentManager.BeginTransaction();

			// Parent fragments are queued on the transaction first, so they sit above the children
			// in the flow layout.
			listParentNodeDataViews = ReturnParentNodeDataViews(activity.nodeRoot);

			listParentNodeDataViews.ForEach(childFragment =>
			{
				fragmentTransaction.Add(flowLayoutView.Id, childFragment, childFragment.tagName);
			});

			// Must run before the show/hide step below, which reads the collapse state this pass
			// writes into activity.collapseGroupState.
			ChildNodeFirstPass();

			// Fills listChildNodeData. Every later step reads it, so the order here matters.
			PopulateListChildNodeData();

			// Both scan listChildNodeData and, when they find tagged nodes, locate and reveal the
			// containers that the pin transactions below add into.
			ProcessNodesToPinToTop();
			ProcessNodesToPinToBottom();

			listChildNodeDataViews = ReturnChildNodeDataViews(listChildNodeData);
			// Appends row fragments for width-grouped nodes and rebuilds listRowAdjacentViews,
			// which the loop below uses to skip fragments hosted inside a row.
			listChildNodeDataViews = ProcessAdjacentViewsIntoRows(listChildNodeDataViews);

			listChildNodeDataViews.ForEach(childFragment =>
			{
				// check if childFragment is in listRowAdjacentViews
				bool isPartOfRow = FragmentIsRowChildItem(listRowAdjacentViews, childFragment);

				if (isPartOfRow == false) {
					if (listChildNodeDataToPinToTop.Count > 0) {
						listChildNodeDataToPinToTop.ForEach(nodeToPin => {
							// A substring test, so a row fragment whose ID is Row_ joined with
							// member IDs is pinned when it contains a pinned node's ID. This is
							// how a single pinned node, wrapped in its own row, reaches the pin
							// container.
							if  (childFragment.node.ID.Contains(nodeToPin.ID)) childFragment.isPinnedToTop = true;
						});
					}

					if (listChildNodeDataToPinToBottom.Count > 0) {
						listChildNodeDataToPinToBottom.ForEach(nodeToPin => {
							if  (childFragment.node.ID.Contains(nodeToPin.ID)) childFragment.isPinnedToBottom = true;
						});
					}					

					// Pin-to-top is checked first, so a fragment marked both ways goes to the top
					// row.
					if (childFragment.isPinnedToTop == true) {
						listPinnedToTopFragments.Add(childFragment);
					} else if (childFragment.isPinnedToBottom == true) {
						listPinnedToBottomFragments.Add(childFragment);
					} else {
						fragmentTransaction.Add(flowLayoutView.Id, childFragment, childFragment.tagName);
    				}
				}
			});

			// Rebuilt after the fragments exist, because the step below looks fragments up by the
			// collected node IDs.
			ProcessCollapseSets(listChildNodeData);

			// Only default-hidden items are adjusted here; everything else is added visible. A set
			// whose state is false shows these items, and a set whose state is true hides them.
			// Example: DefaultState 1 gives true, so hidden items stay hidden.
			foreach (CollapseItem defaultHiddenItem in listDefaultHiddenItems) {
				// If no fragment exists for the ID, dv is null and the item is skipped.
				Browser_Base_Fragment dv = listChildNodeDataViews.FirstOrDefault(frag => frag.node.ID == defaultHiddenItem.NodeID);
				if (dv != null && activity.collapseGroupState.ContainsKey(defaultHiddenItem.SetID)) {
					//switch group state
					if (activity.collapseGroupState[defaultHiddenItem.SetID] == false) {
						fragmentTransaction.Show(dv);
					} else {
						fragmentTransaction.Hide(dv);
					}
				}
			}

			// CommitAllowingStateLoss lets the commit go ahead even after the activity has saved
			// its state, at the cost of that state not including this change.
			fragmentTransaction.CommitAllowingStateLoss();

			if (listPinnedToTopFragments.Count > 0) {
				var fragmentTransactionPinnedToTop = this.ChildFragmentManager.BeginTransaction();

				listPinnedToTopFragments.ForEach(childFragment =>
				{
					fragmentTransactionPinnedToTop.Add(layoutPinToTopRow.Id, childFragment, childFragment.tagName);
				});

				fragmentTransactionPinnedToTop.CommitAllowingStateLoss();
			}

			if (listPinnedToBottomFragments.Count > 0) {
				var fragmentTransactionPinnedToBottom = this.ChildFragmentManager.BeginTransaction();

				listPinnedToBottomFragments.ForEach(childFragment =>
				{
					fragmentTransactionPinnedToBottom.Add(layoutFooter.Id, childFragment, childFragment.tagName);

					// The footer is measured only when exactly one fragment is pinned to the
					// bottom.
					if (listPinnedToBottomFragments.Count == 1) {
						// Must be placed after view added to footer, otherwise it will return a height of 0
						GlobalLayoutListener gll = null;
						// The listener runs after a layout pass, when the footer's children have
						// views to measure. It removes itself after its first run, so the
						// measurement happens once.
						gll = new GlobalLayoutListener (() => {

							var heightPinBottom = 0;
							for (int z = 0; z < layoutFooter.ChildCount; z++) {
								var viewChild = (View)layoutFooter.GetChildAt(z);
							
								// Unspecified measure specs give each child its natural height.
								// The tallest child sets the footer height; for example, heights
								// 80 and 120 give 120.
								viewChild.Measure(View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified), View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
								var heightChild = viewChild.MeasuredHeight;
								
								if(heightChild > heightPinBottom){
									heightPinBottom = heightChild;
								}
							}

							// Looks up the fragment tagged "list" in the activity's support
							// fragment manager and hands it the height. If no fragment has that
							// tag, nothing is resized.
							var h = ((CoreListFragment)((FragmentActivity)activity).SupportFragmentManager.FindFragmentByTag("list"));
							if (h != null) {
								h.OnMeasuredPinToBottomHeight (heightPinBottom, childFragment);  
							}

							layoutFooter.ViewTreeObserver.RemoveOnGlobalLayoutListener(gll);
						});
						layoutFooter.ViewTreeObserver.AddOnGlobalLayoutListener (gll);
					}
				});

				fragmentTransactionPinnedToBottom.CommitAllowingStateLoss();
			}
		}
			
		/// <summary>
		/// Sorts collapse members into default lists. A node needs both SetID and Type tags. For
		/// Type hybrid, InvertState means hidden and anything else visible. For Type child, a
		/// DefaultState tag means visible and its absence hidden. Other types are ignored. Example:
		/// child without DefaultState goes to the hidden list.
		/// </summary>
		public void ProcessCollapseSets(List<INode> _listChildNodeData){
			listDefaultVisibleItems.Clear();
			listDefaultHiddenItems.Clear();

			foreach (INode childNode in _listChildNodeData){
				if(childNode.Type == "Node.Link") {
					// Writes the IDs of link nodes to the console. It has no effect on the lists.
					System.Console.WriteLine (childNode.ID);
				}

				if(childNode.HasTags() && childNode.HasTag ("Style.Cell.Collapse.SetID") && childNode.HasTag ("Style.Cell.Collapse.Type")){
					if (childNode.HasTag ("Style.Cell.Collapse.Type")) {
						
						if(childNode.Tags["Style.Cell.Collapse.Type"] == "hybrid"){
							if (childNode.HasTag ("Style.Cell.Collapse.InvertState")) {
								CollapseItem hiddenItem = new CollapseItem() {
									NodeID       = childNode.ID,
									SetID        = childNode.Tags["Style.Cell.Collapse.SetID"],
									Type         = childNode.Tags["Style.Cell.Collapse.Type"]
								};

								listDefaultHiddenItems.Add (hiddenItem);
							} else {
								
								CollapseItem visibleItem = new CollapseItem() {
									NodeID       = childNode.ID,
									SetID        = childNode.Tags["Style.Cell.Collapse.SetID"],
									Type         = childNode.Tags["Style.Cell.Collapse.Type"]
								};
									
								listDefaultVisibleItems.Add (visibleItem);

							}
						} else if (childNode.Tags["Style.Cell.Collapse.Type"] == "child") {
							if (childNode.HasTag ("Style.Cell.Collapse.DefaultState")) {
								
								CollapseItem visibleItem = new CollapseItem() {
									NodeID       = childNode.ID,
									SetID        = childNode.Tags["Style.Cell.Collapse.SetID"],
									Type         = childNode.Tags["Style.Cell.Collapse.Type"]
								};
								
								listDefaultVisibleItems.Add (visibleItem);
								
							} else {
								
								CollapseItem hiddenItem = new CollapseItem() {
									NodeID       = childNode.ID,
									SetID        = childNode.Tags["Style.Cell.Collapse.SetID"],
									Type         = childNode.Tags["Style.Cell.Collapse.Type"]
								};
								
								listDefaultHiddenItems.Add (hiddenItem);
							}
						}
					}
				}

				
			}
		}

		/// <summary>
		/// Shows a set's default-visible fragments and hides its default-hidden ones in a single
		/// transaction. Items with no fragment are skipped. Neither this method nor its inverse
		/// writes activity.collapseGroupState, which a rebuild reads.
		/// </summary>
		public void ShowDefaultVisibleItems(string setID) {
			var fragmentTransaction = this.ChildFragmentManager.BeginTransaction();

			foreach (CollapseItem item in listDefaultVisibleItems) {
				if (item.SetID == setID) {
					Browser_Base_Fragment dv = listChildNodeDataViews.FirstOrDefault(frag => frag.node.ID == item.NodeID);
					if (dv != null)
						fragmentTransaction.Show(dv);
				}
			}
			foreach (CollapseItem item in listDefaultHiddenItems) {
				if (item.SetID == setID) {
					Browser_Base_Fragment dv = listChildNodeDataViews.FirstOrDefault(frag => frag.node.ID == item.NodeID);
					if (dv != null)
						fragmentTransaction.Hide(dv);
				}
			}
			fragmentTransaction.CommitAllowingStateLoss();

		}

		/// <summary>
		/// The inverse of ShowDefaultVisibleItems: hides the set's default-visible fragments and
		/// shows its default-hidden ones.
		/// </summary>
		public void HideDefaultVisibleItems(string setID) {
			var fragmentTransaction = this.ChildFragmentManager.BeginTransaction();

			foreach (CollapseItem item in listDefaultVisibleItems) {
				if (item.SetID == setID) {
					Browser_Base_Fragment dv = listChildNodeDataViews.FirstOrDefault(frag => frag.node.ID == item.NodeID);
					if (dv != null)
					fragmentTransaction.Hide(dv);
				}
			}
			foreach (CollapseItem item in listDefaultHiddenItems) {
				if (item.SetID == setID) {
					Browser_Base_Fragment dv = listChildNodeDataViews.FirstOrDefault(frag => frag.node.ID == item.NodeID);
					if (dv != null)
						fragmentTransaction.Show(dv);
				}
			}
			fragmentTransaction.CommitAllowingStateLoss();

		}
		#endregion

		#region pinToTop
		/// <summary>
		/// Replaces the pin-to-top list. The top row is located and made visible only when a tagged
		/// node exists, so layoutPinToTopRow can stay null on pages without one.
		/// </summary>
		public void ProcessNodesToPinToTop() {
			listChildNodeDataToPinToTop = new List<INode> ();

			listChildNodeData.ForEach(childNode => {
				if (childNode.Tags != null && childNode.Tags.ContainsKey ("Style.Cell.PinToTop")) {
					listChildNodeDataToPinToTop.Add(childNode);
				}
			});

			if (listChildNodeDataToPinToTop.Count > 0) {
				layoutPinToTopRow = Activity.FindViewById<LinearLayout>(Resource.Id.layoutPinToTopRow);
				layoutPinToTopRow.Visibility = ViewStates.Visible;
			}
		}

		/// <summary>
		/// Resizes the pin-to-top row to the given height, at full width, on the UI thread. It does
		/// this only while the pinned fragment's view is attached to a parent. On an exception it
		/// shows the height in a short toast.
		/// </summary>
		public void OnMeasuredPinToTopHeight(int height, Browser_Base_Fragment fragToPin) {

			try {
				ViewGroup f = ((ViewGroup)fragToPin.fragmentView.Parent);

				if (f != null && fragToPin != null) {

					Activity.RunOnUiThread(() => {
						RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.MatchParent, height);
						layoutPinToTopRow.LayoutParameters = layoutParams;
						layoutPinToTopRow.RequestLayout();
					});
				}
			} catch {
				Activity.RunOnUiThread(() => {
					Toast.MakeText(activity, "Pinned to top height: " + height.ToString(), ToastLength.Short).Show();
				});
			}
		}



		#endregion pinToTop

		#region pinToBottom
		/// <summary>
		/// Same as the top version. It also sets layoutFooter, which SetUpBucketBar and the bucket
		/// show/hide methods use as well.
		/// </summary>
		public void ProcessNodesToPinToBottom() {
			listChildNodeDataToPinToBottom = new List<INode> ();

			listChildNodeData.ForEach(childNode => {
				if (childNode.Tags != null && childNode.Tags.ContainsKey ("Style.Cell.PinToBottom")) {
					listChildNodeDataToPinToBottom.Add(childNode);
				}
			});

			if (listChildNodeDataToPinToBottom.Count > 0) {
				layoutFooter = Activity.FindViewById<LinearLayout>(Resource.Id.layoutFooter);
				layoutFooter.Visibility = ViewStates.Visible;
			}
		}

		/// <summary>
		/// Gives the footer full width, the measured height and bottom alignment, on the UI thread,
		/// once the pinned view is attached. Exceptions are ignored and leave the footer size
		/// unchanged.
		/// </summary>
		public void OnMeasuredPinToBottomHeight(int height, Browser_Base_Fragment fragToPin) {
			try {
				ViewGroup f = ((ViewGroup)fragToPin.fragmentView.Parent);

				if (f != null) {
					Activity.RunOnUiThread(() => {
						RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.MatchParent, height);
						layoutParams.AddRule(LayoutRules.AlignParentBottom);

						layoutFooter.LayoutParameters = layoutParams;
						layoutFooter.RequestLayout();
					});
				}
			} catch {
			}

		}

		#endregion pinToBottom

		/// <summary>
		/// Linear scan by exact node ID. A null row list counts as no match.
		/// </summary>
		private static bool FragmentIsRowChildItem(List<RowAdjacentView> listRowAdjacentView, Browser_Base_Fragment fragment) {

			if (listRowAdjacentView != null) {
				for (int i = 0; i < listRowAdjacentView.Count; i++) {
					if (listRowAdjacentView[i].NodeID == fragment.node.ID) {
						return true;
					}
				}
				return false;
			}
				else {
					return false;
				}
		}

		public void CheckNodeCacheExpires() {
		}

		/// <summary>
		/// Ensures a bucket object exists for the page's Bucket.ID. If none does, it creates one
		/// from the root's Bucket.Name and adds it to app.Buckets, so the count check below has a
		/// bucket to test. It then refreshes the bar text and applies the same visibility rules as
		/// OnActivityCreated.
		/// </summary>
		public override void OnResume()
		{
			base.OnResume();

			if (app.HideBuiltInBucketBar == false) {
				if (activity.activityHasBucket) {
					IBucket bucket = app.Buckets.FirstOrDefault (_ => _.ID == activity.nodeRoot.Tags ["Bucket.ID"]); 

					if (bucket == null) {
						string bucketID = activity.nodeRoot.Tags ["Bucket.ID"];
						string bucketName = activity.nodeRoot.Tags ["Bucket.Name"];

						Bucket newBucket = new Bucket (bucketName, bucketID);
						app.Buckets.Add (newBucket);
						bucket = newBucket;
					}

					// Updates name, value, item count and button state before visibility is
					// decided.
					RefreshBucketBar ();

					if (app.HideBucketWhenEmpty == false) {
						ShowBucketBar ();
					} else {
						if (bucket.Count () > 0) {
							ShowBucketBar ();
						} else {
							HideBucketBar ();
						}
					}
				}
			}

			// Repeats the HideEmptyBucket rule from OnActivityCreated, so a bucket emptied on
			// another page hides the footer when this page returns.
			if (app.HideBuiltInBucketBar) {
				try {
					int hideEmptyBucketCount = listChildNodeDataViews.Where (frag => frag.node.Tags.ContainsKey ("Style.Cell.HideEmptyBucket")).Count ();

					if (hideEmptyBucketCount > 0) {
						IBucket currentBucket = app.Buckets.FirstOrDefault (_ => _.ID == activity.nodeRoot.Tags ["Bucket.ID"]);
						if (currentBucket.Count () > 0) {
							ShowBucketBar ();
						} else {
							HideBucketBar ();
						}
					}
				} catch {
				}
			}			
		}

		public override void OnPause()
		{
			base.OnPause();
		}

		/// <summary>
		/// The bucket buttons are found through the activity's view tree. Unsubscribing stops
		/// clicks from reaching this fragment after it is destroyed. The timer is stopped first so
		/// no pending Elapsed event starts while it is disposed.
		/// </summary>
		public override void OnDestroy()
		{
			base.OnDestroy();

			if (btnBucketDisabledInfo != null) {
				btnBucketDisabledInfo.Click 	-= btnBucketDisabledInfo_Click;
			}

			if (btnBucket != null) {
				btnBucket.Click 				-= btnBucket_Click;
			}	

			if (timerReevaluateChildren != null)
			{
				timerReevaluateChildren.Stop();
				timerReevaluateChildren.Dispose();
			}
		}

		#region childNodePopulation

		/// <summary>
		/// For each SetID not yet in activity.collapseGroupState, the first child carrying all
		/// three collapse tags decides the state: "1" gives true, any other value false. Existing
		/// entries are kept, so a set's state survives rebuilds for as long as the activity keeps
		/// the map. Example: A (set S, "1"), then B (set S, "0") gives S = true.
		/// </summary>
		public void ChildNodeFirstPass() {
			foreach (INode childNode in activity.listChildren) {
				if (childNode.Tags != null && childNode.Tags.ContainsKey ("Style.Cell.Collapse.Type") && childNode.Tags.ContainsKey ("Style.Cell.Collapse.SetID") && childNode.Tags.ContainsKey ("Style.Cell.Collapse.DefaultState")) {
					if (activity.collapseGroupState.ContainsKey (childNode.Tags ["Style.Cell.Collapse.SetID"]) == false) {
						// Only do it for the first item in the SetID
						bool CollapseState = false;
						if (childNode.Tags ["Style.Cell.Collapse.DefaultState"] == "1")
							CollapseState = true;
						
						activity.collapseGroupState [childNode.Tags ["Style.Cell.Collapse.SetID"]] = CollapseState;
					}
				}
			}
		}

		/// <summary>
		/// Walks activity.listChildren in order and appends the nodes to display. Hide rules are
		/// checked first. Groups and iterators are expanded into several nodes, voucher parts are
		/// filtered by voucher status, and paging breaks are recorded. The caller must clear
		/// listChildNodeData first, because this method only appends.
		/// </summary>
		public void PopulateListChildNodeData() {
			int nodeCount = 0;
			listPagingBreaks.Clear();
			foreach (INode childNode in activity.listChildren) {

				// A tabs container ends the whole walk. Later children are dropped and the
				// activityHasFlashPass update at the end is not reached.
				if (childNode is Node.Container.Tabs) {
					return;
				} else if (childNode is Node.QueryResult) {
					continue;
				} else {
					// Immediately dismiss the node from display if it has a matching exclusion tag
					bool continueIteration = false;

					// On voucher pages, a node is hidden when it carries the hide tag for the
					// current status. Example: status expired plus
					// Style.Cell.HideWhenVoucherExpired hides it.
					if (activity.activityIsVoucher) {
						// Status Exclusions Required
						if (activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.available) {
							if (childNode.Tags != null && childNode.Tags.ContainsKey("Style.Cell.HideWhenVoucherAvailable")) {
								continueIteration = true;
							}
						}
						if (activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.active) {
							if (childNode.Tags != null && childNode.Tags.ContainsKey("Style.Cell.HideWhenVoucherActive")) {
								continueIteration = true;
							}
						}
						if (activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.expired) {
							if (childNode.Tags != null && childNode.Tags.ContainsKey("Style.Cell.HideWhenVoucherExpired")) {
								continueIteration = true;
							}	
						}
					}

					if (childNode.Tags != null && childNode.Tags.ContainsKey("Style.Cell.HideIfTrue")) {
						var valueToEvaluate = childNode.Tags["Style.Cell.HideIfTrue"];      
						// The tag holds a script that app.jsEngine runs. The node is hidden only
						// when the completion value's string form is exactly "True"; any other
						// result keeps it.
						var executionResult = app.jsEngine.Execute(valueToEvaluate).GetCompletionValue().ToString();

						if (executionResult == "True")
							continueIteration = true;
					}

					if (childNode.Tags != null && childNode.Tags.ContainsKey("Style.Cell.HideIfFalse")) {
						var valueToEvaluate = childNode.Tags["Style.Cell.HideIfFalse"];     
						var executionResult = app.jsEngine.Execute(valueToEvaluate).GetCompletionValue().ToString();

						if (executionResult == "False")
							continueIteration = true;
					}

					// A non-empty RuntimeAuthHeader counts as logged in. Because of the else-if,
					// HideIfLoggedOut is not checked when HideIfLoggedIn is true.
					if (childNode.TagValueIsTrue("Style.Cell.HideIfLoggedIn")) {
						// if authenticated then skip item
						if (!string.IsNullOrEmpty(app.RuntimeAuthHeader))
						{
							continueIteration = true;
						}
					} else if (childNode.TagValueIsTrue("Style.Cell.HideIfLoggedOut")) {
						// if not authenticated then skip item
						if (string.IsNullOrEmpty(app.RuntimeAuthHeader))
						{
							continueIteration = true;
						}
					}

					// The hide rules combine with OR: any one of them skips the node, and
					// nodeCount does not advance.
					if (continueIteration) {
						continue;
					}

					// Ignore nodes which are tagged to appear in the drawer, as this fragment is used for the drawer too after being pushed up to the root
					if (!childNode.Tags.ContainsKey ("Style.Page.Drawer")) {

						// A group is expanded only when CommonChildType is set; its children come
						// from NodeStore, sorted by SortOrder and then by Name. Image groups add
						// only their children. Orderable groups add the group plus their Orderable
						// and Option children. Dictionary nodes add just themselves. Other groups
						// add themselves followed by their children.
						if (childNode.Type == "Node.Group") {

							if (childNode.CommonChildType != null) {
								List<INode> childSortedGroupNodes = app.NodeStore.Children (childNode.ID)
									.OrderBy (node => node.SortOrder)
										.ThenBy (node => node.Name)
										.ToList ();

								bool childGroupNodeIsCollapsed = false;

								if (childNode.CommonChildType.StartsWith ("Node.Media.Image")) {
									childSortedGroupNodes.ForEach (childGroupNode => {
										if (!childGroupNodeIsCollapsed)
											listChildNodeData.Add (childGroupNode);
    								});
								} else if (childNode.CommonChildType.StartsWith ("Node.Orderable")) {
									listChildNodeData.Add (childNode);
									foreach (var childGroupNode in childSortedGroupNodes){
										// In an orderable group, children that are neither Option
										// nor Orderable are not added.
										if (childGroupNode is Node.Orderable.Option) {
											
											if(!childGroupNodeIsCollapsed)
  												listChildNodeData.Add (childGroupNode);
										} else if (childGroupNode is Node.Orderable) {
											
											if(!childGroupNodeIsCollapsed)
												listChildNodeData.Add (childGroupNode);
										}
									}
								} else if ((childNode as Node.Data.Dictionary) != null) {
									listChildNodeData.Add (childNode);
								} else if ((childNode as Node.Data.Dictionary.KeyValuePair) != null) {
									listChildNodeData.Add (childNode);
								} else {

									// this is a group node that should just be displayed as a regular node
									listChildNodeData.Add (childNode);

									childSortedGroupNodes.ForEach (childGroupNode => {	
										if (!childGroupNodeIsCollapsed)
											listChildNodeData.Add (childGroupNode);
									});

								}

							}

						} else {
							// Voucher parts follow the voucher status: Activator when available,
							// BarCode and FlashPass when available, expired or none, and Countdown
							// when active. ReturnChildNodeDataViews applies the same rules again
							// when creating fragments.
							if (childNode is Node.Voucher.Activator) {
								
								if (activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.available) {
									listChildNodeData.Add (childNode);
								}

						}
						else if (childNode is Node.Voucher.BarCode)
							{
							if (activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.available || activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.expired
								|| activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.none)
							{
									listChildNodeData.Add(childNode);
								}
							}
						else if (childNode is Node.Voucher.Countdown)
							{							

								if (activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.active) {
									listChildNodeData.Add(childNode);
								}
							}
							else if (childNode is Node.Voucher.FlashPass)
							{
							if (activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.available || activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.expired
								|| activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.none) {
									listChildNodeData.Add(childNode);
								}
							}
						else if (childNode is Node.Iterator) {

							Node.Iterator i = childNode as Node.Iterator;

							// The iterator's children are templates, ordered by SortOrder, from
							// which copies are generated.
							List<INode> childSortedTemplateNodes = app.NodeStore.Children (childNode.ID)
								.OrderBy (node => node.SortOrder).ToList ();

							switch (i.IteratorType) {
							case IteratorType.ActiveVouchers:
							case IteratorType.AvailableVouchers:
							case IteratorType.ExpiredVouchers:

									// The copies are also added to NodeStore, so later NodeWithID
									// lookups, such as in UpdateViewData, can find them. A null
									// result, which ProcessVoucherIterators returns on any
									// exception, adds nothing.
									List<INode> listIteratedNodes = ProcessVoucherIterators(i,
										childSortedTemplateNodes,
										app,
										activity,
										iteratorIndex
										);

								if (listIteratedNodes != null) {

									listChildNodeData.AddRange (listIteratedNodes);

									listIteratedNodes.ForEach (n => {
										app.NodeStore.Add (n, true, false);
									});
								}
								break;
							case IteratorType.NoVouchers:

								// Each "No..." iterator shows its templates only when the matching
								// voucher lists are empty. The Count > 0 guard keeps
								// ProcessNoIteratorsVouchers from reading index 0 of an empty
								// template list.
								if (app.ListActiveVouchers.Count == 0 && app.ListAvailableVouchers.Count == 0 && app.ListExpiredVouchers.Count == 0) {
									if (childSortedTemplateNodes.Count > 0) {
										listChildNodeData.AddRange (ProcessNoIteratorsVouchers (i,
											childSortedTemplateNodes,
											app,
											activity)
										);
									}
								}

								break;
							case IteratorType.NoActiveVouchers:
								// This outer check already requires an empty active list, so the
								// MaxCount branch inside ProcessNoIteratorsVouchers is not reached
								// from this call.
								if (app.ListActiveVouchers.Count == 0) {

									if (childSortedTemplateNodes.Count > 0) {
										listChildNodeData.AddRange (ProcessNoIteratorsVouchers (i,
											childSortedTemplateNodes,
											app,
											activity)
										);
									}
								}

								break;
							case IteratorType.NoAvailableVouchers:
								if (app.ListAvailableVouchers.Count == 0) {

									if (childSortedTemplateNodes.Count > 0) {
										listChildNodeData.AddRange (ProcessNoIteratorsVouchers (i,
											childSortedTemplateNodes,
											app,
											activity)
										);
									}
								}
								break;
							case IteratorType.NoActiveOrAvailableVouchers:
								if (app.ListActiveVouchers.Count == 0 && app.ListAvailableVouchers.Count == 0) {

									if (childSortedTemplateNodes.Count > 0) {
										listChildNodeData.AddRange (ProcessNoIteratorsVouchers (i,
											childSortedTemplateNodes,
											app,
											activity)
										);
									}
								}
								break;
							case IteratorType.NoExpiredVouchers:
								if (app.ListExpiredVouchers.Count == 0) {

									if (childSortedTemplateNodes.Count > 0) {
										listChildNodeData.AddRange (ProcessNoIteratorsVouchers (i,
											childSortedTemplateNodes,
											app,
											activity)
										);
									}
								}
								break;
							case IteratorType.SecureWalletItems:
								// Each template is repeated once per stored card; see
								// PopulateIteratorsWalletItems.
								childSortedTemplateNodes.ForEach (childIterator => {
									PopulateIteratorsWalletItems (childIterator);
    							});
								break;
							case IteratorType.NoSecureWalletItems:
									// Wallet items with identical JSON count once. The templates
									// are added unchanged only when no card remains.
									List<SecureWalletItem> walletItems = app.SecureWalletItemRepository.GetAllWalletItems ("CreditDebitCard")
										.GroupBy (x => x.JSON)
										.Select (x => x.First ())
										.ToList ();

									if (walletItems.Count == 0) {
									childSortedTemplateNodes.ForEach (childIterator => {
											PopulateNoIteratorsWalletItems (childIterator);
    									});
								}
								break;
							case IteratorType.TicketTransferAvailable:
								// Transfer templates are added only when the app enables
								// semi-automated ticket unlock.
								if (app.ShowSemiAutomatedTicketUnlock) {
									childSortedTemplateNodes.ForEach (childIterator => {
											PopulateTicketTransferAvailable (childIterator);
    									});
								}
								break;
							case IteratorType.NoTicketTransferAvailable:
								childSortedTemplateNodes.ForEach (childIterator => {
										PopulateNoTicketTransferAvailable (childIterator);
    								});
								break;
							}

						} else if ((childNode is Node.FormControls.ContextItem) == false) {

							// Whichever branch is taken, the node is appended unchanged.
							listChildNodeData.Add(childNode);
								
						}
							else
							{
							listChildNodeData.Add(childNode);
							}
						}

					}

					// Keep track of page Breaks
					if (childNode.Tags != null && childNode.Tags.ContainsKey ("Navigation.Paging.Break")) {

						// The break is recorded with the count of children that passed the hide
						// filters so far. For example, a break as the third counted child is
						// stored as (ID, 2). ReturnChildNodeDataViews stops at this node on the
						// first build.
						System.Console.WriteLine (childNode.Tags ["Navigation.Paging.Break"]);
						// Set it out to break for the next defined Paging break and then stop adding in appropriate nodes
						listPagingBreaks.Add (new KeyValuePair<string, int> (childNode.ID, nodeCount));
					}
					nodeCount++;

				}
                
			}


			// Set from the final list, so a FlashPass removed by a status or hide rule leaves the
			// flag false.
			activity.activityHasFlashPass = listChildNodeData.Exists(n => n.Type == "Node.Voucher.FlashPass");
		}

		/// <summary>
		/// Replaces voucher-iterator output in place. It removes every fragment whose node has both
		/// iterator tags (added by FormatIteratorGeneratedNode, and carried over to rows by
		/// ProcessAdjacentViewsIntoRows), regenerates the voucher iterators, and appends the new
		/// fragments with a fade. Wallet and ticket-transfer iterators are not regenerated here.
		/// </summary>
		public void RefreshIterators(){
			List<Browser_Base_Fragment> listIteratorsToRemove = new List<Browser_Base_Fragment>();

			listChildNodeDataViews.ForEach (dv => {
				if (dv.node.HasTags () && dv.node.Tags.ContainsKey ("IteratorParentSortOrder") && dv.node.Tags.ContainsKey ("IteratorChildIndex")) {
					listIteratorsToRemove.Add (dv);
				}
			});

			var fragmentTransactionRemove = this.ChildFragmentManager.BeginTransaction();
			listIteratorsToRemove.ForEach(frag => {
				fragmentTransactionRemove.Remove(frag);
			});

			// CommitNow runs the removal immediately, so the regenerated copies, which reuse the
			// same IDs and fragment tags, are added only after the old fragments are gone.
			fragmentTransactionRemove.CommitNowAllowingStateLoss();

			listIteratorsToRemove.ForEach(dv =>  {
				if (dv != null) {
					// Both the fragment and its node are dropped by ID, keeping the two lists
					// consistent before regeneration.
					listChildNodeDataViews.RemoveAll (frag => frag.node.ID == dv.node.ID);
					listChildNodeData.RemoveAll (node => node.ID == dv.node.ID);
				}
			});

			List<INode> listIteratedNodes = new List<INode>();

			// Repopulate with the correct vouchers and nodes for the next time around
			foreach (INode childNode in activity.listChildren) {
				// Only voucher iterator types are handled in this switch; other iterator types
				// produce nothing here.
				if (childNode is Node.Iterator) {
					Node.Iterator i = childNode as Node.Iterator;

					List<INode> childSortedTemplateNodes = app.NodeStore.Children (childNode.ID)
						.OrderBy (node => node.SortOrder).ToList ();

					switch (i.IteratorType) {
					case IteratorType.ActiveVouchers:
					case IteratorType.AvailableVouchers:
					case IteratorType.ExpiredVouchers:

						List<INode> listIterators = ProcessVoucherIterators(i,
							childSortedTemplateNodes,
							app,
							activity,
							iteratorIndex
						);

						if (listIterators != null) {

							listIteratedNodes.AddRange (listIterators);

							listIterators.ForEach (n => {
								app.NodeStore.Add (n, true, false);
							});
						}
						break;
					case IteratorType.NoVouchers:

						if (app.ListActiveVouchers.Count == 0 && app.ListAvailableVouchers.Count == 0 && app.ListExpiredVouchers.Count == 0) {
							if (childSortedTemplateNodes.Count > 0) {
								listIteratedNodes.AddRange (ProcessNoIteratorsVouchers (i,
									childSortedTemplateNodes,
									app,
									activity)
								);
							}
						}

						break;
					case IteratorType.NoActiveVouchers:
						if (app.ListActiveVouchers.Count == 0) {

							if (childSortedTemplateNodes.Count > 0) {
								listIteratedNodes.AddRange (ProcessNoIteratorsVouchers (i,
									childSortedTemplateNodes,
									app,
									activity)
								);
							}
						}

						break;
					case IteratorType.NoAvailableVouchers:
						if (app.ListAvailableVouchers.Count == 0) {

							if (childSortedTemplateNodes.Count > 0) {
								listIteratedNodes.AddRange (ProcessNoIteratorsVouchers (i,
									childSortedTemplateNodes,
									app,
									activity)
								);
							}
						}
						break;
					case IteratorType.NoActiveOrAvailableVouchers:
						if (app.ListActiveVouchers.Count == 0 && app.ListAvailableVouchers.Count == 0) {

							if (childSortedTemplateNodes.Count > 0) {
								listIteratedNodes.AddRange (ProcessNoIteratorsVouchers (i,
									childSortedTemplateNodes,
									app,
									activity)
								);
							}
						}
						break;
					case IteratorType.NoExpiredVouchers:
						if (app.ListExpiredVouchers.Count == 0) {

							if (childSortedTemplateNodes.Count > 0) {
								listIteratedNodes.AddRange (ProcessNoIteratorsVouchers (i,
									childSortedTemplateNodes,
									app,
									activity)
								);
							}
						}
						break;
					}


				}
			}

			// New nodes go to the end of listChildNodeData, and their fragments are appended to
			// the end of the flow layout.
			listChildNodeData.AddRange (listIteratedNodes);
			List<Browser_Base_Fragment> listIteratedViews = ReturnChildNodeDataViews(listIteratedNodes);
			listIteratedViews = ProcessAdjacentViewsIntoRows(listIteratedViews);
			listChildNodeDataViews.AddRange (listIteratedViews);

			var fragmentTransactionAdd = this.ChildFragmentManager.BeginTransaction();
			listIteratedViews.ForEach(frag => {
				// listRowAdjacentViews was just rebuilt from the iterated fragments, so this check
				// covers only the new batch.
				bool isPartOfRow = FragmentIsRowChildItem(listRowAdjacentViews, frag);

				if (isPartOfRow == false) {
					fragmentTransactionAdd.Add(flowLayoutView.Id, frag, frag.tagName);
					fragmentTransactionAdd.SetTransition(Android.Support.V4.App.FragmentTransaction.TransitFragmentFade);
				}
			});

			ProcessCollapseSets(listChildNodeData);

			// Look at any of our default visible and default hidden lists
			foreach (CollapseItem defaultVisibleItem in listDefaultVisibleItems) {
				// Default-visible items show when their set's state is true and hide when it is
				// false. The default-hidden loop below does the opposite, matching
				// PopulateListsAndAddFragments.
				Browser_Base_Fragment dvVisibleIterator = listChildNodeDataViews.FirstOrDefault(frag => frag.node.ID == defaultVisibleItem.NodeID);
				if (dvVisibleIterator != null && activity.collapseGroupState.ContainsKey(defaultVisibleItem.SetID)) {
					if (activity.collapseGroupState[defaultVisibleItem.SetID] == true) {
						fragmentTransactionAdd.Show(dvVisibleIterator);
					} else {
						fragmentTransactionAdd.Hide(dvVisibleIterator);
					}
				}
			}

			foreach (CollapseItem defaultHiddenItem in listDefaultHiddenItems) {
				Browser_Base_Fragment dvHiddenIterator = listChildNodeDataViews.FirstOrDefault(frag => frag.node.ID == defaultHiddenItem.NodeID);

				// Only perform this check an nodes that are already contained in our activity.collapseGroupState collection
				if (dvHiddenIterator != null && activity.collapseGroupState.ContainsKey(defaultHiddenItem.SetID)) {
					if (activity.collapseGroupState[defaultHiddenItem.SetID] == false) {
						fragmentTransactionAdd.Show(dvHiddenIterator);
					} else {
						fragmentTransactionAdd.Hide(dvHiddenIterator);
					}
				}
			}

			fragmentTransactionAdd.CommitAllowingStateLoss();
		}

		/// <summary>
		/// JsonConvert.ToString returns a double-quoted, escaped string literal that the script
		/// engine accepts, so names containing quotes cannot break the script. Example: a"b becomes
		/// "a\"b". Null becomes "".
		/// </summary>
		private static string JsString(string value) {
			return JsonConvert.ToString(value ?? string.Empty);
		}

		/// <summary>
		/// Repopulates the app's voucher lists from NodeStore tickets. Then, for each voucher of
		/// the iterator's type, it defines a global script variable named voucher and copies every
		/// template, letting the copies' executable properties read that variable. Output size is
		/// vouchers × templates. Example: 2 vouchers, 3 templates and vIndex 1 give ID suffixes |1
		/// to |6.
		/// </summary>
		internal static List<INode> ProcessVoucherIterators(Node.Iterator iterator,
			List<INode> listChildTemplateContent, 

			CoreApplication app,
			Base_ActionBarActivity activity,
			int vIndex
		) {

			try {
				List<INode> listIteratedVouchers = new List<INode>();

				// all child nodes are for individual voucher
				activity.activityHasIteratedNodesToRefresh = true;

				string strState = string.Empty;
				string vJSON = string.Empty;

				NodeStore ns = ((CoreApplication)activity.ApplicationContext).NodeStore;
				var tickets = ns.Tickets ();

				// Must run before the switch, which reads ListActiveVouchers,
				// ListAvailableVouchers and ListExpiredVouchers.
				Voucher.PopulateVoucherDataLists (tickets, ns, app);
				Settings.SerializeVouchersTimeTampered (app, app.VouchersTimeTampered);


				switch (iterator.IteratorType)
				{
				case IteratorType.ActiveVouchers:

					strState = "active";
					int activeCountMaximum = 0;
					bool activeIteratorHasMaxCount = false;
					string filterToTypeID = string.Empty;

					if (iterator.HasTags ()) {
						if (iterator.Tags.ContainsKey ("Iteration.MaxCount")) {
							// An unparsable MaxCount means no limit. A MaxCount of 0 breaks before
							// the first voucher, so nothing is produced.
							if (int.TryParse (iterator.Tags ["Iteration.MaxCount"], out activeCountMaximum)) {
								activeIteratorHasMaxCount = true;
							}

						}

						if (iterator.Tags.ContainsKey ("Iterator.FilterToTypeID")) {
							filterToTypeID = iterator.Tags ["Iterator.FilterToTypeID"];
						}
					}

					int activeCount = 0;

					// Active vouchers are taken in ascending Expiry order, so with MaxCount 2 the
					// two earliest expiries are used.
					foreach (Node.Voucher voucher in app.ListActiveVouchers.OrderBy(v => v.Expiry)) {

						if (activeIteratorHasMaxCount && activeCount == activeCountMaximum) {
							break;
						}

						// A voucher without a Voucher.TypeID tag passes the filter even when
						// FilterToTypeID is set.
						if (!string.IsNullOrEmpty (filterToTypeID)) {
							// Only add in this iterated node for items which are part of the voucher type group in the config data
							if (voucher.Tags.ContainsKey ("Voucher.TypeID")) {
								if (voucher.Tags ["Voucher.TypeID"] != filterToTypeID) {
									continue;
								}
							}
						}

						// Local times minus the unspecified-kind 1970-01-01 give milliseconds of
						// the local wall-clock value. For example, local 1970-01-01 00:00:01 gives
						// 1000, which is passed to new Date().
						DateTime dateTimeActiveExpiry 	= voucher.Expiry.ToLocalTime ();
						DateTime dateTimeActiveInstance = voucher.Activated.ToLocalTime ();
						DateTime dateTimeTimeStamp 	  = voucher.TimeStamp.ToLocalTime();

						// This is a script statement, not strict JSON: its keys are unquoted and
						// it contains new Date() calls. It must be executed before the templates
						// are copied, because the copies are evaluated against this variable.
						vJSON = "var voucher = { ";
						vJSON += "node : " + voucher.ToSafeJSONObject().ToString(Newtonsoft.Json.Formatting.None) + ", ";
						vJSON += "name : " + JsString(voucher.Name) + ", ";
						vJSON += "id : " + JsString(voucher.ID) + ", ";
						vJSON += "state : \"" + strState + "\", ";

						vJSON += "expiry : new Date(" + (dateTimeActiveExpiry.Subtract(new System.DateTime(1970, 1, 1))).TotalMilliseconds + "), ";
						vJSON += "activated : new Date(" + (dateTimeActiveInstance.Subtract(new System.DateTime(1970, 1, 1))).TotalMilliseconds + "), ";
						vJSON += "purchased : new Date(" + (dateTimeTimeStamp.Subtract(new System.DateTime(1970, 1, 1))).TotalMilliseconds + "), ";

						// Lifetime is inserted as raw text, so its ToString form becomes part of
						// the script.
						vJSON += "lifetime : " + voucher.Lifetime;

						if (voucher.HasTag("Ticket.Organisation")) {
							vJSON += ", organisation : " + JsString(voucher.Tags["Ticket.Organisation"]);
						}

						vJSON += " }";

						// Each voucher overwrites the previous global voucher variable, so the
						// copies must be made inside this loop, before the next voucher is
						// written.
						app.jsEngine.Execute(vJSON);

						// Generate a child node from within the overall content iterator template 
						listChildTemplateContent.ForEach(templateNode => 
							{ 
								INode outputNode = Utilities.CopyWithExecutableProperties (app, templateNode);
								outputNode = FormatIteratorGeneratedNode (iterator, outputNode, vIndex);

								// Each copy keeps the voucher's full ToJsonObject form in a tag,
								// separate from the ToSafeJSONObject form given to the script.
								outputNode.Tags["nodeJSON"] = voucher.ToJsonObject().ToString();

								listIteratedVouchers.Add(outputNode);
								// The suffix advances per template copy, not per voucher, so IDs
								// stay unique within one call.
								vIndex++;
							});

						activeCount++;
					} 

					break;
				case IteratorType.AvailableVouchers:

					strState = "available";
					int availableCountMaximum = 0;
					bool availableIteratorHasMaxCount = false;

					// The MaxCount rule is the same as for active vouchers: it limits how many
					// vouchers, not copies, are used.
					if (iterator.HasTags () && iterator.Tags.ContainsKey ("Iteration.MaxCount")) {
						if(int.TryParse(iterator.Tags["Iteration.MaxCount"], out availableCountMaximum))
							availableIteratorHasMaxCount = true;
					}

					int availableCount = 0;

					foreach (Node.Voucher voucher in 

						// Sort by name, keeping date order for equal names
						app.ListAvailableVouchers.OrderBy (v => v.TimeStamp)
						.OrderBy (v => v.Name)

					)
					{
						if (availableIteratorHasMaxCount && availableCount == availableCountMaximum) {
							break;
						};

						DateTime dateTimeAvailableExpiry = default(DateTime);
						DateTime dateTimeTimeStamp = voucher.TimeStamp.ToLocalTime();

						// When both timeout tags are set, Ticket_Timeout wins because it is read
						// second. With neither set, the value stays DateTime.MinValue and no
						// timeout key is written.
						if (voucher.Tags != null && !string.IsNullOrEmpty (voucher.Tags ["Ticket.Timeout"])) {
							dateTimeAvailableExpiry = DateTime.Parse(voucher.Tags["Ticket.Timeout"]).ToLocalTime();
						}

						if (voucher.Tags != null && !string.IsNullOrEmpty (voucher.Tags ["Ticket_Timeout"])) {
							dateTimeAvailableExpiry = DateTime.Parse(voucher.Tags["Ticket_Timeout"]).ToLocalTime();
						}

						vJSON = "var voucher = { ";
						vJSON += "node : " + voucher.ToSafeJSONObject().ToString(Newtonsoft.Json.Formatting.None) + ", ";
						vJSON += "name : " + JsString(voucher.Name) + ", ";
						vJSON += "id : " + JsString(voucher.ID) + ", ";
						vJSON += "state : \"" + strState + "\", ";

						// this will be the part were the receive button becomes available for scanned vouchers
	    				if (dateTimeAvailableExpiry != DateTime.MinValue)
							vJSON += "timeout : new Date(" + (dateTimeAvailableExpiry.Subtract(new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc))).TotalMilliseconds + "), ";

						// The timeout line uses a UTC-kind epoch. DateTime subtraction ignores
						// Kind, so it yields the same kind of local wall-clock milliseconds as
						// this line.
						vJSON += "purchased : new Date(" + (dateTimeTimeStamp.Subtract(new System.DateTime(1970, 1, 1))).TotalMilliseconds + "), ";
						vJSON += "lifetime : " + voucher.Lifetime;

						if (voucher.HasTag("Ticket.Organisation")) {
							vJSON += ", organisation : " + JsString(voucher.Tags["Ticket.Organisation"]);
						}

						vJSON += " }";

						app.jsEngine.Execute(vJSON);

						listChildTemplateContent.ForEach(templateNode => 
							{ 
								INode outputNode = Utilities.CopyWithExecutableProperties (app, templateNode);
								outputNode = FormatIteratorGeneratedNode (iterator, outputNode, vIndex);

								outputNode.Tags["nodeJSON"] = voucher.ToJsonObject().ToString();

								listIteratedVouchers.Add(outputNode);
								vIndex++;
							});

						availableCount++;
					}

					break;
				case IteratorType.ExpiredVouchers:
					
					strState = "expired";
					int expiredCountMaximum = 0;
					bool expiredIteratorHasMaxCount = false;

					if (iterator.HasTags () && iterator.Tags.ContainsKey ("Iteration.MaxCount")) {
						if(int.TryParse(iterator.Tags["Iteration.MaxCount"], out expiredCountMaximum))
							expiredIteratorHasMaxCount = true;
					}

					int expiredCount = 0;

					// Expired vouchers are used in list order, with no sorting and no type filter.
					foreach (Node.Voucher voucher in app.ListExpiredVouchers) {
						if (expiredIteratorHasMaxCount && expiredCount == expiredCountMaximum) {
							break;
						}

						DateTime dateTimeExpiredExpiry = voucher.Expiry.ToLocalTime();
						DateTime dateTimeExpiredInstance = voucher.Activated.ToLocalTime();


						vJSON = "var voucher = { ";
						vJSON += "node : " + voucher.ToSafeJSONObject().ToString(Newtonsoft.Json.Formatting.None) + ", ";
						vJSON += "name : " + JsString(voucher.Name) + ", ";
						vJSON += "id : " + JsString(voucher.ID) + ", ";
						vJSON += "state : \"" + strState + "\", ";

						vJSON += "expiry : new Date(" + (dateTimeExpiredExpiry.Subtract(new System.DateTime(1970, 1, 1))).TotalMilliseconds + "), ";
						vJSON += "activated : new Date(" + (dateTimeExpiredInstance.Subtract(new System.DateTime(1970, 1, 1))).TotalMilliseconds + "), ";

						vJSON += "lifetime : " + voucher.Lifetime;

						if (voucher.HasTag("Ticket.Organisation")) {
							vJSON += ", organisation : " + JsString(voucher.Tags["Ticket.Organisation"]);
						}

						vJSON += " }";

						app.jsEngine.Execute (vJSON);

						listChildTemplateContent.ForEach(templateNode => { 
							INode outputNode = Utilities.CopyWithExecutableProperties (app, templateNode);
							outputNode = FormatIteratorGeneratedNode (iterator, outputNode, vIndex);

							outputNode.Tags["nodeJSON"] = voucher.ToJsonObject().ToString();

							listIteratedVouchers.Add (outputNode);
							vIndex++;
						});

						expiredCount ++;
					}

					break;
				}

				// The list is empty when no voucher matched or MaxCount is 0.
				return listIteratedVouchers;

			} catch {
				
				// Any exception yields null rather than a partial list, and both callers skip a
				// null result.
				return null;

			}
		}

		/// <summary>
		/// Returns the templates to show when a voucher list is empty. For NoActive and
		/// NoAvailable, a non-empty list yields nothing, unless MaxCount parses and the list has
		/// more vouchers than that. In that case the second template (index 1) is used, if there is
		/// one. The templates are copied (see FormatIteratorGeneratedNode), as in ProcessVoucherIterators.
		/// </summary>
		internal static List<INode> ProcessNoIteratorsVouchers(Node.Iterator iterator,
			List<INode> listChildTemplateContent, 

			CoreApplication app,
			Base_ActionBarActivity activity) {

			List<INode> listIteratedVouchers = new List<INode>();

			activity.activityHasIteratedNodesToRefresh = true;

			// Suffix numbering starts at 1, so a single template T becomes T|1.
			int index = 1;

			if (iterator.IteratorType == IteratorType.NoActiveVouchers) {

				int sourceNodeToAddIndex = 0;

				if (app.ListActiveVouchers.Count > 0) {
					int activeCountMaximum = 0;
					bool activeIteratorHasMaxCount = false;

					if (iterator.HasTags () && iterator.Tags.ContainsKey ("Iteration.MaxCount")) {
						if (int.TryParse (iterator.Tags ["Iteration.MaxCount"], out activeCountMaximum)) {
							activeIteratorHasMaxCount = true;
						}
					}

					if (activeIteratorHasMaxCount) {
						if (app.ListActiveVouchers.Count > activeCountMaximum) {
							if (listChildTemplateContent.Count > 1) {
								sourceNodeToAddIndex = 1;
							} else {
								return listIteratedVouchers;
							}
						} else {
							return listIteratedVouchers;
						}
					} else {
						return listIteratedVouchers;
    				}
				}

				// Index 1 is chosen only in the MaxCount case described in the summary; otherwise
				// the first template is used.
				INode childIterator = listChildTemplateContent[sourceNodeToAddIndex];

				childIterator = FormatIteratorGeneratedNode (iterator, childIterator, index);

				listIteratedVouchers.Add (childIterator);
				index++;

				return listIteratedVouchers;

			} else if (iterator.IteratorType == IteratorType.NoAvailableVouchers) {

				int sourceNodeToAddIndex = 0;

				if (app.ListAvailableVouchers.Count > 0) {
					int availableCountMaximum = 0;
					bool availableIteratorHasMaxCount = false;

					if (iterator.HasTags () && iterator.Tags.ContainsKey ("Iteration.MaxCount")) {
						if (int.TryParse (iterator.Tags ["Iteration.MaxCount"], out availableCountMaximum)) {
							availableIteratorHasMaxCount = true;
						}

					}

					if (availableIteratorHasMaxCount) {
						if (app.ListAvailableVouchers.Count > availableCountMaximum) {
							if (listChildTemplateContent.Count > 1) {
								sourceNodeToAddIndex = 1;
							} else {
								return listIteratedVouchers;
							}
						} else {
							return listIteratedVouchers;
						}
					} else {
						return listIteratedVouchers;
					}
				}

				INode childIterator = listChildTemplateContent[sourceNodeToAddIndex];

				childIterator = FormatIteratorGeneratedNode (iterator, childIterator, index);

				listIteratedVouchers.Add (childIterator);
				index++;

				return listIteratedVouchers;

			} else {

				// Other "No..." types return every template without checking voucher lists
				// themselves; the callers check the lists before calling. Example: templates A and
				// B become A|1 and B|2.
				listChildTemplateContent.ForEach (templateNode => { 

					templateNode = FormatIteratorGeneratedNode (iterator, templateNode, index);

					listIteratedVouchers.Add (templateNode);
					index++;

				});

				return listIteratedVouchers;
			}
		}
			

		/// <summary>
		/// Expands one template per stored card, with duplicates removed by JSON. For each card it
		/// defines a global script variable item (id, name, expiry and the raw card JSON), copies
		/// the template so its executable properties read that variable, and appends the copy to
		/// listChildNodeData.
		/// </summary>
		private void PopulateIteratorsWalletItems(INode childIterator) {

			NodeStore ns = ((CoreApplication)Activity.Application).NodeStore;
			int index = 0;

			List<SecureWalletItem> walletItems = app.SecureWalletItemRepository.GetAllWalletItems("CreditDebitCard")
				.GroupBy(x => x.JSON)
					.Select(x => x.First())
					.ToList();

			walletItems.ForEach(i => {
				string id = i.rowID.ToString();
				string name = i.Name;

				var jsonItem = Newtonsoft.Json.Linq.JObject.Parse(i.JSON);
				var dateString = jsonItem["expires"];
				DateTime dateCC = DateTime.Parse(dateString.ToString());
				// The card's expires value is parsed and converted to milliseconds since the UTC
				// epoch.
				double expiryMS = dateCC.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;

				string data = i.JSON;

				string walletJSON = "var item = { ";
				walletJSON += "id : " + JsString(id) + ", ";
				walletJSON += "name : " + JsString(name) + ", ";
				// Expiry is a quoted string of milliseconds, not a Date, so scripts receive it as
				// text.
				walletJSON += "expiry : \"" + expiryMS + "\", ";
				// The stored JSON is inserted as-is; a JSON object is a valid script object
				// literal.
				walletJSON += "data : " + data;

				walletJSON += " };";

				app.jsEngine.Execute(walletJSON);

				INode nodeFromJSON = Utilities.CopyWithExecutableProperties (app, childIterator);
				// These copies use an underscore suffix counted from 0, such as T_0 and T_1. They
				// carry no iterator tags, so RefreshIterators does not remove them.
				nodeFromJSON.ID = nodeFromJSON.ID + "_" + index;
				nodeFromJSON.ParentID = string.Empty;

				// The store insert runs on a started task that nothing awaits. The copy is
				// appended to listChildNodeData immediately, possibly before NodeStore holds it.
				var task1 = new System.Threading.Tasks.Task(async () => {    
					await ns.Add(nodeFromJSON, true, false);
				});

				task1.Start ();

				listChildNodeData.Add(nodeFromJSON);
				index++;
			});
		}

		private void PopulateNoIteratorsWalletItems(INode childIterator) {
			listChildNodeData.Add(childIterator);
		}

		private void PopulateTicketTransferAvailable(INode childIterator) {
			listChildNodeData.Add(childIterator);
			// Marks the page as having iterated nodes, as the voucher iterators do.
			activity.activityHasIteratedNodesToRefresh = true;
		}

		private void PopulateNoTicketTransferAvailable(INode childIterator) {
			listChildNodeData.Add(childIterator);
		}

		/// <summary>
		/// Returns a detached copy of a template. JSONCopy leaves the template itself unchanged,
		/// and the ID gets a "|index" suffix (T with 3 becomes T|3). The cleared parent and
		/// ancestors make it a top-level node. The iterator tags let RefreshIterators find it, and
		/// the copied collapse tags place it in the iterator's collapse set.
		/// </summary>
		private static INode FormatIteratorGeneratedNode(Node.Iterator iterator, INode outputNode, int index) {
			outputNode = outputNode.JSONCopy ();
			outputNode.ID = outputNode.ID + "|" + index;
			outputNode.ParentID = string.Empty;
			outputNode.AncestorIDs.Clear ();

			outputNode.Tags["IteratorParentSortOrder"] = iterator.SortOrder.ToString();
			outputNode.Tags["IteratorChildIndex"] = index.ToString();

			if (iterator.HasTag ("Style.Cell.Collapse.SetID"))
				outputNode.Tags["Style.Cell.Collapse.SetID"] = iterator.Tags["Style.Cell.Collapse.SetID"];
			if (iterator.HasTag ("Style.Cell.Collapse.Type"))
				outputNode.Tags["Style.Cell.Collapse.Type"] = iterator.Tags["Style.Cell.Collapse.Type"];
			if (iterator.HasTag ("Style.Cell.Collapse.DefaultState"))
				outputNode.Tags["Style.Cell.Collapse.DefaultState"] = iterator.Tags["Style.Cell.Collapse.DefaultState"];

			return outputNode;
		}

		/// <summary>
		/// For an orderable root without Style.Page.RenderFullContent, it adds a price label and an
		/// add-to-bucket button. Any root with a non-empty Desc then gets a description label. The
		/// order is price, button, description; a null root gives an empty list.
		/// </summary>
		public List<Browser_Base_Fragment> ReturnParentNodeDataViews(INode _parent) {
			List<Browser_Base_Fragment> listParentNodeDataViews = new List<Browser_Base_Fragment>();

			if (_parent != null) {

				if (_parent is Node.Orderable) {

					bool renderFullContent = false;

					if (_parent.Tags != null && _parent.Tags.ContainsKey("Style.Page.RenderFullContent")) {
						renderFullContent = true;
					}

					if (renderFullContent == false) {
						// This is the parent item price
						string strNodeFragPriceTag = "Browser_Label_Fragment_Parent_Price-" + _parent.ID;
						Browser_Label_Fragment parentPriceFragment = Browser_Label_Fragment.newInstance(_parent, strNodeFragPriceTag, 0f);
						listParentNodeDataViews.Add(parentPriceFragment);

						string strNodeFragTag = "Browser_AddToBucketButton_Fragment-" + _parent.ID;
						Browser_AddToBucketButton_Fragment btnBucketFragment = Browser_AddToBucketButton_Fragment.newInstance(_parent, strNodeFragTag);
						listParentNodeDataViews.Add(btnBucketFragment);

					}

				}

				if (!string.IsNullOrEmpty(_parent.Desc)) {
					string strNodeFragDescTag = "Browser_Label_Fragment_Parent_Desc-" + _parent.ID;
					Browser_Label_Fragment parentDescriptionFragment = Browser_Label_Fragment.newInstance(_parent, strNodeFragDescTag, 0f);
					listParentNodeDataViews.Add(parentDescriptionFragment);

				}

			}

			return listParentNodeDataViews;
		}

		/// <summary>
		/// Swipe-to-refresh is enabled only while the view is scrolled to the top, so a downward
		/// drag mid-page scrolls instead of refreshing. Paging starts when the bottom of the last
		/// child is within the viewport.
		/// </summary>
		public void OnScrollChanged(EndlessScrollView scrollView, int l, int t, int oldl, int oldt)
		{
			try {
				if (!activity.activityUpdatingDisabled) {

					SwipeRefreshLayout swipeRefreshLayout = Activity.FindViewById<SwipeRefreshLayout>(Resource.Id.main_swipe_refresh_layout);
					EndlessScrollView e = listFragmentView.FindViewById<EndlessScrollView>(Resource.Id.endlessScrollView);
					if(e.ScrollY == 0)
						swipeRefreshLayout.Enabled = true;
					else
						swipeRefreshLayout.Enabled = false; 
				}
			} catch {
			}

			var lastChild = scrollView.GetChildAt(scrollView.ChildCount - 1);
			// Example: last child bottom 2000, height 800 and ScrollY 1200 give diff 0, so the end
			// has been reached and paging may run.
			int diff = (lastChild.Bottom - (scrollView.Height + scrollView.ScrollY));

			if (diff <= 0)
			{
				// Records the child count right after paging, so later scroll events at the end do
				// nothing until the flow layout holds more children.
				if (ScrolledCurrentFlowLayoutCount < flowLayoutView.ChildCount) {
					PageNextNodesOnScrollEnd();
					ScrolledCurrentFlowLayoutCount = flowLayoutView.ChildCount;
				}
			}
		}

		/// <summary>
		/// Pages in the nodes after the current break. The start is the break node's position in
		/// listChildNodeData, and the count is the distance to the next break, or 0 (meaning the
		/// rest) after the last break. Example: breaks at 5 and 12 give start 5 and count 7.
		/// </summary>
		public void PageNextNodesOnScrollEnd() {
			if (listPagingBreaks.Count > 0) {
				if (CurrentPageNumber < listPagingBreaks.Count) {

					int listStartIndex = listChildNodeData.FindIndex(node => node.ID == listPagingBreaks[CurrentPageNumber].Key);
					int nextStartIndex = 0;
					int pageCount = 0;

					if (CurrentPageNumber + 1 < listPagingBreaks.Count) {
						nextStartIndex = listChildNodeData.FindIndex(node => node.ID == listPagingBreaks[CurrentPageNumber + 1].Key);
						pageCount = nextStartIndex - listStartIndex;
					}

					PageNextNodes(listStartIndex, pageCount);

					CurrentPageNumber++;
				}
			}
		}

		/// <summary>
		/// Renders the nodes after startIndex and adds them to the flow layout. The local list
		/// shadows the field of the same name, so paged fragments are not added to the field, and
		/// ProcessAdjacentViewsIntoRows replaces listRowAdjacentViews with this batch's rows.
		/// </summary>
		public void PageNextNodes(int startIndex, int pageCount) {
			// Return the next batch of nodes plus the first child of the following break
			List<Browser_Base_Fragment> listChildNodeDataViews = ReturnChildNodeDataViews(listChildNodeData, startIndex, pageCount);

			// Add those nodes through a fragment call
			var fragmentTransaction = this.ChildFragmentManager.BeginTransaction();

			if (listChildNodeDataViews.Count > 0) {
				listChildNodeDataViews = ProcessAdjacentViewsIntoRows(listChildNodeDataViews);

				listChildNodeDataViews.ForEach(childFragment =>
				{
					bool isPartOfRow = FragmentIsRowChildItem(listRowAdjacentViews, childFragment);

					if (isPartOfRow == false)
					fragmentTransaction.Add(flowLayoutView.Id, childFragment, childFragment.tagName);
				});

				fragmentTransaction.CommitAllowingStateLoss();
			}
		}

		public List<Browser_Base_Fragment> ReturnChildNodeDataViews(List<INode> _listNodes, int skip=0, int pageCount=0) {
			// A skip of 0 means the full list. Otherwise the break node at skip is also passed
			// over, and the Take limit applies. Example: skip 5 and count 7 keep indices 6 to 12,
			// and the loop stops at the break at 12.
			if (skip != 0) {
				// No need to process below nodes as they are covered by the recently paged set
				_listNodes = _listNodes.Skip(skip + 1).ToList();
				if (pageCount != 0)
					_listNodes = _listNodes.Take(pageCount).ToList();
			}

			List<Browser_Base_Fragment> listChildNodeDataViews = new List<Browser_Base_Fragment>();

			// Generate sub-views of each child node
			if (_listNodes.Count > 0) {
				foreach (INode childNode in _listNodes) {
					// Break at paging addition section
					if (childNode.Tags != null && childNode.Tags.ContainsKey ("Navigation.Paging.Break")) {
						// The first node tagged as a paging break ends this batch. The break node
						// itself never gets a fragment here, because paged batches skip past it.
						break;
					}

					// Node types are tested in order and the first match wins, so Orderable.Option
					// must come before Orderable. Each tag is the fragment class name plus the
					// node ID, and becomes the child fragment tag.
					if (childNode is Node.Media.Image) {
						string strNodeFragTag = "Browser_Image_Fragment-" + childNode.ID;
						Browser_Image_Fragment nodeFragment = Browser_Image_Fragment.newInstance(childNode, strNodeFragTag, 0f);
						listChildNodeDataViews.Add(nodeFragment);
					} else if (childNode is Node.FormControls.Label) {
						string strNodeFragTag = "Browser_Label_Fragment-" + childNode.ID;
						Browser_Label_Fragment nodeFragment = Browser_Label_Fragment.newInstance(childNode, strNodeFragTag, 0f);
						listChildNodeDataViews.Add(nodeFragment);
					} else if (childNode is Node.FormControls.TextBox) {
						string strNodeFragTag = "Browser_FormTextBox_Fragment-" + childNode.ID;
						Browser_FormTextBox_Fragment nodeFragment = Browser_FormTextBox_Fragment.newInstance(childNode, strNodeFragTag, 0f);
						listChildNodeDataViews.Add(nodeFragment);
					} else if (childNode is Node.FormControls.Button) {

						// New flag used to hide native widgets in favour of a login template button

						if (childNode.Tags != null && childNode.Tags.ContainsKey ("Style.Cell.HideNativeWidgets")) {
							// With HideNativeWidgets the button is drawn by the generic node
							// fragment with its last flag set to true, instead of the native
							// button fragment.
							string strNodeFragTag = "Browser_Node_Fragment-" + childNode.ID;
							Browser_Node_Fragment nodeFragment = Browser_Node_Fragment.newInstance(childNode, strNodeFragTag, 0f, true);
							listChildNodeDataViews.Add(nodeFragment);
						} else {

							string strNodeFragTag = "Browser_FormButton_Fragment-" + childNode.ID;
							Browser_FormButton_Fragment nodeFragment = Browser_FormButton_Fragment.newInstance(childNode, strNodeFragTag, 0f, false);
							listChildNodeDataViews.Add(nodeFragment);
						}

					} 
					else if (childNode is Node.FormControls.ListBox)
					{
						string strNodeFragTag = "Browser_FormListBox_Fragment-" + childNode.ID;
						Browser_FormListBox_Fragment nodeFragment = Browser_FormListBox_Fragment.newInstance(childNode, strNodeFragTag, 0f);
						listChildNodeDataViews.Add(nodeFragment);
					} else if (childNode is Node.FormControls.Toggle)
					{
						string strNodeFragTag = "Browser_FormToggle_Fragment-" + childNode.ID;
						Browser_FormToggle_Fragment nodeFragment = Browser_FormToggle_Fragment.newInstance(childNode, strNodeFragTag, 0f);
						listChildNodeDataViews.Add(nodeFragment);
					} else if (childNode is Node.FormControls.ImageToggle)
					{
						string strNodeFragTag = "Browser_FormImageToggle_Fragment-" + childNode.ID;

						Slim_ImageToggle_Fragment nodeFragment = Slim_ImageToggle_Fragment.newInstance(childNode, strNodeFragTag, activity.activityWidthPx);
						listChildNodeDataViews.Add(nodeFragment);
					} else if (childNode is Node.FormControls.DateTimePicker)
					{
						Node.FormControls.DateTimePicker dtPicker = childNode as Node.FormControls.DateTimePicker;

						// Picker types other than "Date" and "Time" produce no fragment.
						switch (dtPicker.PickerType) {					
						case "Date" :
							string strNodeFragDateTag = "Browser_DatePicker_Fragment-" + childNode.ID;
							Browser_DatePicker_Fragment dateFragment = Browser_DatePicker_Fragment.newInstance(childNode, strNodeFragDateTag, 0f);
							listChildNodeDataViews.Add(dateFragment);
							break;

						case "Time" :
							string strNodeFragTimeTag = "Browser_TimePicker_Fragment-" + childNode.ID;
							Browser_TimePicker_Fragment timeFragment = Browser_TimePicker_Fragment.newInstance(childNode, strNodeFragTimeTag, 0f);
							listChildNodeDataViews.Add(timeFragment);
							break;
						}			
					} else if (childNode is Node.FormControls.SecureWalletPicker)
					{
						string strNodeFragTag = "Browser_FormSecureWalletPicker_Fragment-" + childNode.ID;
						Browser_FormSecureWalletPicker_Fragment nodeFragment = Browser_FormSecureWalletPicker_Fragment.newInstance(childNode, strNodeFragTag, 0f);
						listChildNodeDataViews.Add(nodeFragment);
					} else if (childNode is Node.FormControls.ImagePicker)
					{
						string strNodeFragTag = "Browser_FormImagePicker_Fragment-" + childNode.ID;
						Browser_FormImagePicker_Fragment nodeFragment = Browser_FormImagePicker_Fragment.newInstance(childNode, strNodeFragTag, 0f);
						listChildNodeDataViews.Add(nodeFragment);
					} else if (childNode is Node.FormControls.OptionPicker)
					{
						string strNodeFragTag = "Browser_FormOptionPicker_Fragment-" + childNode.ID;
						Browser_FormOptionPicker_Fragment nodeFragment = Browser_FormOptionPicker_Fragment.newInstance(childNode, strNodeFragTag, 0f);
						listChildNodeDataViews.Add(nodeFragment);
					} else if (childNode is Node.FormControls.OrderGroup)
					{
						string strNodeFragTag = "Browser_OrderGroupPicker_Fragment-" + childNode.ID;
						Browser_FormOrderGroup_Fragment nodeFragment = Browser_FormOrderGroup_Fragment.newInstance(childNode, strNodeFragTag, 0f);
						listChildNodeDataViews.Add(nodeFragment);	
					} else if (childNode is Node.FormControls.ContactPicker)
					{
						string strNodeFragTag = "Browser_FormContactPicker_Fragment-" + childNode.ID;
						Browser_FormContactPicker_Fragment nodeFragment = Browser_FormContactPicker_Fragment.newInstance(childNode, strNodeFragTag, 0f);
						listChildNodeDataViews.Add(nodeFragment);
					} else if (childNode is Node.Orderable.Option)
					{
						// This tag has no node ID, so every option fragment shares it.
						string strNodeFragTag = "Browser_OrderableOption_Fragment";
						Browser_OrderableOption_Fragment nodeFragment = Browser_OrderableOption_Fragment.newInstance(childNode, strNodeFragTag);
						listChildNodeDataViews.Add(nodeFragment);
					} else if (childNode is Node.Orderable)
					{
						string strNodeFragTag = "Browser_Node_Fragment-" + childNode.ID;
						Browser_Node_Fragment nodeFragment = Browser_Node_Fragment.newInstance(childNode, strNodeFragTag, 0f, false);
						listChildNodeDataViews.Add(nodeFragment);
					}
					else if (childNode is Node.Data.Dictionary)
					{
						string strNodeFragTag = "Browser_DataDictionary_Fragment-" + childNode.ID;
						Browser_DataDictionary_Fragment nodeFragment = Browser_DataDictionary_Fragment.newInstance(childNode, strNodeFragTag);
						listChildNodeDataViews.Add(nodeFragment);
					}
					else if (childNode is Node.Data.Dictionary.KeyValuePair)
					{
						string strNodeFragTag = "Browser_DataDictionaryKeyValue_Fragment-" + childNode.ID;
						Browser_DataDictionaryKeyValue_Fragment nodeFragment = Browser_DataDictionaryKeyValue_Fragment.newInstance(childNode, strNodeFragTag, 0f);
						listChildNodeDataViews.Add(nodeFragment);
					}

					else if (childNode is Node.GeoTag) {
						// This is where the GeoTag(WithButton) is rendered as a map view

						if (childNode.Tags.ContainsKey ("Style.Cell.RenderBasic")) {
							string strNodeFragTag = "Browser_Node_Fragment-" + childNode.ID;
							Browser_Node_Fragment nodeFragment = Browser_Node_Fragment.newInstance (childNode, strNodeFragTag, 0f, false);
							listChildNodeDataViews.Add (nodeFragment);
						} else {
							// GeoTags render as a clustering map unless Style.Cell.RenderBasic
							// asks for the plain node fragment.
							string tagName = "Browser_GeoTagMap_Fragment-" + childNode.ID;
							Browser_GeoTagMap_Fragment_Clustering nodeFragment = Browser_GeoTagMap_Fragment_Clustering.newInstance (childNode, tagName, 0f);
							listChildNodeDataViews.Add(nodeFragment);
						}

					}

					else if (childNode is Node.Voucher.Activator) {

						// The voucher status checks repeat those in PopulateListChildNodeData, so
						// a node that passed there also passes here unless the status changed in
						// between.
						if (activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.available) {

							if (childNode.Tags != null && childNode.Tags.ContainsKey ("Style.Cell.HideNativeWidgets")) {

								string strNodeFragTag = "Browser_Node_Fragment-" + childNode.ID;
								Browser_Node_Fragment nodeFragment = Browser_Node_Fragment.newInstance(childNode, strNodeFragTag, 0f, true);
								listChildNodeDataViews.Add(nodeFragment);
							} else {

								string strNodeFragTag = "NodeVoucherActivatorFragment-" + childNode.ID;
								NodeVoucherActivatorFragment btn = NodeVoucherActivatorFragment.newInstance(childNode, strNodeFragTag);
								listChildNodeDataViews.Add(btn);

							}   
						}

					} else if (childNode is Node.Voucher.BarCode) {

						if (activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.available || activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.expired
							|| activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.none) {

							string strNodeFragTag = "NodeVoucherBarCodeFragment-" + childNode.ID;
							NodeVoucherBarCodeFragment barCodeFragment = NodeVoucherBarCodeFragment.newInstance (childNode, strNodeFragTag);
							listChildNodeDataViews.Add (barCodeFragment);

							// Bar code fragments are also collected on the activity, whose list is
							// created when the first one is needed.
							if (activity.listBarCodeFragments == null)
								activity.listBarCodeFragments = new List<NodeVoucherBarCodeFragment> ();

							activity.listBarCodeFragments.Add (barCodeFragment);

						}


					} else if (childNode is Node.Voucher.Countdown) {

						if (activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.active) {

							string strNodeFragTag = "NodeVoucherCountdownFragment-" + childNode.ID;
							NodeVoucherCountdownFragment countdownFragment = NodeVoucherCountdownFragment.newInstance (childNode, strNodeFragTag, 0f);
							listChildNodeDataViews.Add (countdownFragment);

						}


					} else if (childNode is Node.Voucher.FlashPass) {

						if (activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.available || activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.expired
							|| activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.none) {

							string strNodeFragTag = "NodeVoucherFlashPassFragment-" + childNode.ID;
							NodeVoucherFlashPassFragment flashPassFragment = NodeVoucherFlashPassFragment.newInstance (childNode, strNodeFragTag);
							listChildNodeDataViews.Add (flashPassFragment);

						}
					}
					else
					{
						// Groups render as section headers; their expanded children come through
						// as separate nodes.
						if (childNode.Type == "Node.Group") {
							string strNodeFragTag = "Browser_SectionHeader_Fragment-" + childNode.ID;
							Browser_SectionHeader_Fragment groupFragment = Browser_SectionHeader_Fragment.newInstance (childNode, strNodeFragTag, 0f);
							listChildNodeDataViews.Add (groupFragment);
						} else if (childNode is Node.FormControls.ContextItem == false) {
							// For one specific application package, a node tagged
							// Node.CustomFragment with this value gets its custom ticket iterator
							// fragment. Every other node falls back to the generic node fragment.
							if (app.PackageName == "net.galnora.midelixbuses" && childNode.HasTags() && childNode.Tags.ContainsKey("Node.CustomFragment") && childNode.Tags["Node.CustomFragment"] == "MidelixTicketIterator") {
								string strNodeFragTag = "Slim_MidelixTicketIterator_Fragment-" + childNode.ID;
								Slim_MidelixTicketIterator_Fragment nodeFragment = Slim_MidelixTicketIterator_Fragment.newInstance(childNode, strNodeFragTag, activity.activityWidthPx);
								listChildNodeDataViews.Add(nodeFragment);
							} else {
								string strNodeFragTag = "Browser_Node_Fragment-" + childNode.ID;
								Browser_Node_Fragment nodeFragment = Browser_Node_Fragment.newInstance(childNode, strNodeFragTag, 0f, false);
								listChildNodeDataViews.Add(nodeFragment);
							}
						}
					}
					}
				}

			return listChildNodeDataViews;
		}

		/// <summary>
		/// Restarting the timer acts as a debounce. Calls at 0, 50 and 80 ms lead to a single
		/// form-control update at about 180 ms.
		/// </summary>
		public void ReevaluateChildContent()
		{
				timerReevaluateChildren.Stop();
			timerReevaluateChildren.Start();
		}


		/// <summary>
		/// Refreshes the page without a full rebuild. It updates parent fragments, rebuilds
		/// listChildNodeData, removes fragments whose node is gone (with any row containing them),
		/// updates the remaining fragments from NodeStore, and adds fragments and rows for new
		/// nodes at the end of the flow layout. Any exception abandons the refresh silently.
		/// </summary>
		public void UpdateViewData() {
			try {

				List<INode> listNewChildrenToAdd = new List<INode> ();
				List<Browser_Base_Fragment> listRefreshedChildDataViewsToRemove = new List<Browser_Base_Fragment> ();
				List<Browser_Base_Fragment> listExistingChildDataViews = new List<Browser_Base_Fragment>();

				listParentNodeDataViews.ForEach (fragment => 
					{ 
						//parent refreshed
						fragment.UpdateContent (activity.nodeRoot);
					});

				// Cleared first because PopulateListChildNodeData only appends.
				listChildNodeData.Clear ();
				PopulateListChildNodeData ();
	
				var fragmentTransaction = this.ChildFragmentManager.BeginTransaction ();

				listChildNodeDataViews.ForEach (dv => 
					{
						if (!listChildNodeData.Any(node => dv.node.ID == node.ID))
						{	
							// Row fragments are skipped here because their Row_ IDs are never in
							// listChildNodeData; the pass below decides their removal.
							if(!dv.node.ID.StartsWith("Row_")){
								listRefreshedChildDataViewsToRemove.Add(dv);
							}
						}
					});

				var dvRowsToRemove = new List<Browser_Base_Fragment>();

				listChildNodeDataViews.ForEach(dvRow => {
					if(dvRow.node.Type == "Node.Layout.Row"){

						// A substring test, so a row whose combined ID contains any removed
						// child's ID is removed with it.
						bool matchFound = listRefreshedChildDataViewsToRemove.Any(dv => dvRow.node.ID.Contains(dv.node.ID));

						if(matchFound){
							dvRowsToRemove.Add(dvRow);
						}
					}
				});

				listRefreshedChildDataViewsToRemove.AddRange(dvRowsToRemove);

				listRefreshedChildDataViewsToRemove.ForEach (childFragment => 
					{
						Android.Support.V4.App.Fragment fragment = (Android.Support.V4.App.Fragment)childFragment;

						fragmentTransaction.Remove (fragment);
						fragmentTransaction.SetTransition (Android.Support.V4.App.FragmentTransaction.TransitFragmentFade);
				});

				var nodeIDToRemove = new HashSet<string>(listRefreshedChildDataViewsToRemove.Select(f => f.node.ID));

				// Dropping by ID keeps the field list matching the removals just queued on the
				// transaction.
				listChildNodeDataViews.RemoveAll (f => nodeIDToRemove.Contains(f.node.ID)) ;

				// Row fragments are excluded here, since their IDs are not in listChildNodeData,
				// so rows are not updated in place.
				listExistingChildDataViews = listChildNodeDataViews.Where (n => listChildNodeData.Any (n2 => n2.ID == n.node.ID)).ToList ();

				if (listExistingChildDataViews.Count > 0) {
					listExistingChildDataViews.ForEach (childFragment => {
						try {
							// Failures are caught per fragment, so one missing node does not stop
							// the others from updating.
							INode refreshedNode = activity.NodeStore.NodeWithID (childFragment.node.ID);
							childFragment.UpdateContent (refreshedNode);
						} catch {
						}
					});
				}

				// New nodes are those with no fragment of the same ID, so nodes already shown in a
				// row are not rebuilt.
				listNewChildrenToAdd = listChildNodeData.Where (n => !listChildNodeDataViews.Any (n2 => n2.node.ID == n.ID)).ToList ();

				List<Browser_Base_Fragment> listResultantChildDataViews = ReturnChildNodeDataViews (listNewChildrenToAdd);
				listResultantChildDataViews = ProcessAdjacentViewsIntoRows (listResultantChildDataViews);

				// Union removes duplicate references, so the new fragments are appended once.
				listChildNodeDataViews = listChildNodeDataViews.Union(listResultantChildDataViews).ToList();

				listResultantChildDataViews.ForEach (childFragment => 
				{
					bool isPartOfRow = FragmentIsRowChildItem(listRowAdjacentViews, childFragment);

					if (isPartOfRow == false) {
						fragmentTransaction.Add (flowLayoutView.Id, childFragment, childFragment.tagName);
						fragmentTransaction.SetTransition (Android.Support.V4.App.FragmentTransaction.TransitFragmentFade);
					}
				});

				fragmentTransaction.CommitAllowingStateLoss ();

				// When content changed but nothing was added or removed, a relayout is requested
				// on the UI thread so that changed heights are applied.
				if (listExistingChildDataViews.Count > 0 && listNewChildrenToAdd.Count == 0 && listRefreshedChildDataViewsToRemove.Count == 0) {
					activity.RunOnUiThread(() => {
						flowLayoutView.RequestLayout();
					});
				}

				// The drawer node becomes the last root child tagged Style.Page.Drawer, because
				// later matches overwrite earlier ones before the drawer refreshes.
				if (activity.navigationDrawerFragment != null) {
				  	activity.listChildren.ForEach(node => {
						if (node.ParentID == activity.nodeRoot.ID) {
							if (node.Tags.ContainsKey ("Style.Page.Drawer")) {
								activity.navigationDrawerFragment.drawerNode = node;
							}
						}
					});

					activity.navigationDrawerFragment.UpdateViewData();
				}

			}
			catch {
			}
		}

		/// <summary>
		/// Groups width-tagged fragments into rows. It adds a row fragment for each row to the list
		/// it receives and returns that same list. Each row node gets the ID Row_ plus member IDs
		/// joined by "|", the SortOrder of its last member, the largest iterator tags of its
		/// members, and the parent group's sort order.
		/// </summary>
		public List<Browser_Base_Fragment> ProcessAdjacentViewsIntoRows(List<Browser_Base_Fragment> listChildNodeDataViews) {
			// A pinned fragment becomes its own row only when it is the sole pinned fragment of
			// its kind in this batch.
			int adjacentPinToTopNodeCount = listChildNodeDataViews.Where (_ => _.node.Tags.ContainsKey ("Style.Cell.PinToTop")).Count ();
			int adjacentPinToBottomNodeCount = listChildNodeDataViews.Where (_ => _.node.Tags.ContainsKey ("Style.Cell.PinToBottom")).Count ();

			listRowAdjacentViews = new List<RowAdjacentView>();
			int rowNumber = 1;
			int currentWidthPercentage = 0; // Super hacky, assume setup for columns is dependant on this value being 100

			foreach (Browser_Base_Fragment fragment in listChildNodeDataViews) {
				if (fragment.node.HasTags ()) {
					if (fragment.node.Tags.ContainsKey ("Style.Cell.Width")) {
						int allocatedWidth = 0;

						// The width is calculated from a string with the characters to hit
						string allocatedWidthString = fragment.node.Tags ["Style.Cell.Width"];
						// trim non numeric chars
						int.TryParse (allocatedWidthString.Remove (allocatedWidthString.Length - 1), out allocatedWidth);

						// Full-width cells are not put into rows. Other widths add to a running
						// total, and a row closes when the total reaches exactly 100. Example:
						// 50%, 25%, 25% form row 1. A width of 33% parses as 33.
						if (allocatedWidth != 100) {
							currentWidthPercentage = currentWidthPercentage + allocatedWidth;

							if (currentWidthPercentage == 100) {
								listRowAdjacentViews.Add (new RowAdjacentView (fragment.node.ID, fragment.View, rowNumber, fragment.node.SortOrder, fragment.node.ParentID));
								rowNumber++;
								currentWidthPercentage = 0;
							} else {
								listRowAdjacentViews.Add (new RowAdjacentView (fragment.node.ID, fragment.View, rowNumber, fragment.node.SortOrder, fragment.node.ParentID));
							}
						}
					} else if (fragment.node.Tags.ContainsKey ("Style.Cell.PinToTop")) {
						// A single pinned fragment becomes a one-member row and resets the width
						// total. Its Row_ ID then contains the pinned ID, which is how
						// PopulateListsAndAddFragments pins the row.
						if (adjacentPinToTopNodeCount == 1) {
							listRowAdjacentViews.Add (new RowAdjacentView (fragment.node.ID, fragment.View, rowNumber, fragment.node.SortOrder, fragment.node.ParentID));
							rowNumber++;
							currentWidthPercentage = 0;
						}
					} else if (fragment.node.Tags.ContainsKey ("Style.Cell.PinToBottom")) {
						if (adjacentPinToBottomNodeCount == 1) {
							listRowAdjacentViews.Add (new RowAdjacentView (fragment.node.ID, fragment.View, rowNumber, fragment.node.SortOrder, fragment.node.ParentID));
							rowNumber++;
							currentWidthPercentage = 0;
						}
					}
				}
			}
				
			if (listRowAdjacentViews.Count > 0) {
				// Row numbers start at 1 and each number has at least one member. A last row whose
				// total stayed below 100 still gets a row fragment.
				int maxRow = listRowAdjacentViews.Select (item => item.RowNumber).Max ();
			

				// If this hits its count attempt to add the row to the listChildNodeDataViews at this point, might have to delay it as it wont be available yet...
				for (int i = 1; i < maxRow + 1; i++) {

					var rowResults = listRowAdjacentViews.Where(v => v.RowNumber == i);
					string combinedID = string.Join("|", rowResults.Select(v => v.NodeID).ToArray());

					var rowJson = new Newtonsoft.Json.Linq.JObject();
					rowJson["ID"] = "Row_" + combinedID;
					rowJson["Type"] = "Node.Layout.Row";
					// Each row has at least one member, so LastOrDefault returns a value here.
					rowJson["SortOrder"] = rowResults.LastOrDefault().SortOrder;

					var tags = new Newtonsoft.Json.Linq.JObject ();
					rowJson ["Tags"] = tags;

					string jsonStringRow = rowJson.ToString();

					// Builds the row node from JSON with an empty Tags object, so the tag writes
					// below have a dictionary to fill.
					INode rowNode = NodeFactory.GetNode(rowJson);

					List<Browser_Base_Fragment> listChildRowNodeDataViews = new List<Browser_Base_Fragment>();

					int maxIteratorParentSortOrder = 0;
					int maxIteratorChildIndex = 0;

					rowResults.ForEach(item => {

						Browser_Base_Fragment bf = listChildNodeDataViews.Where(dv => dv.node.ID == item.NodeID).FirstOrDefault();
						listChildRowNodeDataViews.Add(bf);

						if(bf != null){
							if ( bf.node.Tags != null && bf.node.Tags.ContainsKey ("IteratorParentSortOrder")) {
								// Taking the largest iterator tags gives a row of iterator copies
								// the same tags that RefreshIterators looks for.
								int iterParentSortOrder = int.Parse(bf.node.Tags ["IteratorParentSortOrder"]);
								int iterChildIndex = int.Parse(bf.node.Tags ["IteratorChildIndex"]);

								if(iterParentSortOrder > maxIteratorParentSortOrder) maxIteratorParentSortOrder = iterParentSortOrder;
								if(iterChildIndex > maxIteratorChildIndex) maxIteratorChildIndex = iterChildIndex;

							}
						}

					});

					if (maxIteratorParentSortOrder != 0) {
						rowNode.Tags["IteratorParentSortOrder"] = maxIteratorParentSortOrder.ToString();
					}

					if(maxIteratorChildIndex != 0) {
						rowNode.Tags["IteratorChildIndex"] = maxIteratorChildIndex.ToString();
					}

					INode parentNode = null;

					try {
						// The first member's parent decides the group sort order. A failed lookup
						// leaves it 0, and then no tag is written.
						parentNode = app.NodeStore.NodeWithID(rowResults.FirstOrDefault().ParentNodeID);
					} catch {
						
					}

					int parentSortOrder = 0;

					if(parentNode != null){
						if (parentNode.Type == "Node.Group") {
							parentSortOrder = parentNode.SortOrder;
						}
					}
					if(parentSortOrder != 0) {
						rowNode.Tags["ParentGroupSortOrder"] = parentSortOrder.ToString();
					}

					string strNodeFragTag = "Browser_Row_Fragment-" + rowNode.ID;
					// The row fragment receives the member fragments and the row JSON. The members
					// are not added to the flow layout themselves, because FragmentIsRowChildItem
					// filters them out.
					Browser_Row_Fragment rowDV = Browser_Row_Fragment.newInstance(rowNode, strNodeFragTag, listChildRowNodeDataViews, jsonStringRow, 0f);
					listChildNodeDataViews.Add(rowDV);
				}
			}

			return listChildNodeDataViews;
		}


		#endregion childNodePopulation

		#region bucketBar
		/// <summary>
		/// Reveals the footer and inflates one of two bars into it. With submission enabled it
		/// shows the bucket's name, value and count and an enabled or disabled Complete button;
		/// otherwise it shows a fixed bar with an info button. The footer also holds bottom-pinned
		/// fragments.
		/// </summary>
		public void SetUpBucketBar()
		{
			layoutFooter = Activity.FindViewById<LinearLayout> (Resource.Id.layoutFooter);
			layoutFooter.Visibility = ViewStates.Visible;

			if (string.IsNullOrEmpty (app.DisableBucketSubmission)) {

				LayoutInflater inflater = (LayoutInflater) Activity.GetSystemService(Context.LayoutInflaterService);
				layoutBucketBar = inflater.Inflate(Resource.Layout.bucketBar, null) as RelativeLayout;            
				layoutFooter.AddView (layoutBucketBar);


				IBucket bucket = app.Buckets.FirstOrDefault(_ => _.ID == activity.nodeRoot.Tags ["Bucket.ID"]); 

				if (bucket != null) {

					TextView txtBucketName = Activity.FindViewById<TextView>(Resource.Id.textViewBucketName);
					txtBucketName.Text = bucket.Name;

					TextView txtBucketValue = Activity.FindViewById<TextView>(Resource.Id.textViewBucketValue);

					try {
						// Formats the total with two decimals in the invariant culture, for
						// example 12.5 becomes "12.50", after the localised prefix. If
						// localisation throws, a plain value with a fixed suffix is shown instead.
						txtBucketValue.Text = app.Localisation.GetStringWithKey("CurrencyPrefixSymbol") +
							bucket.TotalValue ().ToString ("F2", System.Globalization.CultureInfo.InvariantCulture);
					}
					catch (System.Exception) {
						txtBucketValue.Text = bucket.TotalValue ().ToString () + " GBP";
					}

					TextView txtBucketItems = Activity.FindViewById<TextView>(Resource.Id.textViewBucketItems);
					txtBucketItems.Text = bucket.Items.Count + " " + app.Localisation.GetStringWithKey("ItemsBracket");

					btnBucket = Activity.FindViewById<Button>(Resource.Id.buttonBucket);
					btnBucket.Text = app.Localisation.GetStringWithKey("Complete");

					if (bucket.Items.Count > 0) {
						btnBucket.Enabled = true;
						btnBucket.SetBackgroundDrawable (Resources.GetDrawable (Resource.Drawable.button_earned_states));
					} else {
						btnBucket.Enabled = false;
						btnBucket.SetBackgroundDrawable (Resources.GetDrawable (Resource.Drawable.button_unearned_states));
					}

					// A view Tag must be a Java object, so the bucket is wrapped. The click
					// handler reads it back from the Tag.
					btnBucket.Tag = new Utilities.JavaLangObjectWrapper<IBucket>(bucket);
					// Removing the handler before adding it keeps a single subscription when the
					// bar is set up more than once.
					btnBucket.Click -= btnBucket_Click;
					btnBucket.Click += btnBucket_Click;
				}

			} else {

				LayoutInflater inflater = (LayoutInflater) Activity.GetSystemService (Context.LayoutInflaterService);
				layoutDisabledBucketBar = inflater.Inflate (Resource.Layout.bucketBar_Fixed,null) as RelativeLayout;            
				layoutFooter.AddView (layoutDisabledBucketBar);

				TextView txtDisabledMessage = Activity.FindViewById<TextView>(Resource.Id.textViewDisabledMessage);
				txtDisabledMessage.Text = app.Localisation.GetStringWithKey("YourBasketIsNotEnabled");

				btnBucketDisabledInfo = Activity.FindViewById<Button>(Resource.Id.buttonDisabledInfo);
				btnBucketDisabledInfo.Text = app.Localisation.GetStringWithKey("TapForInfo");
				btnBucketDisabledInfo.Click += btnBucketDisabledInfo_Click;

			}
		}

		/// <summary>
		/// The footer holds both the bucket bar and any bottom-pinned fragments, so showing or
		/// hiding it affects both.
		/// </summary>
		public void ShowBucketBar() {
			if (layoutFooter != null) {
				layoutFooter.Visibility = ViewStates.Visible;
			}
		}

		public void HideBucketBar() {
			if (layoutFooter != null) {
				layoutFooter.Visibility = ViewStates.Gone;
			}
		}

		/// <summary>
		/// Submits the bucket. If submission is disabled it shows the configured message.
		/// Otherwise, when connected and the bucket in the button's Tag has items, it resolves a
		/// SubmitBucket navigation target asynchronously and opens a new browser activity for it on
		/// the UI thread. Exceptions are swallowed.
		/// </summary>
		void btnBucket_Click(object sender, EventArgs e)
		{
			try {
				if (!string.IsNullOrEmpty (app.DisableBucketSubmission)) { 
					
					Android.App.AlertDialog.Builder alertDiag = new Android.App.AlertDialog.Builder (activity);

					alertDiag.SetTitle (app.Localisation.GetStringWithKey("Information"));
					alertDiag.SetMessage (app.DisableBucketSubmission);

					alertDiag.SetPositiveButton (app.Localisation.GetStringWithKey("OK"), (senderAlert, args) => {
						((Android.App.AlertDialog)senderAlert).Dismiss();
					});							

					alertDiag.Show ();

					return;
				}

				if(Utilities.DeviceIsConnected(activity) == Utilities.DeviceConnectionStatus.Connected)
				{
				Button btn = (Button)sender;

				// Get the current Bucket we want to send to the server
				IBucket fillThisBucket = ((Utilities.JavaLangObjectWrapper<IBucket>)btn.Tag).Value;
				
					if (fillThisBucket.Items.Count > 0){

						Dictionary<string, string> _dict = new Dictionary<string, string>();
						_dict.Add ("InitType", "SubmitBucket");
						_dict.Add ("BucketID", activity.nodeRoot.Tags ["Bucket.ID"]);

						// The callback can arrive off the UI thread, so the activity is started
						// through RunOnUiThread.
						NavigationProcessor.GetNodeIDForNavAction (_dict, activity, (strNodeID) => {

							// Can't assume that the UI thread will always be here when called back, have to fail... no error message.
							activity.RunOnUiThread(() => {

								// It will be part of standard stack so breadcrumbing and naming is fine anyway
								Intent nextIntent = new Intent();
								nextIntent.SetClass(activity, typeof(ABS_Browser_Activity));
								nextIntent.PutExtra("NodeID", strNodeID);
								// NewTask starts the activity in a new task; NodeID tells the new
								// browser activity which node to show.
								nextIntent.AddFlags(ActivityFlags.NewTask);
								StartActivity(nextIntent);
							});
						});
					}
				}
				else if(Utilities.DeviceIsConnected(activity) == Utilities.DeviceConnectionStatus.Connecting)
				{
					// While connecting, the user gets a short notice and nothing is submitted.
					Toast.MakeText(activity, app.Localisation.GetStringWithKey("NetworkConnecting"), ToastLength.Short).Show();
				}
				else
				{
					Toast.MakeText(activity, app.Localisation.GetStringWithKey("NetworkNotConnected"), ToastLength.Short).Show();
				}
			}
			catch {
			}
		}

		/// <summary>
		/// Shows the configured message explaining why bucket submission is disabled.
		/// </summary>
		void btnBucketDisabledInfo_Click(object sender, EventArgs e)
		{
			Android.Support.V7.App.AlertDialog.Builder alertDiag = new Android.Support.V7.App.AlertDialog.Builder (activity);

			alertDiag.SetTitle (app.Localisation.GetStringWithKey("Information"));
			alertDiag.SetMessage (app.DisableBucketSubmission);

			alertDiag.SetPositiveButton (app.Localisation.GetStringWithKey("OK"), (senderAlert, eventArgs) => {
				((Android.Support.V7.App.AlertDialog)senderAlert).Dismiss();
			});							

			alertDiag.Show ();
		}

		/// <summary>
		/// Re-reads the bucket and updates the bar's views found through the activity. With a
		/// bucket it rewrites the text, rebinds the Tag and handler, and enables the button when it
		/// has items. Without one it shows zero items and a disabled button. Any exception leaves
		/// the bar as it was.
		/// </summary>
		public void RefreshBucketBar() {
			try {
				if (activity.activityHasBucket) {
					if (string.IsNullOrEmpty (app.DisableBucketSubmission)) {

						IBucket b = app.Buckets.FirstOrDefault (_ => _.ID == activity.nodeRoot.Tags ["Bucket.ID"]);

						TextView txtBucketName = activity.FindViewById<TextView> (Resource.Id.textViewBucketName);
						TextView txtBucketItems = activity.FindViewById<TextView> (Resource.Id.textViewBucketItems);
						Button btnBucket = activity.FindViewById<Button> (Resource.Id.buttonBucket);
						TextView txtBucketValue = activity.FindViewById<TextView> (Resource.Id.textViewBucketValue);

						if (b != null) {
							// Update UI for existing children
							txtBucketName.Text = b.Name;

							try{
								txtBucketValue.Text = app.Localisation.GetStringWithKey("CurrencyPrefixSymbol") + 
									b.TotalValue ().ToString ("F2", System.Globalization.CultureInfo.InvariantCulture);
							}
							catch(System.Exception ){
								txtBucketValue.Text = b.TotalValue().ToString() + " GBP";
							}

							txtBucketItems.Text = b.Items.Count + " " + app.Localisation.GetStringWithKey("ItemsBracket");

							// The bar may have been set up before this basket existed.
							btnBucket.Text = app.Localisation.GetStringWithKey("Complete");
							// Rebinding here lets a button set up before the bucket existed submit
							// the current bucket.
							btnBucket.Tag = new Utilities.JavaLangObjectWrapper<IBucket>(b);
							btnBucket.Click -= btnBucket_Click;
							btnBucket.Click += btnBucket_Click;

							if (b.Items.Count > 0) {
								btnBucket.Enabled = true;
								btnBucket.SetBackgroundDrawable (Resources.GetDrawable (Resource.Drawable.button_earned_states));
							} else {
								btnBucket.Enabled = false;
								btnBucket.SetBackgroundDrawable (Resources.GetDrawable (Resource.Drawable.button_unearned_states));
							}

						} else {

							// With no bucket, the bar shows zero items and 0.00, and the button
							// stays disabled.
							txtBucketItems.Text = "0" + " " + app.Localisation.GetStringWithKey("ItemsBracket");
							btnBucket.Enabled = false;
							btnBucket.SetBackgroundDrawable (Resources.GetDrawable (Resource.Drawable.button_unearned_states));
							try {
								txtBucketValue.Text = app.Localisation.GetStringWithKey("CurrencyPrefixSymbol") + "0.00";
							}
							catch(System.Exception ){
								txtBucketValue.Text = "0.00 GBP";
							}
						}
					}
				}

			} catch (System.Exception ) { // will be null if already rendered and bucket bar exists (hence caching)
				// use original bucket bar rendered with this page
			}
		}

		public override void OnActivityResult(int requestCode, int resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);

			// The tag matches the one ReturnChildNodeDataViews gives image picker fragments, so
			// the result reaches the picker whose node ID is in activeFormImagePickerFragmentID.
			var frag = ChildFragmentManager.FindFragmentByTag ("Browser_FormImagePicker_Fragment-" + activeFormImagePickerFragmentID);

			if (frag != null) {
				frag.OnActivityResult (requestCode, resultCode, data);
			}
		}

		#endregion bucketBar
	}
}
