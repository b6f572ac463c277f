// Stands in for Google Play Services' Wallet request and result objects
// (com.google.android.gms.wallet: IsReadyToPayRequest, Cart, LineItem, MaskedWalletRequest,
// MaskedWallet, FullWalletRequest, FullWallet, PaymentMethodToken,
// PaymentMethodTokenizationParameters, TransactionInfo, CardRequirements, PaymentDataRequest,
// PaymentData, CardInfo). Requests keep what their builders set; results are made by the
// stand-in payment sheets (see WalletClass).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Gms.Identity.Intents.Model;
using Android.OS;
using Android.Runtime;

namespace Android.Gms.Wallet
{
	[Register ("com/google/android/gms/wallet/IsReadyToPayRequest", DoNotGenerateAcw = true)]
	public sealed class IsReadyToPayRequest : Java.Lang.Object
	{
		readonly List<int> paymentMethods = new List<int> (), cardNetworks = new List<int> ();

		IsReadyToPayRequest () { }

		public static Builder NewBuilder () => new Builder (new IsReadyToPayRequest ());

		[Register ("com/google/android/gms/wallet/IsReadyToPayRequest$Builder", DoNotGenerateAcw = true)]
		public sealed class Builder : Java.Lang.Object
		{
			readonly IsReadyToPayRequest r;
			internal Builder (IsReadyToPayRequest r) { this.r = r; }

			public Builder AddAllowedPaymentMethod (int paymentMethod)
			{
				r.paymentMethods.Add (paymentMethod);
				return this;
			}

			public Builder AddAllowedCardNetwork (int cardNetwork)
			{
				r.cardNetworks.Add (cardNetwork);
				return this;
			}

			public IsReadyToPayRequest Build () => r;
		}
	}

	[Register ("com/google/android/gms/wallet/LineItem", DoNotGenerateAcw = true)]
	public sealed class LineItem : Java.Lang.Object
	{
		string currencyCode, description, totalPrice;

		LineItem () { }

		public static Builder NewBuilder () => new Builder (new LineItem ());

		[Register ("com/google/android/gms/wallet/LineItem$Builder", DoNotGenerateAcw = true)]
		public sealed class Builder : Java.Lang.Object
		{
			readonly LineItem r;
			internal Builder (LineItem r) { this.r = r; }

			public Builder SetCurrencyCode (string currencyCode) { r.currencyCode = currencyCode; return this; }
			public Builder SetDescription (string description) { r.description = description; return this; }
			public Builder SetTotalPrice (string totalPrice) { r.totalPrice = totalPrice; return this; }
			public LineItem Build () => r;
		}
	}

	[Register ("com/google/android/gms/wallet/Cart", DoNotGenerateAcw = true)]
	public sealed class Cart : Java.Lang.Object
	{
		string currencyCode;
		List<LineItem> lineItems = new List<LineItem> ();

		Cart () { }

		public string TotalPrice { get; private set; }

		public static Builder NewBuilder () => new Builder (new Cart ());

		[Register ("com/google/android/gms/wallet/Cart$Builder", DoNotGenerateAcw = true)]
		public sealed class Builder : Java.Lang.Object
		{
			readonly Cart r;
			internal Builder (Cart r) { this.r = r; }

			public Builder SetCurrencyCode (string currencyCode) { r.currencyCode = currencyCode; return this; }
			public Builder SetTotalPrice (string totalPrice) { r.TotalPrice = totalPrice; return this; }
			public Builder SetLineItems (IList<LineItem> lineItems) { r.lineItems = lineItems.ToList (); return this; }
			public Cart Build () => r;
		}
	}

	[Register ("com/google/android/gms/wallet/PaymentMethodTokenizationParameters", DoNotGenerateAcw = true)]
	public sealed class PaymentMethodTokenizationParameters : Java.Lang.Object
	{
		int tokenizationType;
		readonly Dictionary<string, string> parameters = new Dictionary<string, string> ();

		PaymentMethodTokenizationParameters () { }

		public static Builder NewBuilder () => new Builder (new PaymentMethodTokenizationParameters ());

		[Register ("com/google/android/gms/wallet/PaymentMethodTokenizationParameters$Builder", DoNotGenerateAcw = true)]
		public sealed class Builder : Java.Lang.Object
		{
			readonly PaymentMethodTokenizationParameters r;
			internal Builder (PaymentMethodTokenizationParameters r) { this.r = r; }

			public Builder SetPaymentMethodTokenizationType (int type) { r.tokenizationType = type; return this; }
			public Builder AddParameter (string name, string value) { r.parameters[name] = value; return this; }
			public PaymentMethodTokenizationParameters Build () => r;
		}
	}

