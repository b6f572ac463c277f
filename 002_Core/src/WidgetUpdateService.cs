/*
 * Refreshes every app widget whose ID comes in the start intent, showing a random number and
 * making a tap on each widget send an update broadcast to SimpleWidgetProvider. After the updates
 * it starts a small background task and stops itself.
 */
using System;
using Android.Appwidget;
using Android.App;
using Android.Content;
using Android.Widget;
using Java.Text;
using Java.Util;
using Android.OS;
using System.Timers;

namespace Core
{
    [Service]
    public class WidgetUpdateService : Service
    {
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            AppWidgetManager appWidgetManager = AppWidgetManager.GetInstance(ApplicationContext);
            int[] appWidgetIds = intent.GetIntArrayExtra(AppWidgetManager.ExtraAppwidgetIds);

            // Perform this loop procedure for each App Widget that belongs to this provider
            for (int i = 0; i < appWidgetIds.Length; i++)
            {
                int appWidgetId = appWidgetIds[i];
                // Next(100) returns a value from 0 to 99 inclusive.
                int random = new System.Random().Next(100);
                RemoteViews views = new RemoteViews(ApplicationContext.PackageName, Resource.Layout.widget_simple);
                System.Console.WriteLine("WidgetExample" + random.ToString());
                views.SetTextViewText(Resource.Id.update, random.ToString());

                // Create an Intent to launch SimpleWidgetProvider
                Intent intentUpdate = new Intent(ApplicationContext, typeof(SimpleWidgetProvider));
                intentUpdate.SetAction(AppWidgetManager.ActionAppwidgetUpdate);
                // Each widget's click intent carries the full ID array, so tapping any one widget
                // requests an update for all of them.
                intentUpdate.PutExtra(AppWidgetManager.ExtraAppwidgetIds, appWidgetIds);

                // Wrap in a PendingIntent
                PendingIntent pendingIntent = PendingIntent.GetBroadcast(
                                    ApplicationContext, 0, intentUpdate, PendingIntentFlags.UpdateCurrent);
                views.SetOnClickPendingIntent(Resource.Id.cmd, pendingIntent);
                appWidgetManager.UpdateAppWidget(appWidgetId, views);

            }
            // Started before StopSelf; its background step returns 4 and its post-execute step
            // only logs a line.
            MyTask myTask = (MyTask)new MyTask().Execute();
            // Stop self and remove from memory
            StopSelf();

            return StartCommandResult.Sticky;
        }
        public override IBinder OnBind(Intent intent)
        {
            return null;
        }
        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }

    /// <summary>
    /// Does no real work: DoInBackground returns 4, boxed to a Java object, and OnPostExecute logs
    /// before calling the base.
    /// </summary>
    public class MyTask : AsyncTask
    {
        protected override void OnPreExecute()
        {
        }

        protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
        {
            return 4;
        }

        protected override void OnPostExecute(Java.Lang.Object result)
        {
            System.Console.WriteLine("On post execute");
            base.OnPostExecute(result);
        }
    }
}
