// Stand-in for Android's view animations (Android.Views.Animations): nothing moves on screen, but an
// animation keeps its settings and, when started on a view, ends after its duration on the UI thread
// (raising AnimationEnd); one that repeats forever never ends.
using System;
using System.IO;
using System.Xml;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Views.Animations
{
	public enum Dimension
	{
		RelativeToSelf = 1,
	}

	public interface IInterpolator : IJavaObject
	{
	}

	public class LinearInterpolator : Java.Lang.Object, IInterpolator
	{
	}

	public class BounceInterpolator : Java.Lang.Object, IInterpolator
	{
		static float Bounce (float t) => t * t * 8f;

		public float GetInterpolation (float t)
		{
			t *= 1.1226f;
			if (t < 0.3535f) return Bounce (t);
			if (t < 0.7408f) return Bounce (t - 0.54719f) + 0.7f;
			if (t < 0.9644f) return Bounce (t - 0.8526f) + 0.9f;
			return Bounce (t - 1.0435f) + 0.95f;
		}
	}

	public abstract class Animation : Java.Lang.Object
	{
		public const int Infinite = -1;

		int generation;

		protected Animation () { }

		public virtual long Duration { get; set; }
		public virtual int RepeatCount { get; set; }
		public virtual bool FillEnabled { get; set; }
		public virtual IInterpolator Interpolator { get; set; }

		public class AnimationEndEventArgs : EventArgs
		{
			public AnimationEndEventArgs (Animation animation) { Animation = animation; }
			public Animation Animation { get; }
		}

		public event EventHandler<AnimationEndEventArgs> AnimationEnd;

		internal void Start (View view)
		{
			int gen = ++generation;
			Looper.MainLooper.Enqueue (() => {
				if (gen != generation)
					return;
				if (RepeatCount == Infinite)
					return;
				Looper.MainLooper.Enqueue (() => {
					if (gen != generation)
						return;
					AnimationEnd?.Invoke (this, new AnimationEndEventArgs (this));
				}, Duration * (RepeatCount + 1));
			}, 0);
		}
	}

	public class TranslateAnimation : Animation
	{
		public TranslateAnimation (float fromXDelta, float toXDelta, float fromYDelta, float toYDelta) { }
	}

	public class RotateAnimation : Animation
	{
		public RotateAnimation (float fromDegrees, float toDegrees, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue) { }
	}

	/// <summary>An animation read from the app's Resources/anim file.</summary>
	sealed class XmlAnimation : Animation { }

	public static class AnimationUtils
	{
		/// <summary>Reads Resources/anim/&lt;name&gt;.xml: its duration and repeat count.</summary>
		public static Animation LoadAnimation (Context context, int id)
		{
			var (type, name) = AppResources.ResourceName (id);
			// An unknown id throws InvalidOperationException here, where Android throws
			// Resources.NotFoundException.
			if (name == null)
				throw new InvalidOperationException ("Resource ID #0x" + id.ToString ("x") + " is not an animation");
			string path = Path.Combine (AppResources.AppDirectory, "Resources", type ?? "anim", name + ".xml");
			var anim = new XmlAnimation ();
			// A missing file gives an animation with no duration, which ends at once when started;
			// Android throws Resources.NotFoundException instead.
			if (!File.Exists (path))
				return anim;
			var doc = new XmlDocument ();
			doc.Load (path);
			long duration = 0;
			int repeat = 0;
			foreach (XmlNode n in doc.SelectNodes ("//*")) {
				if (!(n is XmlElement e))
					continue;
				if (long.TryParse (e.GetAttribute ("duration", LayoutInflater.AndroidNamespace), out long d))
					duration = Math.Max (duration, d);
				string r = e.GetAttribute ("repeatCount", LayoutInflater.AndroidNamespace);
				if (r == "infinite" || r == "-1")
					repeat = Animation.Infinite;
				else if (repeat != Animation.Infinite && int.TryParse (r, out int rc))
					repeat = Math.Max (repeat, rc);
			}
			anim.Duration = duration;
			anim.RepeatCount = repeat;
			return anim;
		}
	}
}
