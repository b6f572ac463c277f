// Stands in for the Appboy SDK's logger (com.appboy.support.AppboyLogger): its log level.

namespace Com.Appboy.Support
{
	public class AppboyLogger : Java.Lang.Object
	{
		/// <summary>The lowest Android log priority the SDK logs (android.util.Log levels).</summary>
		public static int LogLevel { get; set; } = 4;
	}
}
