// Stand-in for Android.Text.Format.DateFormat: the device's clock format.
using Android.Content;

namespace Android.Text.Format
{
	public class DateFormat : Java.Lang.Object
	{
		/// <summary>The device shows a 24-hour clock.</summary>
		public static bool Is24HourFormat (Context context) => true;
	}
}
