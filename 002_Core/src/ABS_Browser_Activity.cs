using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.Design.Widget;
using Android.Support.V7.App;

using FragmentTransaction = Android.Support.V4.App.FragmentTransaction;

namespace Core
{
	/// <summary>
	/// The browser screen: shows one node (NodeID) and its children through a CoreListFragment
	/// (tag "list"), with the drawer of its Style.Page.Drawer child, the basket bar, pull to
	/// refresh and the progress bar. IsRoot marks the brand's root screen (missing means false);
	/// Orientation "portrait" locks the screen. Its nodes come from the node store, or from the
	/// server when the store lacks them. It has to derive directly from Base_ActionBarActivity:
	/// Communications.GetAppInstanceFromCaller matches on the base type.
	/// </summary>
	[Activity(Label = "", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden)]
	public class ABS_Browser_Activity : Base_ActionBarActivity, ICoreActivity
	{
		/// <summary>The state of the voucher a voucher screen shows; it decides which voucher parts show.</summary>
		public enum VoucherStatus
		{
			none,
			available,
			active,
			expired,
			unavailable,
			valid
		}

		CoreApplication app;

		public VoucherStatus voucherStatus = VoucherStatus.none;
		public int orderableToAddCount = 1;
		public double activityPrice = 0;

		public bool activityHasBucket = false;
		public bool activityHasFlashPass = false;
		public bool activityHideDividers = false;
		public bool disableScrolling = false;
		public bool activitySwipeRefreshDisabled = false;

		public string styleHeaderBackgroundColor = string.Empty;
		public string styleHeaderForegroundColor = string.Empty;
		public string styleHeaderFontName = string.Empty;
		public string styleHeaderFontSize = string.Empty;
		public string styleHeaderBackgroundImage = string.Empty;
		public string styleBodyBackgroundColor = string.Empty;
		public string styleBodyForegroundColor = string.Empty;
		public string styleBodyBackgroundImage = string.Empty;

		public ViewGroup mainViewGroupLayout;
		public SwipeRefreshLayout refresher;
		public Android.Support.V7.Widget.Toolbar toolbar;
		public DrawerLayout drawerLayout;
		public ActionBarDrawerToggle drawerToggle;
		public FrameLayout navigationDrawerLayout;
		public INode drawerNode;
		public BottomSheetBehavior bottomSheetBehavior;
		bool bottomSheetCallbackSet = false;
		int drawerGravity = GravityCompat.Start;

		public Browser_GeoTagMap_Fragment_Clustering mapFragment;
		public NavigationDrawerFragment navigationDrawerFragment;

		/// <summary>Shown/hidden state of each collapse set, kept while the screen lives.</summary>
		public Dictionary<string, bool> collapseGroupState = new Dictionary<string, bool>();
		public List<NodeVoucherBarCodeFragment> listBarCodeFragments;
		public List<Tuple<INode, View, int>> voucherCodeRows;

		/// <summary>Keys this screen in app.ActivityBrowserIDs (the root node's ID).</summary>
		public string ActivityBrowserID = null;

		bool activityIsActive = false;
		string authHeaderShown = null;
		float previousScreenBrightness = -1f;

		const int MenuItemContextBase = 100;
		const int MenuItemToolbarBase = 200;
		List<INode> listContextItems = new List<INode>();

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			app = (CoreApplication)Application;
			app.CurrentActivity = this;

			string nodeID = Intent.GetStringExtra("NodeID");
			activityIsRoot = Intent.GetBooleanExtra("IsRoot", false);
			if (Intent.GetStringExtra("Orientation") == "portrait")
			{
				RequestedOrientation = ScreenOrientation.Portrait;
			}

			SetContentView(Resource.Layout.abs_browser_activity);

			drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
			rootView = drawerLayout;
			mainViewGroupLayout = FindViewById<ViewGroup>(Resource.Id.mainViewGroupLayout);
			navigationDrawerLayout = FindViewById<FrameLayout>(Resource.Id.navigation_drawer);
			toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
			SetSupportActionBar(toolbar);
			SupportActionBar.SetDisplayShowTitleEnabled(true);
			SupportActionBar.SetHomeButtonEnabled(true);
			if (!activityIsRoot)
			{
				SupportActionBar.SetDisplayHomeAsUpEnabled(true);
			}

			refresher = FindViewById<SwipeRefreshLayout>(Resource.Id.main_swipe_refresh_layout);
			refresher.Refresh += (sender, e) => RefreshView();

			GetMetrics();

			// Only the first pass through OnCreate joins the tracker, which OnDestroy leaves by
			// this ID.
			activityRefTrackingID = nodeID + "|" + Guid.NewGuid().ToString("N");
			if (!activityCreated)
			{
				app.ActivityReferenceTracker.Add(this);
			}

