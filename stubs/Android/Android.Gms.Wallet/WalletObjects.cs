// Stands in for Google Play Services' Wallet request and result objects
// (com.google.android.gms.wallet: IsReadyToPayRequest, Cart, LineItem, MaskedWalletRequest,
// MaskedWallet, FullWalletRequest, FullWallet, PaymentMethodToken,
// PaymentMethodTokenizationParameters, TransactionInfo, CardRequirements, PaymentDataRequest,
// PaymentData, CardInfo). No request is read back, so the builders keep nothing; results are made
// by the stand-in payment sheets (see WalletClass).
using System.Collections.Generic;
using Android.Content;
using Android.Gms.Identity.Intents.Model;
using Android.OS;

namespace Android.Gms.Wallet
{
	/// <summary>
	/// Request builders return the object they were made with; the result objects are built
	/// internally and carry only transaction IDs, a token and a billing address.
	/// </summary>
	public sealed class IsReadyToPayRequest : Java.Lang.Object
	{
		IsReadyToPayRequest () { }

		public static Builder NewBuilder () => new Builder (new IsReadyToPayRequest ());

		public sealed class Builder : Java.Lang.Object
		{
			readonly IsReadyToPayRequest r;
			internal Builder (IsReadyToPayRequest r) { this.r = r; }

			public Builder AddAllowedPaymentMethod (int paymentMethod) => this;

			public Builder AddAllowedCardNetwork (int cardNetwork) => this;

			public IsReadyToPayRequest Build () => r;
		}
	}

	public sealed class LineItem : Java.Lang.Object
	{
		LineItem () { }

		public static Builder NewBuilder () => new Builder (new LineItem ());

		public sealed class Builder : Java.Lang.Object
		{
			readonly LineItem r;
			internal Builder (LineItem r) { this.r = r; }

			public Builder SetCurrencyCode (string currencyCode) => this;
			public Builder SetDescription (string description) => this;
			public Builder SetTotalPrice (string totalPrice) => this;
			public LineItem Build () => r;
		}
	}

	public sealed class Cart : Java.Lang.Object
	{
		Cart () { }

		/// <summary>
		/// Only the total price is kept; currency and line items are dropped.
		/// </summary>
		public string TotalPrice { get; private set; }

		public static Builder NewBuilder () => new Builder (new Cart ());

		public sealed class Builder : Java.Lang.Object
		{
			readonly Cart r;
			internal Builder (Cart r) { this.r = r; }

			public Builder SetCurrencyCode (string currencyCode) => this;
			public Builder SetTotalPrice (string totalPrice) { r.TotalPrice = totalPrice; return this; }
			public Builder SetLineItems (IList<LineItem> lineItems) => this;
			public Cart Build () => r;
		}
	}

	public sealed class PaymentMethodTokenizationParameters : Java.Lang.Object
	{
		PaymentMethodTokenizationParameters () { }

		public static Builder NewBuilder () => new Builder (new PaymentMethodTokenizationParameters ());

		public sealed class Builder : Java.Lang.Object
		{
			readonly PaymentMethodTokenizationParameters r;
			internal Builder (PaymentMethodTokenizationParameters r) { this.r = r; }

			public Builder SetPaymentMethodTokenizationType (int type) => this;
			public Builder AddParameter (string name, string value) => this;
			public PaymentMethodTokenizationParameters Build () => r;
		}
	}

	public sealed class MaskedWalletRequest : Java.Lang.Object
	{
		MaskedWalletRequest () { }

		public static Builder NewBuilder () => new Builder (new MaskedWalletRequest ());

		public sealed class Builder : Java.Lang.Object
		{
			readonly MaskedWalletRequest r;
			internal Builder (MaskedWalletRequest r) { this.r = r; }

			public Builder SetPaymentMethodTokenizationParameters (PaymentMethodTokenizationParameters parameters) => this;
			public Builder AddAllowedCardNetworks (ICollection<Java.Lang.Integer> networks) => this;
			public Builder SetMerchantName (string merchantName) => this;
			public Builder SetCurrencyCode (string currencyCode) => this;
			public Builder SetEstimatedTotalPrice (string estimatedTotalPrice) => this;
			public Builder SetCart (Cart cart) => this;
			public MaskedWalletRequest Build () => r;
		}
	}

	public sealed class MaskedWallet : Java.Lang.Object, IParcelable
	{
		/// <summary>
		/// Only the two transaction IDs are carried; the Play Services MaskedWallet also holds the
		/// buyer's email, addresses and payment descriptions.
		/// </summary>
		internal MaskedWallet (string googleTransactionId, string merchantTransactionId)
		{
			GoogleTransactionId = googleTransactionId;
			MerchantTransactionId = merchantTransactionId;
		}

