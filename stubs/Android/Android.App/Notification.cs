// Stand-in for Android's Notification, NotificationManager, NotificationChannel, PendingIntent,
// AlarmManager and the small system managers of Android.App (ActivityManager, DownloadManager).
// Posted notifications go to ActivityThread.Notifications, where the device sees and taps them;
// alarms fire their PendingIntent when due.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
	[Flags]
	public enum NotificationDefaults
	{
		Sound = 1,
		Vibrate = 2,
	}

	[Flags]
	public enum NotificationFlags
	{
		AutoCancel = 16,
	}

	public enum NotificationPriority
	{
		High = 1,
		Max = 2,
	}

	public enum NotificationImportance
	{
		High = 4,
	}

	public enum NotificationVisibility
	{
		Public = 1,
	}

	public class Notification : Java.Lang.Object, IParcelable
	{
		public Notification () { When = Java.Lang.JavaSystem.CurrentTimeMillis (); }

		public string ContentTitle { get; set; }
		public string ContentText { get; set; }
		/// <summary>The expanded text (big text / inbox lines), when the notification has a style.</summary>
		public string BigText { get; set; }
		public string TickerText { get; set; }
		public string ChannelId { get; set; }
		public string Category { get; set; }
		public int Icon { get; set; }
		public long When { get; set; }
		public NotificationDefaults Defaults { get; set; }
		public NotificationFlags Flags { get; set; }
		public int Priority { get; set; }
		public NotificationVisibility Visibility { get; set; }
		public Android.Net.Uri Sound { get; set; }
		public PendingIntent ContentIntent { get; set; }
		public Bundle Extras { get; set; } = new Bundle ();
		public IList<(int icon, string title, PendingIntent intent)> Actions { get; } = new List<(int, string, PendingIntent)> ();

		public override string ToString () => "Notification(" + ContentTitle + ": " + ContentText + ")";
	}

	public class NotificationChannel : Java.Lang.Object, IParcelable
	{
		public NotificationChannel (string id, string name, NotificationImportance importance)
		{
			Id = id;
			Name = name;
			Importance = importance;
		}

		public string Id { get; }
		public string Name { get; set; }
		public NotificationImportance Importance { get; set; }
	}

	public class NotificationManager : Java.Lang.Object
	{
		static readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel> ();

		internal NotificationManager () { }

		internal static void Post (string tag, int id, Notification notification) => ActivityThread.PostNotification (id, notification);

		public void Notify (int id, Notification notification)
		{
			if (notification == null)
				throw new Java.Lang.IllegalArgumentException ("notification is null");
			Post (null, id, notification);
		}
		public void Cancel (int id) => ActivityThread.CancelNotification (id);

		public void CreateNotificationChannel (NotificationChannel channel)
		{
			lock (channels)
				channels[channel.Id] = channel;
		}
	}

	[Flags]
	public enum PendingIntentFlags
	{
		OneShot = 0x40000000,
		NoCreate = 0x20000000,
		CancelCurrent = 0x10000000,
		UpdateCurrent = 0x08000000,
	}

	public sealed class PendingIntent : Java.Lang.Object, IParcelable
	{
		internal enum Kind { Activity, Broadcast, Service }

		static readonly List<PendingIntent> live = new List<PendingIntent> ();

		readonly Kind kind;
		readonly int requestCode;
		Intent intent;
		PendingIntentFlags flags;
		bool cancelled;

		PendingIntent (Kind kind, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			this.kind = kind;
			this.requestCode = requestCode;
			this.intent = intent;
			this.flags = flags;
		}

		static PendingIntent Get (Kind kind, Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			lock (live) {
				var existing = live.FirstOrDefault (p => p.kind == kind && p.requestCode == requestCode && p.intent.FilterEquals (intent));
				if (existing != null) {
					if ((flags & PendingIntentFlags.CancelCurrent) != 0) {
						existing.cancelled = true;
						live.Remove (existing);
						existing = null;
					} else {
						if ((flags & PendingIntentFlags.UpdateCurrent) != 0)
							existing.intent = new Intent (intent);
						return existing;
					}
				}
				if ((flags & PendingIntentFlags.NoCreate) != 0)
					return null;
				var p = new PendingIntent (kind, requestCode, new Intent (intent), flags);
				live.Add (p);
				return p;
			}
		}

		public static PendingIntent GetActivity (Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get (Kind.Activity, context, requestCode, intent, flags);
		public static PendingIntent GetActivity (Context context, int requestCode, Intent intent, int flags) => GetActivity (context, requestCode, intent, (PendingIntentFlags) flags);
		public static PendingIntent GetBroadcast (Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get (Kind.Broadcast, context, requestCode, intent, flags);
		public static PendingIntent GetService (Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get (Kind.Service, context, requestCode, intent, flags);

		public void Cancel ()
		{
			cancelled = true;
			lock (live)
				live.Remove (this);
		}

		public void Send () => Send (null, Result.Canceled, null);
		public void Send (Context context, Result code, Intent fillIn)
		{
			if (cancelled)
				throw new CanceledException ();
			if ((flags & PendingIntentFlags.OneShot) != 0)
				Cancel ();
			var i = new Intent (intent);
			if (fillIn != null)
				i.FillIn (fillIn, 0);
			var ctx = Application.Context;
			switch (kind) {
			case Kind.Activity:
				i.AddFlags (ActivityFlags.NewTask);
				ActivityThread.StartActivity (ctx, i, -1, null);
				break;
			case Kind.Broadcast:
				ActivityThread.SendBroadcast (ctx, i);
				break;
			case Kind.Service:
				ActivityThread.StartService (ctx, i);
				break;
			}
		}

		public override bool Equals (object obj) => obj is PendingIntent p && p.kind == kind && p.requestCode == requestCode && p.intent.FilterEquals (intent);
		public override int GetHashCode () => requestCode ^ (int) kind;
		public override string ToString () => "PendingIntent{" + kind + " " + requestCode + " " + intent + "}";

		public class CanceledException : Android.Util.AndroidException
		{
			public CanceledException () { }
		}
	}

	public enum AlarmType
	{
		RtcWakeup = 0,
		Rtc = 1,
	}

	public class AlarmManager : Java.Lang.Object
	{
		/// <summary>An alarm set and not yet gone off or cancelled.</summary>
		public sealed class Alarm
		{
			internal Timer Timer;
			public AlarmType Type { get; internal set; }
			public long TriggerAtMillis { get; internal set; }
			public long IntervalMillis { get; internal set; }
			public PendingIntent Operation { get; internal set; }
			/// <summary>When it goes off, as a wall-clock time (UTC).</summary>
			public DateTimeOffset Due { get; internal set; }
		}

		static readonly List<Alarm> alarms = new List<Alarm> ();

		internal AlarmManager () { }

		/// <summary>The alarms waiting to go off.</summary>
		public static IReadOnlyList<Alarm> Alarms {
			get {
				lock (alarms)
					return alarms.ToList ();
			}
		}

		/// <summary>Makes an alarm go off now (the device's clock passes its time).</summary>
		public static void Fire (Alarm alarm) => GoOff (alarm);

		static DateTimeOffset DueOf (AlarmType type, long triggerAtMillis)
		{
			if (type == AlarmType.Rtc || type == AlarmType.RtcWakeup)
				return DateTimeOffset.FromUnixTimeMilliseconds (triggerAtMillis);
			return DateTimeOffset.UtcNow.AddMilliseconds (triggerAtMillis - SystemClock.ElapsedRealtime ());
		}

		void Schedule (AlarmType type, long triggerAtMillis, long interval, PendingIntent operation)
		{
			if (operation == null)
				throw new Java.Lang.NullPointerException ("operation");
			Cancel (operation);
			var alarm = new Alarm { Type = type, TriggerAtMillis = triggerAtMillis, IntervalMillis = interval, Operation = operation, Due = DueOf (type, triggerAtMillis) };
			lock (alarms)
				alarms.Add (alarm);
			Arm (alarm);
		}

		static void Arm (Alarm alarm)
		{
			long delay = Math.Max (0, (long) (alarm.Due - DateTimeOffset.UtcNow).TotalMilliseconds);
			alarm.Timer = new Timer (_ => GoOff (alarm), null, Math.Min (delay, uint.MaxValue - 1L), Timeout.Infinite);
		}

		static void GoOff (Alarm alarm)
		{
			lock (alarms) {
				if (!alarms.Contains (alarm))
					return;
				alarm.Timer?.Dispose ();
				if (alarm.IntervalMillis > 0) {
					alarm.Due = DateTimeOffset.UtcNow.AddMilliseconds (alarm.IntervalMillis);
					Arm (alarm);
				} else
					alarms.Remove (alarm);
			}
			try {
				alarm.Operation.Send ();
			} catch (PendingIntent.CanceledException) {
			}
		}

		public void Set (AlarmType type, long triggerAtMillis, PendingIntent operation) => Schedule (type, triggerAtMillis, 0, operation);

		public void Cancel (PendingIntent operation)
		{
			lock (alarms) {
				foreach (var a in alarms.Where (a => a.Operation.Equals (operation)).ToList ()) {
					a.Timer?.Dispose ();
					alarms.Remove (a);
				}
			}
		}
	}

	/// <summary>The system's activity manager: nothing the app asks of it here.</summary>
	public class ActivityManager : Java.Lang.Object
	{
		internal ActivityManager () { }
	}

	public class DownloadManager : Java.Lang.Object
	{
		readonly List<Request> requests = new List<Request> ();

		internal DownloadManager () { }

		public long Enqueue (Request request)
		{
			lock (requests) {
				requests.Add (request);
				return requests.Count;
			}
		}

		public class Request : Java.Lang.Object
		{
			public Request (Android.Net.Uri uri) { Uri = uri; }
			public Android.Net.Uri Uri { get; }
			public Android.Net.Uri Destination { get; private set; }
			public DownloadVisibility NotificationVisibility { get; private set; }
			public Request SetDestinationInExternalPublicDir (string dirType, string subPath)
			{
				Destination = Android.Net.Uri.FromFile (new Java.IO.File (Android.OS.Environment.GetExternalStoragePublicDirectory (dirType), subPath));
				return this;
			}
			public Request SetNotificationVisibility (DownloadVisibility visibility) { NotificationVisibility = visibility; return this; }
			public Request AllowScanningByMediaScanner () => this;
		}
	}

	public enum DownloadVisibility
	{
		Visible = 0,
	}
}
