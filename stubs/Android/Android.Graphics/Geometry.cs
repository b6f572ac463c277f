// Stand-in for Android's geometry types: Point, Rect, RectF and the affine Matrix.
using System;

namespace Android.Graphics
{
	public class Point : Java.Lang.Object
	{
		public Point (int x, int y) { X = x; Y = y; }
		public int X { get; set; }
		public int Y { get; set; }

		public void Offset (int dx, int dy)
		{
			X += dx;
			Y += dy;
		}
	}

	public sealed class Rect : Java.Lang.Object
	{
		public Rect () { }
		public Rect (int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
		public int Left { get; set; }
		public int Top { get; set; }
		public int Right { get; set; }
		public int Bottom { get; set; }
		public int Width () => Right - Left;
		public int Height () => Bottom - Top;

		public void Set (int left, int top, int right, int bottom)
		{
			Left = left; Top = top; Right = right; Bottom = bottom;
		}
	}

	public class RectF : Java.Lang.Object
	{
		public RectF (float left, float top, float right, float bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
		public float Left { get; set; }
		public float Top { get; set; }
		public float Right { get; set; }
		public float Bottom { get; set; }
		public float Width () => Right - Left;
		public float Height () => Bottom - Top;
	}

	/// <summary>An affine transform: x' = a x + b y + tx, y' = c x + d y + ty.</summary>
	public class Matrix : Java.Lang.Object
	{
		/// <summary>
		/// The transform is kept as six doubles with no perspective row, while Android's Matrix
		/// holds a full 3x3 float matrix, so perspective is not modelled here and results can
		/// differ slightly in rounding.
		/// </summary>
		double a = 1, b, tx, c, d = 1, ty;

		public Matrix () { }
		public Matrix (Matrix src)
		{
			if (src != null)
				(a, b, tx, c, d, ty) = (src.a, src.b, src.tx, src.c, src.d, src.ty);
		}

		public bool IsIdentity => a == 1 && b == 0 && tx == 0 && c == 0 && d == 1 && ty == 0;

		// this = m * this (post) or this * m (pre), with m given as (a,b,tx,c,d,ty)
		void Post (double ma, double mb, double mtx, double mc, double md, double mty)
		{
			(a, b, tx, c, d, ty) = (ma * a + mb * c, ma * b + mb * d, ma * tx + mb * ty + mtx,
				mc * a + md * c, mc * b + md * d, mc * tx + md * ty + mty);
		}

		void Pre (double ma, double mb, double mtx, double mc, double md, double mty)
		{
			(a, b, tx, c, d, ty) = (a * ma + b * mc, a * mb + b * md, a * mtx + b * mty + tx,
				c * ma + d * mc, c * mb + d * md, c * mtx + d * mty + ty);
		}

		static (double, double, double, double, double, double) Rotation (float degrees, float px, float py)
		{
			double r = degrees * Math.PI / 180, cos = Math.Cos (r), sin = Math.Sin (r);
			return (cos, -sin, px - cos * px + sin * py, sin, cos, py - sin * px - cos * py);
		}

		public void SetScale (float sx, float sy) => (a, b, tx, c, d, ty) = (sx, 0, 0, 0, sy, 0);
		public void SetRotate (float degrees, float px, float py) => (a, b, tx, c, d, ty) = Rotation (degrees, px, py);
		public void SetTranslate (float dx, float dy) => (a, b, tx, c, d, ty) = (1, 0, dx, 0, 1, dy);

		public bool PostTranslate (float dx, float dy) { Post (1, 0, dx, 0, 1, dy); return true; }
		public bool PostScale (float sx, float sy) { Post (sx, 0, 0, 0, sy, 0); return true; }
		public bool PreTranslate (float dx, float dy) { Pre (1, 0, dx, 0, 1, dy); return true; }
		public bool PreScale (float sx, float sy) { Pre (sx, 0, 0, 0, sy, 0); return true; }

		internal (double x, double y) Map (double x, double y) => (a * x + b * y + tx, c * x + d * y + ty);

		internal Matrix Inverse ()
		{
			double det = a * d - b * c;
			if (Math.Abs (det) < 1e-12)
				return null;
			var inv = new Matrix ();
			inv.a = d / det; inv.b = -b / det; inv.c = -c / det; inv.d = a / det;
			inv.tx = -(inv.a * tx + inv.b * ty);
			inv.ty = -(inv.c * tx + inv.d * ty);
			return inv;
		}

		internal RectF MapRect (RectF r)
		{
			var p1 = Map (r.Left, r.Top); var p2 = Map (r.Right, r.Top);
			var p3 = Map (r.Left, r.Bottom); var p4 = Map (r.Right, r.Bottom);
			return new RectF ((float) Math.Min (Math.Min (p1.x, p2.x), Math.Min (p3.x, p4.x)), (float) Math.Min (Math.Min (p1.y, p2.y), Math.Min (p3.y, p4.y)),
				(float) Math.Max (Math.Max (p1.x, p2.x), Math.Max (p3.x, p4.x)), (float) Math.Max (Math.Max (p1.y, p2.y), Math.Max (p3.y, p4.y)));
		}
	}
}
