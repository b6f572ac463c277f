// Stand-in for Android's ImageView and ImageButton: they keep the image set on them (a bitmap, a
// drawable or a resource).
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public class ImageView : View
	{
		public ImageView (Context context) : base (context) { }
		public ImageView (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			// Only src is read from the attributes, while Android's ImageView also applies
			// attributes such as scaleType and tint.
			int src = attrs?.GetAttributeResourceValue (LayoutInflater.AndroidNamespace, "src", 0) ?? 0;
			if (src != 0)
				SetImageResource (src);
		}
		/// <summary>
		/// defStyleAttr is ignored in this stub, while Android applies the default style it names.
		/// </summary>
		public ImageView (Context context, IAttributeSet attrs, int defStyleAttr) : this (context, attrs) { }
		protected ImageView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		public sealed class ScaleType : Java.Lang.Object
		{
			ScaleType (string name) { Name = name; }
			public string Name { get; }
			public override string ToString () => Name;
			public static readonly ScaleType Center = new ScaleType ("CENTER");
			public static readonly ScaleType CenterInside = new ScaleType ("CENTER_INSIDE");
			public static readonly ScaleType FitCenter = new ScaleType ("FIT_CENTER");
		}

		/// <summary>The image shown (a BitmapDrawable after SetImageBitmap), or null.</summary>
		public Drawable Drawable { get; private set; }

		public virtual void SetImageBitmap (Bitmap bm) => Drawable = bm == null ? null : new BitmapDrawable (bm);
		public virtual void SetImageDrawable (Drawable drawable) => Drawable = drawable;
		public virtual void SetImageResource (int resId) => Drawable = resId == 0 ? null : Drawable.FromResource (resId);

		// How the image is fitted and tinted is a matter of drawing only.
		public void SetScaleType (ScaleType scaleType) { }
		public virtual void SetMaxWidth (int maxWidth) { }
		public virtual void SetAdjustViewBounds (bool adjustViewBounds) { }
		public void SetColorFilter (Color color) { }
		public void SetColorFilter (ColorFilter cf) { }
	}

	public class ImageButton : ImageView
	{
		public ImageButton (Context context) : base (context) { Clickable = true; Focusable = true; }
		public ImageButton (Context context, IAttributeSet attrs) : base (context, attrs) { Clickable = true; Focusable = true; }
		public ImageButton (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { Clickable = true; Focusable = true; }
		protected ImageButton (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
	}
}
