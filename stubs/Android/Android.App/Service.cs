// Stand-in for Android's Service and IntentService: background work started or bound by the app.
// The runtime (ActivityThread) creates a service for StartService/BindService, calls OnCreate,
// OnStartCommand / OnBind and, once it is neither started nor bound, OnDestroy. An IntentService
// handles its intents one after another on a worker thread and stops itself when none are left.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Android.OS;

namespace Android.App
{
	public enum StartCommandResult
	{
		Sticky = 1,
		NotSticky = 2,
		RedeliverIntent = 3,
	}

	[Flags]
	public enum StartCommandFlags
	{
	}

	public abstract class Service : ContextWrapper
	{
		protected Service () { }

		public Application Application => Android.App.Application.Current;

		public virtual void OnCreate () { }
		public virtual StartCommandResult OnStartCommand (Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
		public abstract IBinder OnBind (Intent intent);
		public virtual void OnDestroy () { }

		public void StopSelf () => ActivityThread.StopSelf (this, -1);
		public void StopSelf (int startId) => ActivityThread.StopSelf (this, startId);
	}

	public abstract class IntentService : Service
	{
		readonly string name;
		readonly object gate = new object ();
		readonly Queue<(Intent intent, int startId)> queue = new Queue<(Intent, int)> ();
		bool working;
		volatile bool destroyed;

		protected IntentService () { }
		protected IntentService (string name) { this.name = name; }

		public bool IntentRedelivery { get; private set; }

		protected abstract void OnHandleIntent (Intent intent);

		public override IBinder OnBind (Intent intent) => null;

		public override void OnDestroy ()
		{
			destroyed = true;
			base.OnDestroy ();
		}

		public override StartCommandResult OnStartCommand (Intent intent, StartCommandFlags flags, int startId)
		{
			lock (gate) {
				queue.Enqueue ((intent, startId));
				if (!working) {
					working = true;
					var t = new Thread (Work) { IsBackground = true, Name = "IntentService[" + (name ?? GetType ().Name) + "]" };
					t.Start ();
				}
			}
			return IntentRedelivery ? StartCommandResult.RedeliverIntent : StartCommandResult.NotSticky;
		}

		void Work ()
		{
			while (true) {
				(Intent intent, int startId) item;
				lock (gate) {
					if (queue.Count == 0 || destroyed) {
						working = false;
						return;
					}
					item = queue.Dequeue ();
				}
				try {
					OnHandleIntent (item.intent);
				} catch (Exception e) {
					ActivityThread.ReportUncaught (e);
				}
				StopSelf (item.startId);
			}
		}
	}
}
