// Stands in for the namespace Naxam.Controls.ChipDNA of Naxam's Xamarin controls for the ChipDNA card terminal SDK. The app imports the
// namespace but uses none of its types, so the namespace only has to exist for the import.
namespace Naxam.Controls.ChipDNA
{
	internal static class NamespaceMarker
	{
	}
}
