// Stands in for Google Analytics for Android (com.google.android.gms.analytics: GoogleAnalytics
// and Tracker). Nothing is sent anywhere: a tracker keeps the hits it was given in Hits.
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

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
		readonly List<IDictionary<string, string>> hits = new List<IDictionary<string, string>> ();

		internal Tracker (string trackingId) { TrackingId = trackingId; }

		public string TrackingId { get; }
		public string ScreenName { get; private set; }

		public void SetScreenName (string screenName) => ScreenName = screenName;

		public void Send (IDictionary<string, string> hit)
		{
			var copy = new Dictionary<string, string> (hit ?? new Dictionary<string, string> ());
			if (ScreenName != null)
				copy["&cd"] = ScreenName;
			lock (hits)
				hits.Add (copy);
		}
	}
}
