/*
 * Shows the user's tickets in a three-page wallet (active, available, expired) with a tab strip, a
 * toolbar menu and a timer that keeps the data fresh. OnCreate checks login, loads the voucher
 * lists from the node store into the application object, builds or restores the three list
 * fragments, wires them into a pager adapter and tab listener, and starts the refresh timer. The
 * timer, the new-tickets intent extra and the reset flow all run the same chain: expire activated
 * tickets, fetch from the server, then on the UI thread repopulate the lists and rebuild the
 * fragments. Tab labels carry counts read from the application's lists. Several statics (adapter,
 * tab strip, shade, progress dialog) are shared with the nested listener and adapter. OnPause
 * snapshots ticket IDs so OnResumeFragments can tell whether the lists changed while the user was
 * away.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.OS;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Android.Support.V4.Content;
using Android.Support.V4.Graphics;
using Android.Support.V4.Graphics.Drawable;
using Android.Gms.Analytics;
using Android.Support.V7.Widget;
using Android.Content.PM;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Content;
using System.Timers;
using System.Threading.Tasks;


namespace Core
{
	/// <summary>
	/// Locked to portrait, so rotation does not restart the activity, but OnCreate still restores
	/// its fragments from saved state for any other recreation.
	/// </summary>
	[Activity (Label = "TicketWalletActivity", Theme = "@style/TicketWalletActivity", ScreenOrientation = ScreenOrientation.Portrait)]			
	internal class TicketWalletActivity : Base_ActionBarActivity, ICoreActivity
	{
		CoreApplication app;
		/// <summary>
		/// Holds the latest result of the node store's ticket query, refreshed on every
		/// PopulateVoucherDataLists call.
		/// </summary>
		IEnumerable<INode> listVouchers = null;
		/// <summary>
		/// Set by TrimmedOldExpiredTickets so the expired list is trimmed and pruned from the store
		/// at most once per activity instance.
		/// </summary>
		public bool TrimTicketsHasBeenCalled = false;
		public int defaultTabIndex = 0;
		/// <summary>
		/// Set in OnPause and never cleared in this class, so after the first pause every
		/// OnResumeFragments call compares the ticket lists.
		/// </summary>
		bool navigatedAway = false;
		public ViewPager viewPager;
		/// <summary>
		/// Static so the nested tab listener can reach the adapter; it always refers to the most
		/// recently created wallet activity.
		/// </summary>
		public static Adapter adapter;
		public TicketWalletListFragment activeListFragment;
		public TicketWalletListFragment availableListFragment;
		public TicketWalletListFragment expiredListFragment;
		/// <summary>
		/// All three flags are reset to false in OnCreate and copied by value into the tab
		/// listener, which keeps its own copies from then on.
		/// </summary>
		internal bool activeListLoaded;
		internal bool availableListLoaded;
		internal bool expiredListLoaded;
		/// <summary>
		/// Snapshots of active and available ticket IDs taken in OnPause, compared against the
		/// refreshed lists in OnResumeFragments.
		/// </summary>
		List<string> cachedActiveTicketIDs = new List<string>();
	 	List<string> cachedAvailableTicketIDs = new List<string>();
		public Android.Support.V7.Widget.Toolbar toolbar;
		public static TabLayout tabLayout;
		public static ActionBarShade actionBarShade;
		/// <summary>
		/// Dismissed by the tab listener on the active and available tabs and shown on the expired
		/// tab when that list is limited.
		/// </summary>
		public static Snackbar snackBarLoadMoreExpired;
		System.Timers.Timer timerVouchers;
		/// <summary>
		/// Set only when a header foreground colour is configured; the adapter uses it to colour
		/// the selected tab label.
		/// </summary>
		public static string staticForegroundColour = null;
		/// <summary>
		/// A single static dialog shared by every ShowProgress and HideProgress call; recreated in
		/// OnCreate and, on API 24 and later, in OnPause.
		/// </summary>
		public static ProgressDialog pd = null;
		public static bool activityIsRestored = false;

		protected override void OnSaveInstanceState(Bundle savedInstanceState)
		{
			base.OnSaveInstanceState(savedInstanceState);
			// Stores references to the three fragments so OnCreate can fetch the same instances
			// back instead of creating duplicates. PutFragment expects each fragment to be
			// attached to this manager; the pager keeps all three attached because its offscreen
			// limit covers every page.
			SupportFragmentManager.PutFragment(savedInstanceState, "ActiveListFragment", activeListFragment);
			SupportFragmentManager.PutFragment(savedInstanceState, "AvailableListFragment", availableListFragment);
			SupportFragmentManager.PutFragment(savedInstanceState, "ExpiredListFragment", expiredListFragment);
		}

		protected override void OnRestoreInstanceState(Bundle savedInstanceState)
		{
			// Fragment restoration happens in OnCreate from the same bundle, so nothing more is
			// needed here.
			base.OnRestoreInstanceState(savedInstanceState);
		}

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// Must come first, because every later step reads configuration, localisation and
			// voucher lists from the application object.
			app = (CoreApplication)this.Application;

			// Check user is logged in
			CheckUserIsLoggedIn();

			activeListLoaded = false;
			availableListLoaded = false;
			expiredListLoaded = false;

			// The theme has to be applied before SetContentView inflates the layout, and it also
			// sets the static shade that picks the layout below.
			SelectTheme ();
            // Fills the application's active, available and expired lists, which
            // SetDefaultTabIndex and UpdateTabText read further down.
            PopulateVoucherDataLists();

			// Disables screen capturing
			if (app != null)
				if (!app.AllowScreenCapture)
					if (Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Honeycomb)
						Window.AddFlags(WindowManagerFlags.Secure);            
			
			// Created before any progress is shown, since ShowProgress and HideProgress use this
			// static dialog without checking for null.
			pd = new ProgressDialog(this);
			GetMetrics();
			if (actionBarShade == ActionBarShade.Dark) {
				SetContentView (Resource.Layout.TicketWalletLayout);
			} else {
				SetContentView (Resource.Layout.TicketWalletLight);
			}

			toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
			SetSupportActionBar(toolbar);
			SupportActionBar.SetDisplayShowTitleEnabled(true);
			SupportActionBar.SetDisplayHomeAsUpEnabled(true);

			defaultTabIndex = SetDefaultTabIndex ();
            
			// Code to call when returning from activity
			viewPager = FindViewById<ViewPager>(Resource.Id.viewpager);
			// On recreation the fragment manager has already restored the fragments, so they are
			// looked up by the keys written in OnSaveInstanceState.
			if (savedInstanceState != null)
			{
				activeListFragment = (TicketWalletListFragment)SupportFragmentManager.GetFragment(savedInstanceState, "ActiveListFragment");
				availableListFragment = (TicketWalletListFragment)SupportFragmentManager.GetFragment(savedInstanceState, "AvailableListFragment");
				expiredListFragment = (TicketWalletListFragment)SupportFragmentManager.GetFragment(savedInstanceState, "ExpiredListFragment");
			}

			// Any fragment not restored is created with its list type and page index; the indices
			// 0, 1 and 2 match the tab and adapter order used everywhere else.
			if (activeListFragment == null) activeListFragment = TicketWalletListFragment.newInstance ("active", 0);
			if (availableListFragment == null) availableListFragment = TicketWalletListFragment.newInstance("available", 1);
			if (expiredListFragment == null) expiredListFragment = TicketWalletListFragment.newInstance("expired", 2);

			var fragmentsList = new List<TicketWalletListFragment>()
			{
				activeListFragment,
				availableListFragment,
				expiredListFragment
			};

			tabLayout = FindViewById<TabLayout>(Resource.Id.tabLayout);

			// One tab per fragment, in the same order the fragments are added to the adapter, so
			// tab positions and page positions line up.
			fragmentsList.ForEach(delegate(TicketWalletListFragment item)
			{
				tabLayout.AddTab(tabLayout.NewTab());
			});

			tabLayout.TabGravity = TabLayout.GravityFill;
			adapter = new Adapter(SupportFragmentManager, app);

			adapter.AddFragment(fragmentsList[0], app.Localisation.GetStringWithKey("Active"));
			adapter.AddFragment(fragmentsList[1], app.Localisation.GetStringWithKey("Available"));
			adapter.AddFragment(fragmentsList[2], app.Localisation.GetStringWithKey("Expired"));
				
			viewPager.Adapter = adapter;
			// With three pages, a limit of 2 keeps every page alive while another is on screen, so
			// no list fragment is torn down on swipes.
			viewPager.OffscreenPageLimit = 2;
			// Swipes move the tab indicator through this listener, while taps move the pager
			// through the custom listener on the next line.
			viewPager.AddOnPageChangeListener(new TabLayout.TabLayoutOnPageChangeListener(tabLayout));
			tabLayout.SetOnTabSelectedListener (new OnTabSelectedListener(app,viewPager,activeListLoaded,activeListFragment,availableListLoaded,availableListFragment,expiredListLoaded,expiredListFragment));

			// GetTabView fills the adapter's label list in position order; this loop must run
			// before UpdateTabText and UpdateSelectedTabViewTextColour, which index into that
			// list.
			for (int i = 0; i < tabLayout.TabCount; i++)
			{
				TabLayout.Tab tab = tabLayout.GetTabAt(i);
				tab.SetCustomView(adapter.GetTabView(i, actionBarShade));
			}

			StyleHeaderAndTabs();

			UpdateTabText();

			// Set currently selected tab index
			adapter.UpdateSelectedTabViewTextColour(defaultTabIndex);
			app.CurrentActivity = this;

			// System.Timers.Timer raises Elapsed on a pool thread and repeats every interval (in
			// milliseconds) until stopped, which is why its handler hands UI work to
			// RunOnUiThread.
			timerVouchers = new System.Timers.Timer();
			timerVouchers.Elapsed += new ElapsedEventHandler(timerVouchers_Elapsed);
			timerVouchers.Interval = app.FetchVouchersInterval;
			timerVouchers.Enabled = true;

			// The activity is registered with the application's tracker only on its first
			// OnCreate; OnDestroy removes it again by the tracking ID set below.
			if (!this.activityCreated) app.ActivityReferenceTracker.Add(this);
			this.activityCreated = true;
			this.activityRefTrackingID = "ticketwalletactivity";

			string checkForNewTickets = this.Intent.GetStringExtra("CheckForNewTickets");
			Utilities.ConsoleLog (checkForNewTickets);
			// Only the exact string "true" triggers an immediate expire-and-fetch; any other
			// value, or none, leaves the refresh to the timer.
			if (!string.IsNullOrEmpty(checkForNewTickets)) {
				if (checkForNewTickets == "true") {
					((CoreApplication)this.Application).NodeStore.ExpireActivatedTickets (app);
					NodeFactory.FetchAndStoreVouchers(this, ((CoreApplication)this.Application).NodeStore, () =>
					{
						RunOnUiThread(() =>
					    {
							PopulateVoucherDataLists();
							RefreshListFragments();
                        });
                    },false);
				}
			}

			if (app.ShowResetTicketWidget) {
				var llResetWidget = FindViewById<LinearLayout> (Resource.Id.llResetWidget);
				if (llResetWidget != null) {
					llResetWidget.Visibility = ViewStates.Visible;

					// The inflated link is added into the widget container, and its click opens
					// the same reset confirmation used by the menu item.
					var view = LayoutInflater.From (Android.App.Application.Context).Inflate (Resource.Layout.purple_link, null);
					llResetWidget.AddView (view);

					TextView txtResetWidgetText = FindViewById<TextView> (Resource.Id.txtResetWidgetText);
					txtResetWidgetText.Text = app.Localisation.GetStringWithKey ("ResetTicketWidgetText");
					// A missing or unreadable font is ignored and the text keeps its default
					// typeface.
					try {
						Typeface tf = app.GetTypeFace (this, "Arial.ttf");
						if (tf != null) {
							txtResetWidgetText.SetTypeface (tf, Android.Graphics.TypefaceStyle.Normal);
						}
					} catch {
					} 
					view.Click += delegate(object sender, EventArgs e) {
						ShowTicketResetDialog();
					};
				}
			}

			// If overflow icon tint enabled in app config.json
			if (Resources.GetString (Resource.Color.DynamicTolbarIconTintColour) != "#ff757575") {
				SetToolbarOverflowIconTint (toolbar);
				SetToolbarV7ImageButtonTint (toolbar);
			}
		}

		// Override the default Material Design colour of overflow menu icon when inside ActionBar.
		public void SetToolbarOverflowIconTint(Android.Support.V7.Widget.Toolbar toolbar) {
			// Wrap returns a tintable copy and Mutate stops the tint spreading to other users of
			// the same drawable; any failure leaves the default icon.
			try {
				var overflowIcon = toolbar.OverflowIcon;
				if (overflowIcon != null)
				{
					overflowIcon = DrawableCompat.Wrap(overflowIcon);
					DrawableCompat.SetTint(overflowIcon.Mutate(), Resources.GetColor(Resource.Color.DynamicTolbarIconTintColour));
					toolbar.OverflowIcon = overflowIcon;
				}
			} catch {
			}
		}

		// Override the default Material Design colour of hamburger icon when inside ActionBar.
		public void SetToolbarV7ImageButtonTint(Android.Support.V7.Widget.Toolbar toolbar) {
			try {
				// Multiply blends the configured colour with the icon's pixels. Only children
				// whose exact runtime type is AppCompatImageButton, such as the navigation button,
				// are tinted; subclasses are skipped by the type comparison.
				PorterDuffColorFilter whiteFilter = new PorterDuffColorFilter(Resources.GetColor(Resource.Color.DynamicTolbarIconTintColour), PorterDuff.Mode.Multiply);
				for (int i = 0; i < toolbar.ChildCount; i++) {
					View child = toolbar.GetChildAt(i);
					if (child.GetType() == typeof(Android.Support.V7.Widget.AppCompatImageButton)) {
						((Android.Support.V7.Widget.AppCompatImageButton)child).Drawable.SetColorFilter(whiteFilter);
					}
				}
			} catch {
			}
		}

		/// <summary>
		/// Applies header colours, font and size from the application's root styles, falling back
		/// to black background and black text when a value is empty.
		/// </summary>
		private void StyleHeaderAndTabs() {

			// Hide the SupportActionBar title.
			SupportActionBar.SetDisplayShowTitleEnabled (false);

			// Style Header
			TextView actionBarTitle = FindViewById<TextView>(Resource.Id.toolbar_title);
			// The custom toolbar title view replaces the hidden action bar title.
			actionBarTitle.Text = app.Localisation.GetStringWithKey ("TicketsAndVouchers");

			var actionBarColor = Color.Black;
			if (!String.IsNullOrEmpty(app.rootActivityStyles.styleHeaderBackgroundColor)) {
				// Color.ParseColor throws on a malformed string; unlike the font lookup below,
				// this call is not wrapped in a try block.
				actionBarColor = Color.ParseColor (app.rootActivityStyles.styleHeaderBackgroundColor);
			}
			SupportActionBar.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(actionBarColor));

			// Force white background for TabLayout
			tabLayout.SetBackgroundColor (Color.White);

			// Style header's text
			var textColor = Color.Black;
			if (!String.IsNullOrEmpty(app.rootActivityStyles.styleHeaderForegroundColor)) {
				// Recorded statically before parsing so the adapter can later decide whether this
				// colour is usable for the selected tab label.
				staticForegroundColour = app.rootActivityStyles.styleHeaderForegroundColor;
				textColor = Color.ParseColor (app.rootActivityStyles.styleHeaderForegroundColor);
			}
			actionBarTitle.SetTextColor (textColor);

			if (!String.IsNullOrEmpty (app.rootActivityStyles.styleHeaderFontName)) {
				try {
					var actionBarTypeface = app.GetTypeFace (this, app.rootActivityStyles.styleHeaderFontName + ".ttf");
					if (actionBarTypeface != null) {
						actionBarTitle.SetTypeface (actionBarTypeface, TypefaceStyle.Normal);
					}
				} catch {
				}
			}
			if (!String.IsNullOrEmpty(app.rootActivityStyles.styleHeaderFontSize)) {
				// The configured size string is turned into a number by the helper and applied in
				// scale-independent pixels.
				actionBarTitle.SetTextSize(Android.Util.ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(app.rootActivityStyles.styleHeaderFontSize));
			}

			// Style background image

			if (!String.IsNullOrEmpty (app.rootActivityStyles.styleHeaderBackgroundImage)) {

				// The header image is fetched in the background and not awaited, so the header
				// shows its colour first and the helper applies the image later.
				Task task = new Task (async () => {
					await BrowserViewHelper.GetActionBarBackgroundImage (this, app.rootActivityStyles.styleHeaderBackgroundImage);
				});
				task.Start ();

				// Clears the title and sets a logo drawable so the action bar shows the background
				// image without text over it.
				SupportActionBar.Title = "";
				var logo = Resources.GetDrawable(Resource.Drawable.transparent_x5);
				SupportActionBar.SetLogo(logo);
			}
		}

		/// <summary>
		/// Recomputes the index from the intent and the current list counts, then animates the
		/// pager to it; the tab follows through the page-change listener.
		/// </summary>
		private void SelectDefaultTab()
		{
			defaultTabIndex = SetDefaultTabIndex();
			viewPager.SetCurrentItem(defaultTabIndex, true);
		}

		/// <summary>
		/// Each label is the localised name plus the current count, e.g. three available tickets
		/// give "Available (3)". Requires the tab views created in OnCreate.
		/// </summary>
		private void UpdateTabText()
		{
			// Update tab text with the ticket counts
			adapter.UpdateTabViewText(0, app.Localisation.GetStringWithKey("Active") + " (" + app.ListActiveVouchers.Count + ")");
			adapter.UpdateTabViewText(1, app.Localisation.GetStringWithKey("Available") + " (" + app.ListAvailableVouchers.Count + ")");
			adapter.UpdateTabViewText(2, app.Localisation.GetStringWithKey("Expired") + " (" + app.ListExpiredVouchers.Count + ")");
		}

		/// <summary>
		/// Logged in means either a stored auth header or a runtime one; only when both are empty
		/// does this close the wallet and start login.
		/// </summary>
		private void CheckUserIsLoggedIn()
		{
			// Check we are logged in
			if (String.IsNullOrEmpty (Settings.GetSetting (Android.App.Application.Context, "AuthHeader")) && String.IsNullOrEmpty(app.RuntimeAuthHeader))
			{
				Android.Widget.Toast.MakeText (this, app.Localisation.GetStringWithKey("YouNeedToBeLoggedInToDownloadTickets"), ToastLength.Short).Show ();

				Finish ();

				// If user is issued with login by NavigationProcessor, it will route back to TicketWallet instead of homepage
				app.PostLoginInternalAction = "showvoucherlisting";

				// When online, the navigation processor resolves the login node and a browser
				// activity is started for it on the UI thread; otherwise only a network status
				// toast is shown.
				if (Utilities.DeviceIsConnected(this) == Utilities.DeviceConnectionStatus.Connected) {
					var initValues = new Dictionary<string, string>();
					initValues.Add("InitType", "ServerLogin");
					Dictionary<string, string> inputValues = initValues;
					NavigationProcessor.GetNodeIDForNavAction(inputValues, this, delegate (string strNodeID)
					{
						RunOnUiThread(() =>
						{
							Intent intent = new Intent();
							intent.SetClass (this, typeof(ABS_Browser_Activity));
							intent.PutExtra ("NodeID", strNodeID);
							intent.AddFlags (ActivityFlags.NewTask);
							StartActivity (intent);
						});
					});
				} else if (Utilities.DeviceIsConnected(this) == Utilities.DeviceConnectionStatus.Connecting) {
					Android.Widget.Toast.MakeText (this, app.Localisation.GetStringWithKey("NetworkConnecting"), ToastLength.Short).Show ();
				} else {
					Android.Widget.Toast.MakeText (this, app.Localisation.GetStringWithKey("NetworkNotConnected"), ToastLength.Short).Show ();
				}
			}
		}

		/// <summary>
		/// Rebuilds each list fragment from the application's lists and then updates the tab
		/// counts. Any exception aborts the remaining steps silently.
		/// </summary>
		private void RefreshListFragments()
		{
			try {
				if (activeListFragment != null) {
					activeListFragment.RemoveVoucherNodeFragments ();
					activeListFragment.AddVoucherNodeFragments ();
				}
				if (availableListFragment != null) {
					availableListFragment.RemoveVoucherNodeFragments ();
					availableListFragment.AddVoucherNodeFragments ();
				}
				if (expiredListFragment != null) {
					expiredListFragment.RemoveVoucherNodeFragments ();
					expiredListFragment.AddVoucherNodeFragments ();
				}
				UpdateTabText ();
			} catch {
			}
		}

		/// <summary>
		/// Clears each fragment's content without re-adding, used while a full reset is fetching
		/// fresh tickets.
		/// </summary>
		private void EmptyListFragments()
		{
			try {
				if (activeListFragment != null) {
					activeListFragment.RemoveVoucherNodeFragments ();
				}
				if (availableListFragment != null) {
					availableListFragment.RemoveVoucherNodeFragments ();
				}
				if (expiredListFragment != null) {
					expiredListFragment.RemoveVoucherNodeFragments ();
				}
				UpdateTabText ();
			} catch {
			}
		}

		/// <summary>
		/// Resolves which page opens. A DefaultTab extra wins: "available" gives 1, "expired" gives
		/// 2, and "active" or any unknown value gives 0. Without it, active wins if non-empty, then
		/// available, else 0; e.g. no active tickets and three available gives 1.
		/// </summary>
		public int SetDefaultTabIndex()
		{
			// Final return for tab index
			int returnDefaultTabIndex = 0;

			//  Determine if Browser_Activity has specified which tab to show
			string strDefaultTab = this.Intent.GetStringExtra ("DefaultTab");

			// If a tab was specified, just return it as default
			if (!String.IsNullOrEmpty (strDefaultTab)) {

				// 0 = active, 1 = available, 2 = expired
				if (strDefaultTab == "active") {
					returnDefaultTabIndex = 0;
				} else if (strDefaultTab == "available") {
					returnDefaultTabIndex = 1;
				} else if (strDefaultTab == "expired") {
					returnDefaultTabIndex = 2;
				}
				return returnDefaultTabIndex;

			} else {

				// If null tab was specified, default to Active if it exists, otherwise Available if it exists

				if (app.ListActiveVouchers.Count != 0) {
					returnDefaultTabIndex = 0;
				} else if (app.ListAvailableVouchers.Count != 0) {
					returnDefaultTabIndex = 1;
				}

				// Override and open Available Tab after completion of purchase (if app has set config after purchase flag)
				string strTicketsJustPurchased = this.Intent.GetStringExtra ("TicketsJustPurchased");
				// After a purchase, a configured flag forces the Available tab even when active
				// tickets exist.
				if (app.OpenAvailableTicketWalletTabAfterPurchase && strTicketsJustPurchased == "true") {
					returnDefaultTabIndex = 1;
				}

				return returnDefaultTabIndex;
			}
		}

		public void SelectTheme()
		{
			// Anything other than the dark style falls back to the light theme and shade.
			if (app.DefaultActionBarTheme == CoreApplication.StyleTheme.Dark)
			{
				SetTheme(Resource.Style.TicketWalletThemeDark);
				actionBarShade = ActionBarShade.Dark;
			}
			else
			{
				SetTheme(Resource.Style.TicketWalletThemeLight);
				actionBarShade = ActionBarShade.Light;
			}
		}

		// Timer tick event
		void timerVouchers_Elapsed(object sender, ElapsedEventArgs e)
		{
			 ((CoreApplication)this.Application).NodeStore.ExpireActivatedTickets (app);
			 NodeFactory.FetchAndStoreVouchers (this, ((CoreApplication)this.Application).NodeStore, () =>
			{
				RunOnUiThread(() =>
				{
					PopulateVoucherDataLists();
					RefreshListFragments();
				});
            }, false);
		}

		protected override void OnPause()
		{
			base.OnPause();

			navigatedAway = true;
			activityIsPaused = true;

			// Tidy up any open dialogs.
			if (pd != null) {
				if(pd.IsShowing) {
					RunOnUiThread (() => {
						pd.Hide();
						if (Build.VERSION.SdkInt >= BuildVersionCodes.N) {
							// Prevents window leak exception
							pd.Dismiss(); 
							pd = new ProgressDialog(this);
						}
					});
				}
			}

			// Stop timer
			if (timerVouchers != null) {
				if (timerVouchers.Enabled) {	
					Utilities.ConsoleLog ("stopping voucher list timer");
					timerVouchers.Stop ();
				}
			}

			// The ID snapshot is rebuilt from scratch each pause so OnResumeFragments compares
			// against the lists as they were when the user left.
			cachedActiveTicketIDs.Clear ();
			cachedAvailableTicketIDs.Clear ();
			app.ListActiveVouchers.ForEach (delegate(Node.Voucher node) {
				cachedActiveTicketIDs.Add (node.ID);
			});
			app.ListAvailableVouchers.ForEach (delegate(Node.Voucher node) {
				cachedAvailableTicketIDs.Add (node.ID);
			});
		}

		/// <summary>
		/// Runs after fragments are resumed, which is after results from payment flows have been
		/// delivered, so auto-activation and repopulation see that state.
		/// </summary>
		protected override void OnResumeFragments()
		{
			base.OnResumeFragments ();

			if (navigatedAway) {
				// Do stuff here that would typically happen in OnResume(), but should be run after PayPal / Zapp payments
				Utilities.AutoActivateVouchers(app);
				PopulateVoucherDataLists();

				// Check whether the lists of active or available tickets have changed
				bool refreshList = false;
				if (app.ListActiveVouchers.Count != cachedActiveTicketIDs.Count) {
					refreshList = true;
				} else {
					app.ListActiveVouchers.ForEach (delegate(Node.Voucher node) {
						if (!cachedActiveTicketIDs.Contains (node.ID)) {
							refreshList = true;
						}
					});
				}
				if (app.ListAvailableVouchers.Count != cachedAvailableTicketIDs.Count) {
					refreshList = true;
				} else {
					app.ListAvailableVouchers.ForEach (delegate(Node.Voucher node) {
						if (!cachedAvailableTicketIDs.Contains (node.ID)) {
							refreshList = true;
						}
					});
				}
				if (refreshList) {
					RefreshListFragments ();
					SelectDefaultTab ();
				}
			}
		}

		protected override void OnResume()
		{
			base.OnResume();

			// Runs on every resume, so returning to the wallet moves the pager to the tab chosen
			// by the intent and current counts.
			SelectDefaultTab ();
			app.CurrentActivity = this;

			// Return to root immediately if set by any previous nav action
			if (app.ReturnToRoot) {
				Finish ();
			}
			activityIsPaused = false;

			// Reset app idle count if app is returning to foreground
			if (app.AppIdleTimeout.HasValue) {
				// Only applies when an idle timeout is configured.
				app.ResetAppIdleCount();
			}

			// Restart timer
			if (timerVouchers != null) {
				if (!timerVouchers.Enabled) {
					Utilities.ConsoleLog ("restarting voucher list timer");
					timerVouchers.Start ();
				}
			}

			// The flag is cleared before resetting so the reset runs once per request.
			if (app.ResetTicketsOnResume) {
				app.ResetTicketsOnResume = false;
				ResetTickets ();
			}

			if (!String.IsNullOrEmpty (app.ClientActions.SessionDisplayMsg) ) {
				ShowSessionReset (true);
			}

			// Return to root immediately if set by any previous nav action
			if (app.ReturnToRoot) {
				Finish ();
			}
		}

		/// <summary>
		/// Rewinds the last-download timestamp to the Unix epoch, deletes every stored ticket,
		/// clears the three in-memory lists and empties the fragments, then fetches afresh. The
		/// progress dialog is hidden on both the success callback and the error callback.
		/// </summary>
		protected void ResetTickets() {
			if (app == null)
				return;
			((CoreApplication)this.Application).NodeStore.ExpireActivatedTickets (app);
			if (Utilities.DeviceIsConnected(this) == Utilities.DeviceConnectionStatus.Connected) {
				ShowProgress(app.Localisation.GetStringWithKey("CheckingForTickets"), app.Localisation.GetStringWithKey("PleaseWait"));
				app.ClientActions.LastTicketDownloadTimeStamp = new DateTime (1970, 01, 01, 0, 0, 0, DateTimeKind.Utc);
				((CoreApplication)this.Application).NodeStore.DeleteAllTickets ();
				app.ListActiveVouchers.Clear ();
				app.ListAvailableVouchers.Clear ();
				app.ListExpiredVouchers.Clear ();
				EmptyListFragments ();
				NodeFactory.FetchAndStoreVouchers(this, ((CoreApplication)this.Application).NodeStore, () =>
				{
					RunOnUiThread(() =>
					{
						Utilities.AutoActivateVouchers(app);
						PopulateVoucherDataLists();
						RefreshListFragments();
						HideProgress();
					});
				}, false, ex => HideProgress ());
			} else {
				// Offline, nothing is deleted; the user only sees a toast.
				Android.Widget.Toast.MakeText (this, app.Localisation.GetStringWithKey("UnableToContactServer"), ToastLength.Long).Show ();
			}
		}

		/// <summary>
		/// Item IDs 1 (home), 2 (login) and 3 (reset) are the values OnOptionsItemSelected and
		/// OnPrepareOptionsMenu switch on. Home is skipped when configured to hide.
		/// </summary>
		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			if (!app.HideTicketWalletHomeBtn) {
				IMenuItem homeMenuItem = menu.Add (0, 1, 1, app.Localisation.GetStringWithKey ("Home"));
				MenuCompat.SetShowAsAction (homeMenuItem, 2);
				if (actionBarShade == ActionBarShade.Dark) {
					homeMenuItem.SetIcon (Resource.Drawable.baseline_home_white_24);
				} else {
					homeMenuItem.SetIcon (Resource.Drawable.baseline_home_black_24);
					// On the dark shade the white icon is used as is; only the black icon on the
					// light shade gets the configured tint.
					ApplyToolbarIconTint(menu, homeMenuItem);
				}
			}

			IMenuItem loginMenuItem = menu.Add (0, 2, 1, app.Localisation.GetStringWithKey ("Login"));
			MenuCompat.SetShowAsAction (loginMenuItem, 8);
			ApplyToolbarIconTint(menu, loginMenuItem);

			IMenuItem resetTickets = menu.Add (0, 3, 1, app.Localisation.GetStringWithKey ("ResetTickets"));
			MenuCompat.SetShowAsAction (resetTickets, 8);
			ApplyToolbarIconTint(menu, resetTickets);

			return true;
		}

		/// <summary>
		/// Looks the item up again by ID, tints a wrapped copy of its icon and sets it back. Items
		/// with no icon, or any other failure, are left unchanged by the empty catch.
		/// </summary>
		public void ApplyToolbarIconTint(IMenu menu, IMenuItem menuItem) {
			// If overflow icon tint enabled in app config.json
			try {
				string colour = Resources.GetString (Resource.Color.DynamicTolbarIconTintColour);
				if (colour != "#ff757575") {
					var itemIcon = menu.FindItem (menuItem.ItemId).Icon;
					itemIcon = DrawableCompat.Wrap (itemIcon);
					DrawableCompat.SetTint (itemIcon, ContextCompat.GetColor (this, Resource.Color.DynamicTolbarIconTintColour));
					menu.FindItem (menuItem.ItemId).SetIcon (itemIcon);
				}
			} catch {
			}
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
			// Sets the return-to-root flag before closing; OnResume in this class reads the same
			// flag and finishes when it is set.
			case 1:
				app.ReturnToRoot = true;
				Finish ();
				break;
			// Same login navigation as CheckUserIsLoggedIn, but the wallet stays open behind the
			// browser activity.
			case 2:
				if (Utilities.DeviceIsConnected(this) == Utilities.DeviceConnectionStatus.Connected) {
					var initValues = new Dictionary<string, string>();
					initValues.Add("InitType", "ServerLogin");
					Dictionary<string, string> inputValues = initValues;
					NavigationProcessor.GetNodeIDForNavAction(inputValues, this, delegate (string strNodeID)
						{
							RunOnUiThread(() =>
								{
									Intent intent = new Intent();
									intent.SetClass (this, typeof(ABS_Browser_Activity));
									intent.PutExtra ("NodeID", strNodeID);
									intent.AddFlags (ActivityFlags.NewTask);
									StartActivity (intent);
								});
						});
				} else if (Utilities.DeviceIsConnected(this) == Utilities.DeviceConnectionStatus.Connecting) {
					Android.Widget.Toast.MakeText (this, app.Localisation.GetStringWithKey("NetworkConnecting"), ToastLength.Short).Show ();
				} else {
					Android.Widget.Toast.MakeText (this, app.Localisation.GetStringWithKey("NetworkNotConnected"), ToastLength.Short).Show ();
				}
				break;
			case 3:
				// Reset and auto-delete return true directly, skipping the base handler; the other
				// cases fall through to it.
				ShowTicketResetDialog ();
				return true;
			case 4:
				Show_AutoDeleteOldExpiredVouchers_Dialog ();
				return true;
			// The up arrow enabled in OnCreate arrives as the platform Home ID and simply closes
			// the wallet.
			case Android.Resource.Id.Home:
				Finish ();
				break;
			}
			return base.OnOptionsItemSelected(item);
		}

		public override bool OnPrepareOptionsMenu(IMenu menu)
		{
			// The login item is visible only when no auth header is stored in settings; a
			// runtime-only header still shows it.
			IMenuItem item = menu.FindItem (2);

			if (String.IsNullOrEmpty (Settings.GetSetting (Android.App.Application.Context, "AuthHeader"))) {
				item.SetVisible (true);
			} else {
				item.SetVisible (false);
			}

			return true;
		}

		public void ShowTicketResetDialog() {
			var builder = new Android.Support.V7.App.AlertDialog.Builder(this);
			builder.SetTitle(app.Localisation.GetStringWithKey("Confirm"));
			builder.SetMessage(app.Localisation.GetStringWithKey("ResetTicketsConfirm"));
			// OK dismisses the dialog on the UI thread and then starts the reset; Close only
			// dismisses.
			builder.SetPositiveButton(app.Localisation.GetStringWithKey("OK"), (sender, e) =>
				{
					RunOnUiThread(() =>
						{
							((Android.Support.V7.App.AlertDialog)sender).Dismiss();
						});
					ResetTickets();
				});
			builder.SetNeutralButton(app.Localisation.GetStringWithKey("Close"), (sender, e) =>
				{
					((Android.Support.V7.App.AlertDialog)sender).Dismiss();
				});
			builder.Show ();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			try {
				// Deregistration is skipped while the application is exiting.
				if (!app.AppIsExitting) {
					
					// The App static field is only destroyed by the Android OS when app is re-launching.
					// Therefore it persists outside of Android lifecycle methods. It stops references to
					// Destroyed Activitys which occur after screen rotation accumulating in memory. Without
					// it, the garbage collector can't free up the destroyed activities from memory.

					if (app.ActivityReferenceTracker.Count > 1) {
						// SingleOrDefault will search the collection and return the matching activity
						ICoreActivity desiredActivity = app.ActivityReferenceTracker.SingleOrDefault (a => a.activityRefTrackingID == this.activityRefTrackingID);
						if (desiredActivity != null) {
							app.ActivityReferenceTracker.Remove (desiredActivity);
						}
					}
				}
			} catch (Exception) {

			}

			// Stop timer
			if (timerVouchers != null) {
				// Stopped and disposed so no further Elapsed events reach this destroyed activity.
				timerVouchers.Stop ();
				Utilities.ConsoleLog ("stopping ticket list timer...");
				timerVouchers.Dispose ();
			}

			// Clear cached Drawables from memory, new Cached views will be created
			Utilities.ConsoleLog ("Disposing of " + _dictBitmapCache.Count + " cached Drawable(s)");
			// Disposes each cached bitmap's native memory before emptying the cache; null entries
			// are skipped.
			if (_dictBitmapCache != null) {
				_dictBitmapCache.ForEach (delegate(KeyValuePair<string, Bitmap> d) {
					if (d.Value != null) d.Value.Dispose ();
				});
				_dictBitmapCache.Clear ();
			}
		}

		#region OnTabSelectedListener

		/// <summary>
		/// Handles tab taps: moves the pager, recolours tab labels and the indicator, and loads
		/// each list fragment the first time its tab is shown. Its loaded flags are private copies
		/// taken at construction.
		/// </summary>
		public class OnTabSelectedListener : Java.Lang.Object, TabLayout.IOnTabSelectedListener
		{
			private CoreApplication app;
			private ViewPager viewPager;
			private bool activeListLoaded;
			private TicketWalletListFragment activeListFragment;
			private bool availableListLoaded;
			private TicketWalletListFragment availableListFragment;
			private bool expiredListLoaded;
			private TicketWalletListFragment expiredListFragment;

			public OnTabSelectedListener(CoreApplication _app,ViewPager viewPager, bool activeListLoaded, TicketWalletListFragment activeListFragment, bool availableListLoaded, TicketWalletListFragment availableListFragment, bool expiredListLoaded, TicketWalletListFragment expiredListFragment)
			{
				
				app = _app;
				this.viewPager = viewPager;
				this.activeListLoaded = activeListLoaded;
				this.activeListFragment = activeListFragment;
				this.availableListLoaded = availableListLoaded;
				this.availableListFragment = availableListFragment;
				this.expiredListLoaded = expiredListLoaded;
				this.expiredListFragment = expiredListFragment;
			}

			public void OnTabSelected (TabLayout.Tab tab)
			{
				// Moves the pager first so the page and the recoloured labels stay in step.
				viewPager.SetCurrentItem(tab.Position, true);
				TicketWalletActivity.adapter.UpdateSelectedTabViewTextColour(tab.Position);

				if (tab.Position == 0)
				{
					// A list is built only once its view exists and only on its first visit; later
					// visits reuse the content and rely on refreshes from the activity.
					if (!activeListLoaded && activeListFragment.scrollViewLayout != null)
					{
						activeListFragment.RemoveVoucherNodeFragments();
						activeListFragment.AddVoucherNodeFragments();
						activeListLoaded = true;
					}

					if (TicketWalletActivity.snackBarLoadMoreExpired != null) TicketWalletActivity.snackBarLoadMoreExpired.Dismiss();
					if (!String.IsNullOrEmpty (app.TicketWalletSelectedTabColor)) {
						TicketWalletActivity.tabLayout.SetSelectedTabIndicatorColor ((int)Color.ParseColor (app.TicketWalletSelectedTabColor));
					} else {
						// Without a configured colour, each tab has its own indicator colour: dark
						// green for active, orange for available and red for expired.
						TicketWalletActivity.tabLayout.SetSelectedTabIndicatorColor ((int)Color.DarkGreen);
					}
				}
				else if (tab.Position == 1)
				{
					if (!availableListLoaded && availableListFragment.scrollViewLayout != null)
					{
						availableListFragment.RemoveVoucherNodeFragments();
						availableListFragment.AddVoucherNodeFragments();
						availableListLoaded = true;
					}

					if (TicketWalletActivity.snackBarLoadMoreExpired != null) TicketWalletActivity.snackBarLoadMoreExpired.Dismiss();
					if (!String.IsNullOrEmpty (app.TicketWalletSelectedTabColor)) {
						TicketWalletActivity.tabLayout.SetSelectedTabIndicatorColor ((int)Color.ParseColor (app.TicketWalletSelectedTabColor));
					} else {
						TicketWalletActivity.tabLayout.SetSelectedTabIndicatorColor ((int)Color.Orange);
					}
				}
				else if (tab.Position == 2 && expiredListFragment.scrollViewLayout != null)
				{
					if (!expiredListLoaded)
					{
						expiredListFragment.RemoveVoucherNodeFragments();
						expiredListFragment.AddVoucherNodeFragments();
						expiredListLoaded = true;
					}

					// When the expired list is limited, a load-more snackbar is created and shown;
					// moving to the other tabs dismisses it.
					if (expiredListFragment.limitListResults) {
						expiredListFragment.CreateSnackBarLoadMoreExpired ();
						if (TicketWalletActivity.snackBarLoadMoreExpired != null) TicketWalletActivity.snackBarLoadMoreExpired.Show ();
					}


					if (!String.IsNullOrEmpty (app.TicketWalletSelectedTabColor)) {
						TicketWalletActivity.tabLayout.SetSelectedTabIndicatorColor ((int)Color.ParseColor (app.TicketWalletSelectedTabColor));
					} else {
						TicketWalletActivity.tabLayout.SetSelectedTabIndicatorColor ((int)Color.Red);
					}
				}
			}

			public void OnTabUnselected (TabLayout.Tab tab)
			{

			}

			public void OnTabReselected (TabLayout.Tab tab)
			{

			}
		}

		#endregion OnTabSelectedListener

		#region Adapter

		/// <summary>
		/// Serves the three list fragments to the pager by position and owns the custom tab label
		/// views. Fragments, titles and label views are kept in parallel lists indexed by position.
		/// </summary>
		public class Adapter : FragmentPagerAdapter
		{
			CoreApplication app;
			List<Android.Support.V4.App.Fragment> pageFragments = new List<Android.Support.V4.App.Fragment>();
			List<string> listTitles = new List<string>();
			List<TextView> listTabTextViews = new List<TextView>();

			public Adapter(Android.Support.V4.App.FragmentManager fm, CoreApplication app) : base(fm)
			{
				this.app = app;
			}

			/// <summary>
			/// Fragment and title go in at the same index, so the order of calls decides each
			/// page's position.
			/// </summary>
			public void AddFragment(Android.Support.V4.App.Fragment fragment, string title)
			{
				pageFragments.Add(fragment);
				listTitles.Add(title);
			}
				
			public override Android.Support.V4.App.Fragment GetItem(int position)
			{
				return pageFragments[position];
			}

			public override int GetItemPosition(Java.Lang.Object objectValue)
			{
				return base.GetItemPosition(objectValue);
			}

			public override int Count
			{
				get { return this.pageFragments.Count; }
			}

			// For ViewPager indicator - shows tab position with arrow pointer. 
			public override Java.Lang.ICharSequence GetPageTitleFormatted (int position)
			{
				Drawable image = Application.Context.Resources.GetDrawable(Resource.Drawable.down_caret);
				image.SetBounds (0, 0, image.IntrinsicWidth, image.IntrinsicHeight);

				SpannableString sb = new SpannableString("    " + listTitles[position]);

				ImageSpan imageSpan = new ImageSpan(image, SpanAlign.Bottom);
				sb.SetSpan(imageSpan, 0, 1, SpanTypes.ExclusiveExclusive);
				return sb;
			}
				
			/// <summary>
			/// Inflates a label for one tab, colours it from the configured inactive colour or,
			/// failing that, white on dark and black on light, and appends it to the label list.
			/// Must be called once per position in order, or later index lookups would not match.
			/// </summary>
			public View GetTabView(int position, ActionBarShade actionBarShade)
			{
				View customTab = LayoutInflater.From (Android.App.Application.Context).Inflate (Resource.Layout.action_mytickets, null);
				TextView tv = (TextView)customTab.FindViewById (Resource.Id.action_item);
				tv.Text = listTitles [position];

				if (!String.IsNullOrEmpty (app.TicketWalletInactiveTabTextColor)) {
					tv.SetTextColor (Color.ParseColor (app.TicketWalletInactiveTabTextColor));
				} else if (actionBarShade == ActionBarShade.Dark) {
					tv.SetTextColor (Color.ParseColor ("#FFFFFF"));
				} else {
					tv.SetTextColor (Color.ParseColor ("#000000"));
				}
				listTabTextViews.Add (tv);

				return customTab;
			}
				
			/// <summary>
			/// Throws if the label at that position has not been created through GetTabView.
			/// </summary>
			public void UpdateTabViewText(int position, string text) {
				TextView tv = listTabTextViews [position];
				tv.Text = text;
			}

			/// <summary>
			/// Resets every label to the configured inactive colour or black, then colours the
			/// selected one.
			/// </summary>
			public void UpdateSelectedTabViewTextColour(int position) {
				
				listTabTextViews.ForEach(delegate(TextView tv)
					{
						if (!String.IsNullOrEmpty (app.TicketWalletInactiveTabTextColor)) {
							tv.SetTextColor(Color.ParseColor(app.TicketWalletInactiveTabTextColor));
						} else {
							tv.SetTextColor (Color.ParseColor ("#000000"));
						}
					});
				TextView selectedTabView = listTabTextViews[position];

				// Priority: configured active colour, then the header foreground colour. A
				// foreground starting with "#FFF" is skipped; e.g. "#FFFFFF" leaves the selected
				// label in the inactive colour, while "#FF0000" is used.
				if (!String.IsNullOrEmpty (app.TicketWalletActiveTabTextColor)) {
					selectedTabView.SetTextColor (Color.ParseColor (app.TicketWalletActiveTabTextColor));
				} else if (!String.IsNullOrEmpty (staticForegroundColour) && !staticForegroundColour.StartsWith ("#FFF")) {
					selectedTabView.SetTextColor (Color.ParseColor (staticForegroundColour));
				}
			}

			public override void NotifyDataSetChanged()
			{
				base.NotifyDataSetChanged();
			}
		}

		#endregion Adapter

		public enum ActionBarShade
		{
			Dark,
			Light
		}

		#region Vouchers

		/// <summary>
		/// Being async void, callers continue once the first await yields, so the trim and settings
		/// writes below can complete after the caller's following steps.
		/// </summary>
		public async void PopulateVoucherDataLists()
		{
			listVouchers = ((CoreApplication)Application).NodeStore.Tickets ();
			// The helper fills the application's three lists and returns the vouchers that timed
			// out, which then have to be reported to the server.
			List<Node.Voucher> listTimedOutVouchersToExpire = Voucher.PopulateVoucherDataLists(listVouchers, this.NodeStore, app);

			// Call API to tell server that timed out tickets (without argument 'expiry') have been forced to EXIT / EXPIRED
			listTimedOutVouchersToExpire.ForEach (delegate(Node.Voucher voucherNode) {
				var initValues = new Dictionary<string, string>();
				initValues.Add("ticketid", voucherNode.ID);
				// The "u" format writes the times in universal sortable form, e.g. "2000-01-02
				// 03:04:05Z".
				initValues.Add("todt", voucherNode.Expiry.ToString("u"));
				initValues.Add("activateddt", voucherNode.Activated.ToString("u"));

				// Store requests in a dictionary, we will discard requests when server confirms activation
				app.ActivatedTickets[voucherNode.ID] = initValues;

				// Store dictionary in case API call fails
				Settings.SerializeActivatedTickets (this, app.ActivatedTickets);

				NodeFactory.ActivateServerTicket (this, initValues, (nodes) => {
					var firstNode = nodes.FirstOrDefault ();
					// Only an "OK" reply removes the pending request; either way the current
					// dictionary is saved again.
					if (firstNode.Name == "OK") {
						app.ActivatedTickets.Remove (voucherNode.ID);
					}
					Settings.SerializeActivatedTickets (this, app.ActivatedTickets);
				});
			});

			await app.NodeStore.SaveToCache ();

			if (!TrimTicketsHasBeenCalled) {
				// Trimming runs when there are more than ten expired tickets or a trim period is
				// configured, and only once per activity instance.
				if (app.ListExpiredVouchers.Count > 10 || app.AutoTrimExpiredTicketsToPastDays > 0) {
					app.ListExpiredVouchers = TrimmedOldExpiredTickets (app.ListExpiredVouchers);
				}
			}

			// Save ticket properties to settings store
			Settings.SerializeTicketsLastDisplayed (app.CurrentActivity, app.TicketsLastDisplayed);
			Settings.SerializeVouchersTimeTampered (app.CurrentActivity, app.VouchersTimeTampered);
		}

		/// <summary>
		/// Splits expired tickets into keep and remove lists against a cutoff of now minus the
		/// configured days, or two days by default, deletes the removed ones and their children
		/// from the store, and returns the rest.
		/// </summary>
		public List<Node.Voucher> TrimmedOldExpiredTickets(List<Node.Voucher> _listExpiredVouchers)
		{
			TrimTicketsHasBeenCalled = true;

			// Keep expired tickets from the past two days unless the app config sets another number of days
			int pastDays = 2;
			if (app.AutoTrimExpiredTicketsToPastDays > 0) {
				pastDays = app.AutoTrimExpiredTicketsToPastDays;
			}
			// Example: with the default of 2, a ticket that expired three days ago falls before
			// the cutoff and is removed, while one from yesterday is kept.
			DateTime dtPastDays = DateTime.UtcNow.AddDays (-pastDays);

			var listExpiredVouchersToKeep = new List<Node.Voucher> ();
			var listExpiredVouchersToRemove = new List<Node.Voucher> ();

			_listExpiredVouchers.ForEach (delegate(Node.Voucher voucher) {
				// Tickets expired because of an invalid device are always kept
				if (voucher.ForceExpired && voucher.Tags.ContainsKey ("Ticket_InvalidDevice")) {
					listExpiredVouchersToKeep.Add (voucher);
				} else if (voucher.Expiry == DateTime.MinValue) {
					listExpiredVouchersToKeep.Add (voucher);
				} else {
					try {
						// The raw "Expiry" value is parsed again; a value that fails to parse
						// keeps the ticket rather than deleting it.
						DateTime expiry = DateTimeExtensions.ToUTCDateTime (voucher["Expiry"]).ToUniversalTime ();
						if (expiry < dtPastDays) {
							listExpiredVouchersToRemove.Add (voucher);
						} else {
							listExpiredVouchersToKeep.Add (voucher);
						}
					} catch {
						listExpiredVouchersToKeep.Add (voucher);
					}
				}
			});

			Utilities.ConsoleLog ("items to keep: " + listExpiredVouchersToKeep.Count);
			Utilities.ConsoleLog ("items to trim: " + listExpiredVouchersToRemove.Count);

			this.NodeStore.DeleteVouchersAndChildren (listExpiredVouchersToRemove);

			return listExpiredVouchersToKeep;
		}

		/// <summary>
		/// The prompt appears only while no choice has been saved; either answer stores a value, so
		/// it is not shown again afterwards.
		/// </summary>
		public void Check_AutoDeleteOldExpiredVouchers_Dialog()
		{
			if (String.IsNullOrEmpty (Settings.GetSetting (this, "AutoDeleteOldExpiredVouchers"))) {
				Show_AutoDeleteOldExpiredVouchers_Dialog ();
			}
		}

		public void Show_AutoDeleteOldExpiredVouchers_Dialog()
		{
			RunOnUiThread (() => {
				var builder = new Android.Support.V7.App.AlertDialog.Builder (this);
				builder.SetTitle (app.Localisation.GetStringWithKey ("Information"));
				builder.SetMessage (app.Localisation.GetStringWithKey ("AutoDeleteOldExpiredVouchers"));
				// Declining shows a reminder that tickets can still be reset, then records
				// "false"; accepting records "true".
				builder.SetNeutralButton (app.Localisation.GetStringWithKey ("NoThanks"), (sender, e) => {
					var reminderBuilder = new Android.Support.V7.App.AlertDialog.Builder (this);
					reminderBuilder.SetTitle (app.Localisation.GetStringWithKey ("OK"));
					reminderBuilder.SetMessage (app.Localisation.GetStringWithKey ("YouCanAlwaysResetTickets"));
					reminderBuilder.SetNeutralButton (app.Localisation.GetStringWithKey ("Dismiss"), (reminderSender, reminderArgs) => {
						((Android.Support.V7.App.AlertDialog)reminderSender).Dismiss ();
					});
					reminderBuilder.Show ();

					((Android.Support.V7.App.AlertDialog)sender).Dismiss ();
					Settings.SaveSetting (this, "AutoDeleteOldExpiredVouchers", "false");
				});
				builder.SetPositiveButton (app.Localisation.GetStringWithKey ("YesPlease"), (sender, e) => {
					((Android.Support.V7.App.AlertDialog)sender).Dismiss ();
					Settings.SaveSetting (this, "AutoDeleteOldExpiredVouchers", "true");
				});
				builder.Show ();
			});
		}

		#endregion Vouchers

		#region System

		/// <summary>
		/// The same dictionary OnDestroy disposes, exposed so other code can store bitmaps against
		/// this activity.
		/// </summary>
		public IDictionary<string, Bitmap> BitmapCache
		{
			get { return _dictBitmapCache; }
		}

		public bool activityCreated {
			get {
				return _activityCreated;
			}
			set {
				_activityCreated = value;
			}
		}

		/// <summary>
		/// Set to a fixed ID in OnCreate; OnDestroy matches tracker entries against it.
		/// </summary>
		public string activityRefTrackingID { get; set; }

		/// <summary>
		/// Set in OnPause and cleared in OnResume.
		/// </summary>
		public bool activityIsPaused {
			get {
				return _activityIsPaused;
			}
			set {
				_activityIsPaused = value;
			}
		}

		#endregion System

		#region Field Variables

		IDictionary<string, Bitmap> _dictBitmapCache = new Dictionary<string, Bitmap>();
		private bool _activityCreated = false;
		private bool _activityIsPaused = false;

		#endregion Field Variables

		#region ICoreActivity

		/// <summary>
		/// Explicit interface member that forwards to the activity's own resource lookup.
		/// </summary>
		string ICoreActivity.GetString(int ResId) => base.GetString(ResId);

		public void ShowDialog(string title, string msg, bool finish = false)
		{
			base.ShowDialog(title, msg, finish);
		}

		public void ShowToast(string msg)
		{
			base.ShowToast(msg);
		}

		/// <summary>
		/// The shorter overloads supply the localised "please wait" title and cancelable defaults,
		/// then funnel into the four-argument version.
		/// </summary>
		public void ShowProgress(string Message)
		{
			ShowProgress(Message, app.Localisation.GetStringWithKey("PleaseWait"));
		}

		public void ShowProgress(string Message, bool IsCancelable)
		{
			ShowProgress(Message, app.Localisation.GetStringWithKey("PleaseWait"), IsCancelable);
		}

		public void ShowProgress(string Message, string Title)
		{
			ShowProgress(Message, Title, true);
		}

		public void ShowProgress(string Message, string Title, bool IsCancelable)
		{
			// Skipped while the activity is finishing, so no dialog is attached to a closing
			// window; the dialog can be dismissed by back or by touching outside when cancelable.
			if (!this.IsFinishing) {
				RunOnUiThread (() => {
					pd.SetMessage (Message);
					pd.Indeterminate = true;
					pd.SetCancelable(IsCancelable);
					pd.SetCanceledOnTouchOutside(IsCancelable);
					pd.Show ();
				});
			}
		}

		public void HideProgress()
		{
			// Hides but keeps the static dialog so the next ShowProgress can reuse it.
			RunOnUiThread (() => {
				pd.Hide ();
			});
		}

		public void FinishActivity()
		{
			Finish();
		}

		/// <summary>
		/// Stores density and size in both pixels and dp. Example: 1080 px wide at density 2.625
		/// gives about 411 dp.
		/// </summary>
		public void GetMetrics()
		{
			var displayMetrics = new DisplayMetrics();
			var windowManager = this.WindowManager;
			var display = windowManager.DefaultDisplay;
			display.GetMetrics(displayMetrics);

			// We calculate dp reference because we need to account for different device densities.
			// We store px and dp measurements to use with different API calls / resource sizes.

			activityDensity = this.Resources.DisplayMetrics.Density;
			activityHeightDp = displayMetrics.HeightPixels / activityDensity;
			activityHeightPx = displayMetrics.HeightPixels;
			activityWidthDp = displayMetrics.WidthPixels / activityDensity;
			activityWidthPx = displayMetrics.WidthPixels;
		}

		/// <summary>
		/// These interface members have empty bodies here, so calls to them on this activity change
		/// nothing.
		/// </summary>
		public void SessionReset()
		{
		}

		public void SessionResetVouchers()
		{
		}

		public void ShowBlockingDialog(string msg)
		{
		}

		public void HideBlockingDialog()
		{
		}

		public void ShowBlockWarningDialog(string msg)
		{
		}

		public void RefreshView()
		{
		}

		#endregion ICoreActivity
	}
}
