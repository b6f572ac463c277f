/*
 * Runs a Google Pay checkout, turns its token into a Braintree nonce and submits it to the app's
 * node backend. OnCreate reads a PayWithGooglePicker node named in the intent, builds a
 * PaymentsClient for the test or production wallet and asks whether the device can pay.
 * IsReadyToPayCompleteListener then builds and launches the payment request, whose result returns
 * to OnActivityResult under request code 991. A successful PaymentData is tokenized through a
 * BraintreeFragment with the client key taken from the node's parameters.
 * OnPaymentMethodNonceCreated stores the nonce as the picker's form value, fetches nodes from the
 * target URI and opens the first one in ABS_Browser_Activity.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Com.Braintreepayments.Api;
using Com.Braintreepayments.Api.Interfaces;
using Com.Braintreepayments.Api.Models;

using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Gms.Tasks;
using Android.Gms.Wallet;
using Android.Runtime;
using Newtonsoft.Json;
using Java.Util;
using String = System.String;

namespace Core
{
	/// <summary>
	/// Declaring Orientation, ScreenSize and KeyboardHidden as handled keeps a rotation from recreating the
	/// activity, which would otherwise run OnCreate again and start a second isReadyToPay and
	/// payment request.
	/// </summary>
	[Activity(Label = "GooglePay Picker", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.KeyboardHidden)]
	public class GooglePay_BraintreePickerActivity : Base_ActionBarActivity, ICoreActivity, IResultCallback, IPaymentMethodNonceCreatedListener, IBraintreeListener
	{
		private GoogleApiClient androidPayGoogleApiClient;

		private Node.FormControls.PayWithGooglePicker nodePayWithGooglePicker;
		/// <summary>
		/// The node ID from the intent, also used as the key under which the nonce is stored in
		/// app.FormValues.
		/// </summary>
		string strNodePayWithGooglePickerID;
		string strTargetUri;
		string strProvider;
		string strParametersJSON;
		string strCurrencyCode;
		string strTotal;
		/// <summary>
		/// Defaults to false, so if no node is found under the ID, the production environment is
		/// chosen.
		/// </summary>
		bool IsSandboxed;

		private const int MASKED_WALLET_REQUEST_CODE = 1001;
		private const int FULL_WALLET_REQUEST_CODE = 1002;

		public CoreApplication app;

		private PaymentsClient mPaymentsClient;

		public int environment;

		/// <summary>
		/// Static and set only as a side effect of createPaymentDataRequest when the parameters
		/// contain "braintree:clientKey". HandlePaymentSuccess reads it, so it must be filled
		/// before a payment completes.
		/// </summary>
		public static string braintreeClientKey = string.Empty;
		private bool _activityIsPaused = false;
		private bool _activityCreated = false;

		public IDictionary<string, Android.Graphics.Bitmap> BitmapCache
		{
			// Always null, since this activity keeps no bitmap cache.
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

			this.SetContentView(Resource.Layout.abs_access_permission_message);

			strNodePayWithGooglePickerID = Intent.GetStringExtra("NodePayWithGooglePickerID");

			nodePayWithGooglePicker = (Node.FormControls.PayWithGooglePicker)NodeStore.NodeWithID(strNodePayWithGooglePickerID);
			if (nodePayWithGooglePicker != null)
			{
				strTargetUri = nodePayWithGooglePicker.TargetUri;
				strProvider = nodePayWithGooglePicker.Provider;
				strParametersJSON = nodePayWithGooglePicker.ParametersJSON;
				strCurrencyCode = nodePayWithGooglePicker.CurrencyCode;
				// F2 with the invariant culture always gives a dot and two decimals whatever the
				// device locale, for example a total of 12.5 becomes "12.50".
				strTotal = nodePayWithGooglePicker.Total.ToString("F2", CultureInfo.InvariantCulture);
				IsSandboxed = nodePayWithGooglePicker.Sandbox;
			}

			// environment must be set before createPaymentsClient, which reads it when building
			// the WalletOptions.
			environment = IsSandboxed ? WalletConstants.EnvironmentTest : WalletConstants.EnvironmentProduction;
			mPaymentsClient = createPaymentsClient(this);
			// Starts the asynchronous chain: the readiness check, then the payment sheet, then
			// OnActivityResult.
			checkIsReadyToPay(mPaymentsClient);

			app.CurrentActivity = this;
			activityCreated = true;
		}

		public PaymentsClient createPaymentsClient(Activity activity)
		{
			WalletClass.WalletOptions walletOptions = new WalletClass.WalletOptions.Builder()
														   .SetEnvironment(environment)
														   .Build();

			return WalletClass.GetPaymentsClient(activity, walletOptions);
		}

		private void checkIsReadyToPay(PaymentsClient client)
		{
			// Passing the activity ties the listener to its lifecycle. The listener gets its own
			// copies of the request values because requestPayment is static.
			isReadyToPay(client).AddOnCompleteListener(this,
					new IsReadyToPayCompleteListener(mPaymentsClient, this, LOAD_PAYMENT_DATA_REQUEST_CODE, strTotal, strCurrencyCode, strParametersJSON));
		}


		public static Android.Gms.Tasks.Task isReadyToPay(PaymentsClient client)
		{
			/* Get all the possible payment methods supported from CheckoutApplicationSupport */
			IsReadyToPayRequest.Builder isReadyToPayRequestBuilder = IsReadyToPayRequest.NewBuilder();
			// The readiness check covers the same two methods, plain card and tokenized card, that
			// Constants.SUPPORTED_METHODS lists for the request.
			isReadyToPayRequestBuilder.AddAllowedPaymentMethod(WalletConstants.PaymentMethodCard)
			.AddAllowedPaymentMethod(WalletConstants.PaymentMethodTokenizedCard);
			return client.IsReadyToPay(isReadyToPayRequestBuilder.Build());
		}

		public class IsReadyToPayCompleteListener : Java.Lang.Object, IOnCompleteListener
		{
			private PaymentsClient mPaymentsClient;
			private Android.App.Activity activity;
			private int LOAD_PAYMENT_DATA_REQUEST_CODE;
			private string strTotal;
			private string strCurrencyCode;
			private string strParametersJSON;

			public IsReadyToPayCompleteListener(PaymentsClient _mPaymentsClient, Android.App.Activity _activity, int _LOAD_PAYMENT_DATA_REQUEST_CODE, string _strTotal, string _strCurrencyCode, string _strParametersJSON)
			{
				mPaymentsClient = _mPaymentsClient;
				activity = _activity;
				LOAD_PAYMENT_DATA_REQUEST_CODE = _LOAD_PAYMENT_DATA_REQUEST_CODE;
				strTotal = _strTotal;
				strCurrencyCode = _strCurrencyCode;
				strParametersJSON = _strParametersJSON;
			}

			/// <summary>
			/// The boolean readiness result is read but not checked; reading task.Result is what
			/// throws when the check itself failed, and in that case no payment sheet is shown and
			/// the activity finishes.
			/// </summary>
			public void OnComplete(Android.Gms.Tasks.Task task)
			{
				try
				{
					bool result = (bool)task.Result;
					requestPayment(mPaymentsClient, activity, LOAD_PAYMENT_DATA_REQUEST_CODE, strTotal, strCurrencyCode, strParametersJSON);
				}
				catch (System.Exception exception)
				{
					Log.WriteLine(LogPriority.Info, "isReadyToPay failed", exception.ToString());
					activity.Finish();
				}
			}
		}

		public static void requestPayment(PaymentsClient mPaymentsClient, Activity activity, int LOAD_PAYMENT_DATA_REQUEST_CODE, string strTotal, string strCurrencyCode, string strParametersJSON)
		{
			TransactionInfo transactionInfo = createTransaction(strTotal, strCurrencyCode);
			PaymentDataRequest request = createPaymentDataRequest(transactionInfo, strParametersJSON);

			Android.Gms.Tasks.Task futurePaymentData = mPaymentsClient.LoadPaymentData(request);

			// Since loadPaymentData may show the UI asking the user to select a payment method, we use
			// AutoResolveHelper to wait for the user interacting with it. Once completed,
			// onActivityResult will be called with the result.
			AutoResolveHelper.ResolveTask(futurePaymentData, activity, LOAD_PAYMENT_DATA_REQUEST_CODE);
		}

		public static TransactionInfo createTransaction(string strTotal, string strCurrencyCode)
		{
			// TotalPriceStatusFinal marks the total as the exact amount to charge, not an
			// estimate.
			return TransactionInfo.NewBuilder()
	  .SetTotalPriceStatus(WalletConstants.TotalPriceStatusFinal)
	  .SetTotalPrice(strTotal)
	  .SetCurrencyCode(strCurrencyCode)
	  .Build();
		}

		public static PaymentDataRequest createPaymentDataRequest(TransactionInfo transactionInfo, string strParametersJSON)
		{
			// The JSON must be a flat object of string values. Each pair goes into the gateway
			// tokenization parameters unchanged, and "braintree:clientKey" is also copied into
			// braintreeClientKey.
			Dictionary<string, string> dictParams = JsonConvert.DeserializeObject<Dictionary<string, string>>(strParametersJSON);

			var paymentMethodTokenizationParametersBuilder =
				PaymentMethodTokenizationParameters.NewBuilder().SetPaymentMethodTokenizationType(
				WalletConstants.PaymentMethodTokenizationTypePaymentGateway);

			foreach (KeyValuePair<string, string> param in dictParams)
			{
				paymentMethodTokenizationParametersBuilder.AddParameter(param.Key, param.Value);
				if (param.Key == "braintree:clientKey")
					braintreeClientKey = param.Value;
			}

			return createPaymentDataRequest(transactionInfo, paymentMethodTokenizationParametersBuilder.Build());
		}

		private static PaymentDataRequest createPaymentDataRequest(TransactionInfo transactionInfo,
			PaymentMethodTokenizationParameters paramz)
		{
			// The sheet asks for email, shipping address and a full billing address but no phone
			// number, and it allows prepaid cards on the networks listed in Constants.
			PaymentDataRequest.Builder request =
				PaymentDataRequest.NewBuilder()
					.SetPhoneNumberRequired(false)
				  .SetEmailRequired(true)
				  .SetShippingAddressRequired(true)
		.SetTransactionInfo(transactionInfo)
		.AddAllowedPaymentMethods(Constants.SUPPORTED_METHODS)
		.SetCardRequirements(
				CardRequirements.NewBuilder()
						.AddAllowedCardNetworks(Constants.SUPPORTED_NETWORKS)
						.SetAllowPrepaidCards(true)
						.SetBillingAddressRequired(true)
						.SetBillingAddressFormat(WalletConstants.BillingAddressFormatFull)
						.Build())
		.SetPaymentMethodTokenizationParameters(paramz)
		/* If the UI is required, a Google Pay payment sheet will be presented to the buyer allowing
		 * them to adjust shipping options. */
		.SetUiRequired(true);

			return request.Build();
		}

		protected override void OnStart()
		{
			base.OnStart();

		}

		protected override void OnStop()
		{
			base.OnStop();
		}

		const int LOAD_PAYMENT_DATA_REQUEST_CODE = 991;

		protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);
			// 991 is the request code that requestPayment hands to AutoResolveHelper.
			if (requestCode == LOAD_PAYMENT_DATA_REQUEST_CODE)
			{
				if (resultCode == Android.App.Result.Ok)
				{
					ShowProgress(app.Localisation.GetStringWithKey("ProcessingPayWithGoogleRequest"), false);

					PaymentData paymentData = PaymentData.GetFromIntent(data);
					HandlePaymentSuccess(paymentData);
				}
				else if (resultCode == Android.App.Result.Canceled)
				{
					Finish();
					ShowToast("Cancelled");
				}
			}
			// Result.FirstUser has the value 1, the code AutoResolveHelper returns when resolving
			// the task failed, and this check runs for any request code.
			if (resultCode == Android.App.Result.FirstUser)
			{
				Finish();
				ShowToast("An error occurred");
			}
		}
		private void HandlePaymentSuccess(PaymentData paymentData)
		{
			PaymentMethodToken paymentMethodToken = paymentData.PaymentMethodToken;

			if (paymentMethodToken != null)
			{
				String name = paymentData.CardInfo.BillingAddress.Name;
				Log.Debug("PaymentData",
						"PaymentMethodToken received");
			}

			// Tokenizing is asynchronous, and the nonce arrives in OnPaymentMethodNonceCreated,
			// which this activity receives as the Braintree listener.
			BraintreeFragment mBraintreeFragment = BraintreeFragment.NewInstance(this, braintreeClientKey);
			GooglePayment.Tokenize(mBraintreeFragment, paymentData);
		}

		public void OnPaymentMethodNonceCreated(PaymentMethodNonce paymentMethodNonce)
		{
			ShowProgress(app.Localisation.GetStringWithKey("ProcessingPayWithGoogleTransaction"), false);

			// The nonce is stored under the picker node's ID in the application's form values
			// before the target URI is fetched.
			app.FormValues[strNodePayWithGooglePickerID] = paymentMethodNonce.Nonce;

			// The activity finishes once at least one node was returned or the fetch failed; with
			// an empty result it stays open.
			NodeFactory.FetchNodesWithPartUri(this, strTargetUri, async (nodes) =>
			{
				if (nodes.Count() > 0)
				{
					// This is awaited before the launch, so the fetched nodes are already in the
					// store when the browser activity receives the first node's ID.
					await app.NodeStore.Add(nodes, true, false, false, true);

					RunOnUiThread(() =>
					{
						Intent intent = new Intent();
						intent.SetClass(this, typeof(ABS_Browser_Activity));
						intent.PutExtra("NodeID", nodes.FirstOrDefault().ID);
						intent.AddFlags(ActivityFlags.NewTask);
						StartActivity(intent);
					});

					// Close the PayWithGooglePickerActivity
					Finish();
				}
			}, (ex) =>
			{
				// Failed
				RunOnUiThread(() => Finish());
				// ShowToast posts to the UI thread itself, so this callback can call it directly.
				ShowToast("An error occurred");
			});
		}

		public class Constants
		{
			public static int PAYMENTS_ENVIRONMENT = WalletConstants.EnvironmentTest;

			/// <summary>
			/// The lists are built once, when Constants is first used, and hold Java Integer
			/// objects because the Wallet builders take Java integer collections.
			/// </summary>
			public static List<Integer> SUPPORTED_NETWORKS = GetSupportedNetworks();

			public static List<Integer> SUPPORTED_METHODS = GetSupportedMethods();

			public static List<Integer> GetSupportedNetworks()
			{
				List<Integer> allowedNetworks = new List<Integer>();
				allowedNetworks.Add(new Integer(WalletConstants.CardNetworkAmex));
				allowedNetworks.Add(new Integer(WalletConstants.CardNetworkDiscover));
				allowedNetworks.Add(new Integer(WalletConstants.CardNetworkInterac));
				allowedNetworks.Add(new Integer(WalletConstants.CardNetworkVisa));
				return allowedNetworks;
			}

			public static List<Integer> GetSupportedMethods()
			{
				List<Integer> methods = new List<Integer>();
				methods.Add(new Integer(WalletConstants.PaymentMethodCard));
				methods.Add(new Integer(WalletConstants.PaymentMethodTokenizedCard));
				return methods;
			}

			/// <summary>
			/// Constants only exposes static members, so it is never instantiated.
			/// </summary>
			private Constants()
			{
			}
		}

		protected override void OnPause()
		{
			base.OnPause();
			activityIsPaused = true;
			// Hide progress spinner
			HideProgress();
		}

		protected override void OnResume()
		{
			base.OnResume();
			CoreApplication app = (CoreApplication)Application;
			app.CurrentActivity = this;
			// Resuming makes this the application's current activity again and clears the flag
			// that OnPause set. The idle counter is reset only when an idle timeout is configured.
			activityIsPaused = false;

			if (app.AppIdleTimeout.HasValue)
			{
				app.ResetAppIdleCount();
			}
		}

		////
		// BaseActivityListener
		////
		public void ShowDialog(string title, string msg, bool finish = true)
		{
			base.ShowDialog(title, msg, finish);
		}

		public void ShowToast(string msg)
		{
			RunOnUiThread(() =>
			{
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
		/// The other ShowProgress overloads pass on to this one. The view
		/// work is posted to the UI thread and skipped once the activity is finishing.
		/// </summary>
		public void ShowProgress(string Message, bool IsCancelable)
		{
			RunOnUiThread(() =>
			{
				if (!this.IsFinishing)
				{
					FrameLayout progressView = (FrameLayout)FindViewById(Resource.Id.LayoutProgressView);
					TextView txtProgress = (TextView)FindViewById(Resource.Id.TextProgress);

					if (progressView != null && txtProgress != null)
					{
						if (Message != null && Message.Length > 0)
						{
							txtProgress.Text = Message;
							txtProgress.Visibility = ViewStates.Visible;
						}
						progressView.Visibility = ViewStates.Visible;
					}
				}
			});
		}

		public void HideProgress()
		{
			RunOnUiThread(() =>
			{
				if (!this.IsFinishing)
				{
					FrameLayout progressView = (FrameLayout)FindViewById(Resource.Id.LayoutProgressView);
					TextView txtProgress = (TextView)FindViewById(Resource.Id.TextProgress);

					if (progressView != null && txtProgress != null)
					{
						txtProgress.Visibility = ViewStates.Gone;
						progressView.Visibility = ViewStates.Gone;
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
			// Lets code that holds only the ICoreActivity close this picker.
			Finish();
		}

		public void RefreshView()
		{
			// Not currently in use
		}

		////
		// Phone metrics options for dynamic html
		////
		public void GetMetrics()
		{
			Display display = this.WindowManager.DefaultDisplay;
			DisplayMetrics metrics = new DisplayMetrics();
			display.GetMetrics(metrics);
			// Density comes from the resources and pixel sizes from the default display, so a 1080
			// px wide screen at density 2.75 gives a width of about 392.7 dp.
			activityDensity = Resources.DisplayMetrics.Density;
			activityHeightDp = ((float)metrics.HeightPixels) / activityDensity;
			activityWidthDp = ((float)metrics.WidthPixels) / activityDensity;
			activityWidthPx = (float)metrics.WidthPixels;
		}

		////
		// ICoreActivity
		////
		string ICoreActivity.GetString(int ResId) => GetString(ResId);
	}

}
