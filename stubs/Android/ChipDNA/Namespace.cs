// Stands in for the namespace ChipDNA of Creditcall's ChipDNA card terminal SDK. The app imports the
// namespace but uses none of its types, so the namespace only has to exist for the import.
namespace ChipDNA
{
	internal static class NamespaceMarker
	{
	}
}
