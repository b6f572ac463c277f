// Stands in for the namespace Com.Braintreepayments.Api.Exceptions of the Braintree Android SDK's exceptions (com.braintreepayments.api.exceptions). The app imports the
// namespace but uses none of its types, so the namespace only has to exist for the import.
namespace Com.Braintreepayments.Api.Exceptions
{
	internal static class NamespaceMarker
	{
	}
}
