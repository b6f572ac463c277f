// Stand-in for Android's IBinder and Binder: what a bound service hands to its clients. Calls come from
// this app (the calling uid is its own), unless the device makes a call from another app on the phone.
using System;
using Android.Runtime;

namespace Android.OS
{
	public interface IBinder : IJavaObject
	{
	}

	public class Binder : Java.Lang.Object, IBinder
	{
		public Binder () { }

		[ThreadStatic] static int? callingUid;

		public static int CallingUid => callingUid ?? Process.MyUid ();

		/// <summary>Runs a call that another app of the device (its uid) makes into this app, e.g. a query of
		/// one of its content providers: meanwhile CallingUid is that app's.</summary>
		public static T CallFrom<T> (int uid, Func<T> call)
		{
			var before = callingUid;
			callingUid = uid;
			try {
				return call ();
			} finally {
				callingUid = before;
			}
		}
	}

	public static class Process
	{
		// Android gives the first installed app uid 10000 + n; apps the device installs beside it get the uids after it.
		public const int FirstApplicationUid = 10000;

		public static int MyPid () => System.Environment.ProcessId;
		public static int MyUid () => FirstApplicationUid;

		/// <summary>Android kills the process; here the app's run ends as the device decides.</summary>
		public static void KillProcess (int pid)
		{
			if (pid == MyPid ())
				Android.App.ActivityThread.KillProcess ();
		}
	}

	public static class SystemClock
	{
		static readonly System.Diagnostics.Stopwatch uptime = System.Diagnostics.Stopwatch.StartNew ();
		public static long UptimeMillis () => uptime.ElapsedMilliseconds;
		public static long ElapsedRealtime () => System.Environment.TickCount64;
	}
}
