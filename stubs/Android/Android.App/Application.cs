// Stand-in for Android's Application: the app's process-wide object, created first by the runtime.
// Application.Context is that object from the moment its constructor starts, as on Android where the
// app's context is usable inside the Application constructor.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
	public class Application : ContextWrapper
	{
		static Application current;
		public Application (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { current = this; }

		/// <summary>The app's global context: the Application object.</summary>
		public static Context Context => current;

		internal static Application Current => current;

		public virtual void OnCreate () { }

		public override Context ApplicationContext => this;

		readonly List<IActivityLifecycleCallbacks> lifecycleCallbacks = new List<IActivityLifecycleCallbacks> ();
		internal IActivityLifecycleCallbacks[] LifecycleCallbacks { get { lock (lifecycleCallbacks) return lifecycleCallbacks.ToArray (); } }

		public interface IActivityLifecycleCallbacks : IJavaObject
		{
			void OnActivityCreated (Activity activity, Bundle savedInstanceState);
			void OnActivityStarted (Activity activity);
			void OnActivityResumed (Activity activity);
			void OnActivityPaused (Activity activity);
			void OnActivityStopped (Activity activity);
			void OnActivitySaveInstanceState (Activity activity, Bundle outState);
			void OnActivityDestroyed (Activity activity);
		}
	}
}
