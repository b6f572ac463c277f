// Stand-in for Android's drawables: what a view shows as background or image. Each keeps what the
// app set on it (colour, shape, corners, stroke, bitmap, colour filter, the resource it came from);
// nothing is drawn. Drawables of the app's resources are made from their files (Resources/<type>/<name>):
// a PNG gives a BitmapDrawable, an <animation-list> an AnimationDrawable, a <shape> a GradientDrawable.
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Android.Views;

namespace Android.Graphics.Drawables
{
	public abstract class Drawable : Java.Lang.Object
	{
		/// <summary>The app resource this drawable was made from, or 0.</summary>
		public int ResourceId { get; internal set; }

		public ColorFilter ColorFilter { get; private set; }

		public void SetColorFilter (Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter (color, mode);
		public virtual void SetColorFilter (ColorFilter colorFilter) => ColorFilter = colorFilter;

		public virtual int IntrinsicWidth => -1;
		public virtual int IntrinsicHeight => -1;

		public Rect Bounds { get; private set; } = new Rect ();
		public void SetBounds (int left, int top, int right, int bottom) => Bounds = new Rect (left, top, right, bottom);

		/// <summary>Makes this drawable's state its own (each drawable here already has its own).</summary>
		public virtual Drawable Mutate () => this;

		/// <summary>The drawable for an app resource id (a drawable, mipmap, anim or color resource).</summary>
		/// <summary>The file of an app resource (Resources/&lt;type&gt;[-qualifiers]/&lt;name&gt;.png|.jpg|.xml), or null.</summary>
		internal static string ResourceFile (int resId)
		{
			var (type, name) = AppResources.ResourceName (resId);
			return type != null ? FindFile (type, name) : null;
		}

		internal static Drawable FromResource (int resId)
		{
			Drawable d = null;
			string file = ResourceFile (resId);
			if (file != null) {
				try {
					d = file.EndsWith (".xml", StringComparison.OrdinalIgnoreCase) ? FromXml (file) : FromImage (file);
				} catch (Exception) {
					d = null;
				}
			}
			d ??= new ResourceDrawable ();
			d.ResourceId = resId;
			return d;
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

		static Drawable FromImage (string file)
		{
			var bitmap = BitmapFactory.DecodeFile (file);
			return bitmap != null ? new BitmapDrawable (bitmap) : new ResourceDrawable ();
		}

		static Drawable FromXml (string file)
		{
			var doc = new XmlDocument ();
			doc.Load (file);
			var root = doc.DocumentElement;
			switch (root.LocalName) {
			case "animation-list":
				var anim = new AnimationDrawable ();
				anim.OneShot = root.GetAttribute ("oneshot", LayoutInflater.AndroidNamespace) == "true";
				foreach (var item in root.ChildNodes.OfType<XmlElement> ().Where (e => e.LocalName == "item")) {
					int.TryParse (item.GetAttribute ("duration", LayoutInflater.AndroidNamespace), out int duration);
					int frameId = LayoutInflater.ResolveReference (item.GetAttribute ("drawable", LayoutInflater.AndroidNamespace));
					anim.AddFrame (frameId != 0 ? new ResourceDrawable { ResourceId = frameId } : new ResourceDrawable (), duration);
				}
				return anim;
			case "shape":
				var shape = new GradientDrawable ();
				if (root.GetAttribute ("shape", LayoutInflater.AndroidNamespace) == "oval")
					shape.SetShape (ShapeType.Oval);
				foreach (var e in root.ChildNodes.OfType<XmlElement> ()) {
					string color = e.GetAttribute ("color", LayoutInflater.AndroidNamespace);
					if (e.LocalName == "solid" && color.StartsWith ("#", StringComparison.Ordinal))
						shape.SetColor (Color.ParseColor (color));
				}
				return shape;
			}
			return new ResourceDrawable ();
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
		Oval = 1,
	}

	public class GradientDrawable : Drawable
	{
		public GradientDrawable () { }

		public ShapeType Shape { get; private set; }
		public Color Color { get; private set; }
		public float CornerRadius { get; private set; }
		public float[] CornerRadii { get; private set; }
		public int StrokeWidth { get; private set; }
		public Color StrokeColor { get; private set; }

		public void SetShape (ShapeType shape) => Shape = shape;
		public void SetColor (Color argb) => Color = argb;
		public void SetCornerRadius (float radius) => CornerRadius = radius;
		public void SetCornerRadii (float[] radii) => CornerRadii = radii;

		public void SetStroke (int width, Color color)
		{
			StrokeWidth = width;
			StrokeColor = color;
		}
	}

	/// <summary>A frame animation: its frames and whether it runs (Start/Stop).</summary>
	public class AnimationDrawable : Drawable
	{
		readonly System.Collections.Generic.List<(Drawable frame, int duration)> frames = new System.Collections.Generic.List<(Drawable, int)> ();

		public bool OneShot { get; set; }
		public bool IsRunning { get; private set; }

		public void AddFrame (Drawable frame, int duration) => frames.Add ((frame, duration));

		public void Start () => IsRunning = true;
	}
}
