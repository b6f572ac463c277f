// Stands in for Google Play Services' Wallet API (com.google.android.gms.wallet: Wallet, which the
// C# binding names WalletClass, with its Payments API and WalletOptions; PaymentsClient;
// AutoResolveHelper; WalletConstants). No payment is made: the readiness check answers "not
// ready" and every payment sheet answers "cancelled", unless a test sets ReadyToPayAnswer or
// PayAnswer first. When PayAnswer is true the sheet returns the wallet objects with a test
// payment token.
using System;
using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Runtime;

namespace Android.Gms.Wallet
{
	public static class WalletConstants
	{
		public const int EnvironmentSandbox = 0;
		public const int EnvironmentProduction = 1;
		public const int EnvironmentTest = 3;

		public const int ThemeLight = 1;

		public const string ExtraMaskedWallet = "com.google.android.gms.wallet.EXTRA_MASKED_WALLET";
		public const string ExtraFullWallet = "com.google.android.gms.wallet.EXTRA_FULL_WALLET";
		public const string ExtraErrorCode = "com.google.android.gms.wallet.EXTRA_ERROR_CODE";

		public const int PaymentMethodCard = 1;
		public const int PaymentMethodTokenizedCard = 2;

		public const int CardNetworkAmex = 1;
		public const int CardNetworkDiscover = 2;
		public const int CardNetworkMastercard = 4;
		public const int CardNetworkVisa = 5;
		public const int CardNetworkInterac = 6;

		public const int TotalPriceStatusFinal = 3;

		public const int PaymentMethodTokenizationTypePaymentGateway = 1;

		public const int BillingAddressFormatFull = 1;

		public const int ErrorCodeSpendingLimitExceeded = 406;
	}

	/// <summary>com.google.android.gms.wallet.Wallet.</summary>
	public sealed class WalletClass : Java.Lang.Object
	{
		WalletClass () { }

		/// <summary>What the readiness checks answer; false ("not ready to pay") unless a test sets it.</summary>
		public static bool ReadyToPayAnswer { get; set; }

		/// <summary>What the payment sheets answer: false = the user cancels (the default), true = the user pays.</summary>
		public static bool PayAnswer { get; set; }

		/// <summary>The payment method token a paid sheet returns.</summary>
		internal const string PaymentToken = "test-payment-token";

		/// <summary>The card holder's name on the billing address a paid Google Pay sheet returns.</summary>
		internal const string PayerName = "Test Payer";

		public static readonly Api API = new Api ("Wallet.API");

		public static readonly IPayments Payments = new PaymentsApi ();

		public static PaymentsClient GetPaymentsClient (Activity activity, WalletOptions options) => new PaymentsClient (activity, options);

		// No payment is made in any environment, so the options keep nothing.
		public sealed class WalletOptions : Java.Lang.Object, Api.IApiOptionsHasOptions
		{
			WalletOptions () { }

			public sealed class Builder : Java.Lang.Object
			{
				public Builder SetEnvironment (int environment) => this;
				public Builder SetTheme (int theme) => this;
				public WalletOptions Build () => new WalletOptions ();
			}
		}

		static Activity ActivityOf (GoogleApiClient client) =>
			client?.Context as Activity ?? throw new Java.Lang.Exception ("The GoogleApiClient must be built with an Activity to show the wallet.");

		static Statuses Success => new Statuses (0);

		internal static (Result, Intent) Cancelled () => (Result.Canceled, null);

		internal static PaymentMethodToken NewToken () => new PaymentMethodToken (PaymentToken);

		sealed class PaymentsApi : Java.Lang.Object, IPayments
		{
			public PendingResult IsReadyToPay (GoogleApiClient client) =>
				PendingResult.Of (new BooleanResult (Success, ReadyToPayAnswer));

			public PendingResult IsReadyToPay (GoogleApiClient client, IsReadyToPayRequest request) =>
				PendingResult.Of (new BooleanResult (Success, ReadyToPayAnswer));

			public void LoadMaskedWallet (GoogleApiClient client, MaskedWalletRequest request, int requestCode)
			{
				var activity = ActivityOf (client);
				MaskedWalletFlow.Show (activity, request, requestCode);
			}

