using System;
using System.Linq;
using Android.App;
using Android.Content;

namespace Core
{
    /// <summary>
    /// Receives the alarms that timed alerts (ClientAction "Notification.SetAlert" with type
    /// "timed") schedule through AlarmManager. The intent's "broadcastRequestCode" is the alert's
    /// intId: the alert is shown as a notification and then dropped from the saved alert list.
    /// </summary>
    [BroadcastReceiver]
    public class ZenlaLorAlarmReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            try
            {
                var app = (context?.ApplicationContext as CoreApplication) ?? (Application.Context as CoreApplication);
                if (app == null || intent == null) return;

                int alertID = intent.GetIntExtra("broadcastRequestCode", 0);
                var alert = app.listNotificationAlerts?.FirstOrDefault(a => a.intId == alertID);

                string title = alert != null && !string.IsNullOrEmpty(alert.title) ? alert.title : app.Localisation?.GetStringWithKey("Information");
                string text = alert != null ? alert.text : string.Empty;
                app.ShowAlertNotification(alertID, title, text);

                if (alert != null)
                {
                    app.listNotificationAlerts.Remove(alert);
                    Settings.SerializeAlertNotifications(app, app.listNotificationAlerts);
                }
            }
            catch (Exception ex)
            {
                Utilities.ConsoleLog(ex);
            }
        }
    }

    /// <summary>
    /// Helpers for the alerts the app schedules.
    /// </summary>
    public static class AlertNotificationService
    {
        /// <summary>
        /// The alarm time for AlarmManager (RTC): milliseconds since 1970-01-01 UTC. A time of
        /// unspecified kind is read as UTC (alert times come from the server in UTC).
        /// </summary>
        public static long AlarmTimeInMills(DateTime dateTime)
        {
            DateTime utc = dateTime.Kind == DateTimeKind.Local ? dateTime.ToUniversalTime() : DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
            return (long)(utc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }
    }
}
