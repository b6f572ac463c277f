// Stand-in for Android's drawables: what a view shows as background or image. Nothing is drawn, so
// only what is read back is kept (a bitmap, a colour, a colour filter). Drawables of the app's resources are made
// from their files (Resources/<type>/<name>): a PNG gives a BitmapDrawable, an <animation-list> an
// AnimationDrawable, a <shape> a GradientDrawable (and a picture, when it gives its size and fill).
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Android.Views;

namespace Android.Graphics.Drawables
{
	public abstract class Drawable : Java.Lang.Object
	{
		public ColorFilter ColorFilter { get; private set; }

		public void SetColorFilter (Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter (color, mode);
		public virtual void SetColorFilter (ColorFilter colorFilter) => ColorFilter = colorFilter;

		public virtual int IntrinsicWidth => -1;
		public virtual int IntrinsicHeight => -1;

		public void SetBounds (int left, int top, int right, int bottom) { }

		/// <summary>Makes this drawable's state its own (each drawable here already has its own).</summary>
		public virtual Drawable Mutate () => this;

		/// <summary>The file of an app resource (Resources/&lt;type&gt;[-qualifiers]/&lt;name&gt;.png|.jpg|.xml), or null.</summary>
		internal static string ResourceFile (int resId)
		{
			var (type, name) = AppResources.ResourceName (resId);
			return type != null ? FindFile (type, name) : null;
		}

		/// <summary>The drawable for an app resource id: a picture gives a BitmapDrawable; an XML file the
		/// drawable its root element names (the kind the app may cast it to).</summary>
		internal static Drawable FromResource (int resId)
		{
			string file = ResourceFile (resId);
			try {
				if (file != null && !file.EndsWith (".xml", StringComparison.OrdinalIgnoreCase)) {
					var bitmap = BitmapFactory.DecodeFile (file);
					if (bitmap != null)
						return new BitmapDrawable (bitmap);
				} else if (file != null) {
					var doc = new XmlDocument ();
					doc.Load (file);
					switch (doc.DocumentElement.LocalName) {
					case "animation-list": return new AnimationDrawable ();
					case "shape": return new GradientDrawable ();
					}
				}
			} catch (Exception) {
			}
			return new ResourceDrawable ();
		}

		/// <summary>The picture a &lt;shape&gt; resource with a &lt;size&gt; (in px) and a &lt;solid&gt; fill draws, or null.</summary>
		internal static Bitmap ShapePicture (int resId)
		{
			const string android = "http://schemas.android.com/apk/res/android";
			string file = ResourceFile (resId);
			if (file == null || !file.EndsWith (".xml", StringComparison.OrdinalIgnoreCase))
				return null;
			var doc = new XmlDocument ();
			doc.Load (file);
			XmlElement shape = doc.DocumentElement, size = shape["size"], solid = shape["solid"];
			if (shape.LocalName != "shape" || size == null || solid == null)
				return null;
			int width = int.Parse (size.GetAttribute ("width", android).Replace ("px", "")), height = int.Parse (size.GetAttribute ("height", android).Replace ("px", ""));
			return new Bitmap (width, height, Enumerable.Repeat (Color.ParseColor (solid.GetAttribute ("color", android)).ToArgb (), width * height).ToArray ());
		}

		static string FindFile (string type, string name)
		{
			string res = Path.Combine (AppResources.AppDirectory, "Resources");
			if (!Directory.Exists (res))
				return null;
			foreach (var dir in Directory.GetDirectories (res).Where (d => Path.GetFileName (d) == type || Path.GetFileName (d).StartsWith (type + "-", StringComparison.Ordinal)).OrderBy (d => d.Length))
				foreach (var ext in new[] { ".png", ".9.png", ".jpg", ".xml" }) {
					string f = Path.Combine (dir, name + ext);
					if (File.Exists (f))
						return f;
				}
			return null;
		}
	}

	/// <summary>A drawable known only by the resource it names (a selector, a layer list, a missing file).</summary>
	sealed class ResourceDrawable : Drawable { }

	public class ColorDrawable : Drawable
	{
		public ColorDrawable () { }
		public ColorDrawable (Color color) { Color = color; }
		public Color Color { get; set; }
	}

	public class BitmapDrawable : Drawable
	{
		public BitmapDrawable (Bitmap bitmap) { Bitmap = bitmap; }
		public BitmapDrawable (Android.Content.Res.Resources res, Bitmap bitmap) { Bitmap = bitmap; }
		public Bitmap Bitmap { get; }
		public override int IntrinsicWidth => Bitmap?.Width ?? -1;
		public override int IntrinsicHeight => Bitmap?.Height ?? -1;
	}

	public enum ShapeType
	{
		Rectangle = 0,
	}

	// Nothing is drawn, so the shape's looks are not kept.
	public class GradientDrawable : Drawable
	{
		public GradientDrawable () { }

		public void SetShape (ShapeType shape) { }
		public void SetColor (Color argb) { }
		public void SetCornerRadius (float radius) { }
		public void SetCornerRadii (float[] radii) { }
		public void SetStroke (int width, Color color) { }
	}

	public class AnimationDrawable : Drawable
	{
		public void Start () { }
	}
}
