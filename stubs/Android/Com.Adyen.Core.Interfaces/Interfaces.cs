// Stands in for the Adyen Android checkout SDK's callback interfaces
// (com.adyen.core.interfaces: PaymentRequestListener, PaymentDataCallback, HttpResponseCallback).
using Android.Runtime;
using Com.Adyen.Core.Models;

namespace Com.Adyen.Core.Interfaces
{
	public interface IPaymentRequestListener : IJavaObject
	{
		void OnPaymentDataRequested (PaymentRequest paymentRequest, string token, IPaymentDataCallback callback);
		void OnPaymentResult (PaymentRequest paymentRequest, PaymentRequestResult paymentResult);
	}

	public interface IPaymentDataCallback : IJavaObject
	{
		void CompletionWithPaymentData (byte[] paymentData);
	}

	public interface IHttpResponseCallback : IJavaObject
	{
	}
}
