// Stands in for the namespace Com.Adyen.Core.Services of the Adyen Android checkout SDK's services (com.adyen.core.services). The app imports the
// namespace but uses none of its types, so the namespace only has to exist for the import.
namespace Com.Adyen.Core.Services
{
	internal static class NamespaceMarker
	{
	}
}
