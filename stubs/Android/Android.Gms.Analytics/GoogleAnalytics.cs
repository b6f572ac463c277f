// Stands in for Google Analytics for Android (com.google.android.gms.analytics: GoogleAnalytics
// and Tracker). Nothing is sent anywhere: a tracker accepts its hits and drops them.
using System.Collections.Generic;
using Android.Content;

namespace Android.Gms.Analytics
{
	public sealed class GoogleAnalytics : Java.Lang.Object
	{
		static GoogleAnalytics instance;
		static readonly object gate = new object ();

		GoogleAnalytics () { }

		public static GoogleAnalytics GetInstance (Context context)
		{
			lock (gate)
				return instance ??= new GoogleAnalytics ();
		}

		public Tracker NewTracker (string trackingId) => new Tracker (trackingId);
	}

	public class Tracker : Java.Lang.Object
	{
		internal Tracker (string trackingId) { }

		public void SetScreenName (string screenName) { }
		public void Send (IDictionary<string, string> hit) { }
	}
}
