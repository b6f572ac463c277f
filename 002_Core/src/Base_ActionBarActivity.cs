/*
 * Supplies the shared base activity that ties device location, Android Pay readiness, runtime
 * permission prompts, progress and message dialogs, Google Analytics hits and in-app language
 * switching to state kept on the CoreApplication object. The lifecycle runs in a fixed order:
 * OnCreate builds the location request and the Google API client, OnStart connects it, and
 * OnConnected seeds the last known position and starts updates. OnStop disconnects the client
 * again. Permission requests go out with the numeric request codes and come back through
 * OnRequestPermissionsResult, which uses items parked on the application, such as the barcode
 * picker to open and the image picker action, together with per-activity denial counters. Most UI
 * helpers post their work through RunOnUiThread and check IsFinishing first, so background
 * callbacks can call them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;

using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Util;

using Android.Gms.Common;
using Android.Gms.Location;
using Android.Gms.Common.Apis;
using Android.Gms.Wallet;
using Android.Gms.Analytics;
using Android.Gms.Analytics.HitBuilders;

using Android.Net;
using Android.Locations;

using Android.Provider;
using Android.Database;

using Newtonsoft.Json;

using Android.Support.V7.App;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.Design.Widget;

using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace Core
{
    /// <summary>
    /// This instance is itself the listener for the API client's connection events, the fused
    /// location provider's updates and the wallet readiness result, which is why it implements all
    /// of those interfaces.
    /// </summary>
    [Activity(Label = "Base_Activity")]
    public class Base_ActionBarActivity : AppCompatActivity, ICoreActivity, 
        ILocationListener, 
        GoogleApiClient.IConnectionCallbacks,
        GoogleApiClient.IOnConnectionFailedListener, 
        IResultCallback
    {
        /// <summary>
        /// Assigned in OnCreate by casting Application; NodeStore and nearly every helper below
        /// read through it, so none of them may run before OnCreate.
        /// </summary>
        private CoreApplication app;
        public INode nodeRoot;
        public IEnumerable<INode> listChildren;
        public View rootView;
        /// <summary>
        /// Read by StartLocationUpdates, which asks for location permission on API 23 and later
        /// only when this is true, and by SwitchLanguage and RefreshRootActivity, which pass it on
        /// when relaunching the browser activity.
        /// </summary>
        public bool activityIsRoot = false;
        bool _activityIsPaused = false;
        public bool activityIsVoucher = false;
        public bool activityUpdatingDisabled = false;

        private LocationRequest mLocationRequest;
        public GoogleApiClient mGoogleApiClient;

        /// <summary>
        /// Update intervals in milliseconds and a priority constant. OnCreate replaces each one
        /// with the application's value when that value is non-zero, so an application value of 0
        /// means keep the default shown here.
        /// </summary>
        int INTERVAL = 30000; // 30 sec
        int FASTEST_INTERVAL = 5000; // 5 sec
        int PRIORITY = LocationRequest.PriorityBalancedPowerAccuracy;

        /// <summary>
        /// Request codes passed to ActivityCompat.RequestPermissions and matched again in
        /// OnRequestPermissionsResult; RequestSmsId has no case there, so an SMS result falls
        /// through to default and is ignored.
        /// </summary>
        public const int RequestLocationId = 0;
        public const int RequestCameraId = 1;
        public const int RequestStorageId = 2;
        public const int RequestSmsId = 3;
        public const int RequestPhoneState = 4;

        /// <summary>
        /// Permission groups sent in a single request; the result handlers look only at
        /// grantResults[0], which is the first entry of each array.
        /// </summary>
        public readonly string[] PERMISSIONS_SMS = { Manifest.Permission.ReadSms, Manifest.Permission.ReceiveSms };
        public readonly string[] PERMISSIONS_LOCATION = { Manifest.Permission.AccessCoarseLocation, Manifest.Permission.AccessFineLocation };
        public readonly string[] PERMISSIONS_STORAGE = { Manifest.Permission.ReadExternalStorage, Manifest.Permission.WriteExternalStorage };
        public readonly string[] PERMISSIONS_READPHONESTATE = { Manifest.Permission.ReadPhoneState };

        /// <summary>
        /// Must both be set before a card scan is started for OnActivityResult to store the scanned
        /// card; OnActivityResult empties both after every result, so each scan needs them set
        /// again.
        /// </summary>
        public string PaymentCardPickerID = string.Empty;
        public string PaymentCardPickerTargetUri = string.Empty;

        public List<TabNodeGroup> listTabNodeGroups;
        public Tracker mTracker;

        public bool activityIsPaused {
            get
            {
                return _activityIsPaused;
            }

            set
            {
                _activityIsPaused = value;
            }
        }

        /// <summary>
        /// Delegates to the application's store, so every activity sees the same nodes; calling it
        /// before OnCreate fails because app is still null.
        /// </summary>
        public NodeStore NodeStore {
            get
            {
                return app.NodeStore;
            }
        }

        public float activityDensity { get; set; }
        public float activityWidthDp { get; set; }
        public float activityHeightDp { get; set; }
        public float activityWidthPx { get; set; }
        public float activityHeightPx { get; set; }

        public bool activityHasIteratedNodesToRefresh = false;

        public bool activityHasTabContainer = false;

        // fragments created by this activity
        public Dictionary<string, ListFragment_v2> dictActivityTabListFragments = new Dictionary<string, ListFragment_v2>();

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // The cast assumes the manifest's application class is CoreApplication; any other
            // class makes this throw and the activity cannot start.
            app = (CoreApplication)base.Application;

            // START Location Services
            if (app.LocationInterval != 0) INTERVAL = app.LocationInterval;
            if (app.LocationFastestInterval != 0) FASTEST_INTERVAL = app.LocationFastestInterval;
            if (app.LocationPriority != 0) PRIORITY = app.LocationPriority;

            // The request is built once per activity from the resolved values; for example, with
            // the application's interval, fastest interval and priority all 0, it uses 30000 ms,
            // 5000 ms and balanced power accuracy.
            mLocationRequest = new LocationRequest();
            mLocationRequest.SetInterval(INTERVAL);
            mLocationRequest.SetFastestInterval(FASTEST_INTERVAL);
            mLocationRequest.SetPriority(PRIORITY);
            // END Location Services

            // Begin Networking Capabilities
            //Create an instance of the GoogleApiClient and add the location service
            mGoogleApiClient = new GoogleApiClient.Builder(this)
                .AddApi(LocationServices.API)
                .AddApi(WalletClass.API, new WalletClass.WalletOptions.Builder()
                    .SetEnvironment(WalletConstants.EnvironmentProduction)
                    .SetTheme(WalletConstants.ThemeLight)
                    .Build())
                .AddConnectionCallbacks(this)
                .AddOnConnectionFailedListener(this)
                .Build();

            // The readiness query runs only while the capability string lacks "androidpay"; the
            // answer comes back in OnResult. Contains is a plain substring test on the whole
            // comma-separated string, not a match per item.
            if (app != null && !app.SupportedCapabilities.Contains("androidpay")) {
                WalletClass.Payments.IsReadyToPay(mGoogleApiClient).SetResultCallback(this);
            }
            // END Networking
        }

        /// <summary>
        /// Only a successful status with a true value appends ",androidpay"; a failed query or a
        /// false answer leaves the capabilities as they are, so the next activity to be created
        /// asks again.
        /// </summary>
        public void OnResult(Java.Lang.Object raw)
        {
            var result = raw.JavaCast<BooleanResult>();
            if (result.Status.IsSuccess) {
                if (result.Value) {
                    // AndroidPay is available
                    app.SupportedCapabilities += ",androidpay";
                }
            }
        }

        /// <summary>
        /// Connect returns at once; OnConnected is called later, and location work is started
        /// there, not here. The Appboy session call is wrapped so that any exception from it is
        /// swallowed and the start goes on.
        /// </summary>
        protected override void OnStart() {
            base.OnStart();
            // START Location Services
            mGoogleApiClient.Connect();
            // END Location Services
            try {
                if (app.UseAppBoy) Com.Appboy.Appboy.GetInstance(this).OpenSession(this);
            } catch { }
        }

        /// <summary>
        /// Disconnect pairs with the Connect in OnStart, so the client is connected only while the
        /// activity is visible; the Appboy session close mirrors the open in OnStart.
        /// </summary>
        protected override void OnStop() {
            base.OnStop();
            // START Location Services
            mGoogleApiClient.Disconnect();
            // END Location Services
            try {
                if (app.UseAppBoy) Com.Appboy.Appboy.GetInstance(this).CloseSession(this);
            } catch { }
        }

        protected override void OnResume()
        {
            base.OnResume();

            try
            {
                // If the app was previously in background and activated again, perform check-in
                var app = (CoreApplication)this.Application;
                // The local app shadows the field but refers to the same Application object. A
                // check-in happens only when the application flagged a return from the background,
                // and the transition timer is stopped right afterwards, pairing with
                // StartActivityTransitionTimer in OnPause.
                if (app.WasInBackground)
                {
                    Communications.CheckInAsync(this, false, true);
                }

                // Stop the transition timer.
                // Transition timer starts in onPause to track app exit/transition	
                // Stop timer since on Resume activity status = active. Status timer will
                // start if the activity pauses/stops. 
                app.StopActivityTransitionTimer();
            }
            catch { }

            // "internal@" actions and process Pending navigation request
            if (!string.IsNullOrEmpty(app.PendingInternalAction)) {
                // Deferred "internal@" actions are handled here so that they run only once an
                // activity is in the foreground again.
                app.ProcessPendingInternalAction();
            }
        }

        protected override void OnPause()
        {
            base.OnPause();

            try
            {
                // Register the onPause to keep track of app exit/transition
                var app = (CoreApplication)this.Application;
                // Started on every pause and stopped by the next OnResume, so the timer runs only
                // in the gap between one activity pausing and the next one resuming.
                app.StartActivityTransitionTimer();
            }
            catch { }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Called from OnConnected. On API 23 and later the SplashActivity and every non-root
        /// activity skip both the permission request and the updates; below API 23 permissions are
        /// granted at install, so updates are requested with no check at all.
        /// </summary>
        protected void StartLocationUpdates()
        {	
            if ((int)Android.OS.Build.VERSION.SdkInt >= 23) {
                if (GetType() != typeof(SplashActivity)) {
                    if (this.activityIsRoot) {
                        // Only the fine location permission is checked here, although
                        // RequestGelocationPermission asks for both coarse and fine.
                        if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.AccessFineLocation) != Permission.Granted) {
                            RequestGelocationPermission();
                        } else {
                            LocationServices.FusedLocationApi.RequestLocationUpdates(mGoogleApiClient, mLocationRequest, this);
                        }
                    }
                }
            } else {
                LocationServices.FusedLocationApi.RequestLocationUpdates(mGoogleApiClient, mLocationRequest, this);
            }
        }

        protected void StopLocationUpdates()
        {
            LocationServices.FusedLocationApi.RemoveLocationUpdates(mGoogleApiClient, this);
        }

        public void OnConnected(Android.OS.Bundle bundle)
        {
            // Runs after Connect in OnStart succeeds. When either stored coordinate is exactly 0,
            // the cached fix seeds both; the null-conditional with ?? keeps the old values when
            // GetLastLocation returns null.
            if (mGoogleApiClient.IsConnected)
            {
                if (app != null && app.EnableLocationServices)
                {
                    try {
                        if (app.LocationLatitude == 0 || app.LocationLongitude == 0) {
                            // Without a position yet, the last fix the phone has is taken;
                            // GetLastLocation returns null when no fix is cached.
                            Android.Locations.Location lastLocation = LocationServices.FusedLocationApi.GetLastLocation(mGoogleApiClient);
                            app.LocationLatitude = lastLocation?.Latitude ?? app.LocationLatitude;
                            app.LocationLongitude = lastLocation?.Longitude ?? app.LocationLongitude;
                        }
                        // Started only once the client is connected. Any exception from seeding or
                        // requesting updates is swallowed by the catch, so location silently stays
                        // at its last value.
                        StartLocationUpdates();
                    } catch { }
                }
            }
        }

        public void OnConnectionSuspended(int i)
        {

        }

        public void OnConnectionFailed(Android.Gms.Common.ConnectionResult connectionResult)
        {

        }

        /// <summary>
        /// Each fix overwrites the application-wide coordinates, so every activity and later
        /// request reads the latest position.
        /// </summary>
        public void OnLocationChanged(Android.Locations.Location location)
        {
            app.LocationLatitude = location.Latitude;
            app.LocationLongitude = location.Longitude;
        }

        /// <summary>
        /// Routes each result by its request code and reads only grantResults[0]; an empty
        /// grantResults array, which Android reports when a request is interrupted, is ignored in
        /// every case. The method is async void because the storage and phone-state branches await
        /// SaveToCache.
        /// </summary>
        public override async void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults) {
            switch (requestCode) {
                case RequestLocationId:
                    {
                        if (grantResults.Length > 0) {
                            if (grantResults[0] == Permission.Granted) {
                                try {
                                    // On a grant, updates are requested at once with the request
                                    // built in OnCreate; any failure is swallowed by the catch.
                                    await LocationServices.FusedLocationApi.RequestLocationUpdates(mGoogleApiClient, mLocationRequest, this);
                                } catch {}
                            }
                            else {
                                // A denial is reported only when the application has location
                                // services enabled; otherwise it passes silently.
                                if (app != null && app.EnableLocationServices) {
                                    Toast.MakeText(this, app.Localisation.GetStringWithKey("LocationPermissionDenied"), ToastLength.Long).Show();
                                }
                            }
                        }
                    }
                    break;

                case RequestCameraId:
                    {
                        if (grantResults.Length > 0) {
                            if (grantResults[0] == Permission.Granted) {
                                // A grant opens whichever action was left waiting on the
                                // application: the barcode picker stored by
                                // RequestBarcodeScanningCameraPermission and/or the image picker
                                // action. OpenBarcodeScanningActivity clears the stored picker, so
                                // a later grant does not reopen it.
                                if (app.nodeBarcodePickerToOpen != null) {
                                    OpenBarcodeScanningActivity(app.CurrentActivity, app.nodeBarcodePickerToOpen);
                                }
                                if (app.OpenImagePickerAction != null) {
                                    app.OpenImagePickerAction();
                                }
                            }
                            else {
                                try {
                                    // On denial an ImagePickerActivity closes itself, since it
                                    // cannot work without the camera; in every other activity only
                                    // the toast is shown.
                                    if (GetType() == typeof(ImagePickerActivity)) {
                                        this.Finish();
                                    }
                                }
                                catch { }
                                Toast.MakeText(this, app.Localisation.GetStringWithKey("CameraPermissionDenied"), ToastLength.Long).Show();
                            }
                        }
                    }
                    break;

                case RequestStorageId:
                    {
                        if (grantResults.Length > 0) {
                            if (grantResults[0] != Permission.Granted) {
                                // The first denial shows the explanatory dialog again, and its OK
                                // button makes a fresh request. From the second denial on, the
                                // rationale flag decides whether the final message also advises
                                // changing the choice in settings, and then the app is shut down.
                                StoragePermissionDeniedCount++;
                                if (StoragePermissionDeniedCount == 1) {
                                    AlertDialog.Builder permissionerror = RequestStoragePermissionBuilder();
                                    permissionerror.Show();
                                } else {
                                    var permission = permissions[0];
                                    bool showRationale = ActivityCompat.ShouldShowRequestPermissionRationale(this, permission); // false if user neevr prompted or is denied settings permission e.g taps "Never ask again" checkbox, true if user is denied prompted access
                                    if (!showRationale) {
                                        app.AddStorageDeniedSettingsAdvice = true;
                                    }
                                    else {
                                        app.AddStorageDeniedSettingsAdvice = false;
                                    }

                                    // The node store is saved before the shutdown message, so
                                    // cached content survives the kill scheduled below.
                                    await app.NodeStore.SaveToCache();
                                    if (!IsFinishing) {
                                        AlertDialog.Builder msgpermissionerror = new AlertDialog.Builder(this);
                                        msgpermissionerror.SetTitle(app.Localisation.GetStringWithKey("Information"));
                                        var msg = app.Localisation.GetStringWithKey("StoragePermissionDenied");
                                        msgpermissionerror.SetMessage(msg);
                                        msgpermissionerror.SetCancelable(false);
                                        msgpermissionerror.Show();
                                    }

                                    // perform delay kill on expire
                                    Timer expireTimer = new Timer();
                                    // After 10000 ms, ten seconds, Elapsed fires on a thread-pool
                                    // thread and KillAppAndProcess runs. The message dialog has no
                                    // buttons and cannot be cancelled, so this timer is what ends
                                    // the app.
                                    expireTimer.Interval = 10000;
                                    expireTimer.Start();
                                    expireTimer.Elapsed += (tsender, te) => {
                                        app.KillAppAndProcess();
                                    };
                                }
                            }
                        }
                    }
                    break;

                case RequestPhoneState:
                    {
                        if (grantResults.Length > 0) {
                            if (grantResults[0] == Permission.Granted) {
                                // A grant renews the device ID, which depends on this permission.
                                app.RenewDeviceID(true);
                            } else {
                                // Same two-step flow as storage: the first denial re-shows the
                                // request dialog with confirmation wording, and later denials save
                                // the cache, show a final non-cancelable message and kill the app
                                // after ten seconds.
                                ReadPhoneStatePermissionDeniedCount++;
                                if (ReadPhoneStatePermissionDeniedCount == 1) {
                                    AlertDialog.Builder permissionerror = RequestReadPhoneStatePermissionBuilder();
                                    permissionerror.Show();
                                } else {
                                    await app.NodeStore.SaveToCache();
                                    if (!IsFinishing) {
                                        AlertDialog.Builder msgpermissionerror = new AlertDialog.Builder(this);
                                        msgpermissionerror.SetTitle(app.Localisation.GetStringWithKey("Information"));
                                        var msg = app.Localisation.GetStringWithKey("PhoneStatePermissionDenied");
                                        msgpermissionerror.SetMessage(msg);
                                        msgpermissionerror.SetCancelable(false);
                                        msgpermissionerror.Show();
                                    }

                                    // perform delay kill on expire
                                    Timer expireTimer = new Timer();
                                    expireTimer.Interval = 10000;
                                    expireTimer.Start();
                                    expireTimer.Elapsed += (tsender, te) => {
                                        app.KillAppAndProcess();
                                    };
                                }
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Instance fields, so a recreated activity starts counting denials from zero again; the
        /// builders below also read them to pick their wording.
        /// </summary>
        int StoragePermissionDeniedCount = 0;
        int ReadPhoneStatePermissionDeniedCount = 0;

        /// <summary>
        /// Any earlier blocking dialog is dismissed first, so the field holds at most one dialog,
        /// the one HideBlockingDialog can close. Cancelable is false, so only HideBlockingDialog
        /// closes it.
        /// </summary>
        public void ShowBlockingDialog(string msg) { RunOnUiThread(() => { if (IsFinishing) return; HideBlockingDialog(); blockingDialog = new AlertDialog.Builder(this).SetMessage(msg).SetCancelable(false).Show(); }); }

        /// <summary>
        /// The OK button dismisses the dialog and, when finish is true, also finishes this
        /// activity; nothing is shown if the activity is already finishing when this is called.
        /// </summary>
        public void ShowDialog(string title, string msg, bool finish = false) { if (!IsFinishing) RunOnUiThread(() => new AlertDialog.Builder(this).SetTitle(title).SetMessage(msg).SetNeutralButton(app.Localisation.GetStringWithKey("OK"), (sender, e) => { ((Android.App.Dialog)sender).Dismiss(); if (finish) Finish(); }).Show()); }

        public void ShowToast(string title) { RunOnUiThread(() => Toast.MakeText(this, title, ToastLength.Long).Show()); }

        bool _activityCreated = false;
        public bool activityCreated {
            get {
                return _activityCreated;
            }

            set {
                _activityCreated = value;
            }
        }

        public string activityRefTrackingID { get; set; }

        /// <summary>
        /// Hides the overlay only when the layout has both the progress frame and its text view;
        /// layouts without them are left alone. Exceptions are swallowed.
        /// </summary>
        public void HideProgress() {
            try {
                RunOnUiThread(() => {
                    if (!IsFinishing) {
                        FrameLayout progress = (FrameLayout)FindViewById(Resource.Id.progress);
                        TextView progress_text = (TextView)FindViewById(Resource.Id.progress_text);
                        if (progress != null && progress_text != null) {
                            progress_text.Visibility = ViewStates.Gone;
                            progress.Visibility = ViewStates.Gone;
                        }
                    }
                });
            } catch { }
        }

        /// <summary>
        /// Every overload forwards to ShowProgressWithTitle; those without a title pass
        /// string.Empty.
        /// </summary>
        public void ShowProgress(string Message) { ShowProgressWithTitle(Message, string.Empty); }

        public void ShowProgress(string Message, bool IsCancelable) { ShowProgressWithTitle(Message, string.Empty); }

        public void ShowProgress(string Message, string Title) { ShowProgressWithTitle(Message, Title); }

        public void ShowProgress(string Message, string Title, bool IsCancelable) { ShowProgressWithTitle(Message, Title); }

        /// <summary>
        /// The text view is made visible only for a non-empty message, so an empty message shows
        /// the overlay with whatever text visibility it had before.
        /// </summary>
        public void ShowProgressWithTitle(string Message, string Title) {
            RunOnUiThread(() => {
                if (!IsFinishing) {
                    FrameLayout progress = (FrameLayout)FindViewById(Resource.Id.progress);
                    TextView progress_text = (TextView)FindViewById(Resource.Id.progress_text);
                    if (progress != null && progress_text != null) {
                        if (Message != null && Message.Length > 0) {
                            progress_text.Text = Message;
                            progress_text.Visibility = ViewStates.Visible;
                        }
                        progress.Visibility = ViewStates.Visible;
                    }
                }
            });
        }

        public void FinishActivity() {
            Finish();
        }

        /// <summary>
        /// Clears every stored form value and empties the runtime auth token before telling the
        /// user, so later requests go out without the previous session's values.
        /// </summary>
        public void SessionReset() { app.FormValues.Clear(); Utilities.UpdateRuntimeAuthToken(app, string.Empty); ShowSessionReset(true); }
        /// <summary>
        /// Deletes every stored ticket and then shows the session message, clearing it afterwards.
        /// </summary>
        public void SessionResetVouchers() { NodeStore.DeleteAllTickets(); ShowSessionReset(true); }

        public void ShowBlockWarningDialog(string msg) { ShowDialog(app.Localisation.GetStringWithKey("Information"), msg); }

        AlertDialog blockingDialog;
        /// <summary>
        /// Safe to call when no dialog is showing; the field is set to null either way, so a second
        /// call does nothing.
        /// </summary>
        public void HideBlockingDialog() { RunOnUiThread(() => { if (blockingDialog != null) blockingDialog.Dismiss(); blockingDialog = null; }); }

        /// <summary>
        /// Density comes from the resources, pixels from the default display. For example, 1080 by
        /// 1920 pixels at density 3.0 gives 360 by 640 dp.
        /// </summary>
        public void GetMetrics() { DisplayMetrics dm = new DisplayMetrics(); WindowManager.DefaultDisplay.GetMetrics(dm); activityDensity = Resources.DisplayMetrics.Density; activityHeightDp = dm.HeightPixels / activityDensity; activityWidthDp = dm.WidthPixels / activityDensity; activityWidthPx = dm.WidthPixels; activityHeightPx = dm.HeightPixels; } 

        public IDictionary<string, Android.Graphics.Bitmap> BitmapCache { get; } = new Dictionary<string, Android.Graphics.Bitmap>();
        /// <summary>
        /// Recreate rebuilds the activity from scratch; it is skipped when the activity is already
        /// finishing.
        /// </summary>
        public void RefreshView() { RunOnUiThread(() => { if (!IsFinishing) Recreate(); }); }

        /// <summary>
        /// When Android says a rationale should be shown, the request waits behind an indefinite
        /// Snackbar whose OK action asks again; without a rootView no Snackbar appears and no
        /// request is made. Exceptions are swallowed.
        /// </summary>
        public void RequestGelocationPermission() {
            try {
                if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.AccessFineLocation)) {
                    var rootView = this.rootView;
                    if (rootView != null) {
                        Snackbar.Make(this.rootView, app.Localisation.GetStringWithKey("LocationPermissionRationale"), Snackbar.LengthIndefinite)
                            .SetAction(app.Localisation.GetStringWithKey("OK"), obj => ActivityCompat.RequestPermissions(this, PERMISSIONS_LOCATION, RequestLocationId)).Show();
                    }
                }
                else {
                    ActivityCompat.RequestPermissions(this, PERMISSIONS_LOCATION, RequestLocationId);
                }
            } catch { }
        }

        public void RequestStoragePermission() {
            RunOnUiThread(() => {
                if (!IsFinishing) {
                    AlertDialog.Builder builder = RequestStoragePermissionBuilder();
                    builder.Show();
                }
            });
        }

        public void RequestReadPhoneStatePermission() {
            RunOnUiThread(() => {
                if (!IsFinishing) {
                    AlertDialog.Builder builder = RequestReadPhoneStatePermissionBuilder();
                    builder.Show();
                }
            });
        }

        /// <summary>
        /// After any earlier denial the title becomes "AreYouSure". When the application has
        /// flagged that settings advice is needed, an extra paragraph is added before the closing
        /// "PressOKToContinue" line. The dialog cannot be cancelled, so OK, which makes the
        /// request, is the only way out.
        /// </summary>
        public AlertDialog.Builder RequestStoragePermissionBuilder() {
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            var oktitle = app.Localisation.GetStringWithKey("Information");
            if (StoragePermissionDeniedCount > 0) oktitle = app.Localisation.GetStringWithKey("AreYouSure");
            builder.SetTitle(oktitle);

            var okstr = app.Localisation.GetStringWithKey("AppRequiresStorage");
            if (app.AddStorageDeniedSettingsAdvice) okstr += "\n\n" + app.Localisation.GetStringWithKey("PreviousChoiceStoragePermission");
            okstr += "\n\n" + app.Localisation.GetStringWithKey("PressOKToContinue");
            builder.SetMessage(okstr);

            builder.SetNeutralButton(app.Localisation.GetStringWithKey("OK"), (sender, e) => {
                ActivityCompat.RequestPermissions(this, PERMISSIONS_STORAGE, RequestStorageId);
                ((Dialog)(sender)).Dismiss();
            });

            builder.SetCancelable(false);
            return builder;
        }

        /// <summary>
        /// Like the storage builder, but after a denial both the title and the main message switch
        /// to the confirmation wording, and the settings paragraph depends on the phone-state
        /// advice flag.
        /// </summary>
        public AlertDialog.Builder RequestReadPhoneStatePermissionBuilder() {
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            var oktitle = app.Localisation.GetStringWithKey("Information");
            if (ReadPhoneStatePermissionDeniedCount > 0) oktitle = app.Localisation.GetStringWithKey("AreYouSure");
            builder.SetTitle(oktitle);

            var okstr = app.Localisation.GetStringWithKey("AppRequiresToPhoneState");
            if (ReadPhoneStatePermissionDeniedCount > 0) okstr = app.Localisation.GetStringWithKey("AppRequiresToPhoneStateConfirm");
            if (app.AddPhoneStateDeniedSettingsAdvice) okstr += "\n\n" + app.Localisation.GetStringWithKey("PreviousChoicePhoneStatePermission");
            okstr += "\n\n" + app.Localisation.GetStringWithKey("PressOKToContinue");
            builder.SetMessage(okstr);

            builder.SetNeutralButton(app.Localisation.GetStringWithKey("OK"), (sender, e) => {
                ActivityCompat.RequestPermissions(this, PERMISSIONS_READPHONESTATE, RequestPhoneState);
                ((Dialog)(sender)).Dismiss();
            });

            builder.SetCancelable(false);
            return builder;
        }

        /// <summary>
        /// The picker is parked on the application so that the camera branch of
        /// OnRequestPermissionsResult can open it after a grant. The cast requires the current
        /// activity to be an ABS_Browser_Activity; any other type throws, the catch swallows it,
        /// and no request is made.
        /// </summary>
        public void RequestBarcodeScanningCameraPermission(Node.FormControls.BarcodePicker nodeBarcodePicker) {
            try {
                app.nodeBarcodePickerToOpen = nodeBarcodePicker;

                ABS_Browser_Activity browserActivity = (ABS_Browser_Activity)app.CurrentActivity;
                browserActivity.HideProgress();

                if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.Camera)) {
                    var rootView = this.rootView;
                    if (rootView != null) {
                        Snackbar.Make(this.rootView, app.Localisation.GetStringWithKey("BarcodeScanningCameraPermissionRationale"), Snackbar.LengthIndefinite)
                            .SetAction(app.Localisation.GetStringWithKey("OK"), obj => ActivityCompat.RequestPermissions(this, new String[] { Manifest.Permission.Camera }, RequestCameraId)).Show();
                    }
                }
                else {
                    ActivityCompat.RequestPermissions(this, new String[] { Manifest.Permission.Camera }, RequestCameraId);
                }
            } catch { }
        }

        public void OpenBarcodeScanningActivity(Activity activity, Node.FormControls.BarcodePicker nodeBarcodePicker) {
            // Clearing the parked picker first means a later camera grant will not open the
            // scanner a second time.
            app.nodeBarcodePickerToOpen = null; // clear instance

            Intent barcodeScanningMainIntent = new Intent();

            barcodeScanningMainIntent.SetClass(activity, typeof(BarcodeScanActivity));

            // NoHistory keeps the scanner out of the back stack once the user leaves it.
            // ContextNodeID, TargetUri and Formats are always passed; ScanInstructionMessage only
            // when the picker has a subtitle.
            barcodeScanningMainIntent.AddFlags(ActivityFlags.NoHistory);
            barcodeScanningMainIntent.PutExtra("ContextNodeID", nodeBarcodePicker.ID);
            barcodeScanningMainIntent.PutExtra("TargetUri", nodeBarcodePicker.TargetUri);
            barcodeScanningMainIntent.PutExtra("Formats", nodeBarcodePicker.Formats);

            if (!string.IsNullOrEmpty(nodeBarcodePicker.Subtitle)) barcodeScanningMainIntent.PutExtra("ScanInstructionMessage", nodeBarcodePicker.Subtitle);

            activity.StartActivity(barcodeScanningMainIntent);
        }

        /// <summary>
        /// Same rationale-then-request flow as location, keyed on ReceiveSms; its result code has
        /// no case in OnRequestPermissionsResult.
        /// </summary>
        public void RequestSMSPermission() {
            try {
                if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.ReceiveSms)) {
                    var rootView = this.rootView;
                    if (rootView != null) {
                        Snackbar.Make(rootView, app.Localisation.GetStringWithKey("SmsPermissionRationale"), Snackbar.LengthIndefinite)
                            .SetAction(app.Localisation.GetStringWithKey("OK"), obj => ActivityCompat.RequestPermissions(this, PERMISSIONS_SMS, RequestSmsId)).Show();
                    }
                }
                else {
                    ActivityCompat.RequestPermissions(this, PERMISSIONS_SMS, RequestSmsId);
                }
            } catch { }
        }


        /// <summary>
        /// The message is read into a local before it is posted to the UI thread, so clearing
        /// SessionDisplayMsg right after does not blank the dialog that is about to show.
        /// </summary>
        public void ShowSessionReset(bool emptySessionDisplayMsg) {
            try {
                string msg = app.ClientActions.SessionDisplayMsg;
                RunOnUiThread(() => {
                    AlertDialog.Builder builder = new AlertDialog.Builder(this);
                    builder.SetTitle(app.Localisation.GetStringWithKey("Sorry"));
                    builder.SetMessage(msg);
                    builder.Show();
                });

                if (emptySessionDisplayMsg) app.ClientActions.SessionDisplayMsg = string.Empty;
            } catch { }
        }

        /// <summary>
        /// Same capture-then-clear order as ShowSessionReset, with a toast in place of a dialog.
        /// </summary>
        public void ShowSessionResetToast(bool emptySessionDisplayMsg) {
            try {
                string msg = app.ClientActions.SessionDisplayMsg;
                RunOnUiThread(() => {
                    Toast.MakeText(this, msg, ToastLength.Long).Show();
                });

                if (emptySessionDisplayMsg) app.ClientActions.SessionDisplayMsg = string.Empty;
            } catch { }
        }

        /// <summary>
        /// Surrounding quotes are trimmed and the IDs split on '|'; for example "\"a|b\"" becomes
        /// "a" and "b". IDs with no node are skipped. With no IDs at all, every stored ticket is
        /// expired with the reason "Remote expiry" stored both as a tag and as a parameter.
        /// </summary>
        public void SessionExpireVouchers(string voucherIDs) {
            ShowSessionReset(true);
            if (!string.IsNullOrEmpty(voucherIDs)) {
                voucherIDs = voucherIDs.TrimStart('"').TrimEnd('"');
                string[] arrVoucher = voucherIDs.Split('|');
                foreach (string voucherid in arrVoucher) {
                    // The cast assumes every listed ID belongs to a voucher node; any other node
                    // type throws here.
                    Node.Voucher nv = (Node.Voucher)NodeStore.NodeWithID(voucherid);
                    if (nv != null) {
                        Utilities.ActivateClientTicket(this, nv, new Dictionary<string, string>(), true);
                    }
                }
            } else {
                // force standard behavior for "any" tickets
                IEnumerable<INode> tickets = NodeStore.Tickets();
                // The foreach casts each ticket to Node.Voucher, so Tickets() must hold only
                // voucher nodes.
                foreach (Node.Voucher nv in tickets) {
                    if (nv != null) {
                        Dictionary<string, string> pairs = new Dictionary<string, string>();
                        pairs.Add("Ticket_ExpiryReason", "Remote expiry");
                        nv.SetTag("Ticket.ExpiryReason", "Remote expiry");
                        // The tag is saved back to the store before activation, so the stored
                        // ticket carries the reason too.
                        NodeStore.Update(nv);
                        
                        Utilities.ActivateClientTicket(this, nv, pairs, true); // Expire any tickets and don't reward nodes on "pending" tickets
                    }
                }
            }
        }

        /// <summary>
        /// Any non-null result data is read as a card.io scan. Results are stored only while a
        /// picker ID and target URI are both set, under keys built from the ID; for example, ID
        /// "pc1" gives "pc1_CardNo", "pc1_CardExpiryMonth", "pc1_CardExpiryYear" and
        /// "pc1_CardType". Navigation to the target then starts, with an empty callback.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data) {
            base.OnActivityResult(requestCode, resultCode, data);
            if (data != null) {
                Card.IO.CreditCard scanResult = data.GetParcelableExtra(Card.IO.CardIOActivity.ExtraScanResult).JavaCast<Card.IO.CreditCard>();
                if (!string.IsNullOrEmpty(PaymentCardPickerID) && !string.IsNullOrEmpty(PaymentCardPickerTargetUri)) {
                    app.FormValues[PaymentCardPickerID + "_CardNo"] = scanResult.CardNumber;
                    app.FormValues[PaymentCardPickerID + "_CardExpiryMonth"] = scanResult.ExpiryMonth.ToString();
                    app.FormValues[PaymentCardPickerID + "_CardExpiryYear"] = scanResult.ExpiryYear.ToString();
                    app.FormValues[PaymentCardPickerID + "_CardType"] = scanResult.CardType.ToString();

                    Dictionary<string, string> dictParams = new Dictionary<string, string>();
                    dictParams.Add("InitType", "PaymentCardPicker");
                    dictParams.Add("TargetUri", PaymentCardPickerTargetUri);
                    dictParams.Add("PaymentCardPickerID", PaymentCardPickerID);
                    dictParams.Add("ProgressCaption", "Processing payment card");

                    ICoreActivity ica = (ICoreActivity)this;
                    NavigationProcessor.GetNodeIDForNavAction(dictParams, ica, (strNodeID) => {});
                }
            }

            // Reset after every result, with or without data, so a later activity result is not
            // taken for a card scan.
            PaymentCardPickerID = string.Empty;
            PaymentCardPickerTargetUri = string.Empty;
        }

        /// <summary>
        /// On API 17 and later, navigation keys are inferred when the real screen is larger than
        /// the area the app may use; for example, a real height of 1920 against 1794 usable pixels
        /// gives true. Older versions infer them when the device has neither a permanent menu key
        /// nor a back key.
        /// </summary>
        public bool HasSoftKeys() {
            bool hasSoftwareKeys = true;
            
            if ((int)Android.OS.Build.VERSION.SdkInt >= 17) {
                Display display = this.WindowManager.DefaultDisplay;
                Android.Util.DisplayMetrics realDisplayMetrics = new Android.Util.DisplayMetrics();
                display.GetRealMetrics(realDisplayMetrics);

                int realHeight = realDisplayMetrics.HeightPixels;
                int realWidth = realDisplayMetrics.WidthPixels;

                DisplayMetrics displayMetrics = new DisplayMetrics();
                display.GetMetrics(displayMetrics);

                int displayHeight = displayMetrics.HeightPixels;
                int displayWidth = displayMetrics.WidthPixels;

                hasSoftwareKeys = (realWidth - displayWidth) > 0 || (realHeight - displayHeight) > 0;
            } else {
                bool hasMenuKey = ViewConfiguration.Get(this).HasPermanentMenuKey;
                bool hasBackKey = KeyCharacterMap.DeviceHasKey(Keycode.Back);
                hasSoftwareKeys = !hasMenuKey && !hasBackKey;
            }

            return hasSoftwareKeys;
        }

        /// <summary>
        /// Runs only when a tracking ID is configured, the node is non-null and it carries a
        /// "GoogleAnalyticsJson" tag holding a flat JSON object of strings. "Analytics.Type"
        /// selects a screen hit or an event. Any parse error or missing key throws, and the outer
        /// catch drops the hit silently.
        /// </summary>
        public void ProcessAnalyticsNode(INode node) {
            // Asynchronously sends GA events
            try {
                if (app != null && !string.IsNullOrEmpty(app.GoogleAnalyticsTrackingId) && (node != null)) {
                    mTracker = app.DefaultTracker; // invoke tracker instance
                    if (node.Tags.ContainsKey("GoogleAnalyticsJson")) {
                        Dictionary<string, string> analyticsFields = JsonConvert.DeserializeObject<Dictionary<string, string>>(node.Tags["GoogleAnalyticsJson"]);
                        ScreenViewBuilder screenBuilder = new ScreenViewBuilder();

                        // Build Screen Hit Event
                        if (analyticsFields.ContainsKey("Analytics.Type") && (analyticsFields["Analytics.Type"] == "Screen")) {

                            // The screen name falls back to the node's name when no label is
                            // given.
                            if (analyticsFields.ContainsKey("Analytics.Label")) {
                                mTracker.SetScreenName(analyticsFields["Analytics.Label"]);
                            } else {
                                mTracker.SetScreenName(node.Name);
                            }

                            // Keys are split on '_' and the part after the first '_' is the metric
                            // index; for example "Analytics.CustomMetric_3" with value "7" sets
                            // metric 3 to 7. A key with no '_' or a non-numeric part throws.
                            IEnumerable<KeyValuePair<string, string>> customMetrics = analyticsFields.Where((kv) => kv.Key.StartsWith("Analytics.CustomMetric"));
                            customMetrics.ForEach((customMetric) => {
                                var splitkeyvals = customMetric.Key.Split('_');
                                var metricIndex = int.Parse(splitkeyvals[1]);
                                var metricValue = int.Parse(customMetric.Value);
                                screenBuilder.SetCustomMetric(metricIndex, metricValue);
                            });

                            // Give custom metric on accessing, smartPhone app usage via login or else no login
                            // Gives overall count of customers and not individual hits on Hits
                            if (!string.IsNullOrEmpty(app.RuntimeAuthHeader)) {
                                // Set after the loop, so metric 1 always ends up as 1 when an auth
                                // header exists and 0 otherwise, replacing any metric 1 from the
                                // JSON.
                                screenBuilder.SetCustomMetric(1, 1);
                            } else {
                                screenBuilder.SetCustomMetric(1, 0);
                            }

                            mTracker.Send(screenBuilder.Build());
                        }

                        // Build Event
                        if (analyticsFields.ContainsKey("Analytics.Type") && (analyticsFields["Analytics.Type"] == "Event")) {
                            EventBuilder eventBuilder = new EventBuilder();

                            // Label, action and category are read with the indexer, not
                            // ContainsKey, so an event without any one of those three keys throws
                            // and no event is sent.
                            if (!string.IsNullOrEmpty(analyticsFields["Analytics.Label"]))
                                eventBuilder.SetLabel(analyticsFields["Analytics.Label"]);

                            if (!string.IsNullOrEmpty(analyticsFields["Analytics.Action"]))
                                eventBuilder.SetAction(analyticsFields["Analytics.Action"]);

                            if (!string.IsNullOrEmpty(analyticsFields["Analytics.Category"]))
                                eventBuilder.SetCategory(analyticsFields["Analytics.Category"]);

                            if (analyticsFields.ContainsKey("Analytics.Value")) {
                                // Parsed as a 64-bit integer; a non-numeric value throws and the
                                // event is dropped.
                                var val = Int64.Parse(analyticsFields["Analytics.Value"]);
                                eventBuilder.SetValue(val);
                            }

                            if (analyticsFields.ContainsKey("Analytics.SetNonInteraction")) {
                                // Convert.ToBoolean accepts "true" or "false" in any case; any
                                // other text throws.
                                var nonInteraction = System.Convert.ToBoolean(analyticsFields["Analytics.SetNonInteraction"]);
                                eventBuilder.SetNonInteraction(nonInteraction);
                            }

                            IEnumerable<KeyValuePair<string, string>> customMetrics = analyticsFields.Where((kv) => kv.Key.StartsWith("Analytics.CustomMetric"));
                            customMetrics.ForEach((customMetric) => {
                                var splitkeyvals = customMetric.Key.Split('_');
                                var metricIndex = int.Parse(splitkeyvals[1]);
                                var metricValue = int.Parse(customMetric.Value);
                                eventBuilder.SetCustomMetric(metricIndex, metricValue);
                            });

                            // Give custom metric on accessing, smartPhone app usage via login or else no login
                            // Gives overall count of customers and not individual hits on Hits
                            if (!string.IsNullOrEmpty(app.RuntimeAuthHeader)) {
                                // Overrides any metric 1 from the JSON in the same way as the
                                // screen hit.
                                eventBuilder.SetCustomMetric(1, 1);
                            } else {
                                eventBuilder.SetCustomMetric(1, 0);
                            }

                            mTracker.Send(eventBuilder.Build());
                        }
                    }
                }
            } catch { }
        }

        /// <summary>
        /// Only the first node is used, and it supplies the picker ID; an empty list makes
        /// FirstOrDefault return null and the intent is never started. The activity is started from
        /// the application's current activity, not from this one.
        /// </summary>
        public void ShowImagePicker(IEnumerable<INode> listNodes) {
            RunOnUiThread(() => {
                // Initialise Image Picker Activity
                Intent imagePickerIntent = new Intent();
                imagePickerIntent.SetClass(this, typeof(ImagePickerActivity));
                imagePickerIntent.PutExtra("ImagePickerID", listNodes.FirstOrDefault().ID);
                imagePickerIntent.PutExtra("LaunchMode", "server");
                app.CurrentActivity.StartActivity(imagePickerIntent);
            });
        }

        /// <summary>
        /// The first node gives the dialog's title and message; the rest, in SortOrder, add a text
        /// box or buttons. Text typed into a box is written to FormValues under the child's ID as
        /// the user types, and a stored value is shown again.
        /// </summary>
        public void ShowSimpleRequest(IEnumerable<INode> listNodes) {
            try {
                HideProgress();
            } catch { }

            var usedPostiveButton = false;
            var usedNeutralButton = false;
            var usedNegativeButton = false;

            RunOnUiThread(() => {
                // other branch using alert dialog
                AlertDialog.Builder alert = new AlertDialog.Builder(this);

                alert.SetTitle(listNodes.FirstOrDefault().Name);
                alert.SetMessage(listNodes.FirstOrDefault().Subtitle);

                foreach (INode child in listNodes.Skip(1).OrderBy((n) => n.SortOrder)) {
                    if (child.Type == "Node.FormControls.TextBox") {
                        EditText editText = new EditText(this);
                        editText.SetCursorVisible(false); // mask initial focus
                        editText.Hint = child.Name;
                        if (app.FormValues.ContainsKey(child.ID)) editText.Text = app.FormValues[child.ID];
                        editText.Click += delegate {
                            editText.SetCursorVisible(true); // on tap show cursor
                        };
                        editText.AfterTextChanged += delegate {
                            app.FormValues[child.ID] = editText.Text;
                        };
                        // 20 dp of side padding converted to pixels; for example, density 3.0
                        // gives 60 px.
                        int px = (int)(20 * Resources.DisplayMetrics.Density);
                        // SetView holds one view, so when several TextBox children are present the
                        // last one is the one shown.
                        alert.SetView(editText, px, 0, px, 0);
                    } else if (child.Type == "Node.Link") {
                        Node.Link link = (Node.Link)child;
                        Dictionary<string, string> dictParams = new Dictionary<string, string>();
                        dictParams.Add("InitType", "Query");
                        dictParams.Add("Query", link.Uri);

                        // Links fill the positive, neutral and negative buttons in that order; a
                        // fourth link gets no button. Each button navigates to the node the link's
                        // query resolves to and opens it in a browser activity when an ID comes
                        // back.
                        if (!usedPostiveButton) {
                            alert.SetPositiveButton(child.Name, (btn, e) => {
                                // The positive button only dismisses when the link's Uri is empty.
                                if (link.Uri == string.Empty) {
                                    ((Dialog)(btn)).Dismiss();
                                } else {
                                    NavigationProcessor.GetNodeIDForNavAction(dictParams, this, (strNodeID) => {
                                        if (!string.IsNullOrEmpty(strNodeID)) OpenBrowserActivity(strNodeID);
                                    });
                                }
                            });
                            usedPostiveButton = true;
                        } else if (usedPostiveButton && !usedNeutralButton) {
                            alert.SetNeutralButton(child.Name, (btn, e) => {
                                if (link.Uri == "internal://null") {
                                    ((Dialog)(btn)).Dismiss();
                                } else {
                                    NavigationProcessor.GetNodeIDForNavAction(dictParams, this, (strNodeID) => {
                                        if (!string.IsNullOrEmpty(strNodeID)) OpenBrowserActivity(strNodeID);
                                    });
                                }
                            });
                            usedNeutralButton = true;
                        } else if (usedPostiveButton & usedNeutralButton && !usedNegativeButton) {
                            alert.SetNegativeButton(child.Name, (btn, e) => {
                                if (link.Uri == "internal://null") {
                                    ((Dialog)(btn)).Dismiss();
                                } else {
                                    NavigationProcessor.GetNodeIDForNavAction(dictParams, this, (strNodeID) => {
                                        if (!string.IsNullOrEmpty(strNodeID)) OpenBrowserActivity(strNodeID);
                                    });
                                }
                            });
                            usedNegativeButton = true;
                        }
                    }
                }

                alert.Show();
            });
        }

        public void OpenBrowserActivity(string nodeID) {
            Intent browserIntent = new Intent();
            browserIntent.SetClass(this, typeof(ABS_Browser_Activity));
            browserIntent.PutExtra("NodeID", nodeID);
            this.StartActivity(browserIntent);
        }

        /// <summary>
        /// Item 0 is preselected, whatever the current language; the list follows
        /// AvailableLanguages, so a tapped position maps straight back to that list in
        /// LanguageDialogClicked.
        /// </summary>
        public void ShowLanguagePicker() {
            // Get array of strings from Node.Language array
            ArrayAdapter<string> adapter = new ArrayAdapter<string>(
                                               this,
                                               Android.Resource.Layout.SimpleListItem1, 
                                               app.Localisation.AvailableLanguages.Select(l => l.Name).ToArray());

            if (!IsFinishing) {
                Android.Support.V7.App.AlertDialog.Builder builder = new Android.Support.V7.App.AlertDialog.Builder(this);

                builder.SetTitle(app.Localisation.GetStringWithKey("SelectLanguage"));
                builder.SetSingleChoiceItems(adapter, 0, LanguageDialogClicked);
                builder.SetNegativeButton(app.Localisation.GetStringWithKey("Cancel"), (sender, e) => {
                    ((Dialog)sender).Dismiss();
                });

                builder.Show();
            }
        }

        /// <summary>
        /// Choosing the current language only closes the dialog. A switch is made only while the
        /// device is connected: the new language and locale are set first, then the localised
        /// resources are fetched with SwitchLanguage as the success callback and
        /// SwitchLanguage_Failed as the failure callback. "Connecting" and offline states only show
        /// a toast.
        /// </summary>
        private void LanguageDialogClicked(object sender, Android.Content.DialogClickEventArgs e) {
            // Close dialog
            ((Dialog)sender).Dismiss();
            // Get Language object
            LocalisationService.Language item = app.Localisation.AvailableLanguages[e.Which];
            // The picked position indexes the same list the adapter was built from, so the two
            // stay aligned only while AvailableLanguages does not change with the dialog open.
            if (item.ISO == app.Localisation.CurrentLanguage) {
                // return without switching
            } else {
                // Update UI
                if (Utilities.DeviceIsConnected(this) == Utilities.DeviceConnectionStatus.Connected) {
                    // Set new language/locale
                    app.Localisation.SetCurrentLanguage(item.ISO);
                    app.Localisation.SetCurrentLocale(item.Locale);
                    // Show progress
                    ShowProgressWithTitle(app.Localisation.GetStringWithKey("SwitchingLanguage"), app.Localisation.GetStringWithKey("PleaseWait"));
                    string jsonLocalisation = string.Empty;
                    jsonLocalisation = app.Localisation.GetAssetsStringsAsJson();

                    // The bundled strings go along as JSON together with the target ISO code.
                    Communications.GetLocalisedResources(this, jsonLocalisation, item.ISO, SwitchLanguage, SwitchLanguage_Failed);
                } else if (Utilities.DeviceIsConnected(this) == Utilities.DeviceConnectionStatus.Connecting) {
                    Toast.MakeText(this, app.Localisation.GetStringWithKey("NetworkConnecting"), 
                                                     ToastLength.Short)
                                                   .Show();
                } else {
                    Toast.MakeText(this, app.Localisation.GetStringWithKey("NetworkNotConnected"), 
                                                     ToastLength.Short)
                                                   .Show();
                }
            }
        }

        /// <summary>
        /// Refetches the branded content node and reloads the language dictionary before anything
        /// is rebuilt. A root activity returns to root without its own flag set, then starts a
        /// fresh root browser activity on the first fetched node and finishes itself; other
        /// activities return to root with the flag true.
        /// </summary>
        public void SwitchLanguage(string ISO) {
            INode node = NodeStore.NodeWithID(app.BrandContent);

            // fetch Branded Nodes, refresh app
            NodeFactory.FetchWithNode(this, node, (nodes) => {

                app.Localisation.LoadLanguageDictionary(app);

                if (activityIsRoot) {
                    app.HandleClientAction_ReturnToRootAndRefresh(this, nodes, false);
                    // Cleared so the return-to-root request just made does not act again on later
                    // custom navigation.
                    app.ReturnToRoot = false; // disable return to root for custom nav actions

                    // If we're in the root, we reload ourselves
                    Intent baIntent = new Intent();
                    baIntent.SetClass(this, typeof(ABS_Browser_Activity));
                    baIntent.PutExtra("IsRoot", activityIsRoot); /* yes */
                    baIntent.PutExtra("NodeID", nodes.FirstOrDefault().ID);
                    this.StartActivity(baIntent);
                    this.Finish();
                } else {

                    app.HandleClientAction_ReturnToRootAndRefresh(this, nodes, true);
                }

                // Clear previously set language dependencies, if any
                app.FormValues.Clear();
                // Form values and buckets may hold text in the old language, so both are emptied
                // after the switch.
                app.Buckets.Clear();

                // Refreshes the Action Bar
                this.SupportInvalidateOptionsMenu();

                RunOnUiThread(() => {
                    // Remove progress ui
                    HideProgress();
                });
            }, (ex) => {
                SwitchLanguage_Failed(app.Localisation.GetStringWithKey("ProblemChangingLanguage"));
            });
        }

        /// <summary>
        /// Restarts this screen as a new browser activity on nodeRoot and finishes the current one;
        /// nodeRoot must be set.
        /// </summary>
        public void RefreshRootActivity() {
            Intent baIntent = new Intent();
            baIntent.SetClass(this, typeof(ABS_Browser_Activity));
            baIntent.PutExtra("IsRoot", activityIsRoot); /* yes */
            baIntent.PutExtra("NodeID", nodeRoot.ID);
            this.StartActivity(baIntent);
            this.Finish();
        }

        /// <summary>
        /// Hides the progress overlay and shows the failure message as a long toast.
        /// </summary>
        public void SwitchLanguage_Failed(string s) {
            HideProgress();
            RunOnUiThread(() => {
                // Actual cause of error is language required information unavailable, ex Global Conf not tagged with Localise flag
                Toast.MakeText(this, s, ToastLength.Long).Show();
            });
        }

        /// <summary>
        /// The prompt is allowed only when ShowAppReviewDialog is exactly "true" and the first
        /// launch is more than five days old; an unparsable timestamp returns false. The stored
        /// count is then bumped on every eligible call, and any exception also returns false.
        /// </summary>
        public bool DisplayRatingDialogue() {
            bool rateApp = false;

            try {
                // check createdTimestamp
                app = (CoreApplication)this.Application;
                if (app.ShowAppReviewDialog == "true") {
                    bool firstLaunchIsOldEnough = false;
                    if (!string.IsNullOrEmpty(app.AppFirstLaunchTimestamp)) {
                        try {
                            DateTime promptAllowedFrom = DateTime.Parse(app.AppFirstLaunchTimestamp).AddDays(5);
                            if (promptAllowedFrom < DateTime.UtcNow) {
                                firstLaunchIsOldEnough = true;
                            }
                        } catch { return false; }
                    }

                    if (firstLaunchIsOldEnough) {
                        // Shows the prompt on counts 0, 5, 10 and so on; for example, "0" prompts
                        // and is saved as "1", "4" does not prompt and becomes "5", and the next
                        // eligible call prompts again.
                        int i_count = int.Parse(app.AppRateDialogCount);
                        if (i_count == 0 || i_count % 5 == 0) {
                            rateApp = true;
                        }
                        // increase
                        if (app.AppRateDialogCount != null) {
                            i_count = i_count + 1;
                            app.AppRateDialogCount = i_count.ToString();
                        }
                    }
                }
            } catch { return false; }

            return rateApp;
        }

        /// <summary>
        /// Built only while the activity is not finishing. "RateItNow" and "NoThanks" set
        /// ShowAppReviewDialog to "false", which stops DisplayRatingDialogue from offering the
        /// prompt again; "RemindMeLater" only closes the dialog.
        /// </summary>
        public void OpenRatingDialogue() {
            try {
                if (!this.IsFinishing) {
                    if (app != null) {
                        AlertDialog.Builder builder = new AlertDialog.Builder(this);
                        builder.SetTitle(app.Localisation.GetStringWithKey("RateAppTitle"));
                        builder.SetMessage(app.Localisation.GetStringWithKey("RateAppBody"));
                        builder.SetPositiveButton(app.Localisation.GetStringWithKey("RateItNow"), (sender, e) => {
                            app.ShowAppReviewDialog = "false";

                            // dismiss the dialog
                            ((Dialog)(sender)).Dismiss();

                            //Get a reference to the current Google Play Store
                            Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(
                                String.Format("market://details?id={0}",
                                                          Android.App.Application.Context.PackageName)));

                            this.StartActivity(intent);
                        });
                        builder.SetNeutralButton(app.Localisation.GetStringWithKey("RemindMeLater"), (sender, e) => {
                            // dismiss the dialog
                            ((Dialog)(sender)).Dismiss();
                        });

                        builder.SetNegativeButton(app.Localisation.GetStringWithKey("NoThanks"), (sender, e) => {
                            app.ShowAppReviewDialog = "false";

                            // dismiss the dialog
                            ((Dialog)(sender)).Dismiss();
                        });
                        builder.Show();
                    }
                }
            } catch { }
        }

        /// <summary>
        /// Explicit interface implementation that forwards to the activity's own resource lookup,
        /// so ICoreActivity callers get the Android string for the resource ID.
        /// </summary>
        string ICoreActivity.GetString(int ResId) => base.GetString(ResId);
    }
}
