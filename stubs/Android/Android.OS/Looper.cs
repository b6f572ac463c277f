// Stand-in for Android's main Looper: the app's one UI thread and its message queue.
// Work posted here (Handler.Post, Activity.RunOnUiThread, continuations after await on the UI thread)
// runs on that thread, one item at a time, in order of due time.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
	public class Looper : Java.Lang.Object
	{
		static readonly object gate = new object ();
		static Looper main;

		readonly List<(long due, long seq, Action action)> queue = new List<(long, long, Action)> ();
		readonly Thread thread;
		long seq;
		bool running;

		Looper ()
		{
			thread = new Thread (Loop) { IsBackground = true, Name = "main" };
			thread.Start ();
		}

		public static Looper MainLooper {
			get {
				lock (gate)
					return main ??= new Looper ();
			}
		}

		public bool IsCurrentThread => Thread.CurrentThread == thread;

		static long Now => System.Environment.TickCount64;

		internal void Enqueue (Action action, long delayMillis)
		{
			lock (queue) {
				queue.Add ((Now + Math.Max (0, delayMillis), seq++, action));
				Monitor.PulseAll (queue);
			}
		}

		/// <summary>Runs the action on the UI thread and waits for it; rethrows what it throws.</summary>
		public void Send (Action action)
		{
			if (IsCurrentThread) {
				action ();
				return;
			}
			Exception error = null;
			using var done = new ManualResetEventSlim ();
			Enqueue (() => {
				try { action (); } catch (Exception e) { error = e; } finally { done.Set (); }
			}, 0);
			done.Wait ();
			if (error != null)
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture (error).Throw ();
		}

		/// <summary>True when nothing runs on the UI thread and nothing is due within the given time.</summary>
		public bool IsIdle (long withinMillis = 0)
		{
			lock (queue) {
				if (running)
					return false;
				long now = Now;
				foreach (var e in queue)
					if (e.due <= now + withinMillis)
						return false;
				return true;
			}
		}

		/// <summary>Called with each exception that escapes work on the UI thread (Android would crash the app).</summary>
		public static event Action<Exception> UncaughtException;

		void Loop ()
		{
			SynchronizationContext.SetSynchronizationContext (new LooperSynchronizationContext (this));
			while (true) {
				Action next = null;
				lock (queue) {
					running = false;
					while (next == null) {
						long now = Now;
						int best = -1;
						for (int i = 0; i < queue.Count; i++)
							if (best < 0 || queue[i].due < queue[best].due || (queue[i].due == queue[best].due && queue[i].seq < queue[best].seq))
								best = i;
						if (best >= 0 && queue[best].due <= now) {
							next = queue[best].action;
							queue.RemoveAt (best);
							running = true;
						} else
							Monitor.Wait (queue, best < 0 ? Timeout.Infinite : (int) Math.Min (int.MaxValue, queue[best].due - now));
					}
				}
				try {
					next ();
				} catch (Exception e) {
					if (UncaughtException == null)
						Console.Error.WriteLine (e);
					else
						UncaughtException (e);
				}
			}
		}

		sealed class LooperSynchronizationContext : SynchronizationContext
		{
			readonly Looper looper;
			public LooperSynchronizationContext (Looper looper) { this.looper = looper; }
			public override void Post (SendOrPostCallback d, object state) => looper.Enqueue (() => d (state), 0);
			public override void Send (SendOrPostCallback d, object state) => looper.Send (() => d (state));
			public override SynchronizationContext CreateCopy () => this;
		}
	}

	public class Handler : Java.Lang.Object
	{
		readonly Looper looper;

		public Handler () : this (Looper.MainLooper) { }
		public Handler (Looper looper) { this.looper = looper ?? Looper.MainLooper; }

		public bool Post (Action action)
		{
			looper.Enqueue (action, 0);
			return true;
		}

		public bool PostDelayed (Action action, long delayMillis)
		{
			looper.Enqueue (action, delayMillis);
			return true;
		}

		public bool Post (Java.Lang.IRunnable r) => Post (r.Run);

		public bool PostDelayed (Java.Lang.IRunnable r, long delayMillis) => PostDelayed (r.Run, delayMillis);
	}
}
