/*
 * Runs a Google Pay checkout for a PayWithGooglePicker node and sends the resulting card token to
 * the node's target URI. OnCreate copies the node's fields into string fields, picks the test or
 * production wallet environment and creates the payments client. It then asks whether the user can
 * pay, and on completion opens the payment sheet through AutoResolveHelper. The sheet's result
 * comes back in OnActivityResult under request code 991. On success the token is Base64-encoded
 * into the app's form values, the target URI is fetched, and the first returned node opens in the
 * browser activity before this activity finishes.
 */
using System;
using Android.App;
using Android.OS;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using Android.Gms.Wallet;
using Android.Gms.Tasks;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using static Core.Node.FormControls;
using System.Web;

namespace Core
{
	[Activity(Label = "GooglePay Picker", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.KeyboardHidden)]
	public class GooglePay_CreditcallPickerActivity : Base_ActionBarActivity, ICoreActivity
	{
		Android.Gms.Common.Apis.GoogleApiClient androidPayGoogleApiClient;
		PayWithGooglePicker nodePayWithGooglePicker;
		String strNodePayWithGooglePickerID, strTargetUri, strProvider, strParametersJSON, strCurrencyCode, strTotal, strCreditcallTerminalID, strCreditcallTransactionKey, strCreditcallServerUri;
		bool IsSandboxed;

		/// <summary>
		/// Hides the base member; this activity exposes no bitmap cache and returns null.
		/// </summary>
		public new IDictionary<String, Android.Graphics.Bitmap> BitmapCache
		{
			get
			{
				return null;
			}
		}

		public CoreApplication app;
		private bool _activityIsPaused = false;
		private bool _activityCreated = false;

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

		public string activityRefTrackingID
		{
			get;
			set;
		}

		PaymentsClient mPaymentsClient;
		public int environment;

		/// <summary>
		/// Ties the payment sheet's result in OnActivityResult to the request started in
		/// requestPayment.
		/// </summary>
		const int LOAD_PAYMENT_DATA_REQUEST_CODE = 991;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			app = (CoreApplication)Application;

			SetContentView(Resource.Layout.page_googlepayform);

			strNodePayWithGooglePickerID = Intent.GetStringExtra("NodePayWithGooglePickerID") ?? null;
			nodePayWithGooglePicker = (PayWithGooglePicker)NodeStore.NodeWithID(strNodePayWithGooglePickerID);


			// Getting the PayWithGooglePicker data for the intent
			if (nodePayWithGooglePicker != null)
			{
				strTargetUri = nodePayWithGooglePicker.TargetUri;
				strProvider = nodePayWithGooglePicker.Provider;
				strParametersJSON = nodePayWithGooglePicker.ParametersJSON;
				strCurrencyCode = nodePayWithGooglePicker.CurrencyCode;
				// Formatted with two decimals and the invariant culture, so a total of 12.5
				// becomes "12.50" with a dot in any device locale.
				strTotal = nodePayWithGooglePicker.Total.ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
				IsSandboxed = nodePayWithGooglePicker.Sandbox;
			}

			// IsSandboxed stays false when no node was found, which selects production.
			environment = IsSandboxed ? WalletConstants.EnvironmentTest : WalletConstants.EnvironmentProduction;

			Dictionary<string, string> Parameters = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(strParametersJSON);
			app.CurrentActivity = this;
			activityCreated = true;

			// Must come after environment is set, because createPaymentsClient reads it.
			mPaymentsClient = createPaymentsClient(this);
			checkIsReadyToPay(mPaymentsClient);
		}

		public PaymentsClient createPaymentsClient(Activity activity)
		{
			WalletClass.WalletOptions walletOptions = new WalletClass.WalletOptions.Builder().SetEnvironment(environment).Build();
			return WalletClass.GetPaymentsClient(activity, walletOptions);
		}

		/// <summary>
		/// A nested class holds no reference to the activity's fields, so every value the payment
		/// request needs is copied in through the constructor.
		/// </summary>
		public class IsReadyToPayCompleteListener : Java.Lang.Object, IOnCompleteListener
		{
			PaymentsClient mPaymentsClient;
			Activity activity;
			int LOAD_PAYMENT_DATA_REQUEST_CODE;
			String strTotal;
			String strCurrencyCode;
			String strParametersJSON;

