// Stands in for the Adyen Android checkout SDK's callback interfaces
// (com.adyen.core.interfaces: PaymentRequestListener, PaymentDataCallback, HttpResponseCallback).
using Android.Runtime;
using Com.Adyen.Core.Models;

namespace Com.Adyen.Core.Interfaces
{
	[Register ("com/adyen/core/interfaces/PaymentRequestListener", DoNotGenerateAcw = true)]
	public interface IPaymentRequestListener : IJavaObject
	{
		void OnPaymentDataRequested (PaymentRequest paymentRequest, string token, IPaymentDataCallback callback);
		void OnPaymentResult (PaymentRequest paymentRequest, PaymentRequestResult paymentResult);
	}

	[Register ("com/adyen/core/interfaces/PaymentDataCallback", DoNotGenerateAcw = true)]
	public interface IPaymentDataCallback : IJavaObject
	{
		void CompletionWithPaymentData (byte[] paymentData);
	}

	[Register ("com/adyen/core/interfaces/HttpResponseCallback", DoNotGenerateAcw = true)]
	public interface IHttpResponseCallback : IJavaObject
	{
		void OnSuccess (byte[] response);
		void OnFailure (Java.Lang.Throwable e);
	}
}
