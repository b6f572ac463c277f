/*
 * Handles geofence events delivered by the PendingIntent that GeofencingService registers. It
 * decodes the event and logs error codes through GeofenceErrorMessages. For enter or exit
 * transitions, it passes each triggering geofence, with the text "enter" or "exit", to the
 * application's GeofenceTransition. Any exception is caught and logged, so a bad event ends only
 * this intent.
 */
using Android.App;
using Android.Content;
using Android.Gms.Location;
using Android.Util;
using Core;
using System;
using System.Collections.Generic;

namespace Core
{
    [Service]
    public class GeofenceTransitionsIntentService : IntentService
    {
        protected const string TAG = "geofence-transitions-service";

        /// <summary>
        /// TAG also serves as the name of the IntentService worker thread.
        /// </summary>
        public GeofenceTransitionsIntentService()
            : base(TAG)
        {

        }

        protected override void OnHandleIntent(Intent intent)
        {
            try
            {
                GeofencingEvent geofencingEvent = GeofencingEvent.FromIntent(intent);

                if (geofencingEvent.HasError)
                {
                    string errorMessage = GeofenceErrorMessages.GetErrorString(this, geofencingEvent.ErrorCode);
                    Log.Error(TAG, errorMessage);
                    return;
                }

                // The cast throws if the application object is not a CoreApplication; the catch
                // below absorbs that.
                CoreApplication app = (CoreApplication)this.ApplicationContext;

                if (app != null)
                {

                    int geofenceTransition = geofencingEvent.GeofenceTransition;

                    // Test that the reported transition was of interest.  Only entry and exit will fire
                    if (geofenceTransition == Geofence.GeofenceTransitionEnter ||
                        geofenceTransition == Geofence.GeofenceTransitionExit)
                    {
                        // Get the geofences that were triggered.  
                        // A single event can trigger multiple geofences	

                        IList<IGeofence> triggeringGeofences = geofencingEvent.TriggeringGeofences;

                        if (triggeringGeofences != null && triggeringGeofences.Count > 0)
                        {
                            triggeringGeofences.ForEach(geoFence =>
                                {
                                    // Other transition codes were filtered out above, so anything
                                    // that is not enter here is exit.
                                    string transition = geofenceTransition == Geofence.GeofenceTransitionEnter ? "enter" : "exit";
                                    app.GeofenceTransition(geoFence, transition);
                                });
                        }
                    }
                    else
                    {
                        // The resource string is formatted with the unexpected transition code.
                        Log.Error(TAG, GetString(Resource.String.geofence_transition_invalid_type, geofenceTransition));
                    }
                }
                else return;   // fixes app when it gets null App error
            }

            catch (Exception ex) 
            {                
                // Any failure, including one thrown by the application's GeofenceTransition, is
                // logged and dropped.
                Log.Error(TAG, "null error caught - " + ex);

            }

        }
    }
}