			public IsReadyToPayCompleteListener(PaymentsClient _mPaymentsClient, Activity _activity, int _LOAD_PAYMENT_DATA_REQUEST_CODE,
				String _strTotal, String _strCurrencyCode, String _strParametersJSON)
			{
				mPaymentsClient = _mPaymentsClient;
				activity = _activity;
				LOAD_PAYMENT_DATA_REQUEST_CODE = _LOAD_PAYMENT_DATA_REQUEST_CODE;
				strTotal = _strTotal;
				strCurrencyCode = _strCurrencyCode;
				strParametersJSON = _strParametersJSON;
			}

			public void OnComplete(Android.Gms.Tasks.Task task)
			{
				try
				{
					// Reading Result throws when the readiness task failed. That sends control to
					// the catch, which logs and closes the activity instead of showing the sheet.
					bool result = (bool)task.Result;
					requestPayment(mPaymentsClient, activity, LOAD_PAYMENT_DATA_REQUEST_CODE,
						strTotal, strCurrencyCode, strParametersJSON);
				}
				catch (Exception exception)
				{
					Android.Util.Log.WriteLine(Android.Util.LogPriority.Info, "isReadyToPay failed", exception.ToString());
					activity.Finish();
				}
			}
		}

		private void checkIsReadyToPay(PaymentsClient client)
		{
			// Passing the activity scopes the listener to it, so the Tasks API drops the callback
			// once the activity stops.
			isReadyToPay(client).AddOnCompleteListener(this,
			new IsReadyToPayCompleteListener(mPaymentsClient, this, LOAD_PAYMENT_DATA_REQUEST_CODE,
				strTotal, strCurrencyCode, strParametersJSON));
		}

		public static Task isReadyToPay(PaymentsClient client)
		{
			var isReadyToPayRequest = IsReadyToPayRequest.NewBuilder();
			// Card and tokenized card are the two methods also listed in
			// Constants.SUPPORTED_METHODS.
			isReadyToPayRequest.AddAllowedPaymentMethod(WalletConstants.PaymentMethodCard);
			isReadyToPayRequest.AddAllowedPaymentMethod(WalletConstants.PaymentMethodTokenizedCard);

			return client.IsReadyToPay(isReadyToPayRequest.Build());
		}

		public class Constants
		{

			public static int PAYMENTS_ENVIRONMENT = WalletConstants.EnvironmentTest;

			public static List<Java.Lang.Integer> SUPPORTED_NETWORKS
			= GetSupportedNetworks();

			public static List<Java.Lang.Integer> SUPPORTED_METHODS
			= GetSupportedMethods();

			/// <summary>
			/// Each int constant is wrapped as a Java Integer, because the wallet builders take
			/// Java integer lists.
			/// </summary>
			public static List<Java.Lang.Integer> GetSupportedNetworks()
			{
				List<Java.Lang.Integer> list = new List<Java.Lang.Integer>();

				list.Add((Java.Lang.Integer)(Java.Lang.Object)WalletConstants.CardNetworkDiscover);
				list.Add((Java.Lang.Integer)(Java.Lang.Object)WalletConstants.CardNetworkVisa);
				list.Add((Java.Lang.Integer)(Java.Lang.Object)WalletConstants.CardNetworkMastercard);

				return list;
			}

			public static List<Java.Lang.Integer> GetSupportedMethods()
			{
				List<Java.Lang.Integer> list = new List<Java.Lang.Integer>();

				list.Add((Java.Lang.Integer)(Java.Lang.Object)WalletConstants.PaymentMethodCard);
				list.Add((Java.Lang.Integer)(Java.Lang.Object)WalletConstants.PaymentMethodTokenizedCard);

				return list;
			}

			/// <summary>
			/// The private constructor leaves only the static members to use.
			/// </summary>
			private Constants()
			{
			}
		}

		public static void requestPayment(PaymentsClient mPaymentsClient, Activity activity, int LOAD_PAYMENT_DATA_REQUEST_CODE,
			String strTotal, String strCurrencyCode, String strParametersJSON)
		{
			TransactionInfo transaction = createTransaction(strTotal, strCurrencyCode);
			PaymentDataRequest request = createPaymentDataRequest(transaction, strParametersJSON);
			Android.Gms.Tasks.Task task = mPaymentsClient.LoadPaymentData(request);

			// Shows the payment sheet and delivers its outcome to the activity's OnActivityResult
			// with the given request code.
			AutoResolveHelper.ResolveTask(task, activity, LOAD_PAYMENT_DATA_REQUEST_CODE);
		}