			orderableToAddCount = app.OrderablesToAddToBucket > 0 ? app.OrderablesToAddToBucket : 1;

			nodeRoot = NodeStore.NodeWithID(nodeID);
			if (nodeRoot != null && (NodeStore.HasChildren(nodeID) || nodeRoot is Node.Voucher))
			{
				LoadChildren();
				BuildScreen();
			}
			else
			{
				FetchRootAndBuildScreen(nodeID);
			}
		}

		/// <summary>
		/// The store lacks the node or its children: the server is asked for them. Without an
		/// answer a stored node is shown as it is; with nothing at all the screen says so and
		/// closes.
		/// </summary>
		void FetchRootAndBuildScreen(string nodeID)
		{
			ShowProgress(app.Localisation.GetStringWithKey("PleaseWait"));

			FetchAndStore(nodeRoot ?? NodeFactory.BareNode(nodeID), (root, results) =>
			{
				RunOnUiThread(() =>
				{
					HideProgress();
					nodeRoot = root;
					LoadChildren();
					BuildScreen();
				});
			}, ex =>
			{
				RunOnUiThread(() =>
				{
					HideProgress();
					if (nodeRoot != null)
					{
						LoadChildren();
						BuildScreen();
					}
					else
					{
						ShowDialog(app.Localisation.GetStringWithKey("Sorry"), app.Localisation.GetStringWithKey("UnableToContactServer"), true);
					}
				});
			});
		}

		/// <summary>
		/// Asks the server for the query node's content. The answer is stored (temporary unless
		/// this is the root screen) and its images queued; answered then gets, on a worker thread,
		/// the answer's node with the query's ID (else its first node) and the whole answer.
		/// </summary>
		void FetchAndStore(INode query, Action<INode, List<INode>> answered, Action<Exception> failed)
		{
			NodeFactory.FetchWithNode(this, query, nodes =>
			{
				List<INode> results = nodes.ToList();
				NodeStore.Add(results, !activityIsRoot, false, false, true).GetAwaiter().GetResult();
				NavigationProcessor.ProcessImagesAndPrefetch(results, this);
				answered(results.FirstOrDefault(n => n.ID == query.ID) ?? results.First(), results);
			}, failed);
		}

		/// <summary>The root's children from the store (by SortOrder then Name).</summary>
		void LoadChildren()
		{
			listChildren = NodeStore.Children(nodeRoot.ID);
		}

		void BuildScreen()
		{
			ActivityBrowserID = nodeRoot.ID;
			if (!app.ActivityBrowserIDs.Contains(ActivityBrowserID))
			{
				app.ActivityBrowserIDs.Add(ActivityBrowserID);
			}

			SetActivityProperties(nodeRoot);
			SetUpDrawer();
			SetUpTabs();

			if (SupportFragmentManager.FindFragmentByTag("list") == null)
			{
				FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();
				transaction.Add(Resource.Id.framelayout_scrollview, new CoreListFragment(), "list");
				transaction.CommitAllowingStateLoss();
			}

			SupportInvalidateOptionsMenu();
			ProcessAnalyticsNode(nodeRoot);

			// The one client action that waits for a screen to open: downloading the tickets.
			if (nodeRoot.HasTag("ClientAction.Tickets.Update") && nodeRoot.GetTag("ClientAction.Tickets.Update").Trim('"') == "1")
			{
				NodeFactory.FetchAndStoreVouchers(this, NodeStore, new Action(OnTicketDownloadComplete), true);
			}
			else if (activityIsRoot && app.FetchVouchers && !string.IsNullOrEmpty(app.RuntimeAuthHeader))
			{
				NodeFactory.FetchAndStoreVouchers(this, NodeStore, new Action(OnTicketDownloadComplete));
			}

			if (activityIsRoot)
			{
				if (DisplayRatingDialogue())
				{
					OpenRatingDialogue();
				}
			}
		}

