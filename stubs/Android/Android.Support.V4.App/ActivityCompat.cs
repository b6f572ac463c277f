// Stand-in for the Android Support library's ActivityCompat (v4): runtime permission requests go to
// the activity (the runtime asks the user and answers OnRequestPermissionsResult on the UI thread).
using Android.App;

namespace Android.Support.V4.App
{
	public class ActivityCompat : Android.Support.V4.Content.ContextCompat
	{
		protected ActivityCompat () { }

		public static void RequestPermissions (Activity activity, string[] permissions, int requestCode) =>
			activity.RequestPermissions (permissions, requestCode);

		public static bool ShouldShowRequestPermissionRationale (Activity activity, string permission) =>
			activity.ShouldShowRequestPermissionRationale (permission);
	}
}
