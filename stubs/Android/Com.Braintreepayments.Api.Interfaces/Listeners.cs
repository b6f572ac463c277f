// Stands in for the Braintree Android SDK's listener interfaces
// (com.braintreepayments.api.interfaces: BraintreeListener, PaymentMethodNonceCreatedListener,
// TokenizationParametersListener).
using System.Collections.Generic;
using Android.Gms.Wallet;
using Android.Runtime;
using Com.Braintreepayments.Api.Models;

namespace Com.Braintreepayments.Api.Interfaces
{
	[Register ("com/braintreepayments/api/interfaces/BraintreeListener", DoNotGenerateAcw = true)]
	public interface IBraintreeListener : IJavaObject
	{
	}

	[Register ("com/braintreepayments/api/interfaces/PaymentMethodNonceCreatedListener", DoNotGenerateAcw = true)]
	public interface IPaymentMethodNonceCreatedListener : IBraintreeListener
	{
		void OnPaymentMethodNonceCreated (PaymentMethodNonce paymentMethodNonce);
	}

	[Register ("com/braintreepayments/api/interfaces/TokenizationParametersListener", DoNotGenerateAcw = true)]
	public interface ITokenizationParametersListener : IJavaObject
	{
		void OnResult (PaymentMethodTokenizationParameters parameters, ICollection<Java.Lang.Integer> allowedCardNetworks);
	}
}
