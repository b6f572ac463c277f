// Stands in for the namespace CommonMark.Syntax of CommonMark.NET's syntax tree (CommonMark.Syntax). The app imports the
// namespace but uses none of its types, so the namespace only has to exist for the import.
namespace CommonMark.Syntax
{
	internal static class NamespaceMarker
	{
	}
}
