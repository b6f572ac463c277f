// Stand-in for the Android Support library's Fragment (v4): a part of a screen with its own view,
// added to an activity's or a parent fragment's container by a fragment transaction. Its lifecycle
// is driven by the FragmentManager that holds it (see FragmentManager.cs), in Android's order.
using System;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.Support.V4.App
{
	using View = Android.Views.View;

	public class Fragment : Java.Lang.Object
	{
		// The states a fragment moves through, in order.
		internal const int Initializing = 0;
		internal const int Created = 1;
		internal const int ActivityCreated = 2;
		internal const int Started = 3;
		internal const int Resumed = 4;

		internal int state = Initializing;
		internal int index = -1;
		internal bool added;
		internal bool removing;
		internal bool hidden;
		internal bool detached;
		internal bool fromLayout;
		internal bool inLayout;
		internal int fragmentId;
		internal int containerId;
		internal string tag;
		internal FragmentManager fragmentManager;
		internal FragmentActivity host;
		internal Fragment parentFragment;
		internal FragmentManager childFragmentManager;
		internal View view;
		internal Bundle savedFragmentState;
		internal bool userVisibleHint = true;
		Bundle arguments;

		public Fragment () { }

		internal static Fragment Instantiate (Context context, string fname, Bundle args)
		{
			var type = FragmentManager.FragmentType (fname);
			if (type == null)
				throw new InvalidOperationException ("Unable to instantiate fragment " + fname + ": make sure class name exists, is public, and has an empty constructor that is public");
			var f = (Fragment) Activator.CreateInstance (type);
			if (args != null)
				f.Arguments = args;
			return f;
		}

		// ---- where the fragment is ----

		public FragmentActivity Activity => host;
		public Context Context => host;
		public Resources Resources {
			get {
				if (host == null)
					throw new InvalidOperationException ("Fragment " + this + " not attached to Activity");
				return host.Resources;
			}
		}

		public FragmentManager FragmentManager => fragmentManager;

		public FragmentManager ChildFragmentManager {
			get {
				if (childFragmentManager == null) {
					childFragmentManager = new FragmentManager (this);
					// The new manager catches up with this fragment's state.
					childFragmentManager.DispatchTo (state);
				}
				return childFragmentManager;
			}
		}

		public Fragment ParentFragment => parentFragment;

		internal LoaderManagerImpl loaderManager;
		public LoaderManager LoaderManager => loaderManager ??= new LoaderManagerImpl ();
		public View View => view;

		public Bundle Arguments {
			get => arguments;
			set {
				if (index >= 0 && fragmentManager != null && fragmentManager.IsStateSaved)
					throw new InvalidOperationException ("Fragment already active and state has been saved");
				arguments = value;
			}
		}

		public bool IsAdded => host != null && added;

		/// <summary>
		/// The hint is only stored here; in the library, a false hint set before the fragment
		/// starts defers its start.
		/// </summary>
		public virtual bool UserVisibleHint {
			get => userVisibleHint;
			set => userVisibleHint = value;
		}

		/// <summary>
		/// Empty in this stub; the library records the menu visibility and may refresh the options
		/// menu when the fragment is added.
		/// </summary>
		public virtual void SetMenuVisibility (bool menuVisible) { }

		// The inflater handed to OnCreateView (a dialog fragment makes its dialog here first).
		internal virtual LayoutInflater GetLayoutInflaterForView (Bundle savedInstanceState) =>
			LayoutInflater.From (host);

		// ---- what the fragment asks of its activity ----

		public void StartActivity (Intent intent)
		{
			if (host == null)
				throw new InvalidOperationException ("Fragment " + this + " not attached to Activity");
			host.StartActivity (intent);
		}

		public void StartActivityForResult (Intent intent, int requestCode)
		{
			if (host == null)
				throw new InvalidOperationException ("Fragment " + this + " not attached to Activity");
			host.StartActivityFromFragment (this, intent, requestCode);
		}

		// ---- lifecycle, overridden by the app ----

		public virtual void OnAttach (Context context)
		{
			if (host != null)
				OnAttach ((Android.App.Activity) host);
		}

		public virtual void OnAttach (Android.App.Activity activity) { }

		public virtual void OnCreate (Bundle savedInstanceState) { }
		public virtual View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
		public virtual void OnViewCreated (View view, Bundle savedInstanceState) { }
		public virtual void OnActivityCreated (Bundle savedInstanceState) { }
		public virtual void OnStart () { }
		public virtual void OnResume () { }
		public virtual void OnSaveInstanceState (Bundle outState) { }
		public virtual void OnPause () { }
		public virtual void OnStop () { }
		public virtual void OnDestroyView () { }
		public virtual void OnDestroy () { }
		public virtual void OnDetach () { }

		public virtual void OnActivityResult (int requestCode, int resultCode, Intent data) { }
		public virtual void OnCreateContextMenu (IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo) { }

		public override string ToString ()
		{
			var s = GetType ().Name + "{" + GetHashCode ().ToString ("x");
			if (index >= 0)
				s += " #" + index;
			if (fragmentId != 0)
				s += " id=0x" + fragmentId.ToString ("x");
			if (tag != null)
				s += " " + tag;
			return s + "}";
		}

		// ---- the steps the manager drives (each calls the app's callback) ----

		internal virtual void PerformAttach ()
		{
			OnAttach ((Context) host);
		}

		internal virtual void PerformCreate (Bundle savedInstanceState)
		{
			OnCreate (savedInstanceState);
			state = Created;
			childFragmentManager?.DispatchTo (Created);
		}

		internal virtual void PerformActivityCreated (Bundle savedInstanceState)
		{
			OnActivityCreated (savedInstanceState);
			state = ActivityCreated;
			childFragmentManager?.DispatchTo (ActivityCreated);
		}

		internal virtual void PerformStart ()
		{
			childFragmentManager?.ExecPendingActions ();
			OnStart ();
			loaderManager?.DoStart ();
			state = Started;
			childFragmentManager?.DispatchTo (Started);
		}

		internal virtual void PerformResume ()
		{
			childFragmentManager?.ExecPendingActions ();
			OnResume ();
			state = Resumed;
			childFragmentManager?.DispatchTo (Resumed);
			childFragmentManager?.ExecPendingActions ();
		}

		internal virtual void PerformPause ()
		{
			childFragmentManager?.DispatchTo (Started);
			state = Started;
			OnPause ();
		}

		internal virtual void PerformStop ()
		{
			childFragmentManager?.DispatchTo (ActivityCreated);
			state = ActivityCreated;
			OnStop ();
			loaderManager?.DoStop ();
		}

		internal virtual void PerformDestroyView ()
		{
			childFragmentManager?.DispatchTo (Created);
			state = Created;
			OnDestroyView ();
		}

		internal virtual void PerformDestroy ()
		{
			childFragmentManager?.DispatchTo (Initializing);
			childFragmentManager = null;
			state = Initializing;
			OnDestroy ();
			loaderManager?.DoDestroy ();
			loaderManager = null;
		}

		internal virtual void PerformDetach ()
		{
			OnDetach ();
		}

		internal void PerformSaveInstanceState (Bundle outState)
		{
			OnSaveInstanceState (outState);
			childFragmentManager?.SaveFragmentStates (outState);
		}
	}
}
