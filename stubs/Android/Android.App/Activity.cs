// Stand-in for Android's Activity: one screen of the app, created and driven through its
// lifecycle by the stand-in runtime (ActivityThread). It keeps its Intent, its result, its content
// view tree (under a FrameLayout with the id android:id/content), its options menu and the
// framework fragments it hosts.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	public enum Result
	{
		Canceled = 0,
		Ok = -1,
		FirstUser = 1,
	}

	internal enum ActivityState { Initialized, Created, Started, Resumed, Paused, Stopped, Destroyed }

	public class Activity : ContextThemeWrapper
	{
		public Activity () { }

		// ---- runtime state (ActivityThread sets and reads these) ----
		internal ActivityState State = ActivityState.Initialized;
		internal Activity ResultTo;
		internal int RequestCode = -1;
		internal Result ResultCodeValue = Result.Canceled;
		internal Intent ResultDataValue;
		internal readonly List<(int requestCode, Result resultCode, Intent data)> PendingResults = new List<(int, Result, Intent)> ();
		internal bool NoHistory;

		Window window;
		FrameLayout content;
		OptionsMenu optionsMenu;
		FragmentManager fragmentManager;
		string title;

		public virtual Intent Intent { get; set; }
		public Application Application => Android.App.Application.Current;
		public bool IsFinishing { get; internal set; }

		public string Title {
			get => title ?? ActivityThread.LabelOf (GetType ());
			set => title = value;
		}

		public virtual ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

		// ---- window and views ----
		public virtual Window Window => window ??= new Window (this);
		public virtual IWindowManager WindowManager => Android.Views.WindowManager.Instance;
		public virtual LayoutInflater LayoutInflater => LayoutInflater.From (this);

		/// <summary>The root of the activity's views: the FrameLayout android:id/content that SetContentView fills.</summary>
		public FrameLayout ContentFrame => content ??= new FrameLayout (this) { Id = Android.Resource.Id.Content };

		public virtual void SetContentView (int layoutResID)
		{
			ContentFrame.RemoveAllViews ();
			LayoutInflater.Inflate (layoutResID, ContentFrame, true);
			OnContentChanged ();
		}

		public virtual void SetContentView (View view)
		{
			ContentFrame.RemoveAllViews ();
			ContentFrame.AddView (view);
			OnContentChanged ();
		}

		public virtual void OnContentChanged () { }

		public View FindViewById (int id) => ContentFrame.FindViewById (id);
		public T FindViewById<T> (int id) where T : View => (T) FindViewById (id);

		// ---- lifecycle: the runtime calls the Perform* methods; the app overrides the On* ones ----
		protected virtual void OnCreate (Bundle savedInstanceState) { }
		protected virtual void OnPostCreate (Bundle savedInstanceState) { }
		protected virtual void OnStart () { }
		protected virtual void OnRestart () { }
		protected virtual void OnResume () { }
		protected virtual void OnPostResume () { }
		protected virtual void OnPause () { }
		protected virtual void OnStop () { }
		protected virtual void OnDestroy () { }
		protected virtual void OnSaveInstanceState (Bundle outState) { }
		protected virtual void OnRestoreInstanceState (Bundle savedInstanceState) { }
		protected virtual void OnNewIntent (Intent intent) { }
		protected virtual void OnActivityResult (int requestCode, Result resultCode, Intent data) { }
		protected virtual void OnUserLeaveHint () { }

		internal void PerformCreate (Bundle state)
		{
			State = ActivityState.Created;
			OnCreate (state);
		}
		internal void PerformStart ()
		{
			OnStart ();
			State = ActivityState.Started;
			FrameworkFragments.DispatchStart ();
		}
		internal void PerformRestart () => OnRestart ();
		internal void PerformPostCreate (Bundle state) => OnPostCreate (state);
		internal void PerformResume ()
		{
			OnResume ();
			State = ActivityState.Resumed;
			FrameworkFragments.DispatchResume ();
			OnPostResume ();
			if (optionsMenu == null)
				InvalidateOptionsMenu ();
		}
		internal void PerformPause ()
		{
			FrameworkFragments.DispatchPause ();
			OnPause ();
			State = ActivityState.Paused;
		}
		internal void PerformStop ()
		{
			FrameworkFragments.DispatchStop ();
			OnStop ();
			State = ActivityState.Stopped;
		}
		internal void PerformDestroy ()
		{
			FrameworkFragments.DispatchDestroy ();
			OnDestroy ();
			State = ActivityState.Destroyed;
		}
		internal void PerformSaveInstanceState (Bundle outState) => OnSaveInstanceState (outState);
		internal void PerformNewIntent (Intent intent) => OnNewIntent (intent);
		internal void DispatchUserLeaveHint () => OnUserLeaveHint ();
		internal void DispatchActivityResult (int requestCode, Result resultCode, Intent data) => OnActivityResult (requestCode, resultCode, data);
		internal void DispatchRequestPermissionsResult (int requestCode, string[] permissions, Permission[] grantResults) => OnRequestPermissionsResult (requestCode, permissions, grantResults);

		// ---- navigation ----
		public override void StartActivity (Intent intent) => ActivityThread.StartActivity (this, intent, -1, null);
		public override void StartActivity (Intent intent, Bundle options) => ActivityThread.StartActivity (this, intent, -1, options);
		public virtual void StartActivityForResult (Intent intent, int requestCode) => ActivityThread.StartActivity (this, intent, requestCode, null);

		public void SetResult (Result resultCode)
		{
			ResultCodeValue = resultCode;
			ResultDataValue = null;
		}

		public void SetResult (Result resultCode, Intent data)
		{
			ResultCodeValue = resultCode;
			ResultDataValue = data;
		}

		public virtual void Finish () => ActivityThread.Finish (this);
		public virtual void FinishAffinity () => ActivityThread.FinishAffinity (this);
		/// <summary>
		/// Empty in this stub, so nothing happens, unlike Android, which destroys the activity and
		/// creates a new instance.
		/// </summary>
		public virtual void Recreate () { }

		public virtual void OnBackPressed () => Finish ();

		/// <summary>
		/// Back calls OnBackPressed here when the key goes down, whereas Android's Activity only
		/// starts tracking the key on down and calls onBackPressed on the matching key up.
		/// </summary>
		public virtual bool OnKeyDown (Keycode keyCode, KeyEvent e)
		{
			if (keyCode == Keycode.Back) {
				OnBackPressed ();
				return true;
			}
			return false;
		}

		/// <summary>
		/// The requested animations are ignored in this stub, unlike Android, which applies them to
		/// the transition that was just started or finished.
		/// </summary>
		public virtual void OverridePendingTransition (int enterAnim, int exitAnim) { }

		public void RunOnUiThread (Action action)
		{
			if (Looper.MainLooper.IsCurrentThread)
				action ();
			else
				Looper.MainLooper.Enqueue (action, 0);
		}

		// ---- permissions ----
		public void RequestPermissions (string[] permissions, int requestCode) => ActivityThread.RequestPermissions (this, permissions, requestCode);
		public virtual void OnRequestPermissionsResult (int requestCode, string[] permissions, Permission[] grantResults) { }
		public virtual bool ShouldShowRequestPermissionRationale (string permission) => ActivityThread.WasDenied (permission);

		// ---- menus ----
		/// <summary>The options menu as the activity last built it (what the device shows in the action bar/overflow).</summary>
		public OptionsMenu OptionsMenu => optionsMenu;

		public virtual bool OnCreateOptionsMenu (IMenu menu) => true;
		public virtual bool OnPrepareOptionsMenu (IMenu menu) => true;
		public virtual bool OnOptionsItemSelected (IMenuItem item) => false;
		public virtual bool OnMenuItemSelected (int featureId, IMenuItem item) => OnOptionsItemSelected (item);

		/// <summary>
		/// The menu is rebuilt at once in this stub, while Android only marks it invalid and
		/// rebuilds it later.
		/// </summary>
		public virtual void InvalidateOptionsMenu ()
		{
			var menu = new OptionsMenu ();
			if (OnCreateOptionsMenu (menu) && OnPrepareOptionsMenu (menu))
				optionsMenu = menu;
			else
				optionsMenu = null;
		}

		// ---- framework fragments ----
		internal FragmentManager FrameworkFragments => fragmentManager ??= new FragmentManager (this);
		public virtual FragmentManager FragmentManager => FrameworkFragments;
		public virtual void OnAttachFragment (Fragment fragment) { }

		public override string ToString () => GetType ().FullName + "@" + GetHashCode ().ToString ("x");
	}
}
