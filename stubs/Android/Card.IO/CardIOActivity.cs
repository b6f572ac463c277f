// Stands in for card.io's card scanner (io.card.payment: CardIOActivity, CreditCard, CardType).
// There is no camera scan: the scanner screen answers "cancelled" unless a test sets
// CardIOActivity.ScanAnswer to a card; then it returns that card as its scan result.
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;

namespace Card.IO
{
	/// <summary>
	/// Imitates the card scanner without a camera. OnCreate sets the activity result at once from
	/// the static ScanAnswer, and OnResume then closes the screen. The real scanner instead shows a
	/// camera preview and returns only after a scan or a user cancel.
	/// </summary>
	public sealed class CardType : Java.Lang.Object
	{
		CardType (string name) { this.name = name; }

		readonly string name;

		public static CardType Amex { get; } = new CardType ("AmEx");
		public static CardType Dinersclub { get; } = new CardType ("DinersClub");
		public static CardType Discover { get; } = new CardType ("Discover");
		public static CardType Jcb { get; } = new CardType ("JCB");
		public static CardType Mastercard { get; } = new CardType ("MasterCard");
		public static CardType Visa { get; } = new CardType ("Visa");
		public static CardType Maestro { get; } = new CardType ("Maestro");
		public static CardType Unknown { get; } = new CardType ("Unknown");

		/// <summary>The card's network, from its number's leading digits.</summary>
		public static CardType FromCardNumber (string number)
		{
			string n = new string ((number ?? "").Where (char.IsDigit).ToArray ());
			bool Starts (params string[] prefixes) => prefixes.Any (n.StartsWith);
			int Lead (int digits) => n.Length >= digits ? int.Parse (n.Substring (0, digits)) : -1;
			if (Starts ("34", "37"))
				return Amex;
			if (Starts ("300", "301", "302", "303", "304", "305", "309", "36", "38", "39"))
				return Dinersclub;
			if (Starts ("6011", "65") || (Lead (3) >= 644 && Lead (3) <= 649) || (Lead (6) >= 622126 && Lead (6) <= 622925))
				return Discover;
			if (Lead (4) >= 3528 && Lead (4) <= 3589)
				return Jcb;
			if ((Lead (2) >= 51 && Lead (2) <= 55) || (Lead (4) >= 2221 && Lead (4) <= 2720))
				return Mastercard;
			if (Starts ("4"))
				return Visa;
			if (Starts ("50", "56", "57", "58", "6"))
				return Maestro;
			return Unknown;
		}

		public override string ToString () => name;
	}

	public class CreditCard : Java.Lang.Object, IParcelable
	{
		public CreditCard (string number, int month, int year, string code, string postalCode)
		{
			CardNumber = number;
			ExpiryMonth = month;
			ExpiryYear = year;
			Cvv = code;
			PostalCode = postalCode;
		}

		public string CardNumber { get; set; }
		public int ExpiryMonth { get; set; }
		public int ExpiryYear { get; set; }
		public string Cvv { get; set; }
		public string PostalCode { get; set; }
		public CardType CardType => CardType.FromCardNumber (CardNumber);
	}

	public class CardIOActivity : Activity
	{
		public const string ExtraScanResult = "io.card.payment.scanResult";

		/// <summary>The card the scanner reads; null (the default) means the user cancels the scan.</summary>
		public static CreditCard ScanAnswer { get; set; }

		public CardIOActivity () { }

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			var card = ScanAnswer;
			if (card == null) {
				SetResult (Result.Canceled);
			} else {
				var data = new Intent ();
				data.PutExtra (ExtraScanResult, card);
				SetResult (Result.Ok, data);
			}
		}

		protected override void OnResume ()
		{
			base.OnResume ();
			Looper.MainLooper.Enqueue (() => { if (!IsFinishing) Finish (); }, 0);
		}
	}
}
