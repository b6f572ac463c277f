/*
 * Shows one tab of the ticket wallet: either an ordered list of vouchers as nested item fragments
 * or a localized empty message, plus an optional ticket unlock widget. newInstance sets the tab
 * tag and index, OnAttach keeps the hosting activity, and OnCreateView inflates and colours the
 * layout and wires the unlock button. OnActivityCreated and the expired snackbar action both
 * rebuild the list by calling RemoveVoucherNodeFragments and then AddVoucherNodeFragments. Those
 * two share listVoucherNodeFragmentTracker, the tags of the item fragments from the last build,
 * which is also saved into and restored from the instance state bundle.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Text;
using Android.Views;
using Android.Widget;

using CommonMark;

#endregion

namespace Core
{
    public class TicketWalletListFragment : Android.Support.V4.App.Fragment
    {
        public ScrollView scrollView = null;
        public LinearLayout scrollViewLayout = null;
        public LinearLayout layoutNoTickets  = null;
        public TextView textViewNoTickets    = null;
        public LinearLayout layoutTicketUnlockParent = null;
        
        /// <summary>
        /// Because it is static, every instance shares it. It caps the expired list while
        /// limitListResults is true, and it is the first number in the snackbar text.
        /// </summary>
        public static int limitListResultCount = 5;
        /// <summary>
        /// Starts true. Only the snackbar's OK action sets it to false, and from then on this
        /// instance builds the full expired list.
        /// </summary>
        public bool limitListResults = true;
        /// <summary>
        /// Sort direction flag: 0 means the build uses the tab's first direction, 1 the other.
        /// Each build starts from 0, so every rebuild keeps the tab's first direction.
        /// </summary>
        private int orderAsc = 0;

        // Tag reference (refer to list_parent_fragment for tag names).
        public string tabTag;
        //Reference to the fragment container.
        public int tabIndex;

        //Tracking fragments added to listFragmentTransaction
        public IList<string> listVoucherNodeFragmentTracker { get; set; }
        
        /// <summary>
        /// Set in OnCreateView from the activity's Application. AddVoucherNodeFragments falls back
        /// to the application context when it is still null.
        /// </summary>
        public CoreApplication app;

        internal TicketWalletActivity activity;
        public RelativeLayout fragmentView;
        public RelativeLayout layoutBrowserMain;

        /// <summary>
        /// Only sets tabTag and tabIndex and puts nothing into the arguments bundle, so
        /// OnSaveInstanceState has to store tabTag for an instance the system recreates.
        /// </summary>
        public static TicketWalletListFragment newInstance(string _tabTag, int _tabIndex)
        {
            var fragment = new TicketWalletListFragment();
            fragment.tabTag  = _tabTag;
            fragment.tabIndex = _tabIndex;
            return fragment;
        }

        /// <summary>
        /// The cast throws InvalidCastException for any other host activity. The stored reference
        /// is later used for Application, for toasts and for the connection check.
        /// </summary>
        public override void OnAttach(Activity _activity)
        {
            base.OnAttach(_activity);

            // Need this to let BrowserActivity know which back stack these fragments are being added to.
            activity = (TicketWalletActivity)_activity;
        }

        public override void OnSaveInstanceState(Bundle savedInstanceState)
        {
			// Both values are read back in OnActivityCreated, but only when the recreated instance
			// has no tabTag. tabIndex is not stored.
			if (tabTag != null)
				savedInstanceState.PutString("tabTag", tabTag);

			if (listVoucherNodeFragmentTracker != null)
				savedInstanceState.PutStringArrayList("cachedListVoucherNodeFragments", listVoucherNodeFragmentTracker);
            
            base.OnSaveInstanceState(savedInstanceState);
        }

        /// <summary>
        /// The tracker starts empty on the first view creation and is kept across later ones.
        /// OnActivityCreated replaces it only when tabTag had to be restored from the bundle.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater,
                                          ViewGroup container, Bundle bundle)
        {
            if (listVoucherNodeFragmentTracker == null)
                listVoucherNodeFragmentTracker = new List<string>();
			layoutBrowserMain = inflater.Inflate(Resource.Layout.VoucherWalletFragment, container, false) as RelativeLayout;
            // app must be set before the colour code below and before
            // SetUpSemiAutomatedTicketUnlockLayout, since both read it.
            app = (CoreApplication)activity.Application;

            scrollView       = layoutBrowserMain.FindViewById<ScrollView>      (Resource.Id.scrollView);
            scrollViewLayout = layoutBrowserMain.FindViewById<LinearLayout>    (Resource.Id.scrollViewLinearLayout);
            layoutNoTickets  = layoutBrowserMain.FindViewById<LinearLayout>    (Resource.Id.voucherNoTicketsParentLayout);
            textViewNoTickets = layoutBrowserMain.FindViewById<TextView>       (Resource.Id.textViewNoVouchers);
            layoutTicketUnlockParent = layoutBrowserMain.FindViewById<LinearLayout>(Resource.Id.ticketUnlockParentLayout);
            
			// Background colours are applied in layers: first the theme colour, then the root body
			// colour if InheritRootStyles is on, and last TicketWalletBodyBackgroundColor, so a
			// later non-empty value wins. A theme other than Dark or Light keeps the layout's own
			// background.
			if (app.DefaultTheme == CoreApplication.StyleTheme.Dark)
			{
				layoutBrowserMain.SetBackgroundColor(Utilities.GetColorFromHexString("#ff000000"));
			}
			else if (app.DefaultTheme == CoreApplication.StyleTheme.Light)
			{
				layoutBrowserMain.SetBackgroundColor(Utilities.GetColorFromHexString("#fff3f3f3"));
			}

            if (app.InheritRootStyles)
            {
                // Background colour custom.
                if (!String.IsNullOrEmpty(app.rootActivityStyles.styleBodyBackgroundColor))
                {
                    var bodyBackgroundColor = Utilities.GetColorFromHexString(app.rootActivityStyles.styleBodyBackgroundColor);
                    layoutBrowserMain.SetBackgroundColor(bodyBackgroundColor);
                }

                // Background image custom.
                if (!String.IsNullOrEmpty(app.rootActivityStyles.styleBodyBackgroundImage))
                {
                    // The image is fetched in a started Task that is not awaited, so the view is
                    // returned without waiting for the image.
                    Task bodyBackgroundTask = new Task(async () => { await BrowserViewHelper.GetActivityBodyBackground(activity, layoutBrowserMain, app.rootActivityStyles.styleBodyBackgroundImage); });
                    bodyBackgroundTask.Start();
                }

                // Foreground text custom.
                if (!String.IsNullOrEmpty(app.rootActivityStyles.styleBodyForegroundColor))
                {
                    var bodyForegroundColor = Utilities.GetColorFromHexString(app.rootActivityStyles.styleBodyForegroundColor);
                    // Of the views here, only the empty-list message takes the foreground colour.
                    textViewNoTickets.SetTextColor(bodyForegroundColor);
                }
            }

            if (!string.IsNullOrEmpty(app.TicketWalletBodyBackgroundColor))
                layoutBrowserMain.SetBackgroundColor(Android.Graphics.Color.ParseColor(app.TicketWalletBodyBackgroundColor));

            // Runs on every view creation, so each freshly inflated button gets one click handler.
            SetUpSemiAutomatedTicketUnlockLayout();
            return layoutBrowserMain;
        }

        public override void OnActivityCreated(Bundle bundle)
        {
            base.OnActivityCreated(bundle);

			// A null tabTag means the system recreated the instance instead of newInstance
			// creating it. In that case both the tag and the tracker come from the bundle written
			// in OnSaveInstanceState.
			if (tabTag == null)
			{
				tabTag = bundle.GetString("tabTag");
				listVoucherNodeFragmentTracker = bundle.GetStringArrayList("cachedListVoucherNodeFragments");
			}

            // Only indexes 0 and 1 build the list here. Removing first clears the item fragments
            // tracked from an earlier build before the new ones are added.
            if (tabIndex == 0 || tabIndex == 1)
            {
                // active or available
                RemoveVoucherNodeFragments();
                AddVoucherNodeFragments();
            }
        }

        /* Builds the voucher list for this tab, or shows the empty message. */
        public void AddVoucherNodeFragments()
        {
            try
            {
                // Lets the method run even when it is called before OnCreateView has set app.
                if (app == null)
					app = ((CoreApplication)Android.App.Application.Context);

				// When the setting is on but the tab is expired, the widget's visibility is left
				// as it was.
				if (app.ShowSemiAutomatedTicketUnlock)
				{
					// Ticket unlock widget is shown only on active and available vouchers. 
					if (tabTag == "active" || tabTag == "available")
						ShowSemiAutomatedTicketUnlockLayout();
				}
				else
				{
					HideSemiAutomatedTicketUnlockLayout();
				}

                // Set when a single voucher fails to become a fragment. That voucher is skipped,
                // the others are still shown, and a toast follows.
                var error = false;
                List<Node.Voucher> listVouchersOrdered = new List<Node.Voucher>();
                orderAsc = 0;

                // Active tickets are ordered by Expiry ascending, so the one expiring soonest
                // comes first. Available tickets below are ordered by TimeStamp ascending. Any
                // tabTag other than these and expired leaves the list empty.
                if (tabTag == "active")
                {
                    if (orderAsc == 0)
                    {
                        listVouchersOrdered = app.ListActiveVouchers.OrderBy(v => v.Expiry).ToList();
                        orderAsc = 1;
                    }
                    else if (orderAsc == 1)
                    {
                        listVouchersOrdered = app.ListActiveVouchers.OrderByDescending(v => v.Expiry).ToList();
                        orderAsc = 0;
                    }
                }

                if (tabTag == "available")
                {
                    if (orderAsc == 0)
                    {
                        listVouchersOrdered = app.ListAvailableVouchers.OrderBy(v => v.TimeStamp).ToList();
                        orderAsc = 1;
                    }
                    else if (orderAsc == 1)
                    {
                        listVouchersOrdered = app.ListAvailableVouchers.OrderByDescending(v => v.TimeStamp).ToList();
                        orderAsc = 0;
                    }
                }

                if (tabTag == "expired")
                {
                    // The limit applies only when there are more expired tickets than
                    // limitListResultCount. Each build sorts newest first and Take runs after
                    // the sort, so with 12 expired tickets and a limit of 5 the 5 newest show.
                    if (app.ListExpiredVouchers.Count > limitListResultCount)
                    {
                        // With limitListResults false, the whole expired list is sorted the same
                        // way, newest first, with no cap.
                        if (limitListResults)
                        {
                            /* Expired will always return newest expired. */
                            if (orderAsc == 0)
                            {
                                listVouchersOrdered = app.ListExpiredVouchers.OrderByDescending(v => v.Expiry).Take(limitListResultCount).ToList();
                                orderAsc = 1;
                            }
                            else if (orderAsc == 1)
                            {
                                listVouchersOrdered = app.ListExpiredVouchers.OrderBy(v => v.Expiry).Take(limitListResultCount).ToList();
                                orderAsc = 0;
                            }
                        }
                        else
                        {
                            if (orderAsc == 0)
                            {
                                listVouchersOrdered = app.ListExpiredVouchers.OrderByDescending(v => v.Expiry).ToList();
                                orderAsc = 1;
                            }
                            else if (orderAsc == 1)
                            {
                                listVouchersOrdered = app.ListExpiredVouchers.OrderBy(v => v.Expiry).ToList();
                                orderAsc = 0;
                            }
                        }
                    }
                    else
                    {
                        if (orderAsc == 0)
                        {
                            listVouchersOrdered = app.ListExpiredVouchers.OrderByDescending(v => v.Expiry).ToList();
                            orderAsc = 1;
                        }
                        else if (orderAsc == 1)
                        {
                            listVouchersOrdered = app.ListExpiredVouchers.OrderBy(v => v.Expiry).ToList();
                            orderAsc = 0;
                        }
                    }
                }

                /* Vouchers list. */
                if (listVouchersOrdered.Count > 0)
                {
                    List<TicketWalletItemFragment> listFragments = new List<TicketWalletItemFragment>();
                    // The tracker is replaced here, so the tags from the previous build are lost.
                    // RemoveVoucherNodeFragments must run before this method, as in
                    // OnActivityCreated and the snackbar action, or the old item fragments stay in
                    // the layout. An empty result keeps the old tracker.
                    listVoucherNodeFragmentTracker = new List<string>();

                    listVouchersOrdered.ForEach(delegate (Node.Voucher n)
                    {
                        try
                        {
                            // Appending a new GUID makes every tag unique, even for the same
                            // voucher across rebuilds, so FindFragmentByTag in
                            // RemoveVoucherNodeFragments finds exactly this instance. Example:
                            // voucher 42 gives TicketWalletItemFragment-42- followed by a fresh
                            // GUID.
                            string voucherFragmentTag = "TicketWalletItemFragment-" + n.ID + "-" + System.Guid.NewGuid().ToString();
                            TicketWalletItemFragment voucherFragment = TicketWalletItemFragment.newInstance(n, voucherFragmentTag, tabTag, false);

                            listFragments.Add(voucherFragment);
                            listVoucherNodeFragmentTracker.Add(voucherFragmentTag);
                        }
                        catch
                        {
                            error = true;
                        }
                    });

                    // If the container is missing, the fragments are created and their tags
                    // tracked, but nothing is added and the empty message is not changed.
                    if (scrollViewLayout != null)
                    {
                        // Nested child fragment transaction, must use ChildFragmentManager!.
                        var fragmentTransaction = ChildFragmentManager.BeginTransaction();
                        listFragments.ForEach(delegate (TicketWalletItemFragment f)
                        {
                            // Each item is added under its own tag to the scroll view's inner
                            // LinearLayout, in the sorted order.
                            fragmentTransaction.Add(scrollViewLayout.Id, f, f.tagName);
                        });
                        // Committing with state loss allowed avoids an exception when the host
                        // state has already been saved. ExecutePendingTransactions is then run on
                        // the UI thread, so the adds are carried out then instead of waiting for a
                        // later pass.
                        fragmentTransaction.CommitAllowingStateLoss();

                        Activity.RunOnUiThread(() =>
                        {
                            ChildFragmentManager.ExecutePendingTransactions();
                        });

                        // Only this path hides the empty message, so a message shown earlier
                        // disappears once vouchers exist.
                        layoutNoTickets.Visibility = ViewStates.Gone;

                        if (error)
                        {
                            Toast.MakeText(Activity, app.Localisation.GetStringWithKey("VoucherNavigationControlError"),ToastLength.Long).Show();
                        }
                    }
                }
                else
                {
                    // An unknown tabTag keeps whatever text the view already had, and that text is
                    // still run through Markdown below.
                    switch (tabTag)
                    {
                        case "active":
                            {
                                textViewNoTickets.Text = app.Localisation.GetStringWithKey("ActiveVouchersEmpty");
                                break;
                            }
                        case "available":
                            {
                                textViewNoTickets.Text = app.Localisation.GetStringWithKey("AvailableVouchersEmpty");
                                break;
                            }
                        case "expired":
                            {
                                textViewNoTickets.Text = app.Localisation.GetStringWithKey("ExpiredVouchersEmpty");
                                break;
                            }
                    }
                    // The localized string may contain Markdown. AddMarkdown turns it into HTML,
                    // and Html.FromHtml then renders it as styled text.
                    textViewNoTickets.TextFormatted = Android.Text.Html.FromHtml(AddMarkdown(textViewNoTickets.Text));

                    layoutNoTickets.Visibility = ViewStates.Visible;
                }
            }
            catch
            {
                // ignore
            }
        }
      
        // CommonMark Markdown.NET
        public string AddMarkdown(string str)
        {
            // Strips the opening paragraph tag (3 characters) and the closing paragraph tag
            // followed by two newlines (6 characters), so a single paragraph sits inline in a
            // TextView. Example: Hi wrapped as the paragraph tag, Hi, the closing tag and two
            // newlines is 14 characters. Removing 3 from the front and 6 from the end leaves the 2
            // characters Hi. Inner tags and any further paragraphs stay as they are.
            var mdResult = CommonMarkConverter.Convert(str);

            if (mdResult.StartsWith("<p>"))
                mdResult = mdResult.Remove(0, 3);

            if (mdResult.EndsWith("</p>\n\n"))
                mdResult = mdResult.Remove(mdResult.Length - 6, 6);

            return mdResult;
        }

        public void RemoveVoucherNodeFragments()
        {
            try
            {
                // Nested child fragment transaction, must use ChildFragmentManager!.
                var fragmentTransaction = ChildFragmentManager.BeginTransaction();

                // A null or empty tracker commits nothing. Tags whose fragment is no longer found
                // are skipped. The tracker itself is not cleared here; AddVoucherNodeFragments
                // replaces it when it builds a non-empty list.
                if (listVoucherNodeFragmentTracker != null && listVoucherNodeFragmentTracker.Count > 0)
                {
                    listVoucherNodeFragmentTracker.ForEach(delegate (string fragTag)
                    {
                        Android.Support.V4.App.Fragment frag = ChildFragmentManager.FindFragmentByTag(fragTag);
                        if (frag != null)
                        {
                            fragmentTransaction.Remove(frag);
                        }
                    });
                    // Uses the same commit-then-execute steps as AddVoucherNodeFragments, so the
                    // removals are carried out then instead of being left pending.
                    fragmentTransaction.CommitAllowingStateLoss();

                    Activity.RunOnUiThread(() =>
                    {
                        ChildFragmentManager.ExecutePendingTransactions();
                    });   
                }
            }
            catch
            {
                // Null reference on some devices.
                if (scrollViewLayout != null)
                {
                    // Fallback when the transaction throws: clears every child view of the list
                    // container directly, without touching the fragment manager or the tracker.
                    scrollViewLayout.RemoveAllViews();
                }
            }
        }

        /* Ticket Wallet Show More Expired. */
        public void CreateSnackBarLoadMoreExpired()
        {
            // The bar is created only when there are more expired tickets than the limit, and it
            // is stored in the activity's static field rather than shown here. With a limit of 5
            // and 12 expired tickets, the text reads Showing 5 out of 12 expired, then the
            // localized Tickets word in lower case, then show all?.
            if (app.ListExpiredVouchers.Count > limitListResultCount)
            {
				TicketWalletActivity.snackBarLoadMoreExpired = Snackbar.Make(layoutBrowserMain, "Showing " + limitListResultCount + " out of " + app.ListExpiredVouchers.Count + " expired " + app.Localisation.GetStringWithKey("Tickets").ToLowerInvariant() + " - show all?", Snackbar.LengthIndefinite)
                   .SetAction("OK", delegate(View v) {
                       // OK turns the limit off for this instance and rebuilds in the required
                       // remove-then-add order, so all expired tickets show, newest first.
                       limitListResults = false;
                       RemoveVoucherNodeFragments();
                       AddVoucherNodeFragments();
                   });
            }
        }

        /* Ticket Unlock Widget layout, which provides a helpText and a CTA to request voucher transfer. */
        public void SetUpSemiAutomatedTicketUnlockLayout()
        {
            // Needs the unlock layout found in OnCreateView and app already set. Both are in place
            // when OnCreateView calls this method.
            TextView helpText = layoutTicketUnlockParent.FindViewById<TextView>(Resource.Id.tickeUnlockTextView);
            Button ctaButton  = layoutTicketUnlockParent.FindViewById<Button>(Resource.Id.ticketUnlockButton);

            // One configured colour is used for both the widget background and the button text.
            // Without it, the drawable background is used and the button keeps its default text
            // colour.
            if (!string.IsNullOrEmpty(app.TicketUnlockWidgetColor))
            {
                // Parent background, cta colours.
                layoutTicketUnlockParent.SetBackgroundColor(Android.Graphics.Color.ParseColor(app.TicketUnlockWidgetColor));
                ctaButton.SetTextColor(Android.Graphics.Color.ParseColor(app.TicketUnlockWidgetColor));
            }
            else
            {
                layoutTicketUnlockParent.SetBackgroundResource(Resource.Drawable.ticket_unlock_background_style);
            }
                
            // Help text and cta.
            helpText.Text = app.Localisation.GetStringWithKey("SemiAutomatedTicketUnlockText");
            ctaButton.Text = app.Localisation.GetStringWithKey("RequestTransferToThisDevice");
                
            // Set click event.
            ctaButton.Click += new EventHandler(btnTicketUnlock_Click);
        }

        /* Show ticket unlock widget. */
        public void ShowSemiAutomatedTicketUnlockLayout()
        {
            layoutTicketUnlockParent.Visibility = ViewStates.Visible;
        }


        /* Hide ticket unlock widget. */
        public void HideSemiAutomatedTicketUnlockLayout()
        {
            // Does nothing while the layout has not been found yet.
            if (layoutTicketUnlockParent != null)
                layoutTicketUnlockParent.Visibility = ViewStates.Gone;
        }


        /* CTA acion:
         * Creates a 'fake' initDict defining the ticket unlock activity.
         * Requests that nodeid from the NavProcessor.
         */
        public void btnTicketUnlock_Click(object sender, EventArgs e)
        {
            // A Connected status sends the request. Connecting, or any other status, only shows a
            // localized toast. The status is read a second time for the Connecting check.
            if(Utilities.DeviceIsConnected(activity) == Utilities.DeviceConnectionStatus.Connected)
            {
                // The dictionary holds only the InitType entry, which is all that
                // NavigationProcessor receives to find the node for this action. The callback
                // passed to it ignores the returned node ID.
                Dictionary<string, string> initDict = new Dictionary<string, string>
                {
                    { "InitType","SemiAutomatedTicketUnlock" }
                };

                NavigationProcessor.GetNodeIDForNavAction(initDict, activity, delegate (string strNodeID) {
                });
            }
            else if (Utilities.DeviceIsConnected(activity) == Utilities.DeviceConnectionStatus.Connecting)
            {
                Toast.MakeText(activity, app.Localisation.GetStringWithKey("NetworkConnecting"), ToastLength.Short).Show();
            }
            else
            {
                Toast.MakeText(activity, app.Localisation.GetStringWithKey("NetworkNotConnected"), ToastLength.Short).Show();
            }
        }


        public override void OnCreateContextMenu(IContextMenu menu, View view, IContextMenuContextMenuInfo menuInfo)
        {
            base.OnCreateContextMenu(menu, view, menuInfo);
        }

        public override void OnPause()
        {
            base.OnPause();
        }

        public override void OnResume()
        {
            base.OnResume();

            // Hides the widget again on resume when the setting is off. The widget is never shown
            // here; only AddVoucherNodeFragments shows it, when the setting is on.
            if (!app.ShowSemiAutomatedTicketUnlock)
            {
                if (tabTag == "active" || tabTag == "available")
                {
                    if (layoutTicketUnlockParent != null)
                        layoutTicketUnlockParent.Visibility = ViewStates.Gone;
                }
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
