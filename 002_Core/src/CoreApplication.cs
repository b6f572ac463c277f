/*
 * Process-wide application object that holds the app's shared state: settings persisted through
 * Settings and exposed as properties, in-memory session collections, caches, and geofencing and
 * notification state. The constructor restores saved collections, settles the device ID and binds
 * the geofencing alert service. OnCreate then starts a one-minute idle and check-in timer and the
 * periodic node refresh, builds a Jint engine whose host functions let scripts read state and
 * block on dialogs, loads config.xml into these members and detects device capabilities.
 * Activities pass server nodes into HandleClientActions and its siblings, which act on the tags
 * those nodes carry. The static script callbacks find the instance through the static context set
 * in OnCreate, so they only work once OnCreate has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections;
using Android.App;
using Android.Support.V4.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Core;
using System.IO;
using System.Timers;
using Android.Gms.Location;
using static Android.App.ActivityManager;
using Android.Media;
using Jint;
using Core.SQLiteAccess;
using System.Xml.Linq;
using Com.Appboy;
using Android.Graphics;
using Com.Appboy.Support;
using Android.Hardware.Display;
using Newtonsoft.Json;
using Android.Bluetooth;
using Android.Gms.Common;
using Android.Util;
using System.Threading;
using Android.Support.V4.Content;
using Android.Net;
using Java.Lang.Reflect;
using System.Text;
using System.ComponentModel;
using Android.Provider;
using Newtonsoft.Json.Linq;
using Android.Graphics.Drawables;
using Android.Graphics.Fonts;
using Android.Animation;
using Android.Gms.Analytics;
using Android.Bluetooth.LE;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace Core
{
	/// <summary>
	/// Registers this class as the process's Application, so Android creates a single instance
	/// before any activity starts. Every cast of Application.Context or ApplicationContext to
	/// CoreApplication in this class depends on that.
	/// </summary>
	[Application(Debuggable = false, Label = "ZenlaLor")]
	public class CoreApplication : Android.App.Application
	{
		/// <summary>
		/// Analytics tracker created on first read of DefaultTracker; null until then.
		/// </summary>
		private Tracker mTracker;

		/// <summary>
		/// Interval in milliseconds that OnCreate passes to NodeStore.Start. Each periodic refresh
		/// result is delivered to OnRefreshNode.
		/// </summary>
		public const int RefreshTimer = 5000;
		/// <summary>
		/// A struct held in a field, so statements such as ClientActions.ReplaceRoot = true change
		/// this stored value in place. Copying it into a local and changing the copy would not
		/// write back.
		/// </summary>
		public ClientActions ClientActions;

		/// <summary>
		/// Copied as-is from the ticketunlockwidgetcolor config element; null when the element is
		/// missing.
		/// </summary>
		public string TicketUnlockWidgetColor;

		/// <summary>
		/// Number of idle-timer ticks, one per minute, that the app may spend with a paused current
		/// activity before KillAppAndProcess runs. Null turns the shutdown off. It comes from the
		/// appidletimeout config element.
		/// </summary>
		public int? AppIdleTimeout;
		/// <summary>
		/// Tick length of AppTimer in milliseconds, so AppIdleCount and AppCheckInCounter both
		/// count roughly in minutes.
		/// </summary>
		public const int AppIdleCheckInterval = 60000;
		/// <summary>
		/// Filled from the crashanalyticsapikey features element. When it is non-empty after config
		/// is read, ReadConfigFile starts App Center analytics and crash reporting with it.
		/// </summary>
		public string CrashAnalyticsAPIKey = string.Empty;
		public System.Timers.Timer AppTimer;
		/// <summary>
		/// Read from requireserverloginatlaunch in the authentication section. It lives only in
		/// memory, unlike the persisted RequireLoginAtLaunch.
		/// </summary>
		public bool RequireServerLoginAtLaunch = false;
		/// <summary>
		/// Comes from the config element named asc; a missing element converts to false.
		/// </summary>
		public bool AllowScreenCapture = false;
		/// <summary>
		/// Set to true by KillAppAndProcess before it finishes activities and kills the process.
		/// Only that method writes it.
		/// </summary>
		public bool AppIsExitting = false;
		/// <summary>
		/// Checked in OnCreate after the config has been read. It decides whether the persisted
		/// ShowNavigationDrawerOpen is seeded with "true" or forced to "false".
		/// </summary>
		public bool OpenDrawerOnFirstLaunch = true;
		public bool UseTicketWalletHeaderImage = false;
		/// <summary>
		/// Replaced by a new one-slot semaphore on every ScanBarcode call. The script thread then
		/// blocks on it until another Release arrives.
		/// </summary>
		public Semaphore BarcodeScanSemaphore = null;
		/// <summary>
		/// The text ScanBarcode hands back to the script. ScanBarcode clears it before launching
		/// the scanner, so an empty result means nothing was stored during that scan.
		/// </summary>
		public string LastBarcodeString = string.Empty;
		public RootActivityStyles rootActivityStyles;
		/// <summary>
		/// Parsed from voucheralternateclockinterval; 0 when the element is missing or not an
		/// integer.
		/// </summary>
		public int VoucherAlternateClockInterval = 0;
		/// <summary>
		/// Parsed from orderablestoaddtobucket; 0 when missing or not an integer.
		/// </summary>
		public int OrderablesToAddToBucket = 0;
		/// <summary>
		/// Parsed from maximumbucketitems; 0 when missing or not an integer.
		/// </summary>
		public int MaximumBucketItems = 0;
		/// <summary>
		/// The Jint engine built by SetupJavascriptEngine. It is null until that method has run,
		/// and a new engine replaces it if the method runs again.
		/// </summary>
		public Engine jsEngine = null;
		/// <summary>
		/// Exposed to scripts under the global name byteProcessor.
		/// </summary>
		private JSByteProcessor byteProcessor = null;
		/// <summary>
		/// Backing store for the script functions getStateValue and setStateValue. Each
		/// SetupJavascriptEngine call recreates it empty, so script state lasts only as long as one
		/// engine.
		/// </summary>
		private IDictionary<string, string> dictJSState = null;
		/// <summary>
		/// The node that the script functions getTagValue and setTagValue act on. Callers set it
		/// before running a script. While it is null, the getter returns "" and the setter does
		/// nothing.
		/// </summary>
		public INode jsContextNode = null;
		/// <summary>
		/// Timer ticks counted while the current activity is paused. It goes back to 0 on any tick
		/// where the activity is not paused, and in KillAppAndProcess's older-platform path.
		/// </summary>
		public int AppIdleCount = 0;
		/// <summary>
		/// Counts timer ticks while the app is in the foreground; every 15th of them starts a
		/// check-in. Nothing in this class resets it.
		/// </summary>
		public int AppCheckInCounter = 0;
		public bool CheckIn_ShowWarning = false;
		public bool CheckIn_BlockSession = false;
        public bool ResetTicketsOnResume = false;

        // vars for Background handling
        public System.Timers.Timer ActivityTransitionTimer;
		/// <summary>
		/// Becomes true when the two-second ActivityTransitionTimer fires before
		/// StopActivityTransitionTimer is called. StopActivityTransitionTimer sets it back to
		/// false.
		/// </summary>
		public bool WasInBackground;
		/// <summary>
		/// Delay in milliseconds for the one-shot ActivityTransitionTimer.
		/// </summary>
		private const long MAX_ACTIVITY_TRANSITION_TIME_MS = 2000;

		/// <summary>
		/// The last value handed out by GenerateViewId. Because GenerateViewId increments before
		/// returning, the first ID it hands out is 2.
		/// </summary>
		public int NextGeneratedViewId = 1;
		/// <summary>
		/// Backing dictionary of ActivityBackgroundBitmapCache. Dispose releases its drawables and
		/// then empties it.
		/// </summary>
		private IDictionary<string, BitmapDrawable> _dictActivityBackgroundBitmapCache = new Dictionary<string, BitmapDrawable>();

		/// <summary>
		/// Typeface cache filled by GetTypeFace, keyed by font asset path. Only fonts that loaded
		/// successfully are stored.
		/// </summary>
		public Dictionary<string, Typeface> dictTypeFaces = new Dictionary<string, Typeface>();
		/// <summary>
		/// Backing dictionary of BitmapCache. All callers share and change this same instance.
		/// </summary>
		private IDictionary<string, Bitmap> _dictBitmapCache = new Dictionary<string, Bitmap>();

		/// <summary>
		/// Set at the start of OnCreate. The static script callbacks and ShowAlertNotification
		/// reach the application through it, so they need OnCreate to have run first.
		/// </summary>
		private static Context context;

		/// <summary>
		/// Created in OnCreate. Dialog button captions and script dialogs look up their text
		/// through it.
		/// </summary>
		public LocalisationService Localisation;


		/// <summary>
		/// In-memory copy of the persisted DeviceGUID. Every RenewDeviceID call that does not
		/// return early refreshes it.
		/// </summary>
		public string RuntimeDeviceGUID = string.Empty;

		public string RuntimeAuthHeader = string.Empty;

		/// <summary>
		/// Set to true by the Navigate.Back.ToID client action and by
		/// HandleClientAction_ReturnToRootAndRefresh, just before each of them finishes the current
		/// activity.
		/// </summary>
		public bool ReturnToRoot = false;
		/// <summary>
		/// From defaulttheme. Only the text "light", in any letter case, gives Light; any other
		/// text gives Dark.
		/// </summary>
		public StyleTheme DefaultTheme = StyleTheme.Light;
		/// <summary>
		/// From defaultactionbartheme, using the same rule as DefaultTheme: only "light" in any
		/// letter case gives Light.
		/// </summary>
		public StyleTheme DefaultActionBarTheme = StyleTheme.Dark;

		public bool ServerLaunchLogin  = false;

		/// <summary>
		/// Initialised to 0; no code in this class updates it.
		/// </summary>
		public double LocationLatitude = 0;
		public double LocationLongitude = 0;
		/// <summary>
		/// Parsed from locationinterval only when that element is non-empty. A non-numeric value
		/// still overwrites it with 0, because int.TryParse writes 0 on failure.
		/// </summary>
		public int LocationInterval = 0;
		/// <summary>
		/// Same rule as LocationInterval, taken from locationfastestinterval.
		/// </summary>
		public int LocationFastestInterval = 0;
		/// <summary>
		/// Same rule as LocationInterval, taken from locationpriority.
		/// </summary>
		public int LocationPriority = 0;
		/// <summary>
		/// Overwritten from enablelocationservices, where a missing element gives false. The
		/// initial true survives only if the geolocation section fails before that statement.
		/// </summary>
		public bool EnableLocationServices = true;

		/// <summary>
		/// Comma-separated list built by SetUpCapabilities. It stays empty until that method
		/// completes in OnCreate.
		/// </summary>
		public string SupportedCapabilities = string.Empty;

		public bool LanguageSupport = false;

		public string PostLoginInternalAction = string.Empty;
		public string PendingInternalAction = string.Empty;

		public string ShowDialogInfoOnActivityResume = null;

		public string geoTagIDToSelectOnMap = string.Empty;

		/// <summary>
		/// Comes from the config element named esp; a missing element gives false.
		/// </summary>
		public bool EnforceStoragePermission = true;

		/// <summary>
		/// Set from the features section and also returned by ReadConfigFile. When it is true and
		/// aAIDSent is false, OnCreate sends the advertising ID on a new thread.
		/// </summary>
		public bool SendAAIDOnStartup = false;
		public string AppsFlyerKey = string.Empty;
		public bool aAIDSent = false;

		/// <summary>
		/// When this is true after config is read, ReadConfigFile calls StartAppBoy.
		/// </summary>
		public bool UseAppBoy = false;

		/// <summary>
		/// DefaultTracker reads this only once, on its first access. A tracker created before the
		/// config is loaded therefore keeps the earlier value.
		/// </summary>
		public string GoogleAnalyticsTrackingId = string.Empty;

		/// <summary>
		/// Returned unchanged to scripts by getFormControlWithFocus.
		/// </summary>
		public string FormControlWithFocusID = string.Empty;

		public bool closingContactPicker = false;

        //ticket wallet tweak options
        public bool HideTicketWalletHomeBtn = false;
        /// <summary>
        /// From showresetticketwidget; a missing element gives false.
        /// </summary>
        public bool ShowResetTicketWidget = false;
		/// <summary>
		/// Parsed from autotrimexpiredticketstopastdays; 0 when missing or not an integer.
		/// </summary>
		public int AutoTrimExpiredTicketsToPastDays = 0;
		/// <summary>
		/// From openavailableticketwallettabafterpurchase; a missing element gives false.
		/// </summary>
		public bool OpenAvailableTicketWalletTabAfterPurchase = false;

		/// <summary>
		/// From shownfcisoffforbarcode; a missing element gives false.
		/// </summary>
		public bool ShowNFCIsOffForBarcode = false;

        // geofencing
        public List<MonitorRegion> listMonitorRegions;
		/// <summary>
		/// Created empty by OnCreate only when EnableBeaconsAndRegions is true; otherwise it stays
		/// null.
		/// </summary>
		public List<TrackedBeacon> listTrackedBeacons;
		/// <summary>
		/// Maps geofence request IDs to the UTC time they were entered. GeofenceTransition fills
		/// and trims it, and GenerateC3InRegionsHTTPHeader reads it. It is created only when
		/// EnableBeaconsAndRegions is true, and that header method tolerates it being null.
		/// </summary>
		public Dictionary<string, DateTime> dictTrackedGeofences;
		public bool beaconsAndroidVersionOk = false;
		public bool bluetoothOn = false;
		public bool bluetoothNotAvailable = false;
		/// <summary>
		/// Reset to false in OnCreate together with the other geofencing flags; this class never
		/// sets it to true.
		/// </summary>
		public bool geofencingAvailable = false;

		public Node.FormControls.BarcodePicker nodeBarcodePickerToOpen = null;

		public Action OpenImagePickerAction;
		/// <summary>
		/// The server every request goes to instead of the fixed hosts, when set. Kept for the process once
		/// read, so a session reset (which clears all settings) does not send requests elsewhere.
		/// </summary>
		static string testServerAddress;
		/// <summary>
		/// The getter goes back to Settings whenever the cached value is null or empty, so an unset
		/// address is looked up on every read. The setter updates the cache before persisting. A
		/// null value therefore reaches the cache and then throws at ToString.
		/// </summary>
		public string TestServerAddress
		{
			get
			{
				if (string.IsNullOrEmpty(testServerAddress))
					testServerAddress = Settings.GetSetting(Android.App.Application.Context, "TestServerAddress");
				return testServerAddress;
			}
			set
			{
				testServerAddress = value;
				Settings.SaveSetting(Android.App.Application.Context, "TestServerAddress", value.ToString());
			}
		}

		/// <summary>The test server's address when one is set, else the given fixed host.</summary>
		public static string HostOr(string fixedHost)
		{
			// Finds the instance through Application.Context. If that is not a CoreApplication,
			// test is null and the fixed host is returned.
			var test = (Android.App.Application.Context as CoreApplication)?.TestServerAddress;
			return string.IsNullOrEmpty(test) ? fixedHost : test;
		}

		public int HTTPLatencyDiagnosticInterval = 0;

		/// <summary>
		/// Starts at 30000, but ReadConfigFile replaces it with the fetchvouchersinterval value.
		/// When that text is missing or not an integer, it is set to 300000 instead, provided that
		/// statement is reached.
		/// </summary>
		public int FetchVouchersInterval = 30000;

		/// <summary>
		/// Each colour is copied as text from the matching ticketwallet... element of the ui
		/// section; a missing element leaves null.
		/// </summary>
		public string TicketWalletSelectedTabColor, TicketWalletActiveTabTextColor, TicketWalletInactiveTabTextColor, TicketWalletBodyBackgroundColor;

		//geofencing
		private GeofencingAlertServiceConnection serviceConnection;

		/// <summary>
		/// ProcessSystemAlerts and RemoveGeofenceAlert call the bound alert service only while this
		/// is non-null.
		/// </summary>
		public GeofencingAlertServiceBinder geofencingAlertServiceBinder;

		/// <summary>
		/// Initialised to false; this class never sets it to true.
		/// </summary>
		public bool geofencingAlertServiceBinderIsBound = false;
		/// <summary>
		/// The node ID recorded by the Navigate.Back.ToID client action, just before the current
		/// activity is finished.
		/// </summary>
		public string NavigateBackToID = string.Empty;


		/// <summary>
		/// Created on first read from GoogleAnalyticsTrackingId and reused afterwards, so later
		/// changes to the tracking ID never reach it.
		/// </summary>
		public Tracker DefaultTracker
		{
			get
			{
				if (mTracker == null)
				{
					GoogleAnalytics analytics = GoogleAnalytics.GetInstance(this);
					// To enable debug logging use: adb shell setprop log.tag.GAv4 DEBUG
					mTracker = analytics.NewTracker(GoogleAnalyticsTrackingId);
				}
				return mTracker;
			}
		}

		/// <summary>
		/// Form values keyed by control ID. Scripts read them through getFormControlValue,
		/// ClientAction.Forms.SetValue tags write them, and Forms.ClearCache "1" empties this
		/// together with FormValuesLocal.
		/// </summary>
		public Dictionary<string, string> FormValues { get; set; }

		public Dictionary<string, string> FormValuesLocal { get; set; }

		/// <summary>
		/// Searched by ID for the Bucket.Clear client action; every bucket is scanned for
		/// Bucket.RemoveItem.
		/// </summary>
		public IList<IBucket> Buckets { get; set; }

		public ImageDownloadQueue ImageDownloadQueue { get; set; }

		public object ModalTriggerControl { get; set; }

		/// <summary>
		/// Most code here casts this to ICoreActivity, Base_ActionBarActivity or
		/// ABS_Browser_Activity. Several script callbacks return false, or only log, when it is
		/// null.
		/// </summary>
		public Activity CurrentActivity { get; set; }

		public SecureWalletItemRepository SecureWalletItemRepository { get; set; }

		public string PreviousNodeVisitedId { get; set; }

        public IList<LogItem> LogItems { get; set; }

        public IList<string> ServiceBookmarks { get; set; }

        /// <summary>
        /// Keyed by node ID. SaveNode replaces a node's entry with the fields listed in that node's
        /// Node.PreserveFieldValues tag.
        /// </summary>
        public Dictionary<string, List<KeyValuePair<string, string>>> PreservedNodeFieldValues { get; set; }

        /// <summary>
        /// Restored from saved settings in the constructor, like TicketOpenDTs, TicketTimeouts and
        /// TicketsLastDisplayed below.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> ActivatedTickets { get; set; }

        public Dictionary<string, Dictionary<string, string>> TicketOpenDTs { get; set; }
        public Dictionary<string, Dictionary<string, string>> TicketTimeouts { get; set; }

        /// <summary>
        /// Restored in the constructor. While it is non-empty, beacons and regions are enabled and
        /// the device is connected, every timer tick starts SendCachedRegisterRegionEventsService.
        /// </summary>
        public Dictionary<string, string> CachedRegisterRegionEvents { get; set; }

        public Dictionary<string, string> TicketsLastDisplayed { get; set; }

        /// <summary>
        /// Restored in the constructor and saved back by ProcessSystemAlerts and
        /// RemoveGeofenceAlert. A Notification.CancelAlert tag finds its alert here by stringId.
        /// </summary>
        public List<CoreApplication.NotificationAlert> listNotificationAlerts { get; set; }

        /// <summary>
        /// The three voucher lists start empty on every launch; they are not restored from storage.
        /// </summary>
        public List<Node.Voucher> ListActiveVouchers { get; set; }
		public List<Node.Voucher> ListAvailableVouchers { get; set; }
		public List<Node.Voucher> ListExpiredVouchers { get; set; }

		/// <summary>
		/// Guards NodeStore.Start in OnCreate so the refresh timer starts at most once. The
		/// constructor sets it to false.
		/// </summary>
		public bool RootActivityTimerSet { get; set; }

		/// <summary>
		/// Emptied and rebuilt by ReadConfigFile from every toolbaritem element in config.xml.
		/// </summary>
		public IList<ToolbarItem> ToolbarItems { get; set; }

		/// <summary>
		/// Like the other bool settings below, it reads and converts the stored text on every
		/// access. Text that fails to convert gives the catch default, while a null converts to
		/// false without throwing. ReadConfigFile rewrites it at each launch from
		/// requireloginatlaunch.
		/// </summary>
		public bool RequireLoginAtLaunch
		{
			get
			{
				try
				{
					return Convert.ToBoolean(Settings.GetSetting(Android.App.Application.Context, "RequireLoginAtLaunch"));
				}
				catch
				{
					return false;
				}
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "RequireLoginAtLaunch", value.ToString());
			}
		}

		/// <summary>
		/// Assigned from resetsessiononlyafterlogout right after RequireLoginAtLaunch, inside the
		/// same try. If that earlier conversion throws, this one keeps its stored value.
		/// </summary>
		public bool ResetSessionOnlyAfterLogout
		{
			get
			{
				try
				{
					return Convert.ToBoolean(Settings.GetSetting(Android.App.Application.Context, "ResetSessionOnlyAfterLogout"));
				}
				catch
				{
					return false;
				}
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "ResetSessionOnlyAfterLogout", value.ToString());
			}
		}

		/// <summary>
		/// This and the voucher display settings that follow are rewritten at each launch from the
		/// matching lowercase ui elements. They are assigned in the order ReadConfigFile lists
		/// them, so one bad value stops every assignment after it.
		/// </summary>
		public bool SuppressRelativePriceDisplay
		{
			get
			{
				try
				{
					return Convert.ToBoolean(Settings.GetSetting(Android.App.Application.Context, "SuppressRelativePriceDisplay"));
				}
				catch
				{
					return false;
				}
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "SuppressRelativePriceDisplay", value.ToString());
			}
		}

		public bool ShowVoucherLargeExpiry
		{
			get
			{
				try
				{
					return Convert.ToBoolean(Settings.GetSetting(Android.App.Application.Context, "ShowVoucherLargeExpiry"));
				}
				catch
				{
					return false;
				}
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "ShowVoucherLargeExpiry", value.ToString());
			}
		}

		public bool ShowVoucherRoundDownExpiry
		{
			get
			{
				try
				{
					return Convert.ToBoolean(Settings.GetSetting(Android.App.Application.Context, "ShowVoucherRoundDownExpiry"));
				}
				catch
				{
					return false;
				}
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "ShowVoucherRoundDownExpiry", value.ToString());
			}
		}

		public bool VoucherRoundDownToPreviousDay
		{
			get
			{
				try
				{
					return Convert.ToBoolean(Settings.GetSetting(Android.App.Application.Context, "VoucherRoundDownToPreviousDay"));
				}
				catch
				{
					return false;
				}
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "VoucherRoundDownToPreviousDay", value.ToString());
			}
		}

		public bool VoucherShowActivationTime
		{
			get
			{
				try
				{
					return Convert.ToBoolean(Settings.GetSetting(Android.App.Application.Context, "VoucherShowActivationTime"));
				}
				catch
				{
					return false;
				}
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "VoucherShowActivationTime", value.ToString());
			}
		}

		public bool VoucherTimeoutCapsExpiry
		{
			get
			{
				try
				{
					return Convert.ToBoolean(Settings.GetSetting(Android.App.Application.Context, "VoucherTimeoutCapsExpiry"));
				}
				catch
				{
					return false;
				}
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "VoucherTimeoutCapsExpiry", value.ToString());
			}
		}

		public bool ShowVoucherCountdownShort
		{
			get
			{
				try
				{
					return Convert.ToBoolean(Settings.GetSetting(Android.App.Application.Context, "ShowVoucherCountdownShort"));
				}
				catch
				{
					return false;
				}
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "ShowVoucherCountdownShort", value.ToString());
			}
		}

		public bool VoucherDisableSimilarActivations
		{
			get
			{
				try
				{
					return Convert.ToBoolean(Settings.GetSetting(Android.App.Application.Context, "VoucherDisableSimilarActivations"));
				}
				catch
				{
					return false;
				}
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "VoucherDisableSimilarActivations", value.ToString());
			}
		}

		public bool ShowVouchersDownloadedNotifications
		{
			get
			{
				try
				{
					return Convert.ToBoolean(Settings.GetSetting(Android.App.Application.Context, "ShowVouchersDownloadedNotifications"));
				}
				catch
				{
					return false;
				}
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "ShowVouchersDownloadedNotifications", value.ToString());
			}
		}

		public bool PlayVoucherActivationSound
		{
			get
			{
				try
				{
					return Convert.ToBoolean(Settings.GetSetting(Android.App.Application.Context, "PlayVoucherActivationSound"));
				}
				catch
				{
					return false;
				}
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "PlayVoucherActivationSound", value.ToString());
			}
		}

		/// <summary>
		/// Rewritten from inheritrootstyles; a missing element stores false.
		/// </summary>
		public bool InheritRootStyles
		{
			get
			{
				try
				{
					return Convert.ToBoolean(Settings.GetSetting(Android.App.Application.Context, "InheritRootStyles"));
				}
				catch
				{
					return false;
				}
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "InheritRootStyles", value.ToString());
			}
		}

		/// <summary>
		/// Rewritten from showdevmenu in the features section. While it is true, GeofenceTransition
		/// shows a toast for every transition.
		/// </summary>
		public bool ShowDevMenu
		{
			get
			{
				try
				{
					return Convert.ToBoolean(Settings.GetSetting(Android.App.Application.Context, "ShowDevMenu"));
				}
				catch
				{
					return false;
				}
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "ShowDevMenu", value.ToString());
			}
		}

		/// <summary>
		/// The catch default of true applies only to stored text that fails to convert. The
		/// constructor writes true on every launch, then the features section overwrites it, and a
		/// missing fetchvouchers element gives false.
		/// </summary>
		public bool FetchVouchers
		{
			get
			{
				try
				{
					return Convert.ToBoolean(Settings.GetSetting(Android.App.Application.Context, "FetchVouchers"));
				}
				catch
				{
					return true;
				}
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "FetchVouchers", value.ToString());
			}
		}

		/// <summary>
		/// Stored text that fails to parse gives 2, but a null converts to 0 without throwing.
		/// ReadConfigFile writes it only when mappinscalefactor is non-empty.
		/// </summary>
		public int MapPinScaleFactor
		{
			get
			{
				try
				{
					return Convert.ToInt32(Settings.GetSetting(Android.App.Application.Context, "MapPinScaleFactor"));
				}
				catch
				{
					return 2;
				}
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "MapPinScaleFactor", value.ToString());
			}
		}

		public bool HideBucketWhenEmpty
		{
			get
			{
				try
				{
					return Convert.ToBoolean(Settings.GetSetting(Android.App.Application.Context, "HideBucketWhenEmpty"));
				}
				catch
				{
					return false;
				}
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "HideBucketWhenEmpty", value.ToString());
			}
		}

		/// <summary>
		/// Stored under the key "hideBuiltInBucketBar", which starts with a lower-case h. Changing
		/// the key to match the property name would lose values already saved.
		/// </summary>
		public bool HideBuiltInBucketBar
		{
			get
			{
				try
				{
					return Convert.ToBoolean(Settings.GetSetting(Android.App.Application.Context, "hideBuiltInBucketBar"));
				}
				catch
				{
					return false;
				}
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "hideBuiltInBucketBar", value.ToString());
			}
		}

		public bool AddToBasketNavigateBack
		{
			get
			{
				try
				{
					return Convert.ToBoolean(Settings.GetSetting(Android.App.Application.Context, "AddToBasketNavigateBack"));
				}
				catch
				{
					return false;
				}
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "AddToBasketNavigateBack", value.ToString());
			}
		}

		public bool AddToBasketVibrate
		{
			get
			{
				try
				{
					return Convert.ToBoolean(Settings.GetSetting(Android.App.Application.Context, "AddToBasketVibrate"));
				}
				catch
				{
					return false;
				}
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "AddToBasketVibrate", value.ToString());
			}
		}

		/// <summary>
		/// OnCreate writes false on every launch. After that, only the ShowTicketUnlockRequest
		/// client action changes it: "1" sets it and any other value clears it.
		/// </summary>
		public bool ShowSemiAutomatedTicketUnlock
		{
			get
			{
				try
				{
					return Convert.ToBoolean(Settings.GetSetting(Android.App.Application.Context, "ShowSemiAutomatedTicketUnlock"));
				}
				catch
				{
					return false;
				}
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "ShowSemiAutomatedTicketUnlock", value.ToString());
			}
		}

		/// <summary>
		/// Copied from addtobucketbtn_bgcolor as found, so a missing element leaves null; the same
		/// applies to the text colour below.
		/// </summary>
		public string AddToBucketBtn_BgColor { get; set; }
		public string AddToBucketBtn_TextColor { get; set; }

		/// <summary>
		/// Restored from saved settings in the constructor.
		/// </summary>
		public IList<string> VouchersTimeTampered { get; set; }

		public string NumericFlashPassColor { get; set; }

		// used to avoid persistence issues around multiple webviewers in tabviews
		public IList<string> ActivityBrowserIDs { get; set; }
		/// <summary>
		/// Filled by the Navigate.Back client action with IDs taken from the end of
		/// ActivityBrowserIDs. A duplicate ID is never added twice.
		/// </summary>
		public IList<string> ActivityBrowserIDsToRemoveFromBackStack { get; set; }
		public HashSet<String> ImagePrefetchUriHashSet { get; set; }

		// used to track activities
		public IList<ICoreActivity> ActivityReferenceTracker { get; set; }
		public IList<ICoreActivity> ServerLaunchLoginActivityTracker { get; set; }

		//new refactored node storage
		public NodeStore NodeStore { get; set; }

		/// <summary>
		/// The string settings from here on apply no conversion, so they return exactly what
		/// Settings.GetSetting yields. Every setter calls value.ToString(), which throws on null.
		/// RenewDeviceID writes this one.
		/// </summary>
		public string DeviceGUID
		{
			get
			{
				return Settings.GetSetting(Android.App.Application.Context, "DeviceGUID");
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "DeviceGUID", value.ToString());
			}
		}

		/// <summary>
		/// ReadConfigFile copies showappratingdialog into this unless it already holds "false".
		/// </summary>
		public string ShowAppReviewDialog
		{
			get
			{
				return Settings.GetSetting(Android.App.Application.Context, "ShowAppReviewDialog");
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "ShowAppReviewDialog", value.ToString());
			}
		}

		/// <summary>
		/// Seeded with "0" by the constructor when empty.
		/// </summary>
		public string AppRateDialogCount
		{
			get
			{
				return Settings.GetSetting(Android.App.Application.Context, "AppRateDialogCount");
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "AppRateDialogCount", value.ToString());
			}
		}

		/// <summary>
		/// Written once, by the constructor, when empty, as UTC time in the sortable "u" format.
		/// </summary>
		public string AppFirstLaunchTimestamp
		{
			get
			{
				return Settings.GetSetting(Android.App.Application.Context, "AppFirstLaunchTimestamp");
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "AppFirstLaunchTimestamp", value.ToString());
			}
		}

		public string BrandRoot
		{
			get
			{
				return Settings.GetSetting(Android.App.Application.Context, "BrandRoot");
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "BrandRoot", value.ToString());
			}
		}

		/// <summary>
		/// HandleClientAction_ReplaceRoot also writes this same key directly, storing the new root
		/// node's ID.
		/// </summary>
		public string BrandContent
		{
			get
			{
				return Settings.GetSetting(Android.App.Application.Context, "BrandContent");
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "BrandContent", value.ToString());
			}
		}

        /// <summary>
        /// Holds the text "true" or "false". OnCreate seeds or forces it according to
        /// OpenDrawerOnFirstLaunch.
        /// </summary>
        public string ShowNavigationDrawerOpen
		{
			get
			{
				return Settings.GetSetting(Android.App.Application.Context, "ShowNavigationDrawerOpen");
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "ShowNavigationDrawerOpen", value.ToString());
			}
		}

		/// <summary>
		/// Stored under the short key OLFCIC and seeded with "0" by the constructor. Changing the
		/// key text would lose counts already saved.
		/// </summary>
		public string OfflineFailedCheckInCount
		{
			get
			{
				return Settings.GetSetting(Android.App.Application.Context, "OLFCIC");
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "OLFCIC", value.ToString());
			}
		}

		/// <summary>
		/// Stored under the short key CILST; changing the key would lose the saved value.
		/// </summary>
		public string CheckInLastSuccessfulTimestamp
		{
			get
			{
				return Settings.GetSetting(Android.App.Application.Context, "CILST");
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "CILST", value.ToString());
			}
		}
		public string SettingsCurrentLanguage
		{
			get
			{
				return Settings.GetSetting(Android.App.Application.Context, "SettingsCurrentLanguage");
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "SettingsCurrentLanguage", value.ToString());
			}
		}

		public string SettingsCurrentLocale
		{
			get
			{
				return Settings.GetSetting(Android.App.Application.Context, "SettingsCurrentLocale");
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "SettingsCurrentLocale", value.ToString());
			}
		}

		public string SettingsLastDeviceLanguageAndLocale
		{
			get
			{
				return Settings.GetSetting(Android.App.Application.Context, "SettingsLastDeviceLanguageAndLocale");
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "SettingsLastDeviceLanguageAndLocale", value.ToString());
			}
		}

		/// <summary>
		/// Returns the live dictionary, not a copy, so callers add to and read the same cache that
		/// Dispose clears.
		/// </summary>
		public IDictionary<string, BitmapDrawable> ActivityBackgroundBitmapCache
		{
			get { return _dictActivityBackgroundBitmapCache; }
		}

    /// <summary>
    /// CheckForAppUpdate only ever sets this to true.
    /// </summary>
    public bool AppHasUpdatedSinceLastLaunch
    {
      get
      {
        try
        {
          return Convert.ToBoolean(Settings.GetSetting(Android.App.Application.Context, "AppHasUpdatedSinceLastLaunch"));
        }
        catch
        {
          return false;
        }
      }
      set
      {
        Settings.SaveSetting(Android.App.Application.Context, "AppHasUpdatedSinceLastLaunch", value.ToString());
      }
    }

    /// <summary>
    /// The ReEnableControl client action appends to it; duplicate IDs are kept.
    /// </summary>
    public IList<string> ControlsToReEnableByClientAction { get; set; }

		/// <summary>
		/// HandleClientConfig writes it from a non-empty ClientConfig.DisableBucketActions tag. The
		/// constructor rewrites an empty value as empty.
		/// </summary>
		public string DisableBucketSubmission
		{
			get
			{
				return Settings.GetSetting(Android.App.Application.Context, "DisableBucketSubmission");
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "DisableBucketSubmission", value.ToString());
			}
		}

		/// <summary>
		/// Rewritten from enablebeaconsandregions in the geolocation section. It gates the
		/// geofencing setup in OnCreate and the cached region-event sending on each timer tick.
		/// </summary>
		public bool EnableBeaconsAndRegions
		{
			get
			{
				try
				{
					return Convert.ToBoolean(Settings.GetSetting(Android.App.Application.Context, "EnableBeaconsAndRegions"));
				}
				catch
				{
					return false;
				}
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "EnableBeaconsAndRegions", value.ToString());
			}
		}

		/// <summary>
		/// A persisted setting, separate from the in-memory SupportedCapabilities built at launch.
		/// </summary>
		public string Capabilities
		{
			get
			{
				return Settings.GetSetting(Android.App.Application.Context, "Capabilities");
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "Capabilities", value.ToString());
			}
		}

		public bool AddStorageDeniedSettingsAdvice
		{
			get
			{
				try
				{
					return Convert.ToBoolean(Settings.GetSetting(Android.App.Application.Context, "AddStorageDeniedSettingsAdvice"));
				}
				catch
				{
					return false;
				}
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "AddStorageDeniedSettingsAdvice", value.ToString());
			}
		}

		public bool AddPhoneStateDeniedSettingsAdvice
		{
			get
			{
				try
				{
					return Convert.ToBoolean(Settings.GetSetting(Android.App.Application.Context, "AddPhoneStateDeniedSettingsAdvice"));
				}
				catch
				{
					return false;
				}
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "AddPhoneStateDeniedSettingsAdvice", value.ToString());
			}
		}

		/// <summary>
		/// Compares the installed version code with the one stored at the previous launch and
		/// raises AppHasUpdatedSinceLastLaunch on a first run or an upgrade. A downgrade or an
		/// unchanged version leaves both settings untouched. Any failure, such as a non-numeric
		/// stored value at int.Parse, is swallowed.
		/// </summary>
		public void CheckForAppUpdate()
		{
			try
			{
				string name = ((CoreApplication)Android.App.Application.Context).PackageName;
				PackageInfo info = ((CoreApplication)Android.App.Application.Context).PackageManager.GetPackageInfo(
					name,
					PackageInfoFlags.MetaData);
          int currentAppVersionAtLaunch = info.VersionCode;
          // No stored version means a first launch under this logic, which counts as an update.
          if (string.IsNullOrEmpty(PreviousAppVersionAtLaunch))
          {
            AppHasUpdatedSinceLastLaunch = true;
            PreviousAppVersionAtLaunch = currentAppVersionAtLaunch.ToString();
          }
          else
          {
            int previousAppVersionAtLaunch = int.Parse(PreviousAppVersionAtLaunch);
            // For example, stored "41" and installed 42 set the flag and store "42"; stored "42"
            // and installed 42 change nothing.
            if (currentAppVersionAtLaunch > previousAppVersionAtLaunch)
            {
              AppHasUpdatedSinceLastLaunch = true;
              PreviousAppVersionAtLaunch = currentAppVersionAtLaunch.ToString();
            }
          }
			}
			catch
			{
			}
		}

		/// <summary>
		/// The version code stored as decimal text.
		/// </summary>
		public string PreviousAppVersionAtLaunch
    {
			get
			{
				return Settings.GetSetting(Android.App.Application.Context, "PreviousAppVersionAtLaunch");
			}
			set
			{
				Settings.SaveSetting(Android.App.Application.Context, "PreviousAppVersionAtLaunch", value.ToString());
			}
		}


		/// <summary>
		/// Returns null until OnCreate has set the static context.
		/// </summary>
		public static Context getAppContext()
		{
			return CoreApplication.context;
		}

		/// <summary>
		/// Runs before OnCreate, while the static context is still null. It restores the persisted
		/// collections, creates empty session collections, settles the device ID and auth header,
		/// and seeds first-launch settings.
		/// </summary>
		public CoreApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
			FormValues = new Dictionary<string, string>();
			FormValuesLocal = new Dictionary<string, string>();
			Buckets = new List<IBucket>();
			ImageDownloadQueue = new ImageDownloadQueue(this);
			ToolbarItems = new List<ToolbarItem>();
			ClientActions = new ClientActions();
			// Each DeSerialize call reads its own saved setting, so these restores do not depend
			// on one another's order.
			LogItems = Settings.DeSerializeLogItem(this);
			ServiceBookmarks = Settings.DeSerializeServiceBookmarks(this);
			ActivatedTickets = Settings.DeSerializeActivatedTickets(this);
            TicketOpenDTs = Settings.DeSerializeTicketOpenDTs(this);
            TicketTimeouts = Settings.DeSerializeTicketTimeouts(this);
            listNotificationAlerts = Settings.DeSerializeAlertNotifications(this);
            TicketsLastDisplayed = Settings.DeSerializeTicketsLastDisplayed(this);
			ListActiveVouchers = new List<Node.Voucher>();
			ListAvailableVouchers = new List<Node.Voucher>();
			ListExpiredVouchers = new List<Node.Voucher>();
			CachedRegisterRegionEvents = Settings.DeSerializeCachedRegisteredRegionEvents(this);
			PreservedNodeFieldValues = new Dictionary<string, List<KeyValuePair<string, string>>>();
			VouchersTimeTampered = Settings.DeSerializeVouchersTimeTampered(this);
			RootActivityTimerSet = false;
			ActivityBrowserIDs = new List<string>();
            ActivityBrowserIDsToRemoveFromBackStack = new List<string>();
			ImagePrefetchUriHashSet = new HashSet<string>();
			ControlsToReEnableByClientAction = new List<string>();
			// Called with the default argument, so it only generates an ID when none is stored
			// yet. It also refreshes RuntimeDeviceGUID.
			RenewDeviceID();
			// A saved auth header is loaded into runtime state before any request can be made.
			if (!string.IsNullOrEmpty(Settings.GetSetting(Android.App.Application.Context, "AuthHeader")))
			{
				Utilities.UpdateRuntimeAuthToken(this, Settings.GetSetting(Android.App.Application.Context, "AuthHeader"));
			}
			rootActivityStyles = new RootActivityStyles();
			ActivityReferenceTracker = new List<ICoreActivity>();
            if (string.IsNullOrEmpty(AppRateDialogCount))
            {
                AppRateDialogCount = "0";
            }
            if (string.IsNullOrEmpty(AppFirstLaunchTimestamp))
            {
                DateTime now = DateTime.Now;
                now = now.ToUniversalTime();
                AppFirstLaunchTimestamp = now.ToString("u"); //seralizable UTC format 2008-06-15 21:15:07Z
            }
            if(string.IsNullOrEmpty(OfflineFailedCheckInCount))
            {
                OfflineFailedCheckInCount = "0";
            }
            if(string.IsNullOrEmpty(DisableBucketSubmission))
            {
                DisableBucketSubmission = string.Empty;
            }
			// Persisted as true on every launch. ReadConfigFile may overwrite it from the features
			// section later in OnCreate.
			FetchVouchers = true;

			// Binding with AutoCreate creates the alert service if it is not already running. The
			// connection object receives the binder.
			StartBoundGeolocationAlertService();

		}

		/// <summary>
		/// Android regards this async void method as finished at the first await that does not
		/// complete synchronously. Activities may therefore start before the script engine, config
		/// values, capabilities and monitored regions below are ready. The steps that come before
		/// the first await run in order on the main thread.
		/// </summary>
		public override async void OnCreate()
		{
			base.OnCreate();

			// Must be set first, because SetUpCapabilities and the static script callbacks read
			// it.
			context = ApplicationContext;

			CheckForAppUpdate();
			
			SecureWalletItemRepository = new SecureWalletItemRepository(this);

			NodeStore = new NodeStore();

			Localisation = new LocalisationService();
			// The first tick arrives a full interval after Start, so the handler attached just
			// below is in place in time.
			AppTimer = new System.Timers.Timer(AppIdleCheckInterval);
			AppTimer.Start();

			// System.Timers.Timer raises Elapsed on a thread-pool thread. Anything that touches
			// views from here must go through RunOnUiThread.
			AppTimer.Elapsed += delegate {
				ICoreActivity activity = (ICoreActivity)CurrentActivity;
				if (activity.activityIsPaused == true)
				{
					if(AppIdleTimeout != null)
					{
						Utilities.ConsoleLog("Activity is paused (app backgrounded)");
						// With AppIdleTimeout 5, the paused ticks see counts 0 to 5 and pass. The
						// seventh paused tick sees 6 > 5 and kills the app, because the count is
						// incremented after the check.
						if (AppIdleCount > AppIdleTimeout)
						{
							Utilities.ConsoleLog("App idle for "+ AppIdleTimeout+ " minutes - closing app");
							KillAppAndProcess();
						}
						else
						{
							Utilities.ConsoleLog("App is idle - app.AppIdleCount: " + AppIdleCount + " | app.AppIdleTimeout: " + AppIdleTimeout);
						}
					}

					AppIdleCount = AppIdleCount + 1; //in app idle period - app backgrounded 
				}
				else
				{
					// A foreground tick means the app is active again, so idle counting starts
					// over.
					ResetAppIdleCount(); //as app has come from the background
					AppCheckInCounter = AppCheckInCounter + 1;
					Utilities.ConsoleLog(AppCheckInCounter);

					// This fires on every 15th foreground tick, about once per 15 minutes of
					// foreground time.
					if(AppCheckInCounter % 15 == 0)
					{
						Communications.CheckInAsync(CurrentActivity, false, false);
					}
				}

				//fetch tickets if there is a flag set for a given node - to allow auto ticket refreshes without user moving to a new node etc
				try
				{
					// Runs only while in the foreground. A current activity that is not an
					// ABS_Browser_Activity throws at the cast, which is swallowed.
					if (!activity.activityIsPaused)
					{
						ABS_Browser_Activity nva = (ABS_Browser_Activity)CurrentActivity;
						if (nva.activityHasIteratedNodesToRefresh)
						{
							NodeFactory.FetchAndStoreVouchers(nva, ((CoreApplication)nva.Application).NodeStore, new System.Action(nva.OnTicketDownloadComplete));
						}
					}
				}
				catch
				{ }

				//send cached register region events
				if (EnableBeaconsAndRegions &&
					CachedRegisterRegionEvents.Count > 0 &&
					Utilities.DeviceIsConnected(this) == Utilities.DeviceConnectionStatus.Connected)
				{
					try
					{
						// The start runs on a new thread. Because the condition is checked again
						// on every tick, the service is started again each minute while the cache
						// is still non-empty.
						Thread thread = new Thread(() =>
						{
							StartService(new Intent(this, typeof(SendCachedRegisterRegionEventsService)));
						});
						thread.Start();
					}
					catch { }
				}
			};

			// Guarded so that NodeStore.Start runs at most once per process.
			if(!RootActivityTimerSet)
			{
				NodeStore.Start(this, OnRefreshNode, RefreshTimer);
				RootActivityTimerSet = true;
			}

			ShowSemiAutomatedTicketUnlock = false;

			// The engine is built before the config is read, so it never depends on config values.
			await SetupJavascriptEngine();

			// ReadConfigFile returns the same field it may have set, so this assignment only
			// confirms the value it loaded.
			SendAAIDOnStartup = await ReadConfigFile();

			if (SendAAIDOnStartup && !aAIDSent)
			{
				Thread thread = new Thread(() =>
				{
					Communications.SendAndroidAdvertisingID(this);
				});
				thread.Start();
			}

			// detect supported capabilities
			await SetUpCapabilities();

			// When the drawer should open on first launch, an existing stored value is kept. When
			// it should not, the setting is forced to "false" on every launch.
			if (OpenDrawerOnFirstLaunch)
			{
				if (string.IsNullOrEmpty(ShowNavigationDrawerOpen))
				{
					ShowNavigationDrawerOpen = "true";
				}
			}
			else
			{
				ShowNavigationDrawerOpen = "false";
			}

			// EnableBeaconsAndRegions has just been rewritten by ReadConfigFile, so this follows
			// the current config.xml.
			if (EnableBeaconsAndRegions == true)
			{
				listMonitorRegions = new List<MonitorRegion>();
				listTrackedBeacons = new List<TrackedBeacon>();
				dictTrackedGeofences = new Dictionary<string, DateTime>();
				beaconsAndroidVersionOk = false;
				bluetoothOn = false;
				bluetoothNotAvailable = false;
				geofencingAvailable = false;

				//sync regions for monitoring - cache into internal storage also
				await RetrieveRegionsToMonitor();
			}
		}

		/// <summary>
		/// Builds SupportedCapabilities as a comma-joined list on a worker thread. It starts with
		/// six fixed entries, adds entries for each detected hardware or service feature, then two
		/// more fixed ones and the installer entry. Each probe has its own try, so one failure
		/// drops only that entry. The result might begin "creditcall-chipdna,firebase,...". It
		/// reads the static context, so it needs OnCreate to have set that first.
		/// </summary>
		private async Task SetUpCapabilities()
		{
			List<string> listCapabilties = new List<string>();

			await Task.Run(() =>
			{
				listCapabilties.Add("creditcall-chipdna");
				listCapabilties.Add("firebase");
				listCapabilties.Add("vzero");
				listCapabilties.Add("adyensdk");
				listCapabilties.Add("paywithgoogle");
				listCapabilties.Add("androidpay");
				try
				{
					if (context.PackageManager.HasSystemFeature(PackageManager.FeatureCamera))
					{
						// card.io is listed together with a rear camera.
						listCapabilties.Add("camera-rear");
						listCapabilties.Add("card.io");
					}
				}
				catch
				{ }

				try
				{
					if(context.PackageManager.HasSystemFeature(PackageManager.FeatureCameraFront))
					{
						listCapabilties.Add("camera-front");
					}

					// "camera" is added only when the device has both a rear and a front camera.
					if (context.PackageManager.HasSystemFeature(PackageManager.FeatureCamera) && context.PackageManager.HasSystemFeature(PackageManager.FeatureCameraFront))
					{
						listCapabilties.Add("camera");
					}
				}
				catch
				{ }

				try
				{
					if (context.PackageManager.HasSystemFeature(PackageManager.FeatureNfc))
					{
						listCapabilties.Add("nfc");
					}
				}
				catch
				{ }

				try
				{
					// With no adapter at all, neither bluetooth entry is added.
					var btAdapter = BluetoothAdapter.DefaultAdapter;
					if (btAdapter != null)
					{
						if (btAdapter.IsEnabled)
                            listCapabilties.Add("bluetooth-enabled");
                        else
                            listCapabilties.Add("bluetooth-disabled");
					}
				}
				catch
				{ }
				
				try
				{
					// location-services is listed only when Play Services report Success; any
					// other result code adds nothing.
					int resultCode = GooglePlayServicesUtil.IsGooglePlayServicesAvailable(this);
					if (resultCode == ConnectionResult.Success)
						listCapabilties.Add("location-services");
				}
				catch
				{ }

				try
				{
					Root deviceRu = new Root();
                    if (deviceRu.isDeviceRooted(this.ApplicationContext))
                    {
                    	listCapabilties.Add("rooted");
                    }
				}
				catch
				{ }

				listCapabilties.Add("inlinevouchers");
				listCapabilties.Add("bucketpopulation");

				try
				{
					// This entry is a small JSON object string placed inside the comma-separated
					// list. The installer name is inserted without escaping.
					string installerapp = "{\"installerpackagename\": \""+ Utilities.InstallerPackageName(this) + "\"}";
					listCapabilties.Add(installerapp);
				}
				catch
				{ }

				if (listCapabilties.Count > 0)
				{
					string[] arrCaps = listCapabilties.ToArray();
					SupportedCapabilities = string.Join(",", arrCaps);
				}
			});
		}

		/// <summary>
		/// Handles periodic refresh results from NodeStore off the UI thread. It applies them only
		/// when the current activity still shows the refreshed root. It then swaps in the new root
		/// and its sorted children, stores the nodes, prefetches images and asks the activity to
		/// redraw. Any exception ends the update silently.
		/// </summary>
		public void OnRefreshNode(IEnumerable<INode> results)
		{
			ThreadPool.QueueUserWorkItem(async o =>
			{
				try
				{
					// A result of zero or one node is ignored.
					if (results.Count() > 1)
					{
						Base_ActionBarActivity currentActivity = (Base_ActionBarActivity)CurrentActivity;
						//prevent a refresh for tickets (activityIsVoucher) etc
						if (currentActivity.activityIsVoucher)
							return;

						if (currentActivity.activityUpdatingDisabled)
							return;

						// The first result is taken as the refreshed root. If the user has since
						// moved to another node, the results are dropped.
						if (currentActivity.nodeRoot.ID == results.First().ID)
						{
							// Single throws unless exactly one node has an empty ParentID. The
							// catch below then drops the whole refresh.
							currentActivity.nodeRoot = results.Single(n => string.IsNullOrWhiteSpace(n.ParentID));
							// Children are ordered by SortOrder, then by Name, and duplicate IDs
							// are removed. For example, B(1), A(1) and C(0) become C, A, B.
							currentActivity.listChildren = results.Where(n => n.ParentID == currentActivity.nodeRoot.ID).OrderBy(node => node.SortOrder).ThenBy(node => node.Name).ToList().DistinctBy(n => n.ID).ToList();

							// Nodes refreshed under a non-root activity are stored as temporary.
							bool isTemp = !currentActivity.activityIsRoot;
							await NodeStore.Add(results, isTemp, false, false, true);
							NavigationProcessor.ProcessImagesAndPrefetch(results, currentActivity);

							// An exact type comparison, so subclasses of these activities get no
							// UI update.
							if (typeof(ABS_Browser_Activity) == CurrentActivity.GetType())
							{
								ABS_Browser_Activity browserActivity = (ABS_Browser_Activity)CurrentActivity;
								browserActivity.UpdateUIOnRefreshNode();
							}
							else if (typeof(CycleHireActivity) == CurrentActivity.GetType())
							{
								CycleHireActivity cycleHireActivity = (CycleHireActivity)CurrentActivity;
								cycleHireActivity.RefreshLists();
							}
						}
						else
						{
							//opening the node as we are already in a activity when this returns
						}
					}
				}
				catch
				{}

			});
		}

		/// <summary>
		/// Base cleanup runs first, then every cached background drawable is disposed and the cache
		/// emptied. BitmapCache is not touched here.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			Utilities.ConsoleLog("Disposing of " + _dictActivityBackgroundBitmapCache.Count + " cached activity background Drawable(s)");

            _dictActivityBackgroundBitmapCache.ForEach(d => {
                if (d.Value != null) d.Value.Dispose();
            });
            _dictActivityBackgroundBitmapCache.Clear();

		}

		/// <summary>
		/// Creates a new Jint engine on a worker thread and registers the host functions that
		/// scripts call. Then it runs the bundled utilities.js, which can use those functions. Any
		/// exception is swallowed; jsEngine is assigned first, so a failure partway leaves an
		/// engine with only some functions registered.
		/// </summary>
		public async Task SetupJavascriptEngine()
		{
			try
			{
				await Task.Run(() =>
				{
					jsEngine = new Engine();
					dictJSState = new Dictionary<string, string>();

					// Unknown keys return "" rather than undefined.
					jsEngine.SetValue("getStateValue", new Func<string, string>(key =>
					{
						if (dictJSState.ContainsKey(key))
							return dictJSState[key];
						else
							return "";
					}));

					// Overwrites any existing value for the key.
					jsEngine.SetValue("setStateValue", new Action<string, string>((key, value) =>
					{
						dictJSState[key] = value;
					}));

					// Reads the tag from jsContextNode; "" when there is no context node or no
					// such tag.
					jsEngine.SetValue("getTagValue", new Func<string, string>(key =>
					{
						if (jsContextNode == null || !jsContextNode.HasTag(key))
							return "";
						else
							return jsContextNode.Tags[key];
					}));

					jsEngine.SetValue("setTagValue", new Action<string, string>((key, value) =>
					{
						if (jsContextNode == null)
							return;
						else
							jsContextNode.Tags[key] = value;
					}));

					// Looks the node up in NodeStore by ID; "" when either the node or the tag is
					// missing.
					jsEngine.SetValue("getTagValueForNode", new Func<string, string, string>((nodeID, key) =>
					{
						INode nd = NodeStore.NodeWithID(nodeID);

						if (nd == null || !nd.HasTag(key))
							return "";
						else
							return nd.Tags[key];
					}));

					// The change is made on the stored node object; nothing persists it.
					jsEngine.SetValue("setTagValueForNode", new Action<string, string, string>((nodeID, key, value) =>
					{
						INode nd = NodeStore.NodeWithID(nodeID);
						if (nd == null)
							return;
						else
							nd.Tags[key] = value;
					}));

					jsEngine.SetValue("log", new Action<string>(message => {
						Utilities.ConsoleLog(message);
					}));

					// Alert, Confirm and Refresh are static, so they find the application through
					// getAppContext.
					jsEngine.SetValue("alert", new Action<string>(CoreApplication.Alert));

					jsEngine.SetValue("confirm", new Func<string, bool>(CoreApplication.Confirm));

					jsEngine.SetValue("refresh", new Func<bool>(CoreApplication.Refresh));

					// Returns true as soon as the toast has been posted to the UI thread, not
					// after it is shown. The cast inside assumes an ABS_Browser_Activity.
					jsEngine.SetValue("toast", new Func<string, bool>(message => {
						if (CurrentActivity != null)
						{
							CurrentActivity.RunOnUiThread(() =>
							{
								ABS_Browser_Activity activity = (ABS_Browser_Activity)CurrentActivity;
								activity.ShowToast(message);
							});
							return true;
						}
						else
						{
							Utilities.ConsoleLog("Error in JS toast - no current activity.");
							return false; 
						}
					}));

					// Missing controls give an empty string.
					jsEngine.SetValue("getFormControlValue", new Func<string, string>(controlID =>
					{
						string pageControlValue;
						if (FormValues.TryGetValue(controlID, out pageControlValue))
						{
							return pageControlValue;
						}
						else
						{
							return string.Empty;
						}
					}));

					jsEngine.SetValue("getFormControlWithFocus", new Func<string>(() => {

						return FormControlWithFocusID;
					}));

					// A new processor bound to this application is created each time the engine is
					// rebuilt.
					byteProcessor = new JSByteProcessor(this);
					jsEngine.SetValue("byteProcessor", byteProcessor);

					jsEngine.SetValue("scanBarcode", new Func<string, string>(CoreApplication.ScanBarcode));
					jsEngine.SetValue("getNode", new Func<string, string>(CoreApplication.GetNode));
					jsEngine.SetValue("saveNode", new Func<string, bool>(CoreApplication.SaveNode));
					jsEngine.SetValue("activateVoucher", new Func<object, bool>(CoreApplication.ActivateVoucher));

					// Runs last, so the helper script can call every host function registered
					// above.
					string strUtilities = Utilities.ReadTextAsset(this, "utilities.js");
					jsEngine.Execute(strUtilities);
				});
			}
			catch
			{ }
		}

		/// <summary>
		/// Shows obj's text in a dialog and blocks the calling script thread until the dialog is
		/// closed or cancelled. It must not run on the UI thread, because the wait would then block
		/// the thread that delivers the button click. With no current activity, it only logs and
		/// returns at once.
		/// </summary>
		public static void Alert(object obj)
		{
			Context context = getAppContext();
			CoreApplication app = (CoreApplication)context;

			if (app.CurrentActivity != null)
			{
				// The semaphore starts with one free slot. The first WaitOne takes it, so the
				// second one only returns once the Close button or a cancel releases it.
				Semaphore sem = new Semaphore(1, 1);
				sem.WaitOne();
				app.CurrentActivity.RunOnUiThread(() => {
					Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(app.CurrentActivity);
					builder.SetMessage(obj.ToString());
					builder.SetNeutralButton(app.Localisation.GetStringWithKey("Close"), (btn, e) => { ((Dialog)btn).Dismiss(); sem.Release(); });
					builder.Show().CancelEvent += (s, e) => { sem.Release(); };
				});
				sem.WaitOne();
			}
			else
			{
				Utilities.ConsoleLog("Error in JS alert - no current activity.");
			}
		}

		/// <summary>
		/// Blocks like Alert does, and returns true only when OK was pressed. Cancelling the dialog
		/// with back or an outside tap returns false.
		/// </summary>
		public static bool Confirm(object obj)
		{
			Context context = getAppContext();
			CoreApplication app = (CoreApplication)context;
			if (app.CurrentActivity != null)
			{
				// Uses the same one-slot semaphore handshake as Alert, so it must also run off the
				// UI thread. boolResult is captured by the lambda and becomes true only in the OK
				// handler.
				Semaphore sem = new Semaphore(1, 1);
				sem.WaitOne();
				bool boolResult = false;
				app.CurrentActivity.RunOnUiThread(() => {
					Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(app.CurrentActivity);
					builder.SetMessage(obj.ToString());
					builder.SetNegativeButton(app.Localisation.GetStringWithKey("Cancel"), (btn, e) => { ((Dialog)btn).Dismiss(); sem.Release(); });
					builder.SetPositiveButton(app.Localisation.GetStringWithKey("OK"), (btn, e) => { boolResult = true; ((Dialog)btn).Dismiss(); sem.Release(); });
					var dialog = builder.Show();
					dialog.CancelEvent += (s, e) => { sem.Release(); };
				});
				sem.WaitOne();
				return boolResult;
			}
			else
				return false;
		}

		/// <summary>
		/// Asks Utilities.ActivateVoucherCheck whether the current browser activity's voucher may
		/// be activated, and shows its title and message. The calling thread is blocked until the
		/// user answers. It returns true only when activation is allowed and OK is pressed. It
		/// needs a current activity whose nodeRoot is a voucher.
		/// </summary>
		public static bool ConfirmVoucherActivation()
		{
			Context context = getAppContext();
			CoreApplication app = (CoreApplication)context;

			if (app.CurrentActivity != null)
			{
				ABS_Browser_Activity abstractBrowserActivity = (ABS_Browser_Activity)(app.CurrentActivity);
				Node.Voucher voucher = (Node.Voucher)abstractBrowserActivity.nodeRoot;

				// The check returns its values in a tuple: Item1 is the title, Item2 the message,
				// Item3 a name and Item4 whether activation is allowed.
				var result = Utilities.ActivateVoucherCheck(abstractBrowserActivity, voucher);
				var allowActivation = result.Item4;
				var title = result.Item1;
				var msg = result.Item2;
				var privateACName = result.Item3;
				// When activation is not allowed, the only button is labelled OK and still returns
				// false.
				string cancelButtonTitle = allowActivation ? app.Localisation.GetStringWithKey("Cancel") : app.Localisation.GetStringWithKey("OK");

				Semaphore sem = new Semaphore(1, 1);
				sem.WaitOne();
				bool boolResult = false;

				app.CurrentActivity.RunOnUiThread(() => {
					Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(app.CurrentActivity);
					builder.SetTitle(title);
					builder.SetMessage(msg);

					// The positive button exists only when activation is allowed, so false is the
					// only possible answer otherwise.
					if (allowActivation)
					{
						builder.SetPositiveButton(app.Localisation.GetStringWithKey("OK"), (btn, e) => { boolResult = true; ((Dialog)btn).Dismiss(); sem.Release(); });
					}

                    builder.SetNegativeButton(cancelButtonTitle, (btn, e) => { ((Dialog)btn).Dismiss(); sem.Release(); });
					builder.Show().CancelEvent += (s, e) => { sem.Release(); };
				});

				sem.WaitOne();

				return boolResult;

			}
			else
				return false;
		}

		/// <summary>
		/// Launches BarcodeScanActivity with obj as its instruction text and blocks the script
		/// thread until BarcodeScanSemaphore is released again. It then returns LastBarcodeString.
		/// With no current activity, it returns an empty string at once.
		/// </summary>
		public static string ScanBarcode(object obj)
		{
			Context context = getAppContext();
			CoreApplication app = (CoreApplication)context;

			if (app.CurrentActivity != null)
			{
				// A fresh semaphore per scan; the first WaitOne takes its only slot. This method
				// never calls Release itself.
				app.BarcodeScanSemaphore = new Semaphore(1, 1);
				app.BarcodeScanSemaphore.WaitOne();
				app.LastBarcodeString = string.Empty;
				app.CurrentActivity.RunOnUiThread(() => {
					Android.Widget.Toast.MakeText(context, app.Localisation.GetStringWithKey("LaunchingBarcodeScanner"), ToastLength.Short).Show();
					Intent intent = new Intent();
					intent.SetClass(app, typeof(BarcodeScanActivity));
					intent.AddFlags(ActivityFlags.NoHistory);
					// NoHistory keeps the scanner out of the back stack once it finishes.
					intent.PutExtra("ScanInstructionMessage", obj.ToString());
					app.CurrentActivity.StartActivity(intent);

				});
				app.BarcodeScanSemaphore.WaitOne();
				// After the release, it waits up to 10 × 50 ms = 500 ms for the scanner to stop
				// being the current activity. After that it returns anyway.
				int maxBarcodeReadRetryAttempts = 10;
				int retryAttempt = 0;
				while (app.CurrentActivity is BarcodeScanActivity && retryAttempt < maxBarcodeReadRetryAttempts)
				{
					Thread.Sleep(50);
					retryAttempt++;
				}

				return app.LastBarcodeString;

			}else
				return string.Empty;
		}

		/// <summary>
		/// Returns the stored node with ID obj as a JSON string, or "" when no node has that ID.
		/// </summary>
		public static string GetNode(object obj)
		{
			Context context = getAppContext();
			CoreApplication app = (CoreApplication)context;

			INode node = app.NodeStore.NodeWithID(obj.ToString());
			if (node == null)
				return "";

			var jsonstring = node.ToJsonObject().ToString();
			return jsonstring;
		}

		/// <summary>
		/// Parses obj as node JSON and writes it to NodeStore. It first records the fields named in
		/// the node's Node.PreserveFieldValues tag. It returns true only when there is a current
		/// activity.
		/// </summary>
		public static bool SaveNode(object obj)
		{
			Context context = getAppContext();
			CoreApplication app = (CoreApplication)context;

			if (app.CurrentActivity != null)
			{
				ABS_Browser_Activity currentActivity = (ABS_Browser_Activity)(app.CurrentActivity);
				INode node = NodeFactory.GetNode(JObject.Parse(obj.ToString()));

				if (node.Tags != null)
				{
					if (node.Tags.ContainsKey("Node.PreserveFieldValues"))
					{
						List<KeyValuePair<string, string>> preservedFields = new List<KeyValuePair<string, string>>();
						var preserveFields = node.Tags["Node.PreserveFieldValues"];
						// The tag is a space-separated list of field names, and only "name" in any
						// letter case is recorded. For example, "Name price" stores one pair,
						// ("Name", node.Name), and ignores price.
						var strPreserveValues = preserveFields.Split(' ');
						foreach (string sValue in strPreserveValues)
						{
							if (sValue.ToLowerInvariant() == "name")
							{
								preservedFields.Add(new KeyValuePair<string, string>(sValue, node.Name));
							}
						}
						// Replaces any earlier entry for this node ID, even with an empty list.
						app.PreservedNodeFieldValues[node.ID] = preservedFields;
					}
				}
					
				((CoreApplication)currentActivity.Application).NodeStore.Update(node);
				return true;
			}

			else
				return false;
		}

		/// <summary>
		/// Activates the current browser activity's voucher with the script's values, unless its
		/// Ticket.Timeout has already passed. In that case it marks the voucher expired, saves the
		/// expiry and tells the user. It returns true whenever there is a current activity,
		/// whichever path ran and even if that path threw.
		/// </summary>
		public static bool ActivateVoucher(object obj)
		{
			Context context = getAppContext();
			CoreApplication app = (CoreApplication)context;

			if (app.CurrentActivity != null)
			{
				ABS_Browser_Activity abstractBrowserActivity = (ABS_Browser_Activity)(app.CurrentActivity);
				Node.Voucher voucher = (Node.Voucher)abstractBrowserActivity.nodeRoot;

				Dictionary<string, string> dictVariables = new Dictionary<string, string>();
				// The script must pass an object, which arrives here as a dictionary. Every value
				// is turned into a string, so a null value throws before anything is activated.
				IDictionary<string, object> values = (IDictionary<string, object>)obj;
				foreach (string key in values.Keys)
				{
					dictVariables.Add(key, values[key].ToString());
				}

				bool ticketHasExpired = false;
				DateTime voucherExpiryDateTime = new DateTime();
				if (voucher.Tags != null)
				{
					if (voucher.Tags.ContainsKey("Ticket.Timeout"))
					{
						// A voucher without a Ticket.Timeout tag never counts as expired here.
						voucherExpiryDateTime = voucher.Tags["Ticket.Timeout"].ToUTCDateTime().ToUniversalTime();

						if (voucherExpiryDateTime < DateTime.UtcNow)
						{
							ticketHasExpired = true;
						}
					}
				}
				try
				{
					if (!ticketHasExpired)
					{
						abstractBrowserActivity.voucherStatus = ABS_Browser_Activity.VoucherStatus.active;

						Utilities.ActivateClientTicket(abstractBrowserActivity, voucher, dictVariables, false);
						abstractBrowserActivity.UpdateListFragment();

						//change active screen colour if set 
						if (abstractBrowserActivity.nodeRoot.Tags.ContainsKey("Style.Body.BackgroundColor.Active"))
						{
							abstractBrowserActivity.styleBodyBackgroundColor = abstractBrowserActivity.nodeRoot.Tags["Style.Body.BackgroundColor.Active"];
							Color styleBodyBackgroundActiveColorColor = Utilities.GetColorFromHexString(abstractBrowserActivity.styleBodyBackgroundColor);
							abstractBrowserActivity.mainViewGroupLayout.SetBackgroundColor(styleBodyBackgroundActiveColorColor);
						}
					}
					else
					{
						// Set so that code running after this update sees the timeout as the
						// expiry.
						voucher.Expiry = voucherExpiryDateTime; //needed for post update of expiry
						((CoreApplication)abstractBrowserActivity.Application).NodeStore.Update(voucher);
						// The cache save runs in the background without being awaited; the UI
						// updates below do not wait for it.
						Task.Run(async () => {
							await ((CoreApplication)abstractBrowserActivity.Application).NodeStore.SaveToCache();
						});
						abstractBrowserActivity.voucherStatus = ABS_Browser_Activity.VoucherStatus.expired;
						abstractBrowserActivity.UpdateListFragment();
						abstractBrowserActivity.ShowDialog(app.Localisation.GetStringWithKey("Sorry"), app.Localisation.GetStringWithKey("VoucherHasExpired"), false);
					}
				}
				catch
				{ }

				return true;
			}

			else
				return false;
		}

		/// <summary>
		/// Asks the current browser activity to redraw its list on the UI thread and always returns
		/// true, even with no current activity.
		/// </summary>
		public static bool Refresh()
		{
			Context context = getAppContext();
			CoreApplication app = (CoreApplication)context;

			if (app.CurrentActivity != null)
			{
				ABS_Browser_Activity activity = (ABS_Browser_Activity)(app.CurrentActivity);

				activity.RunOnUiThread(() => {
					activity.UpdateListFragment();
				});
			}

			return true;
		}

		/// <summary>
		/// Loads the bundled config.xml on a worker thread into settings and fields, one section at
		/// a time. Each section has its own try, so a failure skips only the rest of that section.
		/// After loading, it may start AppBoy and App Center. It returns SendAAIDOnStartup; if the
		/// file cannot be opened, that is the value already held.
		/// </summary>
		public async Task<bool> ReadConfigFile()
		{
			try
			{
				await Task.Run(() =>
				{
					// The file is read from the app's assets; a missing asset throws into the
					// outer catch.
					var stream = this.Assets.Open("config.xml");
					using (StreamReader streamReader = new StreamReader(stream))
					{
						var xe = XDocument.Load(streamReader);
						try
						{
							// Descendants finds the element at any depth. Only the first
							// authentication element counts, and with none, FirstOrDefault is null
							// and the next line throws, skipping the section.
							var authenticationVariables = from ele in xe.Descendants("authentication")
														  where ele.NodeType != System.Xml.XmlNodeType.Comment
														  select new
														  {
															  requireloginatlaunch = (string)ele.Element("requireloginatlaunch"),
															  requireserverloginatlaunch = (string)ele.Element("requireserverloginatlaunch"),
															  resetsessiononlyafterlogout = (string)ele.Element("resetsessiononlyafterlogout"),
														  };

							// Convert.ToBoolean turns a missing element (null) into false. Text
							// other than true or false throws.
							RequireLoginAtLaunch = Convert.ToBoolean(authenticationVariables.FirstOrDefault().requireloginatlaunch);
							ResetSessionOnlyAfterLogout = Convert.ToBoolean(authenticationVariables.FirstOrDefault().resetsessiononlyafterlogout);
							RequireServerLoginAtLaunch = Convert.ToBoolean(authenticationVariables.FirstOrDefault().requireserverloginatlaunch);
						}
						catch { }

						//geolocation
						try
						{
							var geolocationVariables = from ele in xe.Descendants("geolocation")
													   where ele.NodeType != System.Xml.XmlNodeType.Comment
													   select new
													   {
														   locationinterval = (string)ele.Element("locationinterval"),
														   locationdistance = (string)ele.Element("locationdistance"),
														   usefusedlocationprovider = (string)ele.Element("usefusedlocationprovider"),
														   locationfastestinterval = (string)ele.Element("locationfastestinterval"),
														   locationpriority = (string)ele.Element("locationpriority"),
														   enablebeaconsandregions = (string)ele.Element("enablebeaconsandregions"),
														   enablelocationservices = (string)ele.Element("enablelocationservices")
													   };

							var locationInterval = geolocationVariables.FirstOrDefault().locationinterval;
							if (!string.IsNullOrEmpty(locationInterval))
							{
								// TryParse writes straight into the field, so a non-numeric value
								// leaves 0 there.
								if (int.TryParse(locationInterval, out LocationInterval))
								{
								}
							}

							var locationFastestInterval = geolocationVariables.FirstOrDefault().locationfastestinterval;
							if (!string.IsNullOrEmpty(locationFastestInterval))
							{
								if (int.TryParse(locationFastestInterval, out LocationFastestInterval))
								{
								}
							}
							
							var locationPriority = geolocationVariables.FirstOrDefault().locationpriority;
							if (!string.IsNullOrEmpty(locationPriority))
							{
								if (int.TryParse(locationPriority, out LocationPriority))
								{
								}
							}

							// Both booleans are written even when absent, which turns them off.
							EnableBeaconsAndRegions = Convert.ToBoolean(geolocationVariables.FirstOrDefault().enablebeaconsandregions);
							EnableLocationServices = Convert.ToBoolean(geolocationVariables.FirstOrDefault().enablelocationservices);
						}
						catch { }

						//UI
						try
						{
							var libUIVariables = from ele in xe.Descendants("ui")
												 where ele.NodeType != System.Xml.XmlNodeType.Comment
												 select new
												 {
													 usenavdrawerfornavigation = (string)ele.Element("usenavdrawerfornavigation"),
													 usenavdrawerforsettings = (string)ele.Element("usenavdrawerforsettings"),
													 showappratingdialog = (string)ele.Element("showappratingdialog"),
													 suppressrelativepricedisplay = (string)ele.Element("suppressrelativepricedisplay"),
													 showvoucherlargeexpiry = (string)ele.Element("showvoucherlargeexpiry"),
													 showvoucherrounddownexpiry = (string)ele.Element("showvoucherrounddownexpiry"),
													 voucherrounddowntopreviousday = (string)ele.Element("voucherrounddowntopreviousday"),
													 vouchershowactivationtime = (string)ele.Element("vouchershowactivationtime"),
													 vouchertimeoutcapsexpiry = (string)ele.Element("vouchertimeoutcapsexpiry"),
													 playvoucheractivationsound = (string)ele.Element("playvoucheractivationsound"),
													 showvouchercountdownshort = (string)ele.Element("showvouchercountdownshort"),
													 voucherdisablesimilaractivations = (string)ele.Element("voucherdisablesimilaractivations"),
													 showvouchersdownloadednotifications = (string)ele.Element("showvouchersdownloadednotifications"),
													 voucheralternateclockinterval = (string)ele.Element("voucheralternateclockinterval"),
													 numericflashpasscolor = (string)ele.Element("numericflashpasscolor"),
													 orderablestoaddtobucket = (string)ele.Element("orderablestoaddtobucket"),
													 appidletimeout = (string)ele.Element("appidletimeout"),
													 defaulttheme = (string)ele.Element("defaulttheme"),
													 defaultactionbartheme = (string)ele.Element("defaultactionbartheme"),
													 allowScreenCapture = (string)ele.Element("asc"),
													 addtobucketbtn_bgcolor = (string)ele.Element("addtobucketbtn_bgcolor"),
                                                     addtobucketbtn_textcolor = (string)ele.Element("addtobucketbtn_textcolor"),
													 inheritrootstyles = (string)ele.Element("inheritrootstyles"),
													 opendraweronfirstlaunch = (string)ele.Element("opendraweronfirstlaunch"),
													 mappinscalefactor = (string)ele.Element("mappinscalefactor"),
													 hidebucketwhenempty = (string)ele.Element("hidebucketwhenempty"),
													 addtobasketnavigateback = (string)ele.Element("addtobasketnavigateback"),
													 addtobasketvibrate = (string)ele.Element("addtobasketvibrate"),
													 hidebuiltinbucketbar = (string)ele.Element("hidebuiltinbucketbar"),
													 useticketwalletheaderimage = (string)ele.Element("useticketwalletheaderimage"),
													 maximumbucketitems = (string)ele.Element("maximumbucketitems"),
													 ticketunlockwidgetcolor = (string)ele.Element("ticketunlockwidgetcolor"),
													 enforcestoragepermission = (string)ele.Element("esp"),
													 hideticketwallethomebtn = (string)ele.Element("hideticketwallethomebtn"),
													 showresetticketwidget = (string)ele.Element("showresetticketwidget"),
													 autotrimexpiredticketstopastdays = (string)ele.Element("autotrimexpiredticketstopastdays"),
													 openavailableticketwallettabafterpurchase = (string)ele.Element("openavailableticketwallettabafterpurchase"),
													 shownfcisoffforbarcode = (string)ele.Element("shownfcisoffforbarcode"),
													 fetchvouchersinterval = (string)ele.Element("fetchvouchersinterval"),
													 ticketwalletselectedtabcolor = (string)ele.Element("ticketwalletselectedtabcolor"),
													 ticketwalletactivetabtextcolor = (string)ele.Element("ticketwalletactivetabtextcolor"),
													 ticketwalletinactivetabtextcolor = (string)ele.Element("ticketwalletinactivetabtextcolor"),
													 ticketwalletbodybackgroundcolor = (string)ele.Element("ticketwalletbodybackgroundcolor")
												};

							// Every statement here runs in order inside one try block. Once a
							// statement throws, the assignments after it are skipped. For example,
							// a missing defaulttheme element throws at ToLowerInvariant, and the
							// action bar theme and the voucher fetch interval then keep their
							// earlier values.
							// A "false" kept from the user's answer to the rating dialog stays.
							if (ShowAppReviewDialog != "false") ShowAppReviewDialog = libUIVariables.FirstOrDefault().showappratingdialog;
							SuppressRelativePriceDisplay = Convert.ToBoolean(libUIVariables.FirstOrDefault().suppressrelativepricedisplay);
							ShowVoucherLargeExpiry = Convert.ToBoolean(libUIVariables.FirstOrDefault().showvoucherlargeexpiry);
							ShowVoucherRoundDownExpiry = Convert.ToBoolean(libUIVariables.FirstOrDefault().showvoucherrounddownexpiry);
							VoucherRoundDownToPreviousDay = Convert.ToBoolean(libUIVariables.FirstOrDefault().voucherrounddowntopreviousday);
							VoucherShowActivationTime = Convert.ToBoolean(libUIVariables.FirstOrDefault().vouchershowactivationtime);
							VoucherTimeoutCapsExpiry = Convert.ToBoolean(libUIVariables.FirstOrDefault().vouchertimeoutcapsexpiry);
							ShowVoucherCountdownShort = Convert.ToBoolean(libUIVariables.FirstOrDefault().showvouchercountdownshort);
							VoucherDisableSimilarActivations = Convert.ToBoolean(libUIVariables.FirstOrDefault().voucherdisablesimilaractivations);
							ShowVouchersDownloadedNotifications = Convert.ToBoolean(libUIVariables.FirstOrDefault().showvouchersdownloadednotifications);
							PlayVoucherActivationSound = Convert.ToBoolean(libUIVariables.FirstOrDefault().playvoucheractivationsound);
							AllowScreenCapture = Convert.ToBoolean(libUIVariables.FirstOrDefault().allowScreenCapture);
							// Colour strings are copied as found; a missing element stores null.
							AddToBucketBtn_BgColor = libUIVariables.FirstOrDefault().addtobucketbtn_bgcolor;
							AddToBucketBtn_TextColor = libUIVariables.FirstOrDefault().addtobucketbtn_textcolor;
							InheritRootStyles = Convert.ToBoolean(libUIVariables.FirstOrDefault().inheritrootstyles);
							OpenDrawerOnFirstLaunch = Convert.ToBoolean(libUIVariables.FirstOrDefault().opendraweronfirstlaunch);
							HideBucketWhenEmpty = Convert.ToBoolean(libUIVariables.FirstOrDefault().hidebucketwhenempty);
							AddToBasketNavigateBack = Convert.ToBoolean(libUIVariables.FirstOrDefault().addtobasketnavigateback);
							AddToBasketVibrate = Convert.ToBoolean(libUIVariables.FirstOrDefault().addtobasketvibrate);
							HideBuiltInBucketBar = Convert.ToBoolean(libUIVariables.FirstOrDefault().hidebuiltinbucketbar);
							UseTicketWalletHeaderImage = Convert.ToBoolean(libUIVariables.FirstOrDefault().useticketwalletheaderimage);
							TicketUnlockWidgetColor = libUIVariables.FirstOrDefault().ticketunlockwidgetcolor;
							EnforceStoragePermission = Convert.ToBoolean(libUIVariables.FirstOrDefault().enforcestoragepermission);
							HideTicketWalletHomeBtn = Convert.ToBoolean(libUIVariables.FirstOrDefault().hideticketwallethomebtn);
							ShowResetTicketWidget = Convert.ToBoolean(libUIVariables.FirstOrDefault().showresetticketwidget);
							OpenAvailableTicketWalletTabAfterPurchase = Convert.ToBoolean(libUIVariables.FirstOrDefault().openavailableticketwallettabafterpurchase);
							ShowNFCIsOffForBarcode = Convert.ToBoolean(libUIVariables.FirstOrDefault().shownfcisoffforbarcode);
							TicketWalletSelectedTabColor = libUIVariables.FirstOrDefault().ticketwalletselectedtabcolor;
							TicketWalletActiveTabTextColor = libUIVariables.FirstOrDefault().ticketwalletactivetabtextcolor;
							TicketWalletInactiveTabTextColor = libUIVariables.FirstOrDefault().ticketwalletinactivetabtextcolor;
							TicketWalletBodyBackgroundColor = libUIVariables.FirstOrDefault().ticketwalletbodybackgroundcolor;

							var autoTrimExpiredTicketsToPastDays = libUIVariables.FirstOrDefault().autotrimexpiredticketstopastdays;
							// TryParse writes into the field and already sets 0 on failure. For
							// example, "7" gives 7 and "seven" gives 0.
							if (!int.TryParse(autoTrimExpiredTicketsToPastDays, out AutoTrimExpiredTicketsToPastDays))
							{
								AutoTrimExpiredTicketsToPastDays = 0;
							}

							var voucherAlternateClockInterval = libUIVariables.FirstOrDefault().voucheralternateclockinterval;
							if (!int.TryParse(voucherAlternateClockInterval, out VoucherAlternateClockInterval))
							{
								VoucherAlternateClockInterval = 0;
							}

							NumericFlashPassColor = libUIVariables.FirstOrDefault().numericflashpasscolor;

							var OrderablesToAddToBucketValue = libUIVariables.FirstOrDefault().orderablestoaddtobucket;
							if (!int.TryParse(OrderablesToAddToBucketValue, out OrderablesToAddToBucket))
							{
								OrderablesToAddToBucket = 0;
							}

							var maximumBucketItemsValue = libUIVariables.FirstOrDefault().maximumbucketitems;
							if (!int.TryParse(maximumBucketItemsValue, out MaximumBucketItems))
							{
								MaximumBucketItems = 0;
							}

							var appidleTimeout = libUIVariables.FirstOrDefault().appidletimeout;
							// Converted through Utilities.ToNullableInt32. A null result disables
							// the idle shutdown in the timer.
							AppIdleTimeout = Utilities.ToNullableInt32(appidleTimeout); 

							var mapPinScaleFactor = libUIVariables.FirstOrDefault().mappinscalefactor;
							// An empty or missing element leaves the stored scale untouched; a
							// non-numeric one stores 2.
							if (!string.IsNullOrEmpty(mapPinScaleFactor))
							{
								try
								{
									MapPinScaleFactor = int.Parse(mapPinScaleFactor);
								}
								catch
								{
									MapPinScaleFactor = 2;
								}
							}

							var defaultTheme = libUIVariables.FirstOrDefault().defaulttheme;
							// The comparison ignores letter case, so "Light" and "LIGHT" both give
							// Light.
							if (defaultTheme.ToLowerInvariant() == "light")
							{
								DefaultTheme = StyleTheme.Light;
							}
							else
							{
								DefaultTheme = StyleTheme.Dark;
							}

							var defaultActionBarTheme = libUIVariables.FirstOrDefault().defaultactionbartheme;
							if (defaultActionBarTheme.ToLowerInvariant() == "light")
							{
								DefaultActionBarTheme = StyleTheme.Light;
							}
							else
							{
								DefaultActionBarTheme = StyleTheme.Dark;
							}

							var fetchVouchersInterval = libUIVariables.FirstOrDefault().fetchvouchersinterval;
							// For example, "60000" gives 60000, while a missing element or "soon"
							// gives 300000.
							if (!int.TryParse(fetchVouchersInterval, out FetchVouchersInterval))
							{
								FetchVouchersInterval = 300000;
							}
						}
						catch { }

						//toolbar items
						try
						{
							try
							{
								// Clearing first means items from an earlier read are not
								// duplicated when this method runs again.
								if (ToolbarItems != null && ToolbarItems.Count > 0)
								{
									ToolbarItems.Clear();
								}
							}
							catch { }
							// Every toolbaritem anywhere in the document becomes an item, in
							// document order.
							var toolbarItems = from ele in xe.Descendants("toolbaritem")
											   where ele.NodeType != System.Xml.XmlNodeType.Comment
											   select new
											   {
												   title = (string)ele.Element("title"),
												   icon = (string)ele.Element("icon"),
												   url = (string)ele.Element("url")
											   };

							foreach (var toolbarItem in toolbarItems)
							{
								// A missing title, icon or url element passes null to the
								// constructor.
								ToolbarItem nextToolbarItem = new ToolbarItem(toolbarItem.title, toolbarItem.icon, toolbarItem.url);
								ToolbarItems.Add(nextToolbarItem);
							}
						}
						catch { }

						//features
						try
						{
							var otherNodesVariables = from ele in xe.Descendants("features")
													  where ele.NodeType != System.Xml.XmlNodeType.Comment
													  select new
													  {
														  fetchvouchers = (string)ele.Element("fetchvouchers"),
														  showdevmenu = (string)ele.Element("showdevmenu"),
														  sendaaidonstartup = (string)ele.Element("sendaaidonstartup"),
														  appsflyerkey = (string)ele.Element("appsflyerkey"),
														  useappboy = (string)ele.Element("useappboy"),
														  googleanalyticstrackingid = (string)ele.Element("googleanalyticstrackingid"),
														  crashanalyticsapikey = (string)ele.Element("crashanalyticsapikey")
													  };
							// These two are always written, so a missing element turns them off.
							FetchVouchers = Convert.ToBoolean(otherNodesVariables.FirstOrDefault().fetchvouchers);
							ShowDevMenu = Convert.ToBoolean(otherNodesVariables.FirstOrDefault().showdevmenu);
							// The remaining feature values are written only when their element
							// exists; otherwise they keep their current values.
							if (otherNodesVariables.FirstOrDefault().sendaaidonstartup != null)
								SendAAIDOnStartup = Convert.ToBoolean(otherNodesVariables.FirstOrDefault().sendaaidonstartup);
							if (otherNodesVariables.FirstOrDefault().appsflyerkey != null)
								AppsFlyerKey = otherNodesVariables.FirstOrDefault().appsflyerkey;
							if (otherNodesVariables.FirstOrDefault().useappboy != null)
								UseAppBoy = Convert.ToBoolean(otherNodesVariables.FirstOrDefault().useappboy);
							if (otherNodesVariables.FirstOrDefault().googleanalyticstrackingid != null)
								GoogleAnalyticsTrackingId = otherNodesVariables.FirstOrDefault().googleanalyticstrackingid;
							if (otherNodesVariables.FirstOrDefault().crashanalyticsapikey != null)
                                CrashAnalyticsAPIKey = otherNodesVariables.FirstOrDefault().crashanalyticsapikey;
						}
						catch { }
					}
				});

				// setup AppBoy push notifications
				if (UseAppBoy)
				{
					// Runs after the Task.Run above has finished, so UseAppBoy already holds the
					// config value.
					StartAppBoy();
				}

				// App Center starts only when the config supplied a key; start failures are
				// swallowed.
				if (!string.IsNullOrEmpty(CrashAnalyticsAPIKey))
				{
					try
					{
						AppCenter.Start(CrashAnalyticsAPIKey, typeof(Analytics), typeof(Crashes));
					}
					catch { }
				}
			}
			catch { }

			return SendAAIDOnStartup;
		}

		/// <summary>
		/// Routes AppBoy API requests through CustomEndpointProvider and turns on verbose AppBoy
		/// logging.
		/// </summary>
		public void StartAppBoy()
		{
			Appboy.SetAppboyEndpointProvider(new CustomEndpointProvider());
			AppboyLogger.LogLevel = (int)LogPriority.Verbose;
		}

		/// <summary>
		/// Finishes tracked activities for a ClientAction.Navigate.PopBackStack tag, starting from
		/// the newest, and finishes the current activity for ClientAction.View.Replace. A
		/// PopBackStack value that is not a number is swallowed and no activity is popped.
		/// </summary>
		public void New_HandleClientActions(INode nodeRoot)
		{
			if (nodeRoot.Tags.ContainsKey("ClientAction.Navigate.PopBackStack"))
			{
				try
				{
					// For example, depth 2 with four tracked activities finishes the ones at
					// indexes 3 and 2 and then stops. A depth of 0 or less never matches
					// poppedCount, so every tracked activity is finished.
					int depth = Convert.ToInt16(nodeRoot.Tags["ClientAction.Navigate.PopBackStack"]);
					int poppedCount = 1;
					for (int n = ActivityReferenceTracker.Count - 1; n >= 0; n--)
					{
						ICoreActivity activity = ActivityReferenceTracker[n];
						activity.FinishActivity();
						ActivityReferenceTracker.Remove(activity);
						if (poppedCount == depth)
							break;
						poppedCount++;
					}
				}
				catch { }
			}

			try
			{
				if (nodeRoot.Tags.ContainsKey("ClientAction.View.Replace"))
				{
					CurrentActivity.Finish();
				}
			}
			catch { }
		}

		/// <summary>
		/// Returns a cached Typeface for a font asset path, loading and caching it on first use. A
		/// load failure returns null and is not cached, so the next call tries to load it again.
		/// </summary>
		public Typeface GetTypeFace(Context context, string strFontName)
		{
			if (dictTypeFaces == null)
				dictTypeFaces = new Dictionary<string, Typeface>();

			if (dictTypeFaces.ContainsKey(strFontName))
			{
				return dictTypeFaces[strFontName];
			}
			else
			{
				try
				{
					Typeface typeFace = Typeface.CreateFromAsset(context.Assets, strFontName);
					dictTypeFaces[strFontName] = typeFace;
					return typeFace;
				}
				catch
				{
					return null;
				}
			}
		}

		public IDictionary<string, Bitmap> BitmapCache
		{
			get { return _dictBitmapCache; }
		}

		/// <summary>
		/// A process-wide counter starting at 0, so the first getID call returns 1. IncrementAndGet
		/// keeps IDs unique across threads. BuildNotification takes notification IDs and
		/// PendingIntent request codes from it.
		/// </summary>
		public class AndroidAtomicIntegerSingleton
		{
			private static Java.Util.Concurrent.Atomic.AtomicInteger c = new Java.Util.Concurrent.Atomic.AtomicInteger(0);

			public static int getID()
			{
				return (c.IncrementAndGet());
			}
		}

		/// <summary>
		/// Hands AppBoy every API URI with its authority replaced by a fixed host. The path and
		/// query are kept.
		/// </summary>
		private class CustomEndpointProvider : Java.Lang.Object, IAppboyEndpointProvider
		{
			public Android.Net.Uri GetApiEndpoint(Android.Net.Uri uri)
			{
                return uri.BuildUpon().Authority("sdk.api.appboy.eu").Build();
			}
		}

		/// <summary>
		/// One scheduled alert as it is deserialized from a Notification.SetAlert tag and persisted
		/// between launches. A type of "timed" schedules an alarm at datetime; "geolocation" goes
		/// to the geofencing alert service using lat, lon and radius. intId doubles as the alarm
		/// request code.
		/// </summary>
		[Serializable]
		public class NotificationAlert
		{
			public string stringId { get; set; }
			public int intId { get; set; }
			public string type { get; set; }
			public string title { get; set; }
			public string text { get; set; }
			public DateTime datetime { get; set; }
			public double lat { get; set; }
			public double lon { get; set; }
			public float radius { get; set; }
			public string targeturi { get; set; }
		}

		public class Location
		{
			public double latitude { get; set; }
			public double longitude { get; set; }
		}

		/// <summary>
		/// One monitoring target from the regions JSON. OnGetRegionsForMonitoringComplete counts
		/// entries whose type is "beacon" or "region", ignoring letter case.
		/// </summary>
		public class MonitorRegion
		{
			public string id { get; set; }
			public string type { get; set; }
			public CoreApplication.Location location { get; set; }
			public float radius { get; set; }
			public string uuid { get; set; }
			public string major { get; set; }
			public string minor { get; set; }
		}

		public class TrackedBeacon
		{
			public string id { get; set; }
			public MonitorRegion monitorRegion { get; set; }
			public DateTime timeStampLastSeen { get; set; }
		}

		/// <summary>
		/// Explicit values keep Dark at 0 and Light at 1.
		/// </summary>
		public enum StyleTheme
		{
			Dark = 0,
			Light = 1
		}

		/// <summary>
		/// Sets the stored last-download time to the Unix epoch in UTC.
		/// </summary>
		public void ResetLastTicketDownloadDateStamp()
		{
			ClientActions.LastTicketDownloadTimeStamp = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		}

		/// <summary>
		/// Copies a non-empty ClientConfig.DisableBucketActions tag into the persisted
		/// DisableBucketSubmission setting. An empty or missing tag leaves it unchanged.
		/// </summary>
		public void HandleClientConfig(INode nodeRoot)
		{
			if (nodeRoot.HasTags())
			{
				if (nodeRoot.Tags.ContainsKey("ClientConfig.DisableBucketActions"))
				{
					if (nodeRoot.Tags["ClientConfig.DisableBucketActions"] != string.Empty)
					{
						DisableBucketSubmission = nodeRoot.Tags["ClientConfig.DisableBucketActions"];
					}
				}
			}
		}

		/// <summary>
		/// Set only by a call made after the phone-state permission is granted. From then on, every
		/// call returns at once.
		/// </summary>
		bool renewDeviceIDHasRunSinceReadPhoneStatePermissionGranted = false;
		/// <summary>
		/// Sets DeviceGUID from the device's Android ID joined to its hardware serial, with a
		/// random GUID when both are unavailable. The normal call only fills an empty setting. A
		/// call with the permission flag regenerates the ID once, so a serial that needs the
		/// permission becomes part of it.
		/// </summary>
		public void RenewDeviceID(bool updateDeviceIDAfterReadPhoneStatePermissionGranted = false)
		{
			if (renewDeviceIDHasRunSinceReadPhoneStatePermissionGranted)
				return;

			if(updateDeviceIDAfterReadPhoneStatePermissionGranted)
				renewDeviceIDHasRunSinceReadPhoneStatePermissionGranted = true; //if true runs once - added to prevent multiple concurrent checks for RPS perms at launch

			// The non-short-circuit | evaluates both operands; neither has side effects.
			if (string.IsNullOrEmpty(DeviceGUID) | updateDeviceIDAfterReadPhoneStatePermissionGranted)
			{
				string androidID = string.Empty;
				string serialID = string.Empty;

				//NOTE: The Android_ID is unique to each user of the device and does not persist if a device performs a "factory data reset" 

				try
				{
					androidID = Android.Provider.Settings.Secure.GetString(ApplicationContext.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
				}
				catch (System.Exception ex)
				{ }

				// try multiple ways to get hardware Serial
				try
				{
					// From API 26 on, Build.Serial is read directly. Older versions read the
					// SERIAL field through Java reflection.
					if ((int)Build.VERSION.SdkInt >= 26)
					{
						serialID = Build.Serial;
					}
					else
					{
						Java.Lang.Reflect.Field field = Java.Lang.Class.FromType(typeof(Android.OS.Build)).GetField("SERIAL");
						serialID = field.Get(null).ToString();
					}
				}
				catch (System.Exception ex)
				{
				}

                // For example, Android ID "abc" and serial "XYZ" give "abcXYZ". When only one is
                // available, it stands alone.
                string id = androidID + serialID;
				
				if (!string.IsNullOrEmpty(id))
				{
					DeviceGUID = id;
				}
				else
				{
					DeviceGUID = System.Guid.NewGuid().ToString(); //use machine gen as a last resort
				}
				Utilities.ConsoleLog("renewed device ID: " + DeviceGUID);
			}

			// Runs even when no new ID was generated, so the runtime copy always matches the
			// stored one.
			RuntimeDeviceGUID = DeviceGUID; // update runtimeGUID after read phone state permission granted
		}

		/// <summary>
		/// Marks the app as exiting, finishes its activities and kills the process. From API 16,
		/// FinishAffinity closes the current task. Earlier versions finish each tracked activity
		/// one by one.
		/// </summary>
		public void KillAppAndProcess()
		{
			AppIsExitting = true;
			if ((int)Build.VERSION.SdkInt >= 16)
			{
				try
				{
					CurrentActivity.FinishAffinity();
					int pid = Android.OS.Process.MyPid();
					Android.OS.Process.KillProcess(pid);
				}
				catch { }
			}
			else
			{
				try
				{
					// Resetting the count first means the idle timer does not fire this shutdown
					// again while activities are closing.
					ResetAppIdleCount(); //to prevent endless repeats of finish app when an idle timeout activity with no finish activity handling

					Utilities.ConsoleLog("ActivityReferenceTracker count: " + ActivityReferenceTracker.Count);
					foreach (ICoreActivity activity in ActivityReferenceTracker)
					{
						if (activity != null)
						{
							activity.FinishActivity();
						}
					}
					ActivityReferenceTracker.Clear();
					Utilities.ConsoleLog("ActivityReferenceTracker count: " + ActivityReferenceTracker.Count);
				}
				catch(Exception ex)
				{
					Utilities.ConsoleLog("error closing activities:" + ex);
                }

				try
				{
					int pid = Android.OS.Process.MyPid();
					Android.OS.Process.KillProcess(pid);
				}
				catch (Exception ex)
				{
					Utilities.ConsoleLog("error killing process:" + ex);
                }
			}
        }

		public void ResetAppIdleCount()
		{
			AppIdleCount = 0;
		}

		/// <summary>
		/// Hands out view IDs in the range 1 to 16777215. It increments before returning, so from
		/// 16777215 the next call goes to 16777216, wraps and returns 1.
		/// </summary>
		public int GenerateViewId()
		{
			NextGeneratedViewId++;

			if (NextGeneratedViewId > 16777215)
			{
				NextGeneratedViewId = 1;
			}

			return NextGeneratedViewId;
		}

		/// <summary>
		/// Starts a one-shot two-second timer that sets WasInBackground when it fires.
		/// StopActivityTransitionTimer cancels it if called in time.
		/// </summary>
		public void StartActivityTransitionTimer()
		{
			ActivityTransitionTimer = new System.Timers.Timer(MAX_ACTIVITY_TRANSITION_TIME_MS);
			ActivityTransitionTimer.AutoReset = false;
			ActivityTransitionTimer.Start();

			ActivityTransitionTimer.Elapsed += delegate
			{
				WasInBackground = true;
			};
		}

		/// <summary>
		/// Stops and disposes the transition timer, if there is one, and clears WasInBackground.
		/// </summary>
		public void StopActivityTransitionTimer()
		{
			try
			{
				if (ActivityTransitionTimer != null)
				{
					ActivityTransitionTimer.Stop();
					ActivityTransitionTimer.Dispose();
				}

				WasInBackground = false;
			}
			catch
			{ }
		}

		/// <summary>
		/// Only "showvoucherlisting" is handled: it opens TicketWalletActivity for the current
		/// browser activity's root node with a request to check for new tickets. Any other action
		/// is ignored.
		/// </summary>
		public void ProcessPostLoginInternalAction(string action)
		{
			switch (action)
			{
				case "showvoucherlisting":
					Intent intent = new Intent();
					intent.SetClass(this, typeof(TicketWalletActivity));
					// Android requires NewTask when an activity is started from the application
					// context rather than from an activity.
					intent.AddFlags(ActivityFlags.NewTask);
					ABS_Browser_Activity abstractBrowserActivity = (ABS_Browser_Activity)CurrentActivity;
					intent.PutExtra("LaunchActivityNodeID", abstractBrowserActivity.nodeRoot.ID);

					//check for new tickets
					intent.PutExtra("CheckForNewTickets", "true");

					StartActivity(intent);

					break;
				default:
					break;
			}
		}

		public void ProcessPendingInternalAction()
		{
			string prcessingAction = PendingInternalAction;
			// Cleared before processing, so a second call cannot repeat the same action.
			PendingInternalAction = string.Empty;

			if (prcessingAction.StartsWith("internal://part"))
			{
				string strPart = prcessingAction.Substring(16, prcessingAction.Length - 16);
				strPart = "part://" + strPart;

				Dictionary<string, string> dictVariables = new Dictionary<string, string>
				{
					{ "InitType", "Query" },
					{ "Query", strPart },
					{ "ProgressCaption", Localisation.GetStringWithKey("PleaseWait") }
				};

				NavigationProcessor.GetNodeIDForNavAction(dictVariables, (ICoreActivity)CurrentActivity,
					new Action<string>((strNodeID) =>
					{
						CurrentActivity.RunOnUiThread(() =>
						{
							Intent intent = new Intent();
							intent.SetClass(this, typeof(ABS_Browser_Activity));
							intent.PutExtra("NodeID", strNodeID);

							intent.AddFlags(ActivityFlags.NewTask);

							this.StartActivity(intent);
						});
					}));
			}
		}

		/// <summary>
		/// When offline, feeds the regions saved on disk to OnGetRegionsForMonitoringComplete, if
		/// any were saved. When online, fetches fresh regions from the server with the same
		/// callback, which then updates the saved file.
		/// </summary>
		private async Task RetrieveRegionsToMonitor()
		{
			try
			{
				await Task.Run(() =>
				{
					if (Utilities.DeviceIsConnected(this) != Utilities.DeviceConnectionStatus.Connected)
					{
						string jsonCachedRegions = string.Empty;
						try
						{
							string documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
							string jsonPath = System.IO.Path.Combine(documentsPath, "RegionsForMonitoring.json");
							if (System.IO.File.Exists(jsonPath))
							{
								using (StreamReader sr = new StreamReader(jsonPath))
								{
									jsonCachedRegions = sr.ReadToEnd();
								}
							}
						}
						catch { }
						//call OnGetRegionsForMonitoringComplete with cached regions
						if (!string.IsNullOrEmpty(jsonCachedRegions))
							OnGetRegionsForMonitoringComplete(jsonCachedRegions);
					}
					else
					{
						//else call OnGetRegionsForMonitoringComplete with newly obtained regions
						Communications.GetRegionsForMonitoring(this, OnGetRegionsForMonitoringComplete, () => { });
					}

				});
			}
			catch { }
		}

		/// <summary>
		/// Replaces listMonitorRegions with the parsed JSON and saves that JSON for offline
		/// launches. It starts GeofencingService only when at least one entry has type "region". An
		/// entry with a null type throws in the counting.
		/// </summary>
		public void OnGetRegionsForMonitoringComplete(string json)
		{
			listMonitorRegions = JsonConvert.DeserializeObject<List<MonitorRegion>>(json);
			CacheRegionsForMonitoring(json);
			int nBeaconCount = listMonitorRegions.Where(region => region.type.ToLowerInvariant() == "beacon").Count();
			int nRegionCount = listMonitorRegions.Where(region => region.type.ToLowerInvariant() == "region").Count();
			if (nRegionCount > 0)
			{
				StartService(new Intent(this, typeof(GeofencingService)));
			}
		}

		/// <summary>
		/// Overwrites the saved regions file in the app's data folder; the trailing newline from
		/// WriteLine does not affect parsing.
		/// </summary>
		public void CacheRegionsForMonitoring(string json)
		{
			string documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
			string jsonPath = System.IO.Path.Combine(documentsPath, "RegionsForMonitoring.json");

			using (StreamWriter writetext = new StreamWriter(jsonPath, false))
			{
				writetext.WriteLine(json);
			}
		}

		/// <summary>
		/// Records the entry time on "enter" and forgets the geofence on "exit". Any other event
		/// type is still reported. The event goes to the server with a UTC timestamp, and any nodes
		/// it returns become a notification.
		/// </summary>
		public void GeofenceTransition(IGeofence geofence, string eventType)
		{

			if (eventType == "enter")
			{
				dictTrackedGeofences[geofence.RequestId] = DateTime.UtcNow;
			}
			else if (eventType == "exit")
			{
				dictTrackedGeofences.Remove(geofence.RequestId);
			}

			if (ShowDevMenu)
				CurrentActivity.RunOnUiThread(() =>
				{
					Android.Widget.Toast.MakeText(this, "Geofence " + geofence.RequestId + " has transitioned: " + eventType, ToastLength.Short).Show();
				});

			Communications.RegisterRegionEvent(this, (nodes) => {
				BuildNotification(nodes);
			}, eventType, DateTime.UtcNow.ToString("u"), geofence.RequestId, null, null, null, "region");
		}

		/// <summary>
		/// Posts a notification only when the first node is a Node.Link. Tapping it opens
		/// ProgressActivity with that link's PartUri. Up to three further link nodes become action
		/// buttons with the same notification ID.
		/// </summary>
		public void BuildNotification(IEnumerable<INode> nodes)
		{
			// simple notification type (no user interaction)
			CoreApplication app = (CoreApplication)Android.App.Application.Context;

			Bundle extras = new Bundle();

			if (nodes.First().Type == "Node.Link")
			{
				Node.Link n = nodes.First() as Node.Link;

				int notificationID = AndroidAtomicIntegerSingleton.getID();
				Intent notificationIntent = new Intent(this, typeof(ProgressActivity));
				notificationIntent.PutExtra("PartUri", n.Uri);
				notificationIntent.PutExtra("NotificationID", notificationID.ToString());

				// PendingIntents that differ only in extras count as the same intent, so each one
				// gets its own request code to keep its URI.
				int pendingIntentReqCode = AndroidAtomicIntegerSingleton.getID(); //different request code to ensure separate intent instances
				PendingIntent pi = PendingIntent.GetActivity(this, pendingIntentReqCode, notificationIntent, PendingIntentFlags.OneShot);

				Bitmap icon = BitmapFactory.DecodeResource(Resources, Resource.Drawable.icon);
				NotificationCompat.Builder builder = new NotificationCompat.Builder(this)
					.SetAutoCancel(true)
					.SetContentIntent(pi)
					.SetContentTitle(nodes.First().Name)
					.SetLargeIcon(icon)
					.SetSmallIcon(Resource.Drawable.ic_notification_small);

				if (!string.IsNullOrEmpty(nodes.First().Subtitle))
				{
					NotificationCompat.BigTextStyle bigTextStyle = new NotificationCompat.BigTextStyle();
					bigTextStyle.BigText(nodes.First().Subtitle);

                    builder.SetStyle(bigTextStyle); //changed to BigTextStyle to show full text under title.
				}

				builder.SetPriority((int)NotificationPriority.High);

				if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
				{
					builder.SetVisibility((int)NotificationVisibility.Public);
				}

				// Take(3) limits the notification to three action buttons, however many links the
				// server sends.
				List<INode> childNodes = nodes.Where(node => node != nodes.First() & node.Type == "Node.Link").Take(3).ToList();
				int nCount = 0;

				childNodes.ForEach(child =>
				{
					Node.Link n2 = child as Node.Link;

					Intent notificationIntent2 = new Intent(this, typeof(ProgressActivity));
					notificationIntent2.PutExtra("PartUri", n2.Uri);
					notificationIntent2.PutExtra("NotificationID", notificationID.ToString());

					int pendingIntentReqCode2 = AndroidAtomicIntegerSingleton.getID(); //different request code to ensure separate intent instances
					notificationIntent2.SetFlags(ActivityFlags.SingleTop);
					PendingIntent pi2 = PendingIntent.GetActivity(this, pendingIntentReqCode2, notificationIntent2, PendingIntentFlags.UpdateCurrent);

					int icon2 = Resource.Drawable.no_image_placeholder_thumbnail;

					builder.AddAction(icon2, n2.Name, pi2);
					nCount++;
				});

				NotificationManager mNotificationManager = (NotificationManager)this.GetSystemService(Context.NotificationService);

				// Build the actual notification object.
				if ((int)Build.VERSION.SdkInt >= 26)
				{
					// From Android 8, notifications need a channel. The package name serves as the
					// channel ID, and ShowAlertNotification uses the same ID.
					builder.SetChannelId(this.PackageName);
					NotificationChannel channel = new NotificationChannel(this.PackageName, nodes.First().Name, NotificationImportance.High);
					mNotificationManager.CreateNotificationChannel(channel);
				}
				Android.App.Notification notification = builder.Build();
				notification.Defaults = NotificationDefaults.Vibrate;

				mNotificationManager.Notify(notificationID, notification);
			}
		}

		/// <summary>
		/// Builds the header value listing the geofences currently entered, as a JSON array. For
		/// example, entered geofences A and B give
		/// [{"id":"A","t":"region"},{"id":"B","t":"region"}]. It returns an empty string when none
		/// are tracked or the dictionary is null.
		/// </summary>
		public string GenerateC3InRegionsHTTPHeader()
		{
			//generate the in-regions header for HTTP responses and node retrievals
			StringBuilder regionListJSON = new StringBuilder();
			StringBuilder beaconListJSON = new StringBuilder();
			StringBuilder jsonRegionSB = new StringBuilder();

			bool regionsAdded = false;
			bool regionsEmpty = true;

			try
			{
				if (dictTrackedGeofences != null && dictTrackedGeofences.Count > 0)
				{
					dictTrackedGeofences.ForEach(r => {
						jsonRegionSB.Append("{");
						jsonRegionSB.Append("\"id\":\"");
						jsonRegionSB.Append(r.Key);
						jsonRegionSB.Append("\",\"t\":\"");
						jsonRegionSB.Append("region");
						jsonRegionSB.Append("\"},");
					});
				}

				string strRegion = jsonRegionSB.ToString();

				if (!string.IsNullOrEmpty(strRegion))
				{
					regionsEmpty = false;
					// Drops the trailing comma after the last object.
					strRegion = strRegion.Remove(strRegion.Length - 1);
				}

				if (regionsAdded || !regionsEmpty)
					regionListJSON.Append("[");
				if (regionsAdded && !regionsEmpty)
					regionListJSON.Append(",");
				if (!regionsEmpty)
					regionListJSON.Append(strRegion);
				if (regionsAdded || !regionsEmpty)
					regionListJSON.Append("]");
			}
			catch
			{
				return string.Empty;
			}

			if (!string.IsNullOrEmpty(regionListJSON.ToString()))
				return regionListJSON.ToString();
			else
				return string.Empty;
		}

		/// <summary>
		/// Builds one geolocation test alert with a new GUID and passes it to ProcessSystemAlerts
		/// as test JSON. Placeholders are filled with Replace, not string.Format, because the
		/// literal braces in the JSON would break Format.
		/// </summary>
		public void CreateTestGeofenceAlert()
		{
			string stringId = System.Guid.NewGuid().ToString();
			string jsonListGeofenceAlerts = "[{\"stringId\": \"{0}\",\"intId\": \"{1}\",\"type\": \"{2}\",\"title\": \"{3}\",\"text\": \"{4}\",\"lat\": \"{5}\",\"lon\": \"{6}\", \"radius\": \"{7}\" ,\"targeturi\": \"{8}\" }]";

			jsonListGeofenceAlerts = jsonListGeofenceAlerts.Replace("{0}", stringId)
				.Replace("{1}", stringId.GetHashCode().ToString())
				.Replace("{2}", "geolocation")
				.Replace("{3}", "Test alert")
				.Replace("{4}", "Galnora Office")
				.Replace("{5}", "51.5000000")
				.Replace("{6}", "-0.1000000")
				.Replace("{7}", "100")
				.Replace("{8}", "part://Clients.Telnovia.AlertTriggered?alertid=" + stringId);
			ProcessSystemAlerts(null, jsonListGeofenceAlerts);
		}

		/// <summary>
		/// Test JSON adds its alerts to the list and to the alert service without saving them.
		/// Otherwise, it schedules alarms for timed alerts and hands geolocation alerts to the
		/// service, both from the node's Notification.SetAlert tag. A Notification.CancelAlert tag
		/// cancels the alert it names. Then the list is saved. Alerts of any other type are
		/// ignored.
		/// </summary>
		public void ProcessSystemAlerts(INode nodeRoot = null, string testJSON = "")
		{
			if(testJSON != "")
			{
				List<NotificationAlert> listNotificationAlerts = JsonConvert.DeserializeObject<List<NotificationAlert>>(testJSON);
				listNotificationAlerts.ForEach(alert => { 
					this.listNotificationAlerts.Add(alert);

					if (geofencingAlertServiceBinder != null)
					{
						string returnString = serviceConnection.Binder.GetService().AddGeofenceAlert(alert);
					}
                });
			}
			else
			{
				if (nodeRoot.HasTags() && nodeRoot.Tags.ContainsKey("Notification.SetAlert"))
				{
					string jsonListNotificationAlerts = nodeRoot.Tags["Notification.SetAlert"];
					List<NotificationAlert> listNotificationAlerts = JsonConvert.DeserializeObject<List<NotificationAlert>>(jsonListNotificationAlerts);
					listNotificationAlerts.ForEach(alert => {
						if(alert.type == "timed")
						{
							this.listNotificationAlerts.Add(alert);

							int alertID = alert.intId;
							var alarmManager = (global::Android.App.AlarmManager)this.GetSystemService(Context.AlarmService);
							Intent receiverIntent = new Intent(this, typeof(ZenlaLorAlarmReceiver));
							receiverIntent.PutExtra("broadcastRequestCode", alertID);
							PendingIntent alarmIntent = PendingIntent.GetBroadcast(this, alertID, receiverIntent, PendingIntentFlags.UpdateCurrent);
							// The request code and the receiver intent built here are rebuilt the
							// same way when the alert is cancelled, so Cancel matches this alarm.
							alarmManager.Set(AlarmType.RtcWakeup, AlertNotificationService.AlarmTimeInMills(alert.datetime), alarmIntent);
						}
						else if (alert.type == "geolocation")
						{
							this.listNotificationAlerts.Add(alert);

							if (geofencingAlertServiceBinder != null)
							{
								string returnString = serviceConnection.Binder.GetService().AddGeofenceAlert(alert);
							}
						}
					});
				}

				if (nodeRoot.HasTags() && nodeRoot.Tags.ContainsKey("Notification.CancelAlert"))
				{
					// Only the first alert with the given stringId is cancelled.
					NotificationAlert alert = this.listNotificationAlerts.Where(a => a.stringId == nodeRoot.Tags["Notification.CancelAlert"]).FirstOrDefault();
					if(alert != null)
					{
						if (alert.type == "timed")
						{
							int alertID = alert.intId;
							var alarmManager = (global::Android.App.AlarmManager)this.GetSystemService(Context.AlarmService);
							Intent receiverIntent = new Intent(this, typeof(ZenlaLorAlarmReceiver));
							receiverIntent.PutExtra("broadcastRequestCode", alertID);
							PendingIntent alarmIntent = PendingIntent.GetBroadcast(this, alertID, receiverIntent, PendingIntentFlags.UpdateCurrent);
							alarmManager.Cancel(alarmIntent);

							this.listNotificationAlerts.Remove(alert);
						}
						else if (alert.type == "geolocation")
						{
							RemoveGeofenceAlert(alert);
						}
					}
				}

				// Saved whether or not any alert changed.
				Settings.SerializeAlertNotifications(this, this.listNotificationAlerts);

			}

		}

        /// <summary>
        /// Removes the alert from the bound service when the binder is set, then from the list, and
        /// saves the list.
        /// </summary>
        public void RemoveGeofenceAlert(CoreApplication.NotificationAlert alert)
        {
			//geofence responses
			if (geofencingAlertServiceBinder != null)
			{
				string returnString = serviceConnection.Binder.GetService().RemoveGeofenceAlert(alert);
			}

			listNotificationAlerts.Remove(alert);
			Settings.SerializeAlertNotifications(this, listNotificationAlerts);
		}

		/// <summary>
		/// Posts an alarm-style notification with sound, vibration and maximum priority.
		/// BigTextStyle shows the whole text. It uses the static context, so it needs OnCreate to
		/// have run.
		/// </summary>
		public void ShowAlertNotification(int notificationID, string title, string text)
		{
			
			Bitmap icon = BitmapFactory.DecodeResource(Resources, Resource.Drawable.icon);

			Android.Support.V4.App.NotificationCompat.Builder builder = new
				Android.Support.V4.App.NotificationCompat.Builder(context)
				.SetContentTitle(title)
				.SetContentText(text)
				.SetTicker(text)
				.SetSmallIcon(Resource.Drawable.ic_notification_small)
				.SetLargeIcon(icon)
				.SetDefaults((int)NotificationDefaults.Sound | (int)NotificationDefaults.Vibrate)
				.SetPriority((int)NotificationPriority.Max);

			if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
			{
				builder.SetCategory(NotificationCompat.CategoryAlarm);
			}

			builder.SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Alarm));

			//BigTextStyle to show text in a scrollable way within the system notification
			Android.Support.V4.App.NotificationCompat.BigTextStyle bigTextStyle = new Android.Support.V4.App.NotificationCompat.BigTextStyle();
			bigTextStyle.SetBigContentTitle(title);
			bigTextStyle.BigText(text);
			builder.SetStyle(bigTextStyle);

			NotificationManager mNotificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
			// Build the actual notification object.
			if ((int)Build.VERSION.SdkInt >= 26)
			{
				builder.SetChannelId(this.PackageName);
				NotificationChannel channel = new NotificationChannel(this.PackageName, title, NotificationImportance.High);
				mNotificationManager.CreateNotificationChannel(channel);
			}
			mNotificationManager.Notify(notificationID, builder.Build());
		}

		/// <summary>
		/// Applies every client-action tag on nodeRoot in a fixed order: navigation, buckets,
		/// forms, wallet, expiry, ticket update, session and logout, control and form values,
		/// messages, unlock flag and bucket population. Several tags can act in one call. Most
		/// steps cast CurrentActivity, so it must be set. Quotes around tag values are trimmed
		/// where noted.
		/// </summary>
		public void HandleClientActions(INode nodeRoot, bool navBackFromPreviousNode = false, bool calledByActivityOnCreate = false)
		{
			ICoreActivity currentcoreActivity = (ICoreActivity)CurrentActivity;

			// Finishing the current activity here does not stop the tags below, which still run.
			if (nodeRoot.Tags.ContainsKey("ClientAction.Navigate.Back.ToID"))
			{
				NavigateBackToID = nodeRoot.Tags["ClientAction.Navigate.Back.ToID"];
				ReturnToRoot = true;
				CurrentActivity.Finish();
			}

			if (nodeRoot.Tags.ContainsKey("ClientAction.Navigate.Back"))
			{
				// A non-numeric depth throws here and ends this whole method.
				int depth = Convert.ToInt16(nodeRoot.Tags["ClientAction.Navigate.Back"]);
				int ActivityBrowserIDStartPosition;

				if (!navBackFromPreviousNode)
				{
					ActivityBrowserIDStartPosition = 1;
				}
				else
				{
					ActivityBrowserIDStartPosition = 2;
				}

				// With IDs [a,b,c,d] and depth 2, start 1 marks d, then c; start 2, used when
				// coming back from the previous node, marks c, then b. If depth exceeds the ID
				// count, every step is skipped.
				for (int n = ActivityBrowserIDStartPosition; n < depth + ActivityBrowserIDStartPosition; n++)
				{
					if (depth > ActivityBrowserIDs.Count)
						continue;

					try
					{
						string nextRemovedActivityBrowserID = ActivityBrowserIDs[ActivityBrowserIDs.Count - n];
						if (!ActivityBrowserIDsToRemoveFromBackStack.Contains(nextRemovedActivityBrowserID))
						{
							// An index of 0 occurs when n equals the count, so the first ID is
							// never marked.
							if (n < ActivityBrowserIDs.Count) //prevent exception when back to initial node
								ActivityBrowserIDsToRemoveFromBackStack.Add(nextRemovedActivityBrowserID);
						}
					}
					catch
					{

					}
				}
			}

			if (nodeRoot.Tags.ContainsKey("ClientAction.Bucket.Clear"))
			{
				string clearBucketID = nodeRoot.Tags["ClientAction.Bucket.Clear"];
				// Surrounding quotes are trimmed, so "\"b1\"" and "b1" name the same bucket.
				clearBucketID = clearBucketID.TrimStart('"').TrimEnd('"');

				IBucket bucket = Buckets.Where(b => b.ID == clearBucketID).FirstOrDefault();

				if (bucket != null)
				{
					bucket.Items.Clear();
				}
			}

			if (nodeRoot.Tags.ContainsKey("ClientAction.Bucket.RemoveItem"))
			{
				foreach (IBucket bucket in Buckets)
				{
					// Removes matching nodes from every bucket, not only the first.
					bucket.Items.RemoveAll(node => node.ID == nodeRoot.Tags["ClientAction.Bucket.RemoveItem"]);
				}
			}
			if (nodeRoot.Tags.ContainsKey("ClientAction.Forms.ClearCache"))
			{
				string resetform = nodeRoot.Tags["ClientAction.Forms.ClearCache"];
				resetform = resetform.TrimStart('"').TrimEnd('"');
				if (resetform == "1")
				{
					FormValues.Clear();
					FormValuesLocal.Clear();
				}
			}

			if (nodeRoot.Tags.ContainsKey("ClientAction.Wallet.Add"))
			{
				string walletNodeJSON = nodeRoot.Tags["ClientAction.Wallet.Add"];
				// Backslashes are stripped so that escaped quotes in the tag become plain JSON.
				// Line breaks are dropped too.
				walletNodeJSON = walletNodeJSON.Replace("\r", "");
                walletNodeJSON = walletNodeJSON.Replace("\n", "");
				walletNodeJSON = walletNodeJSON.Replace("\\", "");

                JObject walletJSON = JObject.Parse(walletNodeJSON);

				var walletDescriptor = walletJSON["desc"];
				var walletDescStr = walletDescriptor.ToString();
				walletDescStr = walletDescStr.TrimStart('"').TrimEnd('"');

                var walletNodeType = walletJSON["type"];
				var walletNodeTypeStr = walletNodeType.ToString();
				walletNodeTypeStr = walletNodeTypeStr.TrimStart('"').TrimEnd('"');

				SecureWalletItemRepository.AddWalletItem(walletDescStr, walletNodeTypeStr, walletNodeJSON);
			}

			if (nodeRoot.Tags.ContainsKey("ClientAction.Wallet.Remove"))
			{
				string itemToRemove = nodeRoot.Tags["ClientAction.Wallet.Remove"];
				SecureWalletItemRepository.DeleteWalletItem(itemToRemove);
			}

			if (nodeRoot.Tags.ContainsKey("ClientAction.Wallet.Clear"))
			{
				SecureWalletItemRepository.DeleteAllWalletItems();
			}

			if (nodeRoot.Tags.ContainsKey("ClientAction.Nodes.ForceExpiry"))
			{
				string forceExpiryNodeIDs = nodeRoot.Tags["ClientAction.Nodes.ForceExpiry"];
				forceExpiryNodeIDs = forceExpiryNodeIDs.TrimStart('"').TrimEnd('"');
				// IDs are separated by |. For example, "a|b" forces expiry on nodes a and b.
				string[] strforceExpiryNodeIDs = forceExpiryNodeIDs.Split('|');
				foreach (string nodeID in strforceExpiryNodeIDs)
				{
					Base_ActionBarActivity nva = (Base_ActionBarActivity)CurrentActivity;
					((CoreApplication)nva.Application).NodeStore.ForceExpiry(nodeID);
				}
			}

			// Runs only when the activity's OnCreate passed calledByActivityOnCreate or the node
			// also has ClientAction.Tickets.ForceUpdate, and only when the value is "1".
			if (nodeRoot.Tags.ContainsKey("ClientAction.Tickets.Update") &&
			((calledByActivityOnCreate) || (nodeRoot.Tags.ContainsKey("ClientAction.Tickets.ForceUpdate"))))
			{
				string updatetickets = nodeRoot.Tags["ClientAction.Tickets.Update"];
				updatetickets = updatetickets.TrimStart('"').TrimEnd('"');
				if (updatetickets == "1")
				{
					ABS_Browser_Activity nva = (ABS_Browser_Activity)CurrentActivity;
					NodeFactory.FetchAndStoreVouchers(nva, ((CoreApplication)nva.Application).NodeStore, new System.Action(nva.OnTicketDownloadComplete), true);
				}
			}

			if (nodeRoot.Tags.ContainsKey("ClientAction.Tickets.ForceExpiry"))
			{
				string forceExpiryTicketIDs = nodeRoot.Tags["ClientAction.Tickets.ForceExpiry"];
				forceExpiryTicketIDs = forceExpiryTicketIDs.TrimStart('"').TrimEnd('"');
				string[] strforceExpiryTicketIDs = forceExpiryTicketIDs.Split('|');
				foreach (string nodeID in strforceExpiryTicketIDs)
				{
					// IDs that are not stored are skipped.
					Node.Voucher v = (Node.Voucher)NodeStore.NodeWithID(nodeID);
					if (v != null)
					{
						Dictionary<string, string> dictVariables = new Dictionary<string, string>();
						Utilities.ActivateClientTicket(CurrentActivity, v, dictVariables, true);
					}
				}
			}

			if (nodeRoot.Tags.ContainsKey("ClientAction.Session.Reset"))
			{
				// The node's name becomes the message shown after the session action completes.
				ClientActions.SessionDisplayMsg = nodeRoot.Name;
				currentcoreActivity.SessionReset();
			}

			if (nodeRoot.Tags.ContainsKey("ClientAction.Session.ResetVouchers"))
			{
				ClientActions.SessionDisplayMsg = nodeRoot.Name;
				currentcoreActivity.SessionResetVouchers();
			}

			if (nodeRoot.Tags.ContainsKey("ClientAction.Session.ExpireVouchers"))
			{
				ClientActions.SessionDisplayMsg = nodeRoot.Name; // msg to display to user after client action complete
				currentcoreActivity.SessionExpireVouchers(nodeRoot.Tags["ClientAction.Session.ExpireVouchers"]);
			}

			if (nodeRoot.Tags.ContainsKey("ClientAction.Session.Logout"))
			{
				// Clear web token (annon only session) - treat as new user
				Utilities.UpdateRuntimeAuthToken(this, String.Empty);
				// Clears the saved token and header as well as the runtime copy, so the next
				// launch starts without credentials.
				Settings.SaveSetting(this, "AuthToken", string.Empty);
				Settings.SaveSetting(this, "AuthHeader", string.Empty);
			}

			if (nodeRoot.Tags.ContainsKey("ClientAction.Controls.ReEnableControl"))
			{
				// The control ID is recorded, then every form-control fragment in the "list"
				// fragment is redrawn. A non-browser activity or a missing fragment is swallowed.
				ControlsToReEnableByClientAction.Add(nodeRoot.Tags["ClientAction.Controls.ReEnableControl"]);

				//brute force as mulitple view types currently
				try
				{
					ABS_Browser_Activity browserActivity = (ABS_Browser_Activity)CurrentActivity;
					CoreListFragment listfrag = (CoreListFragment)browserActivity.SupportFragmentManager.FindFragmentByTag("list");
					listfrag.listChildNodeDataViews.ForEach(fragment =>
					{
						if (fragment.node.Type.StartsWith("Node.FormControls"))
							fragment.UpdateContent(fragment.node);
					});

				}
				catch { }
			}

			foreach (var tag in nodeRoot.GetAllTags())
			{
				if (tag.Key.StartsWith("ClientAction.Forms.SetValue"))
				{
					var key = tag.Key;
					var lastIndex = key.LastIndexOf('.');
					// The key after the last dot names the form field. For example,
					// ClientAction.Forms.SetValue.email sets FormValues["email"].
					var nodeValueField = key.Substring(lastIndex + 1);
					var nodeValueData = tag.Value;
					FormValues[nodeValueField] = nodeValueData;
				}
			}

			if (nodeRoot.Tags.ContainsKey("ClientAction.View.Refresh"))
			{
				currentcoreActivity.RefreshView();
			}

			if (nodeRoot.Tags.ContainsKey("ClientAction.ShowMessage.Toast"))
			{
				currentcoreActivity.ShowToast(nodeRoot.Tags["ClientAction.ShowMessage.Toast"]);
			}

			if (nodeRoot.Tags.ContainsKey("ClientAction.ShowMessage.Alert"))
			{
				currentcoreActivity.ShowDialog(Localisation.GetStringWithKey("Information"), nodeRoot.Tags["ClientAction.ShowMessage.Alert"], true);
			}

			if (nodeRoot.Tags.ContainsKey("ClientAction.ShowTicketUnlockRequest"))
			{
				// "1" turns the unlock request on; any other value turns it off.
				if (nodeRoot.Tags["ClientAction.ShowTicketUnlockRequest"] == "1")
					ShowSemiAutomatedTicketUnlock = true;
				else
					ShowSemiAutomatedTicketUnlock = false;
			}

			// auto gen nodes using csv values and Node Description Standards
			foreach (var tag in nodeRoot.GetAllTags())
			{
				if (tag.Key.StartsWith("ClientAction.Bucket.Populate"))
				{
					var key = tag.Key;
					var lastIndex = key.LastIndexOf('.');
					var bucketid = key.Substring(lastIndex + 1);
					// The tag holds node JSON. The first parsed node is skipped, and the rest fill
					// the bucket whose ID is the key's last segment.
					var results = NodeFactory.FromJson(tag.Value).ToList();
					Bucket.PopulateBucket(this, bucketid, results.Skip(1).ToList());

				}
			}
		}

		/// <summary>
		/// Clears the activity's session data and every stored node, stores the new nodes, then
		/// logs the user out.
		/// </summary>
		public async void HandleClientAction_Navigate_LogOutUser(ICoreActivity _activity, IEnumerable<INode> _listNodes)
		{
			ABS_Browser_Activity currentActivity = (ABS_Browser_Activity)_activity;
			currentActivity.ResetSessionData();
			currentActivity.NodeStore.DeleteAllNodes(true);
			_activity.NodeStore.Add(_listNodes, false, false, false, true);
			currentActivity.LogOutUser();
		}

		/// <summary>
		/// Acts only when the first node's ClientAction.Navigate.ReplaceRoot tag is "1". It makes
		/// that node the stored BrandContent, replaces all stored nodes with the new ones and then
		/// sets ClientActions.ReplaceRoot.
		/// </summary>
		public async void HandleClientAction_ReplaceRoot(ICoreActivity _activity, IEnumerable<INode> _listNodes)
		{
			INode nodeRoot = _listNodes.First();

			if (nodeRoot.Tags.ContainsKey("ClientAction.Navigate.ReplaceRoot"))
			{
				string strRR = nodeRoot.Tags["ClientAction.Navigate.ReplaceRoot"];
				if (strRR == "1")
				{
					Settings.SaveSetting(Android.App.Application.Context, "BrandContent", nodeRoot.ID);
					_activity.NodeStore.DeleteAllNodes(true);
					await _activity.NodeStore.Add(_listNodes, false, false, false, true);
					ClientActions.ReplaceRoot = true;
				}
			}
		}

		/// <summary>
		/// Flags a return to root with refresh, replaces the stored nodes, sets ReturnToRoot and,
		/// by default, finishes the current activity.
		/// </summary>
		public async void HandleClientAction_ReturnToRootAndRefresh(ICoreActivity _activity, IEnumerable<INode> _listNodes, bool finishCurrentActivity = true)
		{
			ClientActions.ReturnToRootAndRefresh = true;
			_activity.NodeStore.DeleteAllNodes(false);
			await _activity.NodeStore.Add(_listNodes, false, false, false, true);
			ReturnToRoot = true;

			if (finishCurrentActivity)
				CurrentActivity.Finish();
		}

		/// <summary>
		/// Binds the geofencing alert service with AutoCreate. The connection object receives the
		/// binder when the service connects.
		/// </summary>
		public void StartBoundGeolocationAlertService()
		{
			Intent serviceToStart = new Intent(this, typeof(GeofencingAlertService));
			serviceConnection = new GeofencingAlertServiceConnection(this);
			BindService(serviceToStart, serviceConnection, Bind.AutoCreate);
		}
	}
}
