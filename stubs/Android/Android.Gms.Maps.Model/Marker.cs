// Stands in for the Google Maps Android API's map objects (com.google.android.gms.maps.model:
// Marker and MarkerOptions, Polyline and PolylineOptions, CircleOptions,
// BitmapDescriptor and BitmapDescriptorFactory). Markers keep what the app sets, their icons included,
// so the device can list and tap them; nothing is drawn.
using Android.Graphics;

namespace Android.Gms.Maps.Model
{
	/// <summary>An icon for a marker: its picture (none for a default marker, whose pin is drawn by the map).</summary>
	public sealed class BitmapDescriptor : Java.Lang.Object
	{
		internal BitmapDescriptor (Bitmap image = null) { Image = image; }

		public Bitmap Image { get; }
	}

	public sealed class BitmapDescriptorFactory : Java.Lang.Object
	{
		BitmapDescriptorFactory () { }

		public static BitmapDescriptor DefaultMarker (float hue)
		{
			if (hue < 0 || hue >= 360)
				throw new Java.Lang.Exception ("Hue must be in [0, 360): " + hue);
			return new BitmapDescriptor ();
		}

		public static BitmapDescriptor FromResource (int resourceId) =>
			new BitmapDescriptor (BitmapFactory.DecodeResource (Android.App.Application.Context?.Resources, resourceId) ?? Android.Graphics.Drawables.Drawable.ShapePicture (resourceId));

		public static BitmapDescriptor FromBitmap (Bitmap image) => new BitmapDescriptor (image);
	}

	public sealed class MarkerOptions : Java.Lang.Object
	{
		internal LatLng position;
		internal string title, snippet;
		internal bool visible = true;
		internal BitmapDescriptor icon;

		public MarkerOptions SetPosition (LatLng latlng)
		{
			position = latlng ?? throw new Java.Lang.Exception ("latlng cannot be null - a position is required.");
			return this;
		}

		public MarkerOptions SetTitle (string title)
		{
			this.title = title;
			return this;
		}

		public MarkerOptions SetSnippet (string snippet)
		{
			this.snippet = snippet;
			return this;
		}

		public MarkerOptions SetIcon (BitmapDescriptor icon)
		{
			this.icon = icon;
			return this;
		}

		/// <summary>The same as SetIcon (the name another version of the binding gives it).</summary>
		public MarkerOptions InvokeIcon (BitmapDescriptor icon) => SetIcon (icon);

		public MarkerOptions Visible (bool visible)
		{
			this.visible = visible;
			return this;
		}
	}

	public sealed class Marker : Java.Lang.Object
	{
		readonly GoogleMap map;
		LatLng position;

		internal Marker (GoogleMap map, string id, MarkerOptions options)
		{
			this.map = map;
			Id = id;
			position = options.position ?? throw new Java.Lang.Exception ("Position is required in MarkerOptions.");
			Title = options.title;
			Snippet = options.snippet;
			Visible = options.visible;
			Icon = options.icon;
		}

		public string Id { get; }
		public string Title { get; set; }
		public string Snippet { get; set; }
		public bool Visible { get; set; }
		/// <summary>The icon it is drawn with (null: the default marker).</summary>
		public BitmapDescriptor Icon { get; private set; }

		public LatLng Position {
			get => position;
			set => position = value ?? throw new Java.Lang.Exception ("latlng cannot be null");
		}

		public bool IsInfoWindowShown { get; private set; }
		/// <summary>False once Remove() or the map's Clear() took the marker off the map.</summary>
		public bool IsOnMap { get; private set; } = true;

		public void SetIcon (BitmapDescriptor icon) => Icon = icon;
		public void SetAnchor (float anchorU, float anchorV) { }

		public void ShowInfoWindow ()
		{
			if (!IsOnMap || !Visible)
				return;
			map.ShowingInfoWindow (this);
			IsInfoWindowShown = true;
		}

		public void HideInfoWindow () => IsInfoWindowShown = false;

		internal void InfoWindowClosed () => IsInfoWindowShown = false;

		public void Remove ()
		{
			if (!IsOnMap)
				return;
			IsOnMap = false;
			IsInfoWindowShown = false;
			map.Removed (this);
		}

		internal void Cleared ()
		{
			IsOnMap = false;
			IsInfoWindowShown = false;
		}

		public override bool Equals (object obj) => obj is Marker m && m.Id == Id && m.map == map;
		public override int GetHashCode () => Id.GetHashCode ();
		public override string ToString () => Id + " \"" + Title + "\" " + Position;
	}

	// Lines and circles are only drawn: nothing reads them back.
	public sealed class PolylineOptions : Java.Lang.Object
	{
		public PolylineOptions Add (LatLng point) => this;
		public PolylineOptions InvokeColor (int color) => this;
		public PolylineOptions InvokeWidth (float width) => this;
		public PolylineOptions Visible (bool visible) => this;
	}

	public sealed class Polyline : Java.Lang.Object
	{
		internal Polyline () { }
	}

	public sealed class CircleOptions : Java.Lang.Object
	{
		public CircleOptions InvokeCenter (LatLng center) => this;
		public CircleOptions InvokeRadius (double radius) => this;
	}
}