		/// <summary>
		/// Takes the screen's title, styles and flags from its root node: header and body colours,
		/// fonts and images, whether it has a basket, a price, tabs, and, for a voucher, the
		/// voucher's state. The root screen's styles are kept on the app for screens without a
		/// node of their own.
		/// </summary>
		public void SetActivityProperties(INode _nodeRoot)
		{
			if (_nodeRoot == null) return;
			nodeRoot = _nodeRoot;
			var children = listChildren ?? Enumerable.Empty<INode>();

			activityIsVoucher = nodeRoot is Node.Voucher;
			activityHasBucket = nodeRoot.HasTag("Bucket.ID");
			activityPrice = nodeRoot is Node.Orderable.Purchaseable ? ((Node.Orderable.Purchaseable)nodeRoot).Price : 0;
			activityHasTabContainer = children.Any(n => n is Node.Container.Tabs);

			if (activityIsVoucher && voucherStatus == VoucherStatus.none)
			{
				switch (Voucher.GetVoucherStatus(nodeRoot, app))
				{
					case Voucher.VoucherStatus.active: voucherStatus = VoucherStatus.active; break;
					case Voucher.VoucherStatus.available: voucherStatus = VoucherStatus.available; break;
					case Voucher.VoucherStatus.expired: voucherStatus = VoucherStatus.expired; break;
					case Voucher.VoucherStatus.invalid: voucherStatus = VoucherStatus.expired; break;
					default: voucherStatus = VoucherStatus.none; break;
				}
				Settings.SerializeVouchersTimeTampered(this, app.VouchersTimeTampered);
			}

			RootActivityStyles inherited = (!activityIsRoot && app.InheritRootStyles) ? app.rootActivityStyles : new RootActivityStyles();
			styleHeaderBackgroundColor = TagOr(nodeRoot, "Style.Header.BackgroundColor", inherited.styleHeaderBackgroundColor);
			styleHeaderForegroundColor = TagOr(nodeRoot, "Style.Header.ForegroundColor", inherited.styleHeaderForegroundColor);
			styleHeaderFontName = TagOr(nodeRoot, "Style.Header.FontName", inherited.styleHeaderFontName);
			styleHeaderFontSize = TagOr(nodeRoot, "Style.Header.FontSize", inherited.styleHeaderFontSize);
			styleHeaderBackgroundImage = TagOr(nodeRoot, "Style.Header.BackgroundImage", inherited.styleHeaderBackgroundImage);
			styleBodyBackgroundColor = TagOr(nodeRoot, "Style.Body.BackgroundColor", inherited.styleBodyBackgroundColor);
			styleBodyForegroundColor = TagOr(nodeRoot, "Style.Body.ForegroundColor", inherited.styleBodyForegroundColor);
			styleBodyBackgroundImage = TagOr(nodeRoot, "Style.Body.BackgroundImage", inherited.styleBodyBackgroundImage);
			if (voucherStatus == VoucherStatus.active && nodeRoot.HasTag("Style.Body.BackgroundColor.Active"))
				styleBodyBackgroundColor = nodeRoot.GetTag("Style.Body.BackgroundColor.Active");
			if (voucherStatus == VoucherStatus.expired && nodeRoot.HasTag("Style.Body.BackgroundColor.Expired"))
				styleBodyBackgroundColor = nodeRoot.GetTag("Style.Body.BackgroundColor.Expired");

			if (activityIsRoot)
			{
				app.rootActivityStyles.styleHeaderBackgroundColor = styleHeaderBackgroundColor;
				app.rootActivityStyles.styleHeaderForegroundColor = styleHeaderForegroundColor;
				app.rootActivityStyles.styleHeaderFontName = styleHeaderFontName;
				app.rootActivityStyles.styleHeaderFontSize = styleHeaderFontSize;
				app.rootActivityStyles.styleHeaderBackgroundImage = styleHeaderBackgroundImage;
				app.rootActivityStyles.styleBodyBackgroundColor = styleBodyBackgroundColor;
				app.rootActivityStyles.styleBodyForegroundColor = styleBodyForegroundColor;
				app.rootActivityStyles.styleBodyBackgroundImage = styleBodyBackgroundImage;
			}

			SupportActionBar.Title = nodeRoot.Name;
			if (!string.IsNullOrEmpty(styleHeaderBackgroundColor))
				toolbar.SetBackgroundColor(Utilities.GetColorFromHexString(styleHeaderBackgroundColor));
			if (!string.IsNullOrEmpty(styleHeaderForegroundColor))
				toolbar.SetTitleTextColor(Utilities.GetColorFromHexString(styleHeaderForegroundColor));
			if (!string.IsNullOrEmpty(styleHeaderBackgroundImage))
			{
				string headerImage = styleHeaderBackgroundImage;
				Task.Run(async () => await BrowserViewHelper.GetActionBarBackgroundImage(this, headerImage));
			}

			if (!string.IsNullOrEmpty(styleBodyBackgroundColor))
				mainViewGroupLayout.SetBackgroundColor(Utilities.GetColorFromHexString(styleBodyBackgroundColor));
			if (!string.IsNullOrEmpty(styleBodyBackgroundImage))
			{
				string bodyImage = styleBodyBackgroundImage;
				Task.Run(async () => await BrowserViewHelper.GetActivityBodyBackground(this, mainViewGroupLayout, bodyImage));
			}

			refresher.Enabled = !activitySwipeRefreshDisabled && !activityUpdatingDisabled;
		}

		static string TagOr(INode node, string key, string fallback)
		{
			return node.HasTag(key) && !string.IsNullOrEmpty(node.GetTag(key)) ? node.GetTag(key) : (fallback ?? string.Empty);
		}

