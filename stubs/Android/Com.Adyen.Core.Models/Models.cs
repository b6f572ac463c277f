// Stands in for the Adyen Android checkout SDK's models (com.adyen.core.models:
// Payment, PaymentRequestResult).

namespace Com.Adyen.Core.Models
{
	public class Payment : Java.Lang.Object
	{
		internal Payment (string payload) { Payload = payload; }

		/// <summary>The signed result the merchant's server verifies with Adyen.</summary>
		public string Payload { get; }
	}

	public class PaymentRequestResult : Java.Lang.Object
	{
		internal PaymentRequestResult (Payment payment, Java.Lang.Throwable error)
		{
			Payment = payment;
			Error = error;
		}

		public bool IsProcessed => Payment != null;
		public Payment Payment { get; }
		public Java.Lang.Throwable Error { get; }
	}
}
