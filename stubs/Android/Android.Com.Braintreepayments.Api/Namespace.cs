// Stands in for the namespace Android.Com.Braintreepayments.Api of the Braintree Android SDK (its Android.Com.Braintreepayments.Api binding namespace). The app imports the
// namespace but uses none of its types, so the namespace only has to exist for the import.
namespace Android.Com.Braintreepayments.Api
{
	internal static class NamespaceMarker
	{
	}
}