		public string GoogleTransactionId { get; }
		public string MerchantTransactionId { get; }
	}

	public sealed class FullWalletRequest : Java.Lang.Object
	{
		FullWalletRequest () { }

		internal string GoogleTransactionId { get; private set; }
		internal string MerchantTransactionId { get; private set; }

		public static Builder NewBuilder () => new Builder (new FullWalletRequest ());

		public sealed class Builder : Java.Lang.Object
		{
			readonly FullWalletRequest r;
			internal Builder (FullWalletRequest r) { this.r = r; }

			public Builder SetGoogleTransactionId (string id) { r.GoogleTransactionId = id; return this; }
			public Builder SetMerchantTransactionId (string id) { r.MerchantTransactionId = id; return this; }
			public Builder SetCart (Cart cart) => this;
			public FullWalletRequest Build () => r;
		}
	}

	public sealed class PaymentMethodToken : Java.Lang.Object
	{
		internal PaymentMethodToken (string token) { Token = token; }

		public string Token { get; }
	}

	public sealed class FullWallet : Java.Lang.Object, IParcelable
	{
		/// <summary>
		/// Only the IDs and the token are carried; the Play Services FullWallet also gives the
		/// buyer's email, billing address and card details.
		/// </summary>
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

	public sealed class TransactionInfo : Java.Lang.Object
	{
		TransactionInfo () { }

		public static Builder NewBuilder () => new Builder (new TransactionInfo ());

		public sealed class Builder : Java.Lang.Object
		{
			readonly TransactionInfo r;
			internal Builder (TransactionInfo r) { this.r = r; }

			public Builder SetTotalPriceStatus (int status) => this;
			public Builder SetTotalPrice (string totalPrice) => this;
			public Builder SetCurrencyCode (string currencyCode) => this;
			public TransactionInfo Build () => r;
		}
	}

	public sealed class CardRequirements : Java.Lang.Object
	{
		CardRequirements () { }

		public static Builder NewBuilder () => new Builder (new CardRequirements ());

		public sealed class Builder : Java.Lang.Object
		{
			readonly CardRequirements r;
			internal Builder (CardRequirements r) { this.r = r; }

			public Builder AddAllowedCardNetworks (ICollection<Java.Lang.Integer> networks) => this;
			public Builder SetAllowPrepaidCards (bool allow) => this;
			public Builder SetBillingAddressRequired (bool required) => this;
			public Builder SetBillingAddressFormat (int format) => this;
			public CardRequirements Build () => r;
		}
	}

	public sealed class PaymentDataRequest : Java.Lang.Object
	{
		PaymentDataRequest () { }

		public static Builder NewBuilder () => new Builder (new PaymentDataRequest ());

		public sealed class Builder : Java.Lang.Object
		{
			readonly PaymentDataRequest r;
			internal Builder (PaymentDataRequest r) { this.r = r; }

			public Builder SetPhoneNumberRequired (bool required) => this;
			public Builder SetEmailRequired (bool required) => this;
			public Builder SetShippingAddressRequired (bool required) => this;
			public Builder SetTransactionInfo (TransactionInfo info) => this;
			public Builder AddAllowedPaymentMethods (ICollection<Java.Lang.Integer> methods) => this;
			public Builder SetCardRequirements (CardRequirements requirements) => this;
			public Builder SetPaymentMethodTokenizationParameters (PaymentMethodTokenizationParameters parameters) => this;
			public Builder SetUiRequired (bool required) => this;
			public PaymentDataRequest Build () => r;
		}
	}

	public sealed class CardInfo : Java.Lang.Object
	{
		internal CardInfo (UserAddress billingAddress) { BillingAddress = billingAddress; }

		public UserAddress BillingAddress { get; }
	}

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

		/// <summary>
		/// The request is ignored: every PaymentData gets a billing address named
		/// WalletClass.PayerName and a token from WalletClass.NewToken, even when no billing
		/// address was asked for, a case where Play Services leaves it null; no email or shipping
		/// address is ever set.
		/// </summary>
		internal static PaymentData For (PaymentDataRequest request) =>
			new PaymentData (new CardInfo (new UserAddress (WalletClass.PayerName)), WalletClass.NewToken ());

		internal static Intent ToIntent (PaymentData paymentData)
		{
			var data = new Intent ();
			data.PutExtra (Extra, paymentData);
			return data;
		}
	}
}
