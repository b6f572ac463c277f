// Stands in for the namespace Com.Google.Android.Gms.Common of Google Play Services' common classes under their Java package name (com.google.android.gms.common). The app imports the
// namespace but uses none of its types, so the namespace only has to exist for the import.
namespace Com.Google.Android.Gms.Common
{
	internal static class NamespaceMarker
	{
	}
}
