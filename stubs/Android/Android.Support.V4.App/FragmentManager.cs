// Stand-in for the Android Support library's FragmentManager and FragmentTransaction (v4): the
// fragments of one activity (SupportFragmentManager) or of one fragment (ChildFragmentManager), and
// the transactions that add, replace, remove, show and hide them.
// Commit posts the transaction to the UI thread (Android.OS.Looper.MainLooper); CommitNow and
// ExecutePendingTransactions run it at once. A fragment is moved through its lifecycle to the state
// of its manager, which follows its host (the activity, or the parent fragment): OnAttach ->
// OnCreate -> OnCreateView (the view goes into the container with the fragment's container id, found
// in the host's view tree) -> OnViewCreated -> OnActivityCreated -> OnStart -> OnResume, and back
// down OnPause -> OnStop -> OnDestroyView (the view is taken out) -> OnDestroy -> OnDetach.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.App
{
	using View = Android.Views.View;

	public class FragmentManager : Java.Lang.Object
	{
		// The host: the activity, and the parent fragment for a child manager.
		readonly FragmentActivity hostActivity;
		internal readonly Fragment parent;
		internal FragmentActivity activity => parent != null ? parent.host : hostActivity;

		internal int curState = Fragment.Initializing;
		internal bool destroyed;
		internal bool stateSaved;

		// Fragments in the order they were added, and every fragment the manager knows.
		internal readonly List<Fragment> addedFragments = new List<Fragment> ();
		internal readonly List<Fragment> activeFragments = new List<Fragment> ();
		readonly List<FragmentTransaction> pending = new List<FragmentTransaction> ();
		bool executing;
		bool execPosted;
		int nextIndex;

		internal FragmentManager (FragmentActivity activity) { hostActivity = activity; }
		internal FragmentManager (Fragment parent) { this.parent = parent; }

		internal bool IsStateSaved => stateSaved;

		public FragmentTransaction BeginTransaction () => new FragmentTransaction (this);

		// ---- finding fragments ----

		public Fragment FindFragmentById (int id)
		{
			for (int i = addedFragments.Count - 1; i >= 0; i--)
				if (addedFragments[i].fragmentId == id)
					return addedFragments[i];
			for (int i = activeFragments.Count - 1; i >= 0; i--)
				if (activeFragments[i].fragmentId == id)
					return activeFragments[i];
			return null;
		}

		public Fragment FindFragmentByTag (string tag)
		{
			if (tag == null)
				return null;
			for (int i = addedFragments.Count - 1; i >= 0; i--)
				if (addedFragments[i].tag == tag)
					return addedFragments[i];
			for (int i = activeFragments.Count - 1; i >= 0; i--)
				if (activeFragments[i].tag == tag)
					return activeFragments[i];
			return null;
		}

		// A fragment is saved in a Bundle by its index in this manager.
		public void PutFragment (Bundle bundle, string key, Fragment fragment)
		{
			// A fragment that is not (or no longer) in this manager is left out.
			if (fragment == null || fragment.index < 0 || fragment.fragmentManager != this)
				return;
			// The library throws for a fragment that is not in this manager rather than leaving it
			// out.
			bundle.PutInt (key, fragment.index);
		}

		public Fragment GetFragment (Bundle bundle, string key)
		{
			int idx = bundle.GetInt (key, -1);
			if (idx == -1)
				return null;
			// A saved index with no matching fragment gives null here; the library throws an
			// IllegalStateException.
			return activeFragments.FirstOrDefault (f => f.index == idx);
		}

		// ---- running transactions ----

		public bool ExecutePendingTransactions ()
		{
			bool ran = false;
			RunOnUiThread (() => ran = ExecPendingActions ());
			return ran;
		}

		// Nothing goes on the back stack (no transaction is added to it), so there is nothing to pop.
		public bool PopBackStackImmediate ()
		{
			RunOnUiThread (() => ExecPendingActions ());
			return false;
		}

		/// <summary>
		/// Calls from another thread are handed to the main looper here; the library throws when
		/// transactions are executed off the host's main thread.
		/// </summary>
		static void RunOnUiThread (Action action)
		{
			if (Looper.MainLooper.IsCurrentThread)
				action ();
			else
				Looper.MainLooper.Send (action);
		}

		/// <summary>
		/// Transactions are queued even after this manager is destroyed and are then dropped by
		/// Run; the library's commit throws once the activity is destroyed.
		/// </summary>
		internal void Enqueue (FragmentTransaction record)
		{
			lock (pending) {
				pending.Add (record);
				if (execPosted)
					return;
				execPosted = true;
			}
			Looper.MainLooper.Enqueue (() => ExecPendingActions (), 0);
		}

		internal void ExecuteNow (FragmentTransaction record)
		{
			RunOnUiThread (() => {
				ExecPendingActions ();
				Run (record);
			});
		}

		/// <summary>Runs the committed transactions that wait; true if there were any.</summary>
		internal bool ExecPendingActions ()
		{
			// A nested call returns false here; the library throws when transactions are executed
			// while it is already executing them.
			if (executing)
				return false;
			bool didSomething = false;
			executing = true;
			try {
				while (true) {
					FragmentTransaction next;
					lock (pending) {
						if (pending.Count == 0)
							break;
						next = pending[0];
						pending.RemoveAt (0);
					}
					Run (next);
					didSomething = true;
				}
			} finally {
				executing = false;
				bool repost = false;
				lock (pending) {
					// What is left after a failure runs later, as a new post.
					repost = pending.Count > 0;
					execPosted = repost;
				}
				if (repost)
					Looper.MainLooper.Enqueue (() => ExecPendingActions (), 0);
			}
			return didSomething;
		}

		void Run (FragmentTransaction record)
		{
			if (!destroyed)
				record.Execute ();
		}

		// ---- the operations of a transaction ----

		internal void AddFragment (Fragment f, bool moveNow)
		{
			MakeActive (f);
			if (f.detached)
				return;
			if (addedFragments.Contains (f))
				throw new InvalidOperationException ("Fragment already added: " + f);
			addedFragments.Add (f);
			f.added = true;
			f.removing = false;
			if (moveNow)
				MoveToState (f, curState);
		}

		internal void RemoveFragment (Fragment f)
		{
			if (f.fragmentManager != this)
				return;
			addedFragments.Remove (f);
			f.added = false;
			f.removing = true;
			MoveToState (f, Fragment.Initializing);
			// A fragment removed before it was ever attached is simply forgotten.
			if (f.state == Fragment.Initializing && f.fragmentManager == this)
				MakeInactive (f);
		}

		internal void HideFragment (Fragment f)
		{
			// Only the flag and the view change in this stub; the library also calls the
			// fragment's OnHiddenChanged.
			if (f.hidden)
				return;
			f.hidden = true;
			if (f.view != null)
				f.view.Visibility = ViewStates.Gone;
		}

		internal void ShowFragment (Fragment f)
		{
			if (!f.hidden)
				return;
			f.hidden = false;
			if (f.view != null)
				f.view.Visibility = ViewStates.Visible;
		}

		internal void DetachFragment (Fragment f)
		{
			if (f.detached)
				return;
			f.detached = true;
			if (f.added) {
				addedFragments.Remove (f);
				f.added = false;
				MoveToState (f, Fragment.Created);
			}
		}

		internal void AttachFragment (Fragment f)
		{
			if (!f.detached)
				return;
			f.detached = false;
			if (!f.added) {
				if (addedFragments.Contains (f))
					throw new InvalidOperationException ("Fragment already added: " + f);
				addedFragments.Add (f);
				f.added = true;
				MoveToState (f, curState);
			}
		}

		void MakeActive (Fragment f)
		{
			if (f.fragmentManager != null && f.fragmentManager != this)
				throw new InvalidOperationException ("Fragment " + f + " is already in another FragmentManager");
			f.fragmentManager = this;
			f.parentFragment = parent;
			if (!activeFragments.Contains (f)) {
				if (f.index < 0)
					f.index = nextIndex++;
				activeFragments.Add (f);
			}
		}

		void MakeInactive (Fragment f)
		{
			activeFragments.Remove (f);
			addedFragments.Remove (f);
			f.index = -1;
			f.added = false;
			f.removing = false;
			f.fragmentManager = null;
			f.parentFragment = null;
			f.host = null;
		}

		// ---- moving fragments through their lifecycle ----

		/// <summary>The manager's state follows its host; each fragment follows the manager.</summary>
		internal void DispatchTo (int newState)
		{
			if (newState == curState)
				return;
			curState = newState;
			foreach (var f in activeFragments.ToList ())
				MoveToState (f, newState);
			if (newState == Fragment.Initializing)
				destroyed = true;
		}

		internal void MoveToState (Fragment f, int newState)
		{
			if (!f.added || f.detached)
				newState = Math.Min (newState, Fragment.Created);
			if (f.removing && newState > f.state)
				newState = f.state;
			newState = Math.Min (newState, curState);

			while (f.state < newState) {
				switch (f.state) {
				case Fragment.Initializing:
					f.host = activity;
					f.parentFragment = parent;
					f.PerformAttach ();
					if (f is DialogFragment df)
						df.showsDialog = df.showsDialog && f.containerId == 0;
					f.PerformCreate (f.savedFragmentState);
					if (f.fromLayout)
						CreateView (f, null);
					break;
				case Fragment.Created:
					if (!f.fromLayout)
						CreateView (f, FindContainer (f));
					f.PerformActivityCreated (f.savedFragmentState);
					f.savedFragmentState = null;
					break;
				case Fragment.ActivityCreated:
					f.PerformStart ();
					break;
				case Fragment.Started:
					f.PerformResume ();
					break;
				default:
					return;
				}
				if (f.state < Fragment.Created)
					return;
			}
			while (f.state > newState) {
				switch (f.state) {
				case Fragment.Resumed:
					f.PerformPause ();
					break;
				case Fragment.Started:
					f.PerformStop ();
					break;
				case Fragment.ActivityCreated:
					f.PerformDestroyView ();
					if (f.view != null && f.view.Parent is ViewGroup p)
						p.RemoveView (f.view);
					f.view = null;
					f.inLayout = false;
					break;
				case Fragment.Created:
					f.PerformDestroy ();
					f.PerformDetach ();
					if (!f.added || destroyed || newState == Fragment.Initializing && curState == Fragment.Initializing)
						MakeInactive (f);
					else {
						f.host = null;
					}
					break;
				default:
					return;
				}
			}
		}

		ViewGroup FindContainer (Fragment f)
		{
			if (f.containerId == 0)
				return null;
			View found;
			if (parent != null) {
				if (parent.view == null)
					throw new InvalidOperationException ("Fragment " + parent + " does not have a view");
				found = parent.view.FindViewById (f.containerId);
			} else
				found = activity.FindViewById (f.containerId);
			if (found == null)
				throw new ArgumentException ("No view found for id 0x" + f.containerId.ToString ("x") + " for fragment " + f);
			return found as ViewGroup;
		}

		void CreateView (Fragment f, ViewGroup container)
		{
			var inflater = f.GetLayoutInflaterForView (f.savedFragmentState);
			creatingView.Push (f);
			try {
				f.view = f.OnCreateView (inflater, container, f.savedFragmentState);
			} finally {
				creatingView.Pop ();
			}
			if (f.view == null)
				return;
			if (container != null && f.view != container && f.view.Parent == null)
				container.AddView (f.view);
			if (f.hidden)
				f.view.Visibility = ViewStates.Gone;
			f.OnViewCreated (f.view, f.savedFragmentState);
		}

		// ---- state saving ----

		internal void SaveFragmentStates (Bundle outState)
		{
			ExecPendingActions ();
			foreach (var f in activeFragments.ToList ()) {
				// Each fragment's state goes into a bundle that is then dropped, so nothing
				// reaches outState, unlike the library, which writes the fragments' saved state
				// for re-creation.
				var state = new Bundle ();
				f.PerformSaveInstanceState (state);
			}
		}

		internal void NoteStateNotSaved () => stateSaved = false;

		// ---- fragments written in layouts (<fragment android:name="..."/>) ----

		[ThreadStatic] static Stack<Fragment> creatingViewStack;
		static Stack<Fragment> creatingView => creatingViewStack ??= new Stack<Fragment> ();

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void RegisterLayoutFragments ()
		{
			LayoutInflater.FragmentElementInflated = OnFragmentElement;
		}

		static void OnFragmentElement (Context context, FrameLayout placeholder, string className)
		{
			FragmentManager fm;
			if (creatingView.Count > 0)
				fm = creatingView.Peek ().ChildFragmentManager;
			else if (context is FragmentActivity fa)
				fm = fa.SupportFragmentManager;
			else
				return;
			fm.InflateLayoutFragment (context, placeholder, className);
		}

		void InflateLayoutFragment (Context context, FrameLayout placeholder, string className)
		{
			int id = placeholder.Id;
			string tag = placeholder.Tag?.ToString ();
			Fragment f = id > 0 ? FindFragmentById (id) : null;
			if (f == null && tag != null)
				f = FindFragmentByTag (tag);
			if (f == null) {
				f = Fragment.Instantiate (context, className, null);
				f.fromLayout = true;
				f.fragmentId = id > 0 ? id : 0;
				f.containerId = f.fragmentId;
				f.tag = tag;
				f.inLayout = true;
				AddFragment (f, false);
			} else if (f.inLayout)
				throw new ArgumentException ("Duplicate id 0x" + id.ToString ("x") + ", tag " + tag + " with another fragment for " + className);
			else
				f.inLayout = true;

			// The fragment's view is made now, while its layout is inflated.
			if (curState < Fragment.Created && f.state == Fragment.Initializing)
				MoveToStateAtLeastCreated (f);
			else
				MoveToState (f, curState);
			if (f.view == null && f.state >= Fragment.Created)
				CreateView (f, null);
			if (f.view == null)
				throw new InvalidOperationException ("Fragment " + className + " did not create a view.");
			// The fragment's view stands where the element was: it takes the element's id and tag.
			if (id > 0) {
				f.view.Id = id;
				placeholder.Id = -1;
			}
			if (f.view.Tag == null && tag != null)
				f.view.Tag = tag;
			if (f.view.Parent == null)
				placeholder.AddView (f.view);
		}

		void MoveToStateAtLeastCreated (Fragment f)
		{
			f.host = activity;
			f.parentFragment = parent;
			f.PerformAttach ();
			f.PerformCreate (f.savedFragmentState);
			CreateView (f, null);
		}

		internal static Type FragmentType (string name) =>
			string.IsNullOrEmpty (name) ? null : LayoutInflater.FindClass (name.Replace ('$', '.'), typeof (Fragment));
	}

	/// <summary>A transaction: its operations, run in order when it is committed.</summary>
	public sealed class FragmentTransaction : Java.Lang.Object
	{
		public const int TransitFragmentFade = 4099;

		enum Cmd { Add, Replace, Remove, Hide, Show, Detach, Attach }

		sealed class Op
		{
			public Cmd cmd;
			public Fragment fragment;
		}

		readonly FragmentManager manager;
		readonly List<Op> ops = new List<Op> ();
		bool committed;

		internal FragmentTransaction (FragmentManager manager) { this.manager = manager; }

		void AddOp (Cmd cmd, Fragment f) => ops.Add (new Op { cmd = cmd, fragment = f });

		FragmentTransaction DoAdd (int containerViewId, Fragment fragment, string tag, Cmd cmd)
		{
			if (fragment == null)
				throw new ArgumentNullException (nameof (fragment));
			if (tag != null) {
				if (fragment.tag != null && tag != fragment.tag)
					throw new InvalidOperationException ("Can't change tag of fragment " + fragment + ": was " + fragment.tag + " now " + tag);
				fragment.tag = tag;
			}
			if (containerViewId != 0) {
				if (containerViewId == -1)
					throw new ArgumentException ("Can't add fragment " + fragment + " with tag " + tag + " to container view with no id");
				if (fragment.fragmentId != 0 && fragment.fragmentId != containerViewId)
					throw new InvalidOperationException ("Can't change container ID of fragment " + fragment + ": was " + fragment.fragmentId + " now " + containerViewId);
				fragment.containerId = fragment.fragmentId = containerViewId;
			}
			AddOp (cmd, fragment);
			return this;
		}

		public FragmentTransaction Add (Fragment fragment, string tag) => DoAdd (0, fragment, tag, Cmd.Add);
		public FragmentTransaction Add (int containerViewId, Fragment fragment) => DoAdd (containerViewId, fragment, null, Cmd.Add);
		public FragmentTransaction Add (int containerViewId, Fragment fragment, string tag) => DoAdd (containerViewId, fragment, tag, Cmd.Add);

		public FragmentTransaction Replace (int containerViewId, Fragment fragment) => Replace (containerViewId, fragment, null);

		public FragmentTransaction Replace (int containerViewId, Fragment fragment, string tag)
		{
			if (containerViewId == 0)
				throw new ArgumentException ("Must use non-zero containerViewId");
			return DoAdd (containerViewId, fragment, tag, Cmd.Replace);
		}

		public FragmentTransaction Remove (Fragment fragment) { AddOp (Cmd.Remove, fragment); return this; }
		public FragmentTransaction Hide (Fragment fragment) { AddOp (Cmd.Hide, fragment); return this; }
		public FragmentTransaction Show (Fragment fragment) { AddOp (Cmd.Show, fragment); return this; }
		public FragmentTransaction Detach (Fragment fragment) { AddOp (Cmd.Detach, fragment); return this; }
		public FragmentTransaction Attach (Fragment fragment) { AddOp (Cmd.Attach, fragment); return this; }

		public bool IsEmpty => ops.Count == 0;

		/// <summary>
		/// Both methods ignore their arguments here; the library plays the given animations or
		/// transition on the fragments' views.
		/// </summary>
		public FragmentTransaction SetCustomAnimations (int enter, int exit) => this;
		public FragmentTransaction SetTransition (int transit) => this;
		public FragmentTransaction DisallowAddToBackStack () => this;

		public int Commit () => CommitInternal (false);
		public int CommitAllowingStateLoss () => CommitInternal (true);

		/// <summary>
		/// allowStateLoss is ignored and stateSaved is never checked, so committing after the state
		/// is saved never throws here, unlike the library's Commit.
		/// </summary>
		int CommitInternal (bool allowStateLoss)
		{
			MarkCommitted ();
			manager.Enqueue (this);
			return -1;
		}

		public void CommitNow ()
		{
			MarkCommitted ();
			manager.ExecuteNow (this);
		}

		public void CommitNowAllowingStateLoss () => CommitNow ();

		void MarkCommitted ()
		{
			if (committed)
				throw new InvalidOperationException ("commit already called");
			committed = true;
		}

		/// <summary>Runs the operations, each fragment then moved to the manager's state.</summary>
		internal void Execute ()
		{
			foreach (var op in ops) {
				var f = op.fragment;
				// An operation without a fragment changes nothing.
				if (f == null)
					continue;
				switch (op.cmd) {
				case Cmd.Add:
					manager.AddFragment (f, true);
					break;
				case Cmd.Replace:
					foreach (var old in manager.addedFragments.ToList ())
						if (old != f && old.containerId == f.containerId)
							manager.RemoveFragment (old);
					if (!manager.addedFragments.Contains (f))
						manager.AddFragment (f, true);
					break;
				case Cmd.Remove:
					manager.RemoveFragment (f);
					break;
				case Cmd.Hide:
					manager.HideFragment (f);
					break;
				case Cmd.Show:
					manager.ShowFragment (f);
					break;
				case Cmd.Detach:
					manager.DetachFragment (f);
					break;
				case Cmd.Attach:
					manager.AttachFragment (f);
					break;
				}
			}
		}
	}
}
