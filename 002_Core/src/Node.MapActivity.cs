/*
 * A portrait-only activity that shows one geo-tag map fragment for a single node, whose ID arrives
 * as the "nodeID" intent extra. OnCreate applies the theme before the base call, blocks
 * screenshots, picks a dark or light layout, sets the toolbar title to the node's name and adds
 * the map fragment. Through ICoreActivity it also offers dialogs, toasts and a progress overlay,
 * all posted to the UI thread. Each time it resumes it shows any pending session message. On
 * destroy it removes its own entry from the application's activity tracker, matched by the
 * "activitymap" tracking ID.
 */
using Android.Content;
using Android.Content.Res;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Util;
using Android.Preferences;
using Android.App;
using Android.Support.V7.App;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Content.PM;
using Android.Views.InputMethods;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Uri = Android.Net.Uri;
using IEnumerable = System.Collections.IEnumerable;
using Android.Gms.Wallet;
using Android.Gms.Common;
using Org.Json;
using Android.Gms.Location;

namespace Core
{
    using static Utilities;

    [Activity(Label = "Core", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MapActivity : Base_ActionBarActivity, ICoreActivity
    {
        public CoreApplication app;
        public Android.Support.V7.Widget.Toolbar toolbar;

        /// <summary>
        /// Read through the application on every access rather than stored, so it follows whatever
        /// NodeStore the application currently holds.
        /// </summary>
        public NodeStore NodeStore
        {
            get
            {
                return ((CoreApplication)this.Application).NodeStore;
            }
        }

        public IDictionary<string, Bitmap> BitmapCache
        {
            get { return null; }
        }

        private bool _activityCreated = false;// Bug fix when using webview (to stop infinite loop)
        private bool _activityIsPaused = false;// Bug fix when using webview (to stop infinite loop)

        public float activityWidthPx { get; set; }
        public float activityDensity { get; set; }
        public float activityWidthDp { get; set; }
        public float activityHeightDp { get; set; }
        public string activityRefTrackingID { get; set; }
        public bool activityCreated
        {
            get
            {
                return _activityCreated;
            }
            set
            {
                _activityCreated = value;
            }
        }
        public bool activityIsPaused
        {
            get
            {
                return _activityIsPaused;
            }
            set
            {
                _activityIsPaused = value;
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            #region Load Up Template Items
            app = (CoreApplication)Application;
            // The theme is set before base.OnCreate and SetContentView, because Android applies a
            // theme only to views inflated after it is set.
            SelectTheme();
            #endregion

            base.OnCreate(bundle);

            #region Stops Screenshot Mode In Recent Apps
            // FLAG_SECURE keeps the window out of screenshots and the recent-apps thumbnail; the
            // check admits API level 11 and above.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 11)
            {
                // set FLAG_SECURE to the window to avoid the window content 
                // being copied to the surface that composites the application
                // thumbnail that is shown in the Recent Activities.

                this.Window.AddFlags(WindowManagerFlags.Secure);
            }
            #endregion

            app = (CoreApplication)Application;
            // OnResume sets this again, so the slot points back here after another activity has
            // taken it.
            app.CurrentActivity = this;
            GetMetrics();

            #region Loads Our Template
            // A light theme with a dark action bar still gets the light layout, since only
            // DefaultTheme is checked here.
            if (app.DefaultTheme == CoreApplication.StyleTheme.Dark)
            {
                SetContentView(Resource.Layout.activity_map);
            }
            else if (app.DefaultTheme == CoreApplication.StyleTheme.Light)
            {
                SetContentView(Resource.Layout.activity_map_light);
            }
            #endregion

            #region Toolbar
            toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            #endregion

            // OnDestroy matches this tracking ID when removing the activity from
            // app.ActivityReferenceTracker.
            activityRefTrackingID = "activitymap";
            string nodeID = this.Intent.GetStringExtra("nodeID");
            // The node's Name becomes the toolbar title, and the node itself is handed to the map
            // fragment.
            INode node = this.NodeStore.NodeWithID(nodeID);

            SupportActionBar.Title = node.Name;
            SupportActionBar.SetHomeButtonEnabled(true); 
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            toolbar.SetTitleTextColor((int) Android.Graphics.Color.White);

            // Load Up Our Fragment
            FrameLayout frameLayout = FindViewById<FrameLayout>(Resource.Id.content_frame);          
            // The fragment is added only on first creation. On recreation base.OnCreate restores the
            // earlier fragment.
            if (bundle == null)
            {
                Browser_GeoTagMap_Fragment fragment = Browser_GeoTagMap_Fragment.newInstance(node, "activitymapfragment", 0, null);

                var transaction = SupportFragmentManager.BeginTransaction();
                transaction.Add(frameLayout.Id, fragment, fragment.tagName);
                transaction.Commit();
            }
        }

        public void SelectTheme()
        {
            // The light-with-dark-action-bar combination is tested first; otherwise DefaultTheme
            // alone decides. A value that is neither Dark nor Light leaves the activity's default
            // theme in place.
            if (app.DefaultTheme == CoreApplication.StyleTheme.Light && app.DefaultActionBarTheme == CoreApplication.StyleTheme.Dark)
            {
                SetTheme(Resource.Style.Styled_Light_ActionBar_Dark);
            }
            else if (app.DefaultTheme == CoreApplication.StyleTheme.Dark)
            {
                SetTheme(Resource.Style.Styled_Material_Dialog_Alert);
            }
            else if (app.DefaultTheme == CoreApplication.StyleTheme.Light)
            {
                SetTheme(Resource.Style.Styled_Material_Dialog_Alert_Light);
            }
        }

        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            // The toolbar's up arrow, enabled in OnCreate, closes this activity; the item is still
            // passed on to the base handler.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
            }
            return base.OnOptionsItemSelected(item);
        }

        protected override void OnStop()
        {
            base.OnStop();
        }

        #region Local Node Object Refrence Workaround
        protected override void OnSaveInstanceState(Bundle savedInstanceState)
        {
            base.OnSaveInstanceState(savedInstanceState);
        }
        #endregion

        #region Local Node Object Refrence Workaround
        protected override void OnDestroy()
        {
            base.OnDestroy();

            try
            {
                // Nothing is removed while the application is exiting, nor when this is the only
                // tracked activity.
                if (!app.AppIsExitting)
                {
                    if (app.ActivityReferenceTracker.Count > 1)
                    {
                        // SingleOrDefault gives null when no entry has this tracking ID, and the
                        // tracker is then left as it is.
                        ICoreActivity ica = app.ActivityReferenceTracker.Where(a => a.activityRefTrackingID == this.activityRefTrackingID).SingleOrDefault();
                        if (ica != null)
                        {
                            app.ActivityReferenceTracker.Remove(ica);
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                //Runtime Error :: System.InvalidOperationException: Sequence contains more than one matching element
            }
        }
        #endregion

        #region Overidden Lifecycle events (for showing and hiding loading and settings states)
        protected override void OnResume()
        {
            base.OnResume();
            app.CurrentActivity = this;

            // A non-empty SessionDisplayMsg means a session message is waiting;
            // ShowSessionReset(true) shows it and clears it so it appears only once.
            if (!String.IsNullOrEmpty(app.ClientActions.SessionDisplayMsg))
            {
                ShowSessionReset(true);
            }
        }

        protected override void OnPause()
        {
            // Hiding the overlay on pause means it is not still showing when the activity comes
            // back.
            base.OnPause();
            //try to dismisss any shown progress dialogs
            HideProgress();
        }
        #endregion

        #region Interface Implements

        public void FinishActivity()
        {
            Finish();
        }

        /// <summary>
        /// Does nothing once the activity is finishing. The OK button dismisses the dialog and,
        /// when finish is true, then closes the activity.
        /// </summary>
        public void ShowDialog(string title, string msg, bool finish = false)
        {
            if (!this.IsFinishing)
            {
                this.RunOnUiThread(() =>
                {
                    Android.Support.V7.App.AlertDialog.Builder alert = new Android.Support.V7.App.AlertDialog.Builder(this);
                    alert.SetTitle(title);
                    alert.SetMessage(msg);

                    alert.SetNeutralButton(app.Localisation.GetStringWithKey("OK"), (sender, e) =>
                    {
                        ((Dialog)sender).Dismiss();
                        if (finish)
                        {
                            Finish();
                        }
                    });

                    alert.Show();
                });
            }
        }

        public void ShowToast(string msg)
        {
            this.RunOnUiThread(() =>
            {
                Toast.MakeText(this, msg, ToastLength.Long).Show();
            });
        }

        #region ShowProgress Methods

        /// <summary>
        /// These overloads supply the localised "PleaseWait" title, and all of them end in
        /// ShowProgress(string, string).
        /// </summary>
        public void ShowProgress(string Message)
        {
            ShowProgress(Message, app.Localisation.GetStringWithKey("PleaseWait"));
        }

        public void ShowProgress(string Message, bool IsCancelable)
        {
            ShowProgress(Message, app.Localisation.GetStringWithKey("PleaseWait"), IsCancelable);
        }

        /// <summary>
        /// Shows the loading_frame overlay, and shows the message only when it is non-empty. If the
        /// layout lacks either view, nothing happens.
        /// </summary>
        public void ShowProgress(string Message, string Title)
        {
            this.RunOnUiThread(() =>
            {
                if (!this.IsFinishing)
                {
                    FrameLayout loadingScreenTemplate = (FrameLayout)FindViewById(Resource.Id.loading_frame);
                    TextView progressMessage = (TextView)FindViewById(Resource.Id.progress_message);

                    if (loadingScreenTemplate != null && progressMessage != null)
                    {
                        if (Message != null && Message.Length > 0)
                        {
                            progressMessage.Text = Message;
                            progressMessage.Visibility = ViewStates.Visible;
                        }
                        loadingScreenTemplate.Visibility = ViewStates.Visible;
                    }
                }
            });
        }

        public void ShowProgress(string Message, string Title, bool IsCancelable)
        {
            ShowProgress(Message, Title);
        }

        /// <summary>
        /// Hides both the overlay and the message view, so a later ShowProgress with an empty
        /// message shows no stale text.
        /// </summary>
        public void HideProgress()
        {
            this.RunOnUiThread(() =>
            {
                if (!this.IsFinishing)
                {
                    FrameLayout loadingScreenTemplate = (FrameLayout)FindViewById(Resource.Id.loading_frame);
                    TextView progressMessage = (TextView)FindViewById(Resource.Id.progress_message);

                    if (loadingScreenTemplate != null && progressMessage != null)
                    {
                        progressMessage.Visibility = ViewStates.Gone;
                        loadingScreenTemplate.Visibility = ViewStates.Gone;
                    }
                }
            });
        }

        #endregion

        #region Session Handling

        public void SessionReset()
        {

        }

        public void ShowSessionReset(bool emptySessionResetDisplayMsg)
        {
            // The message is read now, before the UI-thread post, so clearing SessionDisplayMsg
            // below does not empty the dialog that is about to show.
            string msg = app.ClientActions.SessionDisplayMsg;

            this.RunOnUiThread(() =>
            {
                //Display dialog warning...
                Android.Support.V7.App.AlertDialog.Builder alert = new Android.Support.V7.App.AlertDialog.Builder(this);
                alert.SetTitle(app.Localisation.GetStringWithKey("Sorry"));
                alert.SetMessage(msg);
                alert.Show();
            });

            if (emptySessionResetDisplayMsg)
                app.ClientActions.SessionDisplayMsg = String.Empty;
        }

        public void SessionResetVouchers()
        {

        }

        public void SessionExpireVouchers(string voucherIDs)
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

        #endregion

        #region Get Device Metrics
        /// <summary>
        /// Converts the screen size to density-independent pixels by dividing by the density, so a
        /// 1080 x 1920 px screen at density 3.0 gives 360 x 640 dp. activityWidthPx keeps the raw
        /// pixel width.
        /// </summary>
        public void GetMetrics()
        {
            Display display = WindowManager.DefaultDisplay;
            DisplayMetrics outMetrics = new DisplayMetrics();
            display.GetMetrics(outMetrics);

            activityDensity = Resources.DisplayMetrics.Density;
            activityHeightDp = (outMetrics.HeightPixels) / activityDensity;
            activityWidthDp = (outMetrics.WidthPixels) / activityDensity;
            activityWidthPx = outMetrics.WidthPixels;
        }
        #endregion

        /// <summary>
        /// The explicit interface member forwards to Android's GetString, so ICoreActivity callers
        /// can read string resources.
        /// </summary>
        string ICoreActivity.GetString(int ResId)
        {
            return base.GetString(ResId);
        }

        #endregion
    }
}
