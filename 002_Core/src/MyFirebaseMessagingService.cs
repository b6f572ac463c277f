/*
 * Turns each incoming Firebase message into a system notification. The title is the app's label,
 * the text is the message's notification body, and tapping it opens SplashActivity with the
 * payload's "url" value as the intent data. Each notification gets an id from the application's
 * shared counter, and on Android 8.0 and later a channel named after the package is created before
 * posting.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Media;
using Android.OS;
using Android.Support.V4.App;
using Android.Widget;
using Firebase.Messaging;
using System.Collections.Generic;

namespace Core
{
	[Service, IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
	public class MyFirebaseMessagingService : FirebaseMessagingService
	{
		const string TAG = "MyFirebaseMsgService";
		public override void OnMessageReceived(RemoteMessage message)
		{
			try
			{
				// If anything here throws, including a message that carries no notification
				// payload, the empty catch drops the message and no notification is shown.
				SendNotification(message.GetNotification().Body, message.Data);
			}
			catch { }
		}

		void SendNotification(string messageBody, IDictionary<string, string> data)
		{
			var app = (CoreApplication)ApplicationContext;

			var packageManager = app.PackageManager;
			var ai = packageManager.GetApplicationInfo(app.PackageName, PackageInfoFlags.MetaData);
			// The localised "Information" string is the title only when no application info is
			// returned.
			var applicationName = ai != null ? packageManager.GetApplicationLabel(ai) : app.Localisation.GetStringWithKey("Information");

			// Format notification message
			string message = messageBody;

			// Generate new notification Id
			int notificationId = CoreApplication.AndroidAtomicIntegerSingleton.getID();

			// Get url from data

			string url = string.Empty;

			// Only the "url" key of the data payload is read; it reaches SplashActivity as the
			// intent's data URI.
			if (data.ContainsKey("url"))
				url = data["url"];

			// Generate the intent to open

			var intent = new Intent();
			intent.SetClass(this, typeof(SplashActivity));
			intent.SetAction(Intent.ActionView);
			intent.SetData(Android.Net.Uri.Parse(url));

			// With request code 0 and no flags, a pending intent that matches an existing one
			// (same action, data and class) reuses it rather than creating a new one.
			var pendingIntent = PendingIntent.GetActivity(this, 0, intent, 0);

#pragma warning disable CS0618 // Type or member is obsolete
			NotificationCompat.Builder builder = new NotificationCompat.Builder(app.ApplicationContext)
													.SetContentTitle(applicationName)
													.SetContentText(message)
													.SetTicker(message)
													.SetSmallIcon(Resource.Drawable.attention)
													.SetContentIntent(pendingIntent)
													.SetDefaults((int)(NotificationDefaults.Vibrate | NotificationDefaults.Sound))
					                                .SetPriority((int)NotificationPriority.Max);


			NotificationCompat.InboxStyle siStyle = new NotificationCompat.InboxStyle();
			siStyle.SetBigContentTitle(applicationName);
			siStyle.AddLine(message);
			builder.SetStyle(siStyle);

			var manager = (NotificationManager)app.ApplicationContext.GetSystemService(Context.NotificationService);

#pragma warning restore CS0618 // Type or member is obsolete

			if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.O)
			{   // required for api level 26 handling of notifications

				// The package name is used as the channel id. Creating a channel whose id already
				// exists does not add a second channel, so it is safe to do this on every message.
				builder.SetChannelId(PackageName);

				NotificationChannel channel = new NotificationChannel(PackageName, applicationName, NotificationImportance.High);
				manager.CreateNotificationChannel(channel);
			}

			// Notify replaces any notification still shown under the same id.
			manager.Notify(notificationId, builder.Build());
		}
	}
}
