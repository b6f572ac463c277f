// Stand-in for Android's framework fragments (Android.App.Fragment, FragmentManager,
// FragmentTransaction), which an activity hosts without the support library. A transaction runs from
// the UI thread's queue (or at once with ExecutePendingTransactions); adding a fragment runs
// OnAttach -> OnCreate -> OnCreateView (its view goes into the container with that id) -> OnViewCreated ->
// OnActivityCreated -> OnStart -> OnResume as far as the host activity has got, and the fragment then
// follows the host's lifecycle.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
	/// <summary>
	/// A committed transaction waits in its manager's queue until the main looper, or
	/// ExecutePendingTransactions, runs it; AddFragment attaches and creates each fragment, and
	/// MoveToHostState then raises it step by step as far as the host activity's state allows. The
	/// host calls the Dispatch methods to move every added fragment along with its own lifecycle,
	/// and DispatchDestroy tears each one down in reverse order through RemoveFragment.
	/// </summary>
	public class Fragment : Java.Lang.Object
	{
		internal const int Initializing = 0, Created = 1, ActivityCreated = 2, Started = 3, Resumed = 4;
		internal int state = Initializing;
		internal FragmentManager manager;

		public Fragment () { }

		public Activity Activity => manager?.Host;
		public View View { get; internal set; }
		public int Id { get; internal set; }
		public string Tag { get; internal set; }
		/// <summary>
		/// This is only stored and nothing here reads it, unlike Android, where it keeps the
		/// fragment alive across a configuration change.
		/// </summary>
		public bool RetainInstance { get; set; }

		public virtual void OnAttach (Context context) { }
		public virtual void OnAttach (Activity activity) { }
		public virtual void OnCreate (Bundle savedInstanceState) { }
		public virtual View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
		public virtual void OnViewCreated (View view, Bundle savedInstanceState) { }
		public virtual void OnActivityCreated (Bundle savedInstanceState) { }
		public virtual void OnStart () { }
		public virtual void OnResume () { }
		public virtual void OnPause () { }
		public virtual void OnStop () { }
		public virtual void OnDestroyView () { }
		public virtual void OnDestroy () { }
		public virtual void OnDetach () { }
		public virtual void OnCreateContextMenu (IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo) { }

		public override string ToString () => GetType ().Name + "{" + (Tag ?? Id.ToString ("x")) + "}";
	}

	public class FragmentManager : Java.Lang.Object
	{
		readonly Activity host;
		readonly List<Fragment> added = new List<Fragment> ();
		readonly List<FragmentTransaction> pending = new List<FragmentTransaction> ();

		internal FragmentManager (Activity host) { this.host = host; }

		internal Activity Host => host;

		public FragmentTransaction BeginTransaction () => new FragmentTransaction (this);
		public Fragment FindFragmentByTag (string tag) => added.LastOrDefault (f => f.Tag == tag);

		internal void Enqueue (FragmentTransaction t)
		{
			lock (pending)
				pending.Add (t);
			Looper.MainLooper.Enqueue (() => ExecutePendingTransactions (), 0);
		}

		public bool ExecutePendingTransactions ()
		{
			bool any = false;
			while (true) {
				FragmentTransaction t;
				lock (pending) {
					if (pending.Count == 0)
						return any;
					t = pending[0];
					pending.RemoveAt (0);
				}
				Run (t);
				any = true;
			}
		}

		// A transaction only adds fragments (the app does nothing else with framework fragments).
		void Run (FragmentTransaction t)
		{
			foreach (var (f, container, tag) in t.Adds)
				AddFragment (f, container, tag);
		}

		void AddFragment (Fragment f, int container, string tag)
		{
			if (added.Contains (f))
				return;
			f.manager = this;
			f.Id = container;
			if (tag != null)
				f.Tag = tag;
			added.Add (f);
			f.OnAttach ((Context) host);
			f.OnAttach (host);
			host.OnAttachFragment (f);
			f.OnCreate (null);
			f.state = Fragment.Created;
			MoveToHostState (f);
		}

		void MoveToHostState (Fragment f)
		{
			if (host.State >= ActivityState.Created && host.State != ActivityState.Destroyed && f.state < Fragment.ActivityCreated) {
				ViewGroup parent = f.Id != 0 ? host.FindViewById (f.Id) as ViewGroup : null;
				if (f.Id != 0 && parent == null)
					throw new Java.Lang.IllegalArgumentException ("No view found for id 0x" + f.Id.ToString ("x") + " for fragment " + f);
				var view = f.OnCreateView (host.LayoutInflater, parent, null);
				f.View = view;
				if (view != null) {
					if (parent != null && view.Parent == null)
						parent.AddView (view);
					f.OnViewCreated (view, null);
				}
				f.OnActivityCreated (null);
				f.state = Fragment.ActivityCreated;
			}
			bool started = host.State == ActivityState.Started || host.State == ActivityState.Resumed || host.State == ActivityState.Paused;
			if (started && f.state < Fragment.Started) {
				f.OnStart ();
				f.state = Fragment.Started;
			}
			if (host.State == ActivityState.Resumed && f.state < Fragment.Resumed) {
				f.OnResume ();
				f.state = Fragment.Resumed;
			}
		}

		void RemoveFragment (Fragment f)
		{
			if (!added.Remove (f))
				return;
			if (f.state >= Fragment.Resumed) { f.OnPause (); f.state = Fragment.Started; }
			if (f.state >= Fragment.Started) { f.OnStop (); f.state = Fragment.ActivityCreated; }
			if (f.state >= Fragment.ActivityCreated) {
				f.OnDestroyView ();
				if (f.View?.Parent is ViewGroup parent)
					parent.RemoveView (f.View);
				f.View = null;
				f.state = Fragment.Created;
			}
			f.OnDestroy ();
			f.OnDetach ();
			f.state = Fragment.Initializing;
			f.manager = null;
		}

		internal void DispatchStart () { foreach (var f in added.ToList ()) MoveToHostState (f); }
		internal void DispatchResume () { foreach (var f in added.ToList ()) MoveToHostState (f); }

		internal void DispatchPause ()
		{
			foreach (var f in added.ToList ().Where (f => f.state == Fragment.Resumed)) {
				f.OnPause ();
				f.state = Fragment.Started;
			}
		}

		internal void DispatchStop ()
		{
			foreach (var f in added.ToList ().Where (f => f.state == Fragment.Started)) {
				f.OnStop ();
				f.state = Fragment.ActivityCreated;
			}
		}

		internal void DispatchDestroy ()
		{
			foreach (var f in added.ToList ())
				RemoveFragment (f);
		}
	}

	public class FragmentTransaction : Java.Lang.Object
	{
		readonly FragmentManager manager;
		internal readonly List<(Fragment f, int container, string tag)> Adds = new List<(Fragment, int, string)> ();
		bool committed;

		internal FragmentTransaction (FragmentManager manager) { this.manager = manager; }

		public FragmentTransaction Add (int containerViewId, Fragment fragment) => Add (containerViewId, fragment, null);
		public FragmentTransaction Add (int containerViewId, Fragment fragment, string tag) { Adds.Add ((fragment, containerViewId, tag)); return this; }
		public FragmentTransaction Add (Fragment fragment, string tag) => Add (0, fragment, tag);

		/// <summary>
		/// This always returns 0, unlike Android, which returns a negative number for a transaction
		/// that was not added to the back stack.
		/// </summary>
		public int Commit ()
		{
			if (committed)
				throw new Java.Lang.IllegalStateException ("commit already called");
			committed = true;
			manager.Enqueue (this);
			return 0;
		}
	}
}
