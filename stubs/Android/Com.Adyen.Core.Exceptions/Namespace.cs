// Stands in for the namespace Com.Adyen.Core.Exceptions of the Adyen Android checkout SDK's exceptions (com.adyen.core.exceptions). The app imports the
// namespace but uses none of its types, so the namespace only has to exist for the import.
namespace Com.Adyen.Core.Exceptions
{
	internal static class NamespaceMarker
	{
	}
}
