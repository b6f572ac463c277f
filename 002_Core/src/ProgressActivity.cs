/*
 * Shows a transparent, portrait-only screen whose spinner dialog is created and shown in OnCreate,
 * and which acts as a routing step driven by intent extras. A NotificationID extra dismisses that
 * notification. A PartUri extra is passed as a query to NavigationProcessor when the device is
 * connected, and the callback opens ABS_Browser_Activity with the resolved NodeID and finishes
 * this screen; with no connection it shows a toast and finishes. The activity registers itself as
 * the application's CurrentActivity and in its ActivityReferenceTracker, and all progress methods
 * reuse the single dialog in pd on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Core
{
	[Activity(ScreenOrientation = ScreenOrientation.Portrait)]
	public class ProgressActivity : Base_ActionBarActivity, ICoreActivity
	{
		/// <summary>
		/// Created in OnCreate; ShowProgress and HideProgress dereference it, so they can only be
		/// used after OnCreate has run.
		/// </summary>
		private ProgressDialog pd = null;
		public CoreApplication app;
		public NodeStore NodeStore { get { return (Application as CoreApplication).NodeStore; } }
		public IDictionary<string, Bitmap> BitmapCache { get { return null; } }

		bool _activityCreated = false;

		public bool activityCreated
		{
			get
			{
				return _activityCreated;
			}
			set
			{
				_activityCreated = value;
			}
		}

		bool _activityIsPaused = false;
		public bool activityIsPaused
		{
			get
			{
				return _activityIsPaused;
			}
			set
			{
				_activityIsPaused = value;
			}
		}

		public string activityRefTrackingID { get; set; }

		protected override void OnCreate(Bundle bundle)
		{
			app = (CoreApplication)Application;

			// Change theme to base theme
			SetTheme(Resource.Style.AppBaseTheme);

			// The theme is set before base.OnCreate so it applies when the window is built.
			base.OnCreate(bundle);
			app = (CoreApplication)Application;
			// OnResume repeats this so the application points back here when the screen returns to
			// the foreground.
			app.CurrentActivity = this;
			pd = new ProgressDialog(this);
			pd.SetMessage(app.Localisation.GetStringWithKey("PleaseWait"));
			// Back cancels the dialog but touches outside it do not; a cancel runs
			// ProgressDialogCancel, which finishes this activity.
			pd.SetCancelable(true);
			pd.SetCanceledOnTouchOutside(false);
			pd.SetOnCancelListener(new ProgressDialogCancel(this, this));
			pd.Show();

			GetMetrics();
			//Set the window to have a transparent theme
			Window b = Window;
			b.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

			SetContentView(Resource.Layout.activity_progress);
			// The flag keeps this instance from being added to the tracker twice; it is set just
			// below.
			if (!activityCreated)
				app.ActivityReferenceTracker.Add(this);

			activityCreated = true;
			// OnDestroy finds this entry by this fixed ID through SingleOrDefault, which throws if
			// two tracked entries share it; the catch there swallows that.
			activityRefTrackingID = "pd";

			// If given a intent that tells to mark a notification as dismissed - do so
			var strNotifID = Intent.GetStringExtra("NotificationID");
			if (!string.IsNullOrEmpty(strNotifID))
			{
				// int.Parse throws FormatException if the extra is not an integer, so it must hold
				// the numeric notification ID.
				int notifId = int.Parse(strNotifID);
				var notificationManager = (NotificationManager)GetSystemService(Service.NotificationService);
				// dismiss the notification
				notificationManager.Cancel(notifId);
			}

			// Hand NodeID to NavProc, and use result to build intent for NodeID
			var strPartUri = Intent.GetStringExtra("PartUri");
			if (!string.IsNullOrEmpty(strPartUri))
			{
				// check if there is network connection
				if (Utilities.DeviceIsConnected(this) == Utilities.DeviceConnectionStatus.Connected)
				{
					// InitType "Query" with the part URI as the Query value asks the navigation
					// processor to resolve a node ID from the URI.
					var bootstrap = new System.Collections.Generic.Dictionary<string, string>();
					bootstrap.Add("InitType", "Query");
					bootstrap.Add("Query", strPartUri);

					NavigationProcessor.GetNodeIDForNavAction(bootstrap, this, (strNodeID) =>
					{
						// Starting the browser is posted to the UI thread so it works whichever
						// thread calls back.
						RunOnUiThread(() =>
						{
							var result = new Intent();

							result.SetClass(this, typeof(ABS_Browser_Activity));
							result.PutExtra("NodeID", strNodeID);

							// NewTask lets the browser start in its own task rather than on top of
							// this transient screen.
							result.AddFlags(ActivityFlags.NewTask);
							StartActivity(result);
						});

						// Finish is called right after posting the start, so this screen closes
						// once navigation has been handed off.
						this.Finish();
					});
				}
				else
				{
					// show network not connected
					ShowToast(app.Localisation.GetStringWithKey("NetworkNotConnected"));
					this.Finish();
				}
			}

		}

		protected override void OnStop()
		{
			base.OnStop();
		}

		/// <summary>
		/// Creates and displays a simple dialog.
		/// </summary>
		/// <param name="title">Title.</param>
		/// <param name="msg">Message.</param>
		/// <param name="finish">If set to <c>true</c> finish.</param>
		public void ShowDialog(string title, string msg, bool finish = false)
		{
			// No dialog is built once the activity is finishing, since it would have no live
			// window to attach to.
			if (!IsFinishing)
			{
				RunOnUiThread(() =>
				{
					var builder = new Android.Support.V7.App.AlertDialog.Builder(this);
					builder.SetTitle(title);
					builder.SetMessage(msg);
					builder.SetNeutralButton(app.Localisation.GetStringWithKey("OK"), (sender, e) =>
					{
						((Dialog)sender).Dismiss();
						// With finish set, the OK button closes both the dialog and this activity.
						if (finish)
						{
							Finish();
						}
					});
					builder.Show();
				});
			}
		}

		public void ShowToast(string msg)
		{
			RunOnUiThread(() =>
			{
					var t = Toast.MakeText(this, msg, ToastLength.Long);
					t.Show();
				});
		}

		public void ShowProgress(string Message)
		{
			// Uses the localised "PleaseWait" text as the title argument.
			ShowProgress(Message, app.Localisation.GetStringWithKey("PleaseWait"));
		}

		public void ShowProgress(string Message, bool IsCancelable)
		{
			ShowProgress(Message, app.Localisation.GetStringWithKey("PleaseWait"), IsCancelable);
		}

		public void ShowProgress(string Message, string Title)
		{
			RunOnUiThread(() =>
			{
					// The one dialog from OnCreate is reconfigured as an indeterminate spinner and
					// shown again; its cancel settings stay as they were.
					pd.SetMessage(Message);
					pd.Indeterminate = true;
					pd.SetProgressStyle(ProgressDialogStyle.Spinner);
					pd.Show();
				});
		}

		public void ShowProgress(string Message, string Title, bool IsCancelable)
		{
			RunOnUiThread(() =>
			{
					pd.SetMessage(Message);
					pd.Indeterminate = true;
					pd.SetProgressStyle(ProgressDialogStyle.Spinner);
					// Back and outside-touch cancelling both follow IsCancelable here, unlike
					// OnCreate, where outside touches never cancel.
					pd.SetCancelable(IsCancelable);
					pd.SetCanceledOnTouchOutside(IsCancelable);
					pd.Show();
				});
		}

		public void HideProgress()
		{
			RunOnUiThread(() =>
			{
					// Hide keeps the dialog object so a later ShowProgress can show it again.
					pd.Hide();
				});
		}

		public void SessionReset()
		{
		}

		public void ShowSessionReset(bool emptySessionResetDisplayMsg)
		{
			// The message is read before the UI work is posted, so clearing it below cannot empty
			// the text shown.
			var strDisplaySessionResetMsg = app.ClientActions.SessionDisplayMsg;
			RunOnUiThread(() =>
			{
					var builder = new Android.Support.V7.App.AlertDialog.Builder(this);
					builder.SetTitle(this.app.Localisation.GetStringWithKey("Sorry"));
					builder.SetMessage(strDisplaySessionResetMsg);
					builder.Show();
				});
			// Clearing the message stops OnResume from showing the same dialog again.
			if (emptySessionResetDisplayMsg)
				app.ClientActions.SessionDisplayMsg = string.Empty;
		}

		public void SessionResetVouchers()
		{

		}

		public void SessionExpireVouchers(string voucherIDs)
		{
		}

		public void ShowBlockingDialog(string msg)
		{
		}

		public void HideBlockingDialog()
		{
		}

		public void ShowBlockWarningDialog(string msg)
		{
		}

		public void RefreshView()
		{
		}

		protected override void OnSaveInstanceState(Bundle savedInstanceState)
		{
			base.OnSaveInstanceState(savedInstanceState);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			try
			{
				if (!app.AppIsExitting)
				{
					// An entry is removed only while the app is not exiting and more than one
					// activity is tracked, so the last tracked entry stays.
					if (app.ActivityReferenceTracker.Count > 1)
					{
						ICoreActivity actRefToRemove = app.ActivityReferenceTracker.SingleOrDefault(a => a.activityRefTrackingID == this.activityRefTrackingID);
						if (actRefToRemove != null)
						{
							app.ActivityReferenceTracker.Remove(actRefToRemove);
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		protected override void OnResume()
		{
			base.OnResume();
			app.CurrentActivity = this;
			// Any pending session message is shown on every return to this screen.
			if (!string.IsNullOrEmpty(app.ClientActions.SessionDisplayMsg))
			{
				ShowSessionReset(true);
			}
		}

		protected override void OnPause()
		{
			base.OnPause();
		}

		public void FinishActivity()
		{
			Finish();
		}

		/// <summary>
		/// Pixel sizes are divided by density to get dp; for example, 1080 x 1920 px at density 3.0
		/// gives 360 x 640 dp.
		/// </summary>
		public void GetMetrics()
		{
			Display display = WindowManager.DefaultDisplay;
			DisplayMetrics dm = new DisplayMetrics();
			display.GetMetrics(dm);

			activityDensity = Resources.DisplayMetrics.Density;
			activityHeightDp = dm.HeightPixels / activityDensity;
			activityWidthDp = dm.WidthPixels / activityDensity;
			activityWidthPx = dm.WidthPixels;
		}

		/// <summary>
		/// Explicit interface implementation forwards to the Android resource lookup.
		/// </summary>
		string ICoreActivity.GetString(int ResId) => base.GetString(ResId);

		/// <summary>
		/// Derives from Java.Lang.Object so Android can call it as a listener; a cancel finishes
		/// the activity passed in.
		/// </summary>
		public class ProgressDialogCancel : Java.Lang.Object, IDialogInterfaceOnCancelListener
		{
			private Context _context;
			private readonly Activity _activity;

			public ProgressDialogCancel(Context context, Activity activity)
			{
				_context = context;
				_activity = activity;
			}

			public void OnCancel(IDialogInterface dialog)
			{
				_activity.Finish();
			}
		}
	}
}
