// Stands in for the Google Maps Android API's map (com.google.android.gms.maps: GoogleMap,
// UiSettings, Projection, CameraUpdate and CameraUpdateFactory, OnMapReadyCallback). Nothing is
// drawn: the map keeps its camera, markers and listeners. The device reads Markers and
// CameraPosition, and plays the user's taps with ClickMarker, ClickInfoWindow and
// ClickMap, which raise the same events a touch on a real map raises. The screen projection is
// Web Mercator over the map view's size (1080 x 1920 pixels while the view has no size).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Runtime;

namespace Android.Gms.Maps
{
	public interface IOnMapReadyCallback : IJavaObject
	{
		void OnMapReady (GoogleMap googleMap);
	}

	public sealed class GoogleMap : Java.Lang.Object
	{
		public sealed class MarkerClickEventArgs : EventArgs
		{
			public MarkerClickEventArgs (bool handled, Marker marker)
			{
				Handled = handled;
				Marker = marker;
			}

			public bool Handled { get; set; }
			public Marker Marker { get; }
		}

		public sealed class InfoWindowClickEventArgs : EventArgs
		{
			public InfoWindowClickEventArgs (Marker marker) { Marker = marker; }
			public Marker Marker { get; }
		}

		public sealed class MapClickEventArgs : EventArgs
		{
			public MapClickEventArgs (LatLng point) { Point = point; }
			public LatLng Point { get; }
		}

		public sealed class MapLongClickEventArgs : EventArgs
		{
		}

		public sealed class CameraChangeEventArgs : EventArgs
		{
			public CameraChangeEventArgs (CameraPosition position) { Position = position; }
			public CameraPosition Position { get; }
		}

		internal const int DefaultWidth = 1080, DefaultHeight = 1920;
		const float MinZoom = 2f, MaxZoom = 21f;

		readonly List<Marker> markers = new List<Marker> ();
		int nextMarker;
		CameraPosition camera = new CameraPosition (new LatLng (0, 0), MinZoom);

		internal GoogleMap (MapView view)
		{
			View = view;
			UiSettings = new UiSettings ();
		}

		/// <summary>The view that shows this map.</summary>
		public MapView View { get; }

		public event EventHandler<MarkerClickEventArgs> MarkerClick;
		public event EventHandler<InfoWindowClickEventArgs> InfoWindowClick;
		public event EventHandler<MapClickEventArgs> MapClick;
		public event EventHandler<CameraChangeEventArgs> CameraChange;

		public bool MyLocationEnabled { get; set; }
		public UiSettings UiSettings { get; }
		public CameraPosition CameraPosition => camera;
		public Projection Projection => new Projection (camera, Width, Height);

		/// <summary>The markers now on the map, in the order they were added.</summary>
		public IList<Marker> Markers => markers.ToList ();

		internal int Width => View != null && View.Width > 0 ? View.Width : DefaultWidth;
		internal int Height => View != null && View.Height > 0 ? View.Height : DefaultHeight;

		public Marker AddMarker (MarkerOptions options)
		{
			var marker = new Marker (this, "m" + nextMarker++, options);
			markers.Add (marker);
			return marker;
		}

		public Polyline AddPolyline (PolylineOptions options) => new Polyline ();

		public void Clear ()
		{
			foreach (var m in markers)
				m.Cleared ();
			markers.Clear ();
		}

		public void MoveCamera (CameraUpdate update) => SetCamera (update.Apply (camera, Width, Height));

		public void AnimateCamera (CameraUpdate update) => SetCamera (update.Apply (camera, Width, Height));

		void SetCamera (CameraPosition position)
		{
			float zoom = Math.Max (MinZoom, Math.Min (MaxZoom, position.Zoom));
			camera = new CameraPosition (position.Target, zoom);
			var now = camera;
			// The SDK reports camera changes after the move, from the UI thread's queue.
			Looper.MainLooper.Enqueue (() => CameraChange?.Invoke (this, new CameraChangeEventArgs (now)), 0);
		}

		internal void Removed (Marker marker) => markers.Remove (marker);

		internal void ShowingInfoWindow (Marker marker)
		{
			foreach (var m in markers)
				if (m != marker)
					m.InfoWindowClosed ();
		}

		/// <summary>Plays a tap on a marker: raises MarkerClick; when no handler marks it handled,
		/// the map shows the marker's info window and centres on it, as the SDK does.</summary>
		public bool ClickMarker (Marker marker)
		{
			if (marker == null || !marker.IsOnMap || !marker.Visible)
				return false;
			var args = new MarkerClickEventArgs (false, marker);
			MarkerClick?.Invoke (this, args);
			if (!args.Handled) {
				if (marker.Title != null || marker.Snippet != null)
					marker.ShowInfoWindow ();
				SetCamera (new CameraPosition (marker.Position, camera.Zoom));
			}
			return true;
		}

		/// <summary>Plays a tap on a marker's info window: raises InfoWindowClick.</summary>
		public bool ClickInfoWindow (Marker marker)
		{
			if (marker == null || !marker.IsOnMap)
				return false;
			InfoWindowClick?.Invoke (this, new InfoWindowClickEventArgs (marker));
			return true;
		}

