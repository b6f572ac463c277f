// Stand-in for the parts of Android.Media the app uses: AudioManager (the ringer mode), MediaPlayer (plays
// a raw resource: the device hears nothing but the player keeps its state) and RingtoneManager's
// default sound URIs.
using System;
using Android.Content;

namespace Android.Media
{
	public enum RingerMode
	{
		Normal = 2,
	}

	public class AudioManager : Java.Lang.Object
	{
		internal AudioManager () { }

		public RingerMode RingerMode { get; set; } = RingerMode.Normal;
	}

	public class MediaPlayer : Java.Lang.Object
	{
		string source;

		public MediaPlayer () { }

		public static MediaPlayer Create (Context context, int resid)
		{
			var (type, name) = Android.App.ActivityThread.ResourceName (resid);
			if (type == null)
				return null;
			return new MediaPlayer { source = type + "/" + name };
		}

		public bool IsPlaying { get; private set; }
		public bool Looping { get; set; }

		public event EventHandler Completion;

		public void Start ()
		{
			if (source == null)
				throw new Java.Lang.IllegalStateException ();
			IsPlaying = true;
			// Completion fires on the next main-looper turn, as if the sound took no time, while
			// Android raises it when playback reaches the end.
			if (!Looping)
				Android.OS.Looper.MainLooper.Enqueue (() => {
					if (!IsPlaying)
						return;
					IsPlaying = false;
					Completion?.Invoke (this, EventArgs.Empty);
				}, 0);
		}
		public void Stop () => IsPlaying = false;
		public void Reset ()
		{
			IsPlaying = false;
			source = null;
		}
		public void Release () => Reset ();
	}

	[Flags]
	public enum RingtoneType
	{
		Notification = 2,
		Alarm = 4,
	}

	public class RingtoneManager : Java.Lang.Object
	{
		public static Android.Net.Uri GetDefaultUri (RingtoneType type) => type switch {
			RingtoneType.Alarm => Android.Net.Uri.Parse ("content://settings/system/alarm_alert"),
			RingtoneType.Notification => Android.Net.Uri.Parse ("content://settings/system/notification_sound"),
			_ => Android.Net.Uri.Parse ("content://settings/system/ringtone"),
		};
	}
}
