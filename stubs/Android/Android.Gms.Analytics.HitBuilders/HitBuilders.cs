// Stands in for Google Analytics' hit builders (com.google.android.gms.analytics.HitBuilders:
// ScreenViewBuilder and EventBuilder). No hit is sent anywhere, so a built hit holds nothing.
using System.Collections.Generic;

namespace Android.Gms.Analytics.HitBuilders
{
	public class ScreenViewBuilder : Java.Lang.Object
	{
		public ScreenViewBuilder SetCustomMetric (int index, float metric) => this;
		public IDictionary<string, string> Build () => new Dictionary<string, string> ();
	}

	public class EventBuilder : Java.Lang.Object
	{
		public EventBuilder SetCategory (string category) => this;
		public EventBuilder SetAction (string action) => this;
		public EventBuilder SetLabel (string label) => this;
		public EventBuilder SetValue (long value) => this;
		public EventBuilder SetNonInteraction (bool nonInteraction) => this;
		public EventBuilder SetCustomMetric (int index, float metric) => this;
		public IDictionary<string, string> Build () => new Dictionary<string, string> ();
	}
}
