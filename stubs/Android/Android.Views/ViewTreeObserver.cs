// Stand-in for Android's ViewTreeObserver: global-layout listeners. With no rendering, a layout pass
// "happens" on the UI thread soon after a listener is added: every listener then registered is called.
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;

namespace Android.Views
{
	public sealed class ViewTreeObserver : Java.Lang.Object
	{
		readonly List<IOnGlobalLayoutListener> listeners = new List<IOnGlobalLayoutListener> ();
		bool scheduled;

		internal ViewTreeObserver () { }

		public interface IOnGlobalLayoutListener : IJavaObject
		{
			void OnGlobalLayout ();
		}

		sealed class GlobalLayoutImplementor : Java.Lang.Object, IOnGlobalLayoutListener
		{
			public EventHandler Handler;
			public object Sender;
			public void OnGlobalLayout () => Handler?.Invoke (Sender, EventArgs.Empty);
		}

		/// <summary>
		/// Always true in this stub, while on Android an observer stops being alive once its view
		/// is attached to a window, and further calls on it then throw.
		/// </summary>
		public bool IsAlive => true;

		public void AddOnGlobalLayoutListener (IOnGlobalLayoutListener listener)
		{
			lock (listeners)
				listeners.Add (listener);
			ScheduleLayout ();
		}

		public void RemoveOnGlobalLayoutListener (IOnGlobalLayoutListener listener)
		{
			lock (listeners)
				listeners.Remove (listener);
		}

		public void RemoveGlobalOnLayoutListener (IOnGlobalLayoutListener listener) => RemoveOnGlobalLayoutListener (listener);

		readonly Dictionary<EventHandler, GlobalLayoutImplementor> handlers = new Dictionary<EventHandler, GlobalLayoutImplementor> ();

		public event EventHandler GlobalLayout {
			add {
				var impl = new GlobalLayoutImplementor { Handler = value, Sender = this };
				lock (listeners)
					handlers[value] = impl;
				AddOnGlobalLayoutListener (impl);
			}
			remove {
				GlobalLayoutImplementor impl;
				lock (listeners)
					if (handlers.TryGetValue (value, out impl))
						handlers.Remove (value);
				if (impl != null)
					RemoveOnGlobalLayoutListener (impl);
			}
		}

		void ScheduleLayout ()
		{
			lock (listeners) {
				if (scheduled)
					return;
				scheduled = true;
			}
			Looper.MainLooper.Enqueue (DispatchOnGlobalLayout, 0);
		}

		/// <summary>Calls every registered listener (each may remove itself).</summary>
		public void DispatchOnGlobalLayout ()
		{
			IOnGlobalLayoutListener[] now;
			lock (listeners) {
				scheduled = false;
				now = listeners.ToArray ();
			}
			foreach (var l in now) {
				bool stillThere;
				lock (listeners)
					stillThere = listeners.Contains (l);
				if (stillThere)
					l.OnGlobalLayout ();
			}
		}
	}
}
