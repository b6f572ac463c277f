// Stand-in for the Android Support library's LoaderManager (v4): the loaders of a fragment. A loader
// made by the callbacks' OnCreateLoader starts when the fragment has started (at once if it has) and
// its result goes to OnLoadFinished; restarting a loader replaces the old one.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;

namespace Android.Support.V4.App
{
	public abstract class LoaderManager : Java.Lang.Object
	{
		public interface ILoaderCallbacks : IJavaObject
		{
			Loader OnCreateLoader (int id, Bundle args);
			void OnLoadFinished (Loader loader, Java.Lang.Object data);
			void OnLoaderReset (Loader loader);
		}

		public abstract Loader RestartLoader (int id, Bundle args, ILoaderCallbacks callback);
	}

	internal sealed class LoaderManagerImpl : LoaderManager
	{
		sealed class LoaderInfo
		{
			public Loader loader;
			public ILoaderCallbacks callbacks;
			public bool haveData;
		}

		readonly Dictionary<int, LoaderInfo> loaders = new Dictionary<int, LoaderInfo> ();
		bool started;

		LoaderInfo Create (int id, Bundle args, ILoaderCallbacks callback)
		{
			var loader = callback.OnCreateLoader (id, args);
			if (loader == null)
				throw new ArgumentException ("Object returned from onCreateLoader must not be null");
			loader.Id = id;
			var info = new LoaderInfo { loader = loader, callbacks = callback };
			loader.onLoadComplete = (l, data) => {
				if (loaders.TryGetValue (id, out var current) && current == info) {
					info.haveData = true;
					info.callbacks.OnLoadFinished (l, data);
				}
			};
			loaders[id] = info;
			if (started)
				loader.StartLoading ();
			return info;
		}

		public override Loader RestartLoader (int id, Bundle args, ILoaderCallbacks callback)
		{
			if (loaders.TryGetValue (id, out var old)) {
				loaders.Remove (id);
				old.loader.Abandon ();
				if (old.haveData)
					old.callbacks.OnLoaderReset (old.loader);
				old.loader.Reset ();
			}
			return Create (id, args, callback).loader;
		}

		void DestroyLoader (int id)
		{
			if (!loaders.TryGetValue (id, out var info))
				return;
			loaders.Remove (id);
			if (info.haveData)
				info.callbacks.OnLoaderReset (info.loader);
			info.loader.Reset ();
		}

		internal void DoStart ()
		{
			if (started)
				return;
			started = true;
			foreach (var info in loaders.Values.ToList ())
				if (!info.loader.IsStarted)
					info.loader.StartLoading ();
		}

		internal void DoStop ()
		{
			if (!started)
				return;
			started = false;
			foreach (var info in loaders.Values.ToList ())
				info.loader.StopLoading ();
		}

		internal void DoDestroy ()
		{
			foreach (var id in loaders.Keys.ToList ())
				DestroyLoader (id);
		}
	}
}