		/// <summary>Plays a tap on the map away from any marker: closes the info windows and raises MapClick.</summary>
		public void ClickMap (LatLng point)
		{
			foreach (var m in markers)
				m.InfoWindowClosed ();
			MapClick?.Invoke (this, new MapClickEventArgs (point));
		}
	}

	public sealed class UiSettings : Java.Lang.Object
	{
		internal UiSettings () { }

		public bool MyLocationButtonEnabled { get; set; } = true;
	}

	/// <summary>Web Mercator between the map's camera and screen pixels (256 * 2^zoom pixels around the world).</summary>
	public sealed class Projection : Java.Lang.Object
	{
		readonly CameraPosition camera;
		readonly int width, height;

		internal Projection (CameraPosition camera, int width, int height)
		{
			this.camera = camera;
			this.width = width;
			this.height = height;
		}

		internal static double WorldSize (float zoom) => 256.0 * Math.Pow (2, zoom);

		internal static (double x, double y) ToWorld (LatLng p, double worldSize)
		{
			double siny = Math.Sin (p.Latitude * Math.PI / 180);
			siny = Math.Min (Math.Max (siny, -0.9999), 0.9999);
			return (worldSize * (0.5 + p.Longitude / 360), worldSize * (0.5 - Math.Log ((1 + siny) / (1 - siny)) / (4 * Math.PI)));
		}

		internal static LatLng FromWorld (double x, double y, double worldSize)
		{
			double lng = (x / worldSize - 0.5) * 360;
			double n = Math.PI * (1 - 2 * y / worldSize);
			double lat = 180 / Math.PI * Math.Atan (Math.Sinh (n));
			return new LatLng (lat, lng);
		}

		public Android.Graphics.Point ToScreenLocation (LatLng location)
		{
			double size = WorldSize (camera.Zoom);
			var c = ToWorld (camera.Target, size);
			var p = ToWorld (location, size);
			return new Android.Graphics.Point ((int) Math.Round (p.x - c.x + width / 2.0), (int) Math.Round (p.y - c.y + height / 2.0));
		}

		public LatLng FromScreenLocation (Android.Graphics.Point point)
		{
			double size = WorldSize (camera.Zoom);
			var c = ToWorld (camera.Target, size);
			return FromWorld (c.x + point.X - width / 2.0, c.y + point.Y - height / 2.0, size);
		}

		public VisibleRegion VisibleRegion {
			get {
				double size = WorldSize (camera.Zoom);
				var c = ToWorld (camera.Target, size);
				double left = c.x - width / 2.0, right = c.x + width / 2.0, top = c.y - height / 2.0, bottom = c.y + height / 2.0;
				LatLng farLeft = FromWorld (left, top, size), farRight = FromWorld (right, top, size);
				LatLng nearLeft = FromWorld (left, bottom, size), nearRight = FromWorld (right, bottom, size);
				var bounds = new LatLngBounds (new LatLng (nearLeft.Latitude, farLeft.Longitude), new LatLng (farRight.Latitude, farRight.Longitude));
				return new VisibleRegion (nearLeft, nearRight, farLeft, farRight, bounds);
			}
		}
	}

	public sealed class CameraUpdate : Java.Lang.Object
	{
		readonly Func<CameraPosition, int, int, CameraPosition> apply;

		internal CameraUpdate (Func<CameraPosition, int, int, CameraPosition> apply) { this.apply = apply; }

		internal CameraPosition Apply (CameraPosition current, int width, int height) => apply (current, width, height);
	}

	public sealed class CameraUpdateFactory : Java.Lang.Object
	{
		CameraUpdateFactory () { }

		public static CameraUpdate NewCameraPosition (CameraPosition cameraPosition) =>
			new CameraUpdate ((c, w, h) => cameraPosition);

		public static CameraUpdate NewLatLngZoom (LatLng latLng, float zoom) =>
			new CameraUpdate ((c, w, h) => new CameraPosition (latLng, zoom));

		/// <summary>Centres on the bounds at the largest zoom that shows them inside the padding.</summary>
		public static CameraUpdate NewLatLngBounds (LatLngBounds bounds, int padding) =>
			new CameraUpdate ((c, w, h) => {
				double usableW = Math.Max (1, w - 2 * padding), usableH = Math.Max (1, h - 2 * padding);
				var sw = Projection.ToWorld (bounds.Southwest, 256);
				var ne = Projection.ToWorld (bounds.Northeast, 256);
				double dx = ne.x - sw.x;
				if (dx < 0)
					dx += 256;
				double dy = Math.Abs (sw.y - ne.y);
				double zx = dx > 0 ? Math.Log (usableW / dx, 2) : 21;
				double zy = dy > 0 ? Math.Log (usableH / dy, 2) : 21;
				float zoom = (float) Math.Min (21, Math.Min (zx, zy));
				var centre = Projection.FromWorld ((sw.x + (sw.x + dx)) / 2, (sw.y + ne.y) / 2, 256);
				return new CameraPosition (centre, zoom);
			});
	}
}
