/*
 * Handles Firebase instance ID token refreshes: the new token is logged and sent on through
 * Communications.RegisterFirebaseToken. When the CoreApplication has UseAppBoy set, a second token
 * is fetched for the Appboy sender ID with the "FCM" scope and registered with Appboy for push
 * messages.
 */
using Android.App;
using Android.Util;
using Firebase.Iid;


namespace Core
{
	[Service, IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
	public class FirebaseIIDService : FirebaseInstanceIdService
	{
		const string TAG = "MyFirebaseIIDService";
		public override void OnTokenRefresh()
		{
			var refreshedToken = FirebaseInstanceId.Instance.Token;
			Log.Debug(TAG, "Refreshed token: " + refreshedToken);
			SendRegistrationToServer(refreshedToken);

			var app = (CoreApplication)ApplicationContext;

			if (app.UseAppBoy)
			{
				string AppboySenderId = "YOUR_APPBOY_SENDER_ID";

				var token = FirebaseInstanceId.Instance.GetToken(AppboySenderId, "FCM");
				Com.Appboy.Appboy.GetInstance(ApplicationContext).RegisterAppboyPushMessages(token);
			}
		}
		
		void SendRegistrationToServer(string token)
		{
			Communications.RegisterFirebaseToken(this, token);
		}
	}
}
