// Stands in for Google Sign-In (com.google.android.gms.auth.api.signin: GoogleSignInApi,
// GoogleSignInOptions and its Builder, GoogleSignInResult, GoogleSignInAccount). The sign-in page
// opens as an activity and answers the caller's OnActivityResult: cancelled, unless a test set
// Auth.SignInEmailAnswer.
using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Runtime;

namespace Android.Gms.Auth.Api.SignIn
{
	public interface IGoogleSignInApi : IJavaObject
	{
		Intent GetSignInIntent (GoogleApiClient client);
		GoogleSignInResult GetSignInResultFromIntent (Intent data);
		PendingResult SignOut (GoogleApiClient client);
	}

	public sealed class GoogleSignInOptions : Java.Lang.Object, Android.Gms.Common.Apis.Api.IApiOptionsHasOptions
	{
		public static readonly GoogleSignInOptions DefaultSignIn = new GoogleSignInOptions (null, false);

		GoogleSignInOptions (string serverClientId, bool email)
		{
			ServerClientId = serverClientId;
			RequestsEmail = email;
		}

		internal string ServerClientId { get; }
		internal bool RequestsEmail { get; }

		public sealed class Builder : Java.Lang.Object
		{
			string serverClientId;
			bool email;

			public Builder (GoogleSignInOptions options)
			{
				serverClientId = options.ServerClientId;
				email = options.RequestsEmail;
			}

			public Builder RequestServerAuthCode (string serverClientId)
			{
				this.serverClientId = serverClientId;
				return this;
			}

			public Builder RequestEmail ()
			{
				email = true;
				return this;
			}

			public GoogleSignInOptions Build () => new GoogleSignInOptions (serverClientId, email);
		}
	}

	public sealed class GoogleSignInAccount : Java.Lang.Object
	{
		internal GoogleSignInAccount (string email, string serverAuthCode)
		{
			Email = email;
			ServerAuthCode = serverAuthCode;
		}

		public string Email { get; }
		public string ServerAuthCode { get; }
	}

	public sealed class GoogleSignInResult : Java.Lang.Object
	{
		internal GoogleSignInResult (GoogleSignInAccount account, Statuses status)
		{
			SignInAccount = account;
			Status = status;
		}

		public GoogleSignInAccount SignInAccount { get; }
		public Statuses Status { get; }
		public bool IsSuccess => Status.IsSuccess;
	}

	sealed class SignInApi : Java.Lang.Object, IGoogleSignInApi
	{
		const string ExtraStatus = "googleSignInStatus", ExtraEmail = "googleSignInAccount", ExtraAuthCode = "googleSignInServerAuthCode";
		const int SignInCancelled = 12501;

		public Intent GetSignInIntent (GoogleApiClient client)
		{
			var options = client?.OptionsOf (Auth.GOOGLE_SIGN_IN_API) as GoogleSignInOptions;
			return AnswerActivity.IntentFor (client?.Context ?? Application.Context, () => {
				var data = new Intent ();
				string email = Auth.SignInEmailAnswer;
				if (email == null) {
					data.PutExtra (ExtraStatus, SignInCancelled);
					return (Result.Canceled, data);
				}
				data.PutExtra (ExtraStatus, 0);
				// The email is always returned, even when the options never called RequestEmail.
				// Google Sign-In leaves the account's email null unless it was requested.
				data.PutExtra (ExtraEmail, email);
				if (options?.ServerClientId != null)
					data.PutExtra (ExtraAuthCode, Auth.ServerAuthCodeAnswer);
				return (Result.Ok, data);
			});
		}

		public GoogleSignInResult GetSignInResultFromIntent (Intent data)
		{
			if (data == null)
				return new GoogleSignInResult (null, new Statuses (8, "INTERNAL_ERROR"));
			int status = data.GetIntExtra (ExtraStatus, 8);
			if (status != 0)
				return new GoogleSignInResult (null, new Statuses (status));
			return new GoogleSignInResult (new GoogleSignInAccount (data.GetStringExtra (ExtraEmail), data.GetStringExtra (ExtraAuthCode)), new Statuses (0));
		}

		/// <summary>
		/// Sign-out answers success at once and clears nothing, since this stub keeps no signed-in
		/// account.
		/// </summary>
		public PendingResult SignOut (GoogleApiClient client) => PendingResult.Done (new Statuses (0));
	}
}
