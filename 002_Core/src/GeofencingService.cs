using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Gms.Location;
using Android.Util;

namespace Core
{
    // This service is only used to add geofences

    [Service]
    public class GeofencingService : Service, GoogleApiClient.IConnectionCallbacks, GoogleApiClient.IOnConnectionFailedListener, IResultCallback
    {
        protected GoogleApiClient mGoogleApiClient;
        private List<IGeofence> listGeoFences = new List<IGeofence>();
        private PendingIntent mGeofencePendingIntent;

        /// <summary>
        /// Sticky lets the system restart the service after it is killed. The geofences are then
        /// re-registered, because OnCreate runs again.
        /// </summary>
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // We want this service to continue running until it is explicitly
            // stopped, so return sticky.
            return StartCommandResult.Sticky;
        }

        public override void OnCreate()
        {
            base.OnCreate();

            try
            {
                CoreApplication app = (CoreApplication)this.ApplicationContext;

                if (app != null)
                {

                    // register geofences
                    List<CoreApplication.MonitorRegion> regions = app.listMonitorRegions.Where(r => r.type == "region").ToList();

                    if (regions != null && regions.Count > 0)
                    {
                        foreach (var r in regions)
                        {
                            listGeoFences.Add(new GeofenceBuilder()
                                    .SetRequestId(r.id)
                                    .SetCircularRegion(r.location.latitude, r.location.longitude, r.radius)
                                    .SetExpirationDuration(43200000) //12 hours
                                    .SetTransitionTypes(Geofence.GeofenceTransitionEnter | Geofence.GeofenceTransitionExit)
                                    .Build());
                        }
                    }

                    mGoogleApiClient = new GoogleApiClient.Builder(this)
                                            .AddConnectionCallbacks(this)
                                            .AddOnConnectionFailedListener(this)
                                            .AddApi(LocationServices.API)
                                            .Build();

                    // This has the effect of requesting the Location Services to monitor the devices vicinity to the 
                    // defined co-ordinates, regardless of which app is running.

                    mGoogleApiClient.Connect();
                }
            }
            catch
            {
                // Want to catch all exceptions here due to problems on some devices, just allow app to continue
            }
        }


        public void OnResult(Java.Lang.Object x0)
        {
        }

        //#################

        public void OnConnected(Bundle bundle)
        {
            // Geofences can only be added once the client is connected, so registration waits for
            // this callback. A request needs at least one geofence.
            if (listGeoFences.Count > 0)
                LocationServices.GeofencingApi.AddGeofences(mGoogleApiClient, GetGeofencingRequest(), GetGeofencePendingIntent()).SetResultCallback(this);
        }

        //#################

        public void OnConnectionSuspended(int i)
        {
        }

        //#################

        public void OnConnectionFailed(ConnectionResult connectionResult)
        {
        }

        //#################

        private GeofencingRequest GetGeofencingRequest()
        {
            var geofenceRequestBuilder = new GeofencingRequest.Builder();
            // InitialTriggerEnter fires an enter event at once for any fence the device is already
            // inside.
            geofenceRequestBuilder.SetInitialTrigger(GeofencingRequest.InitialTriggerEnter);
            geofenceRequestBuilder.AddGeofences(listGeoFences);
            return geofenceRequestBuilder.Build();
        }

        //#################

        private PendingIntent GetGeofencePendingIntent()
        {
            // Reuse the PendingIntent if we already have it.
            if (mGeofencePendingIntent != null)
            {
                return mGeofencePendingIntent;
            }

            // The intent is built fresh each time and is never stored in mGeofencePendingIntent.
            // UpdateCurrent with request code 0 still gives the same system PendingIntent.
            Intent intent = new Intent(this, typeof(GeofenceTransitionsIntentService));
            return PendingIntent.GetService(this, 0, intent, PendingIntentFlags.UpdateCurrent);
        }

        //#################

        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        //#################

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
        //#################

	}
}
