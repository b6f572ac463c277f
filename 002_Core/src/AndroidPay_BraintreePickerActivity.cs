/*
 * Runs an Android Pay checkout, tokenized through Braintree, for the picker node named by the
 * launching intent. OnCreate builds a wallet API client and asks whether the device can pay.
 * OnResult then calls StartAndroidPay, which gets Braintree tokenization parameters so the nested
 * listener can open the masked wallet screen. OnActivityResult turns that masked wallet into a
 * full wallet request with the same cart and passes the full wallet to Braintree, whose nonce
 * reaches OnPaymentMethodNonceCreated. That nonce is stored in the app's form values before the
 * target URI is fetched and the first returned node is opened.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Com.Braintreepayments.Api;
using Com.Braintreepayments.Api.Exceptions;
using Com.Braintreepayments.Api.Interfaces;
using Com.Braintreepayments.Api.Models;
using System;
using System.Collections.Generic;
using System.Linq;

using static Core.Node.FormControls;
using Android.Gms.Wallet;
using Android.Gms.Common.Apis;
using Android.Gms.Common;
using Card.IO;

namespace Core
{
    /// <summary>
    /// Orientation, screen size and keyboard changes don't recreate the activity, so the Google
    /// API client, the cart and the Braintree fragment stay in place while a wallet screen is open.
    /// </summary>
    [Activity(Label = "Android Pay Picker", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden)]
    public class AndroidPay_BraintreePickerActivity : Base_ActionBarActivity, IResultCallback, ICoreActivity, IPaymentMethodNonceCreatedListener, IBraintreeListener
    {
        /// <summary>
        /// Built once in OnCreate, then connected in OnStart and disconnected in OnStop, so it
        /// follows the activity's visible lifetime.
        /// </summary>
        GoogleApiClient androidPayGoogleApiClient;
        AndroidPayPicker nodeAndroidPayPicker;
        /// <summary>
        /// Copied from the picker node in OnCreate; strTotal holds the total already formatted as a
        /// price string for the wallet cart.
        /// </summary>
        string strNodeAndroidPayPickerID, strTargetUri, strProvider, strMerchant, strCurrencyCode, strTotal;
        bool IsSandboxed;
        /// <summary>
        /// These request codes let OnActivityResult tell the masked wallet result (1001, passed to
        /// the tokenization listener) from the full wallet result (1002, passed to LoadFullWallet).
        /// </summary>
        const int MASKED_WALLET_REQUEST_CODE = 1001;
        const int FULL_WALLET_REQUEST_CODE = 1002;
        public CoreApplication app;
        /// <summary>
        /// Built by StartAndroidPay and reused for the full wallet request, so the full wallet is
        /// requested with the same cart the masked wallet was shown with.
        /// </summary>
        public Cart cart;
        /// <summary>
        /// Created from the client token in StartAndroidPay and needed again by AndroidPay.Tokenize
        /// when the full wallet arrives, so it must be set before that result comes back.
        /// </summary>
        public BraintreeFragment braintreeFragment;

        #region ICoreActivity

        /// <summary>
        /// No bitmap cache is kept here, so callers always get null.
        /// </summary>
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
        #endregion

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            app = (CoreApplication)Application;
            SetContentView(Resource.Layout.base_activity);
            strNodeAndroidPayPickerID = Intent.GetStringExtra("NodeAndroidPayPickerID");

            nodeAndroidPayPicker = (AndroidPayPicker)NodeStore.NodeWithID(strNodeAndroidPayPickerID);
            if (nodeAndroidPayPicker != null)
            {
                strTargetUri = nodeAndroidPayPicker.TargetUri;
                strProvider = nodeAndroidPayPicker.Provider;
                strMerchant = nodeAndroidPayPicker.Merchant;
                strCurrencyCode = nodeAndroidPayPicker.CurrencyCode;
                // Formatted with two decimals and invariant culture, so 12.5 becomes "12.50" and a
                // comma-decimal locale still yields a dot, matching the wallet's "0.00" price
                // format.
                strTotal = nodeAndroidPayPicker.Total.ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
                IsSandboxed = nodeAndroidPayPicker.Sandbox;
            }

            // Sandbox nodes use the wallet test environment, and every other node uses production.
            int environment = IsSandboxed ? WalletConstants.EnvironmentSandbox : WalletConstants.EnvironmentProduction;
            androidPayGoogleApiClient = new GoogleApiClient.Builder(this)
                .AddApi(WalletClass.API, new WalletClass.WalletOptions.Builder()
                    .SetEnvironment(environment)
                    .SetTheme(WalletConstants.ThemeLight)
                    .Build())
                .AddConnectionCallbacks(this)
                .AddOnConnectionFailedListener(this)
                .Build();

            // Shown with no cancel option while the readiness check runs; DisplayError and OnPause
            // hide it.
            ShowProgress(app.Localisation.GetStringWithKey("LoadingAndroidPay"), false);
            GetMetrics();

            // The answer arrives in OnResult, since this activity is the IResultCallback.
            WalletClass.Payments.IsReadyToPay(androidPayGoogleApiClient).SetResultCallback(this);

            app.CurrentActivity = this;
            activityCreated = true;
        }


        protected override void OnStart()
        {
            base.OnStart();
            androidPayGoogleApiClient.Connect();
        }

        protected override void OnStop()
        {
            base.OnStop();
            androidPayGoogleApiClient.Disconnect();
        }

        /// <summary>
        /// Handles the IsReadyToPay answer: a successful status with true starts the payment, a
        /// successful status with false offers to get the app, and a failed status shows a general
        /// error.
        /// </summary>
        public void OnResult(Java.Lang.Object raw)
        {
            var result = raw.JavaCast<BooleanResult>();

            if (result.Status.IsSuccess)
            {
                if (result.Value)
                {
                    StartAndroidPay();
                }
                else
                {
                    DisplayError(app.Localisation.GetStringWithKey("AndroidPayNotInstalled"), true);
                }
            }
            else
            {
                DisplayError(app.Localisation.GetStringWithKey("AndroidPayError"));
            }
        }

        /// <summary>
        /// Hides the progress overlay and shows a dialog on the UI thread; either button dismisses
        /// the dialog and finishes the activity, so every error shown here ends the checkout.
        /// </summary>
        public void DisplayError(string strError, bool showGetAndroidPayButton = false)
        {
            RunOnUiThread(() =>
            {
                HideProgress();

                Android.Support.V7.App.AlertDialog.Builder ab = new Android.Support.V7.App.AlertDialog.Builder(this);
                ab.SetTitle(app.Localisation.GetStringWithKey("Information"));
                ab.SetMessage(strError);

                if (showGetAndroidPayButton)
                {
                    ab.SetNegativeButton(app.Localisation.GetStringWithKey("GetAndroidPay"), (sender, e) => {
                        try
                        {
                            // Opens the store app's listing first; if starting that intent throws,
                            // for example when nothing handles the market scheme, the web listing
                            // is opened instead.
                            this.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(@"market://details?id=com.google.android.apps.walletnfcrel")));
                        }
                        catch
                        {
                            this.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(@"https://play.google.com/store/apps/details?id=com.google.android.apps.walletnfcrel")));
                        }
                        (sender as Dialog).Dismiss();
                        Finish();
                    });
                }

                ab.SetPositiveButton(app.Localisation.GetStringWithKey("OK"), (sender, e) => {
                    (sender as Dialog).Dismiss();
                    Finish();
                });

                ab.Show();
            });
        }

        /// <summary>
        /// Builds a single-line cart: one line item named after the picker node and priced at
        /// strTotal, with the cart total set to the same string so it equals the sum of its line
        /// items.
        /// </summary>
        public Cart GenerateCart()
        {
            // https://github.com/android/pay-samples/blob/master/WalletPaymentRequestJavaSample/app/src/main/java/com/google/android/gms/samples/wallet/PaymentRequestActivity.java
            var lineItems = new List<LineItem>();

            lineItems.Add(LineItem.NewBuilder()
                              .SetCurrencyCode(strCurrencyCode)
                              .SetDescription(nodeAndroidPayPicker.Name)
                              .SetTotalPrice(strTotal)
                              .Build()
            );

            // "Total price = sum of all line items. Must be of the format "0.00"."
            // Line Items: https://developers.google.com/pay/api/android/reference/object#LineItem
            string totalPrice = strTotal;
                
            var cart = Cart.NewBuilder()
                               .SetCurrencyCode(strCurrencyCode)
                               .SetTotalPrice(totalPrice)
                               .SetLineItems(lineItems)
                               .Build();
            
            return cart;
        }

        public void StartAndroidPay()
        {
            // Get the nonce and then tokenize it
            // https://developers.google.com/pay/api/android/guides/tutorial#handle-the-response
            if (strProvider.ToLowerInvariant().StartsWith("braintree")) {
                // The provider is split on colons after a case-insensitive "braintree" prefix
                // check; components[1] is the text between the first colon and any second one,
                // e.g. "Braintree:abc" gives the token "abc".
                string[] components = strProvider.Split(':');
                string BraintreeClientToken = components[1];

                // The fragment is bound to this activity, which receives the resulting nonce
                // through IPaymentMethodNonceCreatedListener.
                braintreeFragment = BraintreeFragment.NewInstance(this, BraintreeClientToken);
                // Kept in the field because the full wallet request in OnActivityResult must reuse
                // this cart.
                cart = GenerateCart();
                // The listener gets its own references to the client, request code, cart and
                // merchant data, because a nested class has no access to the activity instance's
                // fields.
                AndroidPay.GetTokenizationParameters(braintreeFragment, new TokenizationParametersListener(androidPayGoogleApiClient, MASKED_WALLET_REQUEST_CODE, cart, strCurrencyCode, strMerchant));
            } else {
                // Providers other than Braintree only show a toast and leave the activity open
                // with the progress overlay.
                ShowToast("Not implemented: "+strProvider);
            }
        }

        /// <summary>
        /// Routes results by request code: the masked wallet step feeds the full wallet step, and
        /// the full wallet step feeds Braintree tokenization.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == MASKED_WALLET_REQUEST_CODE)
            {
                if (resultCode == Result.Ok)
                {
                    ShowProgress(app.Localisation.GetStringWithKey("ProcessingAndroidPayWallet"), false);

                    // The masked wallet supplies the Google and merchant transaction IDs that tie
                    // the full wallet request to the same purchase.
                    var maskedWallet = data.GetParcelableExtra(WalletConstants.ExtraMaskedWallet).JavaCast<MaskedWallet>();
                    var googleTransactionId = maskedWallet.GoogleTransactionId;
                    var merchantTransactionId = maskedWallet.MerchantTransactionId;

                    var fullWalletRequest = FullWalletRequest.NewBuilder()
                                                             .SetGoogleTransactionId(googleTransactionId)
                                                             .SetMerchantTransactionId(merchantTransactionId)
                                                             .SetCart(cart)
                                                             .Build();

                    // The full wallet comes back to this method under FULL_WALLET_REQUEST_CODE.
                    WalletClass.Payments.LoadFullWallet(
                        androidPayGoogleApiClient,
                        fullWalletRequest,
                        FULL_WALLET_REQUEST_CODE
                    );
                }
                else if (resultCode == Result.Canceled)
                {
                    Finish();
                    ShowToast("Cancelled");
                }
            }
            if (requestCode == FULL_WALLET_REQUEST_CODE)
            {
                if (resultCode == Result.Ok)
                {
                    var fullWallet = data.GetParcelableExtra(WalletConstants.ExtraFullWallet).JavaCast<FullWallet>();

                    // Braintree converts the full wallet into a payment method nonce and reports
                    // it to OnPaymentMethodNonceCreated.
                    AndroidPay.Tokenize(braintreeFragment, fullWallet);
                }
                else if (resultCode == Result.Canceled)
                {
                    Finish();
                    ShowToast("Cancelled");
                }
            }
            // Checked after both request-code branches, so a result code of 1 from any request
            // finishes the activity even when no branch above handled it.
            if ((int)resultCode == 1)
            {
                Finish();
            }
        }

        /// <summary>
        /// Called by Braintree with the tokenized payment; the nonce is stored in app.FormValues
        /// under the picker node's ID before the target URI is fetched.
        /// </summary>
        public void OnPaymentMethodNonceCreated(PaymentMethodNonce paymentMethodNonce)
        {
            ShowProgress(app.Localisation.GetStringWithKey("ProcessingAndroidPayTransaction"), false);
            app.FormValues[strNodeAndroidPayPickerID] = paymentMethodNonce.Nonce;

            NodeFactory.FetchNodesWithPartUri(this, strTargetUri, async (nodes) =>
            {
                // If no nodes come back, the activity stays open with the progress overlay
                // shown.
                if (nodes.Count() > 0)
                {
                    // The fetched nodes go into the store before the browser activity is launched
                    // with the first node's ID.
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
                // A failed fetch shows the general error dialog, whose buttons finish the
                // activity.
                DisplayError(app.Localisation.GetStringWithKey("AndroidPayError"));
            });
        }

        /// <summary>
        /// Receives Braintree's tokenization parameters and allowed card networks and uses them to
        /// open the masked wallet screen; it derives from Java.Lang.Object so it can be passed to
        /// Braintree's Java side as a callback.
        /// </summary>
        public class TokenizationParametersListener : Java.Lang.Object, ITokenizationParametersListener
        {
            GoogleApiClient androidPayGoogleApiClient;
            int maskedWalletRequestCode;
            Cart cart;
            string strCurrencyCode;
            string strMerchant;

            public TokenizationParametersListener(GoogleApiClient androidPayGoogleApiClient, int maskedWalletRequestCode, Cart cart, string strCurrencyCode, string strMerchant)
            {
                this.androidPayGoogleApiClient = androidPayGoogleApiClient;
                this.maskedWalletRequestCode = maskedWalletRequestCode;
                this.cart = cart;
                this.strCurrencyCode = strCurrencyCode;
                this.strMerchant = strMerchant;
            }

            public void OnResult(PaymentMethodTokenizationParameters parameters, ICollection<Java.Lang.Integer> allowedCardNetworks)
            {
                // The estimated total is the cart's own total, so the masked wallet and the later
                // full wallet request carry the same amount.
                MaskedWalletRequest request = MaskedWalletRequest.NewBuilder()
                    .SetPaymentMethodTokenizationParameters(parameters)
                    .AddAllowedCardNetworks(allowedCardNetworks)
                    .SetMerchantName(strMerchant)
                    .SetCurrencyCode(strCurrencyCode)
                    .SetEstimatedTotalPrice(cart.TotalPrice)
                    .SetCart(cart)
                    .Build();

                // The masked wallet result returns to the activity's OnActivityResult under the
                // request code passed in.
                WalletClass.Payments.LoadMaskedWallet(androidPayGoogleApiClient, request, maskedWalletRequestCode);
            }
        }

        #region Pauseable
        private bool _activityIsPaused = false;
        private bool _activityCreated = false;
        /// <summary>
        /// Hiding the overlay here means it is not shown again when the activity resumes.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            activityIsPaused = true;

            HideProgress();
        }

        protected override void OnResume()
        {
            base.OnResume();
            CoreApplication app = (CoreApplication)Application;
            // Registering again on every resume keeps app.CurrentActivity pointing at the
            // foreground activity.
            app.CurrentActivity = this;
            activityIsPaused = false;

            // The idle count is reset only when an idle timeout is configured.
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

        /// <summary>
        /// Title is dropped by every overload; all of them end in ShowProgress(string, bool).
        /// </summary>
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
        /// Shows the base_activity blocking overlay on the UI thread, and IsCancelable has no
        /// effect here. Nothing happens if the activity is finishing or either view is missing, and
        /// a null or empty message leaves the label as it was.
        /// </summary>
        public void ShowProgress(string Message, bool IsCancelable)
        {
            RunOnUiThread(() =>
            {
                if (!this.IsFinishing)
                {
                    var frameLayout = FindViewById<FrameLayout>(Resource.Id.blockingProgressIndicator);
                    var textView = FindViewById<TextView>(Resource.Id.blockingProgressIndicatorLabel);

                    if (frameLayout != null && textView != null)
                    {
                        if (Message != null && Message.Length > 0)
                        {
                            textView.Text = Message;
                            textView.Visibility = ViewStates.Visible;
                        }

                        frameLayout.Visibility = ViewStates.Visible;
                    }
                }
            });
        }

        /// <summary>
        /// Hides both the overlay and its label, doing nothing when the activity is finishing or
        /// the views are missing.
        /// </summary>
        public void HideProgress()
        {
            RunOnUiThread(() =>
            {
                if (!this.IsFinishing)
                {
                    var frameLayout = FindViewById<FrameLayout>(Resource.Id.blockingProgressIndicator);
                    var textView = FindViewById<TextView>(Resource.Id.blockingProgressIndicatorLabel);

                    if (frameLayout != null && textView != null)
                    {
                        textView.Visibility = ViewStates.Gone;
                        frameLayout.Visibility = ViewStates.Gone;
                    }
                }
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
        /// density, e.g. 1080 px wide at density 2.625 gives about 411 dp.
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
