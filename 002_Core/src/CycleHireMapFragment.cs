/*
 * Shows a Google map for one geo-tagged node inside a CycleHireActivity, with markers for the node
 * and its GeoTag children, an optional path, optional clustering and optional loading of new
 * points as the camera moves. OnCreateView reads the node's style tags, sizes the view and wires
 * the buttons. OnResume then calls SetUpMapIfNeeded, whose async map callback runs ConfigureMap to
 * build the point lists, add markers, pan the camera and subscribe to camera and click events.
 * After the first camera change, each user-driven move calls HandleRegionChange, which fetches
 * nodes around the new centre and hands them to AddRegionChangedNodes; that method rebuilds the
 * lists on a worker thread and posts the map changes back to the UI thread. listGeoPoints is the
 * shared state that ties each Marker to its node, and every click handler looks entries up in it
 * by marker Id.
 */
using System;
using System.IO;
using System.Globalization;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Graphics;
using Android.Widget;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Content.PM;
using Android.Views.Animations;
using GlobalLayoutListener = Core.CycleHireActivity.GlobalLayoutListener;

namespace Core
{
	/// <summary>
	/// Implements View.IOnTouchListener for an overlay view laid over the map. It implements
	/// GestureDetector.IOnGestureListener so a GestureDetector can be built from this instance;
	/// each of those gesture callbacks returns false or does nothing.
	/// </summary>
	public class CycleHireMapFragment : Browser_Base_Fragment, View.IOnTouchListener, GestureDetector.IOnGestureListener
	{
		// app
		public CoreApplication app;

        // fragment
        private float activityHeightPx;

		// google map
		private GoogleMap _map;
		private SupportMapFragment _mapFragment;
        /// <summary>
        /// Cache of marker icons, keyed by resource name for "res" icons and by file path for
        /// "file" icons. It is filled by GetBitmapDescriptor, so each icon is created once and
        /// shared by all markers that use it. OnDestroy disposes and clears the whole cache.
        /// </summary>
        public IDictionary<string, BitmapDescriptor> IconBitmapDescriptorCache { get { return _dictIconBitmapDescriptorCache; } }
        public bool showUserLocation = false;
        private bool isFullScreen = false;

        // node
		public Node.GeoTag nodeGeoTag;

        /// <summary>
        /// When true, the parent point is drawn with a 1px transparent icon, and taps on that
        /// marker are ignored in HandleMarkerClick.
        /// </summary>
        public bool hideParentMarker = false;
        /// <summary>
        /// When true, the parent node is not added to listGeoPointNodes at all, so no geopoint is
        /// built for it.
        /// </summary>
        public bool excludeParentNode = false;

		/// <summary>
		/// A non-empty value turns on region loading after camera moves. It also makes
		/// PopulateNodeAndGeoPointLists keep the initial lists that ResetMap restores.
		/// </summary>
		public string regionChangePartUri = string.Empty;
		public string regionChangeMessage = string.Empty;

		// geopoint clustering
		public bool useClustering = false;
		/// <summary>
		/// Updated from the camera by HandleRegionChange and passed to the clusterer, which
		/// receives it truncated to an int: a zoom of 13.7 clusters at level 13.
		/// </summary>
		public float currentZoomLevel = 12f;

		// node & geopoints
		private LatLng nodeLatLng;
		private string parentMarkerId;
		/// <summary>
		/// The source nodes, parent first unless excluded. listGeoPoints holds the map entries
		/// built from them, each keeping its Marker once one is added. Clicks search listGeoPoints
		/// by marker Id and then use listGeoPointNodes to find the node for analytics and
		/// navigation.
		/// </summary>
		public List<INode> listGeoPointNodes;
		public List<BaseGeoPoint> listGeoPoints;

		// map interaction
		private GestureDetector _gestureDetector;

		// parent activity
		private CycleHireActivity activity;

		// selected node
		public GeoPoint selectedGeoPoint;


		// geopoints for region loading reset
		public List<INode> listInitialGeoPointNodes;
		/// <summary>
		/// Copies of the first lists, set only when regionChangePartUri is non-empty, so ResetMap
		/// can undo region loads.
		/// </summary>
		public List<BaseGeoPoint> listInitialGeoPoints;

		// flag to not trigger on marker click
		public bool markersGetContextData = true;

		// flag to not trigger ccamerachange on open
		public bool cameraHasChangedOnLoad = false;

		// node id if not linked to tag node
		public string nodeID;
		/// <summary>
		/// True from the moment GetMapAsync is requested until its callback has configured the map.
		/// While it is set, a second OnResume does not request the map again.
		/// </summary>
		private bool _gettingMap;

        // calibrations
        private double clusteringDensityCalibration = 1d;
		private int maxClusters = 10;
		/// <summary>
		/// Clustering is used only when the node count is above this limit. With 51 nodes,
		/// including the parent, clustering runs on the 50 child GeoTags; with 50 nodes every child
		/// is shown as its own marker.
		/// </summary>
		private int maxGeoPointsToRender = 50;
		/// <summary>
		/// Read from "Style.GeoTag.AutoZoomCalibration". Any value other than 1 replaces the fixed
		/// 50px padding used in PanMapOutForMultiplePoints.
		/// </summary>
		private double autoZoomCalibration = 1d;
        /// <summary>
        /// Fraction of activityHeightPx used for the map root's height, read from
        /// "Style.Cell.Height". It defaults to 1, the full height.
        /// </summary>
        private double mapHeight = 1d;
        
		// region changes
		public bool allowRegionChange = true;
		/// <summary>
		/// Each region request appends a new GUID here. A response is applied only if its GUID is
		/// still the last one in the list, so only the newest request ends up on the map. The list
		/// gains one entry per request.
		/// </summary>
		public List<string> listRegionChangeRequestTracker;

        // user marker
        public Marker currentLocationMarker;


        // buttons
        public ImageView imgView;

        private bool showNavigateButton = true;
        private bool showFullScreenButton = true;

        public Button btnNavigate;
        public ImageButton btnRelocateMe;
        public ImageButton btnExpandMap;

        // list fragment
        public CoreListFragment parentListFragment = null;
        /// <summary>
        /// When set, OnTouch stops this scroll view from taking over drags that start on the map.
        /// </summary>
        public ScrollView parentScrollView = null;

        /// <summary>
        /// Factory for a new fragment. If the system later recreates the fragment, node and tagName
        /// are null, and OnCreateView restores them from the saved bundle instead.
        /// </summary>
        public static CycleHireMapFragment newInstance(INode _node, string _tagName, float _activityHeightPx)
		{
			CycleHireMapFragment climFrag = new CycleHireMapFragment();
			climFrag.node = _node;
			climFrag.tagName = _tagName;
            climFrag.activityHeightPx = _activityHeightPx;
			return climFrag;
		}

		public override void OnAttach(Android.Content.Context context)
		{
			base.OnAttach(context);

            // The host must be a CycleHireActivity; otherwise this cast throws
            // InvalidCastException. Later code uses its sliderLayout, contextViewLayout and
            // activityDensity.
            activity = (CycleHireActivity)context;
		}

		public override void OnSaveInstanceState(Bundle savedInstanceState)
		{
			// These keys are read back in OnCreateView when the fragment is recreated without
			// newInstance.
			savedInstanceState.PutString("nodeID", node.ID);
			savedInstanceState.PutString("tagName", tagName);

			if (node.HasTags() && node.Tags.ContainsKey("nodeJSON"))
			{
				savedInstanceState.PutString("nodeJSON", node.Tags["nodeJSON"]);
			}

			base.OnSaveInstanceState(savedInstanceState);
		}

		/// <summary>
		/// Wraps IOnMapReadyCallback in a C# event. It derives from Java.Lang.Object because
		/// Xamarin needs that base for a class that implements a Java interface. Map holds the
		/// GoogleMap once OnMapReady fires.
		/// </summary>
		private class MyOnMapReady : Java.Lang.Object, IOnMapReadyCallback
		{
			public event EventHandler MapReady;
			public GoogleMap Map { get; private set; }

			public void OnMapReady(GoogleMap googleMap)
			{
				this.Map = googleMap;

				if (MapReady != null)
					MapReady(this, EventArgs.Empty);
			}
		}

		Dictionary<string, BitmapDescriptor> _dictIconBitmapDescriptorCache = new Dictionary<string, BitmapDescriptor> { };