	[Register ("com/google/android/gms/wallet/MaskedWalletRequest", DoNotGenerateAcw = true)]
	public sealed class MaskedWalletRequest : Java.Lang.Object
	{
		PaymentMethodTokenizationParameters tokenization;
		readonly List<Java.Lang.Integer> cardNetworks = new List<Java.Lang.Integer> ();
		string merchantName, currencyCode, estimatedTotalPrice;
		Cart cart;

		MaskedWalletRequest () { }

		internal string MerchantTransactionId { get; private set; }

		public static Builder NewBuilder () => new Builder (new MaskedWalletRequest ());

		[Register ("com/google/android/gms/wallet/MaskedWalletRequest$Builder", DoNotGenerateAcw = true)]
		public sealed class Builder : Java.Lang.Object
		{
			readonly MaskedWalletRequest r;
			internal Builder (MaskedWalletRequest r) { this.r = r; }

			public Builder SetPaymentMethodTokenizationParameters (PaymentMethodTokenizationParameters parameters) { r.tokenization = parameters; return this; }
			public Builder AddAllowedCardNetworks (ICollection<Java.Lang.Integer> networks) { if (networks != null) r.cardNetworks.AddRange (networks); return this; }
			public Builder SetMerchantName (string merchantName) { r.merchantName = merchantName; return this; }
			public Builder SetCurrencyCode (string currencyCode) { r.currencyCode = currencyCode; return this; }
			public Builder SetEstimatedTotalPrice (string estimatedTotalPrice) { r.estimatedTotalPrice = estimatedTotalPrice; return this; }
			public Builder SetCart (Cart cart) { r.cart = cart; return this; }
			public MaskedWalletRequest Build () => r;
		}
	}

	[Register ("com/google/android/gms/wallet/MaskedWallet", DoNotGenerateAcw = true)]
	public sealed class MaskedWallet : Java.Lang.Object, IParcelable
	{
		internal MaskedWallet (string googleTransactionId, string merchantTransactionId)
		{
			GoogleTransactionId = googleTransactionId;
			MerchantTransactionId = merchantTransactionId;
		}

		public string GoogleTransactionId { get; }
		public string MerchantTransactionId { get; }
	}

	[Register ("com/google/android/gms/wallet/FullWalletRequest", DoNotGenerateAcw = true)]
	public sealed class FullWalletRequest : Java.Lang.Object
	{
		Cart cart;

		FullWalletRequest () { }

		internal string GoogleTransactionId { get; private set; }
		internal string MerchantTransactionId { get; private set; }

		public static Builder NewBuilder () => new Builder (new FullWalletRequest ());

		[Register ("com/google/android/gms/wallet/FullWalletRequest$Builder", DoNotGenerateAcw = true)]
		public sealed class Builder : Java.Lang.Object
		{
			readonly FullWalletRequest r;
			internal Builder (FullWalletRequest r) { this.r = r; }

			public Builder SetGoogleTransactionId (string id) { r.GoogleTransactionId = id; return this; }
			public Builder SetMerchantTransactionId (string id) { r.MerchantTransactionId = id; return this; }
			public Builder SetCart (Cart cart) { r.cart = cart; return this; }
			public FullWalletRequest Build () => r;
		}
	}

	[Register ("com/google/android/gms/wallet/PaymentMethodToken", DoNotGenerateAcw = true)]
	public sealed class PaymentMethodToken : Java.Lang.Object
	{
		internal PaymentMethodToken (int tokenizationType, string token)
		{
			PaymentMethodTokenizationType = tokenizationType;
			Token = token;
		}

		public int PaymentMethodTokenizationType { get; }
		public string Token { get; }
	}

	[Register ("com/google/android/gms/wallet/FullWallet", DoNotGenerateAcw = true)]
	public sealed class FullWallet : Java.Lang.Object, IParcelable
	{
		internal FullWallet (string googleTransactionId, string merchantTransactionId, PaymentMethodToken token)
		{
			GoogleTransactionId = googleTransactionId;
			MerchantTransactionId = merchantTransactionId;
			PaymentMethodToken = token;
		}

		public string GoogleTransactionId { get; }
		public string MerchantTransactionId { get; }
		public PaymentMethodToken PaymentMethodToken { get; }
	}

	[Register ("com/google/android/gms/wallet/TransactionInfo", DoNotGenerateAcw = true)]
	public sealed class TransactionInfo : Java.Lang.Object
	{
		int totalPriceStatus;
		string totalPrice, currencyCode;

		TransactionInfo () { }

		public static Builder NewBuilder () => new Builder (new TransactionInfo ());

		[Register ("com/google/android/gms/wallet/TransactionInfo$Builder", DoNotGenerateAcw = true)]
		public sealed class Builder : Java.Lang.Object
		{
			readonly TransactionInfo r;
			internal Builder (TransactionInfo r) { this.r = r; }

