// Stands in for the namespace AndroidHUD of AndHUD, the Xamarin.Android progress overlay library. The app imports the
// namespace but uses none of its types, so the namespace only has to exist for the import.
namespace AndroidHUD
{
	internal static class NamespaceMarker
	{
	}
}
