// Stands in for Firebase Cloud Messaging on the device (com.google.firebase.messaging:
// FirebaseMessagingService and RemoteMessage). There is no FCM connection: the device gives a
// push message with FirebaseMessagingService.Deliver(data, title, body). It is handed to the
// app's FirebaseMessagingService subclass, which the MESSAGING_EVENT intent starts as the service
// the manifest names for it, and whose OnMessageReceived then runs on a background thread, as FCM
// runs it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;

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
		/// app's manifest has no service for the MESSAGING_EVENT action.</summary>
		public static bool Deliver (IDictionary<string, string> data, string title = null, string body = null)
		{
			var notification = title != null || body != null ? new RemoteMessage.Notification (title, body) : null;
			var message = new RemoteMessage (data, notification);
			inbox[message.MessageId] = message;
			var intent = new Intent (ActionMessagingEvent);
			intent.PutExtra (ExtraMessage, message.MessageId);
			if (Application.Context.StartService (intent) != null)
				return true;
			inbox.TryRemove (message.MessageId, out _);
			return false;
		}
	}
}