        /// <summary>
        /// Reads the node's style tags into fields, inflates the layout, sizes the map and
        /// configures the buttons. The whole body is inside a try with an empty catch, so any
        /// failure returns whatever fragmentView holds at that point.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
		{
            try
            {


                app = (CoreApplication)((Activity)this.Activity).Application;

                if (node == null)
                {
                    // Recreated fragments have no node, so it is looked up in the NodeStore by the
                    // id saved in OnSaveInstanceState.
                    node = app.NodeStore.NodeWithID(bundle.GetString("nodeID"));
                }

                if (tagName == null)
                {
                    tagName = bundle.GetString("tagName");
                }

                nodeGeoTag = node as Node.GeoTag;

                nodeLatLng = new LatLng(nodeGeoTag.Lat, nodeGeoTag.Long);

                // region change / clustering config

                if (nodeGeoTag.Tags != null)
                {
                    // For the flag tags below (Cluster, DisableExpansion, DisableNavigate,
                    // HideParentPoint, Icon.Hide, ShowUserLocation), only the key's presence
                    // matters; the value is ignored.
                    if (nodeGeoTag.Tags.ContainsKey("GeoTag.RegionChangeUri"))
                    {
                        regionChangePartUri = nodeGeoTag.Tags["GeoTag.RegionChangeUri"];
                    }

                    if (nodeGeoTag.Tags.ContainsKey("GeoTag.RegionChangeMessage"))
                    {
                        regionChangeMessage = nodeGeoTag.Tags["GeoTag.RegionChangeMessage"];
                    }

                    if (nodeGeoTag.Tags.ContainsKey("Style.GeoTag.Cluster"))
                    {
                        useClustering = true;
                    }

                    if (nodeGeoTag.Tags.ContainsKey("Style.GeoTag.ClusteringDensityCalibration"))
                    {
                        // Parsed with the invariant culture, so "0.8" is read the same in every
                        // locale. Under .NET rules, TryParse sets the out field to 0 when the text
                        // cannot be parsed.
                        double.TryParse(nodeGeoTag.Tags["Style.GeoTag.ClusteringDensityCalibration"], NumberStyles.Float, CultureInfo.InvariantCulture, out clusteringDensityCalibration);
                    }

                    if (nodeGeoTag.Tags.ContainsKey("Style.GeoTag.AutoZoomCalibration"))
                    {
                        double.TryParse(nodeGeoTag.Tags["Style.GeoTag.AutoZoomCalibration"], NumberStyles.Float, CultureInfo.InvariantCulture, out autoZoomCalibration);
                    }

                    // map height calibration
                    if (nodeGeoTag.Tags.ContainsKey("Style.Cell.Height"))
                    {
                        double.TryParse(nodeGeoTag.Tags["Style.Cell.Height"], NumberStyles.Float, CultureInfo.InvariantCulture, out mapHeight);
                    }

                    // disablements
                    if (nodeGeoTag.Tags.ContainsKey("Style.DisableExpansion"))
                    {
                        showFullScreenButton = false;
                    }

                    if (nodeGeoTag.Tags.ContainsKey("Style.DisableNavigate"))
                    {
                        showNavigateButton = false;
                    }

                    if (nodeGeoTag.Tags.ContainsKey("Style.GeoTag.HideParentPoint"))
                    {
                        hideParentMarker = true;
                    }
                    if (nodeGeoTag.Tags.ContainsKey("Style.Icon.Hide"))
                    {
                        excludeParentNode = true;
                    }
                    if (nodeGeoTag.Tags.ContainsKey("Style.GeoTag.ShowUserLocation"))
                    {
                        showUserLocation = true;
                    }
                }


                listRegionChangeRequestTracker = new List<string>();

                // create parent fragment view 
                fragmentView = inflater.Inflate(Resource.Layout.ChildFragment_Map, container, false);

                // Must run after the inflate above, because it searches fragmentView and the child
                // fragment from that layout.
                InitMapFragment();

				// configure navigate button
				if (showNavigateButton)
				{
					// This must happen before the map is ready, because
					// PopulateNodeAndGeoPointLists sets btnNavigate's visibility whenever
					// showNavigateButton is true.
					ConfigureNavigateButton();
				}
				else
				{
					Button btn = (fragmentView.FindViewById<Button>(Resource.Id.mapNavigateButton));
					btn.Visibility = ViewStates.Gone;
				}

                // configure expand button
                if (!showFullScreenButton)
                {
                    ImageButton btn = (fragmentView.FindViewById<ImageButton>(Resource.Id.mapExpandButton));
                    btn.Visibility = ViewStates.Gone;
                }

                // configure relocateMe button
                if (showUserLocation)
                {
                    ConfigureRelocateMeButton();
                }

                FragmentViewTag fragmentTag = new FragmentViewTag(node, tagName);
				fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(fragmentTag);

				// gesture detector
				FrameLayout frameLayout = fragmentView.FindViewById<FrameLayout>(Resource.Id.mapRoot);
				// The overlay is added last to mapRoot, so it lies on top of the map and receives
				// touches first. OnTouch returns false for Down, Move and Up, so those events pass
				// on to the map underneath.
				FrameLayout touchView = new FrameLayout(this.Activity);
				touchView.SetBackgroundColor(Resources.GetColor(Resource.Color.Black));

                frameLayout.AddView(touchView, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));

				touchView.SetOnTouchListener(this);

				// Worked example: with activityHeightPx 1920 and mapHeight 0.5, height is 960. At
				// density 3, sizePx is (int)(56*3+0.5) = 168, so the map view gets 960 - 168 - 100
				// = 692px.
				int height = (int)(activityHeightPx * mapHeight);

                int sizePx = (int)(56 * activity.Resources.DisplayMetrics.Density + 0.5f);
                var mapViewLayoutParams = _mapFragment.View.LayoutParameters;
                mapViewLayoutParams.Height = height - sizePx - 100; // make room for the button bar
                _mapFragment.View.LayoutParameters = mapViewLayoutParams;


                if (!isFullScreen) ConfigureExpandMapButton();


                // Built from this fragment's IOnGestureListener members; OnTouch feeds it every
                // event.
                _gestureDetector = new GestureDetector(this);
            }catch{
            }

			return fragmentView;
		}


		public override void OnResume()
		{
			base.OnResume();
			// On the first resume _map is still null, and ConfigureMap attaches the handlers once
			// the map arrives. On later resumes the map exists, so the handlers that OnPause
			// removed are added back here.
			SetUpMapIfNeeded();

			if (_map != null)
				AddLocationAndClickHandlers();
		}

		public override void OnPause()
		{
			base.OnPause();
			try
			{

				if (_map != null)
				{
					// Pairs with AddLocationAndClickHandlers on resume, so each handler stays
					// subscribed once and not once per resume.
					if (showUserLocation)
						_map.MyLocationEnabled = false;
					_map.MarkerClick -= HandleMarkerClick;
					_map.InfoWindowClick -= HandleInfoWindowClick;
					_map.MapClick -= MapClick;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Replaces any earlier location marker with one at the app's last stored coordinates,
		/// using the cached "currentlocation" icon.
		/// </summary>
		public void AddCurrentLocationMarker()
		{
			if (_map != null)
			{
				if (currentLocationMarker != null)
				{
					currentLocationMarker.Remove();
				}

                BitmapDescriptor bitmap = GetBitmapDescriptor("res", "currentlocation", Resource.Drawable.currentlocation);
				currentLocationMarker = _map.AddMarker(new MarkerOptions().SetTitle("title").SetSnippet("snippet").SetPosition(new LatLng(app.LocationLatitude, app.LocationLongitude)).SetIcon(bitmap));
			}
		}

		/// <summary>
		/// Restores the lists saved at first load, redraws their markers and pans back.
		/// allowRegionChange is set to false so the camera move caused by this reset does not start
		/// another region load; the next touch-down sets it to true again.
		/// </summary>
		public void ResetMap()
		{
			DeselectSelectedMarker();
			_map.Clear();
			listGeoPointNodes = listInitialGeoPointNodes;
			listGeoPoints = listInitialGeoPoints;
			AddMarkersToMap();
			allowRegionChange = false;

			// pan map
			if (listGeoPointNodes.Count() == 1)
				PanMapOutForSinglePoint();
			else
				PanMapOutForMultiplePoints();
		}

		public void ShowLargeMapActivity()
		{
			// Opens the full-screen clustering map for the same node id. On API 16 and above it
			// scales up from the fragment view's bounds.
			Intent mapActivityIntent = new Intent(activity, typeof(MapActivity_Clustering));

			mapActivityIntent.PutExtra("nodeID", node.ID);

			if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBean)
			{
				View thumbView = fragmentView;
				ActivityOptions options = ActivityOptions
						.MakeScaleUpAnimation(thumbView, 0, 0,
								thumbView.Width, thumbView.Height);
				activity.StartActivity(mapActivityIntent, options.ToBundle());
			}
			else
			{
				activity.StartActivity(mapActivityIntent);
			}
		}
        
		private void MapLongClick(object sender, GoogleMap.MapLongClickEventArgs eventArgs)
		{
		}

		/// <summary>
		/// Closes any open context view or slider first, then passes the event to the gesture
		/// detector.
		/// </summary>
		public bool OnTouch(View v, MotionEvent e)
		{
			// handle map click to dismiss context menu
			HandleMapClick();

			_gestureDetector.OnTouchEvent(e); 			// Hand the event over to our listener. 

			switch (e.Action)
			{
				case MotionEventActions.Down:
                    // A touch-down marks the next camera change as user driven, so region loading
                    // may run. Down and Move ask the parent scroll view not to intercept, so
                    // vertical drags pan the map instead of scrolling the list; Up gives that
                    // control back.
                    allowRegionChange = true;
                    if (parentScrollView != null)
                    {
                        parentScrollView.RequestDisallowInterceptTouchEvent(true);
                    }
                    return false;
				case MotionEventActions.Up:
                    if (parentScrollView != null)
                    {
                        parentScrollView.RequestDisallowInterceptTouchEvent(false);
                    }
                    return false;
                case MotionEventActions.Move:
                    if (parentScrollView != null)
                    {
                        parentScrollView.RequestDisallowInterceptTouchEvent(true);
                    }
                    return false;
				// Every other action, for example Cancel, is reported as consumed.
				default:
					return true;
			}
		}

		public bool OnDown(MotionEvent e) { return false; }
		public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) { return false; } // Ignore Fling event. 		

		public void OnLongPress(MotionEvent e) { } // Ignore all below. 		
		public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) { return false; }
		public void OnShowPress(MotionEvent e) { }
		public bool OnSingleTapUp(MotionEvent e) { return false; }
        /// <summary>
        /// Sets the root frame to activityHeightPx * mapHeight and finds the SupportMapFragment
        /// declared in the layout. _mapFragment stays null if the layout has no such fragment, and
        /// SetUpMapIfNeeded then never requests a map.
        /// </summary>
        public void InitMapFragment()
        {
            // Setting fragment height
            FrameLayout frameLayout = fragmentView.FindViewById<FrameLayout>(Resource.Id.mapRoot);
            frameLayout.LayoutParameters.Height = (int)(activityHeightPx * mapHeight);
            frameLayout.Invalidate();

            _mapFragment = ChildFragmentManager.FindFragmentById(Resource.Id.listGeoPointsMap) as SupportMapFragment;
        }
        
