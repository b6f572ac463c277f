// Stand-in for the phone that runs the app: it gives the app its data folder, starts the replacement
// content server (or uses one given), points the app at it through the app's TestServerAddress setting,
// starts the app as Android does (ActivityThread.Launch: the Application, then the launcher activity of
// the manifest), and then plays the user and the phone's hardware: taps, typing, keys, a location fix, a
// picture for the camera, a push message, a picked image or contact, answers to requests made of other
// apps. Everything it does to the app runs on the app's UI thread (Looper.MainLooper.Send).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Device
{
	public sealed class Phone : IDisposable
	{
		/// <summary>How long the device waits for the app to settle before it shows the screen anyway.</summary>
		public int TimeoutMs { get; set; } = 30000;

		/// <summary>How long the app must stay quiet to count as settled.</summary>
		public int SettleMs { get; set; } = 300;

		public string DataFolder { get; }
		public string AppFolder => Path.Combine (DataFolder, "app");
		public Server.ContentServer Server { get; private set; }
		public string ServerAddress { get; private set; }
		public TextWriter Log { get; }

		readonly List<string> events = new List<string> ();
		Looper UI => Looper.MainLooper;

		/// <param name="dataFolder">Holds everything: the app's data (app/), the server's (server/).</param>
		/// <param name="serverAddress">A running content server to use; null starts one in-process.</param>
		/// <param name="log">Where the server's and the app's console lines go (null: nowhere).</param>
		public Phone (string dataFolder, string serverAddress = null, TextWriter log = null)
		{
			DataFolder = Path.GetFullPath (dataFolder);
			ServerAddress = serverAddress;
			Log = log ?? TextWriter.Null;
		}

		// ------------------------------------------------------------------ start

		/// <summary>Starts the server (unless one was given) and the app. Returns once the app's OnCreate has run.</summary>
		public void Start ()
		{
			Directory.CreateDirectory (DataFolder);
			// .NET's special folders land in the app's data folder, laid out as Xamarin.Android lays them
			// out (Personal = files/, ApplicationData = files/.config, LocalApplicationData = files/.local/share).
			// .NET takes Personal (MyDocuments) from XDG_DOCUMENTS_DIR, else HOME/Documents.
			string files = Path.Combine (AppFolder, "files");
			SetFolder ("HOME", files);
			SetFolder ("XDG_DOCUMENTS_DIR", files);
			SetFolder ("XDG_CONFIG_HOME", Path.Combine (files, ".config"));
			SetFolder ("XDG_DATA_HOME", Path.Combine (files, ".local", "share"));
			SetFolder ("XDG_STATE_HOME", Path.Combine (files, ".local", "state"));
			SetFolder ("XDG_CACHE_HOME", Path.Combine (AppFolder, "cache"));

			Requests.Install ();
			Looper.UncaughtException += e => {
				lock (events)
					events.Add ("crash: " + e.GetType ().Name + ": " + e.Message);
				Log.WriteLine ("crash on the UI thread: " + e);
			};
			ActivityThread.Killed += () => {
				lock (events)
					events.Add ("the app killed its process");
			};

			if (string.IsNullOrEmpty (ServerAddress)) {
				Server = new Server.ContentServer (Path.Combine (DataFolder, "server"), 0) { Log = Log };
				Server.Start ();
				ServerAddress = Server.BaseAddress;
			}
			if (!ServerAddress.EndsWith ("/"))
				ServerAddress += "/";
			Requests.ServerAddress = ServerAddress;
			SaveAppSetting ("TestServerAddress", ServerAddress);
			ActivityThread.Launch (typeof (Core.CoreApplication), AppFolder);
		}

		static void SetFolder (string variable, string path)
		{
			Directory.CreateDirectory (path);
			System.Environment.SetEnvironmentVariable (variable, path);
		}

		/// <summary>Writes a string into the app's default preferences before it starts (as a developer would
		/// set it on a phone), in Android's own file: app/shared_prefs/&lt;package&gt;_preferences.xml.</summary>
		void SaveAppSetting (string name, string value)
		{
			string file = Path.Combine (AppFolder, "shared_prefs", Android.Preferences.PreferenceManager.GetDefaultSharedPreferencesName (null) + ".xml");
			Directory.CreateDirectory (Path.GetDirectoryName (file));
			var map = File.Exists (file) ? XElement.Load (file) : new XElement ("map");
			map.Elements ().Where (e => (string) e.Attribute ("name") == name).Remove ();
			map.Add (new XElement ("string", new XAttribute ("name", name), value));
			new XDocument (new XDeclaration ("1.0", "utf-8", "yes"), map).Save (file);
		}

		public void Dispose ()
		{
			Server?.Dispose ();
			Server = null;
		}

		// ------------------------------------------------------------------ waiting

		/// <summary>Nothing runs or is due soon on the UI thread, no request is in flight, no pool thread works.</summary>
		public bool Quiet {
			get {
				return UI.IsIdle (100) && Requests.InFlight == 0 && ThreadPool.PendingWorkItemCount == 0 && PoolThreadsBusy == 0;
			}
		}

		static int PoolThreadsBusy {
			get {
				ThreadPool.GetMaxThreads (out int max, out _);
				ThreadPool.GetAvailableThreads (out int available, out _);
				return max - available;
			}
		}

		/// <summary>Waits until the app has been quiet for SettleMs (true), or for the timeout (false).</summary>
		public bool WaitIdle (int timeoutMs = -1)
		{
			if (timeoutMs < 0)
				timeoutMs = TimeoutMs;
			var clock = Stopwatch.StartNew ();
			long quietSince = -1;
			while (clock.ElapsedMilliseconds < timeoutMs) {
				if (Quiet) {
					if (quietSince < 0)
						quietSince = clock.ElapsedMilliseconds;
					else if (clock.ElapsedMilliseconds - quietSince >= SettleMs)
						return true;
				} else
					quietSince = -1;
				Thread.Sleep (10);
			}
			return false;
		}

		/// <summary>What keeps the app busy now (for the screen when a wait times out).</summary>
		public string Busy {
			get {
				var parts = new List<string> ();
				if (!UI.IsIdle (100))
					parts.Add ("UI thread");
				if (Requests.InFlight > 0)
					parts.Add (Requests.InFlight + " request(s)");
				if (PoolThreadsBusy > 0 || ThreadPool.PendingWorkItemCount > 0)
					parts.Add (PoolThreadsBusy + " background thread(s)");
				return string.Join (", ", parts);
			}
		}

		// ------------------------------------------------------------------ the screen

		/// <summary>The screen as text (taken on the UI thread); the toasts and events in it are shown once.</summary>
		public string Screen ()
		{
			string text = null;
			UI.Send (() => text = ScreenText.Render (TakeEvents ()));
			return text;
		}

		List<string> TakeEvents ()
		{
			var list = ActivityThread.TakeToasts ().Select (t => "toast: " + t).ToList ();
			list.AddRange (Requests.TakeElsewhere ().Select (u => "request elsewhere than the content server: " + u));
			lock (events) {
				list.AddRange (events);
				events.Clear ();
			}
			return list;
		}

		// ------------------------------------------------------------------ commands

		public const string Help =
			"commands: tap <id|text>[#n] | type <id|label> <text> | enter | back | home | resume | scroll [id] | refresh [id]\n" +
			"  swipe left|right\n" +
			"  wait [seconds] | screen | pan <lat> <lon> [zoom] | network on|off | location <lat> <lon> | camera <png> | push <key=value...> | token\n" +
			"  pick image <file> | pick contact <name> <number> | answer ok [uri] | answer cancel\n" +
			"  pay ok | pay cancel | card <number> <mm/yy> | card none | signin <email> | signin cancel | permission allow|deny\n" +
			"  notification <id> | alarm | clock <minutes> | start <activity> [key=value...] | widget add | widget tap [view]\n" +
			"  query <content-uri> from <package> | quit";

		/// <summary>Runs one command line. Returns an error to show, or null.</summary>
		public string Run (string line)
		{
			line = (line ?? "").Trim ();
			if (line.Length == 0 || line.StartsWith ("#"))
				return null;
			int space = line.IndexOf (' ');
			string verb = (space < 0 ? line : line.Substring (0, space)).ToLowerInvariant ();
			string rest = space < 0 ? "" : line.Substring (space + 1).Trim ();
			try {
				switch (verb) {
				case "tap": return Tap (Unquote (rest));
				case "type": return TypeText (rest);
				case "enter": return Enter ();
				case "back": ActivityThread.Back (); return null;
				case "home": ActivityThread.Home (); return null;
				case "resume": ActivityThread.ReturnToApp (); return null;
				case "scroll": return Scroll (Unquote (rest));
				case "refresh": return Refresh (Unquote (rest));
				case "swipe": return Swipe (rest.ToLowerInvariant ());
				case "wait":
					if (rest.Length > 0 && double.TryParse (rest, NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds))
						Thread.Sleep ((int) (seconds * 1000));
					return null;
				case "screen": return null;
				case "location": return Location (rest);
				case "pan": return Pan (rest);
				case "network": return Network (rest);
				case "camera": return Camera (Unquote (rest));
				case "push": return Push (rest);
				case "token": return Firebase.Iid.FirebaseInstanceId.RefreshToken () ? null : "the app takes no push token";
				case "pick": return Pick (rest);
				case "answer": return Answer (rest);
				case "pay": return Pay (rest);
				case "card": return Card (rest);
				case "notification": return TapNotification (rest);
				case "alarm": return Alarm ();
				case "clock": return Clock (rest);
				case "signin": return SignIn (rest);
				case "permission": return PermissionAnswer (rest);
				case "widget": return Widget (rest);
				case "query": return Query (rest);
				case "start": return StartScreen (rest);
				case "help": return Help;
				default: return "unknown command: " + verb + "\n" + Help;
				}
			} catch (Exception e) {
				Log.WriteLine ("command failed: " + line + ": " + e);
				return "failed: " + e.GetType ().Name + ": " + e.Message;
			}
		}

		static string Unquote (string s)
		{
			s = s.Trim ();
			return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring (1, s.Length - 2) : s;
		}

		string OnUI (Func<string> action)
		{
			string result = null;
			UI.Send (() => result = action ());
			return result;
		}

		/// <summary>Taps a view (by id name, text or description), a menu item, a link in a web page, a map marker or a notification.</summary>
		public string Tap (string target)
		{
			if (target.Length == 0)
				return "tap what?";
			return OnUI (() => {
				// "marker <title>": a map marker even when a view says the same.
				if (target.StartsWith ("marker ", StringComparison.OrdinalIgnoreCase)) {
					string title = target.Substring ("marker ".Length);
					return TapMarker (title, false) ? null : "no marker called \"" + title + "\"";
				}
				var view = ScreenText.Find (target);
				if (view is Android.Gms.Maps.MapView mapView) {
					TapMap (mapView);
					return null;
				}
				if (view != null) {
					TapView (view);
					return null;
				}
				var activity = ActivityThread.CurrentActivity;
				var item = ActivityThread.Dialogs.Count > 0 ? null : activity?.OptionsMenu?.Items.FirstOrDefault (i => i.IsVisible && Same (i.Title, target));
				if (item != null) {
					activity.OnMenuItemSelected (0, item);
					return null;
				}
				var web = ScreenText.Find (v => v is Android.Webkit.WebView) as Android.Webkit.WebView;
				var link = web?.Links.FirstOrDefault (l => Same (l.Text, target));
				if (link?.Url != null) {
					web.ClickLink (link.Value.Url);
					return null;
				}
				if (TapMarker (target, false) || target.StartsWith ("info ", StringComparison.OrdinalIgnoreCase) && TapMarker (target.Substring ("info ".Length), true))
					return null;
				foreach (var kv in ActivityThread.Notifications)
					if (Same (kv.Value.ContentTitle, target) || Same (kv.Value.ContentText, target)) {
						ActivityThread.TapNotification (kv.Key);
						return null;
					}
				return "nothing to tap called \"" + target + "\"";
			});
		}

		/// <summary>Taps the visible marker with this title (or its info window) on a map on the screen.</summary>
		static bool TapMarker (string title, bool infoWindow)
		{
			foreach (var map in ScreenText.Maps ()) {
				var marker = map.Map.Markers.FirstOrDefault (m => m.Visible && Same (m.Title, title));
				if (marker == null)
					continue;
				if (infoWindow)
					map.Map.ClickInfoWindow (marker);
				else
					map.Map.ClickMarker (marker);
				return true;
			}
			return false;
		}

		static bool Same (string a, string b) => a != null && string.Equals (a.Trim (), b.Trim (), StringComparison.OrdinalIgnoreCase);

		/// <summary>A finger on the view: the touch goes to the view and, while nobody takes it, to its parents (as on Android).</summary>
		static void TapView (View view)
		{
			for (var v = view; v != null; v = v.Parent as View)
				if (Touch (v))
					return;
			// Nothing takes touches on the way up: a click where there is a listener.
			for (var v = view; v != null; v = v.Parent as View)
				if (v.HasOnClickListeners && v.Enabled) {
					v.PerformClick ();
					return;
				}
		}

		/// <summary>A finger goes down on the view and lifts ms later, y pixels lower: true when the view took the touch.</summary>
		static bool Touch (View v, long ms = 50, float y = 0)
		{
			long t = SystemClock.UptimeMillis ();
			if (!v.DispatchTouchEvent (MotionEvent.Obtain (t, t, MotionEventActions.Down, 0, 0, MetaKeyStates.None)))
				return false;
			v.DispatchTouchEvent (MotionEvent.Obtain (t, t + ms, MotionEventActions.Up, 0, y, MetaKeyStates.None));
			return true;
		}

		/// <summary>A finger on the middle of a map: the views laid over it (later siblings on the way up that
		/// fill the FrameLayout they are in) see the touch first, the top one first, as on a phone; when none
		/// takes it, the map has the tap.</summary>
		static void TapMap (Android.Gms.Maps.MapView mapView)
		{
			var overlays = new List<View> ();
			for (View v = mapView; v.Parent is ViewGroup g; v = g)
				for (int i = g.IndexOfChild (v) + 1; g is FrameLayout && i < g.ChildCount; i++) {
					var above = g.GetChildAt (i);
					var lp = above.LayoutParameters;
					if (above.Visibility == ViewStates.Visible && lp != null
						&& lp.Width == ViewGroup.LayoutParams.MatchParent && lp.Height == ViewGroup.LayoutParams.MatchParent)
						overlays.Insert (0, above);
				}
			foreach (var overlay in overlays.AsEnumerable ().Reverse ())
				if (Touch (overlay))
					return;
			mapView.Map.ClickMap (mapView.Map.CameraPosition.Target);
		}

		/// <summary>The user drags and pinches the (first) map on screen until it shows this place at this zoom.</summary>
		string Pan (string rest)
		{
			var parts = rest.Split (new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
			float zoom = -1;
			if (parts.Length > 3 || !LatLon (parts, out double lat, out double lon)
				|| parts.Length == 3 && !float.TryParse (parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out zoom))
				return "pan <lat> <lon> [zoom]";
			return OnUI (() => {
				var map = ScreenText.Maps ().FirstOrDefault ()?.Map;
				if (map == null)
					return "no map on the screen";
				var target = new Android.Gms.Maps.Model.LatLng (lat, lon);
				map.MoveCamera (Android.Gms.Maps.CameraUpdateFactory.NewLatLngZoom (target, zoom < 0 ? map.CameraPosition.Zoom : zoom));
				return null;
			});
		}

		string TypeText (string rest)
		{
			// type <id|hint|label> <text>: a target with spaces is quoted.
			int end = rest.StartsWith ("\"") ? rest.IndexOf ('"', 1) + 1 : rest.IndexOf (' ');
			if (end <= 0 || end >= rest.Length)
				return "type <id> <text>";
			string target = Unquote (rest.Substring (0, end));
			string text = Unquote (rest.Substring (end).Trim ());
			return OnUI (() => {
				var picker = ScreenText.Find (target, v => v is DatePicker || v is TimePicker);
				if (picker != null)
					return SetPicker (picker, target, text);
				var field = ScreenText.FindField (target);
				if (field == null)
					return "no text field \"" + target + "\"";
				TapView (field);
				field.Text = text;
				return null;
			});
		}

		/// <summary>Turns a date or time picker (named by its id or its type: DatePicker, TimePicker) to
		/// "yyyy-MM-dd" / "HH:mm". Returns an error to show, or null.</summary>
		static string SetPicker (View picker, string target, string text)
		{
			var inv = CultureInfo.InvariantCulture;
			if (picker is DatePicker date) {
				if (!DateTime.TryParseExact (text, "yyyy-MM-dd", inv, DateTimeStyles.None, out DateTime d))
					return "type " + target + " yyyy-MM-dd";
				date.UpdateDate (d.Year, d.Month - 1, d.Day);
				return null;
			}
			if (picker is TimePicker time) {
				if (!DateTime.TryParseExact (text, "HH:mm", inv, DateTimeStyles.None, out DateTime t))
					return "type " + target + " HH:mm";
				time.Hour = t.Hour;
				time.Minute = t.Minute;
			}
			return null;
		}

		string Enter () => OnUI (() => {
			var focused = ScreenText.Focused ();
			if (focused == null)
				return "nothing has the focus";
			focused.DispatchKeyEvent (new KeyEvent (KeyEventActions.Down, Keycode.Enter));
			focused.DispatchKeyEvent (new KeyEvent (KeyEventActions.Up, Keycode.Enter));
			return null;
		});

		string Scroll (string target) => OnUI (() => {
			var view = target.Length > 0 ? ScreenText.Find (target) : ScreenText.Find (v => v is ScrollView || v.GetType ().Name.Contains ("ScrollView"));
			if (view == null)
				return "nothing to scroll";
			view.ScrollTo (0, view.ScrollY + 1);
			return null;
		});

		string Refresh (string target) => OnUI (() => {
			var view = target.Length > 0 ? ScreenText.Find (target) : ScreenText.Find (v => v is Android.Support.V4.Widget.SwipeRefreshLayout);
			if (view == null)
				return "nothing to pull";
			Touch (view, 300, 192);
			return null;
		});

		/// <summary>A finger from the screen's left (right) edge to its middle, over the drawer layout on screen.</summary>
		string Swipe (string side) => OnUI (() => {
			if (side != "left" && side != "right")
				return "swipe left|right";
			var view = ScreenText.Find (v => v is Android.Support.V4.Widget.DrawerLayout);
			if (view == null)
				return "nothing slides in from the side";
			int width = view.Context.Resources.DisplayMetrics.WidthPixels;
			long t = SystemClock.UptimeMillis ();
			view.DispatchTouchEvent (MotionEvent.Obtain (t, t, MotionEventActions.Down, side == "left" ? 0 : width, 0, MetaKeyStates.None));
			view.DispatchTouchEvent (MotionEvent.Obtain (t, t + 300, MotionEventActions.Up, width / 2, 0, MetaKeyStates.None));
			return null;
		});

		/// <summary>A latitude and a longitude, the first two of the parts.</summary>
		static bool LatLon (string[] parts, out double lat, out double lon)
		{
			lat = lon = 0;
			return parts.Length >= 2 && double.TryParse (parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out lat)
				&& double.TryParse (parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out lon);
		}

		string Location (string rest)
		{
			var parts = rest.Split (new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length != 2 || !LatLon (parts, out double lat, out double lon))
				return "location <lat> <lon>";
			Android.Locations.LocationManager.SetLocation (lat, lon);
			Android.Gms.Location.LocationServices.SetLocation (lat, lon);
			return null;
		}

		/// <summary>The phone loses its network (off) or gets it back (on): the app sees no connection,
		/// and the in-process content server cannot be reached meanwhile.</summary>
		string Network (string rest)
		{
			switch (rest.Trim ().ToLowerInvariant ()) {
			case "off":
				Android.Net.ConnectivityManager.SetConnected (false, false);
				Server?.Stop ();
				return null;
			case "on":
				Server?.Start ();
				Android.Net.ConnectivityManager.SetConnected (true, false);
				return null;
			default:
				return "network on|off";
			}
		}

		/// <summary>The camera sees a picture: a running barcode scan decodes it; a photo the app asked for is this picture.</summary>
		string Camera (string file)
		{
			if (!File.Exists (file))
				return "no such file: " + file;
			file = Path.GetFullPath (file);
			ZXing.Mobile.MobileBarcodeScanner.CameraPicture = file;
			var request = ActivityThread.ExternalRequests.LastOrDefault (r => r.Intent.Action == Android.Provider.MediaStore.ActionImageCapture);
			if (request == null)
				return null;
			var output = request.Intent.Extras?.Get (Android.Provider.MediaStore.ExtraOutput) as Android.Net.Uri;
			if (output?.Path != null) {
				Directory.CreateDirectory (Path.GetDirectoryName (output.Path));
				File.Copy (file, output.Path, true);
			}
			ActivityThread.AnswerExternal (request, Result.Ok, new Android.Content.Intent ().SetData (output ?? Android.Net.Uri.FromFile (new Java.IO.File (file))));
			return null;
		}

		/// <summary>A push message (key=value pairs; values may be quoted): title and body make its
		/// notification part, as a sender's notification title and text do; the other keys are its data.</summary>
		string Push (string rest)
		{
			var data = new Dictionary<string, string> ();
			string title = null, body = null;
			foreach (var pair in SplitArgs (rest)) {
				int eq = pair.IndexOf ('=');
				if (eq <= 0)
					return "push <key=value...>";
				string key = pair.Substring (0, eq), value = pair.Substring (eq + 1);
				if (key == "title")
					title = value;
				else if (key == "body")
					body = value;
				else
					data[key] = value;
			}
			return Firebase.Messaging.FirebaseMessagingService.Deliver (data, title, body) ? null : "the app takes no push messages";
		}

		static IEnumerable<string> SplitArgs (string s)
		{
			var current = new System.Text.StringBuilder ();
			bool quoted = false, any = false;
			foreach (char c in s) {
				if (c == '"') {
					quoted = !quoted;
					any = true;
				} else if (c == ' ' && !quoted) {
					if (any || current.Length > 0)
						yield return current.ToString ();
					current.Clear ();
					any = false;
				} else
					current.Append (c);
			}
			if (any || current.Length > 0)
				yield return current.ToString ();
		}

		string Pick (string rest)
		{
			var args = SplitArgs (rest).ToList ();
			if (args.Count == 2 && args[0] == "image")
				return PickImage (args[1]);
			if (args.Count >= 3 && args[0] == "contact")
				return PickContact (string.Join (" ", args.Skip (1).Take (args.Count - 2)), args[args.Count - 1]);
			return "pick image <file> | pick contact <name> <number>";
		}

		/// <summary>The gallery the app opened returns this picture.</summary>
		public string PickImage (string file)
		{
			if (!File.Exists (file))
				return "no such file: " + file;
			var request = ActivityThread.ExternalRequests.LastOrDefault ();
			if (request == null)
				return "the app asked for no picture";
			var uri = Android.Net.Uri.FromFile (new Java.IO.File (Path.GetFullPath (file)));
			ActivityThread.AnswerExternal (request, Result.Ok, new Android.Content.Intent ().SetData (uri));
			return null;
		}

		/// <summary>The contacts app the app opened returns this contact (served by a contacts provider on the phone).</summary>
		public string PickContact (string name, string number)
		{
			var request = ActivityThread.ExternalRequests.LastOrDefault ();
			if (request == null)
				return "the app asked for no contact";
			var contact = Contacts.Add (name, number);
			ActivityThread.AnswerExternal (request, Result.Ok, new Android.Content.Intent ().SetData (contact));
			return null;
		}

		string Answer (string rest)
		{
			var args = SplitArgs (rest).ToList ();
			var request = ActivityThread.ExternalRequests.LastOrDefault ();
			if (request == null)
				return "no request to answer";
			if (args.Count >= 1 && args[0] == "ok") {
				var data = args.Count > 1 ? new Android.Content.Intent ().SetData (Android.Net.Uri.Parse (args[1])) : null;
				ActivityThread.AnswerExternal (request, Result.Ok, data);
				return null;
			}
			if (args.Count == 1 && args[0] == "cancel") {
				ActivityThread.AnswerExternal (request, Result.Canceled, null);
				return null;
			}
			return "answer ok [uri] | answer cancel";
		}

		/// <summary>Starts one of the app's activities by its class name, over what shows (as `adb shell am start -n` does),
		/// with the text extras given as key=value (as its `-e key value`).</summary>
		string StartScreen (string rest)
		{
			var args = SplitArgs (rest).ToList ();
			if (args.Count == 0 || args.Skip (1).Any (a => a.IndexOf ('=') <= 0))
				return "start <activity> [key=value...]";
			var intent = new Android.Content.Intent ().SetClassName (Application.Context, args[0]);
			foreach (var pair in args.Skip (1))
				intent.PutExtra (pair.Substring (0, pair.IndexOf ('=')), pair.Substring (pair.IndexOf ('=') + 1));
			ActivityThread.StartActivity (Application.Context, intent, -1);
			return null;
		}

		/// <summary>What the user does in the payment sheets that open from now on: pays (wallets ready, the
		/// card drop-in and Adyen give a payment, the CardEase gateway approves) or cancels (as at the start).</summary>
		string Pay (string rest)
		{
			bool ok = rest == "ok";
			if (!ok && rest != "cancel")
				return "pay ok | pay cancel";
			Com.Braintreepayments.Api.Dropin.DropInRequest.NonceAnswer = ok ? "fake-valid-nonce" : null;
			Android.Gms.Wallet.WalletClass.ReadyToPayAnswer = ok;
			Android.Gms.Wallet.WalletClass.PayAnswer = ok;
			Com.Creditcall.Client.ResultCodeAnswer = ok ? Com.Creditcall.ResultCode.Approved : Com.Creditcall.ResultCode.Declined;
			Com.Adyen.Core.PaymentRequest.PayloadAnswer = ok ? "adyen-payload-" + Guid.NewGuid ().ToString ("N").Substring (0, 12) : null;
			return null;
		}

		/// <summary>The card the card scanner reads from now on ("none": it reads nothing, as at the start).</summary>
		string Card (string rest)
		{
			if (rest == "none") {
				global::Card.IO.CardIOActivity.ScanAnswer = null;
				return null;
			}
			var parts = rest.Split (' ', StringSplitOptions.RemoveEmptyEntries);
			var expiry = parts.Length == 2 ? parts[1].Split ('/') : null;
			if (expiry == null || expiry.Length != 2 || !int.TryParse (expiry[0], out int month) || !int.TryParse (expiry[1], out int year))
				return "card <number> <mm/yy> | card none";
			global::Card.IO.CardIOActivity.ScanAnswer = new global::Card.IO.CreditCard (parts[0], month, year < 100 ? 2000 + year : year, null, null);
			return null;
		}

		/// <summary>The phone's clock reaches the next alarm the app set: it goes off now.</summary>
		static string Alarm ()
		{
			var next = AlarmManager.Alarms.OrderBy (a => a.Due).FirstOrDefault ();
			if (next == null)
				return "no alarm is set";
			AlarmManager.Fire (next);
			return null;
		}

		/// <summary>The phone's clock moves on this many minutes: the app's minute timer (CoreApplication.AppTimer)
		/// goes off once for each, on a worker thread as a timer does, the app settling after each. From the
		/// first such command on, only this command moves that timer.</summary>
		string Clock (string rest)
		{
			if (!int.TryParse (rest, out int minutes) || minutes < 1)
				return "clock <minutes>";
			var timer = (Application.Context as Core.CoreApplication)?.AppTimer;
			var handlers = typeof (System.Timers.Timer).GetField ("_onIntervalElapsed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue (timer) as System.Timers.ElapsedEventHandler;
			if (timer == null || handlers == null)
				return "the app has no timer running";
			// From now on the device's clock alone moves the timer: no tick of real time comes between.
			timer.Enabled = false;
			var start = DateTime.Now;
			for (int i = 1; i <= minutes && !ActivityThread.ProcessKilled; i++) {
				var signal = new System.Timers.ElapsedEventArgs (start.AddMinutes (i));
				System.Threading.Tasks.Task.Run (() => {
					foreach (System.Timers.ElapsedEventHandler handler in handlers.GetInvocationList ())
						try {
							handler (timer, signal);
						} catch (Exception e) {
							// A timer swallows what its handlers throw.
							Log.WriteLine ("the app's timer: " + e);
						}
				}).Wait ();
				WaitIdle ();
			}
			return null;
		}

		/// <summary>Who the Google sign-in page signs in from then on ("cancel": nobody, as at the start).</summary>
		static string SignIn (string rest)
		{
			if (rest.Length == 0 || rest.Contains (' '))
				return "signin <email> | signin cancel";
			Android.Gms.Auth.Api.Auth.SignInEmailAnswer = rest == "cancel" ? null : rest;
			// The code the page hands over names the account, for the server to find it.
			if (rest != "cancel")
				Android.Gms.Auth.Api.Auth.ServerAuthCodeAnswer = "code-for-" + rest;
			return null;
		}

		/// <summary>How the user answers the app's permission prompts from then on (allow, as at the start, or deny).</summary>
		static string PermissionAnswer (string rest)
		{
			if (rest != "allow" && rest != "deny")
				return "permission allow|deny";
			bool allow = rest == "allow";
			ActivityThread.PermissionAnswer = p => allow;
			return null;
		}

		int nextWidget = 1;

		/// <summary>The home screen: "add" puts the app's widget on it (the widget host asks the app's provider to
		/// draw it); "tap [view]" taps the widget's view that sends an intent (the first one, or the one named).</summary>
		string Widget (string rest)
		{
			var args = rest.Split (' ', StringSplitOptions.RemoveEmptyEntries);
			if (args.Length == 1 && args[0] == "add") {
				var update = new Android.Content.Intent (Android.Appwidget.AppWidgetManager.ActionAppwidgetUpdate);
				update.PutExtra (Android.Appwidget.AppWidgetManager.ExtraAppwidgetIds, new[] { nextWidget++ });
				ActivityThread.SendBroadcast (Application.Context, update);
				return null;
			}
			if (args.Length >= 1 && args.Length <= 2 && args[0] == "tap") {
				foreach (var widget in Android.Appwidget.AppWidgetManager.Widgets.Values)
					foreach (var click in widget.ClickIntents)
						if (args.Length == 1 || ScreenText.IdName (click.Key) == args[1]) {
							click.Value.Send ();
							return null;
						}
				return "no widget view to tap";
			}
			return "widget add | widget tap [view]";
		}

		readonly Dictionary<string, int> otherApps = new Dictionary<string, int> ();

		/// <summary>Installs another app beside this one: "package" (another maker's) or "package:same-key"
		/// (signed with the app's key).</summary>
		public void Install (string spec)
		{
			bool sameKey = spec.EndsWith (":same-key", StringComparison.Ordinal);
			string package = sameKey ? spec.Substring (0, spec.Length - ":same-key".Length) : spec;
			otherApps[package] = ActivityThread.InstallOtherApp (package, sameKey);
		}

		/// <summary>Another app on the phone queries a content provider: what it reads (each row), or why it is refused.</summary>
		string Query (string rest)
		{
			int from = rest.LastIndexOf (" from ", StringComparison.Ordinal);
			if (from < 0)
				return "query <content-uri> from <package>";
			string uri = rest.Substring (0, from).Trim (), package = rest.Substring (from + 6).Trim ();
			if (!otherApps.TryGetValue (package, out int uid))
				return "no app " + package + " on the phone (--install it)";
			// The call arrives on one of the app's binder threads, not on its UI thread.
			return System.Threading.Tasks.Task.Run (() => Android.OS.Binder.CallFrom (uid, () => {
				try {
					using var cursor = Application.Context.ContentResolver.Query (Android.Net.Uri.Parse (uri), null, null, null, null);
					if (cursor == null)
						return package + " read nothing: no provider for " + uri;
					var rows = new List<string> ();
					while (cursor.MoveToNext ())
						rows.Add (string.Join (" ", Enumerable.Range (0, cursor.ColumnCount).Select (c => cursor.GetColumnName (c) + "=" + cursor.GetString (c))));
					return package + " read " + rows.Count + " row(s)" + string.Concat (rows.Select (r => "\n  " + r));
				} catch (Exception e) {
					return package + " was refused: " + e.GetType ().Name + ": " + e.Message;
				}
			})).Result;
		}

		string TapNotification (string rest)
		{
			if (!int.TryParse (rest, out int id) || !ActivityThread.Notifications.ContainsKey (id))
				return "no notification " + rest;
			ActivityThread.TapNotification (id);
			return null;
		}
	}
}
