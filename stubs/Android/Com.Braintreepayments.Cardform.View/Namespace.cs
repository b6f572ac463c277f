// Stands in for the namespace Com.Braintreepayments.Cardform.View of Braintree's card form views (com.braintreepayments.cardform.view). The app imports the
// namespace but uses none of its types, so the namespace only has to exist for the import.
namespace Com.Braintreepayments.Cardform.View
{
	internal static class NamespaceMarker
	{
	}
}
