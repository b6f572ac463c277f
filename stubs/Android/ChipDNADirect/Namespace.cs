// Stands in for the namespace ChipDNADirect of Creditcall's ChipDNA Direct card terminal SDK. The app imports the
// namespace but uses none of its types, so the namespace only has to exist for the import.
namespace ChipDNADirect
{
	internal static class NamespaceMarker
	{
	}
}
