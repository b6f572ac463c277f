// Stands in for the Braintree Android SDK's client (com.braintreepayments.api: BraintreeFragment,
// AndroidPay, GooglePayment). There is no Braintree gateway: a wallet payment that the user
// completed (see Android.Gms.Wallet.WalletClass.PayAnswer) is tokenized into a nonce, which is
// given to the activity's PaymentMethodNonceCreatedListener on the UI thread: Braintree's sandbox
// test nonce for that wallet.
using System.Collections.Generic;
using Android.App;
using Android.Gms.Wallet;
using Android.OS;
using Com.Braintreepayments.Api.Interfaces;
using Com.Braintreepayments.Api.Models;

namespace Com.Braintreepayments.Api
{
	public class BraintreeFragment : Android.Support.V4.App.Fragment
	{
		public BraintreeFragment () { }

		internal Activity Host { get; private set; }
		internal string Authorization { get; private set; }

		public static BraintreeFragment NewInstance (Activity activity, string authorization)
		{
			if (activity == null)
				throw new Java.Lang.Exception ("Activity is null");
			if (string.IsNullOrEmpty (authorization))
				throw new Java.Lang.Exception ("Tokenization Key or client token was invalid.");
			return new BraintreeFragment { Host = activity, Authorization = authorization };
		}

		internal void PostNonce (string defaultNonce)
		{
			var nonce = new PaymentMethodNonce (defaultNonce);
			if (Host is IPaymentMethodNonceCreatedListener listener)
				Looper.MainLooper.Enqueue (() => listener.OnPaymentMethodNonceCreated (nonce), 0);
		}
	}

	public class AndroidPay : Java.Lang.Object
	{
		/// <summary>Gives the listener Braintree's gateway tokenization parameters and the card networks Braintree accepts.</summary>
		public static void GetTokenizationParameters (BraintreeFragment fragment, ITokenizationParametersListener listener)
		{
			var parameters = PaymentMethodTokenizationParameters.NewBuilder ()
				.SetPaymentMethodTokenizationType (WalletConstants.PaymentMethodTokenizationTypePaymentGateway)
				.AddParameter ("gateway", "braintree")
				.AddParameter ("braintree:clientKey", fragment.Authorization)
				.Build ();
			var networks = new List<Java.Lang.Integer> {
				new Java.Lang.Integer (WalletConstants.CardNetworkVisa),
				new Java.Lang.Integer (WalletConstants.CardNetworkMastercard),
				new Java.Lang.Integer (WalletConstants.CardNetworkAmex),
				new Java.Lang.Integer (WalletConstants.CardNetworkDiscover),
			};
			Looper.MainLooper.Enqueue (() => listener.OnResult (parameters, networks), 0);
		}

		public static void Tokenize (BraintreeFragment fragment, FullWallet wallet)
		{
			if (wallet?.PaymentMethodToken == null)
				return;
			fragment.PostNonce ("fake-android-pay-nonce");
		}
	}

	public class GooglePayment : Java.Lang.Object
	{
		public static void Tokenize (BraintreeFragment fragment, PaymentData paymentData)
		{
			if (paymentData?.PaymentMethodToken == null)
				return;
			fragment.PostNonce ("fake-google-pay-nonce");
		}
	}
}
