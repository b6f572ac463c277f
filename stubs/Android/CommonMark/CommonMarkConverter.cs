// Stands in for CommonMark.NET's converter (CommonMark.CommonMarkConverter): Markdown to HTML by
// the CommonMark specification, done here by Markdig's CommonMark pipeline.

namespace CommonMark
{
	public static class CommonMarkConverter
	{
		static readonly Markdig.MarkdownPipeline pipeline = new Markdig.MarkdownPipelineBuilder ().Build ();

		/// <summary>Converts Markdown source to HTML; null gives null.</summary>
		public static string Convert (string source)
		{
			if (source == null)
				return null;
			return Markdig.Markdown.ToHtml (source, pipeline);
		}
	}
}
