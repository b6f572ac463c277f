/*
 * Shows a clustered geotag map for the node whose ID arrives in the "nodeID" extra. OnCreate
 * applies the theme, marks the window secure, styles the toolbar from the parent node's tags and
 * adds the map fragment on a fresh start. The activity implements ICoreActivity and registers
 * itself as app.CurrentActivity in OnCreate and OnResume, so application code can reach its
 * dialogs, toasts and progress overlay. Several interface members do nothing here. On destroy, it
 * removes its own entry from app.ActivityReferenceTracker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Core;

namespace Core
{
	[Activity(
		Label = "Core",
		ScreenOrientation = ScreenOrientation.Portrait
	)]
	public class MapActivity_Clustering : Base_ActionBarActivity, ICoreActivity
	{
		public CoreApplication app;
		public Android.Support.V7.Widget.Toolbar toolbar;

		/// <summary>
		/// Looks up the store on the application at each access rather than keeping a copy.
		/// </summary>
		public NodeStore NodeStore => ((Core.CoreApplication)this.Application).NodeStore;
		/// <summary>
		/// Always null; this activity keeps no bitmap cache.
		/// </summary>
		public IDictionary<string, Bitmap> BitmapCache => null;


		/// <summary>
		/// These are filled by GetMetrics during OnCreate.
		/// </summary>
		public float activityWidthPx { get; set; }
		public float activityDensity { get; set; }
		public float activityWidthDp { get; set; }
		public float activityHeightDp { get; set; }
		public string activityRefTrackingID { get; set; }
		public bool activityCreated { get { return _activityCreated; } set { _activityCreated = value;} }
		private bool _activityCreated = false;
		public bool activityIsPaused { get { return _activityIsPaused;} set { _activityIsPaused=value;} }
		private bool _activityIsPaused = false;


		// ##################################################################################################################################


		protected override void OnCreate ( Bundle bundle )
		{
			// app must be set before SelectTheme reads it, and the theme must be applied before
			// base.OnCreate and SetContentView so the views are inflated with it.
			app = (CoreApplication)this.Application;
			SelectTheme();

			base.OnCreate( bundle );

			if (Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Honeycomb)
			{
				// The secure flag keeps the window out of screenshots and shows it blank in the
				// recent-apps list.
				this.Window.AddFlags(WindowManagerFlags.Secure);
			}

			app = (CoreApplication)this.Application;
			// Makes this activity the target of application-level UI calls such as ShowDialog and
			// ShowProgress.
			app.CurrentActivity = this;

			GetMetrics();

			// Only the Dark and Light themes select a layout; the toolbar, title and map frame are
			// looked up in whichever one was set.
			if ( app.DefaultTheme == CoreApplication.StyleTheme.Dark )
			this.SetContentView( Resource.Layout.browser_activity_map_dark );
			else
			if ( app.DefaultTheme == CoreApplication.StyleTheme.Light )
			this.SetContentView( Resource.Layout.browser_activity_map_light );

			toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
			TextView toolbarTitle = FindViewById<Android.Widget.TextView>(Resource.Id.map_title);
			SetSupportActionBar(toolbar);
			// OnDestroy matches this ID against the entries in app.ActivityReferenceTracker.
			activityRefTrackingID = "activitymap";

			// A missing or unknown nodeID leaves nothing to show, so the screen is closed.
			string nodeID = this.Intent.GetStringExtra( "nodeID" );
			INode n = this.NodeStore.NodeWithID( nodeID );
			if (n == null)
			{
				// Finish alone would not stop OnCreate, so the return keeps the rest from running
				// with a null node.
				this.Finish();
				return;
			}

			// Header styling comes from tags on the parent node. An exception here stops the
			// remaining styling but not the activity.
			try
			{
				// Our navigation hamburger button, along with the side panel, can be exposed via the parent node of the selected node.
				INode parent = app.NodeStore.NodeWithID(n.ParentID);
				if (parent != null && parent.HasTags())
				{
					// ParseColor expects a value such as "#RRGGBB" or "#AARRGGBB" and throws on
					// anything it cannot read.
					if (parent.Tags.ContainsKey("Style.Header.BackgroundColor"))
						toolbar.SetBackgroundColor(Android.Graphics.Color.ParseColor(parent.Tags["Style.Header.BackgroundColor"]));
					if (parent.Tags.ContainsKey("Style.Header.FontName"))
						try
					{
						// The tag holds the font name without its extension; ".ttf" is appended
						// here.
						Typeface tFace = app.GetTypeFace(this, parent.Tags["Style.Header.FontName"] + ".ttf");
						if (tFace != null)
							toolbarTitle.SetTypeface(tFace, TypefaceStyle.Normal);
					}
					catch
					{
					}
					if (parent.Tags.ContainsKey("Style.Header.BackgroundImage"))
					{
						// The background image loads without being awaited, while the title is
						// cleared and the app icon is set as the logo straight away.
						Task t = new Task(async () =>
						{
							await BrowserViewHelper.GetActionBarBackgroundImage(this, parent.Tags["Style.Header.BackgroundImage"]);
						});
						t.Start();
						SupportActionBar.Title = string.Empty;
						Drawable drawable = this.Resources.GetDrawable(Resource.Drawable.app_icon);
						SupportActionBar.SetLogo(drawable);
					}
					if (parent.Tags.ContainsKey("Style.Header.FontSize"))
						toolbarTitle.SetTextSize(ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(parent.Tags["Style.Header.FontSize"]));
					if (parent.Tags.ContainsKey("Style.Header.ForegroundColor"))
						toolbarTitle.SetTextColor(Android.Graphics.Color.ParseColor(parent.Tags["Style.Header.ForegroundColor"]));
				}
			}
			catch
			{
				// no header
			}

			// The custom title view shows the node name, and the action bar's own title is blanked
			// below so the name is not shown twice.
			toolbarTitle.Text = n.Name;
			toolbarTitle.Visibility = ViewStates.Visible;

			SupportActionBar.Title = "";
			SupportActionBar.SetHomeButtonEnabled(true);
			SupportActionBar.SetDisplayHomeAsUpEnabled(true);
			toolbar.SetTitleTextColor((int)Color.White);

			FrameLayout mapLyt = FindViewById<FrameLayout>(Resource.Id.mapFrame);
			// The map fragment is added in code only on a fresh start. On a recreate the fragment
			// manager restores the existing copy.
			if (bundle == null)
			{
				Browser_GeoTagMap_Fragment_Clustering f1 = Browser_GeoTagMap_Fragment_Clustering.newInstance(n, "activitymapfragment", 0);

				var ft = this.SupportFragmentManager.BeginTransaction();
				// The fragment is tagged with its own tagName, so it can be found again by that
				// tag.
				ft.Add(mapLyt.Id, f1, f1.tagName);
				ft.Commit();
			}
		}


		// ##################################################################################################################################


		public void SelectTheme()
		{
			// The Light-with-dark-action-bar pair is checked first, because the plain Light branch
			// would otherwise catch it. Any other combination leaves the manifest theme in place.
			if (app.DefaultTheme == CoreApplication.StyleTheme.Light && app.DefaultActionBarTheme == CoreApplication.StyleTheme.Dark)
				this.SetTheme(Resource.Style.CoreTheme_Light_ActionBar_Dark);
			else if (app.DefaultTheme == CoreApplication.StyleTheme.Dark)
				this.SetTheme(Resource.Style.CoreTheme_Dark);
			else if (app.DefaultTheme == CoreApplication.StyleTheme.Light)
				this.SetTheme(Resource.Style.CoreTheme_Light);
		}


		// ##################################################################################################################################


		public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
		{
			// The up button closes the screen; the item is still passed on to the base handler.
			if (item.ItemId == Android.Resource.Id.Home)	// up button was selected
			{
				this.Finish();
			}
			return base.OnOptionsItemSelected(item);
		}


		// ##################################################################################################################################


		protected override void OnStop()
		{
			base.OnStop();	// must belast!
		}


		// ##################################################################################################################################


		public void ShowDialog(string title, string msg, bool finish = false)
		{
			// Skipped while finishing, since a dialog cannot be shown on a closing window.
			if (!this.IsFinishing)
			{
				// Posted to the UI thread so callers on background threads can use it.
				RunOnUiThread(() =>
					{
						Android.Support.V7.App.AlertDialog.Builder alert = new Android.Support.V7.App.AlertDialog.Builder(this);
						alert.SetTitle(title);
						alert.SetMessage(msg);
						alert.SetNeutralButton(app.Localisation.GetStringWithKey("OK"), (sender, e) =>
							{
								((Android.Support.V7.App.AlertDialog)sender).Dismiss();
								// When finish is true, the activity closes once OK is tapped.
								if (finish)
								{
									this.Finish();
								}
							});
						alert.Show();
					});
			}
		}


		// ##################################################################################################################################


		public void ShowToast(string msg)
		{
			RunOnUiThread(() =>
				{
					Android.Widget.Toast.MakeText(this, msg, ToastLength.Long).Show();
				});
		}


		// ##################################################################################################################################


		public void ShowProgress(string Message)
		{
			// Each progress overload ends in ShowProgress(string, string), with the localized
			// "PleaseWait" text as the default title.
			ShowProgress(Message, app.Localisation.GetStringWithKey("PleaseWait"));
		}


		// #######################################################


		public void ShowProgress(string Message, bool IsCancelable)
		{
			ShowProgress(Message, app.Localisation.GetStringWithKey("PleaseWait"), IsCancelable);
		}


		// #######################################################


		public void ShowProgress(string Message, string Title)
		{
			RunOnUiThread(() =>
				{
					if (!this.IsFinishing)
					{
						FrameLayout frameProgress_FL = (FrameLayout)this.FindViewById(Resource.Id.frameProgress_FL);
						TextView txtToast_TXT = (TextView)this.FindViewById(Resource.Id.txtToast_TXT);

						if (frameProgress_FL != null && txtToast_TXT != null)
						{
							// A null or empty message keeps whatever text and visibility the label
							// already had.
							if (Message != null && Message.Length > 0)
							{
								txtToast_TXT.Text = Message;
								txtToast_TXT.Visibility = ViewStates.Visible;
							}

							// The overlay frame is shown even when no message is given.
							frameProgress_FL.Visibility = ViewStates.Visible;
						}
					}
				});
		}


		// #######################################################


		public void ShowProgress(string Message, string Title, bool IsCancelable)
		{
			ShowProgress(Message, Title);
		}


		// #######################################################


		public void HideProgress()
		{
			RunOnUiThread(() =>
				{
					if (!this.IsFinishing)
					{
						FrameLayout frameProgress_FL = (FrameLayout)this.FindViewById(Resource.Id.frameProgress_FL);
						TextView txtToast_TXT = (TextView)this.FindViewById(Resource.Id.txtToast_TXT);

						if (frameProgress_FL != null && txtToast_TXT != null)
						{
							// Both the label and the frame are hidden, so a later ShowProgress
							// without a message shows the frame alone.
							txtToast_TXT.Visibility = ViewStates.Gone;
							frameProgress_FL.Visibility = ViewStates.Gone;
						}
					}
				});
		}


		// ##################################################################################################################################


		public void SessionReset()
		{
			
		}

		public void ShowSessionReset(bool emptySessionResetDisplayMsg)
		{
			// The message is read before the dialog is posted, so clearing it below does not empty
			// the dialog.
			string msg = app.ClientActions.SessionDisplayMsg;

			RunOnUiThread(() =>
				{
					Android.Support.V7.App.AlertDialog.Builder alert = new Android.Support.V7.App.AlertDialog.Builder(this);
					alert.SetTitle(app.Localisation.GetStringWithKey("Sorry"));
					alert.SetMessage(msg);
					alert.Show();
				});

			// Clearing the message stops OnResume from showing it again.
			if (emptySessionResetDisplayMsg)
				app.ClientActions.SessionDisplayMsg = string.Empty;
			
		}


		// ##################################################################################################################################


		public void SessionResetVouchers()
		{
			// Not required for this activity type	
		}

		public void SessionExpireVouchers(string voucherIDs)
		{
			// Not required for this activity type	
		}


		// ##################################################################################################################################


		public void ShowBlockingDialog(string msg)
		{
			// Not required for this activity type
		}


		public void HideBlockingDialog()
		{
			// Not required for this activity type
		}


		// ##################################################################################################################################


		public void ShowBlockWarningDialog(string msg)
		{
			// Not required for this activity type
		}


		// ##################################################################################################################################


		public void RefreshView()
		{
			// Not required for this activity type
		}


		// ##################################################################################################################################


		protected override void OnSaveInstanceState(Bundle savedInstanceState)
		{
			base.OnSaveInstanceState(savedInstanceState);
		}


		//######################################################################


		protected override void OnDestroy()
		{
			base.OnDestroy();

			try
			{
				// If the app if exitting then shortly all the activities will be destroyed so its pointless to do this manipulation
				if (!app.AppIsExitting)
				{
					// We don't want to remove the last registered entry, as this is the wallet/base list screen. All entries untill this need to be removed (e.g clicked on a card)
					// Note:  Using a List so that the order is preserved
					if (app.ActivityReferenceTracker.Count > 1)
					{
						// SingleOrDefault throws if more than one tracked activity shares this ID;
						// the catch below absorbs that.
						ICoreActivity ica = app.ActivityReferenceTracker.SingleOrDefault(a => a.activityRefTrackingID == this.activityRefTrackingID);
						if (ica != null)
						{
							app.ActivityReferenceTracker.Remove(ica);
						}
					}
				}
			}
			catch (Exception ex)
			{

			}
		}

		//######################################################################


		protected override void OnResume()
		{
			base.OnResume();

			// Another activity may have taken CurrentActivity while this one was in the
			// background, so this activity claims it again on resume.
			app.CurrentActivity = this;

			// Display message and reset task
			if (!String.IsNullOrEmpty(app.ClientActions.SessionDisplayMsg))
			{
				// Passing true clears the message after it is shown, so it appears only once.
				ShowSessionReset(true);
			}
		}


		//######################################################################


		protected override void OnPause()
		{
			base.OnPause();

			// The overlay is hidden on pause so it is not still showing when the activity returns.
			HideProgress();

		}


        //######################################################################


        public void FinishActivity()
        {
            this.Finish();
        }
	

		// ##################################################################################################################################


		public void GetMetrics()
		{
			var window = this.WindowManager;
			var display = window.DefaultDisplay;
			var displayMetrics = new DisplayMetrics();
			display.GetMetrics(displayMetrics);

			activityDensity = Resources.DisplayMetrics.Density;
			// Pixels are divided by the density to get dp; for example, 1080 px wide at density
			// 3.0 gives 360 dp.
			activityHeightDp = displayMetrics.HeightPixels / activityDensity;
			activityWidthDp = displayMetrics.WidthPixels / activityDensity;

			// The width is also kept in raw pixels.
			activityWidthPx = displayMetrics.WidthPixels;
		}


		// ##################################################################################################################################


		string ICoreActivity.GetString(int ResId) => base.GetString(ResId);


	}
}
