/*
 * Shows the Braintree drop-in payment UI for a picker node named by the launching intent, then
 * sends the resulting nonce and device data on to the node's target URI. OnCreate reads the node
 * and builds a drop-in request with its client token, device data collection and optional 3-D
 * Secure, then starts it for a result. OnActivityResult stores the nonce and device data in the
 * app's form values, fetches the target URI and opens the first returned node in the browser
 * activity. All progress is shown through one ProgressDialog created in OnCreate.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Content.PM;
using Android.Graphics;
using Android.Webkit;
using Android.Preferences;
using Android.Net;

using System.Collections;
using ZXing.Mobile;
using PCL = System.IO;
using Android.Locations;
using Com.Braintreepayments.Api.Dropin;
using static Core.Node.FormControls;

namespace Core
{
    [Activity(Label = "VZero Picker", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden)]
    public class VZeroPickerActivity : Base_ActionBarActivity, ICoreActivity
    {
        /// <summary>
        /// Identifies the drop-in's result in OnActivityResult.
        /// </summary>
        private int REQUEST_CODE = 1003;
        VZeroPicker nodeVZeroPicker;
        string strNodeVZeroPickerID, strTargetUri;
        string strClientToken;
        /// <summary>
        /// Created in OnCreate before any other method uses it; ShowProgress, HideProgress and
        /// OnPause all reuse this one dialog.
        /// </summary>
        ProgressDialog pd = null;

        public CoreApplication app;

        public IDictionary<string, Bitmap> BitmapCache
        {
            get { return null; }
        }

        public bool activityCreated
        {
            get { return _activityCreated; }
            set { _activityCreated = value; }
        }
        public string activityRefTrackingID { get; set; }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            app = (CoreApplication)Application;
            SetContentView(Resource.Layout.base_activity);
            pd = new ProgressDialog(this);

            GetMetrics();

            strNodeVZeroPickerID = Intent.GetStringExtra("NodeVZeroPickerID");

            // If no node has this ID, no drop-in is started and the activity stays open.
            nodeVZeroPicker = (VZeroPicker)NodeStore.NodeWithID(strNodeVZeroPickerID);
            if (nodeVZeroPicker != null)
            {
                strTargetUri = nodeVZeroPicker.TargetUri;
                strClientToken = nodeVZeroPicker.ClientToken;

                // The drop-in is launched only when airplane mode is off; otherwise a toast is
                // shown and the activity finishes.
                if (!Utilities.IsAirplaneModeOn(this)) {
                    // Android Pay is disabled as a payment option inside the drop-in.
                    var dropIn = new DropInRequest()
                            .ClientToken(strClientToken)
                            .DisableAndroidPay();
                            // CollectDeviceData will return an anti-fraud device identification token
                            // that can be passed to our server.
                            dropIn.CollectDeviceData(true);

                    bool perform3DS = false;
                    // 3-D Secure is requested only when the node's tag is exactly "1"; a missing
                    // tag or any other value skips it.
                    if (nodeVZeroPicker.Tags.ContainsKey("Perform3DSVerification") && nodeVZeroPicker.Tags["Perform3DSVerification"] == "1")
                    {
                        perform3DS = true;
                    }

                    if (perform3DS)
                    {
                        // configure three d secure before requesting data
                        string strTotal = nodeVZeroPicker.Total.ToString();
                        // The amount uses the total's default ToString() formatting, with no fixed
                        // number of decimals.
                        dropIn.Amount(strTotal);
                        dropIn.RequestThreeDSecureVerification(true);
                    }
                    
                    // The drop-in's outcome comes back to OnActivityResult under REQUEST_CODE.
                    StartActivityForResult(
                        dropIn.GetIntent(this),
                        REQUEST_CODE
                    );
                } else {
                    ShowToast("Please disable Airplane Mode before continuing");
                    this.Finish();
                }
            }

            app.CurrentActivity = this;
            activityCreated = true;
        }

        /// <summary>
        /// Handles only the drop-in request code: OK continues the payment, Canceled finishes with
        /// a toast, and any other code reads the drop-in error from the intent, logs it and
        /// finishes.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            int iResultCode = (int)resultCode;
            if (requestCode == REQUEST_CODE)
            {
                if (iResultCode == (int)Result.Ok)
                {
                    DropInResult result = (DropInResult)data.GetParcelableExtra(DropInResult.ExtraDropInResult);

                    ShowProgress(app.Localisation.GetStringWithKey("ProcessingTransaction"), false);
                    // The nonce is keyed by the picker node's ID and the device data by a fixed
                    // key, so both are in the form values before the target URI is fetched.
                    app.FormValues[strNodeVZeroPickerID] = result.PaymentMethodNonce.Nonce;
                    app.FormValues["BraintreeDeviceData"] = result.DeviceData;

                    NodeFactory.FetchNodesWithPartUri(this, strTargetUri, async (nodes) =>
                    {
                        // If no nodes come back, the activity stays open with the progress dialog
                        // showing.
                        if (nodes.Count() > 0)
                        {
                            await app.NodeStore.Add(nodes, true, false, false);

                            RunOnUiThread(() =>
                            {
                                var intent = new Intent();
                                intent.SetClass(this, typeof(ABS_Browser_Activity));
                                intent.PutExtra("NodeID", nodes.FirstOrDefault().ID);
                                intent.AddFlags(ActivityFlags.NewTask);
                                StartActivity(intent);
                            });
                            Finish();
                        }
                    }, ex =>
                    {
                        // On a fetch failure the progress dialog is hidden, the exception text is
                        // shown and the activity finishes on the UI thread.
                        HideProgress();
                        ShowToast("Error " + ex.ToString());
                        RunOnUiThread(() => Finish());
                    });
                }    
                else if (resultCode == Result.Canceled) 
                {
                    Finish();
                    ShowToast("Cancelled");
                }
                else {
                    Java.Lang.Exception error = (Java.Lang.Exception)data.GetSerializableExtra(DropInResult.ExtraError);
                    Console.WriteLine(error.ToString());
                    ShowToast("Error "+ error.ToString());
                    Finish();
                }
            }
        }

        #region Pauseable
        private bool _activityIsPaused = false;
        private bool _activityCreated = false;
        protected override void OnPause()
        {
            base.OnPause();
            activityIsPaused = true;

            // The dialog is hidden on pause and is not shown again on resume.
            if (pd.IsShowing)
                pd.Hide();
        }

        protected override void OnResume()
        {
            base.OnResume();
            CoreApplication app = (CoreApplication)Application;
            // Registering again on every resume keeps app.CurrentActivity pointing at the
            // foreground activity.
            app.CurrentActivity = this;
            activityIsPaused = false;

            if (app.AppIdleTimeout != null)
            {
                app.ResetAppIdleCount();
            }
        }

        #endregion

        #region ICoreActivity
        public void ShowDialog(string title, string msg, bool finish = true)
        {
            // No longer used
            base.ShowDialog(title, msg, finish);
        }

        public void ShowToast(string msg)
        {
            RunOnUiThread(() => {
                Toast.MakeText(this, msg, ToastLength.Long).Show();
            });
        }

        public void ShowProgress(string Message)
        {
            ShowProgress(Message, false);
        }

        public void ShowProgress(string Message, string Title)
        {
            ShowProgress(Message, false);
        }

        public void ShowProgress(string Message, string Title, bool IsCancelable)
        {
            ShowProgress(Message, IsCancelable);
        }

        /// <summary>
        /// Every overload ends here and drops Title; IsCancelable controls both back-button and
        /// outside-touch cancelling of the indeterminate dialog.
        /// </summary>
        public void ShowProgress(string Message, bool IsCancelable)
        {
            RunOnUiThread(() => {
                pd.SetMessage(Message);
                pd.Indeterminate = true;
                pd.SetCancelable(IsCancelable);
                pd.SetCanceledOnTouchOutside(IsCancelable);
                pd.Show();
            });
        }

        public void HideProgress()
        {
            RunOnUiThread(() => {
                if (pd.IsShowing)
                    pd.Hide();
            });
        }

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

        public void FinishActivity()
        {
            Finish();
        }

        public void RefreshView()
        {
        }

        /// <summary>
        /// Converts the screen size from pixels to density-independent pixels by dividing by
        /// density, e.g. 720 px at density 2 gives 360 dp.
        /// </summary>
        public void GetMetrics()
        {
            var display = WindowManager.DefaultDisplay;
            var metrics = new Android.Util.DisplayMetrics();
            display.GetMetrics(metrics);
            activityDensity = Resources.DisplayMetrics.Density;
            activityHeightDp = metrics.HeightPixels / activityDensity;
            activityWidthDp = metrics.WidthPixels / activityDensity;
            activityWidthPx = metrics.WidthPixels;
        }

        /// <summary>
        /// Explicit interface implementation that forwards to Activity.GetString.
        /// </summary>
        string ICoreActivity.GetString(int ResId)
        {
            return this.GetString(ResId);
        }
        #endregion
    }
}
