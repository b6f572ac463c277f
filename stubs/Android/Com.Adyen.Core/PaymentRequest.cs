// Stands in for the Adyen Android checkout SDK's payment flow (com.adyen.core.PaymentRequest).
// There is no Adyen service: the flow asks the app for its payment setup data, as the SDK does, and
// then the shopper cancels, unless a test sets PaymentRequest.PayloadAnswer; then the payment is
// processed with that payload.
using System;
using System.Text;
using Android.Content;
using Android.OS;
using Com.Adyen.Core.Interfaces;
using Com.Adyen.Core.Models;

namespace Com.Adyen.Core
{
	public class PaymentRequest : Java.Lang.Object
	{
		/// <summary>The payload of a processed payment; null (the default) means the shopper cancels.</summary>
		public static string PayloadAnswer { get; set; }

		readonly Context context;
		readonly IPaymentRequestListener listener;
		volatile bool started, cancelled;

		public PaymentRequest (Context context, IPaymentRequestListener listener)
		{
			this.context = context;
			this.listener = listener ?? throw new Java.Lang.Exception ("listener must not be null");
		}

		public void Start ()
		{
			if (started)
				throw new Java.Lang.Exception ("The payment request has already been started.");
			started = true;
			string token = Convert.ToBase64String (Encoding.UTF8.GetBytes ("{\"sdkVersion\":\"1.10.0\",\"deviceIdentifier\":\"" + Guid.NewGuid ().ToString ("N") + "\"}"));
			Looper.MainLooper.Enqueue (() => {
				if (!cancelled)
					listener.OnPaymentDataRequested (this, token, new DataCallback (this));
			}, 0);
		}

		public void Cancel () => cancelled = true;

		void Received (byte[] paymentData)
		{
			Looper.MainLooper.Enqueue (() => {
				if (cancelled)
					return;
				string payload = PayloadAnswer;
				var result = payload != null
					? new PaymentRequestResult (new Payment (payload), null)
					: new PaymentRequestResult (null, new Java.Lang.Throwable ("Cancelled"));
				listener.OnPaymentResult (this, result);
			}, 0);
		}

		sealed class DataCallback : Java.Lang.Object, IPaymentDataCallback
		{
			readonly PaymentRequest request;
			public DataCallback (PaymentRequest request) { this.request = request; }
			public void CompletionWithPaymentData (byte[] paymentData) => request.Received (paymentData);
		}
	}
}
