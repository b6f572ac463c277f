// Stands in for Google Play Services' location APIs (com.google.android.gms.location:
// LocationServices, FusedLocationProviderApi, GeofencingApi, LocationRequest). There is no GPS:
// the device gives the fixes through LocationServices.SetLocation(latitude, longitude). Each fix
// goes to the fused-location listeners, becomes the last known location, and is checked against
// the geofences the app added, which then fire their enter/exit transitions through the app's
// PendingIntent.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Gms.Common.Apis;
using Android.OS;
using Android.Runtime;

namespace Android.Gms.Location
{
	using ILocationListener = Android.Locations.ILocationListener;
	using Location = Android.Locations.Location;

	// Every fix the device gives reaches every listener, so how often and how exactly is not kept.
	public sealed class LocationRequest : Java.Lang.Object
	{
		/// <summary>
		/// The last fix, the listeners and the watched geofences share one lock; callbacks and
		/// geofence checks are posted to the main looper and run outside it, and a listener is told
		/// only if its client is still connected and registered.
		/// </summary>
		public const int PriorityBalancedPowerAccuracy = 102;

		/// <summary>
		/// A negative interval is accepted here, where Play Services throws
		/// IllegalArgumentException.
		/// </summary>
		public LocationRequest SetInterval (long millis) => this;
		public LocationRequest SetFastestInterval (long millis) => this;
		public LocationRequest SetPriority (int priority) => this;
	}

	public interface IFusedLocationProviderApi : IJavaObject
	{
		Location GetLastLocation (GoogleApiClient client);
		PendingResult RequestLocationUpdates (GoogleApiClient client, LocationRequest request, ILocationListener listener);
		PendingResult RemoveLocationUpdates (GoogleApiClient client, ILocationListener listener);
	}

	public interface IGeofencingApi : IJavaObject
	{
		PendingResult AddGeofences (GoogleApiClient client, GeofencingRequest geofencingRequest, PendingIntent pendingIntent);
		PendingResult RemoveGeofences (GoogleApiClient client, IList<string> geofenceRequestIds);
	}

	public sealed class LocationServices : Java.Lang.Object
	{
		public static readonly Api API = new Api ("LocationServices.API");
		public static readonly IFusedLocationProviderApi FusedLocationApi = new Fused ();
		public static readonly IGeofencingApi GeofencingApi = new Geofencing ();

		LocationServices () { }

		static readonly object gate = new object ();
		static Location last;
		static readonly List<(GoogleApiClient client, ILocationListener listener)> listeners = new List<(GoogleApiClient, ILocationListener)> ();
		static readonly List<Watched> geofences = new List<Watched> ();

		sealed class Watched
		{
			public CircularGeofence Geofence;
			public PendingIntent Intent;
			public bool? Inside;
			public int InitialTrigger;
		}

		/// <summary>The device's entry point for a location fix (degrees).</summary>
		public static void SetLocation (double latitude, double longitude)
		{
			var fix = NewLocation (latitude, longitude);
			(GoogleApiClient, ILocationListener)[] toTell;
			lock (gate) {
				last = fix;
				toTell = listeners.ToArray ();
			}
			foreach (var (client, listener) in toTell)
				Looper.MainLooper.Enqueue (() => {
					if (client.IsConnected && IsListening (client, listener))
						listener.OnLocationChanged (fix);
				}, 0);
			Looper.MainLooper.Enqueue (() => CheckGeofences (fix, null), 0);
		}

		/// <summary>
		/// Only latitude and longitude are set, so unlike real fused fixes these carry no time,
		/// accuracy or other fields.
		/// </summary>
		internal static Location NewLocation (double latitude, double longitude) =>
			new Location ("fused") { Latitude = latitude, Longitude = longitude };

		internal static IGeofence RegisteredGeofence (string requestId)
		{
			lock (gate)
				return (IGeofence) geofences.FirstOrDefault (g => g.Geofence.RequestId == requestId)?.Geofence
					?? new CircularGeofence (requestId, 0, 0, 1, 0, DateTime.MaxValue);
		}

		internal static double DistanceMetres (double lat1, double lon1, double lat2, double lon2)
		{
			const double R = 6371008.8;
			double dLat = (lat2 - lat1) * Math.PI / 180, dLon = (lon2 - lon1) * Math.PI / 180;
			double a = Math.Sin (dLat / 2) * Math.Sin (dLat / 2)
				+ Math.Cos (lat1 * Math.PI / 180) * Math.Cos (lat2 * Math.PI / 180) * Math.Sin (dLon / 2) * Math.Sin (dLon / 2);
			return 2 * R * Math.Asin (Math.Min (1, Math.Sqrt (a)));
		}

		static bool IsListening (GoogleApiClient client, ILocationListener listener)
		{
			lock (gate)
				return listeners.Any (l => l.client == client && l.listener == listener);
		}

		static void RequireConnected (GoogleApiClient client)
		{
			if (client == null || !client.IsConnected)
				throw new Java.Lang.Exception ("GoogleApiClient is not connected yet.");
		}

