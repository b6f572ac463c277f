// Stands in for the Google Maps Android API's geometry values (com.google.android.gms.maps.model:
// LatLng, LatLngBounds and its Builder, CameraPosition and its Builder, VisibleRegion).
using System;
using System.Globalization;

namespace Android.Gms.Maps.Model
{
	/// <summary>
	/// Immutable map geometry; LatLng normalises its coordinates, and LatLngBounds.Builder grows a
	/// box point by point, crossing the antimeridian when that is the shorter way.
	/// </summary>
	public sealed class LatLng : Java.Lang.Object
	{
		public LatLng (double latitude, double longitude)
		{
			// As the SDK does: latitude is clamped to [-90, 90], longitude wrapped to [-180, 180).
			Latitude = Math.Max (-90.0, Math.Min (90.0, latitude));
			Longitude = -180.0 <= longitude && longitude < 180.0 ? longitude : ((longitude - 180.0) % 360.0 + 360.0) % 360.0 - 180.0;
		}

		public double Latitude { get; }
		public double Longitude { get; }

		public override bool Equals (object obj) => obj is LatLng o && o.Latitude == Latitude && o.Longitude == Longitude;
		public override int GetHashCode () => Latitude.GetHashCode () * 31 + Longitude.GetHashCode ();
		public override string ToString () => "lat/lng: (" + Latitude.ToString (CultureInfo.InvariantCulture) + "," + Longitude.ToString (CultureInfo.InvariantCulture) + ")";
	}

	public sealed class LatLngBounds : Java.Lang.Object
	{
		/// <summary>
		/// A null corner throws NullReferenceException here, where the SDK throws
		/// NullPointerException.
		/// </summary>
		public LatLngBounds (LatLng southwest, LatLng northeast)
		{
			if (northeast.Latitude < southwest.Latitude)
				throw new Java.Lang.Exception ("southern latitude exceeds northern latitude (" + southwest.Latitude + " > " + northeast.Latitude + ")");
			Southwest = southwest;
			Northeast = northeast;
		}

		public LatLng Southwest { get; }
		public LatLng Northeast { get; }

		public override string ToString () => "LatLngBounds{southwest=" + Southwest + ", northeast=" + Northeast + "}";

		public sealed class Builder : Java.Lang.Object
		{
			double south = double.PositiveInfinity, north = double.NegativeInfinity;
			double west = double.NaN, east = double.NaN;

			public Builder Include (LatLng point)
			{
				south = Math.Min (south, point.Latitude);
				north = Math.Max (north, point.Latitude);
				double lng = point.Longitude;
				if (double.IsNaN (west)) {
					west = lng;
					east = lng;
				} else if (!InRange (lng)) {
					// Grow towards whichever side is nearer, as the SDK does.
					if (Mod360 (west - lng) < Mod360 (lng - east))
						west = lng;
					else
						east = lng;
				}
				return this;
			}

			bool InRange (double lng) => west <= east ? west <= lng && lng <= east : west <= lng || lng <= east;

			static double Mod360 (double v) => (v % 360 + 360) % 360;

			public LatLngBounds Build ()
			{
				if (double.IsNaN (west))
					throw new Java.Lang.Exception ("no included points");
				return new LatLngBounds (new LatLng (south, west), new LatLng (north, east));
			}
		}
	}

	public sealed class CameraPosition : Java.Lang.Object
	{
		/// <summary>
		/// Only target and zoom are kept; the SDK's CameraPosition also carries tilt and bearing.
		/// </summary>
		public CameraPosition (LatLng target, float zoom)
		{
			Target = target ?? throw new Java.Lang.Exception ("null camera target");
			Zoom = zoom;
		}

		public LatLng Target { get; }
		public float Zoom { get; }

		public override string ToString () => "CameraPosition{target=" + Target + ", zoom=" + Zoom.ToString (CultureInfo.InvariantCulture) + "}";

		public sealed class Builder : Java.Lang.Object
		{
			LatLng target;
			float zoom;

			public Builder Target (LatLng location)
			{
				target = location;
				return this;
			}

			public Builder Zoom (float zoom)
			{
				this.zoom = zoom;
				return this;
			}

			public CameraPosition Build () => new CameraPosition (target, zoom);
		}
	}

	public sealed class VisibleRegion : Java.Lang.Object
	{
		public VisibleRegion (LatLng nearLeft, LatLng nearRight, LatLng farLeft, LatLng farRight, LatLngBounds latLngBounds)
		{
			NearLeft = nearLeft;
			NearRight = nearRight;
			FarLeft = farLeft;
			FarRight = farRight;
			LatLngBounds = latLngBounds;
		}

		public LatLng NearLeft { get; }
		public LatLng NearRight { get; }
		public LatLng FarLeft { get; }
		public LatLng FarRight { get; }
		public LatLngBounds LatLngBounds { get; }
	}
}
