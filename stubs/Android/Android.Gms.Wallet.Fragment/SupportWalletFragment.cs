// Stands in for Google Play Services' Android Pay button fragment
// (com.google.android.gms.wallet.fragment: SupportWalletFragment, WalletFragmentOptions,
// WalletFragmentStyle, WalletFragmentInitParams and their constants). The fragment's view is a
// "Buy with Android Pay" button; tapping it opens the Android Pay chooser for the masked wallet
// request it was initialised with, whose answer (cancelled unless WalletClass.PayAnswer is set)
// reaches the host activity's OnActivityResult with the masked-wallet request code.
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.Gms.Wallet.Fragment
{
	/// <summary>
	/// Options and init params are read only when the view is built and when the button is tapped;
	/// a tap before Initialize, or while detached, does nothing.
	/// </summary>
	public static class BuyButtonText
	{
		public const int BuyWith = 5;
	}

	public static class BuyButtonAppearance
	{
		public const int AndroidPayDark = 4;
	}

	public static class Dimension
	{
		public const int MatchParent = -1;
	}

	public static class WalletFragmentMode
	{
		public const int BuyButton = 1;
	}

	public sealed class WalletFragmentStyle : Java.Lang.Object
	{
		internal int buyButtonText;

		public WalletFragmentStyle SetBuyButtonText (int buyButtonText)
		{
			this.buyButtonText = buyButtonText;
			return this;
		}

		/// <summary>
		/// Appearance and width are ignored; only the text setting changes the button.
		/// </summary>
		public WalletFragmentStyle SetBuyButtonAppearance (int buyButtonAppearance) => this;
		public WalletFragmentStyle SetBuyButtonWidth (int width) => this;
	}

	public sealed class WalletFragmentOptions : Java.Lang.Object
	{
		internal WalletFragmentStyle style = new WalletFragmentStyle ();

		WalletFragmentOptions () { }

		public static Builder NewBuilder () => new Builder (new WalletFragmentOptions ());

		public sealed class Builder : Java.Lang.Object
		{
			readonly WalletFragmentOptions r;
			internal Builder (WalletFragmentOptions r) { this.r = r; }

			/// <summary>
			/// Environment, theme and mode are ignored, so the fragment is always a buy button,
			/// whatever mode is set.
			/// </summary>
			public Builder SetEnvironment (int environment) => this;
			public Builder SetFragmentStyle (WalletFragmentStyle style) { r.style = style; return this; }
			public Builder SetTheme (int theme) => this;
			public Builder SetMode (int mode) => this;
			public WalletFragmentOptions Build () => r;
		}
	}

	public sealed class WalletFragmentInitParams : Java.Lang.Object
	{
		internal MaskedWalletRequest maskedWalletRequest;
		internal int maskedWalletRequestCode = -1;

		WalletFragmentInitParams () { }

		public static Builder NewBuilder () => new Builder (new WalletFragmentInitParams ());

		public sealed class Builder : Java.Lang.Object
		{
			readonly WalletFragmentInitParams r;
			internal Builder (WalletFragmentInitParams r) { this.r = r; }

			public Builder SetMaskedWalletRequest (MaskedWalletRequest request) { r.maskedWalletRequest = request; return this; }
			public Builder SetMaskedWalletRequestCode (int requestCode) { r.maskedWalletRequestCode = requestCode; return this; }
			public WalletFragmentInitParams Build () => r;
		}
	}

	public sealed class SupportWalletFragment : Android.Support.V4.App.Fragment
	{
		WalletFragmentOptions options;
		WalletFragmentInitParams initParams;

		public SupportWalletFragment () { }

		public static SupportWalletFragment NewInstance (WalletFragmentOptions options) =>
			new SupportWalletFragment { options = options };

		public void Initialize (WalletFragmentInitParams initParams)
		{
			if (this.initParams != null)
				throw new Java.Lang.Exception ("initialize(WalletFragmentInitParams) was called more than once.");
			this.initParams = initParams;
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var button = new Button (inflater?.Context ?? Activity);
			button.Text = options?.style.buyButtonText == BuyButtonText.BuyWith ? "Buy with Android Pay" : "Buy with Google";
			button.Click += (s, e) => {
				if (initParams == null || Activity == null)
					return;
				MaskedWalletFlow.Show (Activity, initParams.maskedWalletRequest, initParams.maskedWalletRequestCode);
			};
			return button;
		}
	}
}
