/*
 * Registers circular geofences with Google Play location services for the app's geolocation alerts
 * and turns their enter events into notifications. GeofencingAlertService fills a static fence
 * list from the application's alerts when it is created, connects a GoogleApiClient and registers
 * the list once OnConnected fires. Later additions and removals arrive through
 * GeofencingAlertServiceBinder, which callers reach via GeofencingAlertServiceConnection after
 * binding. Location Services delivers transitions through a PendingIntent to
 * GeofenceAlertTransitionsIntentService. That service shows the matching alert's notification,
 * reports it when it has a target URI, and asks the application to remove it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Newtonsoft.Json;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Gms.Location;
using Android.Gms.Tasks;
using Geofence = Android.Gms.Location.Geofence;
using GeofencingRequest = Android.Gms.Location.GeofencingRequest;

namespace Core
{
    [Service]
    public class GeofencingAlertService : Service, GoogleApiClient.IConnectionCallbacks, GoogleApiClient.IOnConnectionFailedListener, IResultCallback, IAddGeofenceAlert, IRemoveGeofenceAlert
	{
		/// <summary>
		/// Shared fallback radius in metres. An alert with radius 0 reuses the last radius set,
		/// which starts at 40: with alerts of radius 100 then 0, both fences get 100 m.
		/// </summary>
		private float radius = 40f;

		/// <summary>
		/// Static, so it is shared by every instance of the service, and each registration request
		/// is built from the whole list.
		/// </summary>
		public static List<IGeofence> listGeoFences = new List<IGeofence>();
		protected GoogleApiClient mGoogleApiClient;
		private PendingIntent mGeofencePendingIntent;

		private GeofencingAlertServiceBinder binder;

		public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
		{
			// Sticky asks the system to recreate the service after killing it.
			return StartCommandResult.Sticky;
		}

		public override void OnCreate()
		{
			base.OnCreate();

			try
			{
				CoreApplication app = (CoreApplication)ApplicationContext;
				if (app != null)
				{
					// Only alerts whose type is exactly "geolocation" become fences, and each
					// fence's request id is the alert's stringId.
					List<CoreApplication.NotificationAlert> GeoFences = app.listNotificationAlerts.Where(r => r.type == "geolocation").ToList();
					if (GeoFences != null && GeoFences.Count > 0)
					{
						foreach (CoreApplication.NotificationAlert geo in GeoFences)
						{
							if (geo.radius != 0f)
							{
								radius = geo.radius;
							}
							// 12 * 60 * 60 * 1000 is 43,200,000 ms, so each fence expires 12 hours
							// after registration, and both entering and leaving produce
							// transitions.
							listGeoFences.Add(new GeofenceBuilder().SetRequestId(geo.stringId)
							  .SetCircularRegion(geo.lat, geo.lon, radius)
							  .SetExpirationDuration(12 * 60 * 60 * 1000)
							  .SetTransitionTypes(Geofence.GeofenceTransitionEnter | Geofence.GeofenceTransitionExit)
							  .Build()
						  );

						}
					}
					// The client connects here, but fences are only sent to Location Services in
					// OnConnected, once the connection is up.
					mGoogleApiClient = new GoogleApiClient.Builder(this)
							  .AddConnectionCallbacks(this)
							  .AddOnConnectionFailedListener(this)
							  .AddApi(LocationServices.API)
							  .Build();

					mGoogleApiClient.Connect();
				}

			}
			catch
			{
			}

		}

		public void OnResult(Java.Lang.Object x0)
		{
		}

		public void OnConnected(Bundle bundle)
		{
			// An empty list is skipped because GeofencingRequest.Builder refuses to build a
			// request with no geofences.
			if (listGeoFences.Count > 0)
				LocationServices.GeofencingApi.AddGeofences(
					   mGoogleApiClient,
					   GetGeofencingRequest(),
					   GetGeofencePendingIntent()
				   ).SetResultCallback(this);
		}

		public void OnConnectionSuspended(int i)
		{

		}

		public void OnConnectionFailed(ConnectionResult connectionResult)
		{
		}

		private GeofencingRequest GetGeofencingRequest()
		{
			var builder = new GeofencingRequest.Builder();
			// InitialTriggerEnter gives an immediate enter transition when the device is already
			// inside a fence as it is registered.
			builder.SetInitialTrigger(GeofencingRequest.InitialTriggerEnter);
			builder.AddGeofences(listGeoFences);
			return builder.Build();
		}

		private PendingIntent GetGeofencePendingIntent()
		{
			if (mGeofencePendingIntent != null)
			{
				return mGeofencePendingIntent;
			}
			// Request code 0 with UpdateCurrent reuses a matching existing PendingIntent and
			// updates its extras instead of creating a second one.
			Intent intent = new Intent(this, typeof(GeofenceAlertTransitionsIntentService));
			return PendingIntent.GetService(this, 0, intent, PendingIntentFlags.UpdateCurrent);
		}

		public override IBinder OnBind(Intent intent)
		{
			// Return our Binder object
			binder = new GeofencingAlertServiceBinder(this);
			return binder;
		}

		public override void OnDestroy()
		{
			base.OnDestroy();

		}

		////
		// GeofencingAlertService as a binder
		// IAddGeofenceAlert, IRemoveGeofenceAlert
		////

		public string AddGeofenceAlert(CoreApplication.NotificationAlert geofenceAlert)
		{
			if (geofenceAlert.radius != 0f)
			{
				radius = geofenceAlert.radius;
			}

			listGeoFences.Add(new GeofenceBuilder().SetRequestId(geofenceAlert.stringId)
							  .SetCircularRegion(geofenceAlert.lat, geofenceAlert.lon, radius)
							  .SetExpirationDuration(12 * 60 * 60 * 1000)
							  .SetTransitionTypes(Geofence.GeofenceTransitionEnter | Geofence.GeofenceTransitionExit)
							  .Build()
						  );

			// The whole static list is sent again, so earlier fences are registered anew along
			// with the new one, and the client must already be connected.
			LocationServices.GeofencingApi.AddGeofences(
					mGoogleApiClient,
					GetGeofencingRequest(),
					GetGeofencePendingIntent()
				).SetResultCallback(this);

			return "add";
		}

		public string RemoveGeofenceAlert(CoreApplication.NotificationAlert geofenceAlert)
		{
			// The fence leaves the local list, so later registrations omit it, and is removed from
			// Location Services by its request id.
			listGeoFences.RemoveAll(x => x.RequestId == geofenceAlert.stringId);

			List<string> removeGeofenceIds = new List<string>() { geofenceAlert.stringId };

			LocationServices.GeofencingApi.RemoveGeofences(
					mGoogleApiClient,
					removeGeofenceIds
				).SetResultCallback(this);
			return "remove";
		}
	}


	/// <summary>
	/// This binder class allows addition and removal of geofences after the service has started
	/// </summary>
	public class GeofencingAlertServiceBinder : Android.OS.Binder, IAddGeofenceAlert, IRemoveGeofenceAlert
	{
		private GeofencingAlertService service;
		public GeofencingAlertServiceBinder(GeofencingAlertService service)
		{
			this.service = service;
		}

		public GeofencingAlertService GetService()
		{
			return service;
		}

		public string AddGeofenceAlert(CoreApplication.NotificationAlert geofenceAlert)
		{
			// The call passes straight to the service, and with no service the null-conditional
			// makes the result null.
			return service?.AddGeofenceAlert(geofenceAlert);
		}

		public string RemoveGeofenceAlert(CoreApplication.NotificationAlert geofenceAlert)
		{
			return service?.RemoveGeofenceAlert(geofenceAlert);
		}
	}

	public class GeofencingAlertServiceConnection : Java.Lang.Object, IServiceConnection
	{
		CoreApplication app;

		public GeofencingAlertServiceBinder Binder { get; private set; }
		public bool IsBound { get; private set; }

		public GeofencingAlertServiceConnection(CoreApplication app)
		{
			this.app = app;
			Binder = null;
		}
		public void OnServiceConnected(ComponentName name, IBinder service)
		{
			Binder = service as GeofencingAlertServiceBinder;
			// IsBound is true only when the IBinder is a GeofencingAlertServiceBinder, and only
			// then are the application's binder fields updated.
			IsBound = (Binder != null);

			if (Binder != null)
			{
				app.geofencingAlertServiceBinder = Binder;
				app.geofencingAlertServiceBinderIsBound = IsBound;
			}
		}
		public void OnServiceDisconnected(ComponentName name)
		{
			app.geofencingAlertServiceBinderIsBound = false;
		}

		public string AddGeofenceAlert(CoreApplication.NotificationAlert geofenceAlert)
		{
			// Calls made before a suitable binder arrives return null instead of the "add" or
			// "remove" result string.
			if (!IsBound)
			{
				return null;
			}
			return Binder?.AddGeofenceAlert(geofenceAlert);
		}

		public string RemoveGeofenceAlert(CoreApplication.NotificationAlert geofenceAlert)
		{
			if (!IsBound)
			{
				return null;
			}
			return Binder?.RemoveGeofenceAlert(geofenceAlert);
		}
	}

	/// <summary>
	/// Listener for Geofence transitions. Receives geofence transition events from Location Services as an Intent containing the transition type and geofence id(s).
	/// </summary>
	[Service]
	public class GeofenceAlertTransitionsIntentService : IntentService
	{
		protected const string TAG = "geofence-alert-transitions-service";

		public GeofenceAlertTransitionsIntentService() : base(TAG)
		{ }

		/// <summary>
		/// IntentService runs this on a worker thread, one intent at a time, so the work here stays
		/// off the UI thread.
		/// </summary>
		protected override void OnHandleIntent(Intent intent)
		{
			try
			{
				var geofencingEvent = GeofencingEvent.FromIntent(intent);
				if (geofencingEvent.HasError)
				{
					// An error intent carries no transitions, so it is only logged with a readable
					// message.
					string errorMessage = GeofenceErrorMessages.GetErrorString(this, geofencingEvent.ErrorCode);
					Log.Error(TAG, errorMessage);
					return;
				}

				CoreApplication app = (CoreApplication)ApplicationContext;

				if (app != null)
				{
					int geofenceTransition = geofencingEvent.GeofenceTransition;
					if (geofenceTransition == Geofence.GeofenceTransitionEnter ||
							geofenceTransition == Geofence.GeofenceTransitionExit)
					{
						IList<IGeofence> triggeringGeofences = geofencingEvent.TriggeringGeofences;

						if (triggeringGeofences != null && triggeringGeofences.Count > 0)
						{
							triggeringGeofences.ForEach(geoFence =>
							{
								var geofenceTransitionString = geofenceTransition == Geofence.GeofenceTransitionEnter ?
										"enter" : "exit";

								app.Log("geofenceTransitionString:" + geofenceTransitionString);

								// Only enter transitions act on an alert; exit transitions are
								// logged and otherwise ignored.
								if (geofenceTransitionString == "enter")
								{
									string reqId = geoFence.RequestId;
									// The request id is the alert's stringId, set when the fence
									// was built, and it links the transition back to its alert.
									var alert = app.listNotificationAlerts.Where(r => r.stringId == reqId).FirstOrDefault();
									app.ShowAlertNotification(alert.intId, alert.title, alert.text);
									if (!string.IsNullOrEmpty(alert.targeturi))
									{
										Communications.AlertTriggered(this, null, null, alert.targeturi);
									}
									// Removing the alert after notifying keeps its fence from
									// triggering the notification again.
									app.RemoveGeofenceAlert(alert);
								}
							});

						}
					}
					else
					{
						// Any transition other than enter or exit is logged with its numeric type.
						Log.Error(TAG, GetString(Resource.String.geofence_transition_invalid_type, new Java.Lang.Integer(geofenceTransition)));
					}
				}
			}
			catch
			{
			}
		}
	}

}