			public Builder SetTotalPriceStatus (int status) { r.totalPriceStatus = status; return this; }
			public Builder SetTotalPrice (string totalPrice) { r.totalPrice = totalPrice; return this; }
			public Builder SetCurrencyCode (string currencyCode) { r.currencyCode = currencyCode; return this; }
			public TransactionInfo Build () => r;
		}
	}

	[Register ("com/google/android/gms/wallet/CardRequirements", DoNotGenerateAcw = true)]
	public sealed class CardRequirements : Java.Lang.Object
	{
		readonly List<Java.Lang.Integer> networks = new List<Java.Lang.Integer> ();
		bool allowPrepaid, billingAddressRequired;
		int billingAddressFormat;

		CardRequirements () { }

		public static Builder NewBuilder () => new Builder (new CardRequirements ());

		[Register ("com/google/android/gms/wallet/CardRequirements$Builder", DoNotGenerateAcw = true)]
		public sealed class Builder : Java.Lang.Object
		{
			readonly CardRequirements r;
			internal Builder (CardRequirements r) { this.r = r; }

			public Builder AddAllowedCardNetworks (ICollection<Java.Lang.Integer> networks) { if (networks != null) r.networks.AddRange (networks); return this; }
			public Builder SetAllowPrepaidCards (bool allow) { r.allowPrepaid = allow; return this; }
			public Builder SetBillingAddressRequired (bool required) { r.billingAddressRequired = required; return this; }
			public Builder SetBillingAddressFormat (int format) { r.billingAddressFormat = format; return this; }
			public CardRequirements Build () => r;
		}
	}

	[Register ("com/google/android/gms/wallet/PaymentDataRequest", DoNotGenerateAcw = true)]
	public sealed class PaymentDataRequest : Java.Lang.Object
	{
		bool phoneNumberRequired, emailRequired, shippingAddressRequired, uiRequired;
		TransactionInfo transactionInfo;
		readonly List<Java.Lang.Integer> paymentMethods = new List<Java.Lang.Integer> ();
		CardRequirements cardRequirements;
		PaymentMethodTokenizationParameters tokenization;

		PaymentDataRequest () { }

		internal bool EmailRequired => emailRequired;

		public static Builder NewBuilder () => new Builder (new PaymentDataRequest ());

		[Register ("com/google/android/gms/wallet/PaymentDataRequest$Builder", DoNotGenerateAcw = true)]
		public sealed class Builder : Java.Lang.Object
		{
			readonly PaymentDataRequest r;
			internal Builder (PaymentDataRequest r) { this.r = r; }

			public Builder SetPhoneNumberRequired (bool required) { r.phoneNumberRequired = required; return this; }
			public Builder SetEmailRequired (bool required) { r.emailRequired = required; return this; }
			public Builder SetShippingAddressRequired (bool required) { r.shippingAddressRequired = required; return this; }
			public Builder SetTransactionInfo (TransactionInfo info) { r.transactionInfo = info; return this; }
			public Builder AddAllowedPaymentMethods (ICollection<Java.Lang.Integer> methods) { if (methods != null) r.paymentMethods.AddRange (methods); return this; }
			public Builder SetCardRequirements (CardRequirements requirements) { r.cardRequirements = requirements; return this; }
			public Builder SetPaymentMethodTokenizationParameters (PaymentMethodTokenizationParameters parameters) { r.tokenization = parameters; return this; }
			public Builder SetUiRequired (bool required) { r.uiRequired = required; return this; }
			public PaymentDataRequest Build () => r;
		}
	}

	[Register ("com/google/android/gms/wallet/CardInfo", DoNotGenerateAcw = true)]
	public sealed class CardInfo : Java.Lang.Object
	{
		internal CardInfo (UserAddress billingAddress) { BillingAddress = billingAddress; }

		public UserAddress BillingAddress { get; }
	}

	[Register ("com/google/android/gms/wallet/PaymentData", DoNotGenerateAcw = true)]
	public sealed class PaymentData : Java.Lang.Object, IParcelable
	{
		const string Extra = "com.google.android.gms.wallet.PaymentData";

		PaymentData (CardInfo cardInfo, PaymentMethodToken token)
		{
			CardInfo = cardInfo;
			PaymentMethodToken = token;
		}

		public CardInfo CardInfo { get; }
		public PaymentMethodToken PaymentMethodToken { get; }

		public static PaymentData GetFromIntent (Intent data) => data?.GetParcelableExtra (Extra) as PaymentData;

		internal static PaymentData For (PaymentDataRequest request) =>
			new PaymentData (new CardInfo (new UserAddress (WalletClass.PayerNameAnswer)), WalletClass.NewToken ());

		internal static Intent ToIntent (PaymentData paymentData)
		{
			var data = new Intent ();
			data.PutExtra (Extra, paymentData);
			return data;
		}
	}
}
