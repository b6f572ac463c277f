// Stands in for Google Play Services' Tasks API (com.google.android.gms.tasks: Task and its
// completion listener). A stand-in Task is completed by the stand-in API that made it; its
// listeners run on the UI thread.
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Runtime;

namespace Android.Gms.Tasks
{
	/// <summary>
	/// A task completes once, by SetResult or SetException, and each listener, early or late, gets
	/// one OnComplete call on the main looper.
	/// </summary>
	public interface IOnCompleteListener : IJavaObject
	{
		void OnComplete (Task task);
	}

	public abstract class Task : Java.Lang.Object
	{
		protected Task () { }
		public abstract bool IsSuccessful { get; }
		public abstract bool IsCanceled { get; }
		public abstract Java.Lang.Exception Exception { get; }
		/// <summary>The task's result; throws the task's exception when it failed.</summary>
		public abstract Java.Lang.Object Result { get; }
		public abstract Task AddOnCompleteListener (Activity activity, IOnCompleteListener listener);

		internal static Task FromResult (Java.Lang.Object result)
		{
			var t = new Completion ();
			t.SetResult (result);
			return t;
		}

		internal static Task FromException (Java.Lang.Exception error)
		{
			var t = new Completion ();
			t.SetException (error);
			return t;
		}

		internal sealed class Completion : Task
		{
			readonly object gate = new object ();
			readonly List<IOnCompleteListener> listeners = new List<IOnCompleteListener> ();
			bool complete, canceled;
			Java.Lang.Object result;
			Java.Lang.Exception exception;
			public override bool IsSuccessful { get { lock (gate) return complete && !canceled && exception == null; } }
			public override bool IsCanceled { get { lock (gate) return canceled; } }
			public override Java.Lang.Exception Exception { get { lock (gate) return exception; } }

			public override Java.Lang.Object Result {
				get {
					lock (gate) {
						if (!complete)
							throw new Java.Lang.Exception ("Task is not yet complete");
						if (canceled)
							throw new Java.Lang.Exception ("Task was cancelled");
						if (exception != null)
							throw exception;
						return result;
					}
				}
			}
			/// <summary>
			/// The activity is ignored, so the listener is not removed when the activity stops, as
			/// it is in Play Services.
			/// </summary>
			public override Task AddOnCompleteListener (Activity activity, IOnCompleteListener listener) => Add (listener);

			Task Add (IOnCompleteListener listener)
			{
				bool now;
				lock (gate) {
					now = complete;
					if (!now)
						listeners.Add (listener);
				}
				if (now)
					Looper.MainLooper.Enqueue (() => listener.OnComplete (this), 0);
				return this;
			}

			internal void SetResult (Java.Lang.Object value) => Finish (() => result = value);
			internal void SetException (Java.Lang.Exception error) => Finish (() => exception = error);

			void Finish (Action set)
			{
				IOnCompleteListener[] toCall;
				lock (gate) {
					if (complete)
						throw new InvalidOperationException ("Task is already complete");
					set ();
					complete = true;
					toCall = listeners.ToArray ();
					listeners.Clear ();
				}
				foreach (var l in toCall)
					Looper.MainLooper.Enqueue (() => l.OnComplete (this), 0);
			}
		}
	}
}
