// Stand-in for Android's home-screen widgets (Android.Appwidget): AppWidgetProvider, the receiver that
// updates widgets, and AppWidgetManager, which keeps the RemoteViews each widget shows (the device reads them).
using System.Collections.Generic;
using Android.Content;
using Android.Widget;

namespace Android.Appwidget
{
	public class AppWidgetManager : Java.Lang.Object
	{
		public const string ActionAppwidgetUpdate = "android.appwidget.action.APPWIDGET_UPDATE";
		public const string ActionAppwidgetDeleted = "android.appwidget.action.APPWIDGET_DELETED";
		public const string ActionAppwidgetEnabled = "android.appwidget.action.APPWIDGET_ENABLED";
		public const string ActionAppwidgetDisabled = "android.appwidget.action.APPWIDGET_DISABLED";
		public const string ExtraAppwidgetIds = "appWidgetIds";
		public const string ExtraAppwidgetId = "appWidgetId";

		static readonly AppWidgetManager instance = new AppWidgetManager ();
		readonly Dictionary<int, RemoteViews> widgets = new Dictionary<int, RemoteViews> ();

		AppWidgetManager () { }

		public static AppWidgetManager GetInstance (Context context) => instance;

		/// <summary>What each widget on the home screen shows now, by widget id.</summary>
		public static IReadOnlyDictionary<int, RemoteViews> Widgets {
			get {
				lock (instance.widgets)
					return new Dictionary<int, RemoteViews> (instance.widgets);
			}
		}

		public void UpdateAppWidget (int appWidgetId, RemoteViews views)
		{
			lock (widgets)
				widgets[appWidgetId] = views;
		}
	}

	public class AppWidgetProvider : BroadcastReceiver
	{
		public override void OnReceive (Context context, Intent intent)
		{
			switch (intent?.Action) {
			case AppWidgetManager.ActionAppwidgetUpdate:
				var ids = intent.GetIntArrayExtra (AppWidgetManager.ExtraAppwidgetIds);
				if (ids != null && ids.Length > 0)
					OnUpdate (context, AppWidgetManager.GetInstance (context), ids);
				break;
			case AppWidgetManager.ActionAppwidgetDeleted:
				// Unlike Android's AppWidgetProvider, which calls OnDeleted only when the intent
				// carries the widget id extra, this stub always calls it, with id 0 when the extra
				// is missing.
				int id = intent.GetIntExtra (AppWidgetManager.ExtraAppwidgetId, 0);
				OnDeleted (context, new[] { id });
				break;
			case AppWidgetManager.ActionAppwidgetEnabled:
				OnEnabled (context);
				break;
			case AppWidgetManager.ActionAppwidgetDisabled:
				OnDisabled (context);
				break;
			}
		}

		public virtual void OnUpdate (Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds) { }
		public virtual void OnDeleted (Context context, int[] appWidgetIds) { }
		public virtual void OnEnabled (Context context) { }
		public virtual void OnDisabled (Context context) { }
	}
}
