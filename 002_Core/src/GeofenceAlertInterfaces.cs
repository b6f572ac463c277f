using System;

namespace Core
{
    /// <summary>Registers a geolocation alert (a geofence) with the alert service; returns what it did.</summary>
    public interface IAddGeofenceAlert
    {
        string AddGeofenceAlert(CoreApplication.NotificationAlert geofenceAlert);
    }

    /// <summary>Removes a geolocation alert from the alert service; returns what it did.</summary>
    public interface IRemoveGeofenceAlert
    {
        string RemoveGeofenceAlert(CoreApplication.NotificationAlert geofenceAlert);
    }
}
