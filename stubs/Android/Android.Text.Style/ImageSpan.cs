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
		// The text shows as its plain text, so the image is not kept.
		public ImageSpan (Drawable d, SpanAlign verticalAlignment) { }
	}
}
