// Stands in for the Google Maps Android API's map objects (com.google.android.gms.maps.model:
// Marker and MarkerOptions, Polyline and PolylineOptions, Circle and CircleOptions,
// BitmapDescriptor and BitmapDescriptorFactory). Each object keeps what the app sets, so the
// device can list the map's markers and lines; nothing is drawn.
using System.Collections.Generic;
using System.Globalization;
using Android.Graphics;
using Android.Runtime;

namespace Android.Gms.Maps.Model
{
	/// <summary>An icon for a marker: a default pin of some hue, a drawable resource or a bitmap.</summary>
	public sealed class BitmapDescriptor : Java.Lang.Object
	{
		internal BitmapDescriptor (float? hue, int resourceId, Bitmap bitmap)
		{
			Hue = hue;
			ResourceId = resourceId;
			Bitmap = bitmap;
		}

		/// <summary>The hue of a default pin, or null for an icon made from a resource or bitmap.</summary>
		public float? Hue { get; }
		/// <summary>The drawable resource of an icon made by FromResource, else 0.</summary>
		public int ResourceId { get; }
		/// <summary>The bitmap of an icon made by FromBitmap, else null.</summary>
		public Bitmap Bitmap { get; }

		public override string ToString () =>
			Hue != null ? "defaultMarker(" + Hue.Value.ToString (CultureInfo.InvariantCulture) + ")"
			: ResourceId != 0 ? "resource(0x" + ResourceId.ToString ("x") + ")"
			: "bitmap";
	}

	public sealed class BitmapDescriptorFactory : Java.Lang.Object
	{
		BitmapDescriptorFactory () { }

		public static BitmapDescriptor DefaultMarker (float hue)
		{
			if (hue < 0 || hue >= 360)
				throw new Java.Lang.Exception ("Hue must be in [0, 360): " + hue);
			return new BitmapDescriptor (hue, 0, null);
		}

		public static BitmapDescriptor FromResource (int resourceId) => new BitmapDescriptor (null, resourceId, null);

		public static BitmapDescriptor FromBitmap (Bitmap image)
		{
			if (image == null)
				throw new Java.Lang.Exception ("image must not be null");
			return new BitmapDescriptor (null, 0, image);
		}
	}

	public sealed class MarkerOptions : Java.Lang.Object
	{
		internal LatLng position;
		internal string title, snippet;
		internal BitmapDescriptor icon;
		internal float anchorU = 0.5f, anchorV = 1f;
		internal bool visible = true;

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
			Icon = options.icon;
			AnchorU = options.anchorU;
			AnchorV = options.anchorV;
			Visible = options.visible;
		}

		public string Id { get; }
		public string Title { get; set; }
		public string Snippet { get; set; }
		public bool Visible { get; set; }

		public LatLng Position {
			get => position;
			set => position = value ?? throw new Java.Lang.Exception ("latlng cannot be null");
		}

		/// <summary>The icon last given (null means the default pin).</summary>
		public BitmapDescriptor Icon { get; private set; }
		public float AnchorU { get; private set; }
		public float AnchorV { get; private set; }
		public bool IsInfoWindowShown { get; private set; }
		/// <summary>False once Remove() or the map's Clear() took the marker off the map.</summary>
		public bool IsOnMap { get; private set; } = true;

		public void SetIcon (BitmapDescriptor icon) => Icon = icon;

		public void SetAnchor (float anchorU, float anchorV)
		{
			AnchorU = anchorU;
			AnchorV = anchorV;
		}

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

	public sealed class PolylineOptions : Java.Lang.Object
	{
		internal readonly List<LatLng> points = new List<LatLng> ();
		internal int color = unchecked ((int) 0xff000000);
		internal float width = 10f;
		internal bool visible = true;

		public PolylineOptions Add (LatLng point)
		{
			points.Add (point);
			return this;
		}

		public PolylineOptions InvokeColor (int color)
		{
			this.color = color;
			return this;
		}

		public PolylineOptions InvokeWidth (float width)
		{
			this.width = width;
			return this;
		}

		public PolylineOptions Visible (bool visible)
		{
			this.visible = visible;
			return this;
		}
	}

	public sealed class Polyline : Java.Lang.Object
	{
		readonly GoogleMap map;

		internal Polyline (GoogleMap map, string id, PolylineOptions options)
		{
			this.map = map;
			Id = id;
			Points = new List<LatLng> (options.points);
			Color = options.color;
			Width = options.width;
			Visible = options.visible;
		}

		public string Id { get; }
		public IList<LatLng> Points { get; set; }
		public int Color { get; set; }
		public float Width { get; set; }
		public bool Visible { get; set; }
	}

	public sealed class CircleOptions : Java.Lang.Object
	{
		public LatLng Center { get; private set; }
		public double Radius { get; private set; }

		public CircleOptions InvokeCenter (LatLng center)
		{
			Center = center;
			return this;
		}

		public CircleOptions InvokeRadius (double radius)
		{
			Radius = radius;
			return this;
		}
	}
}
