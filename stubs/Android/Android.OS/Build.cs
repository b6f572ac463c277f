// Stand-in for Android's Build, Build.VERSION and BuildVersionCodes: what device and Android version
// the app runs on. The stand-in device reports itself as a recent phone (API 28, Android 9).

namespace Android.OS
{
	public enum BuildVersionCodes
	{
		Honeycomb = 11,
		JellyBean = 16,
		Jellybean = 16,
		Kitkat = 19,
		Lollipop = 21,
		N = 24,
		O = 26,
		P = 28,
	}

	public class Build : Java.Lang.Object
	{
		public static string Model { get; set; } = "Stand-in Device";
		public static string Tags { get; set; } = "release-keys";
		public static string Serial { get; set; } = "unknown";

		public class VERSION : Java.Lang.Object
		{
			public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.P;
			public static string Release { get; set; } = "9";
		}
	}
}
