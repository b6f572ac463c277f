// Stand-in for Android's PreferenceManager: the app's default SharedPreferences, named
// <package>_preferences as on Android.
using Android.Content;

namespace Android.Preferences
{
	public class PreferenceManager : Java.Lang.Object
	{
		public static ISharedPreferences GetDefaultSharedPreferences (Context context)
			=> context.GetSharedPreferences (GetDefaultSharedPreferencesName (context), FileCreationMode.Private);

		public static string GetDefaultSharedPreferencesName (Context context) => (context?.PackageName ?? Android.App.ActivityThread.PackageName) + "_preferences";
	}
}
