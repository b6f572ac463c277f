/*
 * Runs the portrait login screen: it themes itself from application settings, blocks screenshots,
 * and hosts two action bar tabs that swap a login fragment and a signup fragment into one
 * placeholder. It registers itself with the application's activity tracker and as the
 * application's current activity. On resume it shows any pending session message held by the
 * application's client actions. Progress appears as an overlay view inside the layout rather than
 * as a dialog. The dialog, toast and progress methods post their work to the UI thread, so other
 * threads may call them. Several interface members do nothing here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Content.PM;
using Android.Support.V7.App;
using Android.Support.V4.App;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Content;


namespace Core
{
    [Activity(Label = "Volt Hub", ScreenOrientation = ScreenOrientation.Portrait)]
	internal class ABS_Login_Activity : Base_ActionBarActivity, Android.Support.V7.App.ActionBar.ITabListener, ICoreActivity
	{
		CoreLoginFragment loginFragment;
        CoreSignupFragment signupFragment;

		public CoreApplication app;

        /// <summary>
        /// Indexed by tab position: entry 0 is the login fragment and entry 1 the signup fragment,
        /// matching the order the tabs are added in OnCreate.
        /// </summary>
        Android.Support.V4.App.Fragment[] fragments;

        public NodeStore NodeStore
        {
            get { return ((CoreApplication)base.Application).NodeStore; }
        }

        /// <summary>
        /// Returns null; this activity supplies no bitmap cache to callers.
        /// </summary>
        public IDictionary<string, Bitmap> BitmapCache
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Set at the end of the first OnCreate so the activity tracker receives this instance only
        /// once.
        /// </summary>
        bool _activityCreated = false;
		public bool activityCreated
		{
			get { return _activityCreated; }
			set { _activityCreated = value; }
		}

		bool _activityIsPaused = false;
		public bool activityIsPaused
		{
			get { return _activityIsPaused; }
			set { _activityIsPaused = value; }
		}

		/// <summary>
		/// Key OnDestroy uses to find this activity's entry in the tracker; set to "login" at the
		/// end of OnCreate.
		/// </summary>
		public string activityRefTrackingID
		{
			get;
			set;
		}

		public float activityWidthPx
		{
			get;
			set;
		}

		public float activityDensity
		{
			get;
			set;
		}

		public float activityWidthDp
		{
			get;
			set;
		}

		public float activityHeightDp
		{
			get;
			set;
		}

        protected override void OnCreate(Bundle bundle)
        {
            // app must be assigned before SelectTheme, which reads the theme settings from it.
            app = (CoreApplication)this.Application;

            // The theme is applied before base.OnCreate and SetContentView so the action bar and
            // inflated views use it.
            SelectTheme();

            base.OnCreate(bundle);

            // FLAG_SECURE keeps the window out of screenshots and the recent-apps thumbnail; the
            // check limits it to API level 11 and above.
            if ((int)Build.VERSION.SdkInt >= 11) this.Window.AddFlags(WindowManagerFlags.Secure);

            app = (CoreApplication)this.Application;

            // Lets application code reach the foreground activity; OnResume sets it again when the
            // user returns here.
            app.CurrentActivity = this;

            GetMetrics();

            SupportActionBar.SetDisplayShowTitleEnabled(true);
            SupportActionBar.Title = app.Localisation.GetStringWithKey("Welcome");

            SetContentView(Resource.Layout.Login_Fragment_Layout);

			//Initialize the tab fragments for the first activity run
			fragments = new Android.Support.V4.App.Fragment[]{new CoreLoginFragment(), new CoreSignupFragment()};

			SupportActionBar.NavigationMode = (int)ActionBarNavigationMode.Tabs;

            string loginTabText = app.Localisation.GetStringWithKey("Login");
            string signupTabText = app.Localisation.GetStringWithKey("NewUserSignup");

			Android.Support.V7.App.ActionBar.Tab loginTab = SupportActionBar.NewTab();
			loginTab.SetTag("login");
			loginTab.SetText(loginTabText);
			// Both tabs report to this activity, which swaps fragments in OnTabSelected.
			loginTab.SetTabListener(this);
            
			Android.Support.V7.App.ActionBar.Tab signupTab = SupportActionBar.NewTab();
			signupTab.SetTag("signup");
			signupTab.SetText(signupTabText);
			signupTab.SetTabListener(this);

			SupportActionBar.AddTab(loginTab);
			SupportActionBar.AddTab(signupTab);

			// Selecting position 0 puts the login fragment into the placeholder through
			// OnTabSelected.
			SupportActionBar.SetSelectedNavigationItem (0);

			if(!activityCreated) 
				app.ActivityReferenceTracker.Add(this);

			activityCreated = true;

			activityRefTrackingID = "login";
		}

        public void SelectTheme()
        {
            // Light content with a dark action bar is checked first; Light with any other action
            // bar setting falls to the plain Light theme, and a value that is neither Light nor
            // Dark leaves the manifest theme in place.
            if (app.DefaultTheme == CoreApplication.StyleTheme.Light && app.DefaultActionBarTheme == CoreApplication.StyleTheme.Dark)
            {
                this.SetTheme(Resource.Style.CoreTheme_Light_DarkActionBar);
            }
            else if (app.DefaultTheme == CoreApplication.StyleTheme.Dark)
            {
                this.SetTheme(Resource.Style.CoreTheme_Dark);
            }
            else if (app.DefaultTheme == CoreApplication.StyleTheme.Light)
            {
                this.SetTheme(Resource.Style.CoreTheme_Light);
            }
        }

		public void OnTabSelected(Android.Support.V7.App.ActionBar.Tab tab, Android.Support.V4.App.FragmentTransaction ft)
		{
            // tab.Position indexes fragments directly, so reordering the tabs without reordering
            // the array would show the wrong form; the same fragment instances are reused on every
            // switch.
            Android.Support.V4.App.Fragment fragment = fragments[tab.Position];
            ft.Replace(Resource.Id.fragmentPlaceHolder, fragment);
		}

		/// <summary>
		/// Reselecting or leaving a tab needs no work because Replace on the next selection swaps
		/// the old fragment out.
		/// </summary>
		public void OnTabReselected(Android.Support.V7.App.ActionBar.Tab tab, Android.Support.V4.App.FragmentTransaction ft)
		{
		}

		public void OnTabUnselected(Android.Support.V7.App.ActionBar.Tab tab, Android.Support.V4.App.FragmentTransaction ft)
		{
		}

        protected override void OnStop()
        {
            base.OnStop();
        }

		public void ShowDialog(string title, string msg, bool finish = false)
		{
			// IsFinishing is checked before posting, so no dialog is built for an activity that is
			// already closing.
			if (!this.IsFinishing)
			{
				this.RunOnUiThread(() =>
				{
                    var dialog = new Android.Support.V7.App.AlertDialog.Builder(this);
                    dialog.SetTitle(title);
                    dialog.SetMessage(msg);

                    dialog.SetNeutralButton(
                        app.Localisation.GetStringWithKey("OK"),
                        (sender, e) =>
                        {
                            ((Android.Support.V7.App.AlertDialog)sender).Dismiss();
                            // With finish set, pressing OK closes the activity after dismissing
                            // the dialog.
                            if (finish)
                            {
                                Finish();
                            }
                        }
                    );

                    dialog.Show();
				});
			}
		}

		public void ShowToast(string msg)
		{
			this.RunOnUiThread(() =>
			{
                Toast.MakeText(this, msg, ToastLength.Long).Show();
			});
		}

        public void ShowProgress(string Message)
        {
            // The shorter overloads fill in a localised "PleaseWait" title; neither the title nor
            // the cancelable flag is used by the overlay.
            ShowProgress(Message, app.Localisation.GetStringWithKey("PleaseWait"));
        }

        public void ShowProgress(string Message, bool IsCancelable)
        {
            ShowProgress(Message, app.Localisation.GetStringWithKey("PleaseWait"), IsCancelable);
        }

        public void ShowProgress(string Message, string Title)
        {
            this.RunOnUiThread(() =>
            {
                if (!this.IsFinishing)
                {
                    // If either view is missing from the current layout, nothing is shown.
                    var modal = (FrameLayout)FindViewById(Resource.Id.loginDisplay);
                    var txtLoginMsg = (TextView)FindViewById(Resource.Id.txtLoginMsg);
                    if (modal != null && txtLoginMsg != null)
                    {
                        // A null or empty message leaves the text view as it was, which after
                        // HideProgress is hidden, so only the overlay appears.
                        if (Message != null && Message.Length > 0)
                        {
                            txtLoginMsg.Text = Message;
                            txtLoginMsg.Visibility = ViewStates.Visible;
                        }
                        modal.Visibility = ViewStates.Visible;
                    }
                }
            });
        }

        public void ShowProgress(string Message, string Title, bool IsCancelable)
        {
            this.RunOnUiThread(() =>
            {
                // Calls the two-argument overload, which posts again; on the UI thread that inner
                // call runs at once.
                ShowProgress(Message, Title);
            });
        }

        public void HideProgress()
        {
            this.RunOnUiThread(() =>
            {
                if (!this.IsFinishing)
                {
                    var modal = (FrameLayout)FindViewById(Resource.Id.loginDisplay);
                    var txtLoginMsg = (TextView)FindViewById(Resource.Id.txtLoginMsg);
                    if (modal != null && txtLoginMsg != null)
                    {
                        // Hiding the message too keeps a later call without a message from showing
                        // stale text.
                        txtLoginMsg.Visibility = ViewStates.Gone;
                        modal.Visibility = ViewStates.Gone;
                    }
                }
            });
        }

        public void SessionReset()
        {
            //This may happen when a login is attempted and the client is changed in another device.
        }

        public void ShowSessionReset(bool emptySessionResetDisplayMsg)
        {
            // The message is read before posting, so clearing it below doesn't blank the dialog
            // that shows it.
            string msg = this.app.ClientActions.SessionDisplayMsg;

            RunOnUiThread(() =>
            {
                //This may happen when a login is attempted and the client is changed in another device.
                var dialog = new Android.Support.V7.App.AlertDialog.Builder(this);
                dialog.SetTitle(app.Localisation.GetStringWithKey("Sorry"));
                dialog.SetMessage(msg);
                dialog.Show();
            });

            // OnResume passes true, so each pending message is shown once rather than on every
            // resume.
            if (emptySessionResetDisplayMsg) this.app.ClientActions.SessionDisplayMsg = string.Empty;
        }

        public void SessionResetVouchers()
        {
            //This may happen when the client is changed in another device or another device cancels the attempt to make a reservation.
        }

        public void SessionExpireVouchers(string voucherIDs)
        {
            //This only happens when the device is asleep and the timer went off a long while ago.
        }

        //Blocking Dialog methods allow an activity to disable device controls for long running tasks
        //e.g. show a plasma screen and disable the back button on login
        public void ShowBlockingDialog(string msg)
        {
            //do nothing
        }

        public void HideBlockingDialog()
        {
            //do nothing
        }

        public void ShowBlockWarningDialog(string msg)
        {
            //do nothing
        }
        
		public void RefreshView()
		{
			//do nothing	
		}

        protected override void OnSaveInstanceState(Bundle savedInstanceState)
        {
            base.OnSaveInstanceState(savedInstanceState);
        }

		protected override void OnDestroy()
		{
			base.OnDestroy();

			//get off the activity tracker, so we don't leak any memory
			try
			{
				//only free up space when we don't need the activity anymore, AppIsExitting flag helps with that
				if (!app.AppIsExitting)
				{
					// don't let our list become empty, so we can check the state anytime an Activity gets a resume event
					if(app.ActivityReferenceTracker.Count > 1)
					{
						// SingleOrDefault throws if more than one tracked entry has this ID; the
						// empty catch then leaves the tracker unchanged.
						ICoreActivity currActivity = app.ActivityReferenceTracker.SingleOrDefault(a => a.activityRefTrackingID == this.activityRefTrackingID);
						if (currActivity != null)
						{
							app.ActivityReferenceTracker.Remove(currActivity);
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

            if (!String.IsNullOrEmpty(app.ClientActions.SessionDisplayMsg))
            {
                //display session reset message if we've been navigated here from a device wake
                this.ShowSessionReset(true);
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

		public void FinishActivity()
		{
			this.Finish();
		}

		public void GetMetrics()
		{
			//pixel density
			Display disp = this.WindowManager.DefaultDisplay;
			DisplayMetrics displaymetrics = new DisplayMetrics();
			disp.GetMetrics(displaymetrics);
			// Density comes from the resources and pixel sizes from the default display; for
			// example, 1080 px wide at density 3.0 gives activityWidthDp 360.
			this.activityDensity = this.Resources.DisplayMetrics.Density;
			this.activityHeightDp = displaymetrics.HeightPixels / this.activityDensity;
			this.activityWidthDp = displaymetrics.WidthPixels / this.activityDensity;
			this.activityWidthPx = displaymetrics.WidthPixels;
		}

        /// <summary>
        /// Explicit interface implementation that forwards ICoreActivity callers to Android's
        /// resource string lookup.
        /// </summary>
        string ICoreActivity.GetString(int ResId)
        {
            return base.GetString(ResId);
        }
	}
}
