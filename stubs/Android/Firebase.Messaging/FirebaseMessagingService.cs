// Stands in for Firebase Cloud Messaging on the device (com.google.firebase.messaging:
// FirebaseMessagingService and RemoteMessage). There is no FCM connection: the device gives a
// push message with FirebaseMessagingService.Deliver(data, title, body). It is handed to the
// app's FirebaseMessagingService subclass, which is started as a service through the runtime
// (Context.StartService, as the MESSAGING_EVENT intent would start it), and whose
// OnMessageReceived then runs on a background thread, as FCM runs it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Firebase.Messaging
{
	public sealed class RemoteMessage : Java.Lang.Object
	{
		readonly Notification notification;

		internal RemoteMessage (IDictionary<string, string> data, Notification notification)
		{
			Data = new Dictionary<string, string> (data ?? new Dictionary<string, string> ());
			this.notification = notification;
			MessageId = Guid.NewGuid ().ToString ("N");
		}

		/// <summary>The message's data payload.</summary>
		public IDictionary<string, string> Data { get; }
		public string MessageId { get; }

		/// <summary>The notification part, or null for a data-only message.</summary>
		public Notification GetNotification () => notification;

		public sealed class Notification : Java.Lang.Object
		{
			internal Notification (string title, string body)
			{
				Title = title;
				Body = body;
			}

			public string Title { get; }
			public string Body { get; }
		}
	}

	public class FirebaseMessagingService : Service
	{
		internal const string ActionMessagingEvent = "com.google.firebase.MESSAGING_EVENT";
		const string ExtraMessage = "google.message_id";
		static readonly ConcurrentDictionary<string, RemoteMessage> inbox = new ConcurrentDictionary<string, RemoteMessage> ();

		public FirebaseMessagingService () { }

		public virtual void OnMessageReceived (RemoteMessage message) { }

		public override IBinder OnBind (Intent intent) => null;

		public override StartCommandResult OnStartCommand (Intent intent, StartCommandFlags flags, int startId)
		{
			string id = intent?.GetStringExtra (ExtraMessage);
			if (id != null && inbox.TryRemove (id, out var message)) {
				var thread = new Thread (() => {
					try {
						OnMessageReceived (message);
					} catch (Exception e) {
						Console.Error.WriteLine ("FirebaseMessagingService: " + e);
					} finally {
						StopSelf (startId);
					}
				}) { IsBackground = true, Name = "Firebase-Messaging-Intent-Handle" };
				thread.Start ();
			}
			return StartCommandResult.NotSticky;
		}

		/// <summary>The device's entry point for a push message: data is the message's data
		/// payload; title and body, when given, make the notification part. Returns false when the
		/// app has no FirebaseMessagingService.</summary>
		public static bool Deliver (IDictionary<string, string> data, string title = null, string body = null)
		{
			var type = AppServiceType (typeof (FirebaseMessagingService));
			if (type == null)
				return false;
			var notification = title != null || body != null ? new RemoteMessage.Notification (title, body) : null;
			var message = new RemoteMessage (data, notification);
			inbox[message.MessageId] = message;
			Start (type, ActionMessagingEvent, intent => intent.PutExtra (ExtraMessage, message.MessageId));
			return true;
		}

		/// <summary>The app's non-abstract subclass of <paramref name="baseType"/>, or null.</summary>
		internal static Type AppServiceType (Type baseType)
		{
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies ()) {
				if (assembly == typeof (FirebaseMessagingService).Assembly || assembly.IsDynamic)
					continue;
				Type[] types;
				try {
					types = assembly.GetTypes ();
				} catch (ReflectionTypeLoadException e) {
					types = e.Types.Where (t => t != null).ToArray ();
				}
				var found = types.FirstOrDefault (t => !t.IsAbstract && baseType.IsAssignableFrom (t) && t != baseType);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>Starts the service through the runtime when the app runs; otherwise makes it
		/// directly and runs OnCreate and OnStartCommand.</summary>
		internal static void Start (Type serviceType, string action, Action<Intent> fill)
		{
			var context = Application.Context;
			Intent intent = context != null ? new Intent (context, serviceType) : new Intent ();
			intent.SetAction (action);
			fill (intent);
			if (context != null) {
				context.StartService (intent);
				return;
			}
			var service = (Service) Activator.CreateInstance (serviceType);
			service.OnCreate ();
			service.OnStartCommand (intent, 0, 1);
		}
	}
}
