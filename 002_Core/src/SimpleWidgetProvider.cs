using System;
using Android.App;
using Android.Appwidget;
using Android.Content;

namespace Core
{
    /// <summary>
    /// The home-screen widget: each update (and each tap on it, see WidgetUpdateService) has
    /// WidgetUpdateService redraw the widgets it is given.
    /// </summary>
    [BroadcastReceiver]
    [IntentFilter(new string[] { "android.appwidget.action.APPWIDGET_UPDATE" })]
    public class SimpleWidgetProvider : AppWidgetProvider
    {
        public override void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds)
        {
            if (appWidgetIds == null || appWidgetIds.Length == 0) return;
            var intent = new Intent(context, typeof(WidgetUpdateService));
            intent.PutExtra(AppWidgetManager.ExtraAppwidgetIds, appWidgetIds);
            context.StartService(intent);
        }
    }
}
