// Stands in for the Appboy (Braze) Android SDK's entry points (com.appboy: Appboy and
// IAppboyEndpointProvider). There is no Appboy server: the SDK accepts sessions, the current
// user and the push token, and keeps them, but nothing is sent.
using Android.App;
using Android.Content;
using Android.Runtime;

namespace Com.Appboy
{
	public interface IAppboyEndpointProvider : IJavaObject
	{
	}

	public class Appboy : Java.Lang.Object
	{
		static readonly object gate = new object ();
		static Appboy instance;

		Appboy () { }

		public static Appboy GetInstance (Context context)
		{
			lock (gate)
				return instance ??= new Appboy ();
		}

		/// <summary>The provider the SDK asks for its API host.</summary>
		public static IAppboyEndpointProvider EndpointProvider { get; private set; }

		public static void SetAppboyEndpointProvider (IAppboyEndpointProvider endpointProvider) => EndpointProvider = endpointProvider;

		/// <summary>The activity whose session is open, or null.</summary>
		public Activity SessionActivity { get; private set; }
		public string CurrentUserId { get; private set; }
		public string PushToken { get; private set; }

		public bool OpenSession (Activity activity)
		{
			bool isNew = SessionActivity == null;
			SessionActivity = activity;
			return isNew;
		}

		public bool CloseSession (Activity activity)
		{
			if (SessionActivity != activity)
				return false;
			SessionActivity = null;
			return true;
		}

		public void ChangeUser (string userId) => CurrentUserId = userId;

		public void RegisterAppboyPushMessages (string registrationId) => PushToken = registrationId;
	}
}
