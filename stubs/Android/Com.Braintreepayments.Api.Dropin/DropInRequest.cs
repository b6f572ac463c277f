// Stands in for Braintree's drop-in payment UI (com.braintreepayments.api.dropin: DropInRequest
// and DropInResult). The drop-in screen answers "cancelled" unless a test sets
// DropInRequest.NonceAnswer; then it returns a DropInResult with that nonce (and device data when
// it was asked for).
using System;
using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.OS;
using Com.Braintreepayments.Api.Models;

namespace Com.Braintreepayments.Api.Dropin
{
	public class DropInRequest : Java.Lang.Object
	{
		/// <summary>The nonce of the card the user pays with; null (the default) means the user cancels.</summary>
		public static string NonceAnswer { get; set; }

		bool collectDeviceData;

		// The drop-in only answers; what it would show is not kept.
		public DropInRequest ClientToken (string clientToken) => this;
		public DropInRequest DisableAndroidPay () => this;

		public DropInRequest CollectDeviceData (bool collectDeviceData)
		{
			this.collectDeviceData = collectDeviceData;
			return this;
		}

		public DropInRequest Amount (string amount) => this;
		public DropInRequest RequestThreeDSecureVerification (bool requestThreeDSecure) => this;

		/// <summary>The Intent that opens the drop-in; start it for a result.</summary>
		public Intent GetIntent (Context context)
		{
			bool deviceData = collectDeviceData;
			return AnswerActivity.IntentFor (context, () => {
				string nonce = NonceAnswer;
				if (nonce == null)
					return (Result.Canceled, null);
				var data = new Intent ();
				data.PutExtra (DropInResult.ExtraDropInResult, new DropInResult (
					new PaymentMethodNonce (nonce),
					deviceData ? "{\"correlation_id\":\"" + Guid.NewGuid ().ToString ("N") + "\"}" : null));
				return (Result.Ok, data);
			});
		}
	}

	public class DropInResult : Java.Lang.Object, IParcelable
	{
		public const string ExtraDropInResult = "com.braintreepayments.api.dropin.EXTRA_DROP_IN_RESULT";
		public const string ExtraError = "com.braintreepayments.api.dropin.EXTRA_ERROR";

		internal DropInResult (PaymentMethodNonce nonce, string deviceData)
		{
			PaymentMethodNonce = nonce;
			DeviceData = deviceData;
		}

		public PaymentMethodNonce PaymentMethodNonce { get; }
		public string DeviceData { get; }
	}
}