		/// <summary>
		/// The root's child tagged Style.Page.Drawer (the last one, if several) is shown by a
		/// NavigationDrawerFragment: in the side drawer ("left"/"right") or in a bottom sheet
		/// ("bottom"). Without one the drawer stays locked shut.
		/// </summary>
		void SetUpDrawer()
		{
			drawerNode = listChildren.LastOrDefault(n => n.ParentID == nodeRoot.ID && n.HasTag("Style.Page.Drawer"));
			if (drawerNode == null)
			{
				drawerLayout.SetDrawerLockMode(DrawerLayout.LockModeLockedClosed);
				return;
			}

			string side = (drawerNode.GetTag("Style.Page.Drawer") ?? string.Empty).ToLowerInvariant();
			if (side == "bottom")
			{
				drawerLayout.SetDrawerLockMode(DrawerLayout.LockModeLockedClosed);
				drawerLayout.RemoveView(navigationDrawerLayout);
				var sheetParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
				sheetParams.AddRule(LayoutRules.AlignParentBottom);
				mainViewGroupLayout.AddView(navigationDrawerLayout, sheetParams);
				navigationDrawerLayout.Visibility = ViewStates.Visible;
				bottomSheetBehavior = BottomSheetBehavior.From(navigationDrawerLayout);
				bottomSheetBehavior.State = BottomSheetBehavior.StateCollapsed;
			}
			else
			{
				drawerGravity = side == "right" ? GravityCompat.End : GravityCompat.Start;
				navigationDrawerLayout.LayoutParameters = new DrawerLayout.LayoutParams((int)(NavigationDrawerFragment.DrawerWidthDp * activityDensity), ViewGroup.LayoutParams.MatchParent, drawerGravity);
				drawerLayout.SetDrawerLockMode(DrawerLayout.LockModeUnlocked);
				if (activityIsRoot)
				{
					drawerToggle = new ActionBarDrawerToggle(this, drawerLayout, toolbar, Resource.String.open_drawer, Resource.String.close_drawer);
					drawerLayout.AddDrawerListener(drawerToggle);
					drawerToggle.SyncState();
				}
			}

			navigationDrawerFragment = NavigationDrawerFragment.newInstance(drawerNode);
			FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();
			transaction.Replace(Resource.Id.navigation_drawer, navigationDrawerFragment, "drawer");
			transaction.CommitAllowingStateLoss();

			// The drawer opens by itself the first time the app shows its root.
			if (activityIsRoot && bottomSheetBehavior == null && app.ShowNavigationDrawerOpen == "true")
			{
				drawerLayout.OpenDrawer(drawerGravity);
				app.ShowNavigationDrawerOpen = "false";
			}
		}

		/// <summary>
		/// The root's Node.Container.Tabs child (the first, if several): under the list, one tab per
		/// group in it, each tab's page listing the group's children (PagerAdapter_v2).
		/// </summary>
		void SetUpTabs()
		{
			INode tabsNode = listChildren.FirstOrDefault(n => n.ParentID == nodeRoot.ID && n is Node.Container.Tabs);
			var tabLayout = FindViewById<TabLayout>(Resource.Id.tabLayout);
			var viewPager = FindViewById<ViewPager>(Resource.Id.viewpager);
			if (tabsNode == null || viewPager.Adapter != null) return;

			listTabNodeGroups = NodeStore.Children(tabsNode.ID, "Node.Group").Select(group => new TabNodeGroup
			{
				ID = group.ID,
				Name = group.Name,
				SortOrder = group.SortOrder,
				AliasUri = group.AliasUri,
				Node = group,
				Nodes = NodeStore.Children(group.ID).ToList()
			}).ToList();

			var adapter = new PagerAdapter_v2(SupportFragmentManager, listTabNodeGroups, this);
			viewPager.Adapter = adapter;
			for (int i = 0; i < listTabNodeGroups.Count; i++)
			{
				tabLayout.AddTab(tabLayout.NewTab().SetCustomView(adapter.GetTabView(i, listTabNodeGroups[i])));
			}
			viewPager.AddOnPageChangeListener(new TabLayout.TabLayoutOnPageChangeListener(tabLayout));
			tabLayout.AddOnTabSelectedListener(new TabSelectedListener(viewPager));
			tabLayout.Visibility = ViewStates.Visible;
			viewPager.Visibility = ViewStates.Visible;
		}

		class TabSelectedListener : Java.Lang.Object, TabLayout.IOnTabSelectedListener
		{
			readonly ViewPager viewPager;

			public TabSelectedListener(ViewPager viewPager)
			{
				this.viewPager = viewPager;
			}

			public void OnTabSelected(TabLayout.Tab tab)
			{
				viewPager.SetCurrentItem(tab.Position, true);
			}

