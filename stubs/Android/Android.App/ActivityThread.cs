// Stand-in for the part of Android that runs an app: it starts the process (the Application, the
// content providers, the launcher activity from AndroidManifest.xml), keeps the back stack of activities
// and drives their lifecycle, starts and binds services, delivers broadcasts and pending intents, grants
// permissions, and keeps what the device shows besides the view tree: dialogs, toasts, notifications and
// the requests the app made of other apps (camera, gallery, browser...). Everything that touches an
// activity or a service runs on the UI thread (Android.OS.Looper.MainLooper).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
	/// <summary>What the app asked of another app (Intent with no activity of its own): the device answers it.</summary>
	public sealed class ExternalRequest
	{
		internal ExternalRequest (Activity from, Intent intent, int requestCode)
		{
			From = from;
			Intent = intent;
			RequestCode = requestCode;
		}

		public Activity From { get; }
		public Intent Intent { get; }
		public int RequestCode { get; }
		public bool ExpectsResult => RequestCode >= 0;
		public override string ToString () => Intent.ToString ();
	}

	public static class ActivityThread
	{
		static readonly object gate = new object ();
		static Looper UI => Looper.MainLooper;
		static void Post (Action action) => UI.Enqueue (action, 0);

		// ------------------------------------------------------------------ process

		/// <summary>Where the app's files ship: Resources/, Assets/, AndroidManifest.xml.</summary>
		public static string AppDirectory => AppContext.BaseDirectory;

		/// <summary>The app's private data folder (preferences, files, databases, cache).</summary>
		public static string DataDirectory { get; private set; }

		public static Assembly AppAssembly { get; private set; }
		public static string PackageName => InstalledAs ?? Manifest.Package ?? AppAssembly?.GetName ().Name?.ToLowerInvariant () ?? "app";
		public static PackageManager PackageManager { get; } = new AppPackageManager ();

		/// <summary>The package the app is installed under when it is built for another brand than its manifest
		/// names (set before Launch); null: the manifest's.</summary>
		public static string InstalledAs { get; set; }

		/// <summary>Installs another app on the device beside this one (signed with this app's key, or another
		/// maker's); returns its uid, with which it calls into this app (Binder.CallFrom).</summary>
		public static int InstallOtherApp (string packageName, bool signedWithAppsKey) => AppPackageManager.InstallOther (packageName, signedWithAppsKey);

		/// <summary>True once the app's process has been killed (Process.KillProcess).</summary>
		public static bool ProcessKilled { get; private set; }

		/// <summary>Raised (on the UI thread) when the app kills its own process.</summary>
		public static event Action Killed;

		/// <summary>
		/// Starts the app as Android does: sets the data folder, creates the Application with its
		/// (IntPtr, JniHandleOwnership) constructor on the UI thread, creates the content providers, calls
		/// Application.OnCreate and starts the MAIN/LAUNCHER activity of the manifest. Returns once OnCreate
		/// has returned; the launcher activity starts from the UI thread's queue.
		/// </summary>
		public static void Launch (Type applicationType, string dataDirectory)
		{
			if (applicationType == null)
				throw new ArgumentNullException (nameof (applicationType));
			DataDirectory = Path.GetFullPath (dataDirectory ?? Path.Combine (Path.GetTempPath (), "app-data"));
			Directory.CreateDirectory (DataDirectory);
			AppAssembly = applicationType.Assembly;
			ProcessKilled = false;
			manifest = null;
			resourceNames = null;
			resourceIds = null;
			SharedPreferences.Reset ();
			LoadPermissions ();
			UI.Send (() => {
				var app = (Application) Create (applicationType);
				InstallProviders (app);
				app.OnCreate ();
			});
			var launcher = LauncherActivity ();
			if (launcher != null) {
				var intent = new Intent (Intent.ActionMain);
				intent.AddCategory (Intent.CategoryLauncher);
				intent.SetClass (Application.Context, launcher);
				intent.AddFlags (ActivityFlags.NewTask);
				StartActivity (Application.Context, intent, -1, null);
			}
		}

		internal static object Create (Type type)
		{
			const BindingFlags any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
			var peer = type.GetConstructor (any, null, new[] { typeof (IntPtr), typeof (JniHandleOwnership) }, null);
			var plain = type.GetConstructor (any, null, Type.EmptyTypes, null);
			try {
				if (peer != null && (plain == null || typeof (Application).IsAssignableFrom (type)))
					return peer.Invoke (new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer });
				return Activator.CreateInstance (type, true);
			} catch (TargetInvocationException e) when (e.InnerException != null) {
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture (e.InnerException).Throw ();
				throw;
			}
		}

		internal static void KillProcess ()
		{
			void Kill ()
			{
				if (ProcessKilled)
					return;
				ProcessKilled = true;
				lock (gate) {
					stack.Clear ();
					dialogs.Clear ();
					external.Clear ();
				}
				services.Clear ();
				Killed?.Invoke ();
			}
			if (UI.IsCurrentThread)
				Kill ();
			else
				Post (Kill);
		}

		/// <summary>Reports an exception that escaped the app's code off the UI thread, as Android would crash on it.</summary>
		internal static void ReportUncaught (Exception e) => Post (() => System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture (e).Throw ());

		// ------------------------------------------------------------------ manifest

		sealed class ManifestInfo
		{
			public string Package, Label;
			public int VersionCode;
			public List<Component> Components = new List<Component> ();
		}

		sealed class Component
		{
			public string Kind, Name, Label, Authorities;
			public List<(List<string> actions, List<string> categories)> Filters = new List<(List<string>, List<string>)> ();
			public Type Type;
		}

		static ManifestInfo manifest;

		static ManifestInfo Manifest {
			get {
				if (manifest != null)
					return manifest;
				var m = new ManifestInfo ();
				string path = Path.Combine (AppDirectory, "AndroidManifest.xml");
				if (File.Exists (path)) {
					XNamespace a = "http://schemas.android.com/apk/res/android";
					var root = XElement.Load (path);
					m.Package = (string) root.Attribute ("package");
					int.TryParse ((string) root.Attribute (a + "versionCode"), out m.VersionCode);
					var application = root.Element ("application");
					if (application != null) {
						m.Label = (string) application.Attribute (a + "label");
						foreach (var e in application.Elements ()) {
							string kind = e.Name.LocalName;
							if (kind != "activity" && kind != "service" && kind != "receiver" && kind != "provider" && kind != "activity-alias")
								continue;
							var c = new Component {
								Kind = kind == "activity-alias" ? "activity" : kind,
								Name = (string) e.Attribute (a + (kind == "activity-alias" ? "targetActivity" : "name")),
								Label = (string) e.Attribute (a + "label"),
								Authorities = (string) e.Attribute (a + "authorities"),
							};
							foreach (var f in e.Elements ("intent-filter"))
								c.Filters.Add ((f.Elements ("action").Select (x => (string) x.Attribute (a + "name")).ToList (),
									f.Elements ("category").Select (x => (string) x.Attribute (a + "name")).ToList ()));
							m.Components.Add (c);
						}
					}
				}
				return manifest = m;
			}
		}

		static IEnumerable<Type> SafeTypes (Assembly asm)
		{
			try {
				return asm.GetTypes ();
			} catch (ReflectionTypeLoadException e) {
				return e.Types.Where (t => t != null);
			}
		}

		static bool ComponentMatches (string name, Type t)
		{
			if (name == null)
				return false;
			if (name.StartsWith ("."))
				name = (manifest?.Package ?? "") + name;
			if (string.Equals (name, t.FullName, StringComparison.OrdinalIgnoreCase))
				return true;
			int dot = name.LastIndexOf ('.');
			return string.Equals (dot < 0 ? name : name.Substring (dot + 1), t.Name, StringComparison.Ordinal);
		}

		static Type TypeOf (Component c, Type baseType)
		{
			if (c.Type != null)
				return c.Type;
			return c.Type = FindType (c.Name, baseType);
		}

		/// <summary>The .NET class a component name (manifest or Java-style) stands for.</summary>
		internal static Type FindType (string name, Type baseType)
		{
			if (string.IsNullOrEmpty (name))
				return null;
			string full = name.StartsWith (".") ? PackageName + name : name;
			var assemblies = new List<Assembly> ();
			if (AppAssembly != null)
				assemblies.Add (AppAssembly);
			assemblies.Add (typeof (ActivityThread).Assembly);
			assemblies.AddRange (AppDomain.CurrentDomain.GetAssemblies ().Where (x => !assemblies.Contains (x)));
			foreach (var asm in assemblies) {
				var t = asm.GetType (full, false);
				if (t != null && baseType.IsAssignableFrom (t))
					return t;
			}
			foreach (var asm in assemblies.Take (2))
				foreach (var t in SafeTypes (asm))
					if (baseType.IsAssignableFrom (t) && !t.IsAbstract && ComponentMatches (full, t))
						return t;
			return null;
		}

		static Type LauncherActivity ()
		{
			foreach (var c in Manifest.Components.Where (c => c.Kind == "activity"))
				if (c.Filters.Any (f => f.actions.Contains (Intent.ActionMain) && f.categories.Contains (Intent.CategoryLauncher)))
					return TypeOf (c, typeof (Activity));
			return null;
		}

		internal static string LabelOf (Type activityType)
		{
			var c = Manifest.Components.FirstOrDefault (x => x.Kind == "activity" && TypeOf (x, typeof (Activity)) == activityType);
			string label = c?.Label ?? activityType.GetCustomAttribute<ActivityAttribute> ()?.Label ?? Manifest.Label;
			if (label != null && label.StartsWith ("@string/"))
				label = Content.Res.Resources.App.GetString (ResourceId ("string", label.Substring (8)));
			return label;
		}

		internal static int VersionCode => Manifest.VersionCode != 0 ? Manifest.VersionCode : 1;
		internal static string ApplicationLabel => Manifest.Label != null && Manifest.Label.StartsWith ("@string/")
			? Content.Res.Resources.App.GetString (ResourceId ("string", Manifest.Label.Substring (8)))
			: Manifest.Label;

		static Type Resolve (Intent intent, string kind, Type baseType)
		{
			if (intent.ComponentType != null)
				return baseType.IsAssignableFrom (intent.ComponentType) ? intent.ComponentType : null;
			if (intent.Component != null) {
				var c = Manifest.Components.FirstOrDefault (x => x.Kind == kind && x.Name != null && ComponentMatches (x.Name, FindType (intent.Component.ClassName, baseType) ?? typeof (void)));
				return c != null ? TypeOf (c, baseType) : FindType (intent.Component.ClassName, baseType);
			}
			if (intent.Action == null)
				return null;
			foreach (var c in Manifest.Components.Where (x => x.Kind == kind))
				foreach (var (actions, categories) in c.Filters)
					if (actions.Contains (intent.Action) && (intent.Categories ?? new string[0]).All (cat => categories.Contains (cat) || cat == Intent.CategoryDefault))
						return TypeOf (c, baseType);
			return null;
		}

		// ------------------------------------------------------------------ resources

		static Dictionary<int, (string type, string name)> resourceNames;
		static Dictionary<(string type, string name), int> resourceIds;

		static readonly Dictionary<string, string> typeNames = new Dictionary<string, string> {
			["Id"] = "id", ["Layout"] = "layout", ["Drawable"] = "drawable", ["String"] = "string", ["Color"] = "color",
			["Style"] = "style", ["Dimension"] = "dimen", ["Integer"] = "integer", ["Boolean"] = "bool", ["Animation"] = "anim",
			["Animator"] = "animator", ["Raw"] = "raw", ["Mipmap"] = "mipmap", ["Attribute"] = "attr", ["Menu"] = "menu",
			["Xml"] = "xml", ["Array"] = "array", ["Font"] = "font", ["Plurals"] = "plurals", ["Interpolator"] = "interpolator",
			["Transition"] = "transition",
		};

		static void LoadResources ()
		{
			if (resourceNames != null)
				return;
			var names = new Dictionary<int, (string, string)> ();
			var ids = new Dictionary<(string, string), int> ();
			void Add (Type resourceClass, bool framework)
			{
				if (resourceClass == null)
					return;
				foreach (var nested in resourceClass.GetNestedTypes (BindingFlags.Public)) {
					if (!typeNames.TryGetValue (nested.Name, out var type))
						continue;
					foreach (var f in nested.GetFields (BindingFlags.Public | BindingFlags.Static)) {
						if (f.FieldType != typeof (int))
							continue;
						int id = (int) f.GetValue (null);
						string name = framework ? FrameworkName (f.Name) : f.Name;
						if (!names.ContainsKey (id))
							names[id] = (type, name);
						string key = framework ? "android:" + name : name;
						if (!ids.ContainsKey ((type, key)))
							ids[(type, key)] = id;
					}
				}
			}
			if (AppAssembly != null) {
				var ns = Application.Current?.GetType ().Namespace;
				var resource = (ns == null ? null : AppAssembly.GetType (ns + ".Resource"))
					?? SafeTypes (AppAssembly).FirstOrDefault (t => t.Name == "Resource" && t.GetNestedType ("Id") != null && t.DeclaringType == null);
				Add (resource, false);
			}
			Add (typeof (Android.Resource), true);
			resourceIds = ids;
			resourceNames = names;
		}

		// SimpleListItem2 -> simple_list_item_2, Text1 -> text1, DialogHoloLightFrame -> dialog_holo_light_frame
		static string FrameworkName (string field)
		{
			var sb = new System.Text.StringBuilder ();
			for (int i = 0; i < field.Length; i++) {
				char ch = field[i];
				if (char.IsUpper (ch) && i > 0)
					sb.Append ('_');
				else if (char.IsDigit (ch) && i > 0 && !char.IsDigit (field[i - 1]) && field.Length > 5 && field.StartsWith ("Simple"))
					sb.Append ('_');
				sb.Append (char.ToLowerInvariant (ch));
			}
			return sb.ToString ();
		}

		/// <summary>The type and name of a resource id, e.g. ("layout", "coreListFragment"); (null, null) when unknown.</summary>
		public static (string type, string name) ResourceName (int id)
		{
			LoadResources ();
			return resourceNames.TryGetValue (id, out var n) ? n : (null, null);
		}

		/// <summary>The id of the app's resource of this type and name (the framework's for "android:name"); 0 when there is none.</summary>
		public static int ResourceId (string type, string name)
		{
			LoadResources ();
			return name != null && resourceIds.TryGetValue ((type, name), out int id) ? id : 0;
		}

		// ------------------------------------------------------------------ activities

		static readonly List<Activity> stack = new List<Activity> ();
		static int pendingStarts;
		static readonly List<ExternalRequest> external = new List<ExternalRequest> ();

		/// <summary>The back stack, bottom first (the top one, last, is on screen).</summary>
		public static IReadOnlyList<Activity> Activities {
			get {
				lock (gate)
					return stack.ToList ();
			}
		}

		/// <summary>The activity on screen (the top of the back stack), or null.</summary>
		public static Activity CurrentActivity {
			get {
				lock (gate)
					return stack.LastOrDefault ();
			}
		}

		/// <summary>What the app asked other apps for and the device hasn't answered yet (oldest first).</summary>
		public static IReadOnlyList<ExternalRequest> ExternalRequests {
			get {
				lock (gate)
					return external.ToList ();
			}
		}

		/// <summary>
		/// Starts the activity the Intent names (a type, a class name, or an action the manifest declares).
		/// An Intent for another app (browser, camera, gallery, settings...) becomes an ExternalRequest the device answers.
		/// The work happens from the UI thread's queue, as on Android.
		/// </summary>
		public static void StartActivity (Context from, Intent intent, int requestCode, Bundle options)
		{
			if (intent == null)
				throw new Java.Lang.NullPointerException ("intent");
			var snapshot = new Intent (intent);
			System.Threading.Interlocked.Increment (ref pendingStarts);
			Post (() => {
				System.Threading.Interlocked.Decrement (ref pendingStarts);
				DoStartActivity (from, snapshot, requestCode);
			});
		}

		public static void StartActivity (Context from, Intent intent, int requestCode) => StartActivity (from, intent, requestCode, null);

		static void DoStartActivity (Context from, Intent intent, int requestCode)
		{
			if (ProcessKilled)
				return;
			var caller = from as Activity;
			var type = Resolve (intent, "activity", typeof (Activity));
			Activity top;
			lock (gate)
				top = stack.LastOrDefault ();
			if (type == null) {
				var request = new ExternalRequest (caller ?? top, intent, caller != null ? requestCode : -1);
				lock (gate)
					external.Add (request);
				if (top != null && top.State == ActivityState.Resumed)
					PauseAndStop (top);
				return;
			}

			if ((intent.Flags & ActivityFlags.SingleTop) != 0 && top != null && top.GetType () == type && !top.IsFinishing) {
				top.Intent = intent;
				if (top.State == ActivityState.Resumed) {
					top.PerformPause ();
					top.PerformNewIntent (intent);
					Resume (top);
				} else
					top.PerformNewIntent (intent);
				return;
			}
			if ((intent.Flags & ActivityFlags.ClearTop) != 0) {
				List<Activity> above;
				lock (gate) {
					int idx = stack.FindLastIndex (a => a.GetType () == type);
					above = idx < 0 ? new List<Activity> () : stack.Skip (idx + ((intent.Flags & ActivityFlags.SingleTop) != 0 ? 1 : 0)).ToList ();
				}
				foreach (var a in Enumerable.Reverse (above))
					Destroy (a, false);
				lock (gate)
					top = stack.LastOrDefault ();
				if (top != null && top.GetType () == type) {
					top.Intent = intent;
					top.PerformNewIntent (intent);
					if (top.State != ActivityState.Resumed)
						Resume (top);
					return;
				}
			}
			if ((intent.Flags & ActivityFlags.ClearTask) != 0 && (intent.Flags & ActivityFlags.NewTask) != 0) {
				foreach (var a in Enumerable.Reverse (Activities))
					Destroy (a, false);
				top = null;
			}

			var activity = (Activity) Create (type);
			activity.Intent = intent;
			activity.ResultTo = requestCode >= 0 ? caller : null;
			activity.RequestCode = requestCode;
			activity.NoHistory = (intent.Flags & ActivityFlags.NoHistory) != 0 || type.GetCustomAttribute<ActivityAttribute> ()?.NoHistory == true;
			var orientation = type.GetCustomAttribute<ActivityAttribute> ()?.ScreenOrientation;
			if (orientation.HasValue && orientation.Value != ScreenOrientation.Unspecified)
				activity.RequestedOrientation = orientation.Value;
			var themeName = type.GetCustomAttribute<ActivityAttribute> ()?.Theme;
			if (themeName != null && themeName.StartsWith ("@style/")) {
				int themeId = ResourceId ("style", themeName.Substring (7).Replace ('.', '_'));
				if (themeId != 0)
					activity.SetTheme (themeId);
			}

			if (top != null && top.State == ActivityState.Resumed)
				top.PerformPause ();
			lock (gate)
				stack.Add (activity);

			var app = Application.Current;
			activity.PerformCreate (null);
			foreach (var cb in app?.LifecycleCallbacks ?? new Application.IActivityLifecycleCallbacks[0])
				cb.OnActivityCreated (activity, null);
			if (activity.IsFinishing) {
				// Finish() in OnCreate: the activity never shows; the one below comes back.
				Destroy (activity, true);
				return;
			}
			activity.PerformStart ();
			foreach (var cb in app?.LifecycleCallbacks ?? new Application.IActivityLifecycleCallbacks[0])
				cb.OnActivityStarted (activity);
			activity.PerformPostCreate (null);
			if (activity.IsFinishing) {
				Destroy (activity, true);
				return;
			}
			Resume (activity);
			if (top != null && !top.IsFinishing && top.State == ActivityState.Paused && CurrentActivity == activity)
				Stop (top);
		}

		static void Resume (Activity a)
		{
			if (a.State == ActivityState.Stopped) {
				a.PerformRestart ();
				a.PerformStart ();
				foreach (var cb in Application.Current?.LifecycleCallbacks ?? new Application.IActivityLifecycleCallbacks[0])
					cb.OnActivityStarted (a);
			}
			while (a.PendingResults.Count > 0) {
				var (code, result, data) = a.PendingResults[0];
				a.PendingResults.RemoveAt (0);
				a.DispatchActivityResult (code, result, data);
			}
			if (a.IsFinishing || a.State == ActivityState.Destroyed)
				return;
			a.PerformResume ();
			foreach (var cb in Application.Current?.LifecycleCallbacks ?? new Application.IActivityLifecycleCallbacks[0])
				cb.OnActivityResumed (a);
		}

		static void Pause (Activity a)
		{
			if (a.State != ActivityState.Resumed)
				return;
			a.PerformPause ();
			foreach (var cb in Application.Current?.LifecycleCallbacks ?? new Application.IActivityLifecycleCallbacks[0])
				cb.OnActivityPaused (a);
		}

		static void Stop (Activity a)
		{
			if (a.State != ActivityState.Paused && a.State != ActivityState.Started && a.State != ActivityState.Created)
				return;
			if (a.State == ActivityState.Created) {
				a.State = ActivityState.Stopped;
				return;
			}
			if (!a.IsFinishing) {
				var outState = new Bundle ();
				a.PerformSaveInstanceState (outState);
				foreach (var cb in Application.Current?.LifecycleCallbacks ?? new Application.IActivityLifecycleCallbacks[0])
					cb.OnActivitySaveInstanceState (a, outState);
			}
			a.PerformStop ();
			foreach (var cb in Application.Current?.LifecycleCallbacks ?? new Application.IActivityLifecycleCallbacks[0])
				cb.OnActivityStopped (a);
			if (a.NoHistory && !a.IsFinishing) {
				a.IsFinishing = true;
				Destroy (a, false);
			}
		}

		static void PauseAndStop (Activity a)
		{
			Pause (a);
			Stop (a);
		}

		/// <summary>Takes the activity off the stack through OnPause/OnStop/OnDestroy; when it was on top, the one below comes back (after its OnActivityResult).</summary>
		static void Destroy (Activity a, bool resumeBelow)
		{
			if (a.State == ActivityState.Destroyed)
				return;
			a.IsFinishing = true;
			bool wasTop;
			lock (gate) {
				wasTop = stack.LastOrDefault () == a;
				stack.Remove (a);
			}
			if (a.ResultTo != null && a.RequestCode >= 0 && a.ResultTo.State != ActivityState.Destroyed) {
				a.ResultTo.PendingResults.Add ((a.RequestCode, a.ResultCodeValue, a.ResultDataValue));
				a.RequestCode = -1;
			}
			Pause (a);
			Activity below = null;
			if (wasTop && resumeBelow) {
				if (System.Threading.Volatile.Read (ref pendingStarts) > 0) {
					// Another activity is about to start over it: the one below comes back only if it is still on top then.
					Post (() => {
						var top = CurrentActivity;
						if (top != null && !top.IsFinishing && top.State != ActivityState.Resumed && !HasExternal)
							Resume (top);
					});
				} else {
					lock (gate)
						below = external.Count == 0 ? stack.LastOrDefault () : null;
					if (below != null)
						Resume (below);
				}
			}
			if (a.State == ActivityState.Paused || a.State == ActivityState.Started)
				Stop (a);
			a.PerformDestroy ();
			foreach (var cb in Application.Current?.LifecycleCallbacks ?? new Application.IActivityLifecycleCallbacks[0])
				cb.OnActivityDestroyed (a);
			lock (gate)
				dialogs.RemoveAll (d => d.Context == a);
		}

		internal static void Finish (Activity a)
		{
			if (a.IsFinishing)
				return;
			a.IsFinishing = true;
			Post (() => Destroy (a, true));
		}

		internal static void FinishAffinity (Activity a)
		{
			a.IsFinishing = true;
			Post (() => {
				List<Activity> all;
				lock (gate) {
					int idx = stack.IndexOf (a);
					all = idx < 0 ? new List<Activity> { a } : stack.Take (idx + 1).ToList ();
				}
				foreach (var x in Enumerable.Reverse (all))
					Destroy (x, x == all[0]);
			});
		}

		/// <summary>The device's Back key: cancels the top dialog, or answers the top external request with
		/// Canceled, or lets the top activity handle it (OnBackPressed, which finishes it by default).</summary>
		public static void Back ()
		{
			UI.Send (() => {
				Dialog d;
				lock (gate)
					d = dialogs.LastOrDefault ();
				if (d != null) {
					if (!d.DispatchKey (Android.Views.Keycode.Back, new Android.Views.KeyEvent (Android.Views.KeyEventActions.Down, Android.Views.Keycode.Back)))
						d.OnBackPressed ();
					return;
				}
				ExternalRequest r;
				lock (gate)
					r = external.LastOrDefault ();
				if (r != null) {
					DoAnswer (r, Result.Canceled, null);
					return;
				}
				var top = CurrentActivity;
				if (top != null && !top.IsFinishing)
					top.OnKeyDown (Android.Views.Keycode.Back, new Android.Views.KeyEvent (Android.Views.KeyEventActions.Down, Android.Views.Keycode.Back));
			});
		}

		/// <summary>The device's Home key: the app goes to the background (its top activity is paused and stopped).</summary>
		public static void Home ()
		{
			void Go ()
			{
				var top = CurrentActivity;
				if (top == null)
					return;
				top.DispatchUserLeaveHint ();
				PauseAndStop (top);
			}
			if (UI.IsCurrentThread)
				Go ();
			else
				UI.Send (Go);
		}

		/// <summary>The user comes back to the app (after Home): its top activity restarts and resumes.</summary>
		public static void ReturnToApp ()
		{
			UI.Send (() => {
				var top = CurrentActivity;
				if (top != null && top.State != ActivityState.Resumed && !HasExternal)
					Resume (top);
			});
		}

		static bool HasExternal {
			get {
				lock (gate)
					return external.Count > 0;
			}
		}

		/// <summary>Answers what the app asked another app for: the asking activity gets OnActivityResult (when it
		/// asked for a result) and comes back to the screen.</summary>
		public static void AnswerExternal (ExternalRequest request, Result resultCode, Intent data) => UI.Send (() => DoAnswer (request, resultCode, data));

		static void DoAnswer (ExternalRequest request, Result resultCode, Intent data)
		{
			lock (gate)
				if (!external.Remove (request))
					return;
			var target = request.From;
			if (target != null && request.ExpectsResult && target.State != ActivityState.Destroyed)
				target.PendingResults.Add ((request.RequestCode, resultCode, data));
			var top = CurrentActivity;
			if (top != null && !HasExternal && top.State != ActivityState.Resumed)
				Resume (top);
		}

		// ------------------------------------------------------------------ permissions

		static readonly HashSet<string> granted = new HashSet<string> ();
		static readonly HashSet<string> denied = new HashSet<string> ();
		static readonly HashSet<string> dangerous = new HashSet<string> {
			Android.Manifest.Permission.AccessCoarseLocation, Android.Manifest.Permission.AccessFineLocation, Android.Manifest.Permission.Camera,
			Android.Manifest.Permission.ReadContacts, Android.Manifest.Permission.WriteContacts, Android.Manifest.Permission.ReadExternalStorage,
			Android.Manifest.Permission.WriteExternalStorage, Android.Manifest.Permission.ReadPhoneState, Android.Manifest.Permission.ReadSms,
			Android.Manifest.Permission.ReceiveSms,
		};

		/// <summary>How the user answers a runtime permission request (true = Allow). Allows unless the device sets otherwise.</summary>
		public static Func<string, bool> PermissionAnswer { get; set; } = p => true;

		static string PermissionsFile => Path.Combine (DataDirectory ?? Path.GetTempPath (), "runtime-permissions.txt");

		static void LoadPermissions ()
		{
			lock (granted) {
				granted.Clear ();
				denied.Clear ();
				if (File.Exists (PermissionsFile))
					foreach (var line in File.ReadAllLines (PermissionsFile))
						if (line.Length > 0)
							granted.Add (line);
			}
		}

		/// <summary>Grants a runtime permission as the user would in the system settings.</summary>
		public static void Grant (string permission)
		{
			lock (granted) {
				granted.Add (permission);
				denied.Remove (permission);
				File.WriteAllLines (PermissionsFile, granted);
			}
		}

		internal static Permission CheckPermission (string permission)
		{
			if (permission == null)
				throw new Java.Lang.IllegalArgumentException ("permission is null");
			lock (granted)
				return !dangerous.Contains (permission) || granted.Contains (permission) ? Permission.Granted : Permission.Denied;
		}

		internal static bool WasDenied (string permission)
		{
			lock (granted)
				return denied.Contains (permission);
		}

		internal static void RequestPermissions (Activity activity, string[] permissions, int requestCode)
		{
			Post (() => {
				var results = new Permission[permissions.Length];
				for (int i = 0; i < permissions.Length; i++) {
					var p = permissions[i];
					if (CheckPermission (p) == Permission.Granted) {
						results[i] = Permission.Granted;
						continue;
					}
					bool allow = PermissionAnswer?.Invoke (p) ?? false;
					if (allow)
						Grant (p);
					else
						lock (granted)
							denied.Add (p);
					results[i] = allow ? Permission.Granted : Permission.Denied;
				}
				if (activity.State != ActivityState.Destroyed)
					activity.DispatchRequestPermissionsResult (requestCode, permissions, results);
			});
		}

		// ------------------------------------------------------------------ dialogs, toasts, notifications

		static readonly List<Dialog> dialogs = new List<Dialog> ();
		static readonly List<string> toasts = new List<string> ();
		static readonly SortedDictionary<int, Notification> notifications = new SortedDictionary<int, Notification> ();

		/// <summary>The dialogs showing now, the top one last.</summary>
		public static IReadOnlyList<Dialog> Dialogs {
			get {
				lock (gate)
					return dialogs.ToList ();
			}
		}

		internal static void AddDialog (Dialog d)
		{
			lock (gate)
				if (!dialogs.Contains (d))
					dialogs.Add (d);
		}

		internal static void RemoveDialog (Dialog d)
		{
			lock (gate)
				dialogs.Remove (d);
		}

		/// <summary>Shows a toast (or a snackbar): its text goes to Toasts until the device takes it.</summary>
		public static void ShowToast (string text)
		{
			lock (gate)
				toasts.Add (text ?? "");
		}

		/// <summary>Returns the toasts shown since the last call and forgets them.</summary>
		public static IReadOnlyList<string> TakeToasts ()
		{
			lock (gate) {
				var list = toasts.ToList ();
				toasts.Clear ();
				return list;
			}
		}

		/// <summary>The notifications posted and not cancelled, by id.</summary>
		public static IReadOnlyDictionary<int, Notification> Notifications {
			get {
				lock (gate)
					return new Dictionary<int, Notification> (notifications);
			}
		}

		internal static void PostNotification (int id, Notification n)
		{
			lock (gate)
				notifications[id] = n;
		}

		internal static void CancelNotification (int id)
		{
			lock (gate)
				notifications.Remove (id);
		}

		/// <summary>The user taps a notification: its content intent is sent (and it goes away when it auto-cancels).</summary>
		public static void TapNotification (int id)
		{
			Notification n;
			lock (gate)
				notifications.TryGetValue (id, out n);
			if (n == null)
				return;
			if ((n.Flags & NotificationFlags.AutoCancel) != 0)
				CancelNotification (id);
			n.ContentIntent?.Send ();
		}

		// ------------------------------------------------------------------ system services

		static readonly Dictionary<string, Java.Lang.Object> systemServices = new Dictionary<string, Java.Lang.Object> ();

		internal static Java.Lang.Object GetSystemService (Context context, string name)
		{
			switch (name) {
			case Context.LayoutInflaterService: return Android.Views.LayoutInflater.From (context);
			case Context.WindowService: return Android.Views.WindowManager.Instance;
			case Context.InputMethodService: return Android.Views.InputMethods.InputMethodManager.Instance;
			case Context.AccessibilityService: return Android.Views.Accessibility.AccessibilityManager.Instance;
			}
			lock (systemServices) {
				if (systemServices.TryGetValue (name, out var s))
					return s;
				s = name switch {
					Context.AlarmService => new AlarmManager (),
					Context.NotificationService => new NotificationManager (),
					Context.ConnectivityService => new Android.Net.ConnectivityManager (),
					Context.VibratorService => new Vibrator (),
					Context.ActivityService => new ActivityManager (),
					Context.DownloadService => new DownloadManager (),
					Context.AudioService => new Android.Media.AudioManager (),
					Context.LocationService => new Android.Locations.LocationManager (),
					_ => null,
				};
				if (s != null)
					systemServices[name] = s;
				return s;
			}
		}

		// ------------------------------------------------------------------ services

		sealed class ServiceRecord
		{
			public Type Type;
			public Service Service;
			public bool Started;
			public int LastStartId;
			public IBinder Binder;
			public bool BinderRequested;
			public readonly List<(Context owner, IServiceConnection conn)> Connections = new List<(Context, IServiceConnection)> ();
		}

		static readonly Dictionary<Type, ServiceRecord> services = new Dictionary<Type, ServiceRecord> ();

		static ServiceRecord CreateService (Type type)
		{
			var service = (Service) Create (type);
			var rec = new ServiceRecord { Type = type, Service = service };
			lock (gate)
				services[type] = rec;
			service.OnCreate ();
			return rec;
		}

		static ServiceRecord Record (Type type)
		{
			lock (gate)
				return services.TryGetValue (type, out var r) ? r : null;
		}

		internal static ComponentName StartService (Context from, Intent intent)
		{
			var type = Resolve (intent, "service", typeof (Service));
			if (type == null)
				return null;
			var copy = new Intent (intent);
			Post (() => {
				if (ProcessKilled)
					return;
				var rec = Record (type) ?? CreateService (type);
				rec.Started = true;
				rec.Service.OnStartCommand (copy, 0, ++rec.LastStartId);
			});
			return new ComponentName (PackageName, type.FullName);
		}

		internal static bool StopSelf (Service service, int startId)
		{
			var rec = Record (service.GetType ());
			if (rec == null || rec.Service != service)
				return false;
			if (startId >= 0 && startId != rec.LastStartId)
				return false;
			Post (() => {
				if (startId >= 0 && startId != rec.LastStartId)
					return;
				rec.Started = false;
				MaybeDestroy (rec);
			});
			return true;
		}

		static void MaybeDestroy (ServiceRecord rec)
		{
			if (rec.Started || rec.Connections.Count > 0 || rec.Service == null)
				return;
			lock (gate)
				services.Remove (rec.Type);
			var s = rec.Service;
			rec.Service = null;
			s.OnDestroy ();
		}

		internal static bool BindService (Context from, Intent intent, IServiceConnection conn, Bind flags)
		{
			var type = Resolve (intent, "service", typeof (Service));
			if (type == null || conn == null)
				return false;
			var copy = new Intent (intent);
			Post (() => {
				if (ProcessKilled)
					return;
				var rec = Record (type);
				if (rec == null) {
					if ((flags & Bind.AutoCreate) == 0) {
						// Android would connect once the service is started; here the binding is dropped.
						return;
					}
					rec = CreateService (type);
				}
				if (!rec.BinderRequested) {
					rec.BinderRequested = true;
					rec.Binder = rec.Service.OnBind (copy);
				}
				rec.Connections.Add ((from, conn));
				if (rec.Binder != null)
					conn.OnServiceConnected (new ComponentName (PackageName, type.FullName), rec.Binder);
			});
			return true;
		}

		// ------------------------------------------------------------------ broadcasts

		/// <summary>Delivers a broadcast (from the app, the system or the device) to the receivers it reaches:
		/// the one it names, or those of the manifest whose filter takes its action.</summary>
		public static void SendBroadcast (Context from, Intent intent)
		{
			var copy = new Intent (intent);
			Post (() => {
				if (ProcessKilled)
					return;
				var ctx = Application.Context;
				var type = copy.ComponentType ?? (copy.Component != null ? FindType (copy.Component.ClassName, typeof (BroadcastReceiver)) : null);
				if (type != null) {
					((BroadcastReceiver) Create (type)).OnReceive (ctx, copy);
					return;
				}
				if (copy.Action != null)
					foreach (var c in Manifest.Components.Where (x => x.Kind == "receiver" && x.Filters.Any (f => f.actions.Contains (copy.Action)))) {
						var t = TypeOf (c, typeof (BroadcastReceiver));
						if (t != null)
							((BroadcastReceiver) Create (t)).OnReceive (ctx, copy);
					}
			});
		}

		// ------------------------------------------------------------------ content providers

		static void InstallProviders (Application app)
		{
			ContentResolver.ClearProviders ();
			foreach (var c in Manifest.Components.Where (x => x.Kind == "provider")) {
				var t = TypeOf (c, typeof (ContentProvider));
				if (t == null || string.IsNullOrEmpty (c.Authorities))
					continue;
				var provider = (ContentProvider) Create (t);
				provider.Attach (app);
				foreach (var authority in c.Authorities.Split (';'))
					ContentResolver.RegisterProvider (authority.Trim (), provider);
				provider.OnCreate ();
			}
		}
	}
}
