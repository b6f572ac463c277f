// Stand-in for Android's AsyncTask: OnPreExecute on the UI thread, DoInBackground on a worker,
// OnPostExecute with its result back on the UI thread.
using System.Threading.Tasks;

namespace Android.OS
{
	public enum AsyncTaskStatus { Pending, Running, Finished }

	public abstract class AsyncTask : Java.Lang.Object
	{
		protected AsyncTask () { }

		AsyncTaskStatus status = AsyncTaskStatus.Pending;

		protected virtual void OnPreExecute () { }
		protected abstract Java.Lang.Object DoInBackground (params Java.Lang.Object[] @params);
		protected virtual void OnPostExecute (Java.Lang.Object result) { }

		public AsyncTask Execute (params Java.Lang.Object[] @params)
		{
			if (status != AsyncTaskStatus.Pending)
				throw new Java.Lang.IllegalStateException ("Cannot execute task: the task has already been executed.");
			status = AsyncTaskStatus.Running;
			OnPreExecute ();
			Task.Run (() => {
				Java.Lang.Object result = null;
				try {
					result = DoInBackground (@params);
				} finally {
					Looper.MainLooper.Enqueue (() => {
						status = AsyncTaskStatus.Finished;
						OnPostExecute (result);
					}, 0);
				}
			});
			return this;
		}
	}
}