			public void OnTabUnselected(TabLayout.Tab tab) { }

			public void OnTabReselected(TabLayout.Tab tab) { }
		}

		public void CloseBottomSheet()
		{
			if (bottomSheetBehavior != null && bottomSheetBehavior.State != BottomSheetBehavior.StateCollapsed)
			{
				bottomSheetBehavior.State = BottomSheetBehavior.StateCollapsed;
			}
		}

		/// <summary>Collapsing the sheet clears the map's selected marker (once the map is there).</summary>
		void SetBottomSheetCallback()
		{
			if (bottomSheetBehavior != null && mapFragment != null && !bottomSheetCallbackSet)
			{
#pragma warning disable CS0618
				bottomSheetBehavior.SetBottomSheetCallback(new BottomSheetCallBack(mapFragment));
#pragma warning restore CS0618
				bottomSheetCallbackSet = true;
			}
		}

		CoreListFragment HostListFragment
		{
			get { return SupportFragmentManager.FindFragmentByTag("list") as CoreListFragment; }
		}

		/// <summary>
		/// The screen's state changed (a voucher was activated or expired, a script asked for a
		/// refresh): the list and drawer show the nodes again for the new state.
		/// </summary>
		public void UpdateListFragment()
		{
			RunOnUiThread(() =>
			{
				if (IsFinishing) return;
				SetActivityProperties(nodeRoot);
				HostListFragment?.UpdateViewData();
			});
		}

		/// <summary>
		/// The store's refresh (or a pull to refresh) brought new content for this screen:
		/// nodeRoot and listChildren are already replaced, the views follow.
		/// </summary>
		public void UpdateUIOnRefreshNode()
		{
			RunOnUiThread(() =>
			{
				refresher.Refreshing = false;
				if (IsFinishing) return;
				SetActivityProperties(nodeRoot);
				HostListFragment?.UpdateViewData();
				SetBottomSheetCallback();
			});
		}

		/// <summary>The tickets were downloaded: the lists made from them are made again.</summary>
		public void OnTicketDownloadComplete()
		{
			RunOnUiThread(() =>
			{
				if (IsFinishing) return;
				var list = HostListFragment;
				if (list == null) return;
				if (activityIsVoucher && nodeRoot != null)
				{
					nodeRoot = NodeStore.NodeWithID(nodeRoot.ID) ?? nodeRoot;
				}
				if (activityHasIteratedNodesToRefresh)
					list.RefreshIterators();
				else
					list.UpdateViewData();
			});
		}

		/// <summary>
		/// Builds the list again from the store (after a basket item was removed and the like):
		/// a fresh CoreListFragment replaces the old one.
		/// </summary>
		public void ReplaceCoreListFragment()
		{
			RunOnUiThread(() =>
			{
				if (IsFinishing || nodeRoot == null) return;
				nodeRoot = NodeStore.NodeWithID(nodeRoot.ID) ?? nodeRoot;
				LoadChildren();
				listBarCodeFragments = null;
				voucherCodeRows = null;
				SetActivityProperties(nodeRoot);

				// The new list sets up its own bucket bar in the footer: the old one goes.
				var oldList = HostListFragment;
				foreach (View bar in new View[] { oldList?.layoutBucketBar, oldList?.layoutDisabledBucketBar })
					(bar?.Parent as ViewGroup)?.RemoveView(bar);

				FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();
				transaction.Replace(Resource.Id.framelayout_scrollview, new CoreListFragment(), "list");
				transaction.CommitAllowingStateLoss();

				navigationDrawerFragment?.UpdateViewData();
			});
		}

		/// <summary>
		/// Asks the user to confirm, then activates the voucher (the screen's own when none is
		/// given): it starts now and runs for its lifetime. A voucher past its timeout expires
		/// instead.
		/// </summary>
		public void ActivateVoucher(Node.Voucher voucher, CoreApplication _app, ABS_Browser_Activity _activity)
		{
			if (voucher == null) voucher = nodeRoot as Node.Voucher;
			if (voucher == null)
			{
				ShowDialog(app.Localisation.GetStringWithKey("Sorry"), app.Localisation.GetStringWithKey("VoucherActivatorError"));
				return;
			}

			var check = Utilities.ActivateVoucherCheck(this, voucher);
			RunOnUiThread(() =>
			{
				var builder = new Android.Support.V7.App.AlertDialog.Builder(this);
				builder.SetTitle(check.Item1);
				builder.SetMessage(check.Item2);
				if (check.Item4)
				{
					builder.SetPositiveButton(app.Localisation.GetStringWithKey("OK"), (sender, e) =>
					{
						((Dialog)sender).Dismiss();
						ActivateVoucherNow(voucher);
					});
					builder.SetNegativeButton(app.Localisation.GetStringWithKey("Cancel"), (sender, e) => ((Dialog)sender).Dismiss());
				}
				else
				{
					builder.SetNegativeButton(app.Localisation.GetStringWithKey("OK"), (sender, e) => ((Dialog)sender).Dismiss());
				}
				builder.Show();
			});
		}

