// Stand-in for the Android Support library's FragmentActivity (v4): an activity that hosts support
// fragments. Its SupportFragmentManager follows the activity's lifecycle: created in OnCreate,
// pending transactions run and fragments started in OnStart, resumed after OnResume, and paused,
// stopped and destroyed after the activity's own OnPause, OnStop and OnDestroy. Results of
// activities that a fragment started reach that fragment's OnActivityResult.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Android.Support.V4.App
{
	public class FragmentActivity : Android.App.Activity
	{
		FragmentManager fragments;
		bool fragmentsCreated;
		bool resumePending;
		bool resumed;
		readonly Dictionary<int, Fragment> pendingFragmentResults = new Dictionary<int, Fragment> ();
		int nextRequestIndex;

		public FragmentActivity () { }

		public FragmentManager SupportFragmentManager => fragments ??= new FragmentManager (this);

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			SupportFragmentManager.DispatchTo (Fragment.Created);
		}

		protected override void OnStart ()
		{
			base.OnStart ();
			if (!fragmentsCreated) {
				fragmentsCreated = true;
				SupportFragmentManager.DispatchTo (Fragment.ActivityCreated);
			}
			SupportFragmentManager.NoteStateNotSaved ();
			SupportFragmentManager.ExecPendingActions ();
			SupportFragmentManager.DispatchTo (Fragment.Started);
		}

		protected override void OnResume ()
		{
			base.OnResume ();
			resumed = true;
			resumePending = true;
			SupportFragmentManager.ExecPendingActions ();
			// The fragments are resumed in OnPostResume, after the activity's own OnResume has run;
			// the posted step covers a resume that is not followed by OnPostResume.
			Looper.MainLooper.Enqueue (() => {
				if (resumePending && resumed)
					ResumeFragments ();
			}, 0);
		}

		protected override void OnPostResume ()
		{
			base.OnPostResume ();
			if (resumePending)
				ResumeFragments ();
			SupportFragmentManager.ExecPendingActions ();
		}

		void ResumeFragments ()
		{
			resumePending = false;
			OnResumeFragments ();
		}

		/// <summary>Resumes the fragments; called after the activity has resumed.</summary>
		protected virtual void OnResumeFragments ()
		{
			SupportFragmentManager.DispatchTo (Fragment.Resumed);
		}

		protected override void OnPause ()
		{
			base.OnPause ();
			resumed = false;
			resumePending = false;
			SupportFragmentManager.DispatchTo (Fragment.Started);
		}

		protected override void OnStop ()
		{
			base.OnStop ();
			SupportFragmentManager.DispatchTo (Fragment.ActivityCreated);
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			SupportFragmentManager.DispatchTo (Fragment.Initializing);
		}

		protected override void OnSaveInstanceState (Bundle outState)
		{
			base.OnSaveInstanceState (outState);
			SupportFragmentManager.SaveFragmentStates (outState);
		}

		public override void OnBackPressed ()
		{
			if (!SupportFragmentManager.PopBackStackImmediate ())
				base.OnBackPressed ();
		}

		public virtual void SupportInvalidateOptionsMenu () => InvalidateOptionsMenu ();

		// ---- results for fragments: the fragment's request is marked in the upper 16 bits ----

		internal void StartActivityFromFragment (Fragment fragment, Intent intent, int requestCode)
		{
			if (requestCode == -1) {
				StartActivityForResult (intent, -1);
				return;
			}
			if ((requestCode & unchecked ((int) 0xffff0000)) != 0)
				throw new ArgumentException ("Can only use lower 16 bits for requestCode");
			int requestIndex = nextRequestIndex++ % 0xfffe;
			pendingFragmentResults[requestIndex] = fragment;
			StartActivityForResult (intent, ((requestIndex + 1) << 16) + (requestCode & 0xffff));
		}

		protected override void OnActivityResult (int requestCode, Android.App.Result resultCode, Intent data)
		{
			int requestIndex = requestCode >> 16;
			if (requestIndex != 0) {
				requestIndex--;
				if (pendingFragmentResults.TryGetValue (requestIndex, out var fragment)) {
					pendingFragmentResults.Remove (requestIndex);
					fragment.OnActivityResult (requestCode & 0xffff, (int) resultCode, data);
				}
				return;
			}
			base.OnActivityResult (requestCode, resultCode, data);
		}
	}
}
