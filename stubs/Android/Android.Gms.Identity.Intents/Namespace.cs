// Stands in for the namespace Android.Gms.Identity.Intents of Google Play Services' identity intents (com.google.android.gms.identity.intents). The app imports the
// namespace but uses none of its types, so the namespace only has to exist for the import.
namespace Android.Gms.Identity.Intents
{
	internal static class NamespaceMarker
	{
	}
}