		void ActivateVoucherNow(Node.Voucher voucher)
		{
			bool isScreenVoucher = nodeRoot != null && voucher.ID == nodeRoot.ID;
			string timeout = voucher.GetTag("Ticket.Timeout");
			if (!string.IsNullOrEmpty(timeout) && timeout.ToUTCDateTime().ToUniversalTime() < DateTime.UtcNow)
			{
				voucher.Expiry = timeout.ToUTCDateTime().ToUniversalTime();
				NodeStore.Update(voucher);
				Task.Run(async () => await NodeStore.SaveToCache());
				if (isScreenVoucher) voucherStatus = VoucherStatus.expired;
				UpdateListFragment();
				ShowDialog(app.Localisation.GetStringWithKey("Sorry"), app.Localisation.GetStringWithKey("VoucherHasExpired"));
				return;
			}

			Utilities.ActivateClientTicket(this, voucher, new Dictionary<string, string>(), false);
			if (isScreenVoucher) voucherStatus = VoucherStatus.active;

			if (app.PlayVoucherActivationSound)
			{
				try
				{
					MediaPlayer player = MediaPlayer.Create(this, Resource.Raw.VoucherActivationCompleteSound);
					player.Completion += (sender, e) => player.Release();
					player.Start();
				}
				catch (Exception ex)
				{
					Utilities.ConsoleLog(ex);
				}
			}

			UpdateListFragment();
		}

		/// <summary>Full brightness while a barcode shows, so that scanners read it.</summary>
		public void IncreaseBrightness()
		{
			RunOnUiThread(() =>
			{
				var attributes = Window.Attributes;
				if (previousScreenBrightness < 0) previousScreenBrightness = attributes.ScreenBrightness;
				attributes.ScreenBrightness = 1f;
				Window.Attributes = attributes;
			});
		}

		public void RestoreBrightness()
		{
			RunOnUiThread(() =>
			{
				var attributes = Window.Attributes;
				attributes.ScreenBrightness = previousScreenBrightness;
				Window.Attributes = attributes;
				previousScreenBrightness = -1f;
			});
		}

		/// <summary>
		/// Fetches this screen's node from the server again and shows the answer (pull to refresh,
		/// "internal://refresh", a ClientAction.View.Refresh).
		/// </summary>
		public new void RefreshView()
		{
			if (nodeRoot == null || activityUpdatingDisabled)
			{
				RunOnUiThread(() => refresher.Refreshing = false);
				return;
			}

			RunOnUiThread(() => refresher.Refreshing = true);
			FetchAndStore(nodeRoot, (root, results) =>
			{
				nodeRoot = root;
				listChildren = results.Where(n => n.ParentID == nodeRoot.ID).OrderBy(n => n.SortOrder).ThenBy(n => n.Name).DistinctBy(n => n.ID).ToList();
				UpdateUIOnRefreshNode();
			}, ex =>
			{
				RunOnUiThread(() =>
				{
					refresher.Refreshing = false;
					ShowToast(app.Localisation.GetStringWithKey("UnableToContactServer"));
				});
			});
		}

		/// <summary>
		/// The server ended the session: form values and the sign-in (the one kept for the next
		/// start too) go, and the app returns to its root, which loads again and shows the message.
		/// </summary>
		public new void SessionReset()
		{
			app.FormValues.Clear();
			Utilities.UpdateRuntimeAuthToken(app, string.Empty);
			Settings.SaveSetting(this, "AuthToken", string.Empty);
			Settings.SaveSetting(this, "AuthHeader", string.Empty);
			if (activityIsRoot) ShowSessionReset(true);
			ReturnToRootAndRefresh();
		}

		/// <summary>The server dropped the user's tickets: they go from the store and the screens.</summary>
		public new void SessionResetVouchers()
		{
			NodeStore.DeleteAllTickets();
			app.ListActiveVouchers.Clear();
			app.ListAvailableVouchers.Clear();
			app.ListExpiredVouchers.Clear();
			ShowSessionReset(true);
			if (activityIsVoucher)
				RunOnUiThread(Finish);
			else
				OnTicketDownloadComplete();
		}

		void ReturnToRootAndRefresh()
		{
			RunOnUiThread(() =>
			{
				if (activityIsRoot)
				{
					RefreshView();
				}
				else
				{
					app.ReturnToRoot = true;
					app.ClientActions.ReturnToRootAndRefresh = true;
					Finish();
				}
			});
		}

		public new void FinishActivity()
		{
			RunOnUiThread(Finish);
		}

