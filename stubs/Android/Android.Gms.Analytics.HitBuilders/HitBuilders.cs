// Stands in for Google Analytics' hit builders (com.google.android.gms.analytics.HitBuilders:
// ScreenViewBuilder and EventBuilder), which build a hit as a map of Measurement Protocol
// parameters for Tracker.Send.
using System.Collections.Generic;
using System.Globalization;
using Android.Runtime;

namespace Android.Gms.Analytics.HitBuilders
{
	public class ScreenViewBuilder : Java.Lang.Object
	{
		readonly Dictionary<string, string> hit = new Dictionary<string, string> { ["&t"] = "screenview" };

		public ScreenViewBuilder SetCustomMetric (int index, float metric)
		{
			hit["&cm" + index] = metric.ToString (CultureInfo.InvariantCulture);
			return this;
		}

		public IDictionary<string, string> Build () => new Dictionary<string, string> (hit);
	}

	public class EventBuilder : Java.Lang.Object
	{
		readonly Dictionary<string, string> hit = new Dictionary<string, string> { ["&t"] = "event" };

		public EventBuilder SetCategory (string category) { hit["&ec"] = category; return this; }
		public EventBuilder SetAction (string action) { hit["&ea"] = action; return this; }
		public EventBuilder SetLabel (string label) { hit["&el"] = label; return this; }
		public EventBuilder SetValue (long value) { hit["&ev"] = value.ToString (CultureInfo.InvariantCulture); return this; }
		public EventBuilder SetNonInteraction (bool nonInteraction) { hit["&ni"] = nonInteraction ? "1" : "0"; return this; }

		public EventBuilder SetCustomMetric (int index, float metric)
		{
			hit["&cm" + index] = metric.ToString (CultureInfo.InvariantCulture);
			return this;
		}

		public IDictionary<string, string> Build () => new Dictionary<string, string> (hit);
	}
}