			public void LoadFullWallet (GoogleApiClient client, FullWalletRequest request, int requestCode)
			{
				var activity = ActivityOf (client);
				AnswerActivity.Start (activity, requestCode, () => {
					if (!PayAnswer)
						return Cancelled ();
					var data = new Intent ();
					data.PutExtra (WalletConstants.ExtraFullWallet, new FullWallet (request.GoogleTransactionId, request.MerchantTransactionId, NewToken ()));
					return (Result.Ok, data);
				});
			}
		}
	}

	internal static class MaskedWalletFlow
	{
		/// <summary>The Android Pay chooser: on a paid answer it returns a masked wallet for the request.</summary>
		internal static void Show (Activity activity, MaskedWalletRequest request, int requestCode)
		{
			AnswerActivity.Start (activity, requestCode, () => {
				if (!WalletClass.PayAnswer)
					return WalletClass.Cancelled ();
				var data = new Intent ();
				data.PutExtra (WalletConstants.ExtraMaskedWallet, new MaskedWallet (Guid.NewGuid ().ToString ("N"), null));
				return (Result.Ok, data);
			});
		}
	}

	public interface IPayments : IJavaObject
	{
		PendingResult IsReadyToPay (GoogleApiClient client);
		PendingResult IsReadyToPay (GoogleApiClient client, IsReadyToPayRequest request);
		void LoadMaskedWallet (GoogleApiClient client, MaskedWalletRequest request, int requestCode);
		void LoadFullWallet (GoogleApiClient client, FullWalletRequest request, int requestCode);
	}

	public sealed class PaymentsClient : Java.Lang.Object
	{
		internal PaymentsClient (Activity activity, WalletClass.WalletOptions options) { }

		public Android.Gms.Tasks.Task IsReadyToPay (IsReadyToPayRequest request) =>
			Android.Gms.Tasks.Task.FromResult (WalletClass.ReadyToPayAnswer);

		/// <summary>A task that AutoResolveHelper turns into the payment sheet.</summary>
		public Android.Gms.Tasks.Task LoadPaymentData (PaymentDataRequest request) =>
			Android.Gms.Tasks.Task.FromException (new PaymentSheetRequired (request));
	}

	/// <summary>The payment sheet a Google Pay request needs (the SDK's resolvable failure).</summary>
	internal sealed class PaymentSheetRequired : ApiException
	{
		internal PaymentSheetRequired (PaymentDataRequest request) : base (new Statuses (6, "RESOLUTION_REQUIRED"))
		{
			Request = request;
		}

		internal PaymentDataRequest Request { get; }
	}

	public sealed class AutoResolveHelper : Java.Lang.Object
	{
		/// <summary>The AutoResolveHelper.RESULT_ERROR result code (Result.FirstUser).</summary>
		public const int ResultError = 1;

		AutoResolveHelper () { }

		/// <summary>Waits for the task, shows the payment sheet it asks for, and answers the
		/// activity's OnActivityResult with requestCode: Ok with the PaymentData, Canceled, or ResultError.</summary>
		public static void ResolveTask (Android.Gms.Tasks.Task task, Activity activity, int requestCode)
		{
			task.AddOnCompleteListener (activity, new Resolver (activity, requestCode));
		}

		sealed class Resolver : Java.Lang.Object, Android.Gms.Tasks.IOnCompleteListener
		{
			readonly Activity activity;
			readonly int requestCode;

			public Resolver (Activity activity, int requestCode)
			{
				this.activity = activity;
				this.requestCode = requestCode;
			}

			public void OnComplete (Android.Gms.Tasks.Task task)
			{
				AnswerActivity.Start (activity, requestCode, () => {
					if (task.IsCanceled)
						return WalletClass.Cancelled ();
					if (task.IsSuccessful)
						return (Result.Ok, PaymentData.ToIntent (task.Result as PaymentData));
					if (task.Exception is PaymentSheetRequired sheet) {
						if (!WalletClass.PayAnswer)
							return WalletClass.Cancelled ();
						return (Result.Ok, PaymentData.ToIntent (PaymentData.For (sheet.Request)));
					}
					return ((Result) ResultError, null);
				});
			}
		}
	}
}