		/// <summary>
		/// Signs the user out once the session is cleared (its one caller, the LogOutUser client
		/// action, has run ResetSessionData already): the screen loads again.
		/// </summary>
		public void LogOutUser()
		{
			app.DisableBucketSubmission = string.Empty;
			app.AllowScreenCapture = false;

			ReturnToRootAndRefresh();
			SupportInvalidateOptionsMenu();

			ShowToast(app.Localisation.GetStringWithKey("YouHaveBeenLoggedOut"));
		}

		/// <summary>
		/// Clears the session from the phone (settings, form values, wallet, baskets, sign-in,
		/// tickets), keeping the brand and the device ID, then reads the config again.
		/// </summary>
		public async void ResetSessionData()
		{
			string previousBrandContent = app.BrandContent;
			Settings.ClearAllSettings(this);
			Settings.SaveSetting(Android.App.Application.Context, "BrandContent", previousBrandContent);
			Settings.SaveSetting(Android.App.Application.Context, "DeviceGUID", app.RuntimeDeviceGUID);

			app.FormValues.Clear();
			app.SecureWalletItemRepository.DeleteAllWalletItems();
			app.Buckets.Clear();

			Utilities.UpdateRuntimeAuthToken(app, string.Empty);
			NodeStore.DeleteAllTickets();
			await NodeStore.SaveToCache();

			Utilities.DeleteFirebaseInstance(this);

			await app.ReadConfigFile();
		}

		protected override void OnPostCreate(Bundle savedInstanceState)
		{
			base.OnPostCreate(savedInstanceState);
			drawerToggle?.SyncState();
		}

		protected override void OnResume()
		{
			app.CurrentActivity = this;
			base.OnResume();
			activityIsPaused = false;
			if (app.AppIdleTimeout != null) app.ResetAppIdleCount();

			// A later screen asked for this one to leave the back stack.
			if (ActivityBrowserID != null && app.ActivityBrowserIDsToRemoveFromBackStack.Contains(ActivityBrowserID))
			{
				app.ActivityBrowserIDsToRemoveFromBackStack.Remove(ActivityBrowserID);
				Finish();
				return;
			}

			// Going back to the root (or to the screen a client action named) finishes each
			// screen above it as it comes back.
			if (app.ReturnToRoot)
			{
				if (!string.IsNullOrEmpty(app.NavigateBackToID) && nodeRoot != null && nodeRoot.ID == app.NavigateBackToID)
				{
					app.ReturnToRoot = false;
					app.NavigateBackToID = string.Empty;
				}
				else if (!activityIsRoot)
				{
					Finish();
					return;
				}
				else
				{
					app.ReturnToRoot = false;
					app.NavigateBackToID = string.Empty;
				}
			}

			if (activityIsRoot && app.ClientActions.ReplaceRoot)
			{
				// The root itself was replaced: the screen starts again on the new one.
				app.ClientActions.ReplaceRoot = false;
				app.ClientActions.ReturnToRootAndRefresh = false;
				var intent = new Intent();
				intent.SetClass(this, typeof(ABS_Browser_Activity));
				intent.PutExtra("NodeID", app.BrandContent);
				intent.PutExtra("IsRoot", true);
				StartActivity(intent);
				Finish();
				return;
			}

			if (activityIsRoot && app.ClientActions.ReturnToRootAndRefresh)
			{
				app.ClientActions.ReturnToRootAndRefresh = false;
				RefreshView();
			}
			else if (activityIsActive && nodeRoot != null && !activityUpdatingDisabled)
			{
				// Coming back from another screen: content past its cache time loads again.
				INode stored = NodeStore.NodeWithID(nodeRoot.ID);
				if (stored != null && NodeStore.IsExpired(stored))
				{
					RefreshView();
				}
			}

			// Signing in or out (on another screen) changes which nodes show.
			if (activityIsActive && authHeaderShown != app.RuntimeAuthHeader)
			{
				UpdateListFragment();
				SupportInvalidateOptionsMenu();
			}
			authHeaderShown = app.RuntimeAuthHeader;

			if (!string.IsNullOrEmpty(app.ClientActions.SessionDisplayMsg))
			{
				ShowSessionReset(true);
			}

			if (!string.IsNullOrEmpty(app.ShowDialogInfoOnActivityResume))
			{
				ShowDialog(app.Localisation.GetStringWithKey("Information"), app.ShowDialogInfoOnActivityResume);
				app.ShowDialogInfoOnActivityResume = null;
			}

			SetBottomSheetCallback();
			activityIsActive = true;
			ListenForLocation();
		}

		protected override void OnPause()
		{
			base.OnPause();
			activityIsPaused = true;
			geoLocationListener?.PauseListening((Android.Locations.LocationManager)GetSystemService(LocationService), geoLocationListener);
		}

