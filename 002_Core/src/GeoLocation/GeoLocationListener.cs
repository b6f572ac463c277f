/*
 * Picks a location provider and registers for updates, writing each fix's latitude and longitude
 * onto the application object. Manager and BestProvider are static, so the most recent constructor
 * that sets them decides what Initialised and GetLastKnownLocation use for every caller. An
 * instance keeps its own chosen provider for ResumeListening. PauseListening and ResumeListening
 * can stop and restart updates across the activity's lifecycle.
 */
using System;
using System.Linq;
using Android.App;
using Android.Locations;
using Android.Runtime;
using Android.OS;
using System.Collections.Generic;

namespace Core.GeoLocation
{
    public class GeoLocationListener : Java.Lang.Object, ILocationListener
    {
        private static LocationManager Manager;
        /// <summary>
        /// Set only when a provider is found. A later constructor that finds none leaves the
        /// earlier value in place.
        /// </summary>
        private static string BestProvider = string.Empty;
        private Activity Activity;
        string locationProvider;

        public GeoLocationListener(LocationManager manager, Activity activity, int updateInterval, int distanceMetres)
        {
            // No accuracy, power or cost limits, so any enabled provider qualifies.
            var criteria = new Criteria
            {
                Accuracy = Accuracy.NoRequirement,
                PowerRequirement = Power.NoRequirement,
                CostAllowed = true
            };

            // The true flag limits the choice to enabled providers; null comes back when none
            // qualifies.
            locationProvider = manager.GetBestProvider(criteria, true);


            if (locationProvider == null)
            {
                Utilities.ConsoleLog("LocationManager did not return a best provider. Perhaps this is a Samsung Galaxy device, or GPS is just disabled?");
                Utilities.ConsoleLog("Trying to get just the first provider...");

                // Fallback: the first enabled provider matching the same criteria, or the empty
                // string when the list is empty.
                IList<string> matchingProviders = manager.GetProviders(criteria, true);

                if (matchingProviders.Any())
                {
                    locationProvider = matchingProviders.First();
                }
                else
                {
                    locationProvider = string.Empty;
                }
            }

            // With no provider no updates are requested, and Initialised stays false unless an
            // earlier instance succeeded.
            if (!string.IsNullOrEmpty(locationProvider))
            {
                BestProvider = locationProvider;
                // updateInterval is the minimum time between updates in milliseconds, and
                // distanceMetres is the minimum movement.
                manager.RequestLocationUpdates(locationProvider, updateInterval, distanceMetres, this);
            }

            Manager = manager;
            if (activity != null)
                Activity = activity;
        }

        /// <summary>
        /// Uses the provider picked in the constructor. The activity argument is not used.
        /// </summary>
        public void ResumeListening(LocationManager manager, Activity activity, int updateInterval, int distanceMetres)
        {
            if (!string.IsNullOrEmpty(locationProvider))
            {
                manager.RequestLocationUpdates(locationProvider, updateInterval, distanceMetres, this);
            }
        }

        public void PauseListening(LocationManager manager, ILocationListener listener)
        {
            manager.RemoveUpdates(listener);
        }

        public void OnLocationChanged(Android.Locations.Location location)
        {
            // Each fix overwrites the application's stored coordinates.
            CoreApplication app = (CoreApplication)Android.App.Application.Context;

            if (app != null)
            {
                app.LocationLatitude = location.Latitude;
                app.LocationLongitude = location.Longitude;
            }
        }

        public void OnProviderDisabled(string provider)
        {
        }

        public void OnProviderEnabled(string provider)
        {
        }

        public void OnStatusChanged(string provider, Availability status, Bundle extras)
        {
        }

        /// <summary>
        /// True only after a constructor has stored a manager and found a non-empty provider.
        /// </summary>
        public static bool Initialised
        {
            get
            {
                return Manager != null && !string.IsNullOrEmpty(BestProvider);
            }
        }

        /// <summary>
        /// Any exception, including the one thrown when no manager has been stored yet, gives null
        /// rather than propagating.
        /// </summary>
        public static Android.Locations.Location GetLastKnownLocation()
        {
            Android.Locations.Location retLocation;

            try
            {
                retLocation = Manager.GetLastKnownLocation(BestProvider);
            }
            catch (Exception)
            {
                retLocation = null;
            }

            return retLocation;
        }
    }
}
