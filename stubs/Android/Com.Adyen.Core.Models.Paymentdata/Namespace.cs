// Stands in for the namespace Com.Adyen.Core.Models.Paymentdata of the Adyen Android checkout SDK's payment data models (com.adyen.core.models.paymentdata). The app imports the
// namespace but uses none of its types, so the namespace only has to exist for the import.
namespace Com.Adyen.Core.Models.Paymentdata
{
	internal static class NamespaceMarker
	{
	}
}
