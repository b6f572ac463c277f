// Stands in for the namespace Naxam.BraintreeDropIn.Droid of Naxam's Xamarin binding of the Braintree drop-in UI. The app imports the
// namespace but uses none of its types, so the namespace only has to exist for the import.
namespace Naxam.BraintreeDropIn.Droid
{
	internal static class NamespaceMarker
	{
	}
}
