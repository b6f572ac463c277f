/*
 * Shows a full-screen ZXing barcode scanner and hands the scanned text back to the app. OnCreate
 * reads the launch extras, then OpenCamera either starts the scan at once or asks for camera
 * permission first, and OnRequestPermissionsResult resumes it when the user grants it.
 * LaunchScanner awaits the scan and passes the result to HandleScanResult. That method either
 * stores the text for code waiting on CoreApplication.BarcodeScanSemaphore, or turns it into a
 * navigation request through NavigationProcessor. The remaining ICoreActivity members are
 * progress, dialog and metric helpers, and several of them have empty bodies.
 */
using System;
using System.Collections.Generic;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using ZXing.Mobile;

namespace Core
{
    /// <summary>
    /// Listing Orientation, ScreenSize and KeyboardHidden stops Android from recreating this activity on
    /// rotation or keyboard changes, so OnCreate, and with it the permission check and the scan,
    /// runs only once per launch.
    /// </summary>
    [Activity(Label = "ZXing.Mobile", ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class BarcodeScanActivity : Base_Activity, ICoreActivity
    {
        /// <summary>
        /// Both the request and the result handler use this array and REQUEST_CAMERA, so
        /// OnRequestPermissionsResult only recognises requests made with REQUEST_CAMERA.
        /// </summary>
        private static string[] PERMISSIONS_CAMERA = { Manifest.Permission.Camera};
        public const int REQUEST_CAMERA = 1;
        /// <summary>
        /// Set in OnCreate and again in OnResume; the localisation, form-value and semaphore calls
        /// below all go through it.
        /// </summary>
        public CoreApplication app;
        MobileBarcodeScanner scanner;
        public View rootView;
        /// <summary>
        /// The extras below are read once in OnCreate; HandleScanResult later uses strContextNodeID
        /// and strTargetUri to pick a navigation type.
        /// </summary>
        string strLaunchActivityNodeID;
        string strContextNodeID;
        string strTargetUri;
        string strFormats;
        bool _activityIsPaused = false;
        public bool activityIsPaused { get { return _activityIsPaused; } set { _activityIsPaused = value; } }
        /// <summary>
        /// Read through the application object on every access, so it reflects the application's
        /// current NodeStore.
        /// </summary>
        public NodeStore NodeStore { get { return ((CoreApplication)Application).NodeStore; } }
        /// <summary>
        /// This activity keeps no bitmap cache and always returns null.
        /// </summary>
        public IDictionary<string, Bitmap> BitmapCache { get { return null; } }
        bool _activityCreated = false;
        public bool activityCreated { get { return _activityCreated; } set { _activityCreated = value; } }
        public string activityRefTrackingID { get; set; }
        public float activityWidthPx { get; set; }
        public float activityDensity { get; set; }
        public float activityWidthDp { get; set; }
        public float activityHeightDp { get; set; }
        /// <summary>
        /// The extras are read before OpenCamera because the scan can finish quickly, and
        /// HandleScanResult needs the context node and target URI. GetMetrics runs first so the
        /// size properties are filled before the layout is shown.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            app = (CoreApplication)Application;
            GetMetrics();
            SetContentView(Resource.Layout.BarcodeScanLayout);
            // RequestCameraPermission uses this view as the anchor for its rationale Snackbar, so
            // it must be found before OpenCamera runs.
            rootView = FindViewById<View>(Resource.Id.wf_BarcodeScanHolder);
            strLaunchActivityNodeID = Intent.GetStringExtra("LaunchActivityNodeID");
            strContextNodeID = Intent.GetStringExtra("ContextNodeID");
            strTargetUri = Intent.GetStringExtra("TargetUri");
            strFormats = Intent.GetStringExtra("Formats");
            OpenCamera();
        }

        /// <summary>
        /// From API 23 (Marshmallow) the camera permission is granted at runtime, so the scanner
        /// starts only when the permission is already held. On older versions the install-time
        /// grant is enough and the scan starts directly.
        /// </summary>
        protected void OpenCamera()
        {
            if ((int)Build.VERSION.SdkInt >= 23)
            {
                if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.Camera) != (int)Permission.Granted)
                {
                    RequestCameraPermission();
                }
                else
                {
                    LaunchScanner();
                }
            }
            else
            {
                LaunchScanner();
            }
        }
        /// <summary>
        /// If the user has denied the permission before, an indefinite Snackbar explains why it is
        /// needed, and the system dialog appears only after OK is tapped. Otherwise the dialog is
        /// shown at once. Any exception is swallowed, which leaves the activity open without a
        /// scanner.
        /// </summary>
        public void RequestCameraPermission()
        {
            try
            {
                var layout = rootView;
                if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.Camera))
                {
                    var snackbar = Snackbar.Make(layout,app.Localisation.GetStringWithKey("ImagePickerCameraPermissionRationale"), Snackbar.LengthIndefinite)
                        .SetAction(app.Localisation.GetStringWithKey("OK"), delegate {
                            // Request the permission
                            ActivityCompat.RequestPermissions(this, PERMISSIONS_CAMERA, REQUEST_CAMERA);
                        });
                    snackbar.Show();
                }
                else {
                    // Request the permission
                    ActivityCompat.RequestPermissions(this, PERMISSIONS_CAMERA, REQUEST_CAMERA);
                }
            }
            catch
            {}

        }
        /// <summary>
        /// async void, so callers do not wait for the scan. Control returns to the UI once Scan is
        /// awaited, and the code after the await runs only when the user scans a code or cancels.
        /// </summary>
        public async void LaunchScanner()
        {
            // The scanner must be initialised with the application before an instance is created.
            MobileBarcodeScanner.Initialize(Application);
            scanner = new MobileBarcodeScanner();
            scanner.UseCustomOverlay = true;
            // UseCustomOverlay is set so that this inflated view replaces the library's default
            // overlay.
            View zxingOverlay = LayoutInflater.FromContext(this).Inflate(Resource.Layout.ZxingOverlay, null);

            //The Button
            Button flashButton = zxingOverlay.FindViewById<Button>(Resource.Id.buttonZxingFlash);
            // The label starts at TorchOn because the torch is off when the scanner opens.
            flashButton.Text = app.Localisation.GetStringWithKey("TorchOn");

            flashButton.Click += delegate {

                //Switch the torch on/off
                try
                {
                    scanner.ToggleTorch();
                    // The label is set from IsTorchOn after the toggle rather than flipped, so it
                    // follows the real torch state even if the toggle had no effect. If the toggle
                    // throws, for example on a device without a flash, a toast is shown instead.
                    if (!scanner.IsTorchOn)
                    {
                        flashButton.Text = app.Localisation.GetStringWithKey("TorchOn");
                    }
                    else
                    {
                        flashButton.Text = app.Localisation.GetStringWithKey("TorchOff");
                    }
                }
                catch
                {
                    RunOnUiThread(() => Toast.MakeText(this, app.Localisation.GetStringWithKey("UnableToActivateCameraTorch"), ToastLength.Short).Show());
                }
            };
            scanner.CustomOverlay = zxingOverlay;
            TextView textTopText = zxingOverlay.FindViewById<TextView>(Resource.Id.textViewTop);
            TextView textBottomText = zxingOverlay.FindViewById<TextView>(Resource.Id.textViewBottom);
            textTopText.Text = app.Localisation.GetStringWithKey("HoldTheCameraAdvice");
            textBottomText.Text = app.Localisation.GetStringWithKey("WaitToScan");
            // An instruction passed by the caller replaces the default top advice; the bottom text
            // stays the default.
            if (Intent.HasExtra("ScanInstructionMessage"))
            {
                textTopText.Text = Intent.GetStringExtra("ScanInstructionMessage");
            }
            // AutoRotate lets the scanner turn the image so codes can be read in either
            // orientation. A null result means the scan was cancelled, and HandleScanResult
            // handles that case.
            var result = await scanner.Scan(new MobileBarcodeScanningOptions()
            {
                AutoRotate = true
            });
            HandleScanResult(result);
            // These are set only after the scan has finished and its result has been handled.
            app.CurrentActivity = this;
            activityCreated = true;
        }
        /// <summary>
        /// Android passes empty result arrays when the request is cancelled, so nothing happens in
        /// that case. A denial shows a toast and starts no scanner.
        /// </summary>
        public async override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            switch (requestCode)
            {
                case REQUEST_CAMERA:
                    // If request is cancelled, the result arrays are empty.
                    if (grantResults.Length > 0)
                    {
                        if (grantResults[0] == Permission.Granted)
                        {
                            LaunchScanner();
                        }
                        else
                        {
                            Toast.MakeText(this, app.Localisation.GetStringWithKey("CameraPermissionDenied"), ToastLength.Long).Show();
                        }
                    }
                    return;
                default:
                    break;
            }
        }
        public void OnNodeStoreBound()
        {
        }

        /// <summary>
        /// Two modes. If another part of the app has set BarcodeScanSemaphore, it is waiting for a
        /// raw value: the text is stored and the semaphore released. Otherwise the scanned text
        /// drives a navigation action, which needs non-empty text and a connected device. A
        /// cancelled scan (null result) shows ScanningCancelled.
        /// </summary>
        public void HandleScanResult(ZXing.Result result)
        {
            if (app.BarcodeScanSemaphore != null)
            {
                if (app.PlayVoucherActivationSound)
                {
                    try
                    {
                        var mgr = (AudioManager)GetSystemService(Context.AudioService);
                        // The confirmation sound plays only when the ringer is in normal mode, so
                        // silent and vibrate modes stay quiet. Playback errors are swallowed so
                        // they cannot block the result.
                        if (mgr.RingerMode == RingerMode.Normal)
                        {
                            MediaPlayer mediaPlayer = MediaPlayer.Create(this, Resource.Raw.VoucherActivationCompleteSound);
                            if (mediaPlayer != null)
                                if (mediaPlayer.IsPlaying)
                                {
                                    mediaPlayer.Stop();
                                    mediaPlayer.Reset();
                                }
                            mediaPlayer.Start();
                        }
                    }
                    catch (Exception) { }
                }
                Finish();
                // A cancelled scan is passed to the waiter as an empty string rather than null.
                string strResult = result == null ? "" : result.Text;
                // The value is stored before Release so the waiting code reads this scan's text.
                // The semaphore is then cleared so the next scan, unless a new semaphore is set,
                // takes the navigation path.
                app.LastBarcodeString = strResult;
                app.BarcodeScanSemaphore.Release();
                app.BarcodeScanSemaphore = null;
            }
            else
            {
                try
                {
                    if (result != null && !String.IsNullOrEmpty(result.Text))
                    {
                        if (Utilities.DeviceIsConnected(this) == Utilities.DeviceConnectionStatus.Connected)
                        {
                            Finish();
                            // With both a context node and a target URI, the text is treated as
                            // the value of a barcode picker form field: it is saved in FormValues
                            // under the node ID and sent with the target URI as a BarcodePicker
                            // request. Otherwise it is treated as a link and sent as an AppLink
                            // request with the text as the URL.
                            if (!String.IsNullOrEmpty(strContextNodeID) && !String.IsNullOrEmpty(strTargetUri))
                            {
                                Utilities.ConsoleLog(result.Text);
                                app.FormValues[strContextNodeID] = result.Text;
                                IDictionary<string, string> dict = new Dictionary<string, string>()
                                {
                                    {"InitType","BarcodePicker"},
                                    {"TargetUri",strTargetUri},
                                    {"BarCodePickerID",strContextNodeID},
                                    {"BarcodeResult",result.Text},
                                    {"ProgressCaption","Processing barcode"}
                                };
                                // The completion callback is empty, so nothing here depends on
                                // which node ID is returned.
                                NavigationProcessor.GetNodeIDForNavAction(dict, this, (String strNodeID) =>
                                {
                                });
                            }
                            else
                            {
                                IDictionary<string, string> dict = new Dictionary<string, string>()
                                {
                                    {"InitType","AppLink"},
                                    {"URL",result.Text},
                                    {"ContextNodeID",strContextNodeID},
                                    {"ProgressCaption","Processing barcode"}
                                };
                                NavigationProcessor.GetNodeIDForNavAction(dict, this, (String strNodeID) =>
                                {
                                });
                            }
                        }
                        else
                        {
                            RunOnUiThread(() => Toast.MakeText(this, app.Localisation.GetStringWithKey("UnableToContactServer"), ToastLength.Short).Show());
                            Finish();
                        }
                    }
                    else
                    {
                        RunOnUiThread(() => Toast.MakeText(this, app.Localisation.GetStringWithKey("ScanningCancelled"), ToastLength.Short).Show());
                        Finish();
                    }
                }
                catch (Exception ex)
                {
                    Utilities.ConsoleLog(ex);
                }

            }
        }
        /// <summary>
        /// HideProgress runs on the UI thread and skips the work when the activity is finishing.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            activityIsPaused = true;
            HideProgress();
        }
        /// <summary>
        /// The activity registers itself as CurrentActivity on every resume, so it is current again
        /// when it returns from the permission dialog. The idle counter is reset only when an idle
        /// timeout is configured.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            app = (CoreApplication)Application;
            app.CurrentActivity = this;
            activityIsPaused = false;
            if (app.AppIdleTimeout != null) app.ResetAppIdleCount();
        }
        /// <summary>
        /// Nothing is shown while the activity is finishing. By default the OK button also closes
        /// the activity, and passing finish false keeps it open.
        /// </summary>
        public void ShowDialog(String title, String msg, bool finish = true)
        {
            if (!IsFinishing)
            {
                RunOnUiThread(() =>
                {
                    AlertDialog.Builder alert = new AlertDialog.Builder(this);
                    alert.SetTitle(title);
                    alert.SetMessage(msg);
                    alert.SetNeutralButton(app.Localisation.GetStringWithKey("OK"), (sender, e) =>
                    {
                        ((Dialog)sender).Dismiss();
                        if (finish) Finish();
                    });
                    alert.Show();
                });
            }
        }
        public void ShowToast(String msg)
        {
            RunOnUiThread(() =>
            {
                Toast.MakeText(this, msg, ToastLength.Long).Show();
            });
        }
        /// <summary>
        /// The overloads below all end in the four-argument version. The default title is the
        /// localised PleaseWait text and the default for IsCancelable is true.
        /// </summary>
        public void ShowProgress(String Message)
        {
            ShowProgress(Message, app.Localisation.GetStringWithKey("PleaseWait"));
        }
        public void ShowProgress(String Message, bool IsCancelable)
        {
            ShowProgress(Message, app.Localisation.GetStringWithKey("PleaseWait"), IsCancelable);
        }
        public void ShowProgress(String Message, String Title)
        {
            ShowProgress(Message, Title, true);
        }
        /// <summary>
        /// Works only if the current layout contains both progress views. If either is missing, the
        /// call does nothing. A non-empty Message shows the localised LoadingServices caption.
        /// </summary>
        public void ShowProgress(String Message, String Title, bool IsCancelable)
        {
            RunOnUiThread(() =>
            {
                FrameLayout progessHolder = (FrameLayout)FindViewById(Resource.Id.rel_progress_holder);
                TextView progTxt = (TextView)FindViewById(Resource.Id.progTxt);
                if (progessHolder != null && progTxt != null)
                {
                    if (Message != null && Message.Length > 0)
                    {
                        progTxt.Text = app.Localisation.GetStringWithKey("LoadingServices");
                        progTxt.Visibility = ViewStates.Visible;
                    }
                    progessHolder.Visibility = ViewStates.Visible;
                }
            });
        }
        /// <summary>
        /// Hides the same two views that ShowProgress shows, with the same null checks.
        /// </summary>
        public void HideProgress()
        {
            RunOnUiThread(() =>
            {
                if (!IsFinishing)
                {
                    FrameLayout progessHolder = (FrameLayout)FindViewById(Resource.Id.rel_progress_holder);
                    TextView progTxt = (TextView)FindViewById(Resource.Id.progTxt);
                    if (progessHolder != null && progTxt != null)
                    {
                        progTxt.Visibility = ViewStates.Gone;
                        progessHolder.Visibility = ViewStates.Gone;
                    }
                }
            });
        }
        public void SessionReset()
        {

        }
        public void ShowSessionReset(bool emptySessionResetDisplayMsg)
        {
        }
        public void SessionResetVouchers()
        {

        }
        public void SessionExpireVouchers(string voucherIDs)
        {

        }
        public void ShowBlockingDialog(String msg)
        {

        }
        public void HideBlockingDialog()
        {

        }
        public void ShowBlockWarningDialog(String msg)
        {

        }
        public void FinishActivity()
        {
            Finish();
        }
        public void RefreshView()
        { }
        /// <summary>
        /// Dp values are pixel sizes divided by density. For example, 1080 by 1920 px at density
        /// 2.625 gives about 411.4 by 731.4 dp. The pixel sizes come from the default display and
        /// the density from the activity's resources.
        /// </summary>
        public void GetMetrics()
        {
            Display display = WindowManager.DefaultDisplay;
            DisplayMetrics displaymetrics = new DisplayMetrics();
            display.GetMetrics(displaymetrics);
            activityDensity = this.Resources.DisplayMetrics.Density;
            activityHeightDp = displaymetrics.HeightPixels / activityDensity;
            activityWidthDp = displaymetrics.WidthPixels / activityDensity;
            activityWidthPx = displaymetrics.WidthPixels;
        }
    }
}
