// Stands in for Google Play Services' sign-in entry point (com.google.android.gms.auth.api.Auth:
// the Google sign-in API and its client API key). The sign-in page signs nobody in (the user
// cancels) unless a test sets SignInEmailAnswer; then it signs that account in, with
// ServerAuthCodeAnswer as the server auth code.
using Android.Gms.Auth.Api.SignIn;

namespace Android.Gms.Auth.Api
{
	public sealed class Auth : Java.Lang.Object
	{
		Auth () { }

		public static readonly Android.Gms.Common.Apis.Api GOOGLE_SIGN_IN_API = new Android.Gms.Common.Apis.Api ("Auth.GOOGLE_SIGN_IN_API");

		public static readonly IGoogleSignInApi GoogleSignInApi = new SignInApi ();

		/// <summary>The account the sign-in page signs in; null (the default) means the user cancels.</summary>
		public static string SignInEmailAnswer { get; set; }

		/// <summary>The server auth code a signed-in account carries when the options asked for one.</summary>
		public static string ServerAuthCodeAnswer { get; set; } = "test-server-auth-code";
	}
}
