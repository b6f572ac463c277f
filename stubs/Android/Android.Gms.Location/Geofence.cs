// Stands in for Google Play Services' geofence types (com.google.android.gms.location: Geofence
// and its Builder, GeofencingRequest, GeofencingEvent, GeofenceStatusCodes). Geofences are kept
// as plain values; LocationServices.GeofencingApi watches them against the location fixes the
// device gives (see LocationServices).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;

namespace Android.Gms.Location
{
	/// <summary>
	/// Builders check their inputs and yield immutable geofences; LocationServices watches them
	/// and, on a transition, sends their request IDs in an Intent that GeofencingEvent.FromIntent
	/// turns back into geofences.
	/// </summary>
	public interface IGeofence : IJavaObject
	{
		string RequestId { get; }
	}

	/// <summary>The constants of com.google.android.gms.location.Geofence.</summary>
	public static class Geofence
	{
		public const int GeofenceTransitionEnter = 1;
		public const int GeofenceTransitionExit = 2;
		public const int GeofenceTransitionDwell = 4;
	}

	/// <summary>com.google.android.gms.location.Geofence.Builder.</summary>
	public sealed class GeofenceBuilder : Java.Lang.Object
	{
		string requestId;
		double latitude, longitude;
		float radius;
		bool hasRegion;
		long? expiration;
		int transitions;

		public GeofenceBuilder SetRequestId (string requestId)
		{
			this.requestId = requestId;
			return this;
		}

		public GeofenceBuilder SetCircularRegion (double latitude, double longitude, float radius)
		{
			this.latitude = latitude;
			this.longitude = longitude;
			this.radius = radius;
			hasRegion = true;
			return this;
		}

		public GeofenceBuilder SetExpirationDuration (long durationMillis)
		{
			expiration = durationMillis;
			return this;
		}

		public GeofenceBuilder SetTransitionTypes (int transitionTypes)
		{
			transitions = transitionTypes;
			return this;
		}

		/// <summary>
		/// Failures throw Java.Lang.Exception here, where Play Services throws
		/// IllegalArgumentException; and a Dwell transition is accepted without a loitering delay,
		/// which the real builder requires.
		/// </summary>
		public IGeofence Build ()
		{
			if (requestId == null)
				throw new Java.Lang.Exception ("Request ID not set.");
			if (transitions == 0)
				throw new Java.Lang.Exception ("Transitions types not set.");
			if (!hasRegion)
				throw new Java.Lang.Exception ("Geofence region not set.");
			if (radius <= 0)
				throw new Java.Lang.Exception ("invalid radius: " + radius);
			if (expiration == null)
				throw new Java.Lang.Exception ("Expiration not set.");
			return new CircularGeofence (requestId, latitude, longitude, radius, transitions,
				expiration < 0 ? DateTime.MaxValue : DateTime.UtcNow.AddMilliseconds (expiration.Value));
		}
	}

	/// <summary>A circular geofence, as the Builder makes it.</summary>
	sealed class CircularGeofence : Java.Lang.Object, IGeofence
	{
		public CircularGeofence (string requestId, double latitude, double longitude, float radius, int transitions, DateTime expiresUtc)
		{
			RequestId = requestId;
			Latitude = latitude;
			Longitude = longitude;
			Radius = radius;
			TransitionTypes = transitions;
			ExpiresUtc = expiresUtc;
		}

		public string RequestId { get; }
		public double Latitude { get; }
		public double Longitude { get; }
		public float Radius { get; }
		public int TransitionTypes { get; }
		public DateTime ExpiresUtc { get; }

		public bool Contains (double latitude, double longitude) =>
			LocationServices.DistanceMetres (Latitude, Longitude, latitude, longitude) <= Radius;

		public override string ToString () =>
			string.Format (System.Globalization.CultureInfo.InvariantCulture, "Geofence[CIRCLE id:{0} transitions:{1} {2:F6}, {3:F6} {4}m]",
				RequestId, TransitionTypes, Latitude, Longitude, Radius);
	}

	public sealed class GeofencingRequest : Java.Lang.Object
	{
		public const int InitialTriggerEnter = 1;
		public const int InitialTriggerExit = 2;
		public const int InitialTriggerDwell = 4;

		GeofencingRequest (IList<IGeofence> geofences, int initialTrigger)
		{
			Geofences = geofences;
			InitialTrigger = initialTrigger;
		}

		public IList<IGeofence> Geofences { get; }
		public int InitialTrigger { get; }

		public sealed class Builder : Java.Lang.Object
		{
			readonly List<IGeofence> geofences = new List<IGeofence> ();
			int initialTrigger = InitialTriggerEnter | InitialTriggerDwell;

			public Builder AddGeofence (IGeofence geofence)
			{
				if (geofence == null)
					throw new Java.Lang.Exception ("geofence can't be null.");
				geofences.Add (geofence);
				return this;
			}

			public Builder AddGeofences (IList<IGeofence> geofences)
			{
				if (geofences != null)
					foreach (var g in geofences)
						AddGeofence (g);
				return this;
			}

			public Builder SetInitialTrigger (int initialTrigger)
			{
				this.initialTrigger = initialTrigger;
				return this;
			}

			public GeofencingRequest Build ()
			{
				if (geofences.Count == 0)
					throw new Java.Lang.Exception ("No geofence has been added to this request.");
				return new GeofencingRequest (geofences.ToList (), initialTrigger);
			}
		}
	}

	/// <summary>com.google.android.gms.location.GeofenceStatusCodes.</summary>
	public static class GeofenceStatusCodes
	{
		public const int GeofenceNotAvailable = 1000;
		public const int GeofenceTooManyGeofences = 1001;
		public const int GeofenceTooManyPendingIntents = 1002;
	}

	/// <summary>The transition (or error) that Location Services puts into the geofence PendingIntent.</summary>
	public sealed class GeofencingEvent : Java.Lang.Object
	{
		internal const string ExtraTransition = "com.google.android.location.intent.extra.transition";
		internal const string ExtraGeofenceIds = "com.google.android.location.intent.extra.geofence_list";
		internal const string ExtraErrorCode = "gms_error_code";

		GeofencingEvent () { }

		public bool HasError => ErrorCode != -1;
		public int ErrorCode { get; private set; } = -1;
		public int GeofenceTransition { get; private set; } = -1;
		public IList<IGeofence> TriggeringGeofences { get; private set; }

		public static GeofencingEvent FromIntent (Intent intent)
		{
			if (intent == null)
				return null;
			var e = new GeofencingEvent ();
			e.ErrorCode = intent.GetIntExtra (ExtraErrorCode, -1);
			e.GeofenceTransition = intent.GetIntExtra (ExtraTransition, -1);
			if (e.GeofenceTransition != Geofence.GeofenceTransitionEnter && e.GeofenceTransition != Geofence.GeofenceTransitionExit
				&& e.GeofenceTransition != Geofence.GeofenceTransitionDwell)
				e.GeofenceTransition = -1;
			string ids = intent.GetStringExtra (ExtraGeofenceIds);
			// Each ID is looked up among the geofences still registered in LocationServices,
			// rather than read from the Intent as Play Services does; an ID since removed gives a
			// bare geofence with that ID, radius 1 and no transition types.
			if (ids != null)
				e.TriggeringGeofences = ids.Split ('\n').Select (LocationServices.RegisteredGeofence).ToList ();
			return e;
		}
	}
}