		/// <summary>
		/// The location framework's listener: it keeps the app's position from the phone's fixes,
		/// and the navigate buttons and requests read the last fix through it. It listens while the
		/// screen shows, once the user has allowed location.
		/// </summary>
		GeoLocation.GeoLocationListener geoLocationListener;

		void ListenForLocation()
		{
			if (!app.EnableLocationServices || Android.Support.V4.Content.ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessFineLocation) != Permission.Granted)
				return;
			var manager = (Android.Locations.LocationManager)GetSystemService(LocationService);
			if (geoLocationListener == null)
				geoLocationListener = new GeoLocation.GeoLocationListener(manager, this, app.LocationInterval, 0);
			else
				geoLocationListener.ResumeListening(manager, this, app.LocationInterval, 0);
		}

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults)
		{
			base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
			if (requestCode == RequestLocationId && !activityIsPaused)
				ListenForLocation();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			try
			{
				if (!app.AppIsExitting)
				{
					ICoreActivity tracked = app.ActivityReferenceTracker.FirstOrDefault(a => a.activityRefTrackingID == activityRefTrackingID);
					if (tracked != null) app.ActivityReferenceTracker.Remove(tracked);
				}
			}
			catch
			{
			}

			try
			{
				if (ActivityBrowserID != null)
				{
					app.ActivityBrowserIDs.Remove(ActivityBrowserID);
				}
			}
			catch
			{
			}

			try
			{
				BitmapCache.ForEach(d =>
				{
					if (d.Value != null)
					{
						d.Value.Recycle();
						d.Value.Dispose();
					}
				});
				BitmapCache.Clear();
			}
			catch
			{
			}
		}

		public override void OnBackPressed()
		{
			if (drawerLayout != null && drawerLayout.IsDrawerOpen(drawerGravity))
			{
				drawerLayout.CloseDrawer(drawerGravity);
				return;
			}
			if (bottomSheetBehavior != null && bottomSheetBehavior.State == BottomSheetBehavior.StateExpanded)
			{
				CloseBottomSheet();
				return;
			}
			base.OnBackPressed();
		}

		/// <summary>
		/// The menu: the root's context items (Node.FormControls.ContextItem), then the toolbar
		/// items of the config.
		/// </summary>
		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			listContextItems = (listChildren ?? Enumerable.Empty<INode>()).Where(n => n is Node.FormControls.ContextItem).ToList();
			for (int i = 0; i < listContextItems.Count; i++)
			{
				IMenuItem item = menu.Add(0, MenuItemContextBase + i, i, listContextItems[i].Name);
				string iconType = ((Node.FormControls.ContextItem)listContextItems[i]).IconType ?? string.Empty;
				if (iconType.ToLowerInvariant() == "refresh") item.SetIcon(Resource.Drawable.ic_action_refresh);
				if (iconType.ToLowerInvariant() == "search") item.SetIcon(Resource.Drawable.ic_action_search);
			}
			if (app.ToolbarItems != null)
			{
				for (int i = 0; i < app.ToolbarItems.Count; i++)
				{
					menu.Add(0, MenuItemToolbarBase + i, listContextItems.Count + i, app.ToolbarItems[i].Title);
				}
			}
			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (drawerToggle != null && drawerToggle.OnOptionsItemSelected(item))
			{
				return true;
			}

			if (item.ItemId == Android.Resource.Id.Home)
			{
				OnBackPressed();
				return true;
			}

			int contextIndex = item.ItemId - MenuItemContextBase;
			if (contextIndex >= 0 && contextIndex < listContextItems.Count)
			{
				var contextItem = (Node.FormControls.ContextItem)listContextItems[contextIndex];
				ProcessAnalyticsNode(contextItem);
				if (string.IsNullOrEmpty(contextItem.TargetUri) && (contextItem.IconType ?? string.Empty).ToLowerInvariant() == "refresh")
				{
					RefreshView();
				}
				else if (!string.IsNullOrEmpty(contextItem.TargetUri))
				{
					NavigationProcessor.NavigateToUri(contextItem.TargetUri, contextItem, this);
				}
				else
				{
					var dictParams = new Dictionary<string, string> { { "InitType", "HandleControlClickEvent" }, { "ControlNodeID", contextItem.ID } };
					NavigationProcessor.GetNodeIDForNavAction(dictParams, this, strNodeID => OpenBrowserActivity(strNodeID));
				}
				return true;
			}

			int toolbarIndex = item.ItemId - MenuItemToolbarBase;
			if (app.ToolbarItems != null && toolbarIndex >= 0 && toolbarIndex < app.ToolbarItems.Count)
			{
				NavigationProcessor.NavigateToUri(app.ToolbarItems[toolbarIndex].Url, null, this);
				return true;
			}

			return base.OnOptionsItemSelected(item);
		}
	}
}
