// Stand-in for Android's Environment: where the shared ("external") storage is. It lies in the app's
// data folder under "external", always mounted.
using System.IO;

namespace Android.OS
{
	public class Environment : Java.Lang.Object
	{
		public const string MediaMounted = "mounted";
		public static string DirectoryDcim => "DCIM";

		static string Root {
			get {
				var path = Path.Combine (Android.App.ActivityThread.DataDirectory ?? Path.GetTempPath (), "external");
				Directory.CreateDirectory (path);
				return path;
			}
		}

		public static string ExternalStorageState => MediaMounted;
		public static Java.IO.File ExternalStorageDirectory => new Java.IO.File (Root);

		public static Java.IO.File GetExternalStoragePublicDirectory (string type)
			=> new Java.IO.File (Path.Combine (Root, type ?? ""));
	}
}
