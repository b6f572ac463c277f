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
using System.Reflection;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.App
{
	using View = Android.Views.View;

	public abstract class FragmentManager : Java.Lang.Object
	{
		// The host: the activity, and the parent fragment for a child manager.
		readonly FragmentActivity hostActivity;
		internal readonly Fragment parent;
		internal FragmentActivity activity => parent != null ? parent.host : hostActivity;

		internal int curState = Fragment.Initializing;
		internal bool destroyed;
		internal bool stateSaved;

		// Fragments in the order they were added, and every fragment the manager knows
		// (added ones, and removed ones kept by the back stack).
		internal readonly List<Fragment> addedFragments = new List<Fragment> ();
		internal readonly List<Fragment> activeFragments = new List<Fragment> ();
		readonly List<BackStackRecord> pending = new List<BackStackRecord> ();
		readonly List<BackStackRecord> backStack = new List<BackStackRecord> ();
		bool executing;
		bool execPosted;
		int nextIndex;
		int nextBackStackId;

		internal FragmentManager (FragmentActivity activity, Fragment parent)
		{
			hostActivity = activity;
			this.parent = parent;
		}

		internal bool IsStateSaved => stateSaved;

		public FragmentTransaction BeginTransaction () => new BackStackRecord (this);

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
			bundle.PutInt (key, fragment.index);
		}

		public Fragment GetFragment (Bundle bundle, string key)
		{
			int idx = bundle.GetInt (key, -1);
			if (idx == -1)
				return null;
			return activeFragments.FirstOrDefault (f => f.index == idx);
		}

		// ---- running transactions ----

		public bool ExecutePendingTransactions ()
		{
			bool ran = false;
			RunOnUiThread (() => ran = ExecPendingActions ());
			return ran;
		}

		public bool PopBackStackImmediate ()
		{
			bool popped = false;
			RunOnUiThread (() => {
				ExecPendingActions ();
				popped = PopBackStackState ();
			});
			return popped;
		}

		static void RunOnUiThread (Action action)
		{
			if (Looper.MainLooper.IsCurrentThread)
				action ();
			else
				Looper.MainLooper.Send (action);
		}

		internal void Enqueue (BackStackRecord record)
		{
			lock (pending) {
				pending.Add (record);
				if (execPosted)
					return;
				execPosted = true;
			}
			Looper.MainLooper.Enqueue (() => ExecPendingActions (), 0);
		}

		internal void ExecuteNow (BackStackRecord record)
		{
			RunOnUiThread (() => {
				ExecPendingActions ();
				Run (record);
			});
		}

		/// <summary>Runs the committed transactions that wait; true if there were any.</summary>
		internal bool ExecPendingActions ()
		{
			if (executing)
				return false;
			bool didSomething = false;
			executing = true;
			try {
				while (true) {
					BackStackRecord next;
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

		void Run (BackStackRecord record)
		{
			if (destroyed)
				return;
			if (record.popOnly) {
				PopBackStackState ();
				return;
			}
			record.Execute ();
			if (record.addToBackStack)
				backStack.Add (record);
		}

		/// <summary>Undoes the last transaction that went on the back stack.</summary>
		bool PopBackStackState ()
		{
			if (backStack.Count == 0)
				return false;
			int last = backStack.Count - 1;
			backStack[last].Reverse ();
			backStack.RemoveAt (last);
			return true;
		}

		internal int AllocBackStackId () => nextBackStackId++;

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
			bool inactive = f.backStackNesting <= 0;
			if (!f.detached || inactive) {
				addedFragments.Remove (f);
				f.added = false;
				f.removing = true;
				MoveToState (f, inactive ? Fragment.Initializing : Fragment.Created);
				// A fragment removed before it was ever attached is simply forgotten.
				if (inactive && f.state == Fragment.Initializing && f.fragmentManager == this)
					MakeInactive (f);
			}
		}

		internal void HideFragment (Fragment f)
		{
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
					f.container = null;
					f.view = null;
					f.inLayout = false;
					break;
				case Fragment.Created:
					f.PerformDestroy ();
					f.PerformDetach ();
					if (!f.added && f.backStackNesting <= 0 || destroyed || newState == Fragment.Initializing && curState == Fragment.Initializing)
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
			f.container = container;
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
			f.container = placeholder;
		}

		void MoveToStateAtLeastCreated (Fragment f)
		{
			f.host = activity;
			f.parentFragment = parent;
			f.PerformAttach ();
			f.PerformCreate (f.savedFragmentState);
			CreateView (f, null);
		}

		internal static Type FragmentType (string name)
		{
			if (string.IsNullOrEmpty (name))
				return null;
			name = name.Replace ('$', '.');
			var candidates = new List<string> { name };
			string java = name;
			if (java.StartsWith ("com.google.android.gms.", StringComparison.Ordinal))
				java = "android.gms." + java.Substring ("com.google.android.gms.".Length);
			candidates.Add (string.Join (".", java.Split ('.').Select (p => p.Length > 0 ? char.ToUpperInvariant (p[0]) + p.Substring (1) : p)));
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies ())
				foreach (var c in candidates) {
					var t = asm.GetType (c);
					if (t != null && typeof (Fragment).IsAssignableFrom (t))
						return t;
				}
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies ()) {
				Type[] types;
				try {
					types = asm.GetTypes ();
				} catch (ReflectionTypeLoadException e) {
					types = e.Types.Where (t => t != null).ToArray ();
				}
				foreach (var t in types)
					if (t.FullName != null && typeof (Fragment).IsAssignableFrom (t)
						&& string.Equals (t.FullName.Replace ('+', '.'), name, StringComparison.OrdinalIgnoreCase))
						return t;
			}
			return null;
		}
	}

	internal sealed class FragmentManagerImpl : FragmentManager
	{
		public FragmentManagerImpl (FragmentActivity activity) : base (activity, null) { }
		public FragmentManagerImpl (Fragment parent) : base (null, parent) { }
	}

	public abstract class FragmentTransaction : Java.Lang.Object
	{
		public const int TransitFragmentFade = 4099;

		internal FragmentTransaction () { }

		public abstract FragmentTransaction Add (Fragment fragment, string tag);
		public abstract FragmentTransaction Add (int containerViewId, Fragment fragment);
		public abstract FragmentTransaction Add (int containerViewId, Fragment fragment, string tag);
		public abstract FragmentTransaction Replace (int containerViewId, Fragment fragment);
		public abstract FragmentTransaction Replace (int containerViewId, Fragment fragment, string tag);
		public abstract FragmentTransaction Remove (Fragment fragment);
		public abstract FragmentTransaction Hide (Fragment fragment);
		public abstract FragmentTransaction Show (Fragment fragment);
		public abstract FragmentTransaction Detach (Fragment fragment);
		public abstract FragmentTransaction Attach (Fragment fragment);
		public abstract bool IsEmpty { get; }
		public abstract FragmentTransaction SetCustomAnimations (int enter, int exit);
		public abstract FragmentTransaction SetTransition (int transit);
		public abstract FragmentTransaction DisallowAddToBackStack ();
		public abstract int Commit ();
		public abstract int CommitAllowingStateLoss ();
		public abstract void CommitNow ();
		public abstract void CommitNowAllowingStateLoss ();
	}

	/// <summary>A transaction: its operations, kept after it ran when it went on the back stack.</summary>
	internal sealed class BackStackRecord : FragmentTransaction
	{
		enum Cmd { Add, Replace, Remove, Hide, Show, Detach, Attach }

		sealed class Op
		{
			public Cmd cmd;
			public Fragment fragment;
			public List<Fragment> removed;
		}

		readonly FragmentManager manager;
		readonly List<Op> ops = new List<Op> ();
		internal bool addToBackStack;
		bool allowAddToBackStack = true;
		bool committed;
		int id = -1;
		internal int transition;

		internal bool popOnly;

		public BackStackRecord (FragmentManager manager) { this.manager = manager; }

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

		public override FragmentTransaction Add (Fragment fragment, string tag) => DoAdd (0, fragment, tag, Cmd.Add);
		public override FragmentTransaction Add (int containerViewId, Fragment fragment) => DoAdd (containerViewId, fragment, null, Cmd.Add);
		public override FragmentTransaction Add (int containerViewId, Fragment fragment, string tag) => DoAdd (containerViewId, fragment, tag, Cmd.Add);

		public override FragmentTransaction Replace (int containerViewId, Fragment fragment) => Replace (containerViewId, fragment, null);

		public override FragmentTransaction Replace (int containerViewId, Fragment fragment, string tag)
		{
			if (containerViewId == 0)
				throw new ArgumentException ("Must use non-zero containerViewId");
			return DoAdd (containerViewId, fragment, tag, Cmd.Replace);
		}

		public override FragmentTransaction Remove (Fragment fragment) { AddOp (Cmd.Remove, fragment); return this; }
		public override FragmentTransaction Hide (Fragment fragment) { AddOp (Cmd.Hide, fragment); return this; }
		public override FragmentTransaction Show (Fragment fragment) { AddOp (Cmd.Show, fragment); return this; }
		public override FragmentTransaction Detach (Fragment fragment) { AddOp (Cmd.Detach, fragment); return this; }
		public override FragmentTransaction Attach (Fragment fragment) { AddOp (Cmd.Attach, fragment); return this; }

		public override bool IsEmpty => ops.Count == 0;

		public override FragmentTransaction SetCustomAnimations (int enter, int exit) => this;
		public override FragmentTransaction SetTransition (int transit) { transition = transit; return this; }

		public override FragmentTransaction DisallowAddToBackStack ()
		{
			if (addToBackStack)
				throw new InvalidOperationException ("This transaction is already being added to the back stack");
			allowAddToBackStack = false;
			return this;
		}

		public override int Commit () => CommitInternal (false);
		public override int CommitAllowingStateLoss () => CommitInternal (true);

		int CommitInternal (bool allowStateLoss)
		{
			MarkCommitted ();
			id = addToBackStack ? manager.AllocBackStackId () : -1;
			manager.Enqueue (this);
			return id;
		}

		public override void CommitNow ()
		{
			DisallowAddToBackStack ();
			MarkCommitted ();
			manager.ExecuteNow (this);
		}

		public override void CommitNowAllowingStateLoss () => CommitNow ();

		void MarkCommitted ()
		{
			if (committed)
				throw new InvalidOperationException ("commit already called");
			committed = true;
		}

		/// <summary>Runs the operations, each fragment then moved to the manager's state.</summary>
		internal void Execute ()
		{
			if (addToBackStack)
				foreach (var op in ops)
					if (op.fragment != null)
						op.fragment.backStackNesting++;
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
					op.removed = new List<Fragment> ();
					foreach (var old in manager.addedFragments.ToList ()) {
						if (old == f || old.containerId != f.containerId)
							continue;
						op.removed.Add (old);
						if (addToBackStack)
							old.backStackNesting++;
						manager.RemoveFragment (old);
					}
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

		/// <summary>Undoes the operations, last first (popping the back stack).</summary>
		internal void Reverse ()
		{
			for (int i = ops.Count - 1; i >= 0; i--) {
				var op = ops[i];
				var f = op.fragment;
				if (f == null)
					continue;
				f.backStackNesting--;
				switch (op.cmd) {
				case Cmd.Add:
					manager.RemoveFragment (f);
					break;
				case Cmd.Replace:
					manager.RemoveFragment (f);
					if (op.removed != null)
						foreach (var old in op.removed) {
							old.backStackNesting--;
							manager.AddFragment (old, true);
						}
					break;
				case Cmd.Remove:
					manager.AddFragment (f, true);
					break;
				case Cmd.Hide:
					manager.ShowFragment (f);
					break;
				case Cmd.Show:
					manager.HideFragment (f);
					break;
				case Cmd.Detach:
					manager.AttachFragment (f);
					break;
				case Cmd.Attach:
					manager.DetachFragment (f);
					break;
				}
			}
		}
	}
}