		/// <summary>
		/// Called once, from the map-ready callback. The order matters: lists are built first,
		/// markers and path are drawn from them, the camera is panned, and only then are camera and
		/// click handlers attached.
		/// </summary>
		private void ConfigureMap()
		{
			listGeoPointNodes = new List<INode>();
			listGeoPoints = new List<BaseGeoPoint>();

			// populate geopoint lists
			PopulateNodeAndGeoPointLists(nodeGeoTag);

			// move camera to user location if no points are returned
			if(listGeoPoints.Count == 0)
			{
				// With no points to show, the camera goes to the user's location, or to the node
				// if no location is stored.
				MoveCameraToUserLocation();
			}

			// add markers to map
			AddMarkersToMap();

			ShowPath();

			// pan map
			if (listGeoPointNodes.Count() == 1)
				PanMapOutForSinglePoint();
			else
				PanMapOutForMultiplePoints();

			// The first camera change after load comes from the initial positioning and is skipped
			// through cameraHasChangedOnLoad. Every later change loads a region only if a region
			// URI is set, the device is connected and the move was allowed.
			_map.CameraChange += (object sender, GoogleMap.CameraChangeEventArgs e) =>
			{
				if (cameraHasChangedOnLoad)
				{
					if (!string.IsNullOrEmpty(regionChangePartUri))
					{
						// region change
						if (Utilities.DeviceIsConnected(this.activity) == Utilities.DeviceConnectionStatus.Connected)
						{
							if (allowRegionChange)
							{
								HandleRegionChange(sender, e, regionChangePartUri);
							}
						}
					}
				}
				// Set on every event, so only the very first change is ignored.
				cameraHasChangedOnLoad = true;
			};

			AddLocationAndClickHandlers();
		}

