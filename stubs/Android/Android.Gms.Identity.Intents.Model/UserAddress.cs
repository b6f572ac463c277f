// Stands in for Google Play Services' postal address of a wallet user
// (com.google.android.gms.identity.intents.model.UserAddress): the billing address that a paid
// Google Pay sheet returns in the card info.

namespace Android.Gms.Identity.Intents.Model
{
	public sealed class UserAddress : Java.Lang.Object
	{
		internal UserAddress (string name) { Name = name; }

		public string Name { get; }
	}
}
