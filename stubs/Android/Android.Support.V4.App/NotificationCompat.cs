// Stand-in for the Android Support library's NotificationCompat (v4): its Builder keeps what the app
// sets and Build makes the Android.App.Notification the NotificationManager posts (the device sees
// it among ActivityThread.Notifications). A style's expanded text becomes the notification's BigText.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;

namespace Android.Support.V4.App
{
	public class NotificationCompat : Java.Lang.Object
	{
		public const string CategoryAlarm = "alarm";

		public class Builder : Java.Lang.Object
		{
			readonly Context context;
			string title, text, ticker, category, channelId;
			int smallIcon, defaults, priority, visibility;
			bool autoCancel;
			Bitmap largeIcon;
			PendingIntent contentIntent;
			Android.Net.Uri sound;
			Style style;
			readonly List<(int icon, string title, PendingIntent intent)> actions = new List<(int, string, PendingIntent)> ();

			[Obsolete ("deprecated")]
			public Builder (Context context) { this.context = context; }

			public Builder SetContentTitle (string title) { this.title = title; return this; }
			public Builder SetContentText (string text) { this.text = text; return this; }
			public Builder SetTicker (string tickerText) { ticker = tickerText; return this; }
			public Builder SetSmallIcon (int icon) { smallIcon = icon; return this; }
			public Builder SetLargeIcon (Bitmap icon) { largeIcon = icon; return this; }
			public Builder SetContentIntent (PendingIntent intent) { contentIntent = intent; return this; }
			public Builder SetDefaults (int defaults) { this.defaults = defaults; return this; }
			public Builder SetPriority (int pri) { priority = pri; return this; }
			public Builder SetVisibility (int visibility) { this.visibility = visibility; return this; }
			public Builder SetAutoCancel (bool autoCancel) { this.autoCancel = autoCancel; return this; }
			public Builder SetCategory (string category) { this.category = category; return this; }
			public Builder SetChannelId (string channelId) { this.channelId = channelId; return this; }
			public Builder SetSound (Android.Net.Uri sound) { this.sound = sound; return this; }

			public Builder SetStyle (Style style)
			{
				this.style = style;
				return this;
			}

			public Builder AddAction (int icon, string title, PendingIntent intent)
			{
				actions.Add ((icon, title, intent));
				return this;
			}

			public Notification Build ()
			{
				var n = new Notification {
					ContentTitle = title,
					ContentText = text,
					TickerText = ticker,
					Icon = smallIcon,
					ContentIntent = contentIntent,
					Defaults = (NotificationDefaults) defaults,
					Priority = priority,
					Visibility = (NotificationVisibility) visibility,
					Category = category,
					ChannelId = channelId,
					Sound = sound,
				};
				if (autoCancel)
					n.Flags |= NotificationFlags.AutoCancel;
				if (style != null) {
					n.BigText = style.ExpandedText;
					if (style.bigContentTitle != null)
						n.Extras.PutString ("android.title.big", style.bigContentTitle);
				}
				foreach (var a in actions)
					n.Actions.Add (a);
				return n;
			}
		}

		public abstract class Style : Java.Lang.Object
		{
			internal string bigContentTitle;
			internal abstract string ExpandedText { get; }
		}

		public class BigTextStyle : Style
		{
			string bigText;

			public BigTextStyle () { }

			public BigTextStyle SetBigContentTitle (string title) { bigContentTitle = title; return this; }
			public BigTextStyle BigText (string cs) { bigText = cs; return this; }

			internal override string ExpandedText => bigText;
		}

		public class InboxStyle : Style
		{
			readonly List<string> lines = new List<string> ();

			public InboxStyle () { }

			public InboxStyle SetBigContentTitle (string title) { bigContentTitle = title; return this; }
			public InboxStyle AddLine (string cs) { lines.Add (cs); return this; }

			internal override string ExpandedText => string.Join ("\n", lines);
		}
	}
}
