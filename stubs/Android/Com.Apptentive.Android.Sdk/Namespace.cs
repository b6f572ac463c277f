// Stands in for the namespace Com.Apptentive.Android.Sdk of the Apptentive Android SDK (com.apptentive.android.sdk). The app imports the
// namespace but uses none of its types, so the namespace only has to exist for the import.
namespace Com.Apptentive.Android.Sdk
{
	internal static class NamespaceMarker
	{
	}
}