		static void DropExpired ()
		{
			geofences.RemoveAll (g => g.Geofence.ExpiresUtc <= DateTime.UtcNow);
		}

		// Compares the fix with each watched geofence (or only the given ones) and fires the
		// transitions their types ask for. A geofence meeting its first fix fires only what its
		// request's initial trigger asks for.
		static void CheckGeofences (Location fix, ICollection<Watched> only)
		{
			if (fix == null)
				return;
			var fired = new List<(PendingIntent intent, int transition, CircularGeofence geofence)> ();
			lock (gate) {
				DropExpired ();
				foreach (var w in geofences) {
					if (only != null && !only.Contains (w))
						continue;
					bool inside = w.Geofence.Contains (fix.Latitude, fix.Longitude);
					bool? before = w.Inside;
					w.Inside = inside;
					int transition;
					if (before == null) {
						if (inside && (w.InitialTrigger & GeofencingRequest.InitialTriggerEnter) != 0)
							transition = Geofence.GeofenceTransitionEnter;
						else if (!inside && (w.InitialTrigger & GeofencingRequest.InitialTriggerExit) != 0)
							transition = Geofence.GeofenceTransitionExit;
						else
							continue;
					} else if (before.Value != inside)
						transition = inside ? Geofence.GeofenceTransitionEnter : Geofence.GeofenceTransitionExit;
					else
						continue;
					// Only enter and exit are ever chosen, so a geofence asking only for Dwell
					// never fires and InitialTriggerDwell has no effect; Play Services fires Dwell
					// once the loitering delay has passed.
					if ((w.Geofence.TransitionTypes & transition) != 0)
						fired.Add ((w.Intent, transition, w.Geofence));
				}
			}
			foreach (var group in fired.GroupBy (f => (f.intent, f.transition)))
				Fire (group.Key.intent, group.Key.transition, group.Select (f => f.geofence).ToArray ());
		}

		static void Fire (PendingIntent pendingIntent, int transition, CircularGeofence[] triggering)
		{
			if (pendingIntent == null)
				return;
			var fillIn = new Intent ();
			fillIn.PutExtra (GeofencingEvent.ExtraTransition, transition);
			fillIn.PutExtra (GeofencingEvent.ExtraGeofenceIds, string.Join ("\n", triggering.Select (g => g.RequestId)));
			pendingIntent.Send (Application.Context, Result.Ok, fillIn);
		}

		sealed class Fused : Java.Lang.Object, IFusedLocationProviderApi
		{
			public Location GetLastLocation (GoogleApiClient client)
			{
				RequireConnected (client);
				lock (gate)
					return last;
			}

			public PendingResult RequestLocationUpdates (GoogleApiClient client, LocationRequest request, ILocationListener listener)
			{
				RequireConnected (client);
				Location now;
				lock (gate) {
					if (!listeners.Any (l => l.client == client && l.listener == listener))
						listeners.Add ((client, listener));
					now = last;
				}
				if (now != null)
					Looper.MainLooper.Enqueue (() => {
						if (client.IsConnected && IsListening (client, listener))
							listener.OnLocationChanged (now);
					}, 0);
				return PendingResult.Done (new Statuses (0));
			}

			public PendingResult RemoveLocationUpdates (GoogleApiClient client, ILocationListener listener)
			{
				RequireConnected (client);
				lock (gate)
					listeners.RemoveAll (l => l.listener == listener);
				return PendingResult.Done (new Statuses (0));
			}
		}

		sealed class Geofencing : Java.Lang.Object, IGeofencingApi
		{
			/// <summary>
			/// This always succeeds with status 0: there is no per-app limit on geofences or
			/// PendingIntents, so GeofenceTooManyGeofences and GeofenceTooManyPendingIntents never
			/// come back as they can from Play Services.
			/// </summary>
			public PendingResult AddGeofences (GoogleApiClient client, GeofencingRequest geofencingRequest, PendingIntent pendingIntent)
			{
				RequireConnected (client);
				if (geofencingRequest == null || pendingIntent == null)
					throw new Java.Lang.Exception ("geofencingRequest and pendingIntent can't be null.");
				var added = new List<Watched> ();
				Location now;
				lock (gate) {
					foreach (CircularGeofence g in geofencingRequest.Geofences) {
						geofences.RemoveAll (w => w.Geofence.RequestId == g.RequestId);
						var w = new Watched { Geofence = g, Intent = pendingIntent, InitialTrigger = geofencingRequest.InitialTrigger };
						geofences.Add (w);
						added.Add (w);
					}
					now = last;
				}
				Looper.MainLooper.Enqueue (() => CheckGeofences (now, added), 0);
				return PendingResult.Done (new Statuses (0));
			}

			public PendingResult RemoveGeofences (GoogleApiClient client, IList<string> geofenceRequestIds)
			{
				RequireConnected (client);
				lock (gate)
					geofences.RemoveAll (w => geofenceRequestIds.Contains (w.Geofence.RequestId));
				return PendingResult.Done (new Statuses (0));
			}
		}
	}
}
