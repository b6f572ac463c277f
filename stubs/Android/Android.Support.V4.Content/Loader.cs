// Stand-in for the Android Support library's Loader and CursorLoader (v4): a loader loads its data
// away from the UI thread once it is started and delivers the result on the UI thread to the
// listener its LoaderManager registered. A CursorLoader queries the context's ContentResolver.
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Database;
using Android.OS;

namespace Android.Support.V4.Content
{
	public class Loader : Java.Lang.Object
	{
		internal Action<Loader, Java.Lang.Object> onLoadComplete;
		int loadGeneration;

		public Loader (Context context)
		{
			Context = context?.ApplicationContext ?? context;
		}

		public Context Context { get; }
		public int Id { get; internal set; }
		public bool IsStarted { get; private set; }
		public bool IsAbandoned { get; private set; }
		public bool IsReset { get; private set; } = true;

		public void StartLoading ()
		{
			IsStarted = true;
			IsReset = false;
			IsAbandoned = false;
			OnStartLoading ();
		}

		public void StopLoading ()
		{
			IsStarted = false;
			OnStopLoading ();
		}

		public void Abandon ()
		{
			IsAbandoned = true;
			loadGeneration++;
		}

		public void Reset ()
		{
			OnReset ();
			IsReset = true;
			IsStarted = false;
			IsAbandoned = false;
			loadGeneration++;
		}

		public void ForceLoad () => OnForceLoad ();

		protected virtual void OnStartLoading () { }
		protected virtual void OnStopLoading () { }
		protected virtual void OnReset () { }
		protected virtual void OnForceLoad () { }

		/// <summary>Sends the result to the listener (on the UI thread), unless the load was abandoned.</summary>
		public virtual void DeliverResult (Java.Lang.Object data)
		{
			onLoadComplete?.Invoke (this, data);
		}

		internal int Generation => loadGeneration;
	}

	public abstract class AsyncTaskLoader : Loader
	{
		protected AsyncTaskLoader (Context context) : base (context) { }

		public abstract Java.Lang.Object LoadInBackground ();

		/// <summary>
		/// A second ForceLoad while a load is running starts another task without cancelling the
		/// first, so both results can be delivered; the library's AsyncTaskLoader cancels the
		/// running load before it starts a new one.
		/// </summary>
		protected override void OnForceLoad ()
		{
			int generation = Generation;
			Task.Run (() => {
				Java.Lang.Object result = null;
				Exception error = null;
				try {
					result = LoadInBackground ();
				} catch (Exception e) {
					error = e;
				}
				Looper.MainLooper.Enqueue (() => {
					if (error != null)
						throw error;
					if (generation == Generation && !IsAbandoned && !IsReset)
						DeliverResult (result);
				}, 0);
			});
		}
	}

	public class CursorLoader : AsyncTaskLoader
	{
		ICursor cursor;

		public CursorLoader (Context context, Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) : base (context)
		{
			Uri = uri;
			Projection = projection;
			Selection = selection;
			SelectionArgs = selectionArgs;
			SortOrder = sortOrder;
		}

		public Android.Net.Uri Uri { get; set; }
		public string[] Projection { get; set; }
		public string Selection { get; set; }
		public string[] SelectionArgs { get; set; }
		public string SortOrder { get; set; }

		public override Java.Lang.Object LoadInBackground () =>
			Context.ContentResolver.Query (Uri, Projection, Selection, SelectionArgs, SortOrder) as Java.Lang.Object;

		/// <summary>
		/// A new cursor replaces the old one without closing it, and no content observer is
		/// registered; the library's CursorLoader closes the previous cursor and reloads when the
		/// queried data changes.
		/// </summary>
		public override void DeliverResult (Java.Lang.Object data)
		{
			cursor = data as ICursor;
			if (IsStarted)
				base.DeliverResult (data);
		}

		protected override void OnStartLoading ()
		{
			if (cursor != null)
				DeliverResult ((Java.Lang.Object) cursor);
			else
				ForceLoad ();
		}

		protected override void OnReset ()
		{
			cursor?.Close ();
			cursor = null;
		}
	}
}
