// Stands in for the namespace Kbc.Dev.Sdk of the KBC developer SDK. The app imports the
// namespace but uses none of its types, so the namespace only has to exist for the import.
namespace Kbc.Dev.Sdk
{
	internal static class NamespaceMarker
	{
	}
}
