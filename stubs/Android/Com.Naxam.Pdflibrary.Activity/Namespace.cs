// Stands in for the namespace Com.Naxam.Pdflibrary.Activity of Naxam's PDF viewer library activities (com.naxam.pdflibrary.activity). The app imports the
// namespace but uses none of its types, so the namespace only has to exist for the import.
namespace Com.Naxam.Pdflibrary.Activity
{
	internal static class NamespaceMarker
	{
	}
}
