// Stand-in for Android's ActivityOptions: how the next activity should appear (a scale-up from a view).
// The device shows no animation; the options travel as a Bundle like on Android.
using Android.OS;
using Android.Views;

namespace Android.App
{
	public class ActivityOptions : Java.Lang.Object
	{
		readonly Bundle bundle = new Bundle ();

		ActivityOptions (string kind) { bundle.PutString ("android:activity.animType", kind); }

		public static ActivityOptions MakeScaleUpAnimation (View source, int startX, int startY, int width, int height)
		{
			var o = new ActivityOptions ("scale_up");
			o.bundle.PutInt ("android:activity.animStartX", startX);
			o.bundle.PutInt ("android:activity.animStartY", startY);
			o.bundle.PutInt ("android:activity.animWidth", width);
			o.bundle.PutInt ("android:activity.animHeight", height);
			return o;
		}

		public Bundle ToBundle () => new Bundle (bundle);
	}
}
