/*
 * Runs an Android Pay checkout screen that pre-authorises a payment through the Creditcall gateway
 * and then opens the page that results. OnCreate loads the picker node named in the intent and
 * copies its amount, currency, credentials and server address into fields. For creditcall
 * providers it then starts a wallet readiness check, whose answer arrives in OnResult. A ready
 * wallet gets a buy button whose masked wallet request carries a public key fetched from the
 * gateway. The masked wallet and then the full wallet come back through OnActivityResult, and the
 * full wallet's token drives a background pre-authorisation. Fields such as terminalID,
 * transactionKey, mPublicKey, mToken and strTotal carry state from one step to the next.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Media;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Widget;
using Android.Gms.Common;
using Android.Gms.Common.Apis;

using Android.Gms.Wallet;
using Android.Gms.Wallet.Fragment;

using Com.Creditcall;

using Request = Com.Creditcall.Request;
using Response = Com.Creditcall.Response;

namespace Core
{
    /// <summary>
    /// Listing orientation, screen size and keyboard changes means rotating the device does not
    /// recreate the activity, so the wallet client, fragment and in-flight background tasks keep
    /// their fields.
    /// </summary>
    [Activity(Label = "Pay with Android Pay", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.KeyboardHidden)]
    public class AndroidPay_CreditcallPickerActivity : Base_ActionBarActivity, ICoreActivity, IResultCallback
    {
        /// <summary>
        /// Holds a WalletConstants environment value; it stays 0 until OnCreate picks test or
        /// production from the node's Sandbox flag.
        /// </summary>
        private int environment = 0;

        private GoogleApiClient androidPayGoogleApiClient;

        private Node.FormControls.AndroidPayPicker nodeAndroidPayPicker;

        /// <summary>
        /// Set from the "NodeAndroidPayPickerID" intent extra and used to look the picker node up
        /// in NodeStore.
        /// </summary>
        private string strNodeAndroidPayPickerID;

        private string strTargetUri;
        private string strProvider;
        private string strMerchant;
        private string strCurrencyCode;
        private string strTotal;
        private string strItemCount;
        /// <summary>
        /// Read from the node's "CreditcallSDKServerUri" tag; every gateway request in this class
        /// is sent to this address.
        /// </summary>
        private string strCreditcallSDKServerUri;
        private bool IsSandboxed;
        /// <summary>
        /// terminalID and transactionKey come from the provider string parsed in OnCreate and are
        /// sent with every gateway request.
        /// </summary>
        private string terminalID;
        private string transactionKey;
        /// <summary>
        /// mPublicKey is filled from the gateway query in GetMaskedWalletRequest, and mToken from
        /// the full wallet in ProcessPaymentMethodToken; both travel as extended properties on the
        /// payment requests.
        /// </summary>
        private string mPublicKey;
        private string mToken;

        /// <summary>
        /// The wallet fragment reports its masked wallet result to OnActivityResult under this
        /// request code.
        /// </summary>
        private const int REQUEST_CODE_MASKED_WALLET = 1001;

        /// <summary>
        /// Kept between the masked wallet result and LoadFullWallet, which needs its Google
        /// transaction id.
        /// </summary>
        private MaskedWallet mMaskedWallet;
        private SupportWalletFragment mWalletFragment;

        private ViewGroup mainLayout;
        private TextView textDebug;

        private const String TAG = "AndroidPay_CreditcallPickerActivity";

        /// <summary>
        /// LoadFullWallet uses this request code, so the full wallet also comes back through
        /// OnActivityResult.
        /// </summary>
        public const int REQUEST_CODE_RESOLVE_LOAD_FULL_WALLET = 1004;
        
        public CoreApplication app;

        /// <summary>
        /// Meets the interface with no cache, so callers always receive null.
        /// </summary>
        public System.Collections.Generic.IDictionary<string, Bitmap> BitmapCache => null;

        /// <summary>
        /// Set true in OnPause and false in OnResume.
        /// </summary>
        private bool _activityIsPaused = false;
        private bool _activityCreated = false;
        
        /// <summary>
        /// Set true only on the creditcall provider path in OnCreate, just before wallet
        /// initialisation.
        /// </summary>
        public bool activityCreated
        {
            get => _activityCreated;
            set => _activityCreated = value;
        }

        public String activityRefTrackingID { get; set; }

        /// <summary>
        /// Builds the screen from the picker node and, for creditcall providers, starts the wallet
        /// flow. If the node lookup returns null, only the toolbar and the debug line are set up.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            app = (CoreApplication)this.Application;

            SetTheme(Resource.Style.Theme_Black_NoTitleBar);

            SetContentView(Resource.Layout.Activity_AndroidPay_CreditcallPicker);

            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayShowTitleEnabled(false);

            var toolbar_color = Android.Graphics.Color.ParseColor("#C8C7C7");
            SupportActionBar.SetBackgroundDrawable(new ColorDrawable(toolbar_color));

            // The caller must pass the node ID in this extra; without it the lookup below finds no
            // node and the rest of setup is skipped.
            strNodeAndroidPayPickerID = this.Intent.GetStringExtra("NodeAndroidPayPickerID");

            nodeAndroidPayPicker = (Node.FormControls.AndroidPayPicker)NodeStore.NodeWithID(strNodeAndroidPayPickerID);
            
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);

            textDebug = (TextView)FindViewById(Resource.Id.txtDebug);
            textDebug.Append("Android Pay Example\n\n");

            if (nodeAndroidPayPicker != null)
            {
                strTargetUri = nodeAndroidPayPicker.TargetUri;
                strProvider = nodeAndroidPayPicker.Provider;
                strMerchant = nodeAndroidPayPicker.Merchant;
                strCurrencyCode = nodeAndroidPayPicker.CurrencyCode;
                // The gateway and wallet requests take the total in minor units: 12.5 becomes "1250".
                strTotal = ((long)Math.Round(nodeAndroidPayPicker.Total * 100)).ToString(CultureInfo.InvariantCulture);
                IsSandboxed = nodeAndroidPayPicker.Sandbox;

                // ItemCount and CreditcallSDKServerUri are optional tags; when either is missing
                // its field stays null.
                if (nodeAndroidPayPicker.HasTags())
                {
                    if (nodeAndroidPayPicker.Tags.ContainsKey("ItemCount"))
                    {
                        strItemCount = nodeAndroidPayPicker.Tags["ItemCount"];
                    }
                    if (nodeAndroidPayPicker.Tags.ContainsKey("CreditcallSDKServerUri"))
                    {
                        strCreditcallSDKServerUri = nodeAndroidPayPicker.Tags["CreditcallSDKServerUri"];
                    }
                }

                // This one value feeds both the wallet options and the fragment options, so the
                // Sandbox flag switches the whole wallet flow between test and production.
                environment = IsSandboxed ? WalletConstants.EnvironmentTest : WalletConstants.EnvironmentProduction;

                // The provider must have the form "creditcall...:<terminal>|<key>"; for
                // "creditcall:T1|K1" this gives terminalID "T1" and transactionKey "K1". A string
                // without ':' or '|' makes the indexing throw.
                if (strProvider.ToLowerInvariant().StartsWith("creditcall"))
                {
                    var providerArray = strProvider.Split(':');
                    var aReferenceString = providerArray[1];
                    var aReferenceArray = aReferenceString.Split('|');
                    terminalID = aReferenceArray[0];
                    transactionKey = aReferenceArray[1];

                    GetMetrics();

                    // Registering this activity with the application before the wallet client
                    // starts lets app-level code find the current screen.
                    app.CurrentActivity = this;
                    activityCreated = true;

                    // Providers that do not start with "creditcall" skip this call, so they get
                    // the static summary below and no buy button.
                    InitialiseAndroidPay();
                }

                // The empty catch keeps the screen up if a view or the font lookup fails; the
                // summary text is then only partly filled.
                try
                {
                    TextView pickerMessageTextView = FindViewById<TextView>(Resource.Id.pickerMessage);
                    TextView androidPayPickerMessageTextView = (TextView)FindViewById(Resource.Id.androidPayPickerMessage);
                    TextView checkPaymentTotalItems = (TextView)FindViewById(Resource.Id.checkPaymentTotalItems);
                    TextView checkPaymentTotalValue = (TextView)FindViewById(Resource.Id.checkPaymentTotalValue);

                    // "1" gives "1 item", while "3" gives "3 items"; a null count gives " items",
                    // because null never equals "1".
                    checkPaymentTotalItems.Text = strItemCount + " item";
                    checkPaymentTotalItems.Text += ((strItemCount != "1") ? "s" : "");
                    // Formats the node's decimal total, not the minor-unit string: 12.5 displays
                    // as "£12.50".
                    checkPaymentTotalValue.Text = "£" + nodeAndroidPayPicker.Total.ToString("F2", CultureInfo.InvariantCulture);
                    androidPayPickerMessageTextView.Text = "Tap the 'Buy with Android Pay' button using your Android Pay wallet, or go back to pay using another method.";

                    // The custom font is optional; when it isn't found the views keep their layout
                    // typefaces.
                    Typeface font = app.GetTypeFace(this, "HelveticaNeue.ttf");
                    if (font != null)
                    {
                        pickerMessageTextView.SetTypeface(font, TypefaceStyle.Normal);
                        androidPayPickerMessageTextView.SetTypeface(font, TypefaceStyle.Bold);
                        checkPaymentTotalItems.SetTypeface(font, TypefaceStyle.Normal);
                        checkPaymentTotalValue.SetTypeface(font, TypefaceStyle.Normal);
                    }

                    pickerMessageTextView.Visibility = ViewStates.Visible;
                    pickerMessageTextView.SetTextColor(Android.Graphics.Color.Black);
                    pickerMessageTextView.Text = "Pay with Android Pay";
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Makes the toolbar's up arrow act exactly like the back button; returning true marks the
        /// navigation as handled.
        /// </summary>
        public override bool OnSupportNavigateUp()
        {
            OnBackPressed();
            return true;
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
        }

        /// <summary>
        /// Builds a wallet client for the chosen environment and asks whether the user can pay with
        /// Mastercard, Visa, Amex or Discover. The answer arrives asynchronously in OnResult,
        /// because this activity is the result callback.
        /// </summary>
        private void InitialiseAndroidPay()
        {

            WalletClass.WalletOptions walletOptions = new WalletClass.WalletOptions.Builder().SetEnvironment(environment).Build();

            // EnableAutoManage ties connect and disconnect to this activity's lifecycle and
            // registers it as the connection-failure listener, which is why OnConnectionFailed
            // lives here.
            mGoogleApiClient = new GoogleApiClient.Builder(this).AddApi(WalletClass.API, walletOptions).EnableAutoManage(this, this).Build();

            IsReadyToPayRequest readyToPayRequest = IsReadyToPayRequest.NewBuilder()
                .AddAllowedCardNetwork(WalletConstants.CardNetworkMastercard)
                .AddAllowedCardNetwork(WalletConstants.CardNetworkVisa)
                .AddAllowedCardNetwork(WalletConstants.CardNetworkAmex)
                .AddAllowedCardNetwork(WalletConstants.CardNetworkDiscover)
                .Build();

            WalletClass.Payments.IsReadyToPay(mGoogleApiClient, readyToPayRequest).SetResultCallback(this);


        }

        /// <summary>
        /// Sends a pre-authorisation to the gateway on a worker thread, using the amount in minor
        /// units plus the wallet public key and token. An approved result must carry both a card
        /// hash and a card reference. These are added to the target URI, which is then fetched and
        /// opened.
        /// </summary>
        private void AuthorisePaymentProcessing()
        {
            // The progress overlay is marked non-cancelable and stays up until a result, error or
            // dialog hides it.
            ShowProgress(app.Localisation.GetStringWithKey("ProcessingAndroidPayTransaction"), false);

            // ProcessRequest blocks on the network, so it runs off the UI thread; every view
            // change from inside this task goes through RunOnUiThread or the Utils helper.
            Task.Run(() =>
            {

                Com.Creditcall.Request req = new Com.Creditcall.Request();
                req.SoftwareName = "SoftwareName";
                req.SoftwareVersion = "SoftwareVersion";
                req.TerminalID = terminalID;
                req.TransactionKey = transactionKey;
                req.RequestType = RequestType.PreAuth;
                req.Amount = strTotal;

                List<ExtendedProperty> aList = new List<ExtendedProperty>();
                aList.Add(new ExtendedProperty("digital-wallet", "androidpay"));
                aList.Add(new ExtendedProperty("androidpay-publickey", mPublicKey));
                aList.Add(new ExtendedProperty("androidpay-token", mToken));

                req.ExtendedProperties = aList;

                // The request text goes to the debug view before sending, and the response text
                // afterwards, so the view records both sides of the exchange.
                Utils.appendTextFromBackgroundThread(this, textDebug, req.ToString());

                Client aClient = new Client();
                aClient.Request = req;

                try
                {
                    // Each gateway exception type ends the attempt after logging its stack trace,
                    // hiding the progress overlay and showing the error.
                    aClient.AddServerURL(strCreditcallSDKServerUri, 45000);
                    // The Client holds the response after this returns, so reading
                    // aClient.Response below is only reached on success.
                    aClient.ProcessRequest();
                }
                catch (CardEaseXMLCommunicationException ex)
                {
                    Utils.appendTextFromBackgroundThread(this, textDebug, ex.StackTrace);
                    DisplayError(app.Localisation.GetStringWithKey("ErrorOccurred"));
                    return;
                }
                catch (CardEaseXMLRequestException rex)
                {
                    Utils.appendTextFromBackgroundThread(this, textDebug, rex.StackTrace);
                    DisplayError(app.Localisation.GetStringWithKey("ErrorOccurred"));
                    return;
                }
                catch (CardEaseXMLResponseException resEx)
                {
                    Utils.appendTextFromBackgroundThread(this, textDebug, resEx.StackTrace);
                    DisplayError(app.Localisation.GetStringWithKey("ErrorOccurred"));
                    return;
                }

                Response aResponse = aClient.Response;
                // Writes the minor-unit total and the full response text to the console before the
                // debug view gets the same text.
                System.Console.WriteLine(strTotal + aResponse.ToString());
                Utils.appendTextFromBackgroundThread(this, textDebug, aResponse.ToString());

                // Only an approved result moves forward; any other result code is logged to the
                // debug view and shown as an error.
                if (aResponse.ResultCode == ResultCode.Approved)
                {
                    var cardReference = aResponse.CardReference;
                    var cardHash = aResponse.CardHash;

                    if (!String.IsNullOrEmpty(cardReference) && !String.IsNullOrEmpty(cardHash))
                    {
                        // For a target whose query holds bucketID=42, the form key becomes
                        // "42_AndroidPayToken". With no bucketID, Get returns null and the key is
                        // just "_AndroidPayToken".
                        System.Uri uri = new System.Uri(strTargetUri);
                        string bucketID = System.Web.HttpUtility.ParseQueryString(uri.Query).Get("bucketID");
                        string a_strFormKey = bucketID + "_AndroidPayToken";

                        // The target URI is appended with "&" and so must already contain a query
                        // string. The value has the form "creditcall:<hash>|<reference>", escaped
                        // for the query (the base64 hash may hold '+' and '/').
                        strTargetUri = strTargetUri + "&" + a_strFormKey + "=" + System.Uri.EscapeDataString("creditcall:" + cardHash + "|" + cardReference);

                        // The nodes are fetched from the extended URI, so the server receives the
                        // card hash and reference through the query string.
                        NodeFactory.FetchNodesWithPartUri(
                            this,
                            strTargetUri,
                            async (nodes) =>
                            {
                                // The nodes are stored before the browser activity starts, so the
                                // new activity can look the first node up by the ID passed in its
                                // intent.
                                if (nodes.Count() > 0)
                                {
                                    HideProgress();
                                    await app.NodeStore.Add(nodes, true, false, false, true);
                                    RunOnUiThread(() =>
                                    {
                                        Intent aIntent = new Intent();
                                        aIntent.SetClass(this, typeof(ABS_Browser_Activity));
                                        aIntent.PutExtra("NodeID", nodes.FirstOrDefault().ID);
                                        // NewTask lets the browser start as its own task while
                                        // this activity finishes.
                                        aIntent.AddFlags(ActivityFlags.NewTask);
                                        StartActivity(aIntent);
                                    });
                                }

                                // Finish runs whether or not any nodes came back; an empty result
                                // closes the screen and shows nothing else.
                                this.Finish();
                            },
                            (ex) =>
                            {
                                // A fetch error hides the overlay, closes this screen and shows a
                                // toast; ShowToast posts the toast to the UI thread.
                                HideProgress();
                                this.Finish();
                                ShowToast(app.Localisation.GetStringWithKey("ErrorOccurred"));
                            });

                    }
                    else
                    {
                        // The overlay is hidden here, and the dialog is told not to finish, so the
                        // user stays on this screen.
                        HideProgress();
                        RunOnUiThread(() =>
                        {
                            ShowDialog("There was a problem", "Creditcall Card Hash or Card Reference were not generated", false);
                        });
                    }
                }
                else
                {
                    // Any result code other than Approved ends here with the generic error dialog,
                    // which closes the activity when dismissed.
                    DisplayError(app.Localisation.GetStringWithKey("ErrorOccurred"));
                }
            });
        }

        /// <summary>
        /// Sends a confirmation for an earlier transaction, named by its CardEase reference, with
        /// the same amount and wallet properties. Unlike AuthorisePaymentProcessing, failures are
        /// only written to the debug view; no dialog appears and the progress overlay is left
        /// alone.
        /// </summary>
        private void ConfirmPaymentProcessing(string cardEaseReference)
        {
            Task.Run(() =>
            {

                Com.Creditcall.Request req = new Com.Creditcall.Request();
                req.SoftwareName = "SoftwareName";
                req.SoftwareVersion = "SoftwareVersion";
                req.TerminalID = terminalID;
                req.TransactionKey = transactionKey;
                req.CardEaseReference = cardEaseReference;
                req.RequestType = RequestType.Conf;
                req.Amount = strTotal;

                List<ExtendedProperty> aList = new List<ExtendedProperty>();
                aList.Add(new ExtendedProperty("digital-wallet", "androidpay"));
                aList.Add(new ExtendedProperty("androidpay-publickey", mPublicKey));
                aList.Add(new ExtendedProperty("androidpay-token", mToken));

                req.ExtendedProperties = aList;

                Utils.appendTextFromBackgroundThread(this, textDebug, req.ToString());

                Client aClient = new Client();
                aClient.Request = req;

                try
                {
                    aClient.AddServerURL(strCreditcallSDKServerUri, 45000);
                    aClient.ProcessRequest();
                }
                catch (CardEaseXMLCommunicationException ex)
                {
                    Utils.appendTextFromBackgroundThread(this, textDebug, ex.StackTrace);
                    return;
                }
                catch (CardEaseXMLRequestException rex)
                {
                    Utils.appendTextFromBackgroundThread(this, textDebug, rex.StackTrace);
                    return;
                }
                catch (CardEaseXMLResponseException resEx)
                {
                    Utils.appendTextFromBackgroundThread(this, textDebug, resEx.StackTrace);
                    return;
                }

                Response aResponse = aClient.Response;
                System.Console.WriteLine(strTotal + aResponse.ToString());
                Utils.appendTextFromBackgroundThread(this, textDebug, aResponse.ToString());

                if (aResponse.ResultCode == ResultCode.Approved)
                {
                    System.Console.WriteLine();
                }
                else
                {
                    System.Console.WriteLine();
                }
            });
        }

        /// <summary>
        /// Routes wallet results by request code: the masked wallet first, then the full wallet.
        /// Cancelled results do nothing, and other result codes go to HandleError.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Stays -1 when no data comes back or the extra is missing, so HandleError then
            // reports -1.
            int errorCode = -1;

            if (data != null)
            {
                errorCode = data.GetIntExtra(WalletConstants.ExtraErrorCode, -1);
            }

            switch (requestCode)
            {
                case REQUEST_CODE_MASKED_WALLET:
                    switch (resultCode)
                    {
                        case Result.Ok:
                            if (data != null)
                            {
                                // The "as" cast yields null when the extra isn't a MaskedWallet;
                                // LoadFullWallet reads this field straight away.
                                mMaskedWallet = data.GetParcelableExtra(WalletConstants.ExtraMaskedWallet) as MaskedWallet;

                                LoadFullWallet();
                            }
                            break;
                        case Result.Canceled:
                            break;
                        default:
                            HandleError(errorCode);
                            break;
                    }
                    break;
                case REQUEST_CODE_RESOLVE_LOAD_FULL_WALLET:
                    switch (resultCode)
                    {
                        case Result.Ok:
                            // A full wallet moves on to the token step. If only a masked wallet
                            // comes back, it replaces the stored one and no further call is made.
                            if (data != null && data.HasExtra(WalletConstants.ExtraFullWallet))
                            {
                                FullWallet fullWallet = (FullWallet)data.GetParcelableExtra(WalletConstants.ExtraFullWallet);
                                ProcessPaymentMethodToken(fullWallet);
                            }
                            else
                            {
                                if (data != null && data.HasExtra(WalletConstants.ExtraMaskedWallet))
                                {
                                    mMaskedWallet = data.GetParcelableExtra(WalletConstants.ExtraMaskedWallet) as MaskedWallet;
                                }
                            }
                            break;
                        case Result.Canceled:
                            break;
                        default:
                            HandleError(errorCode);
                            break;

                    }
                    break;
                // Request code 1 is handled as an error by code, with no check of resultCode.
                case 1:
                    HandleError(errorCode);
                    break;
                default:
                    base.OnActivityResult(requestCode, resultCode, data);
                    break;
            }
        }

        /// <summary>
        /// Shows the buy button by putting a wallet fragment into its layout slot. The fragment is
        /// initialised with the masked wallet request, so pressing the button starts the masked
        /// wallet step under REQUEST_CODE_MASKED_WALLET.
        /// </summary>
        private void CreateAndAddWalletFragment()
        {
            // Setup Android Pay Widget
            WalletFragmentStyle walletFragmentStyle = new WalletFragmentStyle()
                .SetBuyButtonText(BuyButtonText.BuyWith)
                .SetBuyButtonAppearance(BuyButtonAppearance.AndroidPayDark)
                .SetBuyButtonWidth(Dimension.MatchParent);

            WalletFragmentOptions walletFragmentOptions =
                WalletFragmentOptions.NewBuilder()
                            .SetEnvironment(environment)
                            .SetFragmentStyle(walletFragmentStyle)
                            .SetTheme(WalletConstants.ThemeLight)
                            .SetMode(WalletFragmentMode.BuyButton).Build();

            mWalletFragment = SupportWalletFragment.NewInstance(walletFragmentOptions);

            // Building the masked wallet request here triggers the blocking gateway query for the
            // public key before the button is added.
            WalletFragmentInitParams.Builder startParamsBuilder = WalletFragmentInitParams.NewBuilder()
                    .SetMaskedWalletRequest(GetMaskedWalletRequest())
                    .SetMaskedWalletRequestCode(REQUEST_CODE_MASKED_WALLET);
            mWalletFragment.Initialize(startParamsBuilder.Build());

            // Moves the debug text down 240 px to make room for the button;
            // ProcessPaymentMethodToken sets it back to 0.
            textDebug.SetPadding(0, 240, 0, 0);

            // Replace drops any fragment already in the container, so calling this again swaps the
            // button instead of stacking a second one.
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.layout_androidPayWalletFragment, mWalletFragment).Commit();

        }

        private MaskedWalletRequest GetMaskedWalletRequest()
        {

            // This makes a blocking network call to the gateway and is reached from the readiness
            // callback. A failure returns null, which leaves the public key unset.
            IEnumerable<ExtendedProperty> properties = GetAndroidPayPublicKeyExtendedProperties();
            // The null fallback turns a failed query into an empty loop. The first property named
            // androidpay-publickey wins, compared without regard to case.
            foreach (ExtendedProperty prop in properties ?? new List<ExtendedProperty>())
            {
                if (prop.Name.Equals("androidpay-publickey", StringComparison.OrdinalIgnoreCase))
                {
                    mPublicKey = prop.Value;
                    break;
                }
            }

            // The key found above, which may be null, is handed to the wallet as the "publicKey"
            // tokenization parameter.
            PaymentMethodTokenizationParameters paymentMethodTokenizationParameters =
               PaymentMethodTokenizationParameters.NewBuilder().SetPaymentMethodTokenizationType(2) // PAYMENT_GATEWAY = 1, NETWORK_TOKEN = 2
                   .AddParameter("publicKey", mPublicKey)
                   .Build();

            // The same currency and minor-unit total are used here as the estimate and again in
            // CreateFullWalletRequest as the cart total.
            return MaskedWalletRequest.NewBuilder().SetCurrencyCode(strCurrencyCode).SetEstimatedTotalPrice(strTotal).SetPaymentMethodTokenizationParameters(paymentMethodTokenizationParameters).Build();
        }

        /// <summary>
        /// Asks the gateway for its Android Pay public key with a Query request that carries no
        /// amount. It returns the response's extended properties, or null on any of the three
        /// gateway exception types.
        /// </summary>
        private IEnumerable<ExtendedProperty> GetAndroidPayPublicKeyExtendedProperties()
        {

            Com.Creditcall.Request req = new Com.Creditcall.Request();
            req.SoftwareName = "SoftwareName";
            req.SoftwareVersion = "SoftwareVersion";
            req.TerminalID = terminalID;
            req.TransactionKey = transactionKey;
            req.RequestType = RequestType.Query;
            req.SubType = "androidpay-public-key";

            // The helper posts to the UI thread, so it works here whether this method runs on the
            // UI thread or a worker thread.
            Utils.appendTextFromBackgroundThread(this, textDebug, req.ToString());

            Client aClient = new Client();
            aClient.Request = req;

            try
            {
                aClient.AddServerURL(strCreditcallSDKServerUri, 45000);
                aClient.ProcessRequest();
            }
            catch (CardEaseXMLCommunicationException ex)
            {
                Utils.appendTextFromBackgroundThread(this, textDebug, ex.StackTrace);
                return null;
            }
            catch (CardEaseXMLRequestException rex)
            {
                Utils.appendTextFromBackgroundThread(this, textDebug, rex.StackTrace);
                return null;
            }
            catch (CardEaseXMLResponseException resEx)
            {
                Utils.appendTextFromBackgroundThread(this, textDebug, resEx.StackTrace);
                return null;
            }

            Response response = aClient.Response;

            Utils.appendTextFromBackgroundThread(this, textDebug, response.ToString());

            return response.ExtendedProperties;
        }

        /// <summary>
        /// Needs mMaskedWallet from the masked wallet result; the full wallet then arrives in
        /// OnActivityResult under REQUEST_CODE_RESOLVE_LOAD_FULL_WALLET.
        /// </summary>
        private void LoadFullWallet()
        {
            FullWalletRequest fullWalletRequest = CreateFullWalletRequest(mMaskedWallet.GoogleTransactionId, strCurrencyCode, strTotal);

            WalletClass.Payments.LoadFullWallet(mGoogleApiClient, fullWalletRequest, REQUEST_CODE_RESOLVE_LOAD_FULL_WALLET);
        }

        /// <summary>
        /// Static, so it depends only on its arguments: the transaction id ties the full wallet to
        /// the earlier masked wallet, and the cart carries the final currency and total.
        /// </summary>
        private static FullWalletRequest CreateFullWalletRequest(string googleTransactionId, string strCurrencyCode, string strTotal)
        {
            FullWalletRequest fullWalletRequest = FullWalletRequest.NewBuilder().SetGoogleTransactionId(googleTransactionId)
                    .SetCart(Cart.NewBuilder().SetCurrencyCode(strCurrencyCode).SetTotalPrice(strTotal)
                            .Build())
                    .Build();

            return fullWalletRequest;
        }

        /// <summary>
        /// Stores the token for the gateway requests, hides the wallet layout, resets the debug
        /// padding, and starts authorisation. When the token is null, the only effect is a debug
        /// log entry.
        /// </summary>
        private void ProcessPaymentMethodToken(FullWallet fullWallet)
        {
            PaymentMethodToken paymentMethodToken = fullWallet.PaymentMethodToken;
            if (paymentMethodToken != null)
            {
                mToken = paymentMethodToken.Token;

                FindViewById(Resource.Id.parentLayout).Visibility = ViewStates.Gone;

                textDebug.SetPadding(0, 0, 0, 0);

                // Authorisation runs in a background task, so the log line below is written as
                // soon as that task has been started.
                AuthorisePaymentProcessing();

                Android.Util.Log.Debug(TAG, "PaymentMethodToken: received");
            }
            else
            {
                Android.Util.Log.Debug(TAG, "PaymentMethodToken: Error");
            }
        }

        /// <summary>
        /// The spending-limit code gets its own message; every other code, including -1, gets the
        /// generic unavailable message with the code appended.
        /// </summary>
        protected void HandleError(int errorCode)
        {
            switch (errorCode)
            {
                case WalletConstants.ErrorCodeSpendingLimitExceeded:
                    Toast.MakeText(this, "Error code: " + errorCode + ". You have exceeded your spending limit", ToastLength.Long).Show();
                    break;
                default:
                    String errorMessage = "Google Wallet is unavailable\nError code: " + errorCode;
                    Toast.MakeText(this, errorMessage, ToastLength.Long).Show();
                    break;
            }
        }

        #region ## GoogleApiClient.IOnConnectionFailedListener Methods ##

        /// <summary>
        /// Reached through EnableAutoManage when Google Play Services cannot connect; it logs the
        /// error text and shows a toast, and the screen stays open.
        /// </summary>
        public void OnConnectionFailed(ConnectionResult connectionResult)
        {
            Android.Util.Log.Error(TAG, "onConnectionFailed:" + connectionResult.ErrorMessage);
            Toast.MakeText(this, "Google Play Services error", ToastLength.Long).Show();
        }

        #endregion

        #region ## IResultCallback Methods ##

        /// <summary>
        /// Handles the readiness answer. Only a successful status that is also true shows the buy
        /// button. A successful false and a failed status both reach the error log and the "not
        /// available" note.
        /// </summary>
        public void OnResult(Java.Lang.Object result)
        {
            // The callback hands over a plain Java.Lang.Object, so JavaCast is needed to read it
            // as a BooleanResult.
            BooleanResult booleanResult = result.JavaCast<BooleanResult>();
            if (booleanResult.Status.IsSuccess)
            {
                if (booleanResult.Value)
                {
                    Android.Util.Log.Debug(TAG, "isReadyToPay:true");
                    CreateAndAddWalletFragment();
                    // Shown only once the fragment is in place; ProcessPaymentMethodToken hides
                    // this layout again.
                    FindViewById(Resource.Id.parentLayout).Visibility = ViewStates.Visible;
                    return;
                }
            }
            else
            {
                Android.Util.Log.Debug(TAG, "isReadyToPay:false:" + booleanResult.Status);
            }

            Android.Util.Log.Error(TAG, "isReadyToPay:error:" + booleanResult.Status);

            textDebug.Append("Android Pay not available\n\n");
        }

        #endregion

        /// <summary>
        /// Lets worker threads add lines to a TextView by posting the append to the activity's UI
        /// thread, with a newline after each entry.
        /// </summary>
        public class Utils {

            public static void appendTextFromBackgroundThread(Android.App.Activity activity, TextView view, string text)
            {
                activity.RunOnUiThread(() =>
                {
                    view.Append(text + "\n");
                });
            }
        }


        /// <summary>
        /// Shows an information dialog on the UI thread after hiding the progress overlay; OK
        /// closes the activity. When asked, a second button opens the Android Pay store page,
        /// falling back to the web page if the market intent throws, and then also closes the
        /// activity.
        /// </summary>
        public void DisplayError(string strError, bool showGetAndroidPayButton = false)
        {
            RunOnUiThread(() =>
            {
                HideProgress();
                var aDialog = new Android.Support.V7.App.AlertDialog.Builder(this);

                aDialog.SetTitle(app.Localisation.GetStringWithKey("Information"));
                aDialog.SetMessage(strError);

                if (showGetAndroidPayButton)
                {
                    aDialog.SetNegativeButton(app.Localisation.GetStringWithKey("GetAndroidPay"), (sender, e) =>
                    {
                        try
                        {
                            this.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=com.google.android.apps.walletnfcrel")));
                        }
                        catch
                        {
                            this.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=com.google.android.apps.walletnfcrel")));
                        }
                        ((Android.Support.V7.App.AlertDialog)sender).Dismiss();
                        this.Finish();
                    });
                }

                aDialog.SetPositiveButton(app.Localisation.GetStringWithKey("OK"), (sender, e) =>
                {
                    ((Android.Support.V7.App.AlertDialog)sender).Dismiss();
                    this.Finish();
                });

                aDialog.Show();
            });
        }

        /// <summary>
        /// Hides the overlay on pause; background gateway work is not stopped and can still post
        /// dialogs or toasts.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();

            _activityIsPaused = true;

            HideProgress();

        }

        /// <summary>
        /// Re-registers this activity with the application so app-level code points at the visible
        /// screen, and resets the idle count only when an idle timeout exists.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            var app = this.Application as CoreApplication;
            app.CurrentActivity = this;

            _activityIsPaused = false;

            if (app.AppIdleTimeout != null)
            {
                app.ResetAppIdleCount();
            }
        }







        //ICoreActivity implementation
        #region "Core Methods"

        //Interface Methods
        public void ShowDialog(string title, string msg, bool finish = true)
        {
            // Delegates to the base dialog; finish defaults to true, and the missing-card-details
            // path passes false to keep this screen open.
            base.ShowDialog(title, msg, finish);
        }

        public void ShowToast(string msg)
        {
            RunOnUiThread(() =>
            {
                Android.Widget.Toast.MakeText(this, msg, ToastLength.Long).Show();
            });
        }

        /// <summary>
        /// Every ShowProgress overload ends in the (Message, IsCancelable) form; Title is not used,
        /// and the two-string form always passes false.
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
        /// Runs on the UI thread and does nothing once the activity is finishing or the layout
        /// lacks the overlay views. A null or empty message leaves the text view as it was, and
        /// HideProgress leaves it hidden.
        /// </summary>
        public void ShowProgress(string Message, bool IsCancelable)
        {
            RunOnUiThread(() =>
            {
                if (!this.IsFinishing)
                {
                    FrameLayout aFrameLayout = (FrameLayout)this.FindViewById(Resource.Id.ProgressContainer);
                    TextView aTextView = (TextView)this.FindViewById(Resource.Id.ProgressMessage);

                    if ((aFrameLayout != null) && (aTextView != null))
                    {
                        if ((Message != null) && (Message.Length > 0))
                        {
                            aTextView.Text = Message;
                            aTextView.Visibility = ViewStates.Visible;
                        }

                        aFrameLayout.Visibility = ViewStates.Visible;
                    }
                }
            });
        }

        /// <summary>
        /// Hides both the message and its container on the UI thread; it is skipped while
        /// finishing, so repeated calls from several paths do no harm.
        /// </summary>
        public void HideProgress()
        {
            RunOnUiThread(() =>
            {
                if (!this.IsFinishing)
                {
                    FrameLayout aFrameLayout = (FrameLayout)this.FindViewById(Resource.Id.ProgressContainer);
                    TextView aTextView = (TextView)this.FindViewById(Resource.Id.ProgressMessage);

                    if ((aFrameLayout != null) && (aTextView != null))
                    {
                        aTextView.Visibility = ViewStates.Gone;
                        aFrameLayout.Visibility = ViewStates.Gone;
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

        /// <summary>
        /// Explicit implementation, so the interface's GetString reaches Activity's resource lookup
        /// without clashing with the inherited method.
        /// </summary>
        string ICoreActivity.GetString(int ResId)
        {
            return base.GetString(ResId);
        }

        public void FinishActivity()
        {
            this.Finish();
        }

        public void RefreshView()
        {
        }
        /// <summary>
        /// Converts the display size to density-independent units by dividing pixels by density:
        /// 1080 px wide at density 3.0 gives 360 dp.
        /// </summary>
        public void GetMetrics()
        {
            Display aDisplay = this.WindowManager.DefaultDisplay;
            Android.Util.DisplayMetrics aDisplayMetrics = new Android.Util.DisplayMetrics();
            aDisplay.GetMetrics(aDisplayMetrics);

            // The density comes from the activity's resources, while the pixel sizes come from the
            // default display's metrics read just above.
            activityDensity = this.Resources.DisplayMetrics.Density;

            activityHeightDp = aDisplayMetrics.HeightPixels / activityDensity;
            activityWidthDp = aDisplayMetrics.WidthPixels / activityDensity;
            activityWidthPx = aDisplayMetrics.WidthPixels;

        }
        #endregion
    }
}
