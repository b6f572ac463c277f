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

namespace Android.App
{
	/// <summary>
	/// PendingIntent.Get keeps one live entry for each kind, request code and filter-equal intent,
	/// and the flags decide whether that entry is reused, updated, replaced or not created. Send
	/// copies the stored intent, merges in any fill-in intent and hands it to ActivityThread as an
	/// activity start, a broadcast or a service start. AlarmManager keeps its pending alarms in a
	/// static list, each with its own Timer. GoOff sends an alarm only if it can still remove it
	/// from that list under the lock, so an alarm that has fired or been cancelled never sends
	/// twice, even when Fire and the timer race.
	/// </summary>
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
		public string ContentTitle { get; set; }
		public string ContentText { get; set; }
		public NotificationFlags Flags { get; set; }
		public NotificationDefaults Defaults { get; set; }
		public PendingIntent ContentIntent { get; set; }

		public override string ToString () => "Notification(" + ContentTitle + ": " + ContentText + ")";
	}

	// Channels only group notifications on a phone: nothing here reads them.
	public class NotificationChannel : Java.Lang.Object, IParcelable
	{
		public NotificationChannel (string id, string name, NotificationImportance importance) { }
	}

	public class NotificationManager : Java.Lang.Object
	{
		internal NotificationManager () { }

		internal static void Post (string tag, int id, Notification notification) => ActivityThread.PostNotification (id, notification);

		public void Notify (int id, Notification notification)
		{
			if (notification == null)
				throw new Java.Lang.IllegalArgumentException ("notification is null");
			Post (null, id, notification);
		}
		public void Cancel (int id) => ActivityThread.CancelNotification (id);

		public void CreateNotificationChannel (NotificationChannel channel) { }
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

		/// <summary>
		/// The alarm goes off at its exact due time, unlike Android from API level 19 on, where the
		/// trigger time given to set is inexact and the alarm may be delayed.
		/// </summary>
		public void Set (AlarmType type, long triggerAtMillis, PendingIntent operation)
		{
			if (operation == null)
				throw new Java.Lang.NullPointerException ("operation");
			Cancel (operation);
			var alarm = new Alarm { Operation = operation, Due = DueOf (type, triggerAtMillis) };
			lock (alarms)
				alarms.Add (alarm);
			long delay = Math.Max (0, (long) (alarm.Due - DateTimeOffset.UtcNow).TotalMilliseconds);
			alarm.Timer = new Timer (_ => GoOff (alarm), null, Math.Min (delay, uint.MaxValue - 1L), Timeout.Infinite);
		}

		static void GoOff (Alarm alarm)
		{
			lock (alarms) {
				if (!alarms.Remove (alarm))
					return;
				alarm.Timer?.Dispose ();
			}
			try {
				alarm.Operation.Send ();
			} catch (PendingIntent.CanceledException) {
			}
		}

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

	// Nothing on the device downloads for the app: a request only gets its id.
	public class DownloadManager : Java.Lang.Object
	{
		long lastId;

		internal DownloadManager () { }

		public long Enqueue (Request request) => Interlocked.Increment (ref lastId);

		public class Request : Java.Lang.Object
		{
			public Request (Android.Net.Uri uri) { }
			public Request SetDestinationInExternalPublicDir (string dirType, string subPath) => this;
			public Request SetNotificationVisibility (DownloadVisibility visibility) => this;
			public Request AllowScanningByMediaScanner () => this;
		}
	}

	public enum DownloadVisibility
	{
		Visible = 0,
	}
}
