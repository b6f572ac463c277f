// Stand-in for Android.Text.Style: an image put into a run of text.
using Android.Graphics.Drawables;

namespace Android.Text.Style
{
	public enum SpanAlign
	{
		Bottom = 0,
	}

	public class ImageSpan : Java.Lang.Object
	{
		public ImageSpan (Drawable d, SpanAlign verticalAlignment) { Drawable = d; VerticalAlignment = verticalAlignment; }
		public Drawable Drawable { get; }
		public SpanAlign VerticalAlignment { get; }
	}
}