		/// <summary>
		/// Attaches the marker, info-window and map click handlers, and turns on the blue location
		/// dot when showUserLocation is set.
		/// </summary>
		private void AddLocationAndClickHandlers()
		{
			try
			{
				if (_map != null)
				{
					_map.MarkerClick += HandleMarkerClick;
					_map.InfoWindowClick += HandleInfoWindowClick;
					_map.MapClick += MapClick;
                    if (showUserLocation)
                    {
                        Permission permissionCoarseLocation = ContextCompat.CheckSelfPermission(this.Activity, Android.Manifest.Permission.AccessCoarseLocation);
                        Permission permissionFineLocation = ContextCompat.CheckSelfPermission(this.Activity, Android.Manifest.Permission.AccessFineLocation);
                        // Both coarse and fine location must be granted. The built-in My Location
                        // button is hidden because this fragment has its own relocate button.
                        if (permissionCoarseLocation == Permission.Granted && permissionFineLocation == Permission.Granted)
                        {
                            _map.MyLocationEnabled = true;
                            _map.UiSettings.MyLocationButtonEnabled = false;
                        }
                    }
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Requests the map at most once while a request is pending. The ready callback stores
		/// _map, runs ConfigureMap and then clears _gettingMap.
		/// </summary>
		private void SetUpMapIfNeeded()
		{
			try
			{
				// Check if we were successful in obtaining the map.
				if (_map != null || _gettingMap)
					return;

				MyOnMapReady onMapReady = new MyOnMapReady();
				onMapReady.MapReady += (object sender, EventArgs args) =>
				{
					MyOnMapReady readyObj = (MyOnMapReady)sender;

					_map = readyObj.Map;
					ConfigureMap();
					_gettingMap = false;
				};

				_gettingMap = true;
				//GetMapAsync should only be called once and when the activity is still active. Otherwise it throws an error.
				if (_mapFragment != null)
					_mapFragment.GetMapAsync(onMapReady);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Records the camera zoom and asks the server for GeoTags around the camera centre. The
		/// response callback applies calibration, shows the optional toast and starts
		/// AddRegionChangedNodes, but only for the newest request.
		/// </summary>
		public void HandleRegionChange(object sender, GoogleMap.CameraChangeEventArgs e, string regionChangePartUri)
		{
			currentZoomLevel = e.Position.Zoom;

			LatLng cameraMapCenter = new LatLng(e.Position.Target.Latitude, e.Position.Target.Longitude);
			// The radius sent is half the distance between the far-left and far-right corners,
			// converted from km to metres: corners 3 km apart give r = 1500.
			VisibleRegion vr = _map.Projection.VisibleRegion;
			LatLngBounds latlngBounds = vr.LatLngBounds;

			//calc radius from visible region, always half the screen width, or distance from center to edge in meters
			float r = (float)(DistanceFrom(vr.FarLeft.Latitude, vr.FarLeft.Longitude, vr.FarRight.Latitude, vr.FarRight.Longitude, 'K') * 1000) / 2f;

			string regionChangedRequestID = Guid.NewGuid().ToString();

			// The id is captured by the callback below and compared later, so responses that
			// arrive out of order cannot overwrite newer ones.
			listRegionChangeRequestTracker.Add(regionChangedRequestID);

			Core.Communications.GetRegionChangedGeoTags(activity, regionChangePartUri, cameraMapCenter.Latitude, cameraMapCenter.Longitude, r,
				(nodes) =>
				{
					// The first returned node's calibration tag is applied for every response,
					// even an older one; if the tag is absent, the calibration resets to 1.
					if (nodes.FirstOrDefault().Tags != null && nodes.FirstOrDefault().Tags.ContainsKey("Style.GeoTag.ClusteringDensityCalibration"))
					{
						double.TryParse(nodes.FirstOrDefault().Tags["Style.GeoTag.ClusteringDensityCalibration"], NumberStyles.Float, CultureInfo.InvariantCulture, out clusteringDensityCalibration);
					}
					else
					{
						clusteringDensityCalibration = 1;
					}
                    // Only the response to the latest request updates the map.
                    if(regionChangedRequestID == listRegionChangeRequestTracker.LastOrDefault())
                    {
                        if (!string.IsNullOrEmpty(regionChangeMessage))
                        {
                            this.activity.RunOnUiThread(() =>
                            {
                                Toast regionChangedToast = Toast.MakeText(activity, regionChangeMessage, ToastLength.Short);
                                regionChangedToast.Show();
                            });
                        }
                        // The task runs on the thread pool. AddRegionChangedNodes itself posts all
                        // map work back to the UI thread.
                        Task t = new Task(async () =>
                        {
                            await AddRegionChangedNodes(nodes);
                        });
                        t.Start();
                    }
				}, () => { });
		}

		/// <summary>
		/// Replaces the shown points with a region-load result and redraws them, then applies any
		/// selection that AnimateCameraToLatLon left pending. It runs on a worker thread, and any
		/// exception is swallowed.
		/// </summary>
		public async Task AddRegionChangedNodes(IEnumerable<INode> _nodes)
		{
			await Task.Run(() =>
			{
				try
				{
					// A result of one node or fewer leaves the current points and markers in
					// place; only the pending selection below is still handled.
					if (_nodes.Count() > 1)
					{
						// Old entries drop their marker and cluster references before the lists
						// are replaced.
						if (listGeoPoints != null)
						{
							// empty out the markers for release
							listGeoPoints.ForEach(p =>
							{
								p.marker = null;
								if (p.GetType() == typeof(GeoPointCluster))
								{
									GeoPointCluster c = (GeoPointCluster)p;
									c.listGeoTags = null;
								}
							});
						}
						
						listGeoPoints = new List<BaseGeoPoint>();
						listGeoPointNodes = new List<INode>();

						listGeoPointNodes.AddRange(_nodes);

						// check if clustering is allowed
						if (!useClustering)
						{
							// generate geopoints
							listGeoPoints.AddRange(GenerateGeoPoints(false, listGeoPointNodes.Where(n => n.Type == "Node.GeoTag").Skip(1).ToList())); //skip first geotag (parent)
						}
						else
						{
							// The first GeoTag in the result is skipped in every branch, and the
							// count compared here includes it.
							if (listGeoPointNodes.Count() > maxGeoPointsToRender)
							{
								listGeoPoints.AddRange(GenerateClusteredGeoPoints(listGeoPointNodes.Where(n => n.Type == "Node.GeoTag").Skip(1).ToList(), currentZoomLevel));
							}
							else
							{
								listGeoPoints.AddRange(GenerateGeoPoints(false, listGeoPointNodes.Where(n => n.Type == "Node.GeoTag").Skip(1).ToList()));
							}
						}

						// clear map
						this.activity.RunOnUiThread(() =>
						{
							// RunOnUiThread, called from this worker thread, queues actions in
							// order, so this clear runs before the marker adds queued below.
							_map.Clear();
						});

						List<Marker> markers = new List<Marker>();

						// add markers
						listGeoPoints.ForEach(baseGeoPoint =>
						{
							if (baseGeoPoint != null)
							{
								// Region-loaded markers are made visible and bounced at once,
								// instead of waiting for the timer used in AddMarkersToMap.
								this.activity.RunOnUiThread(() =>
								{
									if (baseGeoPoint.GetType() == typeof(GeoPointCluster))
									{
										GeoPointCluster geoPointCluster = (GeoPointCluster)baseGeoPoint;
										CreateClusterMarker(geoPointCluster);
									}
									else
									{
										GeoPoint geoPoint = (GeoPoint)baseGeoPoint;
										Marker marker = CreateMarker(geoPoint, true);
										marker.Visible = true;
										BounceMarker(marker);
									}
								});
							}
						});
					}

					// Set by AnimateCameraToLatLon. It is used once and then cleared, so only the
					// first load after the camera move selects the point.
					if (nodeGeoTagToSelect != null)
					{
						GeoPoint theGeoPoint = GetSelectedGeoPointFromNodeID(nodeGeoTagToSelect);
						SelectMarker(theGeoPoint, nodeGeoTagToSelect);
						nodeGeoTagToSelect = null;
					}
				}
				catch
				{
					// do nothing
				}

				// Forces a collection after the old marker graph has been released.
				System.GC.Collect();
			});
		}

		/// <summary>
		/// Great-circle distance by the spherical law of cosines. The angle in degrees is
		/// multiplied by 60 to give nautical miles and by 1.1515 to give statute miles, and unit
		/// 'K' then converts to km. Example: two equator points one degree of longitude apart give
		/// 69.09 miles, which is about 111.19 km.
		/// </summary>
		public double DistanceFrom(double lat1, double lon1, double lat2, double lon2, char unit = 'K')
		{
			double rlat1 = (Math.PI * lat1) / 180;
			double rlat2 = (Math.PI * lat2) / 180;
			double theta = lon1 - lon2;
			double rtheta = (Math.PI * theta) / 180;
			double dist = (Math.Sin(rlat1) * Math.Sin(rlat2)) + (Math.Cos(rlat1) * Math.Cos(rlat2) * Math.Cos(rtheta));
			dist = Math.Acos(dist);
			dist = (dist * 180) / Math.PI; 
			dist = dist * 60 * 1.1515;
			switch (unit)
			{
				case 'K':
					//Kilometers
					return dist * 1.609344;
				case 'N':
					//Nautical Miles 
					return dist * 0.8684;
				case 'M':
					//Miles
					return dist;
				default:
					return dist;
			}
		}

		/// <summary>
		/// Rebuilds both lists from the parent node and its GeoTag children, ordered by SortOrder.
		/// It then keeps copies for ResetMap and shows the navigate button only when exactly one
		/// geopoint results.
		/// </summary>
		public void PopulateNodeAndGeoPointLists(INode nodeGeoTag)
		{
			listGeoPointNodes.Clear();
			listGeoPoints.Clear();

			// add parent geotag as a geopoint

			if (!excludeParentNode)
			{
				// The parent is first in the list; GenerateGeoPoints gives index 0 the parent's
				// icon.
				listGeoPointNodes.Add(nodeGeoTag);
			}

			// add child geotags as geopoints
			listGeoPointNodes.AddRange(((CoreApplication)this.activity.Application).NodeStore.Children(nodeGeoTag.ID, "Node.GeoTag")
									   .OrderBy(node => node.SortOrder).ToList());

			// check if clustering is allowed
			if (!useClustering)
			{
				// generate geopoints
				listGeoPoints.AddRange(GenerateGeoPoints(hideParentMarker, listGeoPointNodes));
			}
			else
			{
				// In both clustering branches, Skip(1) drops the first GeoTag-typed entry, which
				// is the parent when it was added, and no parent marker is built. Clustering
				// always starts at zoom 12 here.
				if (listGeoPointNodes.Count() > maxGeoPointsToRender)
				{
					listGeoPoints.AddRange(GenerateClusteredGeoPoints(listGeoPointNodes.Where(n => n.Type == "Node.GeoTag").Skip(1).ToList(), 12f)); //skip first geotag (parent)
				}
				else
				{
					listGeoPoints.AddRange(GenerateGeoPoints(false, listGeoPointNodes.Where(n => n.Type == "Node.GeoTag").Skip(1).ToList()));
				}
			}

			// cache initial geos for reset if backing out of region change
			if (!string.IsNullOrEmpty(regionChangePartUri))
			{
				// New lists are made, so later changes to listGeoPoints do not reach these copies.
				listInitialGeoPointNodes = new List<INode>();
				listInitialGeoPoints = new List<BaseGeoPoint>();

				listInitialGeoPointNodes.AddRange(listGeoPointNodes);
				listInitialGeoPoints.AddRange(listGeoPoints);
			}

            //Shows navigate button if single geopoint
            if (showNavigateButton)
            {
                // One point means one clear destination, so the navigate button is shown; for any
                // other count it is hidden.
                if (listGeoPoints.Count == 1)
                    btnNavigate.Visibility = ViewStates.Visible;
                else
                    btnNavigate.Visibility = ViewStates.Gone;
            }
		}

        

        /// <summary>
        /// Converts GeoTag nodes to clusterer points, clusters them at the given zoom and turns
        /// each cluster into a GeoPointCluster. Every node in the list is cast to Node.GeoTag, so
        /// callers filter by Type first.
        /// </summary>
        public List<BaseGeoPoint> GenerateClusteredGeoPoints(List<INode> listGeoPointNodes, float zoom = 12f)
		{
			GeoTagClusterer geoTagClusterer = new GeoTagClusterer();

			List<Point> points = new List<Point>();

			// convert nodes to points
			foreach (Node.GeoTag geoTag in listGeoPointNodes)
			{
                Point point = new Point(geoTag);
                points.Add(point);
			}

            // The zoom is truncated to an int, so 12.9 clusters as 12.
            List<ClusterPoint> clusterPoints = geoTagClusterer.Cluster(points, (int)zoom);

			// create geopoints from clusterpoints
			List<BaseGeoPoint> geoPoints = new List<BaseGeoPoint>();

			foreach (ClusterPoint clusterPoint in clusterPoints)
			{
				List<INode> listGeoTags = new List<INode>();

				clusterPoint.PointsInCluster.ForEach(_point =>
				{
					// Each clustered point is mapped back to its node by id.
					listGeoTags.Add(listGeoPointNodes.Where(n => n.ID == _point.Id).FirstOrDefault());
				});

				// determine icon		
                BitmapDescriptor icon = null;

				// Icons come in buckets by member count: exact icons for 2 to 10, then one per ten
				// (11 to 19 uses 10plus, 20 to 29 uses 20plus, and so on), and 100 or more uses
				// 100plus. A cluster of 0 or 1 gets no icon and is left out of the result.
				if (listGeoTags.Count == 2)
				{
                    icon = GetBitmapDescriptor("res", "map_cluster_marker_2", Resource.Drawable.map_cluster_marker_2);
				}
				else if (listGeoTags.Count == 3)
				{
                    icon = GetBitmapDescriptor("res", "map_cluster_marker_3", Resource.Drawable.map_cluster_marker_3);
				}
				else if (listGeoTags.Count == 4)
				{
                    icon = GetBitmapDescriptor("res", "map_cluster_marker_4", Resource.Drawable.map_cluster_marker_4);
				}
				else if (listGeoTags.Count == 5)
				{
                    icon = GetBitmapDescriptor("res", "map_cluster_marker_5", Resource.Drawable.map_cluster_marker_5);
				}
				else if (listGeoTags.Count == 6)
				{
                    icon = GetBitmapDescriptor("res", "map_cluster_marker_6", Resource.Drawable.map_cluster_marker_6);
				}
				else if (listGeoTags.Count == 7)
				{
                    icon = GetBitmapDescriptor("res", "map_cluster_marker_7", Resource.Drawable.map_cluster_marker_7);
				}
				else if (listGeoTags.Count == 8)
				{
                    icon = GetBitmapDescriptor("res", "map_cluster_marker_8", Resource.Drawable.map_cluster_marker_8);
				}
				else if (listGeoTags.Count == 9)
				{
                    icon = GetBitmapDescriptor("res", "map_cluster_marker_9", Resource.Drawable.map_cluster_marker_9);
				}
				else if (listGeoTags.Count == 10)
				{
                    icon = GetBitmapDescriptor("res", "map_cluster_marker_10", Resource.Drawable.map_cluster_marker_10);
				}
				else if (listGeoTags.Count > 10 && listGeoTags.Count < 20)
				{
                    icon = GetBitmapDescriptor("res", "map_cluster_marker_10plus", Resource.Drawable.map_cluster_marker_10plus);
				}
				else if (listGeoTags.Count >= 20 && listGeoTags.Count < 30)
				{
                    icon = GetBitmapDescriptor("res", "map_cluster_marker_20plus", Resource.Drawable.map_cluster_marker_20plus);
				}
				else if (listGeoTags.Count >= 30 && listGeoTags.Count < 40)
				{
                    icon = GetBitmapDescriptor("res", "map_cluster_marker_30plus", Resource.Drawable.map_cluster_marker_30plus);
				}
				else if (listGeoTags.Count >= 40 && listGeoTags.Count < 50)
				{
                    icon = GetBitmapDescriptor("res", "map_cluster_marker_40plus", Resource.Drawable.map_cluster_marker_40plus);
				}
				else if (listGeoTags.Count >= 50 && listGeoTags.Count < 60)
				{
                    icon = GetBitmapDescriptor("res", "map_cluster_marker_50plus", Resource.Drawable.map_cluster_marker_50plus);
				}
				else if (listGeoTags.Count >= 60 && listGeoTags.Count < 70)
				{
                    icon = GetBitmapDescriptor("res", "map_cluster_marker_60plus", Resource.Drawable.map_cluster_marker_60plus);
				}
				else if (listGeoTags.Count >= 70 && listGeoTags.Count < 80)
				{
                    icon = GetBitmapDescriptor("res", "map_cluster_marker_70plus", Resource.Drawable.map_cluster_marker_70plus);
				}
				else if (listGeoTags.Count >= 80 && listGeoTags.Count < 90)
				{
                    icon = GetBitmapDescriptor("res", "map_cluster_marker_80plus", Resource.Drawable.map_cluster_marker_80plus);
				}
				else if (listGeoTags.Count >= 90 && listGeoTags.Count < 100)
				{
                    icon = GetBitmapDescriptor("res", "map_cluster_marker_90plus", Resource.Drawable.map_cluster_marker_90plus);
				}
				else if (listGeoTags.Count >= 100)
				{
                    icon = GetBitmapDescriptor("res", "map_cluster_marker_100plus", Resource.Drawable.map_cluster_marker_100plus);
				}

				// The member count becomes the marker's label text, and the cluster is placed at
				// the clusterer's coordinates.
				if (icon != null)
				{
                    geoPoints.Add(new GeoPointCluster("",clusterPoint.PointsInCluster.Count().ToString(),"system:cluster",new LatLng(clusterPoint.Lat, clusterPoint.Long), null, icon, listGeoTags));
				}
			}

            clusterPoints = null;

            System.GC.Collect();

			return geoPoints;
		}

        /// <summary>
        /// Returns the cached descriptor for id, or builds one. "res" loads a drawable resource;
        /// "file" decodes the image at that path and scales it to the screen DPI. The result, null
        /// for any other type, is stored under id.
        /// </summary>
        private BitmapDescriptor GetBitmapDescriptor(string type, string id, int resource = -1)
        {


            BitmapDescriptor bitmap = null;

            if(IconBitmapDescriptorCache.ContainsKey(id))
            {
                bitmap = IconBitmapDescriptorCache[id];
            }
            else
            {

                if (type == "res")
                {
                    bitmap = BitmapDescriptorFactory.FromResource(resource);
                }
                else if(type == "file")
                {
                    Display display = ((Activity)this.Activity).WindowManager.DefaultDisplay;
                    Android.Util.DisplayMetrics displayMetrics = new Android.Util.DisplayMetrics();
                    display.GetMetrics(displayMetrics);
                    int d = (int)displayMetrics.DensityDpi;

                    var image = BitmapFactory.DecodeFile(id);

                    // The file is treated as a 160 dpi (mdpi) image, so AdjustImageByDensityDpi
                    // scales it by the device DPI divided by 160.
                    image.Density = 160;

                    Bitmap adjustedImage = AdjustImageByDensityDpi(image, d);

                    bitmap = BitmapDescriptorFactory.FromBitmap(adjustedImage);
                }

                // Both successes and nulls are stored, so a key is never rebuilt while the cache
                // lives.
                IconBitmapDescriptorCache[id] = bitmap;

            }



            return bitmap;
        }




		/// <summary>
		/// Copies a stock cluster drawable into a mutable bitmap and draws txtCount centred on it,
		/// in dark grey at 16dp.
		/// </summary>
		public Bitmap CreateClusterIcon(String txtCount)
		{

			Bitmap bitmap = BitmapFactory.DecodeResource(Resources, Resource.Drawable.map_cluster_clear_but_selection);

			Bitmap.Config bitmap_config = bitmap.GetConfig();

            float scale = (float)(Resources.DisplayMetrics.Density);

			// GetConfig can return null for some bitmap formats; ARGB_8888 is used so the copy
			// stays mutable and drawable.
			if (bitmap_config == null)
				bitmap_config = Bitmap.Config.Argb8888;

			// copy the stock drawable
			bitmap = bitmap.Copy(bitmap_config, true);
			// prepare canvas for transparent background
			Canvas canvas = new Canvas(bitmap);
        
			// set up the text paint - app all the props like color here itself
			Paint textPaint = new Paint(PaintFlags.AntiAlias);
			textPaint.Color = Color.Rgb(61, 61, 61);
			// text size based on display density
            textPaint.TextSize = (int)(16 * scale);
			// get text length
			Rect bounds = new Rect();
			textPaint.GetTextBounds(txtCount, 0, txtCount.Length, bounds);
			// get position of the text's top left corner
			int x = ((bitmap.Width - (bounds.Width())) / 2) ;
			// x centres the text horizontally, and y is the baseline that centres it vertically.
			// For a 100x100 bitmap and text bounds of 20x16, x = 40 and y = 58.
			int y = ((bitmap.Height + (bounds.Height())) / 2) ;
			// draw the text on the canvas after adjusting position
			canvas.DrawText(txtCount, x, y, textPaint);

			return bitmap;
		}


		/// <summary>
		/// Adds a cluster marker with the cluster's prepared icon and stores it on the cluster, so
		/// clicks can find the cluster by marker Id.
		/// </summary>
		public Marker CreateClusterMarker(GeoPointCluster clusterPoint)
		{
			
			Marker marker = _map.AddMarker(new MarkerOptions().SetTitle(clusterPoint.title)
			                               .SetSnippet(clusterPoint.snippet)
			                               .SetPosition(clusterPoint.position)
			                               .SetIcon(clusterPoint.icon));
			
			clusterPoint.marker = marker;

			return marker;
		}

       

        /// <summary>
        /// Builds one GeoPoint per node, passing its list position so only the first entry can get
        /// the parent icon.
        /// </summary>
        public List<BaseGeoPoint> GenerateGeoPoints(bool hideParentMarker, List<INode> _listGeoPointNodes)
		{
			List<BaseGeoPoint> listGeoPoints = new List<BaseGeoPoint>();

			int index = 0;
			_listGeoPointNodes.ForEach(node =>
			{
				Node.GeoTag geoTag = (Node.GeoTag)node;

				listGeoPoints.Add(CreateGeoPoint(index, hideParentMarker, geoTag));

				index++;
			});

			return listGeoPoints;
		}

		/// <summary>
		/// Picks the marker icon: a cached Style.Icon file if one exists on disk, otherwise a
		/// default pin. The selected icon is a Style.Icon.Selected file or a blue pin. ClickAction
		/// and ClickLinkUri tags decide what a tap does in SelectMarker.
		/// </summary>
		public GeoPoint CreateGeoPoint(int index, bool hideParentMarker, Node.GeoTag geoTag)
		{


			BitmapDescriptor icon;
			string markerIconFilePath = GetMarkerIconFilePath(geoTag, this.activity.activityDensity);
            if (!string.IsNullOrEmpty(markerIconFilePath))
            {
                icon = GetBitmapDescriptor("file", markerIconFilePath);
            }
            else
            {
                // Index 0 is the parent: a red pin (hue 0), or the transparent 1px icon when
                // hideParentMarker is set. Every other index, including the -1 used for expanded
                // clusters, gets a green pin (hue 120).
                if (index == 0)
                {
                    if (hideParentMarker)
                    {
                        icon = GetBitmapDescriptor("res", "transparent1px", Resource.Drawable.transparent1px);
                    }
                    else
                    {
                        icon = BitmapDescriptorFactory.DefaultMarker(0f);
                    }
                }
                else
                {
                    icon = BitmapDescriptorFactory.DefaultMarker(120f);
                }
            }


            // Hue 240 is the blue default pin, used for selection when no selected-icon file is
            // found.
            BitmapDescriptor iconSelected = BitmapDescriptorFactory.DefaultMarker(240f); ;

			var clickAction = string.Empty;
			var clickLinkUri = string.Empty;

			if (geoTag.HasTags())
			{
				if (geoTag.Tags.ContainsKey("Style.Icon.Selected"))
				{
					string selectedMarkerIconFilePath = GetMarkerSelectedIconFilePath(geoTag, this.activity.activityDensity);
					if (!string.IsNullOrEmpty(selectedMarkerIconFilePath))
                        iconSelected = GetBitmapDescriptor("file", selectedMarkerIconFilePath);
					else
						iconSelected = BitmapDescriptorFactory.DefaultMarker(240f);
				}

                if (geoTag.Tags.ContainsKey("ClickAction"))
                    clickAction = geoTag.Tags["ClickAction"];

				if (geoTag.Tags.ContainsKey("ClickLinkUri"))
					clickLinkUri = geoTag.Tags["ClickLinkUri"];
			}

			// The marker slot starts null and isSelected starts false; CreateMarker fills the
			// marker.
			return new GeoPoint(geoTag.ID, geoTag.Name, geoTag.Subtitle, geoTag.SortOrder, new LatLng(geoTag.Lat, geoTag.Long), null, icon, iconSelected, false, clickAction, clickLinkUri,"");
		}

		/// <summary>
		/// Adds a marker for every cluster and for the points chosen by the path rule below.
		/// Markers for animated points start hidden and appear, bouncing, after a 500ms timer.
		/// </summary>
		public void AddMarkersToMap()
		{

			bool showMarkersOnPath = false;
			if (nodeGeoTag.Tags != null && !nodeGeoTag.Tags.ContainsKey("Style.GeoTag.HidePathMarkers"))
				showMarkersOnPath = true;

			List<Marker> listMarkersToAnimate = new List<Marker>();

			listGeoPoints.ForEach(baseGeoPoint =>
			{
				// add marker based on geopoint type
				if (baseGeoPoint.GetType() == typeof(GeoPointCluster))
				{
					GeoPointCluster geoPointCluster = (GeoPointCluster)baseGeoPoint;
					CreateClusterMarker(geoPointCluster);
				}
				else
				{
					GeoPoint geoPoint = (GeoPoint)baseGeoPoint;
					// only add parent/first point on path
					if (!showMarkersOnPath)
					{
						// With path markers hidden, or with no tags at all, only the point with
						// SortOrder 0 gets a marker, and it is shown at once.
						if(geoPoint.sortOrder == 0)
							CreateMarker(geoPoint);
					}
					else
					{
						listMarkersToAnimate.Add(CreateMarker(geoPoint, true));
					}
				}

			});

			CallMarkerAnimationOnTimer(listMarkersToAnimate);
		}

		/// <summary>
		/// Waits 500ms on a timer thread, then on the UI thread shows and bounces each listed
		/// marker.
		/// </summary>
		public void CallMarkerAnimationOnTimer(List<Marker> listMarkersToAnimate)
		{
			System.Timers.Timer addMarkerTimer = new System.Timers.Timer();
			addMarkerTimer.Interval = 500;
			addMarkerTimer.AutoReset = false; // one tick, even when there is no marker to show
			addMarkerTimer.Enabled = true;
			addMarkerTimer.Start();

			addMarkerTimer.Elapsed += (tsender, te) =>
			{
				// Marker and Handler calls must run on the UI thread, which is why this goes
				// through RunOnUiThread.
				activity.RunOnUiThread(() =>
				{
					listMarkersToAnimate.ForEach(marker =>
					{
						marker.Visible = true;
						BounceMarker(marker);
						addMarkerTimer.Stop();
						addMarkerTimer.Dispose();

					});
				});
			};
		}

		/// <summary>
		/// When animateIn is true, the marker is created hidden so the caller can show it and
		/// bounce it later. The marker is saved on the geopoint for lookups by Id.
		/// </summary>
		public Marker CreateMarker(GeoPoint geoPoint, bool animateIn = false)
		{
			Marker marker = _map.AddMarker(new MarkerOptions().SetTitle(geoPoint.title)
			                               .SetSnippet(geoPoint.snippet)
			                               .SetPosition(geoPoint.position)
			                               .SetIcon(geoPoint.icon)
				.Visible(!animateIn));

			#region Selected Style

			// handle selected marker
			if (selectedGeoPoint != null && selectedGeoPoint.nodeID == geoPoint.nodeID)
			{
				// Redrawn markers keep the selected look when their node is the selected one, for
				// example after a map clear.
				marker.SetIcon(geoPoint.iconSelected);
			}

			#endregion

			// set anchor point for marker if vertical offset exists in tag collection
			if (nodeGeoTag.Tags != null && nodeGeoTag.Tags.ContainsKey("Style.Icon.VerticalOffset"))
			{
				// float.Parse uses the invariant culture and throws on malformed input, unlike
				// the TryParse used for the other calibration tags.
				float verticalOffset = float.Parse(nodeGeoTag.Tags["Style.Icon.VerticalOffset"], System.Globalization.CultureInfo.InvariantCulture);

				if (verticalOffset == 0f)
				{
					marker.SetAnchor(0.5f, 0.5f);
				}
				else
				{
					// A VerticalOffset v sets the anchor's y to 0.5*v + 0.5: 1 gives 1.0 (bottom
					// edge at the point), -1 gives 0.0 (top edge), and 0 gives the centre, which
					// the branch above also sets.
					float vOffset = (0.5f * verticalOffset) + 0.5f;
					marker.SetAnchor(0.5f, vOffset);
				}
			}

			geoPoint.marker = marker;

			return marker;
		}

		/// <summary>
		/// Draws a 10px line through the geopoints in list order, in the tag colour or grey, when
		/// "Style.GeoTag.ShowPath" is present. Each entry is cast to GeoPoint, so the line assumes
		/// no clusters are in the list.
		/// </summary>
		public void ShowPath()
		{
			if (nodeGeoTag.Tags != null && nodeGeoTag.Tags.ContainsKey("Style.GeoTag.ShowPath"))
			{
				Color pathLineColor = Color.Gray;
				if (nodeGeoTag.Tags.ContainsKey("Style.GeoTag.PathColor"))
				{
					pathLineColor = Utilities.GetColorFromHexString(nodeGeoTag.Tags["Style.GeoTag.PathColor"]);
				}

				PolylineOptions polylineOptions = new PolylineOptions()
					.Visible(true)
					.InvokeColor((int)pathLineColor)
					.InvokeWidth(10);

				foreach(GeoPoint geoPoint in listGeoPoints)
				{
					// The SortOrder 0 point is left out of the line.
					if (geoPoint.sortOrder != 0)
					{
						polylineOptions.Add(geoPoint.position);
					}
				}

				Polyline _polyline = _map.AddPolyline(polylineOptions);
			}
		}

		/// <summary>
		/// Centres on the parent node's position at zoom 15 after the map view's next layout pass.
		/// </summary>
		public void PanMapOutForSinglePoint()
		{
			View mapView = this.ChildFragmentManager.FindFragmentById(Resource.Id.listGeoPointsMap).View;

			if (mapView.ViewTreeObserver.IsAlive)
			{
				GlobalLayoutListener gll = null;
				gll = new GlobalLayoutListener(() =>
				{
					var bounds = new LatLngBounds.Builder();
					listGeoPoints.ForEach(geoPoint =>
					{
						bounds.Include(geoPoint.position);
					});

					// The listener removes itself on its first call, so the camera move happens
					// once.
					mapView.ViewTreeObserver.RemoveGlobalOnLayoutListener(gll);

					CameraPosition cameraPosition = new CameraPosition.Builder().Target(nodeLatLng).Zoom(15).Build();
					CameraUpdate cameraUpdate = CameraUpdateFactory.NewCameraPosition(cameraPosition);

					_map.MoveCamera(cameraUpdate);
				});

				mapView.ViewTreeObserver.AddOnGlobalLayoutListener(gll);
			}
		}

		/// <summary>
		/// Fits the camera to all geopoints after the next layout pass. It does nothing when there
		/// are one or fewer points.
		/// </summary>
		public void PanMapOutForMultiplePoints()
		{
			if (listGeoPoints.Count() > 1)
			{
				View mapView = this.ChildFragmentManager.FindFragmentById(Resource.Id.listGeoPointsMap).View;
                if (mapView.ViewTreeObserver.IsAlive)
				{
					GlobalLayoutListener gll = null;
					gll = new GlobalLayoutListener(() =>
					{
						var bounds = new LatLngBounds.Builder();
						listGeoPoints.ForEach(geoPoint =>
						{
							bounds.Include(geoPoint.position);
						});

						mapView.ViewTreeObserver.RemoveGlobalOnLayoutListener(gll);

						// NewLatLngBounds needs the map view to have a size, which is why this
						// runs inside the layout listener.
						int padding = 50; // 50 = padding in pixels around map

						// Auto zoom adjutments
                        if(autoZoomCalibration != 1f)
                        {
                            try{
	                            // The padding becomes -(int)(width * (1 - calibration)). On a
	                            // 1000px-wide map, calibration 0.5 gives -500 and 1.5 gives 500.
	                            int newPadding = (int)(mapView.Width * (1f - autoZoomCalibration)) * -1;

								padding = newPadding;
							}
							catch{
							}
                        }

                        CameraUpdate cameraUpdate = CameraUpdateFactory.NewLatLngBounds(bounds.Build(), padding);
	                    
                        try
						{
							_map.MoveCamera(cameraUpdate);
						}
						catch
						{
						}
					});
					mapView.ViewTreeObserver.AddOnGlobalLayoutListener(gll);
				}
			}
		}

		/// <summary>
		/// Closes the context view if it is open, otherwise the slider if that is open; it never
		/// closes both in one call.
		/// </summary>
		public void HandleMapClick()
		{
            if (activity.contextViewLayout.contextViewIsOpen)
			{
				activity.contextViewLayout.AnimateCloseContextView();
			}
			else if (activity.sliderLayout.IsOpen)
			{
				activity.sliderLayout.SetState(false, true);
			}
		}
        
		private void MapClick(object sender, GoogleMap.MapClickEventArgs eventArgs)
		{
			HandleMapClick();
		}

		public Marker lastMarkerClicked = null;

		/// <summary>
		/// Handles a marker tap: it deselects when a different marker is tapped, expands clusters,
		/// runs the click action or toggles the info window, and reports analytics.
		/// </summary>
		private void HandleMarkerClick(object sender, GoogleMap.MarkerClickEventArgs markerClickEventArgs)
		{
			try
			{

				// Marking the event handled stops the map's own tap behaviour, which would move
				// the camera and open the info window.
				markerClickEventArgs.Handled = true;

	            Marker markerClicked = markerClickEventArgs.Marker;

				// if last node was more than a marker change, reset the selector

				if(lastMarkerClicked != null && lastMarkerClicked.Id != markerClicked.Id)
				{
                    // Tapping a new marker restores the previous selection's normal icon.
                    DeselectSelectedMarker();
				}

				// No changes if click on the same marker
				if(lastMarkerClicked != null && lastMarkerClicked.Id == markerClicked.Id)
				{
					// A second tap on the same marker only clears lastMarkerClicked and does
					// nothing else, so a third tap acts like a first one.
					lastMarkerClicked = null;
					return;
				}

				// bail out if parent marker should be hidden
				if (hideParentMarker && nodeGeoTag.ID == listGeoPoints.FirstOrDefault(g => g.marker != null && g.marker.Id == markerClicked.Id)?.nodeID)
				{
					// Taps on the hidden parent's transparent marker are ignored, and
					// lastMarkerClicked is left unchanged.
					return;
				}

				// Handle cluster
				if (markerClicked.Snippet == "system:cluster")
				{
					if (listGeoPoints.Count() > 0)
					{
						// The cluster is found by marker Id, because clusters carry no node id to
						// match on.
						GeoPointCluster geoPointClusterClicked = (GeoPointCluster)listGeoPoints.Where(g => g.marker != null).Where(g => markerClicked.Id.Equals(g.marker.Id)).FirstOrDefault();
                        ShowClusteredItems(markerClicked, geoPointClusterClicked.listGeoTags);
                    }

					// This runs after ShowClusteredItems, whose UI-thread actions run at once on
					// this thread. So the final value is false, and the camera move to the
					// expanded cluster does not start a region load.
					allowRegionChange = false;

					return;
				}
                             
				// Clusters returned above, so this entry is a GeoPoint; the cast in
				// GetSelectedGeoPointFromMarker would throw for a GeoPointCluster.
				GeoPoint geoPointClicked = GetSelectedGeoPointFromMarker(markerClicked.Id);

                // Points with a ClickAction go through SelectMarker; points without one only
                // toggle their info window.
                if (!string.IsNullOrEmpty(geoPointClicked.clickAction))
                {
					// handle marker click
					SelectMarker(geoPointClicked);
				}
                else
                {
					// show info window
                    if (!markerClicked.IsInfoWindowShown)
                    {
                        markerClicked.ShowInfoWindow();
                    }
                    else
                    {
                        markerClicked.HideInfoWindow();
                    }
                }

				lastMarkerClicked = markerClicked;				

				// handle analytics
				INode node = listGeoPointNodes.Where(childNode => childNode.ID == geoPointClicked.nodeID).FirstOrDefault();
				if (node != null)
					activity.ProcessAnalyticsNode(node);
			}
			catch
			{
			}

			
		}

		/// <summary>
		/// Linear search of listGeoPoints by marker Id. It returns null when no entry holds that
		/// marker.
		/// </summary>
		public GeoPoint GetSelectedGeoPointFromMarker(string markerID)
		{
			GeoPoint geoPoint = (GeoPoint)listGeoPoints.Where(g => g.marker != null).Where(g => markerID.Equals(g.marker.Id)).FirstOrDefault();
			return geoPoint;
		}        

		/// <summary>
		/// Finds the first geopoint whose node id matches the given GeoTag, or returns null.
		/// </summary>
		public GeoPoint GetSelectedGeoPointFromNodeID(Node.GeoTag nodeGeoTagToSelect)
		{
			GeoPoint geoPoint = (GeoPoint)listGeoPoints.Where(g => nodeGeoTagToSelect.ID.Equals(g.nodeID)).FirstOrDefault();
			return geoPoint;
		}

		/// <summary>
		/// Closes the slider, then acts only on the "Selectable" click action. It toggles the point
		/// between its selected and normal icons, keeps selectedGeoPoint in step, and opens
		/// navigation for the node when a ClickLinkUri is set.
		/// </summary>
		public void SelectMarker(GeoPoint geoPointClicked, Node.GeoTag nodeGeoTag = null)
		{

			if (activity.sliderLayout.IsOpen)
				activity.sliderLayout.SetState(false, true);

			if (geoPointClicked != null)
			{
				if (!string.IsNullOrEmpty(geoPointClicked.clickAction))
				{
					if (geoPointClicked != null)
					{
						switch (geoPointClicked.clickAction)
						{
							case "Selectable":

							if (geoPointClicked.iconSelected != null)
							{
								// Selecting sets the selected icon and makes this point the single
								// selectedGeoPoint; a second call on the same point turns it back.
								if (!geoPointClicked.isSelected)
								{
										try
										{
											if (geoPointClicked.marker != null)
                                                activity.RunOnUiThread(() =>
                                            {
                                                geoPointClicked.marker.SetIcon(geoPointClicked.iconSelected);
                                            }
											);
										else
										{

										}
									}
									catch(Exception)
									{


									}


									geoPointClicked.isSelected = true;
									selectedGeoPoint = geoPointClicked;
								}
								else
								{
									geoPointClicked.marker.SetIcon(geoPointClicked.icon);
									geoPointClicked.isSelected = false;
									selectedGeoPoint = null;
								}

									// Navigation starts on both select and deselect whenever the
									// point has a link URI.
									if (!string.IsNullOrEmpty(geoPointClicked.clickLinkUri))
									{
										INode node = listGeoPointNodes.Where(n => n.ID == geoPointClicked.nodeID).ToList().FirstOrDefault();
										if (node != null)
										{
                                        activity.RunOnUiThread(() =>
                                        {
                                            NavigationProcessor.StartNavigationIntent(node, activity);
                                        }
                                        );
                                    }
                                }
							}
							break;
							default:
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Restores the selected point's normal icon and clears both the flag and the shared
		/// reference. Exceptions are ignored, so the reference may stay set if the icon call fails.
		/// </summary>
		public void DeselectSelectedMarker()
		{
			if (selectedGeoPoint != null)
			{
				try
				{
					if (selectedGeoPoint.marker != null)
						selectedGeoPoint.marker.SetIcon(selectedGeoPoint.icon);

					selectedGeoPoint.isSelected = false;
					selectedGeoPoint = null;
				}
				catch
				{
					// do nothing
				}
			}
		}

		/// <summary>
		/// Animates to the GeoTag at zoom 15 and records it for selection after the next region
		/// load. With _allowRegionChange true, that animation may itself start the load.
		/// </summary>
		public void AnimateCameraToLatLon(Node.GeoTag nodeGeoTag, bool _allowRegionChange = false)
		{
			
            if(_allowRegionChange)
            {
                allowRegionChange = true;
            }
            if (nodeGeoTag != null && _map != null)
			{
				LatLng position = new LatLng(nodeGeoTag.Lat, nodeGeoTag.Long);
				CameraPosition cameraPosition = new CameraPosition.Builder().Target(position).Zoom(15).Build();
				CameraUpdate cameraUpdate = CameraUpdateFactory.NewCameraPosition(cameraPosition);
				_map.AnimateCamera(cameraUpdate);
			}

			// Stored even when the map is not ready; AddRegionChangedNodes picks it up.
			nodeGeoTagToSelect = nodeGeoTag;
		}

		public void ClearLastSelectedGeoPoint()
		{
			
		}

		/// <summary>
		/// Pending selection set by AnimateCameraToLatLon and cleared once AddRegionChangedNodes
		/// applies it.
		/// </summary>
		Node.GeoTag nodeGeoTagToSelect;


		private void ShowClusteredItemsZoomed(Marker markerClicked, List<INode> _nodes)
		{
			// remove cluster marker
			markerClicked.Remove();

			string clusterNodeID = listGeoPoints.Where(g => g.marker != null).Where(g => markerClicked.Id.Equals(g.marker.Id)).FirstOrDefault().nodeID;
			listGeoPoints.Remove(listGeoPoints.Where(item => item.nodeID == clusterNodeID).FirstOrDefault());

			// add child geotags as geopoints

			listGeoPoints.AddRange(GenerateGeoPoints(false, _nodes.Where(n => n.Type == "Node.GeoTag").Skip(1).ToList()));

			// clear map
			activity.RunOnUiThread(() => {
				_map.Clear();
			});

			// pan map to new area of zoomed cluster
			activity.RunOnUiThread(() => {
				View mapView = this.ChildFragmentManager.FindFragmentById(Resource.Id.listGeoPointsMap).View;

				var bounds = new LatLngBounds.Builder();
				listGeoPoints.ForEach(geoPoint =>
				{
					bounds.Include(geoPoint.position);
				});

				float scale = activity.Resources.DisplayMetrics.Density;
				int padding = (int)(30 * scale + 0.5f); // 30 = padding in pixels around map

				CameraUpdate cameraUpdate = CameraUpdateFactory.NewLatLngBounds(bounds.Build(), padding);
				_map.AnimateCamera(cameraUpdate);

				allowRegionChange = false;
			});


			// add markers

			listGeoPoints.ForEach(baseGeoPoint =>
			{
				if (baseGeoPoint != null)
				{
					activity.RunOnUiThread(() =>
					{
						if (baseGeoPoint.GetType() == typeof(GeoPointCluster))
						{
							GeoPointCluster geoPointCluster = (GeoPointCluster)baseGeoPoint;
							CreateClusterMarker(geoPointCluster);
						}
						else
						{
							GeoPoint geoPoint = (GeoPoint)baseGeoPoint;
							Marker marker = CreateMarker(geoPoint, true);
							marker.Visible = true;
							BounceMarker(marker);
						}
					});
				}
			});

		}




		/// <summary>
		/// Replaces a tapped cluster with one marker per member node. New points are appended to
		/// listGeoPoints so later clicks find them, and the camera is animated to fit only those
		/// members.
		/// </summary>
		private void ShowClusteredItems(Marker markerClicked, List<INode> listNodes)
		{
            // remove cluster marker
			markerClicked.Remove();

			// Every cluster has a null node id, so the tapped one is taken by its marker.
			listGeoPoints.Remove(listGeoPoints.Where(g => g.marker != null).Where(g => markerClicked.Id.Equals(g.marker.Id)).FirstOrDefault());

			// add child geotags as geopoints
			List<GeoPoint> listClusteredGeoPointsToShow = new List<GeoPoint>();

			listNodes.ForEach(node =>
			{
				// Index -1 never matches the parent case, so members get the file icon or a green
				// pin.
				GeoPoint geoPoint = CreateGeoPoint(-1, hideParentMarker, (Node.GeoTag)node);

				listClusteredGeoPointsToShow.Add(geoPoint);

				activity.RunOnUiThread(() =>
				{
					Marker marker = CreateMarker(geoPoint, true);
					marker.Visible = true;
					BounceMarker(marker);
				});

				listGeoPoints.Add(geoPoint);
			});


			// pan map to new area of zoomed cluster
			activity.RunOnUiThread(() =>
			{
				View mapView = this.ChildFragmentManager.FindFragmentById(Resource.Id.listGeoPointsMap).View;

				var bounds = new LatLngBounds.Builder();
				listClusteredGeoPointsToShow.ForEach(geoPoint =>
				{
					bounds.Include(geoPoint.position);
				});

				float scale = activity.Resources.DisplayMetrics.Density;
				// 30dp of padding converted to pixels and rounded: at density 2 this is
				// (int)(60.5) = 60.
				int padding = (int)(30 * scale + 0.5f); // 30 = padding in pixels around map

				CameraUpdate cameraUpdate = CameraUpdateFactory.NewLatLngBounds(bounds.Build(), padding);
				_map.AnimateCamera(cameraUpdate);

				allowRegionChange = true;

			});

		}




		private void HandleInfoWindowClick(object sender, GoogleMap.InfoWindowClickEventArgs infoWindowClickEventArgs)
		{
			CircleOptions options = new CircleOptions();
			options.InvokeCenter(nodeLatLng);
			options.InvokeRadius(100); // meters
	        
			// The tapped marker is mapped back to its node. If there are no geopoints, nodeID
			// stays empty and NavigateToNode finds nothing.
			Marker markerClicked = infoWindowClickEventArgs.Marker;

			string nodeID = string.Empty;

			if (listGeoPoints.Count > 0)
			{
				nodeID = listGeoPoints.Where(g => g.marker != null).Where(g => markerClicked.Id.Equals(g.marker.Id)).FirstOrDefault().nodeID;
			}

			// this is not match the tag node, its for a link / child node only
			if (nodeID != nodeGeoTag.ID)
			{
				// The info window of the parent node itself opens nothing.
				NavigateToNode(nodeID);
			}
		}

		/// <summary>
		/// Opens the node's first child if that child is a Link, otherwise the node itself. A node
		/// with no children falls back to a Link in listGeoPointNodes whose parent is this node.
		/// All exceptions are swallowed.
		/// </summary>
		public void NavigateToNode(string _nodeID)
		{
			try
			{

				if (listGeoPointNodes != null)
				{

					int childCount = 0;
					INode node = listGeoPointNodes.Where(n => n.ID == _nodeID).ToList().FirstOrDefault();
					if (node != null)
						childCount = app.NodeStore.Children(node.ID).ToList().Count;
					
					if (childCount > 0)
					{
						INode childNode = app.NodeStore.Children(node.ID).FirstOrDefault();
						if (childNode is Node.Link)
						{
							NavigationProcessor.StartNavigationIntent(childNode, activity);
						}
						else
						{
							// handle drill down
							NavigationProcessor.StartNavigationIntent(node, activity);
						}


					}
					else
					{
						// This handles geopoints that require drilling to children of a link node
						INode theLink = listGeoPointNodes.Where( childNode => childNode.ParentID == node.ID ).Where( childNode => childNode is Node.Link ).ToList().FirstOrDefault();
						if (theLink != null)
							NavigationProcessor.StartNavigationIntent(theLink, activity);
					}
				}
			}
			catch
			{
				// do nothing
			}
		}



        /// <summary>
        /// Shows the relocate button and binds its click to MoveCameraToUserLocation. One specific
        /// package name swaps in a different button image.
        /// </summary>
        public void ConfigureRelocateMeButton()
        {
            btnRelocateMe = fragmentView.FindViewById<ImageButton>(Resource.Id.mapRelocateMeButton);
            btnRelocateMe.Visibility = ViewStates.Visible;

            // configure styles
            if (app.PackageName == "uk.gov.prilavex.cyclehire")
            {
                btnRelocateMe.SetImageResource(Resource.Drawable.map_location_push_button);
            }


            btnRelocateMe.Click += btnRelocateMe_Click;
        }

        /// <summary>
        /// Moves the relocate button vertically. It needs ConfigureRelocateMeButton to have run
        /// first and the button to sit in a FrameLayout.
        /// </summary>
        public void btnMoveRelocateMe(int newTop)
        {
            FrameLayout.LayoutParams lp = (FrameLayout.LayoutParams)btnRelocateMe.LayoutParameters;
            lp.TopMargin = newTop;
            btnRelocateMe.LayoutParameters = lp;
        }

        public void btnRelocateMe_Click(object sender, System.EventArgs e)
        {
            MoveCameraToUserLocation();
        }

        /// <summary>
        /// Uses the app's stored location unless either coordinate is exactly 0, in which case it
        /// uses the parent node's position, at zoom 15.
        /// </summary>
        public void MoveCameraToUserLocation()
        {
            LatLng cameraLatLng = null;
            if (app.LocationLatitude != 0 && app.LocationLongitude != 0)
                cameraLatLng = new LatLng(app.LocationLatitude, app.LocationLongitude);
            else
                cameraLatLng = new LatLng(nodeGeoTag.Lat, nodeGeoTag.Long);

            CameraUpdate cameraUpdate = CameraUpdateFactory.NewLatLngZoom(cameraLatLng, 15f);
            _map.AnimateCamera(cameraUpdate);
        }

        public void ConfigureExpandMapButton()
        {
            btnExpandMap = fragmentView.FindViewById<ImageButton>(Resource.Id.mapExpandButton);
            btnExpandMap.Click += btnExpandMap_Click;
        }

		public void btnExpandMap_Click(object sender, System.EventArgs e)
		{
			ShowLargeMapActivity();
		}

        public void ConfigureNavigateButton()
        {
			btnNavigate = fragmentView.FindViewById<Button>(Resource.Id.mapNavigateButton);
	        btnNavigate.Click += btnNavigate_Click;
        }

        /// <summary>
        /// Opens a directions URL from the last known location to the selected point, or to the
        /// parent node when nothing is selected. Without a known location it shows a dialog
        /// offering the location settings.
        /// </summary>
        public void btnNavigate_Click(object sender, System.EventArgs e)
        {
            try
			{
				Android.Locations.Location location = GeoLocation.GeoLocationListener.GetLastKnownLocation();
				if(location != null)
				{
					string gMapsIntent = string.Empty;
					
					// work out destination
					if (selectedGeoPoint != null)
					{
						// The coordinates are written with a dot in every culture, so each pair
						// stays two comma-separated numbers.
						gMapsIntent = string.Format(System.Globalization.CultureInfo.InvariantCulture, "http://maps.google.com/maps?saddr={0},{1}&daddr={2},{3}", location.Latitude, location.Longitude, selectedGeoPoint.position.Latitude, selectedGeoPoint.position.Longitude);
					}
					else
					{
						// use placemark geo tag
						gMapsIntent = string.Format(System.Globalization.CultureInfo.InvariantCulture, "http://maps.google.com/maps?saddr={0},{1}&daddr={2},{3}", location.Latitude, location.Longitude, nodeGeoTag.Lat, nodeGeoTag.Long);
					}

					Intent mapIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(gMapsIntent));
	                activity.StartActivity(mapIntent);				
				}
				else
				{

                    // Dialog texts come from the app's localisation keys.
                    AlertDialog.Builder builder = new AlertDialog.Builder(activity);
                    builder.SetTitle(app.Localisation.GetStringWithKey("Information"));
                    builder.SetMessage(app.Localisation.GetStringWithKey("LocationCannotBeEstablished"));
                    builder.SetPositiveButton(app.Localisation.GetStringWithKey("OpenSettings"), (s, ea) =>
                    {
                        Intent gpsOptionsIntent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
						activity.StartActivity(gpsOptionsIntent);
						((AlertDialog)s).Dismiss();
					});

                    builder.SetNegativeButton(app.Localisation.GetStringWithKey("Cancel"), (s, ea) =>
                    {
                        ((AlertDialog)s).Dismiss();
					});

					builder.Show();
				}
			}
			catch
			{
			}
		}

		public override void UpdateContent(INode _node)
		{
			
		}

		public override void OnActivityCreated(Bundle bundle)
		{
			base.OnActivityCreated(bundle);
		}

		public override void OnDestroyView()
		{
			base.OnDestroyView();
		}

		public override void OnCreateContextMenu(IContextMenu menu, View view, IContextMenuContextMenuInfo menuInfo)
		{
			base.OnCreateContextMenu(menu, view, menuInfo);
		}

		/// <summary>
		/// Disposes every cached icon descriptor, clears the map and detaches the button handlers.
		/// Errors during disposal are ignored.
		/// </summary>
		public override void OnDestroy()
		{
            try
            {
                
		    if (IconBitmapDescriptorCache != null) {
                IconBitmapDescriptorCache.ForEach(d =>
                    {
                        if (d.Value != null)
                        {
                            d.Value.Dispose();
                        }
                    });

                IconBitmapDescriptorCache.Clear();
            }
            }
            catch
            {
            }

            // Clearing the map here, not in OnPause, keeps markers in place across pause and
            // resume.
            if (_map != null)
                _map.Clear(); // moved from OnPause as OnPause is called as bundle rebuild before resume

            if (btnNavigate != null)
                btnNavigate.Click -= btnNavigate_Click;

            if (btnRelocateMe != null)
                btnRelocateMe.Click -= btnRelocateMe_Click;

            if (btnExpandMap != null)
                btnExpandMap.Click -= btnExpandMap_Click;

            System.GC.Collect();

			base.OnDestroy();
		}

		/// <summary>
		/// Scales a bitmap from its own density to mDpi and then divides by the app's
		/// MapPinScaleFactor. A factor of 0 throws DivideByZeroException.
		/// </summary>
		protected Bitmap AdjustImageByDensityDpi(Bitmap image, int mDpi)
		{			
			int imageDensity = image.Density;

			// Integer maths that rounds to the nearest pixel before the factor is applied. For a
			// 48px image at 160 and 480 dpi, (48*480 + 80)/160 = 144, and a factor of 2 gives 72.
			int scaledResultWidth = ((image.Width * mDpi) + (imageDensity / 2)) / imageDensity  / app.MapPinScaleFactor;
			int scaledResultHeight = ((image.Height * mDpi) + (imageDensity / 2)) / imageDensity / app.MapPinScaleFactor;

			Bitmap scaledResult = Bitmap.CreateScaledBitmap(image, scaledResultWidth, scaledResultHeight, true);
			scaledResult.Density = mDpi;
			return scaledResult;
		}

		/// <summary>
		/// Maps the Style.Icon URI to its cached PNG path under the personal folder. It returns the
		/// path only if that file exists, otherwise null.
		/// </summary>
		static string GetMarkerIconFilePath(INode geoTag, float _displayDensity)
		{
			if (geoTag.Tags.ContainsKey("Style.Icon"))
			{
                string theURI = geoTag.Tags["Style.Icon"];

                string theImagePath = BrowserViewHelper.GenerateCachedFilePath(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), theURI, ".png");
                
				FileInfo valuesFileNameInfo = new FileInfo(theImagePath);
				if (valuesFileNameInfo.Exists)
					return theImagePath;
				else
					return null;
			}
			else
				return null;
		}

		static string GetMarkerSelectedIconFilePath(INode geoTag, float _displayDensity)
		{
			if (geoTag.Tags.ContainsKey("Style.Icon.Selected"))
			{
				string theURI = geoTag.Tags["Style.Icon.Selected"];

                string theImagePath = BrowserViewHelper.GenerateCachedFilePath(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), theURI, ".png");
                
				FileInfo valuesFileNameInfo = new FileInfo(theImagePath);
				if (valuesFileNameInfo.Exists)
					return theImagePath;
				else
					return null;
			}
			else
				return null;
		}
        
		/// <summary>
		/// Starts the marker 40 screen pixels below its real spot and bounces it back over one
		/// second. The Handler binds to the calling thread's looper, so this must run on the UI
		/// thread, as every caller here arranges.
		/// </summary>
		private void BounceMarker(Marker marker)
		{
			Android.OS.Handler handler = new Android.OS.Handler();

			long start = SystemClock.UptimeMillis();
			long duration = 1 * 1000;

            Android.Gms.Maps.Projection proj =  _map.Projection;
			LatLng markerLatLng = marker.Position;
			Android.Graphics.Point startPoint = proj.ToScreenLocation(markerLatLng);
			// Screen y grows downward, so +40 puts the start point below the marker.
			startPoint.Offset(0, 40);
			LatLng startLatLng = proj.FromScreenLocation(startPoint);
			BounceInterpolator interpolator = new BounceInterpolator();

			handler.Post(new RunnableAnonymousInnerClassHelper(start, interpolator, duration, markerLatLng, startLatLng, marker, handler));

		}

		/// <summary>
		/// Holds the animation state for the runnable that re-posts itself; the Java.Lang.Object
		/// base lets Handler accept it.
		/// </summary>
		private class RunnableAnonymousInnerClassHelper : Java.Lang.Object, Java.Lang.IRunnable
		{
			private long start;
			private Android.Views.Animations.BounceInterpolator interpolator;
			private long duration;
			private Android.Gms.Maps.Model.LatLng markerLatLng;
			private Android.Gms.Maps.Model.LatLng startLatLng;
			private Android.Gms.Maps.Model.Marker marker;
			private Android.OS.Handler handler;

			public RunnableAnonymousInnerClassHelper(long start, BounceInterpolator interpolator, long duration, Android.Gms.Maps.Model.LatLng markerLatLng, Android.Gms.Maps.Model.LatLng startLatLng, Android.Gms.Maps.Model.Marker marker, Android.OS.Handler handler)
			{
				this.start = start;
				this.interpolator = interpolator;
				this.duration = duration;
				this.markerLatLng = markerLatLng;
				this.startLatLng = startLatLng;
				this.marker = marker;
				this.handler = handler;
			}
		

			/// <summary>
			/// Each frame blends the start and target positions by the bounce curve value t. At t =
			/// 0 the marker is at the start point; at t = 1 it is at its real position.
			/// </summary>
			public void Run()
			{
				long elapsed = SystemClock.UptimeMillis() - start;
				// Calculate t for bounce based on elapsed time
				float t = interpolator.GetInterpolation((float)elapsed / duration);
				// Set the anchor
				double lng = t * markerLatLng.Longitude + (1 - t) * startLatLng.Longitude;
				double lat = t * markerLatLng.Latitude + (1 - t) * startLatLng.Latitude;
				marker.Position = new LatLng(lat, lng);
				// The runnable posts itself again every 16ms while t is below 1.
				if (t < 1.0)
				{
					// Post again 16ms later.
					handler.PostDelayed(this, 16);
				}
			}
		}
	}
}
