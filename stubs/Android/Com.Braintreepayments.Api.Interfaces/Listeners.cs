// Stands in for the Braintree Android SDK's listener interfaces
// (com.braintreepayments.api.interfaces: BraintreeListener, PaymentMethodNonceCreatedListener,
// TokenizationParametersListener).
using System.Collections.Generic;
using Android.Gms.Wallet;
using Android.Runtime;
using Com.Braintreepayments.Api.Models;

namespace Com.Braintreepayments.Api.Interfaces
{
	/// <summary>
	/// Callback interfaces with no behaviour of their own; implementers supply every method body.
	/// </summary>
	public interface IBraintreeListener : IJavaObject
	{
	}

	public interface IPaymentMethodNonceCreatedListener : IBraintreeListener
	{
		void OnPaymentMethodNonceCreated (PaymentMethodNonce paymentMethodNonce);
	}

	public interface ITokenizationParametersListener : IJavaObject
	{
		void OnResult (PaymentMethodTokenizationParameters parameters, ICollection<Java.Lang.Integer> allowedCardNetworks);
	}
}
