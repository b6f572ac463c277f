using Android.Content;
using Android.Content.Res;
using Android.Gms.Location;

namespace Core
{
    /// <summary>
    /// Maps geofencing status codes to localised text. Any unlisted code gets the generic
    /// unknown-error string.
    /// </summary>
    public static class GeofenceErrorMessages
    {
        /**
        * Gets an error string for a Location API error code
        *
        * @param context A Context
        * @param errorCode A Geofence error code
        * @return An appropriate error String from resources
        */
        public static string GetErrorString(Context context, int errorCode)
        {
            Resources mResources = context.Resources;

            switch (errorCode)
            {
                case GeofenceStatusCodes.GeofenceNotAvailable:
                    return mResources.GetString(Resource.String.geofence_not_available);

                case GeofenceStatusCodes.GeofenceTooManyGeofences:
                    return mResources.GetString(Resource.String.geofence_too_many_geofences);

                case GeofenceStatusCodes.GeofenceTooManyPendingIntents:
                    return mResources.GetString(Resource.String.geofence_too_many_pending_intents);

                default:
                    return mResources.GetString(Resource.String.geofence_unknown_error);
            }
        }
    }
}
