// Stand-in for the Android Support library's NotificationCompat (v4): its Builder keeps what the app
// sets and Build makes the Android.App.Notification the NotificationManager posts (the device sees
// it among ActivityThread.Notifications).
using Android.App;
using Android.Content;
using Android.Graphics;

namespace Android.Support.V4.App
{
	public class NotificationCompat : Java.Lang.Object
	{
		public const string CategoryAlarm = "alarm";

		// Only what the device shows and taps is kept: the title and text, the tap's intent and auto-cancel.
		public class Builder : Java.Lang.Object
		{
			readonly Notification n = new Notification ();

			public Builder (Context context) { }

			public Builder SetContentTitle (string title) { n.ContentTitle = title; return this; }
			public Builder SetContentText (string text) { n.ContentText = text; return this; }
			public Builder SetTicker (string tickerText) => this;
			public Builder SetSmallIcon (int icon) => this;
			public Builder SetLargeIcon (Bitmap icon) => this;
			public Builder SetContentIntent (PendingIntent intent) { n.ContentIntent = intent; return this; }
			public Builder SetDefaults (int defaults) => this;
			public Builder SetPriority (int pri) => this;
			public Builder SetVisibility (int visibility) => this;
			public Builder SetAutoCancel (bool autoCancel) { n.Flags = autoCancel ? NotificationFlags.AutoCancel : 0; return this; }
			public Builder SetCategory (string category) => this;
			public Builder SetChannelId (string channelId) => this;
			public Builder SetSound (Android.Net.Uri sound) => this;
			public Builder SetStyle (Style style) => this;
			public Builder AddAction (int icon, string title, PendingIntent intent) => this;

			public Notification Build () => new Notification { ContentTitle = n.ContentTitle, ContentText = n.ContentText, ContentIntent = n.ContentIntent, Flags = n.Flags };
		}

		public abstract class Style : Java.Lang.Object
		{
		}

		public class BigTextStyle : Style
		{
			public BigTextStyle SetBigContentTitle (string title) => this;
			public BigTextStyle BigText (string cs) => this;
		}

		public class InboxStyle : Style
		{
			public InboxStyle SetBigContentTitle (string title) => this;
			public InboxStyle AddLine (string cs) => this;
		}
	}
}
