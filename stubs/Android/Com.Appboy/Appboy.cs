// Stands in for the Appboy (Braze) Android SDK's entry points (com.appboy: Appboy and
// IAppboyEndpointProvider). There is no Appboy server: the SDK keeps which activity's session is
// open and accepts the current user and the push token, but nothing is sent.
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

		public static void SetAppboyEndpointProvider (IAppboyEndpointProvider endpointProvider) { }

		/// <summary>The activity whose session is open, or null.</summary>
		public Activity SessionActivity { get; private set; }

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

		public void ChangeUser (string userId) { }

		public void RegisterAppboyPushMessages (string registrationId) { }
	}
}
