// Stands in for Firebase Instance ID (com.google.firebase.iid: FirebaseInstanceId and
// FirebaseInstanceIdService). The instance token is made on this device when first asked for and
// kept until DeleteInstanceId. FirebaseInstanceId.RefreshToken() is the device's entry point for a
// token rotation: it makes a new token and starts the app's FirebaseInstanceIdService, whose
// OnTokenRefresh then runs, as the INSTANCE_ID_EVENT intent would run it.
using System;
using Android.App;
using Android.Content;
using Android.OS;

namespace Firebase.Iid
{
	public sealed class FirebaseInstanceId : Java.Lang.Object
	{
		static readonly FirebaseInstanceId instance = new FirebaseInstanceId ();
		readonly object gate = new object ();
		string id, token;

		FirebaseInstanceId () { }

		public static FirebaseInstanceId Instance => instance;

		/// <summary>The app's instance id.</summary>
		public string Id {
			get {
				lock (gate)
					return id ??= Guid.NewGuid ().ToString ("N").Substring (0, 22);
			}
		}

		/// <summary>The app's registration token for its default sender.</summary>
		public string Token {
			get {
				lock (gate)
					return token ??= Id + ":APA91b" + Guid.NewGuid ().ToString ("N");
			}
		}

		/// <summary>A token for another sender (authorizedEntity) and scope.</summary>
		public string GetToken (string authorizedEntity, string scope) =>
			Id + ":" + authorizedEntity + ":" + scope;

		public void DeleteInstanceId ()
		{
			lock (gate) {
				id = null;
				token = null;
			}
		}

		/// <summary>The device's entry point for a token rotation (see the file's comment). Returns
		/// false when the app's manifest has no service for the INSTANCE_ID_EVENT action.</summary>
		public static bool RefreshToken ()
		{
			lock (instance.gate)
				instance.token = null;
			return Application.Context.StartService (new Intent (FirebaseInstanceIdService.ActionInstanceIdEvent)) != null;
		}
	}

	public class FirebaseInstanceIdService : Service
	{
		internal const string ActionInstanceIdEvent = "com.google.firebase.INSTANCE_ID_EVENT";

		public FirebaseInstanceIdService () { }

		public virtual void OnTokenRefresh () { }

		public override IBinder OnBind (Intent intent) => null;

		public override StartCommandResult OnStartCommand (Intent intent, StartCommandFlags flags, int startId)
		{
			if (intent?.Action == ActionInstanceIdEvent) {
				var thread = new System.Threading.Thread (() => {
					try {
						OnTokenRefresh ();
					} catch (Exception e) {
						Console.Error.WriteLine ("FirebaseInstanceIdService: " + e);
					} finally {
						StopSelf (startId);
					}
				}) { IsBackground = true };
				thread.Start ();
			}
			return StartCommandResult.NotSticky;
		}
	}
}
