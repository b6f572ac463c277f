// Stands in for the Google Maps Android API's map fragment and view
// (com.google.android.gms.maps.SupportMapFragment and MapView). The fragment's view is a MapView,
// an empty FrameLayout that holds the GoogleMap (the device finds the map there); GetMapAsync
// hands the map to its callback on the UI thread, as the SDK does once the map is ready.
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.Gms.Maps
{
	public class MapView : FrameLayout
	{
		public MapView (Context context) : base (context)
		{
			Map = new GoogleMap (this);
		}

		/// <summary>The map this view shows.</summary>
		public GoogleMap Map { get; }
	}

	public class SupportMapFragment : Android.Support.V4.App.Fragment
	{
		MapView mapView;

		public SupportMapFragment () { }

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return mapView ??= new MapView (inflater?.Context ?? Activity);
		}

		public void GetMapAsync (IOnMapReadyCallback callback)
		{
			if (callback == null)
				throw new Java.Lang.Exception ("callback must not be null.");
			Looper.MainLooper.Enqueue (() => {
				// The map needs the fragment's view; before the view exists the map is made for it now.
				mapView ??= new MapView (Activity ?? Android.App.Application.Context);
				callback.OnMapReady (mapView.Map);
			}, 0);
		}
	}
}
