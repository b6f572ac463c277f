// Stands in for Google Play Services' advertising id (com.google.android.gms.ads.identifier:
// AdvertisingIdClient and its Info). The device has no advertising profile, so the id is the
// all-zero id that Android gives when ad personalisation is off.
using Android.Content;

namespace Android.Gms.Ads.Identifier
{
	public class AdvertisingIdClient : Java.Lang.Object
	{
		public static Info GetAdvertisingIdInfo (Context context) => new Info ("00000000-0000-0000-0000-000000000000");

		public sealed class Info : Java.Lang.Object
		{
			internal Info (string advertisingId)
			{
				Id = advertisingId;
			}

			public string Id { get; }
		}
	}
}
