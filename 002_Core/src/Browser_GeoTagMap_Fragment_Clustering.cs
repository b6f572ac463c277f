/*
 * Shows a geo-tagged node and its GeoTag children as markers on a Google map, either inside a
 * list's scroll view or full screen inside MapActivity_Clustering. OnCreateView reads the node's
 * style tags into flags. OnResume then requests the map asynchronously, and once it is ready
 * ConfigureMap fills listGeoPointNodes and listGeoPoints, draws markers (clustered when clustering
 * is on and there are more than 50 nodes), draws an optional path and fits the camera. When a
 * region-change URI tag is set, later camera moves fetch nodes for the visible area, and
 * AddRegionChangedNodes rebuilds both lists and redraws the map; a request tracker makes sure only
 * the newest response is applied. Marker taps expand clusters, toggle selection icons and form
 * values, show info windows or navigate to nodes, and these handlers are attached on resume and
 * detached on pause.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Net;
using System.IO;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Provider;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Runtime;
using Android.Graphics;
using Android.Webkit;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Net;
using Android.Support.Design.Widget;
using Android.Locations;

using Newtonsoft.Json;
using GlobalLayoutListener = Core.CycleHireActivity.GlobalLayoutListener;

namespace Core
{
	public class Browser_GeoTagMap_Fragment_Clustering : Browser_Base_Fragment, View.IOnTouchListener, GestureDetector.IOnGestureListener
	{
		/// <summary>
		/// Set by the mere presence of the Style.GeoTag.ShowUserLocation tag, whatever its value.
		/// When true, the map's my-location layer is enabled when handlers are attached (if both
		/// location permissions are granted) and disabled again on pause.
		/// </summary>
		public bool showUserLocation = false;
		public bool showNavigateButton = true;
		public bool showFullScreenButton = true;
		/// <summary>
		/// When true, neither a tap on the map nor the expand button opens the full-screen map
		/// activity.
		/// </summary>
		public bool disableMapExpansion = false;
		/// <summary>
		/// Decided in OnCreateView from the host activity's type rather than from a tag. It selects
		/// the layout and skips the parent scroll view and expand button setup.
		/// </summary>
		private bool isFullScreen = false;
		public bool hideParentMarker = false;
		public bool excludeParentNode = false;
		/// <summary>
		/// A non-empty value turns on region-change loading: camera moves after the first one
		/// request nodes for the visible area from this URI part, and the first lists are also
		/// snapshotted.
		/// </summary>
		public string regionChangePartUri = string.Empty;
		public string regionChangeMessage = string.Empty;
		public bool useClustering = false;
		/// <summary>
		/// Updated on each camera change that sends a region request, and passed to the clusterer
		/// for the next response. The initial 12 matches the zoom used for the first clustering
		/// pass.
		/// </summary>
		public float currentZoomLevel = 12f;
		/// <summary>
		/// Fraction of the activity height, read from Style.Cell.Height. 0 keeps the layout's own
		/// height. Example: 0.5 on a 1600 px activity asks for an 800 px cell.
		/// </summary>
		public double mapHeight = 0f;
		/// <summary>
		/// Stays false until the first CameraChange event, so the camera move made by the initial
		/// pan does not send a region request.
		/// </summary>
		public bool cameraHasChangedOnLoad = false;
		/// <summary>
		/// Gate for region requests. A touch down on the overlay sets it, and a cluster tap clears
		/// it so that expanding a cluster does not reload the area.
		/// </summary>
		public bool allowRegionChange = true;
        public CoreApplication app; 
		public ImageView imgView;
		/// <summary>
		/// Descriptors keyed by resource name or file path, shared by all markers of this fragment.
		/// Entries are disposed and the dictionary is cleared in OnDestroy.
		/// </summary>
		private IDictionary<string, BitmapDescriptor> _dictIconBitmapDescriptorCache = new Dictionary<string, BitmapDescriptor>();
		/// <summary>
		/// Set only when the map is embedded. OnTouch uses the scroll view so that it does not take
		/// drags away from the map.
		/// </summary>
		public CoreListFragment parentListFragment = null;
		public ScrollView parentScrollView = null;
		/// <summary>
		/// The fragment's node cast to a GeoTag. Its Tags configure the map, its coordinates place
		/// the camera, and its ID identifies the parent marker.
		/// </summary>
		public Node.GeoTag nodeGeoTag;
		public Button btnNavigate;
		public ImageButton btnRelocateMe;
		public ImageButton btnExpandMap;

		private float parentWidthPx;
		private GoogleMap _map;
		private SupportMapFragment _mapFragment;
		private LatLng nodeLatLng;

		private string parentMarkerId = null;
		/// <summary>
		/// Node list and the marker model list built from it. Both are replaced together on every
		/// applied region-change response, and cluster expansion edits listGeoPoints in place.
		/// </summary>
		public List<INode> listGeoPointNodes;
		public List<BaseGeoPoint> listGeoPoints;

		private GestureDetector _gestureDetector;

		private Base_ActionBarActivity activity = null;

		/// <summary>
		/// At most one point is selected at a time. SelectMarker sets it, and
		/// DeselectSelectedMarker restores its normal icon and clears it.
		/// </summary>
		public GeoPoint selectedGeoPoint = null;

		/// <summary>
		/// Copies of the first lists, taken only when a region-change URI is set, before any
		/// response replaces them.
		/// </summary>
		public List<INode> listInitialGeoPointNodes;
		public List<BaseGeoPoint> listInitialGeoPoints;

		/// <summary>
		/// Parsed from Style.GeoTag.ClusteringDensityCalibration, first on the node and then on the
		/// first node of each region response. It falls back to 1 when a response lacks the tag.
		/// </summary>
		private double clusteringDensityCalibration = 1;

		private int maxClusters = 10;
		/// <summary>
		/// With clustering on, node lists longer than this are grouped by GeoTagClusterer; lists up
		/// to this size are drawn as individual markers.
		/// </summary>
		private int maxGeoPointsToRender = 50;

		/// <summary>
		/// Any value other than 1 replaces the 50 px fit padding in PanMapOutForMultiplePoints with
		/// a padding derived from the view width.
		/// </summary>
		private double autoZoomCalibration = 1;

		public String nodeID = null;

		/// <summary>
		/// True while a GetMapAsync call is outstanding, so repeated resumes before the callback
		/// arrives do not request the map twice.
		/// </summary>
		private bool _gettingMap = false;

        /// <summary>
        /// Ids of region requests in the order they were sent. A response is applied only if its id
        /// is still the last one, so replies that arrive late for older requests are dropped.
        /// </summary>
        public List<string> listRegionChangeRequestTracker;

        /// <summary>
        /// Only one user-location marker exists at a time; AddCurrentLocationMarker removes the old
        /// one before adding a new one.
        /// </summary>
        public Marker currentLocationMarker = null;

		/// <summary>
		/// Used by HandleMarkerClick to deselect the previous point when a different marker is
		/// tapped.
		/// </summary>
		public Marker lastMarkerClicked = null;

		public IDictionary<string, BitmapDescriptor> IconBitmapDescriptorCache
		{
			get
			{
				return this._dictIconBitmapDescriptorCache;
			}
		}

        /// <summary>
        /// Creates the fragment with the node to map and its tag name. No map work happens until
        /// the view is created and the fragment resumes.
        /// </summary>
        public static Browser_GeoTagMap_Fragment_Clustering newInstance(INode _node, string _tagName, float _parentWidthPx = 0)
		{
			var fragment = new Browser_GeoTagMap_Fragment_Clustering()
			{
				node = _node,
				tagName = _tagName,
				parentWidthPx = _parentWidthPx
			};

			return fragment;
		}


		/// <summary>
		/// Stores the host activity for later UI-thread calls. When the host is an
		/// ABS_Browser_Activity, it also turns off the host's swipe refresh and registers this
		/// fragment as the host's map fragment. With any other host the cast throws, and the catch
		/// leaves the host untouched.
		/// </summary>
		public override void OnAttach(Activity _activity)
		{
			base.OnAttach(_activity);

			this.activity = (Base_ActionBarActivity)_activity;

			try
			{
				var baseActivity = (ABS_Browser_Activity)_activity;
				baseActivity.refresher.Enabled = false;
				baseActivity.activitySwipeRefreshDisabled = true;
				baseActivity.mapFragment = this; 
			}
			catch
			{
			}
		} 

		/// <summary>
		/// Picks the layout, then reads every style tag from the node before the map exists,
		/// because the button setup and the later ConfigureMap call depend on these flags.
		/// </summary>
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
		{
            app = (CoreApplication)activity.Application;

            // A host of type MapActivity_Clustering means this instance is the full-screen map.
            if (activity != null && activity.GetType() == typeof(MapActivity_Clustering))
                isFullScreen = true;

            if (isFullScreen)
                fragmentView = inflater.Inflate(Resource.Layout.Browser_Fragment_Map_FullScreen, container, false);
            else
                fragmentView = inflater.Inflate(Resource.Layout.Browser_Template_Fragment_Map, container, false);

			RestoreStateFromBundle(bundle, app);

			// All the setup below depends on the node; without a node only the inflated view is
			// returned.
			if (node != null)
			{
				nodeGeoTag = node as Node.GeoTag;

				// Each instance keeps its own node's position.
				nodeLatLng = new LatLng(nodeGeoTag.Lat, nodeGeoTag.Long);

                if (nodeGeoTag.Tags != null && nodeGeoTag.Tags.ContainsKey("GeoTag.RegionChangeUri"))
                {
					regionChangePartUri = nodeGeoTag.Tags["GeoTag.RegionChangeUri"];
				}

                if (nodeGeoTag.Tags != null && nodeGeoTag.Tags.ContainsKey("GeoTag.RegionChangeMessage"))
				{
					regionChangeMessage = nodeGeoTag.Tags["GeoTag.RegionChangeMessage"];
				}

				// Clustering is switched on by the tag's presence alone; its value is not read.
				if (nodeGeoTag.Tags != null && nodeGeoTag.Tags.ContainsKey("Style.GeoTag.Cluster"))
				{
					useClustering = true;
				}

				if (nodeGeoTag.Tags != null && nodeGeoTag.Tags.ContainsKey("Style.GeoTag.ClusteringDensityCalibration"))
				{
					// TryParse uses the invariant culture, so "1.5" parses the same on any device
					// locale. A value that fails to parse sets 0, not the default 1.
					Double.TryParse(nodeGeoTag.Tags["Style.GeoTag.ClusteringDensityCalibration"], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out clusteringDensityCalibration);
				}

				if (nodeGeoTag.Tags != null && nodeGeoTag.Tags.ContainsKey("Style.GeoTag.AutoZoomCalibration"))
				{
					Double.TryParse(nodeGeoTag.Tags["Style.GeoTag.AutoZoomCalibration"], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out autoZoomCalibration);
				}

				if (nodeGeoTag.Tags != null && nodeGeoTag.Tags.ContainsKey("Style.GeoTag.ShowUserLocation"))
				{
					showUserLocation = true;
				}

				// Only the exact strings "1" and "0" change this flag; any other value keeps the
				// default. The same rule applies to the full-screen button and expansion tags
				// below.
				if (nodeGeoTag.Tags != null && nodeGeoTag.Tags.ContainsKey("Style.GeoTag.DisplayNavigateButton"))
				{
					if(nodeGeoTag.Tags["Style.GeoTag.DisplayNavigateButton"] == "1")
						showNavigateButton = true;
					else if(nodeGeoTag.Tags["Style.GeoTag.DisplayNavigateButton"] == "0")
						showNavigateButton = false;
				}
											
				if (nodeGeoTag.Tags != null && nodeGeoTag.Tags.ContainsKey("Style.GeoTag.DisplayFullScreenButton"))
				{
					if(nodeGeoTag.Tags["Style.GeoTag.DisplayFullScreenButton"] == "1")
						showFullScreenButton = true;
					else if(nodeGeoTag.Tags["Style.GeoTag.DisplayFullScreenButton"] == "0")
						showFullScreenButton = false;
				}

				if (nodeGeoTag.Tags != null && nodeGeoTag.Tags.ContainsKey("Style.DisableExpansion"))
				{
					if (nodeGeoTag.Tags["Style.DisableExpansion"] == "1")
						disableMapExpansion = true;
					else if (nodeGeoTag.Tags["Style.DisableExpansion"] == "0")
						disableMapExpansion = false;
				}

				if (nodeGeoTag.Tags != null && nodeGeoTag.Tags.ContainsKey("Style.Cell.Height"))
				{
					Double.TryParse(nodeGeoTag.Tags["Style.Cell.Height"], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out mapHeight);
                }

                // Created here so that HandleRegionChange can add to it. Region requests can only
                // start after ConfigureMap, which runs later.
                listRegionChangeRequestTracker = new List<string>();
                
                if (!isFullScreen)
				{
					// Embedded maps sit inside a CoreListFragment, and the cast relies on that
					// parent. Its scroll view is kept for touch handling.
					parentListFragment = (CoreListFragment)ParentFragment;
					parentScrollView = parentListFragment.scrollView;
				}

				// Any failure during view setup is swallowed, and the view is still returned.
				try
				{	
					// Must run first: it finds _mapFragment, which SetUpMapIfNeeded later asks for
					// the map.
					InitMapFragment();
					ConfigureNavigateButton();

                    fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(new FragmentViewTag(node, tagName));

					// A full-size FrameLayout is laid over the map container so that it receives
					// each touch first. OnTouch then decides whether the parent scroll view may
					// intercept.
					var relativeLayout = fragmentView.FindViewById(Resource.Id.relative_layout) as FrameLayout;
					var transparentTouchImageView = new FrameLayout(base.Activity);
					transparentTouchImageView.SetBackgroundColor(this.Resources.GetColor(Resource.Color.CustomColorListBackground));
					relativeLayout.AddView(transparentTouchImageView, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
					transparentTouchImageView.SetOnTouchListener(this);

					if(!isFullScreen)
						ConfigureExpandMapButton();

					// Fed every overlay touch from OnTouch; none of its callbacks below act on the
					// events.
					_gestureDetector = new GestureDetector(this);
				}
				catch
				{
				}
			}
            
            return fragmentView;
		}

		/// <summary>
		/// On the first resume the map is requested, and its handlers are attached when it is
		/// ready, inside ConfigureMap. On later resumes the map already exists, and the handlers
		/// removed in OnPause are attached again here.
		/// </summary>
		public override void OnResume()
		{
			base.OnResume();

            SetUpMapIfNeeded();

            if (_map != null)
				AddLocationAndClickHandlers();
		}	 

		/// <summary>
		/// Detaches exactly the three handlers that AddLocationAndClickHandlers attaches, so a
		/// pause/resume cycle does not stack duplicate subscriptions.
		/// </summary>
		public override void OnPause()
		{
			base.OnPause();

			try
			{
				if (_map != null)
				{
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
        /// Replaces any previous location marker with one at the app's last known coordinates,
        /// using the cached location icon. Does nothing until the map is ready.
        /// </summary>
        public void AddCurrentLocationMarker()
        {
            if(_map != null)
            {
                if(currentLocationMarker != null)
                {
                    currentLocationMarker.Remove();
                }

                var currentLocationBitmap = GetBitmapDescriptor("res", "currentlocation", Resource.Drawable.map_user_location_marker);
                currentLocationMarker = _map.AddMarker(new MarkerOptions()
                .SetTitle("title")
                .SetSnippet("snippet")
                .SetPosition(new LatLng(app.LocationLatitude, app.LocationLongitude))
                .SetIcon(currentLocationBitmap));
            }
        }

        /// <summary>
        /// A tap on empty map opens the full-screen map when the map is embedded and expansion is
        /// allowed. It also clears any selected point and closes the bottom sheet.
        /// </summary>
        void MapClick(object sender, GoogleMap.MapClickEventArgs eventArgs)
        {
            if (!isFullScreen && !disableMapExpansion)
            {
            	ShowLargeMapActivity();
            }
            if (selectedGeoPoint != null)
            {
                DeselectSelectedMarker(true);
            }
        }

		/// <summary>
		/// Opens MapActivity_Clustering for the same node, passing its ID. On Jelly Bean and later
		/// the new activity scales up from this fragment view's bounds.
		/// </summary>
		public void ShowLargeMapActivity()
		{
			var mapActivity = new Intent(activity, typeof(MapActivity_Clustering));
			mapActivity.PutExtra("nodeID", node.ID);

			if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Jellybean)
			{
				// Get the root view 
				View rootView = fragmentView;

				ActivityOptions options = ActivityOptions.MakeScaleUpAnimation(rootView, 0, 0, rootView.Width, rootView.Height);

				// Now we can start the Activity, providing the activity options as a bundle 
				activity.StartActivity(mapActivity, options.ToBundle());
			}
			else
			{
				activity.StartActivity(mapActivity);
			}
		}

        void MapLongClick(object sender, GoogleMap.MapLongClickEventArgs eventArgs)
        {
        }

		/// <summary>
		/// Down and Move stop the parent scroll view from intercepting, so drags pan the map
		/// instead of scrolling the list; Up gives interception back. Returning false for these
		/// three actions leaves them unconsumed, while any other action is consumed. Down also
		/// re-enables region requests after a cluster tap has blocked them.
		/// </summary>
		public bool OnTouch(View v, MotionEvent e)
		{
			_gestureDetector.OnTouchEvent(e);

			switch (e.Action)
			{
				case MotionEventActions.Down: 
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
				default:
					return true;
			}
		}

		/// <summary>
		/// The gesture listener callbacks take no action; the ones that return a value return
		/// false, leaving the event unconsumed.
		/// </summary>
		public bool OnDown(MotionEvent e)
		{
			return false;
		}

		public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
		{
			return false;
		}

		public void OnLongPress(MotionEvent e)
		{
		}

		public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
		{
			return false;
		}

		public void OnShowPress(MotionEvent e)
		{
		}

		public bool OnSingleTapUp(MotionEvent e)
		{
			return false;
		}

		/// <summary>
		/// Finds the child SupportMapFragment. For embedded maps with a Style.Cell.Height, it also
		/// sizes the container as that fraction of the activity height.
		/// </summary>
		public void InitMapFragment()
		{
			_mapFragment = ChildFragmentManager.FindFragmentById(Resource.Id.map) as SupportMapFragment;

			if (!isFullScreen)
			{
				if (mapHeight != 0)
				{
					var parentHeightPx = activity.activityHeightPx;

					var mapTotalHeightPx = (int)(parentHeightPx * mapHeight);

					SetMapViewHeight(mapTotalHeightPx);
				}
			}
		}

		/// <summary>
		/// Subtracts a 56 dp strip from the requested height. Example: at density 2.0, (int)(112 +
		/// 0.5) = 112 px, so h = 800 sets the container to 688 px.
		/// </summary>
		public void SetMapViewHeight(int h)
		{

			var copyrightBlockHeightPx = (int)(56 * Context.Resources.DisplayMetrics.Density + 0.5f);

			var relativeLayout = fragmentView.FindViewById(Resource.Id.relative_layout) as FrameLayout;
				
			relativeLayout.LayoutParameters.Height = h - copyrightBlockHeightPx;
			relativeLayout.Invalidate();
		}

        public override void UpdateContent(INode _node)
        {
		}

        /// <summary>
        /// Runs once, from the map-ready callback. The lists must be filled before markers, path
        /// and camera fit read them. The CameraChange handler treats the first camera change after
        /// it is added as the load move and sends no request for it.
        /// </summary>
        void ConfigureMap()
        {
            listGeoPointNodes = new List<INode>();
			listGeoPoints = new List<BaseGeoPoint>();

            // Style.GeoTag.HideParentPoint keeps the parent in the lists but gives it a
            // transparent icon, whereas Style.Icon.Hide below leaves the parent out of the node
            // list altogether.
            if (nodeGeoTag.Tags != null && nodeGeoTag.Tags.ContainsKey("Style.GeoTag.HideParentPoint"))
			{
				hideParentMarker = true;
			}

            if (nodeGeoTag.Tags != null && nodeGeoTag.Tags.ContainsKey("Style.Icon.Hide"))
			{
				excludeParentNode = true;
			}

			PopulateNodeAndGeoPointLists(nodeGeoTag);
                        
			AddMarkersToMap();
			ShowPath();

            // A single node is centred at a fixed zoom around the parent node's position; two or
            // more are fitted into the camera view.
            if (listGeoPointNodes.Count() == 1)
				PanMapOutForSinglePoint();
			else
				PanMapOutForMultiplePoints();
				
			// A region request needs all four conditions: a camera change after the first one, a
			// non-empty region URI, a connected device and no block left by a cluster tap.
			_map.CameraChange += (sender, e) =>
            {
				if (cameraHasChangedOnLoad)
				{
                    if (!string.IsNullOrEmpty(regionChangePartUri))
                    {
                        if (Utilities.DeviceIsConnected(activity) == Utilities.DeviceConnectionStatus.Connected)
                        {
							if (allowRegionChange)
							{
								HandleRegionChange(sender, e, regionChangePartUri);
							}
                        }
                    }
                }
				
				cameraHasChangedOnLoad = true;
			};

			AddLocationAndClickHandlers();
        }

		/// <summary>
		/// Both coarse and fine location must be granted before the my-location layer is turned on;
		/// the map's own my-location button is hidden when it is. Exceptions are swallowed.
		/// </summary>
		void AddLocationAndClickHandlers()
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
						var corseLocPerm = Android.Support.V4.Content.ContextCompat.CheckSelfPermission(this.Activity, Android.Manifest.Permission.AccessCoarseLocation);
						var fineLocPerm = Android.Support.V4.Content.ContextCompat.CheckSelfPermission(this.Activity, Android.Manifest.Permission.AccessFineLocation);
						if (corseLocPerm == Permission.Granted && fineLocPerm == Permission.Granted)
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
		/// The callback stores the map and configures it before clearing _gettingMap, so a resume
		/// during configuration does not start a second request.
		/// </summary>
		void SetUpMapIfNeeded()
		{
			if (_map == null)
			{
				if (!_gettingMap)
				{
					//inner class onmapready implementation
					var mapReady = new MyOnMapReady();
					mapReady.MapReady += (sender, args) =>
					{
						var onMapReadyi = (MyOnMapReady)sender;
						this._map = onMapReadyi.Map;
                        ConfigureMap();
                        _gettingMap = false;
					};

					this._gettingMap = true;

					//actually gets the map and where we set the MyOnMapReady instance
					_mapFragment.GetMapAsync(mapReady);
				}
			}
		}

        /// <summary>
        /// Deselects any point, records the zoom and asks Communications for GeoTags around the
        /// camera target within a radius of half the visible width. A fresh GUID is appended to the
        /// tracker before the request is sent.
        /// </summary>
        public void HandleRegionChange(object sender, GoogleMap.CameraChangeEventArgs e, string regionChangePartUri)
        {
			DeselectSelectedMarker();

			currentZoomLevel = e.Position.Zoom;
            
            var newTarget = new LatLng(e.Position.Target.Latitude, e.Position.Target.Longitude);

			VisibleRegion visibleRegion = _map.Projection.VisibleRegion;
			LatLngBounds bounds = visibleRegion.LatLngBounds;

			// Distance between the far-left and far-right corners in km, turned into metres and
			// halved. Example: corners 4 km apart give 4 × 1000 / 2 = 2000.
			var d = (float)(DistanceFrom(visibleRegion.FarLeft.Latitude, visibleRegion.FarLeft.Longitude, visibleRegion.FarRight.Latitude, visibleRegion.FarRight.Longitude, 'K') * 1000) / 2;

            var regionChangedRequestID = Guid.NewGuid().ToString();
			listRegionChangeRequestTracker.Add(regionChangedRequestID);

            Communications.GetRegionChangedGeoTags(activity, regionChangePartUri, newTarget.Latitude, newTarget.Longitude, d, (nodes) =>
            {
				// The calibration is taken from the response's first node and reset to 1 when that
				// node has no such tag. This happens for every response, applied or not.
				if(nodes.FirstOrDefault().Tags != null && nodes.FirstOrDefault().Tags.ContainsKey("Style.GeoTag.ClusteringDensityCalibration"))
				{
					Double.TryParse(nodes.FirstOrDefault().Tags["Style.GeoTag.ClusteringDensityCalibration"], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out clusteringDensityCalibration);
				}
				else
				{
					clusteringDensityCalibration = 1;
				}

                // Only the most recent request is drawn; an optional toast announces it first.
                if (regionChangedRequestID == listRegionChangeRequestTracker.LastOrDefault())
                {
					if(!string.IsNullOrEmpty(regionChangeMessage))
					{
						activity.RunOnUiThread(() =>
                        {
                            Android.Widget.Toast.MakeText(activity, regionChangeMessage, Android.Widget.ToastLength.Short).Show();
                        });
					}
					
					// The rebuild runs off the UI thread; AddRegionChangedNodes posts every map
					// change back through RunOnUiThread.
					var addNodesTask = new Task(async () =>
					{
						await AddRegionChangedNodes(nodes);
					});
					addNodesTask.Start();
                }
            }, null);
        }

		/// <summary>
		/// Responses with one node or none leave the map unchanged. Otherwise the old points lose
		/// their references, both lists are replaced, and the response's first GeoTag is skipped
		/// when points are built. Errors are swallowed, and an explicit collection runs in every
		/// case.
		/// </summary>
		public async Task AddRegionChangedNodes(IEnumerable<INode> _nodes)
		{
			await Task.Run(() =>
			{
				try
				{
					if (_nodes.Count() > 1)
					{
						if(listGeoPoints != null)
						{
                            // Marker and cluster member references are dropped from the outgoing
                            // points before the lists are replaced.
                            listGeoPoints.ForEach(p =>
							{
								p.marker = null;

								if (p.GetType() == typeof(GeoPointCluster))
								{ 
									var geoPointCluster = (GeoPointCluster)p;
									geoPointCluster.listGeoTags = null;
								}
							});
						}

						listGeoPoints = new List<BaseGeoPoint>();
                             
						listGeoPointNodes = new List<INode>();
						listGeoPointNodes.AddRange(_nodes);

                        if (!useClustering)
						{
							// The first GeoTag of the response (the region itself) is skipped, so
							// none of the rest is a parent to draw with the transparent icon.
							listGeoPoints.AddRange(GenerateGeoPoints(false, _nodes.Where(n => n.Type == "Node.GeoTag").Skip(1).ToList()));
						}
						else
						{
							// The 50 limit is compared with the response's total node count,
							// before the filter to GeoTags. Above it, points are clustered at the
							// zoom recorded by the triggering camera change.
							if (_nodes.Count() > maxGeoPointsToRender) { 
								listGeoPoints.AddRange(GenerateClusteredGeoPoints(_nodes.Where(n => n.Type == "Node.GeoTag").Skip(1).ToList(), currentZoomLevel));
							} else {
								listGeoPoints.AddRange(GenerateGeoPoints(false, _nodes.Where(n => n.Type == "Node.GeoTag").Skip(1).ToList()));
							}
						}

						// Queued before the marker posts below, so the clear runs first on the UI
						// thread and the new markers are not removed by it.
						activity.RunOnUiThread(() =>
                        {
                            _map.Clear();
                        });

                        listGeoPoints.ForEach(baseGeoPoint =>
						{
							if (baseGeoPoint != null)
							{
								activity.RunOnUiThread(() =>
								{

									if (baseGeoPoint.GetType() == typeof(GeoPointCluster))
									{
										var _geoPointCluster = (GeoPointCluster)baseGeoPoint;
										CreateClusterMarker(_geoPointCluster);
									}
									else
									{
										var _geoPoint = (GeoPoint)baseGeoPoint;
										CreateMarker(_geoPoint);
									}
								});
							}
						});
					}
				}catch{}

				GC.Collect();
            });
		}

		/// <summary>
		/// Great-circle distance by the spherical law of cosines. The central angle in degrees
		/// times 60 gives nautical miles, and times 1.1515 gives statute miles. 'K' converts at
		/// 1.609344 km per mile and 'N' at 0.8684. Example: two equator points one degree apart
		/// give 69.09 miles, about 111.2 km. Any other unit letter returns miles.
		/// </summary>
		public double DistanceFrom(double lat1, double lon1, double lat2, double lon2, char unit = 'K')
		{
			double rlat1 = Math.PI * lat1 / 180;
			double rlat2 = Math.PI * lat2 / 180;
			double theta = lon1 - lon2;
			double rtheta = Math.PI * theta / 180;
			double dist =
				Math.Sin(rlat1) * Math.Sin(rlat2) + Math.Cos(rlat1) *
				Math.Cos(rlat2) * Math.Cos(rtheta);
			dist = Math.Acos(dist);
			dist = dist * 180 / Math.PI;
			dist = dist * 60 * 1.1515;

			switch (unit)
			{
				case 'K': //Kilometers -> default
					return dist * 1.609344;
				case 'N': //Nautical Miles 
					return dist * 0.8684;
				case 'M': //Miles
					return dist;
			}

			return dist;
		}

		/// <summary>
		/// The parent goes first unless Style.Icon.Hide excluded it, followed by its GeoTag
		/// children from the NodeStore in SortOrder order; CreateGeoPoint treats position 0 as the
		/// parent. Without clustering every node becomes a point. With clustering the first entry
		/// is skipped, and the rest are clustered at zoom 12 when the list holds more than 50
		/// nodes, or mapped one by one otherwise.
		/// </summary>
		public void PopulateNodeAndGeoPointLists(INode nodeGeoTag)
        {
			listGeoPointNodes.Clear();
			listGeoPoints.Clear();

			if (!excludeParentNode)
			{
				listGeoPointNodes.Add(nodeGeoTag);
			}

			listGeoPointNodes.AddRange(((CoreApplication)activity.Application).NodeStore.Children(nodeGeoTag.ID, "Node.GeoTag").OrderBy(node => node.SortOrder).ToList());

			if (!useClustering)
            {		
                listGeoPoints.AddRange(GenerateGeoPoints(hideParentMarker, listGeoPointNodes));
            }
            else
            {
                if (listGeoPointNodes.Count() > maxGeoPointsToRender) {
					listGeoPoints.AddRange(GenerateClusteredGeoPoints(listGeoPointNodes.Where(n => n.Type == "Node.GeoTag").Skip(1).ToList(), 12));
                } else {
					listGeoPoints.AddRange(GenerateGeoPoints(false, listGeoPointNodes.Where(n => n.Type == "Node.GeoTag").Skip(1).ToList()));
				}
            }

			// The snapshot holds the same point objects as listGeoPoints, not copies of them.
			if (!string.IsNullOrEmpty(regionChangePartUri))
			{
				listInitialGeoPointNodes = new List<INode>();
				listInitialGeoPoints = new List<BaseGeoPoint>();
				listInitialGeoPointNodes.AddRange(listGeoPointNodes);
				listInitialGeoPoints.AddRange(listGeoPoints);
			}	
        }

		/// <summary>
		/// Wraps each node as a Point and lets GeoTagClusterer group them at the given zoom. Each
		/// cluster becomes a GeoPointCluster at the cluster's position, carrying its member nodes,
		/// the member count and the "system:cluster" snippet that HandleMarkerClick checks for.
		/// Every input node is cast to Node.GeoTag.
		/// </summary>
		public List<BaseGeoPoint> GenerateClusteredGeoPoints(List<INode> listGeoPointNodes, float zoom = 12)
        {
			var clusterer = new GeoTagClusterer();

            var points = new List<Point>();
            foreach (Node.GeoTag geoTag in listGeoPointNodes)
            {
				Point point = new Point(geoTag);
				points.Add(point);
            }

            var clusters = clusterer.Cluster(points, (int)zoom, false);

            var _listGeoPoints = new List<BaseGeoPoint>();
            foreach (ClusterPoint point in clusters) 
            {
				var listGeoTags = new List<INode>();
				 
				point.PointsInCluster.ForEach(_point =>
				{
					// Each clustered point is mapped back to its node by ID, taking the first
					// match.
					listGeoTags.Add(listGeoPointNodes.Where(n => n.ID == _point.Id).FirstOrDefault());
				});
				
                BitmapDescriptor pointIcon = null;

                // Icons are exact for 2 to 10 members, then one per band of ten, up to 100plus.
                // Example: 15 members take 10plus and 47 take 40plus. A one-member cluster matches
                // no branch, gets no icon and is left out of the result below.
                if (listGeoTags.Count == 2)
                {
                    pointIcon = GetBitmapDescriptor("res", "map_cluster_marker_2", Resource.Drawable.map_cluster_marker_2);
                } else if (listGeoTags.Count == 3) {
					pointIcon = GetBitmapDescriptor("res", "map_cluster_marker_3", Resource.Drawable.map_cluster_marker_3);
				} else if (listGeoTags.Count == 4) {
					pointIcon = GetBitmapDescriptor("res", "map_cluster_marker_4", Resource.Drawable.map_cluster_marker_4);
				} else if (listGeoTags.Count == 5) {
					pointIcon = GetBitmapDescriptor("res", "map_cluster_marker_5", Resource.Drawable.map_cluster_marker_5);
				} else if (listGeoTags.Count == 6) {
					pointIcon = GetBitmapDescriptor("res", "map_cluster_marker_6", Resource.Drawable.map_cluster_marker_6);
				} else if (listGeoTags.Count == 7) {
					pointIcon = GetBitmapDescriptor("res", "map_cluster_marker_7", Resource.Drawable.map_cluster_marker_7);
				} else if (listGeoTags.Count == 8) {
					pointIcon = GetBitmapDescriptor("res", "map_cluster_marker_8", Resource.Drawable.map_cluster_marker_8);
				} else if (listGeoTags.Count == 9) {
					pointIcon = GetBitmapDescriptor("res", "map_cluster_marker_9", Resource.Drawable.map_cluster_marker_9);
				} else if (listGeoTags.Count == 10) {
					pointIcon = GetBitmapDescriptor("res", "map_cluster_marker_10", Resource.Drawable.map_cluster_marker_10);
				} else if (listGeoTags.Count > 10 && listGeoTags.Count < 20) {
					pointIcon = GetBitmapDescriptor("res", "map_cluster_marker_10plus", Resource.Drawable.map_cluster_marker_10plus);
				} else if (listGeoTags.Count >= 20 && listGeoTags.Count < 30) {
					pointIcon = GetBitmapDescriptor("res", "map_cluster_marker_20plus", Resource.Drawable.map_cluster_marker_20plus);
				} else if (listGeoTags.Count >= 30 && listGeoTags.Count < 40) {
					pointIcon = GetBitmapDescriptor("res", "map_cluster_marker_30plus", Resource.Drawable.map_cluster_marker_30plus);
				} else if (listGeoTags.Count >= 40 && listGeoTags.Count < 50) {
					pointIcon = GetBitmapDescriptor("res", "map_cluster_marker_40plus", Resource.Drawable.map_cluster_marker_40plus);
				} else if (listGeoTags.Count >= 50 && listGeoTags.Count < 60) {
					pointIcon = GetBitmapDescriptor("res", "map_cluster_marker_50plus", Resource.Drawable.map_cluster_marker_50plus);
				} else if (listGeoTags.Count >= 60 && listGeoTags.Count < 70) {
					pointIcon = GetBitmapDescriptor("res", "map_cluster_marker_60plus", Resource.Drawable.map_cluster_marker_60plus);
				} else if (listGeoTags.Count >= 70 && listGeoTags.Count < 80) {
					pointIcon = GetBitmapDescriptor("res", "map_cluster_marker_70plus", Resource.Drawable.map_cluster_marker_70plus);
				} else if (listGeoTags.Count >= 80 && listGeoTags.Count < 90) {
					pointIcon = GetBitmapDescriptor("res", "map_cluster_marker_80plus", Resource.Drawable.map_cluster_marker_80plus);
				} else if (listGeoTags.Count >= 90 && listGeoTags.Count < 100) {
					pointIcon = GetBitmapDescriptor("res", "map_cluster_marker_90plus", Resource.Drawable.map_cluster_marker_90plus);
				} else if (listGeoTags.Count >= 100) {
					pointIcon = GetBitmapDescriptor("res", "map_cluster_marker_100plus", Resource.Drawable.map_cluster_marker_100plus);
				}

				if (pointIcon != null)
                { 
                    _listGeoPoints.Add(new GeoPointCluster("", point.PointsInCluster.Count.ToString(), "system:cluster", new LatLng(point.Lat, point.Long), null, pointIcon, listGeoTags));
                }
            }

            clusters = null;
            GC.Collect();

            return _listGeoPoints;
        }

		/// <summary>
		/// Returns the cached descriptor for the id, creating it on first use. "res" builds it from
		/// the drawable resource, while "file" decodes the file at path id and rescales it for the
		/// screen. Any other type caches and returns null.
		/// </summary>
		BitmapDescriptor GetBitmapDescriptor(string type, string id, int resource = -1)
        {
            BitmapDescriptor d = null;

            if (IconBitmapDescriptorCache.ContainsKey(id))
            { 
                d = IconBitmapDescriptorCache[id];
            }
            else
            {
                if (type == "res")
                {
                    d = BitmapDescriptorFactory.FromResource(resource);
                }
                else if (type == "file")
                {
                    var display = activity.WindowManager.DefaultDisplay;
                    var metrics = new DisplayMetrics();
                    display.GetMetrics(metrics);
                    var mDPI = (int)metrics.DensityDpi;

                    var image = BitmapFactory.DecodeFile(id);
                    // Marking the decoded file as 160 dpi makes AdjustImageByDensityDpi scale it
                    // by screen dpi / 160.
                    image.Density = 160;

                    var imageAdjusted = AdjustImageByDensityDpi(image, mDPI);
                    d = BitmapDescriptorFactory.FromBitmap(imageAdjusted);
                }

                IconBitmapDescriptorCache[id] = d;
            }                       

            return d;
        }

		/// <summary>
		/// Copies the empty cluster image into a mutable bitmap and draws the count text centred on
		/// it in dark grey at 16 dp. Example: on a 100 × 100 bitmap, text bounds of 20 × 16 give x
		/// = 40 and baseline y = 58.
		/// </summary>
		public Bitmap CreateClusterIcon(string txtCount)
		{ 
			var bitmap = BitmapFactory.DecodeResource(Resources, Resource.Drawable.map_cluster_empty_marker);
			Bitmap.Config bitmapConfig = bitmap.GetConfig();
			float scale = Resources.DisplayMetrics.Density;

			// set default bitmap config if none
			if (bitmapConfig == null)
			{
				bitmapConfig = Bitmap.Config.Argb8888;
			}

			// resource bitmaps are immutable, so we need to convert it to mutable one
			bitmap = bitmap.Copy(bitmapConfig, true);

			var canvas = new Canvas(bitmap);
			var paint = new Paint(PaintFlags.AntiAlias);
			paint.Color = Color.Rgb(61, 61, 61);
			paint.TextSize = (int)(16 * scale);
			string text = txtCount;
			var bounds = new Rect();
			paint.GetTextBounds(text, 0, text.Length, bounds);
			var x = (bitmap.Width - bounds.Width()) / 2;
			var y = (bitmap.Height + bounds.Height()) / 2;

			canvas.DrawText(text, x, y, paint);

			return bitmap;
		}

		/// <summary>
		/// Adds the cluster's marker and stores it on the point, so that taps can be matched back
		/// to the point by marker Id.
		/// </summary>
		public Marker CreateClusterMarker(GeoPointCluster clusterPoint)
		{
			Marker marker = _map.AddMarker(new MarkerOptions()
				.SetTitle(clusterPoint.title)
				.SetSnippet(clusterPoint.snippet)
                .SetPosition(clusterPoint.position)
                .SetIcon(clusterPoint.icon)
				);

			clusterPoint.marker = marker;

			return marker;
		}

		/// <summary>
		/// Passes each node's position in the list as the index, so only the first node can get the
		/// parent icon. Every node is cast to Node.GeoTag.
		/// </summary>
		public List<BaseGeoPoint> GenerateGeoPoints(bool hideParentMarker, List<INode> _listGeoPointNodes)
        { 
			var _listGeoPoints = new List<BaseGeoPoint>();

			var index = 0;

            _listGeoPointNodes.ForEach(node =>
			{
				var geoTag = (Node.GeoTag)node;

                _listGeoPoints.Add(CreateGeoPoint(index, hideParentMarker, geoTag));

				index++;
			});

			return _listGeoPoints;
        }

        /// <summary>
        /// Icon choice: a Style.Icon file when it is already on disk. Otherwise, index 0 gets a
        /// transparent 1 px image (hidden parent) or the default marker at hue 0, and other indexes
        /// get hue 120. The selected icon is hue 240 unless Style.Icon.Selected names a file
        /// already on disk. Index -1, used for expanded cluster members, always takes the
        /// non-parent branch.
        /// </summary>
        public GeoPoint CreateGeoPoint(int index, bool hideParentMarker, Node.GeoTag geoTag)
        {
			BitmapDescriptor icon;

			// A missing file starts a download and gives null here, so this build shows a default
			// marker, and a later build can pick up the file.
			var iconFilePath = GetMarkerIconFilePath(geoTag, activity.activityDensity);

			if (!String.IsNullOrEmpty(iconFilePath))
			{ 
				icon = GetBitmapDescriptor("file", iconFilePath);
			}
			else
			{
				if (index == 0)
				{
					if (hideParentMarker)
					{
						icon = GetBitmapDescriptor("res", "transparent1px", Resource.Drawable.transparent1px);
                    }
					else
					{
						icon = BitmapDescriptorFactory.DefaultMarker(0);
					}
				}
				else
				{
					icon = BitmapDescriptorFactory.DefaultMarker(120);
				}
			}

			BitmapDescriptor iconSelected = BitmapDescriptorFactory.DefaultMarker(240);

            var clickAction = string.Empty;
            var clickLinkUri = string.Empty;
			var clickFormValueKeyValue = string.Empty;

			if (geoTag.HasTags())
			{
				if (geoTag.Tags.ContainsKey("Style.Icon.Selected"))
				{
                    var iconSelectedFilePath = GetMarkerSelectedIconFilePath(geoTag, activity.activityDensity);

					if (!String.IsNullOrEmpty(iconSelectedFilePath))
					{
						iconSelected = GetBitmapDescriptor("file", iconSelectedFilePath);
					}
					else
					{
						iconSelected = BitmapDescriptorFactory.DefaultMarker(240);
					}
				}

                if (geoTag.Tags.ContainsKey("ClickAction"))
                    clickAction = geoTag.Tags["ClickAction"];
                
                if (geoTag.Tags.ContainsKey("ClickLinkUri"))
                    clickLinkUri = geoTag.Tags["ClickLinkUri"];

				// Each ClientAction.Forms.SetValue tag contributes the text after its last dot as
				// the key; when several exist, the last one enumerated wins. Example: key
				// ClientAction.Forms.SetValue.Station with value 42 gives "Station|42".
				foreach (KeyValuePair<string, string> kvp in geoTag.GetAllTags())
				{
					if (kvp.Key.StartsWith("ClientAction.Forms.SetValue"))
					{
						var name = kvp.Key;
						var pos = name.LastIndexOf('.');
						var result = name.Substring(pos + 1);

						var val = kvp.Value;

						clickFormValueKeyValue = result + "|" + val;
					}
				}
            }
              
			return new GeoPoint(geoTag.ID, geoTag.Name, geoTag.Subtitle, geoTag.SortOrder, new LatLng(geoTag.Lat, geoTag.Long), null, icon, iconSelected, false, clickAction, clickLinkUri, clickFormValueKeyValue);
        }

        /// <summary>
        /// Cluster points are always drawn. All plain points get markers only when the node has
        /// tags and lacks Style.GeoTag.HidePathMarkers; otherwise only points with sortOrder 0 get
        /// markers, while ShowPath still draws a line through the others.
        /// </summary>
        public void AddMarkersToMap()
        {
			var showMarkersOnPath = false;

            if (nodeGeoTag.Tags != null && !nodeGeoTag.Tags.ContainsKey("Style.GeoTag.HidePathMarkers"))
                showMarkersOnPath = true;
            
			listGeoPoints.ForEach(baseGeoPoint =>
			{
				if (baseGeoPoint.GetType() == typeof(GeoPointCluster)) { 
					var _geoPointCluster = (GeoPointCluster)baseGeoPoint;
                    CreateClusterMarker(_geoPointCluster);
                } else {
					var _geoPoint = (GeoPoint)baseGeoPoint;

                    if (!showMarkersOnPath)
                    {
                        if (_geoPoint.sortOrder == 0)
                            CreateMarker(_geoPoint);
                    }
                    else
                    {
                        CreateMarker(_geoPoint);
                    }
                }
			});
        }

		/// <summary>
		/// Adds the marker and stores it on the point. Style.Icon.VerticalOffset on the parent node
		/// shifts the anchor of every marker: 0 centres the icon, and any other value gives anchorY
		/// = 0.5 + 0.5 × offset, so 0.4 gives 0.7. A value that fails to parse is swallowed, and
		/// the default anchor stays.
		/// </summary>
		public Marker CreateMarker(GeoPoint geoPoint)
        {
            Marker marker = _map.AddMarker(new MarkerOptions()
            .SetTitle(geoPoint.title)
            .SetSnippet(geoPoint.snippet)
            .SetPosition(geoPoint.position)
            .SetIcon(geoPoint.icon)
            );

            try
            {
                if (nodeGeoTag.Tags != null && nodeGeoTag.Tags.ContainsKey("Style.Icon.VerticalOffset"))
                {
                    // Parsed with the invariant culture, as the other tag parsers are.
                    var offsetTagValue = float.Parse(nodeGeoTag.Tags["Style.Icon.VerticalOffset"], System.Globalization.CultureInfo.InvariantCulture);

                    if (offsetTagValue == 0)
                    {
                        marker.SetAnchor(0.5f, 0.5f);
                    }
                    else
                    {
                        var precentageOffset = 0.5f * offsetTagValue;
                        var anchorY = 0.5f + precentageOffset;
                        marker.SetAnchor(0.5f, anchorY);
                    }
                }
            }
            catch
            { 
            }

			geoPoint.marker = marker;

			return marker;
        }
         
        /// <summary>
        /// When Style.GeoTag.ShowPath is present, draws one 10 px polyline, grey unless
        /// Style.GeoTag.PathColor gives a hex colour. The line runs through the points with
        /// non-zero sortOrder, in list order.
        /// </summary>
        public void ShowPath()
        {
			if (nodeGeoTag.Tags != null && nodeGeoTag.Tags.ContainsKey("Style.GeoTag.ShowPath"))
			{ 
				var pathColor = Android.Graphics.Color.Gray;
				if (nodeGeoTag.Tags.ContainsKey("Style.GeoTag.PathColor"))
				{
					pathColor = Utilities.GetColorFromHexString(nodeGeoTag.Tags["Style.GeoTag.PathColor"]);
				}

				var pOptions = new PolylineOptions()
				.Visible(true)
				.InvokeColor((int)pathColor)
				.InvokeWidth(10);

				foreach (GeoPoint _geoPoint in listGeoPoints)
                {
					if (_geoPoint.sortOrder != 0)
					{
						pOptions.Add(_geoPoint.position);
					}
				}

				var path = _map.AddPolyline(pOptions);
			}                  
		}

		/// <summary>
		/// The camera move waits for the map view's first global layout, and the listener removes
		/// itself so it runs only once. The target is the parent node's position at zoom 15, or at
		/// Style.GeoTag.DefaultZoomLevel parsed with the invariant culture. A zoom value that fails
		/// to parse is caught, and the camera stays where it is.
		/// </summary>
		public void PanMapOutForSinglePoint()
		{
			var mapView = ChildFragmentManager.FindFragmentById(Resource.Id.map).View;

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
					try
					{
						var zoom = 15.0f;

						if(nodeGeoTag.HasTags() && nodeGeoTag.Tags.ContainsKey("Style.GeoTag.DefaultZoomLevel"))
						{
							zoom = float.Parse(nodeGeoTag.Tags["Style.GeoTag.DefaultZoomLevel"], System.Globalization.CultureInfo.InvariantCulture);
						}

						var cameraPosition = new CameraPosition.Builder().Target(nodeLatLng).Zoom(zoom).Build();
						var cu = CameraUpdateFactory.NewCameraPosition(cameraPosition);
						_map.MoveCamera(cu);
					}
					catch
					{
					}
				});

				mapView.ViewTreeObserver.AddOnGlobalLayoutListener(gll);
			}
		}

		/// <summary>
		/// Acts only with two or more points. After the first layout, it fits the camera to the
		/// bounds of all points with 50 px padding. A calibration c other than 1 sets the padding
		/// to -(width × (1 - c)): on a 1000 px view, c = 1.2 gives 200 px and c = 0.8 gives -200
		/// px.
		/// </summary>
		public void PanMapOutForMultiplePoints()
        {
            if (this.listGeoPoints != null && this.listGeoPoints.Count() > 1) {

				var mapView = ChildFragmentManager.FindFragmentById(Resource.Id.map).View;
				
				if (mapView != null)
				{
					if (mapView.ViewTreeObserver.IsAlive)
					{
						GlobalLayoutListener gll = null;
						gll = new GlobalLayoutListener(() =>
						{
							var bounds = new LatLngBounds.Builder();
							this.listGeoPoints.ForEach(geoPoint =>
							{
								bounds.Include(geoPoint.position);
							});
	    
							mapView.ViewTreeObserver.RemoveOnGlobalLayoutListener(gll);
							int markerPadding = 50;
							if (this.autoZoomCalibration != 1) {
								try {
									var val = (int)((mapView.Width * (1 - this.autoZoomCalibration)) * -1);
									markerPadding = val;
								} catch {
								}
							}

							var cu = CameraUpdateFactory.NewLatLngBounds(bounds.Build(), markerPadding);
							try
							{
								_map.MoveCamera(cu);
							}
							catch
							{
							}
						});

						mapView.ViewTreeObserver.AddOnGlobalLayoutListener(gll);
					}
				}
			}

        }
                
        /// <summary>
        /// Setting Handled makes this method alone decide about info windows and the camera. A tap
        /// on a different marker first deselects the previous point, keeping the bottom sheet open.
        /// Taps on the hidden parent are ignored. Cluster taps expand the cluster and block region
        /// requests. Points with a click action go to SelectMarker; the others navigate straight to
        /// their node when its Style.ShowInfoWindow is "0", or else toggle the info window.
        /// </summary>
        void HandleMarkerClick(object sender, GoogleMap.MarkerClickEventArgs markerClickEventArgs)
        {
            try
            {
                markerClickEventArgs.Handled = true;
                var markerClicked = markerClickEventArgs.Marker;

                if (lastMarkerClicked != null && lastMarkerClicked.Id != markerClicked.Id)
                {
					//genuine deselect required
					DeselectSelectedMarker(false);
                }
               
                if (hideParentMarker)
                {
                    // The parent is recognised by finding the point that owns the tapped marker
                    // and comparing its nodeID with the parent node's ID.
                    if (nodeGeoTag.ID == listGeoPoints.FirstOrDefault(g => g.marker != null && g.marker.Id == markerClicked.Id)?.nodeID)
                    {
                        return;
                    }
                }
               
                if (markerClicked.Snippet == "system:cluster")
                {
                    if (listGeoPoints.Count > 0)
                    {
						GeoPointCluster geoPointClusterClicked = (GeoPointCluster)listGeoPoints.Where(g => g.marker != null).Where(g => markerClicked.Id.Equals(g.marker.Id)).FirstOrDefault();

						ShowClusteredItems(markerClicked, geoPointClusterClicked.listGeoTags);
                    }
                    
                    allowRegionChange = false;
                    return;
                }

                var geoPointClicked = GetSelectedGeoPointFromMarker(markerClicked.Id);
                
                if (!string.IsNullOrEmpty(geoPointClicked.clickAction))
                {
                    SelectMarker(geoPointClicked);
                }
                else
                {
					if(listGeoPoints != null && listGeoPoints.Count > 0)
					{
						try
						{
							var nodeID = listGeoPoints.Where(g => g.marker != null).Where(g => markerClicked.Id.Equals(g.marker.Id)).FirstOrDefault().nodeID;
                            
							var nodeClicked = app.NodeStore.NodeWithID(nodeID);

							if (nodeClicked.HasTags() && nodeClicked.Tags.ContainsKey("Style.ShowInfoWindow"))
							{
								if(nodeClicked.Tags["Style.ShowInfoWindow"] == "0")
								{
									NavigateToNode(nodeClicked.ID);
									return;
								}
							}
						}catch
                        {}
					}

                    if (!markerClicked.IsInfoWindowShown)
                    {
						markerClicked.ShowInfoWindow();
                    }
                    else
                    {
                        markerClicked.HideInfoWindow();
                    }
                }
    
				// Only taps that reach this line are remembered; cluster, hidden-parent and
				// direct-navigation taps return earlier.
				lastMarkerClicked = markerClicked;

			} catch { }
		}

		/// <summary>
		/// Finds the point whose stored marker has this Id, or null when none does; the match is
		/// cast to GeoPoint.
		/// </summary>
		public GeoPoint GetSelectedGeoPointFromMarker(string markerID)
        {
			GeoPoint geoPointClicked = (GeoPoint)listGeoPoints.Where(g => g.marker != null)
				.Where(g => markerID.Equals(g.marker.Id))
                .FirstOrDefault();

			return geoPointClicked;
        }
        
        /// <summary>
        /// Only the "Selectable" action with a selected icon toggles. A first tap swaps in the
        /// selected icon and records the point, and if the point has a ClickLinkUri, starts
        /// navigation to its node. A tap on the already selected point deselects it and returns.
        /// For any non-empty click action, the point's form pair is then written to app.FormValues,
        /// except on that deselect path.
        /// </summary>
        public void SelectMarker(GeoPoint geoPointClicked, Node.GeoTag nodeGeoTag = null)
        {
            if (geoPointClicked != null)
            {
                if (!string.IsNullOrEmpty(geoPointClicked.clickAction))
                {
                    if (geoPointClicked != null)
                    {
                        if (geoPointClicked.clickAction == "Selectable")
                        {
                            if (geoPointClicked.iconSelected != null)
                            {
                                if (!geoPointClicked.isSelected)
                                {
                                    try
                                    {
                                        if (geoPointClicked.marker != null)
                                        {
											activity.RunOnUiThread(() =>
                                            {
                                                geoPointClicked.marker.SetIcon(geoPointClicked.iconSelected);
                                            });
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    geoPointClicked.isSelected = true;
                                    selectedGeoPoint = geoPointClicked;
                                }
                                else
                                {
									DeselectSelectedMarker();
									return;
                                }

                                if (!String.IsNullOrEmpty(geoPointClicked.clickLinkUri))
                                {
                                    INode n = listGeoPointNodes.ToList().Where(node => node.ID == geoPointClicked.nodeID)
                                        .FirstOrDefault();
                                    if (n != null)
									{
										activity.RunOnUiThread(() =>
                                        {
                                            NavigationProcessor.StartNavigationIntent(n, activity);
                                        });
									}
                                }
                            }
                        }

						if (!String.IsNullOrEmpty(geoPointClicked.clickFormValueKeyValue))
						{
							// Splitting on '|' gives the key before the bar and the value after
							// it, the form CreateGeoPoint built.
							var arr = geoPointClicked.clickFormValueKeyValue.Split('|');
							var formKey = arr[0];
							var formValue = arr[1];

							app.FormValues[formKey] = formValue;
						}
                    }
                }
            }
        }
          
        /// <summary>
        /// Undoes SelectMarker: restores the normal icon, removes the form key and clears the
        /// selection. The bottom sheet is closed only when asked and when the host's exact type is
        /// ABS_Browser_Activity. Does nothing when no point is selected.
        /// </summary>
        public void DeselectSelectedMarker(bool closeBottomSheet = true)
        {
            if (selectedGeoPoint != null)
            {
                try
                {
                    if (selectedGeoPoint.marker != null)
                    {
                        selectedGeoPoint.marker.SetIcon(selectedGeoPoint.icon);
                    }

					if (selectedGeoPoint.clickFormValueKeyValue != null)
					{
						var arr = selectedGeoPoint.clickFormValueKeyValue.Split('|');
						var formKey = arr[0];

						app.FormValues.Remove(formKey);
                    }

                    selectedGeoPoint.isSelected = false;
                    selectedGeoPoint = null;

					if (activity.GetType() == typeof(ABS_Browser_Activity))
					{
                        var castedActivity = (ABS_Browser_Activity)activity;
						if (closeBottomSheet)
							castedActivity.CloseBottomSheet();
					}
                }
                catch
                {
                }
            }
        }

		/// <summary>
		/// Replaces the tapped cluster with individual points for its nodes, skipping the first
		/// GeoTag. It clears the map, fits the camera to all points with 30 dp padding, blocks
		/// region requests and redraws every point.
		/// </summary>
		void ShowClusteredItemsZoomed(Marker markerClicked, List<INode> _nodes)
		{
			markerClicked.Remove();

			var clusterNodeID = listGeoPoints.Where(g => g.marker != null).Where(g => markerClicked.Id.Equals(g.marker.Id)).FirstOrDefault().nodeID;
            listGeoPoints.Remove(listGeoPoints.Where(item => item.nodeID == clusterNodeID).FirstOrDefault());
            listGeoPoints.AddRange(GenerateGeoPoints(false, _nodes.Where(n => n.Type == "Node.GeoTag").Skip(1).ToList()));

			activity.RunOnUiThread(() =>
			{
				_map.Clear();
			});

			activity.RunOnUiThread(() => { 
                var fragmentView = this.ChildFragmentManager.FindFragmentById(Resource.Id.map).View;

				var bounds = new LatLngBounds.Builder();
				listGeoPoints.ForEach(geoPoint =>
				{
					bounds.Include(geoPoint.position);
				});

				var m = Context.Resources.DisplayMetrics;
				var markerPadding = (int)(30 * m.Density + 0.5f);

				var cu = CameraUpdateFactory.NewLatLngBounds(bounds.Build(), markerPadding);
				_map.AnimateCamera(cu);

				allowRegionChange = false;
			});

			listGeoPoints.ForEach(baseGeoPoint =>
			{
				if (baseGeoPoint != null)
				{
					activity.RunOnUiThread(() =>
					{
						if (baseGeoPoint.GetType() == typeof(GeoPointCluster))
						{
							var _geoPointCluster = (GeoPointCluster)baseGeoPoint;
							CreateClusterMarker(_geoPointCluster);
						}
						else
						{
							var _geoPoint = (GeoPoint)baseGeoPoint;
							CreateMarker(_geoPoint);
						}
					});
				}
			});
		}

		/// <summary>
		/// Keeps the other markers: it removes only the tapped cluster, then adds a marker and a
		/// point for each member node (index -1, so no parent icon). The camera animates to fit
		/// only those members, with 30 dp padding; at density 3.0 that is (int)(90 + 0.5) = 90 px.
		/// </summary>
		void ShowClusteredItems(Marker markerClicked, List<INode> listNodes) { 
			markerClicked.Remove();

            // Every cluster has the same empty nodeID, so the tapped one is taken by its marker;
            // Marker.Id stays readable after Remove.
            listGeoPoints.Remove(listGeoPoints.Where(g => g.marker != null).Where(g => markerClicked.Id.Equals(g.marker.Id)).FirstOrDefault());

            List<GeoPoint> listClusteredGeoPointsToShow = new List<GeoPoint>(); 

            listNodes.ForEach(node =>
			{
				var geoTag = (Node.GeoTag)node;
                var geoPointClicked = CreateGeoPoint(-1, hideParentMarker, geoTag);
                listClusteredGeoPointsToShow.Add(geoPointClicked);
				CreateMarker(geoPointClicked);

                listGeoPoints.Add(geoPointClicked);
			});

			activity.RunOnUiThread(() =>
			{
				var fragmentView = this.ChildFragmentManager.FindFragmentById(Resource.Id.map).View;

				var bounds = new LatLngBounds.Builder();
				listClusteredGeoPointsToShow.ForEach(geoPoint =>
                {
					bounds.Include(geoPoint.position);
				});

				var m = Context.Resources.DisplayMetrics;
				var markerPadding = (int)(30 * m.Density + 0.5f);

				var cu = CameraUpdateFactory.NewLatLngBounds(bounds.Build(), markerPadding);
				_map.AnimateCamera(cu);

                allowRegionChange = true;
			});
		}

        /// <summary>
        /// Tapping an info window navigates to that point's node, unless the point is the parent
        /// node itself.
        /// </summary>
        void HandleInfoWindowClick(object sender, GoogleMap.InfoWindowClickEventArgs infoWindowClickEventArgs)
		{
			//create a circle
			CircleOptions circleOptions = new CircleOptions();
			circleOptions.InvokeCenter(nodeLatLng);
			circleOptions.InvokeRadius(100);

			var markerClicked = infoWindowClickEventArgs.Marker;
            
            if (listGeoPoints.Count > 0)
            {
				var nodeID = listGeoPoints.Where(g => g.marker != null).Where(g => markerClicked.Id.Equals(g.marker.Id)).FirstOrDefault().nodeID;
	            
                if(nodeID != nodeGeoTag.ID)
				{
					NavigateToNode(nodeID);
				}
			}
		}

		/// <summary>
		/// Looks the ID up in the current node list. If the node has children in the NodeStore,
		/// navigation goes to the first child when that child is a Node.Link, and to the node
		/// itself otherwise. Without children, it opens the first Node.Link in the list whose
		/// ParentID is the node's ID, if there is one. Exceptions, including those from an ID not
		/// found in the list, are swallowed.
		/// </summary>
		public void NavigateToNode(string _nodeID)
		{
			try
			{
				if (listGeoPointNodes != null)
				{
					//we checks that whether HANGLING NODE DOES HAVE ANY INSIDE CHILD
					var hasChildrenCount = 0;
                    var node = listGeoPointNodes.ToList().Where(n => n.ID == _nodeID).FirstOrDefault();

                    if (node != null)
                        hasChildrenCount = app.NodeStore.Children(node.ID).ToList().Count;

					//the clicked node has children
					if (hasChildrenCount > 0)
					{
						var firstChild = app.NodeStore.Children(node.ID).FirstOrDefault();

						if (firstChild is Node.Link)
						{
							NavigationProcessor.StartNavigationIntent(firstChild, activity);
						}
						else
						{
							NavigationProcessor.StartNavigationIntent(node, activity);
						}
					}
					else
					{
						//the clicked node doesn't have any children click on its parent
						var result = listGeoPointNodes.ToList().Where(childNode => childNode.ParentID == node.ID 
                                                                      && childNode is Node.Link).FirstOrDefault();
                        
                        if(result != null)
						    NavigationProcessor.StartNavigationIntent(result, activity);
					}
				}
			}
			catch
			{
			}
		}

        /// <summary>
        /// Makes the relocate button visible and wires its click; the handler is removed in
        /// OnDestroy.
        /// </summary>
        public void ConfigureRelocateMeButton()
        {
            btnRelocateMe = (fragmentView.FindViewById(Resource.Id.button_relocate_me)) as ImageButton;
            btnRelocateMe.Visibility = ViewStates.Visible;
            btnRelocateMe.Click += btnRelocateMe_Click;
        }

        /// <summary>
        /// Coordinates of exactly 0,0 count as no location fix, so the camera goes to the parent
        /// node instead. In both cases it animates to zoom 15.
        /// </summary>
        public void btnRelocateMe_Click(object sender, EventArgs e)
        {
            LatLng positionUser = null;

            if (app.LocationLatitude != 0 && app.LocationLongitude != 0)
                positionUser = new LatLng(app.LocationLatitude, app.LocationLongitude);
            else
                positionUser = new LatLng(nodeGeoTag.Lat, nodeGeoTag.Long);

            var cu = CameraUpdateFactory.NewLatLngZoom(positionUser, 15);
            _map.AnimateCamera(cu);
        }

        /// <summary>
        /// The click is wired only when expansion is allowed, and the button is hidden only when
        /// Style.GeoTag.DisplayFullScreenButton is "0". With expansion disabled, the button can
        /// therefore still be visible but do nothing.
        /// </summary>
        public void ConfigureExpandMapButton()
        {
            btnExpandMap = (fragmentView.FindViewById(Resource.Id.button_expand_map)) as ImageButton;
			if (!disableMapExpansion)
				btnExpandMap.Click += btnExpandMap_Click;

			if(!showFullScreenButton){
				btnExpandMap.Visibility = ViewStates.Gone;   
			}
        }
              
		public void btnExpandMap_Click(object sender, System.EventArgs e)
		{
			ShowLargeMapActivity();
		}

        /// <summary>
        /// The click is wired only when the button is shown; otherwise the button is removed from
        /// the layout.
        /// </summary>
        public void ConfigureNavigateButton()
        { 
            btnNavigate = (fragmentView.FindViewById(Resource.Id.button_navigate)) as Button;
            if(showNavigateButton){
                btnNavigate.Click += btnNavigate_Click;
			}else{
                btnNavigate.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// With a Style.Navigate.ConfirmationMessage, asks a localised Yes/No question before
        /// opening directions; without one, opens them at once.
        /// </summary>
        public void btnNavigate_Click(object sender, EventArgs e)
        {
			var messageBoxMessage = string.Empty;

			if (nodeGeoTag != null && nodeGeoTag.HasTags() && nodeGeoTag.Tags.ContainsKey("Style.Navigate.ConfirmationMessage"))
			{
                messageBoxMessage = nodeGeoTag.Tags["Style.Navigate.ConfirmationMessage"];
			}

			if (!string.IsNullOrEmpty(messageBoxMessage))
			{
				AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
				var confirmTitle = app.Localisation.GetStringWithKey("AreYouSure");
                builder.SetTitle(confirmTitle);
				builder.SetMessage(messageBoxMessage);

                builder.SetPositiveButton(app.Localisation.GetStringWithKey("Yes"), delegate (object btnConfirm, DialogClickEventArgs de)
				{
					OpenNavigateApp();
				});

                builder.SetNegativeButton(app.Localisation.GetStringWithKey("No"), (btn, de) => { ((AlertDialog)btn).Dismiss(); });

				builder.Show();
			}
			else
			{
				OpenNavigateApp();
			}
		}


        /// <summary>
        /// Builds a Google Maps directions URL from the user's position to the parent node,
        /// formatted with the invariant culture so coordinates use '.' decimals on every locale,
        /// and opens it with ACTION_VIEW. A 0,0 position is treated as unknown, and a dialog offers
        /// the location settings instead.
        /// </summary>
        public void OpenNavigateApp()
        {
			try
			{
				if (app.LocationLatitude != 0 && app.LocationLongitude != 0)
				{ 
	                var coordinatesString = string.Format(System.Globalization.CultureInfo.InvariantCulture, "http://maps.google.com/maps?saddr={0},{1}&daddr={2},{3}", app.LocationLatitude, app.LocationLongitude, nodeGeoTag.Lat, nodeGeoTag.Long);
	                var navigateIntent = new Intent(Intent.ActionView,
                    Android.Net.Uri.Parse(coordinatesString));
					activity.StartActivity(navigateIntent);
				}
				else {
					AlertDialog.Builder builder = new AlertDialog.Builder(activity);
					builder.SetTitle(app.Localisation.GetStringWithKey("Information"));
					builder.SetMessage(app.Localisation.GetStringWithKey("LocationCannotBeEstablished"));
					builder.SetPositiveButton(app.Localisation.GetStringWithKey("OpenSettings"), (s, ea) =>
					{
						var mapIntent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
						activity.StartActivity(mapIntent);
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
		/// Disposes each cached descriptor before clearing the cache, clears the map and
		/// unsubscribes the three button handlers before calling the base method.
		/// </summary>
		public override void OnDestroy()
		{
			try
			{ 
				if (IconBitmapDescriptorCache != null)
				{
					IconBitmapDescriptorCache.ForEach(d =>
						{
							if (d.Value != null)
							{
	                            var objectWithDisposibleImage = d.Value;
	                            objectWithDisposibleImage.Dispose();
							}
						});

                    IconBitmapDescriptorCache.Clear();
				}
			}
			catch
			{
			}

			if (_map != null)
                _map.Clear();
            
            if (btnNavigate != null)
                btnNavigate.Click -= btnNavigate_Click;

            if (btnRelocateMe != null)
                btnRelocateMe.Click -= btnRelocateMe_Click;
            
            if (btnExpandMap != null)
				btnExpandMap.Click -= btnExpandMap_Click;
            
            GC.Collect();

			base.OnDestroy(); 
		}

        /// <summary>
        /// Scales the bitmap from its own density to the screen dpi, rounding to the nearest pixel,
        /// then divides by app.MapPinScaleFactor with integer division. Example: a 64 px image at
        /// 160 dpi on a 480 dpi screen with a factor of 2 gives (64 × 480 + 80) / 160 = 192, then
        /// 96 px.
        /// </summary>
        protected Bitmap AdjustImageByDensityDpi(Bitmap image, int mDpi)
        {
            int imageDensity = image.Density;
            int imageWidthAdjusted = (image.Width * mDpi + imageDensity / 2) / imageDensity / app.MapPinScaleFactor;
            int imageHeightAdjusted = (image.Height * mDpi + imageDensity / 2) / imageDensity / app.MapPinScaleFactor;
            Bitmap imageAdjusted = Bitmap.CreateScaledBitmap(image, imageWidthAdjusted, imageHeightAdjusted, true);
            imageAdjusted.Density = mDpi;

            return imageAdjusted;
        }

            
        /// <summary>
        /// Adapts the Java map-ready callback to a .NET event: OnMapReady stores the map, then
        /// raises MapReady with itself as the sender, so the handler can read Map.
        /// </summary>
        private class MyOnMapReady : Java.Lang.Object, IOnMapReadyCallback
        {
            public GoogleMap Map { get; private set; }
            public event EventHandler MapReady;

            public void OnMapReady(GoogleMap googleMap)
            {
                Map = googleMap;
                
                var handler = MapReady;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
        }

		/// <summary>
		/// Maps the Style.Icon URL to a PNG path under the personal folder. If the file exists, its
		/// path is returned. If not, a background task downloads and writes it and null is
		/// returned, so callers use a default icon until a later call finds the file. Without the
		/// tag the method returns null.
		/// </summary>
		static string GetMarkerIconFilePath(INode geoTag, float _displayDensity)
		{
			if (geoTag.Tags.ContainsKey("Style.Icon"))
			{
                var url = geoTag.Tags["Style.Icon"];

                var imgFilePath = BrowserViewHelper.GenerateCachedFilePath(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), url, ".png");

                var fileExists = new FileInfo(imgFilePath);

                if (fileExists.Exists)
                {
                    return imgFilePath;
                }
                else
                {
					try
					{
                        var t = new Task(() =>
                        {
                            WebClient client = new WebClient();
                            var data = client.DownloadData(url);
                            System.IO.File.WriteAllBytes(imgFilePath, data);
                        });

                        t.Start();
					}
					catch
					{
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Same scheme as GetMarkerIconFilePath, applied to the Style.Icon.Selected URL.
		/// </summary>
		static string GetMarkerSelectedIconFilePath(INode geoTag, float _displayDensity)
		{
			if (geoTag.Tags.ContainsKey("Style.Icon.Selected"))
			{
                var url = geoTag.Tags["Style.Icon.Selected"];

                var imgFilePath = BrowserViewHelper.GenerateCachedFilePath(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), url, ".png");

                var fileExists = new FileInfo(imgFilePath);

                if (fileExists.Exists)
                {
					return imgFilePath;
                }
                else
                {
					try
					{
						var t = new Task(() =>
						{
                            WebClient client = new WebClient();
                            var data = client.DownloadData(url);
                            System.IO.File.WriteAllBytes(imgFilePath, data);
						});

						t.Start();
					}
					catch
					{
					}
				}
			}

			return null;
		}
    }
}
