// Stand-in for Android's Context and ContextWrapper: the app's access to its package, resources,
// assets, preferences, files and the system services, and the way it starts activities and services.
// Every context of the app shares one implementation, kept by the runtime (Android.App.ActivityThread).
using System;
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
	[Flags]
	public enum FileCreationMode
	{
		Private = 0,
	}

	[Flags]
	public enum Bind
	{
		AutoCreate = 1,
	}

	public abstract partial class Context : Java.Lang.Object
	{
		public const string AccessibilityService = "accessibility";
		public const string ActivityService = "activity";
		public const string AlarmService = "alarm";
		public const string AudioService = "audio";
		public const string ConnectivityService = "connectivity";
		public const string DownloadService = "download";
		public const string InputMethodService = "input_method";
		public const string LayoutInflaterService = "layout_inflater";
		public const string LocationService = "location";
		public const string NotificationService = "notification";
		public const string VibratorService = "vibrator";
		public const string WindowService = "window";

		protected Context () { }
		protected Context (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		public virtual string PackageName => ActivityThread.PackageName;
		public virtual Context ApplicationContext => Application.Context;
		public virtual PackageManager PackageManager => ActivityThread.PackageManager;
		public virtual Resources Resources => Resources.App;
		public virtual AssetManager Assets => Resources.Assets;
		public virtual ContentResolver ContentResolver => ContentResolver.Instance;

		// Files: the app's data folder, laid out as Android lays out /data/data/<package>/.
		static Java.IO.File Dir (params string[] parts)
		{
			var path = Path.Combine (ActivityThread.DataDirectory ?? Path.GetTempPath (), Path.Combine (parts));
			Directory.CreateDirectory (path);
			return new Java.IO.File (path);
		}
		public virtual Java.IO.File GetDatabasePath (string name) =>
			Path.IsPathRooted (name) ? new Java.IO.File (name) : new Java.IO.File (Path.Combine (Dir ("databases").AbsolutePath, name));

		int themeResId;
		Resources.Theme theme;
		/// <summary>
		/// With no SetTheme call this gives an empty theme with no items, whereas Android falls
		/// back to a default framework theme.
		/// </summary>
		public virtual Resources.Theme Theme => theme ??= NewThemeFor (themeResId);
		public virtual void SetTheme (int resid)
		{
			themeResId = resid;
			theme = NewThemeFor (resid);
		}
		Resources.Theme NewThemeFor (int resid)
		{
			var t = Resources.NewTheme ();
			if (resid != 0)
				t.ApplyStyle (resid, true);
			return t;
		}

		public virtual ISharedPreferences GetSharedPreferences (string name, FileCreationMode mode) => SharedPreferences.Get (name);

		public virtual Java.Lang.Object GetSystemService (string name) => ActivityThread.GetSystemService (this, name);

		public string GetString (int resId) => Resources.GetString (resId);
		public string GetString (int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString (resId, formatArgs);

		// Activities, services and broadcasts: the runtime does the work.
		public virtual void StartActivity (Intent intent) => ActivityThread.StartActivity (this, intent, -1, null);
		public virtual void StartActivity (Intent intent, Bundle options) => ActivityThread.StartActivity (this, intent, -1, options);

		public virtual ComponentName StartService (Intent service) => ActivityThread.StartService (this, service);
		public virtual bool BindService (Intent service, IServiceConnection conn, Bind flags) => ActivityThread.BindService (this, service, conn, flags);

		public virtual void SendBroadcast (Intent intent) => ActivityThread.SendBroadcast (this, intent);

		public virtual Permission CheckSelfPermission (string permission) => ActivityThread.CheckPermission (permission);
		/// <summary>
		/// The body is empty, so no grant is recorded. On Android this lets the named package open
		/// the URI.
		/// </summary>
		public virtual void GrantUriPermission (string toPackage, Android.Net.Uri uri, ActivityFlags modeFlags) { }
	}

	public class ContextWrapper : Context
	{
		public ContextWrapper () { }
		public ContextWrapper (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
	}
}
