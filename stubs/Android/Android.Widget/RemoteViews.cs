// Stand-in for Android's RemoteViews: the description of a home-screen widget's views (the texts set
// on its views and the intents their clicks send), which the widget manager keeps.
using System.Collections.Generic;
using Android.App;

namespace Android.Widget
{
	public class RemoteViews : Java.Lang.Object
	{
		readonly Dictionary<int, string> texts = new Dictionary<int, string> ();
		readonly Dictionary<int, PendingIntent> clicks = new Dictionary<int, PendingIntent> ();

		public RemoteViews (string packageName, int layoutId) { }

		/// <summary>The texts set on the widget's views, by view id.</summary>
		public IReadOnlyDictionary<int, string> Texts => texts;

		/// <summary>The intents sent when the widget's views are clicked, by view id.</summary>
		public IReadOnlyDictionary<int, PendingIntent> ClickIntents => clicks;

		public void SetTextViewText (int viewId, string text) => texts[viewId] = text;
		public void SetOnClickPendingIntent (int viewId, PendingIntent pendingIntent) => clicks[viewId] = pendingIntent;
	}
}
