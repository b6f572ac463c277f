// Stands in for the Braintree Android SDK's payment method nonce
// (com.braintreepayments.api.models.PaymentMethodNonce): the one-time reference to a payment
// method that the app passes on to its server.
using Android.OS;

namespace Com.Braintreepayments.Api.Models
{
	public class PaymentMethodNonce : Java.Lang.Object, IParcelable
	{
		internal PaymentMethodNonce (string nonce)
		{
			Nonce = nonce;
		}

		public string Nonce { get; }
	}
}
