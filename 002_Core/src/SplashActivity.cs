using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;

namespace Core
{
	/// <summary>
	/// The launcher. It waits for the app to finish starting (config, script engine,
	/// capabilities), asks for the storage and phone permissions the app needs, checks in, fetches
	/// the languages and the brand's content (or, when the config asks for a server login at
	/// launch, the login form first), then opens the brand's root in ABS_Browser_Activity and
	/// finishes. A push message opens it with a VIEW intent whose data is the URL to show: that is
	/// shown over the root, or over the app's screens when it runs already.
	/// </summary>
	[Activity(MainLauncher = true, Theme = "@style/Theme.Splash", ScreenOrientation = ScreenOrientation.Portrait)]
	[IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault })]
	public class SplashActivity : Base_ActionBarActivity, ICoreActivity
	{
		CoreApplication app;

		/// <summary>How long to wait for the app's own start before going on without it.</summary>
		const int AppStartTimeoutMs = 30000;

		string launchUrl = string.Empty;
		bool launchStarted = false;
		bool rootOpened = false;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			app = (CoreApplication)Application;
			app.CurrentActivity = this;

			SetContentView(Resource.Layout.base_activity);
			GetMetrics();

			activityRefTrackingID = "SplashActivity";
			if (!activityCreated) app.ActivityReferenceTracker.Add(this);
			activityCreated = true;

			if (Intent.Action == Intent.ActionView && Intent.Data != null)
			{
				launchUrl = Intent.Data.ToString();
				// The app runs already: the pushed page opens over its screens.
				if (app.ActivityReferenceTracker.Any(a => a != this))
				{
					OpenLaunchUrl();
					Finish();
					return;
				}
			}

			WaitForAppThenLaunch();
		}

		protected override void OnResume()
		{
			app.CurrentActivity = this;
			base.OnResume();
		}

		/// <summary>
		/// CoreApplication.OnCreate reads the config and sets up the script engine and the
		/// capabilities after it returns; the capabilities come last.
		/// </summary>
		async void WaitForAppThenLaunch()
		{
			int waited = 0;
			while ((app.jsEngine == null || string.IsNullOrEmpty(app.SupportedCapabilities)) && waited < AppStartTimeoutMs)
			{
				await Task.Delay(50);
				waited += 50;
			}
			CheckPermissionsAndLaunch();
		}

		/// <summary>
		/// Storage (when the config enforces it), then the phone state (the device ID comes from
		/// it): each one missing is asked for, and the launch goes on from its answer.
		/// </summary>
		void CheckPermissionsAndLaunch()
		{
			if (IsFinishing) return;

			if (app.EnforceStoragePermission && ContextCompat.CheckSelfPermission(this, Manifest.Permission.WriteExternalStorage) != Permission.Granted)
			{
				RequestStoragePermission();
				return;
			}

			if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.ReadPhoneState) != Permission.Granted)
			{
				RequestReadPhoneStatePermission();
				return;
			}

			Launch();
		}

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
		{
			// The base handles refusals (asks again, then closes the app).
			base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

			if ((requestCode == RequestStorageId || requestCode == RequestPhoneState) && grantResults.Length > 0 && grantResults[0] == Permission.Granted)
			{
				CheckPermissionsAndLaunch();
			}
		}

		void Launch()
		{
			if (launchStarted) return;
			launchStarted = true;

			Communications.CheckInAsync(this, true, false);

			if (Utilities.DeviceIsConnected(this) != Utilities.DeviceConnectionStatus.Connected)
			{
				OpenCachedRootOrFail();
				return;
			}

			ShowProgress(app.Localisation.GetStringWithKey("LoadingServices"));

			Communications.GetAvailableLanguages(this, (count) =>
			{
				app.LanguageSupport = count > 0;
			}, (error) =>
			{
				Utilities.ConsoleLog("Languages not available: " + error);
			});

			if (app.RequireServerLoginAtLaunch)
			{
				Communications.GetBrandContentWithServerLogin(() => RunOnUiThread(OpenServerLaunchLogin), () => RunOnUiThread(FetchBrandContent), app.PackageName);
			}
			else
			{
				FetchBrandContent();
			}
		}

		void FetchBrandContent()
		{
			Communications.GetBrandContent(() => RunOnUiThread(() => OpenRoot(app.BrandContent)), () => RunOnUiThread(OpenCachedRootOrFail), app.PackageName, app, this);
		}

		/// <summary>
		/// The brand's content needs a signed-in user: the server's login form opens, and the
		/// login (GoogleSignInActivity) opens the root and closes this screen afterwards.
		/// </summary>
		void OpenServerLaunchLogin()
		{
			app.ServerLaunchLogin = true;
			if (app.ServerLaunchLoginActivityTracker == null) app.ServerLaunchLoginActivityTracker = new List<ICoreActivity>();
			if (!app.ServerLaunchLoginActivityTracker.Contains(this))
			{
				app.ServerLaunchLoginActivityTracker.Add(this);
			}

			var dictParams = new Dictionary<string, string> { { "InitType", "ServerLogin" }, { "HideProgress", "" } };
			NavigationProcessor.GetNodeIDForNavAction(dictParams, this, (strNodeID) =>
			{
				RunOnUiThread(() =>
				{
					HideProgress();
					OpenBrowserActivity(strNodeID);
				});
			});
		}

		/// <summary>No network or no answer: the content kept from the last run, if any.</summary>
		void OpenCachedRootOrFail()
		{
			string brandContent = app.BrandContent;
			if (!string.IsNullOrEmpty(brandContent) && app.NodeStore.NodeWithID(brandContent) != null)
			{
				ShowToast(app.Localisation.GetStringWithKey("UnableToContactServer"));
				OpenRoot(brandContent);
				return;
			}

			HideProgress();
			launchStarted = false;
			RunOnUiThread(() =>
			{
				var builder = new Android.Support.V7.App.AlertDialog.Builder(this);
				builder.SetTitle(app.Localisation.GetStringWithKey("Sorry"));
				builder.SetMessage(app.Localisation.GetStringWithKey(Utilities.DeviceIsConnected(this) == Utilities.DeviceConnectionStatus.Connected ? "UnableToContactServer" : "NetworkNotConnected"));
				builder.SetCancelable(false);
				builder.SetPositiveButton(app.Localisation.GetStringWithKey("OK"), (sender, e) =>
				{
					((Dialog)sender).Dismiss();
					Launch();
				});
				builder.SetNegativeButton(app.Localisation.GetStringWithKey("Close"), (sender, e) =>
				{
					((Dialog)sender).Dismiss();
					Finish();
				});
				builder.Show();
			});
		}

		/// <summary>
		/// Opens the brand's root (and the pushed URL over it), then leaves. A login screen comes
		/// first when the config wants the user signed in at launch.
		/// </summary>
		void OpenRoot(string nodeID)
		{
			if (rootOpened || IsFinishing) return;
			rootOpened = true;
			HideProgress();

			if (app.RequireLoginAtLaunch && string.IsNullOrEmpty(app.RuntimeAuthHeader))
			{
				Intent loginIntent = new Intent();
				loginIntent.SetClass(this, typeof(ABS_Login_Activity));
				StartActivity(loginIntent);
				Finish();
				return;
			}

			Intent intent = new Intent();
			intent.SetClass(this, typeof(ABS_Browser_Activity));
			intent.PutExtra("NodeID", nodeID);
			intent.PutExtra("IsRoot", true);
			StartActivity(intent);

			OpenLaunchUrl();
			Finish();
		}

		/// <summary>
		/// A pushed "part://" or "internal://part" URL is left for the root to open when it
		/// resumes; any other URL opens now, over the root.
		/// </summary>
		void OpenLaunchUrl()
		{
			if (string.IsNullOrEmpty(launchUrl)) return;

			if (launchUrl.StartsWith("part://", StringComparison.OrdinalIgnoreCase))
			{
				app.PendingInternalAction = "internal://part." + launchUrl.Substring("part://".Length);
			}
			else if (launchUrl.StartsWith("internal://part", StringComparison.OrdinalIgnoreCase))
			{
				app.PendingInternalAction = launchUrl;
			}
			else
			{
				NavigationProcessor.NavigateToUri(launchUrl, null, this);
			}
			launchUrl = string.Empty;
		}

		/// <summary>
		/// The launch check-in's answer ended the session: form values and the sign-in go now; its
		/// message stays for the root, which shows it when it opens (this screen closes first).
		/// </summary>
		public new void SessionReset()
		{
			app.FormValues.Clear();
			Utilities.UpdateRuntimeAuthToken(app, string.Empty);
			Settings.SaveSetting(this, "AuthToken", string.Empty);
			Settings.SaveSetting(this, "AuthHeader", string.Empty);
		}

		/// <summary>The launch check-in's answer took the tickets away: they go; the root tells why.</summary>
		public new void SessionResetVouchers()
		{
			app.NodeStore.DeleteAllTickets();
		}

		/// <summary>
		/// The launch check-in's warning and block come here while this screen is the current one:
		/// they show here, and on the screen that has taken its place once it is gone.
		/// </summary>
		public new void ShowBlockWarningDialog(string msg) { RunOnUiThread(() => ShowCheckInDialog(msg, false)); }

		public new void ShowBlockingDialog(string msg) { RunOnUiThread(() => ShowCheckInDialog(msg, true)); }

		readonly List<Tuple<string, bool>> checkInDialogs = new List<Tuple<string, bool>>();

		void ShowCheckInDialog(string msg, bool block)
		{
			var shown = app.CurrentActivity as ICoreActivity;
			if (shown == this)
			{
				checkInDialogs.Add(Tuple.Create(msg, block));
				if (block) base.ShowBlockingDialog(msg); else base.ShowBlockWarningDialog(msg);
			}
			else if (block) shown?.ShowBlockingDialog(msg);
			else shown?.ShowBlockWarningDialog(msg);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (app.CurrentActivity != this) checkInDialogs.ForEach(d => ShowCheckInDialog(d.Item1, d.Item2));
			try
			{
				ICoreActivity tracked = app.ActivityReferenceTracker.FirstOrDefault(a => a.activityRefTrackingID == activityRefTrackingID);
				if (tracked != null) app.ActivityReferenceTracker.Remove(tracked);
			}
			catch
			{
			}
		}
	}
}
