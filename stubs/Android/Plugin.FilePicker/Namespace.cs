// Stands in for the namespace Plugin.FilePicker of Xamarin's FilePicker plugin. The app imports the
// namespace but uses none of its types, so the namespace only has to exist for the import.
namespace Plugin.FilePicker
{
	internal static class NamespaceMarker
	{
	}
}
