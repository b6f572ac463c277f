// Stands in for the AppsFlyer Android SDK (com.appsflyer: AppsFlyerLib and
// AppsFlyerConversionListener). There is no AppsFlyer server: tracking and the listener are
// accepted, but no attribution data ever arrives. The device's AppsFlyer id is made when first asked
// for, in the SDK's "<install time>-<random>" form.
using System;
using Android.App;
using Android.Content;
using Android.Runtime;

namespace Com.Appsflyer
{
	public interface IAppsFlyerConversionListener : IJavaObject
	{
	}

	public class AppsFlyerLib : Java.Lang.Object
	{
		static readonly AppsFlyerLib instance = new AppsFlyerLib ();
		readonly object gate = new object ();
		string uid;

		AppsFlyerLib () { }

		public static AppsFlyerLib Instance => instance;

		public void StartTracking (Application application, string devKey) { }

		public void RegisterConversionListener (Context context, IAppsFlyerConversionListener listener) { }

		public string GetAppsFlyerUID (Context context)
		{
			lock (gate) {
				if (uid == null) {
					var random = new Random ();
					uid = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds () + "-" + ((long) (random.NextDouble () * long.MaxValue)).ToString ();
				}
				return uid;
			}
		}
	}
}