		public static TransactionInfo createTransaction(string strTotal, string strCurrencyCode)
		{
			// A final price status tells Google Pay the amount will not change.
			return TransactionInfo.NewBuilder()
				.SetTotalPriceStatus(WalletConstants.TotalPriceStatusFinal)
				.SetTotalPrice(strTotal)
				.SetCurrencyCode(strCurrencyCode)
				.Build();
		}

		public static PaymentDataRequest createPaymentDataRequest(TransactionInfo transactionInfo, string strParametersJSON)
		{
			// Only two keys are used: "gateway" is passed on unchanged and "terminalId" is renamed
			// to "gatewayMerchantId". For example, {"gateway":"g","terminalId":"7","x":"y"} yields
			// gateway=g and gatewayMerchantId=7, and x is dropped.
			Dictionary<String, String> Parameters = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(strParametersJSON);
			var paramsB = PaymentMethodTokenizationParameters.NewBuilder().SetPaymentMethodTokenizationType(WalletConstants.PaymentMethodTokenizationTypePaymentGateway);

			foreach (var param in Parameters)
			{
				if (param.Key == "gateway")
				{
					paramsB.AddParameter(param.Key, param.Value);
				}
				if (param.Key == "terminalId")
				{
					paramsB.AddParameter("gatewayMerchantId", param.Value);
				}
			}

			return createPaymentDataRequest(transactionInfo, paramsB.Build());
		}

		static PaymentDataRequest createPaymentDataRequest(TransactionInfo transactionInfo, PaymentMethodTokenizationParameters paramz)
		{
			// The sheet asks for email, a shipping address and a full billing address, but not a
			// phone number. It also accepts prepaid cards on the three listed networks.
			var request = PaymentDataRequest.NewBuilder()
				.SetPhoneNumberRequired(false)
				.SetEmailRequired(true)
				.SetShippingAddressRequired(true)
				.SetTransactionInfo(transactionInfo)
				.AddAllowedPaymentMethods(Constants.SUPPORTED_METHODS)
				.SetCardRequirements(CardRequirements.NewBuilder()
					 .AddAllowedCardNetworks(Constants.SUPPORTED_NETWORKS)
					 .SetAllowPrepaidCards(true)
					 .SetBillingAddressRequired(true)
					 .SetBillingAddressFormat(WalletConstants.BillingAddressFormatFull)
					 .Build())

				.SetPaymentMethodTokenizationParameters(paramz)
				.SetUiRequired(true)
				.Build();
			return request;
		}

		protected override void OnStart()
		{
			base.OnStart();
		}

		protected override void OnStop()
		{
			base.OnStop();
		}

		protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);

			// value passed in AutoResolveHelper
			if (requestCode == LOAD_PAYMENT_DATA_REQUEST_CODE)
			{
				// Only Ok and Canceled are handled; any other code for this request does nothing
				// here.
				switch ((int)resultCode)
				{
					case (int)Result.Ok:
						ShowProgress(app.Localisation.GetStringWithKey("ProcessingRequestWithGooglePay"), false);
						PaymentData paymentData = PaymentData.GetFromIntent(data);
						HandlePaymentSuccess(paymentData);
						break;
					// Finish is called before ShowToast; the toast is posted to the UI thread and
					// uses the application-wide toast window.
					case (int)Result.Canceled:
						this.Finish();
						ShowToast("Cancelled");
						break;
					default:
						// Do nothing.
						break;
				}
			}

			// Result.FirstUser has the value 1, which AutoResolveHelper uses to report an error.
			// This check runs for every request code, not only 991.
			if (resultCode == Result.FirstUser)
			{
				this.Finish();
				ShowToast("An error occurred");
			}
		}

		private void HandlePaymentSuccess(PaymentData paymentData)
		{
            try
            {
				PaymentMethodToken paymentMethodToken = paymentData.PaymentMethodToken;

				// With no token nothing happens, and the activity stays open with its progress
				// view showing.
				if (paymentMethodToken != null)
				{
					// The Uri constructor throws on a relative or malformed target, which the
					// outer catch turns into an error toast.
					Uri b = new Uri(strTargetUri);
					NameValueCollection queryParameters = HttpUtility.ParseQueryString(b.Query);
					string source = queryParameters.Get("bucketID");
					// Encoding token and passing over the url
					byte[] array = System.Text.Encoding.UTF8.GetBytes(paymentMethodToken.Token);
					string base64EncodedString = Convert.ToBase64String(array);

					app.FormValues[strNodePayWithGooglePickerID] = base64EncodedString;

					// Appended with "&", so the target URI is expected to carry a query already.
					// The field itself changes, so a second success would append the flag again.
					strTargetUri += "&digital-wallet=googlepay";

					ShowProgress(app.Localisation.GetStringWithKey("ProcessingTransactionWithGooglePay"), false);
					NodeFactory.FetchNodesWithPartUri(this, strTargetUri, async delegate (IEnumerable<INode> nodes)
					{
						// The browser is opened only when nodes came back. Either way the activity
						// finishes, after the nodes are stored.
						if (nodes.Count() > 0)
						{
							HideProgress();

							// Awaited before starting the browser, so the node with this ID is in
							// the store when the browser activity looks it up.
							await app.NodeStore.Add(nodes, true, false, false, true);

							this.RunOnUiThread(() =>
							{
								Intent intent = new Intent();
								intent.SetClass(this, typeof(ABS_Browser_Activity));
								intent.PutExtra("NodeID", nodes.FirstOrDefault().ID);
								// NewTask is added because the start is issued from inside the
								// fetch callback.
								intent.AddFlags(ActivityFlags.NewTask);
								StartActivity(intent);
							});
						}
						this.Finish();

					},
					delegate (Exception ex)
					{
						HideProgress();
						this.Finish();
						ShowToast(app.Localisation.GetStringWithKey("ErrorOccurred"));
					});
				}
			}
			catch (Exception)
            {
				this.Finish();
				ShowToast(app.Localisation.GetStringWithKey("ErrorOccurred"));
			}
		}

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
			app.CurrentActivity = this;
			activityIsPaused = false;

			if (app.AppIdleTimeout != null)
			{
				app.ResetAppIdleCount();
			}
		}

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

		/// <summary>
		/// The Title argument of these overloads is ignored; every call ends in the two-argument
		/// version.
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

		public void ShowProgress(string Message, bool IsCancelable)
		{
			// Runs on the UI thread so that callbacks from background work can call it. It is
			// skipped when the activity is finishing, and does nothing if the layout lacks either
			// view. An empty message leaves the text view's visibility as it was.
			RunOnUiThread(() =>
			{
				if (this.IsFinishing)
					return;

				FrameLayout progressLayout = (FrameLayout)FindViewById(Resource.Id.FormProgress);
				TextView TVprogressMessage = (TextView)FindViewById(Resource.Id.TVProgressMessage);

				if (progressLayout != null && TVprogressMessage != null)
				{
					if (Message != null && Message.Length > 0)
					{
						TVprogressMessage.Text = Message;
						TVprogressMessage.Visibility = ViewStates.Visible;
					}

					progressLayout.Visibility = ViewStates.Visible;
				}
			});
		}

		public void HideProgress()
		{
			RunOnUiThread(() =>
			{
				if (this.IsFinishing)
					return;

				FrameLayout progressLayout = (FrameLayout)FindViewById(Resource.Id.FormProgress);
				TextView TVprogressMessage = (TextView)FindViewById(Resource.Id.TVProgressMessage);

				if (progressLayout != null && TVprogressMessage != null)
				{
					TVprogressMessage.Visibility = ViewStates.Gone;
					progressLayout.Visibility = ViewStates.Gone;
				}
			});
		}

		/// <summary>
		/// These ICoreActivity members do nothing in this activity.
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

		public void FinishActivity()
		{
			Finish();
		}

		public void RefreshView()
		{

		}

		/// <summary>
		/// Converts pixels to density-independent units: a 1080 px wide display at density 3 gives
		/// 360 dp.
		/// </summary>
		public void GetMetrics()
		{
			Display display = WindowManager.DefaultDisplay;
			DisplayMetrics displayMetrics = new DisplayMetrics();
			display.GetMetrics(displayMetrics);

			activityDensity = Resources.DisplayMetrics.Density;
			activityHeightDp = displayMetrics.HeightPixels / activityDensity;
			activityWidthDp = displayMetrics.WidthPixels / activityDensity;
			activityWidthPx = displayMetrics.WidthPixels;
		}

		/// <summary>
		/// Explicit interface implementation that passes the call to the activity's own resource
		/// lookup.
		/// </summary>
		string ICoreActivity.GetString(int ResId)
		{
			return base.GetString(ResId);
		}
	}
}
