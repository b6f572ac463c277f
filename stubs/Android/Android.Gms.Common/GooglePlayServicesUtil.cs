// Stands in for Google Play Services' availability check (com.google.android.gms.common:
// GooglePlayServicesUtil and ConnectionResult). The stand-in services are always present, so the
// check answers Success.
using Android.App;
using Android.Content;

namespace Android.Gms.Common
{
	public class ConnectionResult : Java.Lang.Object
	{
		public const int Success = 0;
		public const int ServiceMissing = 1;
		public const int ServiceVersionUpdateRequired = 2;
		public const int ServiceDisabled = 3;
		public const int ServiceInvalid = 9;

		public int ErrorCode { get; }
		public string ErrorMessage { get; }

		public override string ToString () => "ConnectionResult{statusCode=" + GooglePlayServicesUtil.GetErrorString (ErrorCode) + ", message=" + ErrorMessage + "}";
	}

	public sealed class GooglePlayServicesUtil : Java.Lang.Object
	{
		public static int IsGooglePlayServicesAvailable (Context context) => ConnectionResult.Success;

		public static bool IsUserRecoverableError (int errorCode) =>
			errorCode == ConnectionResult.ServiceMissing || errorCode == ConnectionResult.ServiceVersionUpdateRequired
			|| errorCode == ConnectionResult.ServiceDisabled || errorCode == ConnectionResult.ServiceInvalid;

		public static string GetErrorString (int errorCode)
		{
			switch (errorCode) {
			case ConnectionResult.Success: return "SUCCESS";
			case ConnectionResult.ServiceMissing: return "SERVICE_MISSING";
			case ConnectionResult.ServiceVersionUpdateRequired: return "SERVICE_VERSION_UPDATE_REQUIRED";
			case ConnectionResult.ServiceDisabled: return "SERVICE_DISABLED";
			case ConnectionResult.ServiceInvalid: return "SERVICE_INVALID";
			default: return "UNKNOWN_ERROR_CODE(" + errorCode + ")";
			}
		}

		/// <summary>A dialog telling the user what is wrong with Google Play services; null for Success.</summary>
		public static Dialog GetErrorDialog (int errorCode, Activity activity, int requestCode)
		{
			if (errorCode == ConnectionResult.Success)
				return null;
			// The button only closes the dialog and requestCode is ignored. The real dialog's
			// button starts the resolution, such as an update, and reports back to the activity
			// under requestCode.
			return new AlertDialog.Builder (activity)
				.SetMessage ("Google Play services: " + GetErrorString (errorCode))
				.SetPositiveButton ("OK", (s, e) => { })
				.Create ();
		}
	}
}
