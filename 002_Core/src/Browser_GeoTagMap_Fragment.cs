/*
 * Shows a geotag node and its geotag children as markers on a Google map, either embedded in a
 * scrolling list behind a transparent touch overlay or full screen when hosted by MapActivity.
 * OnCreateView inflates the layout and finds the map fragment, OnResume asks for the map
 * asynchronously, and the ready callback runs ConfigureMap, which builds listGeoPointNodes and
 * listGeoPoints, draws markers and an optional path, and moves the camera. Each GeoPointV2 keeps
 * its drawn Marker, which the click handlers use to find the node behind a tapped marker. When a
 * region-change URI is tagged, zooming in past level 13 swaps the markers for nodes fetched for
 * the visible area, and zooming back out restores the first set. OnPause detaches the map handlers
 * and OnResume attaches them again.
 */
using Android.Content;
using Android.Content.PM;
using Android.Support.V4.Content;
using Android.Gms.Maps;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Webkit;
using Android.Widget;
using Android.Views;
using Android.OS;
using System;
using System.Collections.Generic;
using System.Linq;
using PlotTag;
using Core.GeoLocation;
using Android.App;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Locations;
using System.IO;
using GlobalLayoutListener = Core.CycleHireActivity.GlobalLayoutListener;

namespace Core
{
    /// <summary>
    /// Acts as the touch listener of the embedded overlay so it can decide whether the enclosing
    /// scroll view or the map gets a drag, and as the gesture listener of its own GestureDetector.
    /// </summary>
    public class Browser_GeoTagMap_Fragment : Browser_Base_Fragment, View.IOnTouchListener, GestureDetector.IOnGestureListener
    {
        public CoreApplication app;
        public Node.GeoTag nodeGeoTag;
        public ImageView imgView;
        public Button btnNavigate;
        public bool showUserLocation = false;
        private bool isFullScreen = false;
        public bool hideParentMarker = false;
        public bool excludeParentNode = false;
        private float parentWidthPx;
        /// <summary>
        /// Null until the GetMapAsync callback delivers the map, and every map call after that goes
        /// through this field.
        /// </summary>
        private GoogleMap _map;
        private SupportMapFragment _mapFragment;
        /// <summary>
        /// Position of the node this fragment was created for, used as the single-point camera
        /// target and as the info-window circle centre.
        /// </summary>
        private LatLng nodeLatLng;
        private string parentMarkerId;
        /// <summary>
        /// Nodes currently on the map. PopulateNodeAndGeoPointLists fills it index-for-index with
        /// listGeoPoints, while AddRegionChangedNodes may also put nodes of other types here.
        /// </summary>
        public List<INode> listGeoPointNodes;
        public List<GeoPointV2> listGeoPoints;
        public Browser_VerticalSpacer_Fragment spacer;
        private GestureDetector _gestureDetector;
        private Base_ActionBarActivity activity;
        public string nodeID;


        /// <summary>
        /// Stays empty unless the node carries the GeoTag.RegionChangeUri tag, and while it is
        /// empty the camera handler never fetches or restores markers.
        /// </summary>
        public string regionChangePartUri = string.Empty;
        public string regionChangeMessage = string.Empty;
        /// <summary>
        /// False until the first camera change has been seen, so the move made by the initial pan
        /// does not trigger a region fetch.
        /// </summary>
        public bool cameraHasChangedOnLoad = false;

		//Used for tracking the original set of markers for regionchange operations
		public List<INode> listInitialGeoPointNodes;
		public List<GeoPointV2> listInitialGeoPoints;

        /// <summary>
        /// Sets only fields. The map and the lists are built later, once the view exists and the
        /// map has been delivered.
        /// </summary>
        public new static Browser_GeoTagMap_Fragment newInstance(INode _node, string _tagName, float _parentWidthPx = 0, Browser_VerticalSpacer_Fragment _spacer = null)
        {
            var newFragment = new Browser_GeoTagMap_Fragment();
            newFragment.node = _node;
            newFragment.tagName = _tagName;
            newFragment.parentWidthPx = _parentWidthPx;
            newFragment.spacer = _spacer;
            return newFragment;
        }

        /// <summary>
        /// The host is kept as Base_ActionBarActivity because later code needs its application, its
        /// density and RunOnUiThread.
        /// </summary>
        public override void OnAttach(Activity _activity)
        {
            base.OnAttach(_activity);
            activity = (Base_ActionBarActivity)_activity;

            // Pull-to-refresh is switched off so vertical drags on the map are not taken as
            // refresh gestures. When the host is not an ABS_Browser_Activity the cast throws and
            // the catch leaves the host unchanged.
            try
            {
                var browserActivity = (ABS_Browser_Activity)_activity;
                browserActivity.refresher.Enabled = false;
                browserActivity.activitySwipeRefreshDisabled = true;
            }
            catch { }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
        {
            app = (CoreApplication)activity.Application;
            // Hosting by MapActivity selects the fullscreen layout, which has no click overlay and
            // no tap-to-expand behaviour.
            if (activity != null && activity.GetType() == typeof(MapActivity))
                isFullScreen = true;

            if (isFullScreen)
            {
                fragmentView = inflater.Inflate(Resource.Layout.Browser_Embedded_Map_Layout_Fullscreen, container, false);
            }
            else
            {
                fragmentView = inflater.Inflate(Resource.Layout.Browser_Generic_Base_NestedScrollSwipe_View, container, false);
            }

            // Runs before the node is read, so a restored node can take the place of one that was
            // set in newInstance.
            RestoreStateFromBundle(bundle, app);

            if (node != null)
            {
                nodeGeoTag = node as Node.GeoTag;
                nodeLatLng = new LatLng(nodeGeoTag.Lat, nodeGeoTag.Long);

                // Both region-change values are read only here, so UpdateContent with another node
                // keeps the first node's values.
                if (nodeGeoTag.Tags != null)
                {
                    if (nodeGeoTag.Tags.ContainsKey("GeoTag.RegionChangeUri"))
                    {
                        this.regionChangePartUri = nodeGeoTag.Tags["GeoTag.RegionChangeUri"];
                    }
                }

                if (nodeGeoTag.Tags != null)
                {
                    if (nodeGeoTag.Tags.ContainsKey("GeoTag.RegionChangeMessage"))
                    {
                        this.regionChangeMessage = nodeGeoTag.Tags["GeoTag.RegionChangeMessage"];
                    }
                }

                try
                {
                    // The map fragment must be found here because OnResume's SetUpMapIfNeeded
                    // calls GetMapAsync on it. Any exception in this block is swallowed and leaves
                    // the view partly set up.
                    InitMapFragment();
                    ConfigureNavigateButton();

                    // The node and tag name are attached to the root view, wrapped so a managed
                    // object can be stored in a Java view tag.
                    FragmentViewTag fragmentViewData = new FragmentViewTag(node, tagName);
                    fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(fragmentViewData);

                    if (!isFullScreen)
                    {
                        FrameLayout frameLayout = fragmentView.FindViewById(Resource.Id.Browser_Base_FrameLayout) as FrameLayout;

                        // A transparent layer added on top of the embedded map receives every
                        // touch first, so OnTouch can arbitrate between the map and the scrolling
                        // parent.
                        FrameLayout clickListenerLayout = new FrameLayout(Activity);
                        clickListenerLayout.SetBackgroundColor(Resources.GetColor(Resource.Color.core_clear_100_pc));
                        frameLayout.AddView(clickListenerLayout, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
                        clickListenerLayout.SetOnTouchListener(this);
                    }

                    // The spacer is given the map's height once layout has run.
                    if (spacer != null)
                        SetSpacerHeight();

                    _gestureDetector = new GestureDetector(this);
                }
                catch { }
            }

            return fragmentView;
        }

        /// <summary>
        /// Waits for the first global layout pass, because the fragment view's height is zero
        /// before that. It copies the height into the spacer's minimum height once and then
        /// unregisters itself.
        /// </summary>
        public void SetSpacerHeight()
        {
            int renderedHeight = 0;
            GlobalLayoutListener gll = null;
            gll = new GlobalLayoutListener(() => {
                renderedHeight = fragmentView.Height;
                spacer.View.SetMinimumHeight(renderedHeight);
                fragmentView.ViewTreeObserver.RemoveGlobalOnLayoutListener(gll);
            });
            fragmentView.ViewTreeObserver.AddOnGlobalLayoutListener(gll);
        }

        /// <summary>
        /// On the first resume the map is still being fetched and ConfigureMap adds the handlers.
        /// On later resumes they are added here after OnPause removed them, so no handler is
        /// attached twice.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            SetUpMapIfNeeded();
            if (_map != null)
                AddLocationAndClickHandlers();
        }

        /// <summary>
        /// Handlers are removed so that the next OnResume can add them again without duplicates.
        /// The location layer is switched off while the fragment is not visible.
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

                    _map.MarkerClick -= MapOnMarkerClick;
                    _map.InfoWindowClick -= HandleInfoWindowClick;
                    _map.MapClick -= MapClick;
                }
            }
            catch { }
        }

        /// <summary>
        /// Only the embedded map reacts to a tap: it opens MapActivity with this node's ID, and
        /// that activity shows the same node full screen.
        /// </summary>
        void MapClick(object sender, GoogleMap.MapClickEventArgs eventArgs)
        {
            if (!isFullScreen)
            {
                var intent = new Intent(activity, typeof(MapActivity));
                intent.PutExtra("nodeID", node.ID);

                // The scale-up animation needs API 16, so it starts from the fragment view's own
                // bounds (0,0 to width,height). Older devices get a plain start.
                if ((int)Build.VERSION.SdkInt >= 16)
                {
                    var view = fragmentView;
                    var options = ActivityOptions.MakeScaleUpAnimation(view, 0, 0, view.Width, view.Height);
                    activity.StartActivity(intent, options.ToBundle());
                }
                else
                {
                    activity.StartActivity(intent);
                }
            }
        }

        void MapLongClick(object sender, GoogleMap.MapLongClickEventArgs eventArgs)
        {
        }
		
		public bool OnTouch(View v, MotionEvent e)
		{
			_gestureDetector.OnTouchEvent(e);// Handle the event
			
			/*En iOS, the map is embedded in the detail view of the browser, whereas in Android the embedded map fragment is located within a list item. if we just pass the touch event to the map fragment 
			then the motion events get stolen by the listfragment so we are the map is almost unusable and dragging doesnt work. so to make it work, what we do is pass the touch event to the mapfragment but 
			tell its parent not to accept it, until the user taps the map, then the event will be consumed by the mapfragment instead of the listfragment, and we listen for motionup on the map and reset 
			the flag until the next tap
*/
			if (!isFullScreen)
			{
				// The drawer hosts the map too: there the map takes the touch itself.
				var parentListFragment = ParentFragment as CoreListFragment;
				// Without a CoreListFragment parent there is no scroll view to hold back, and
				// returning false leaves the event unconsumed for the map below the overlay.
				if (parentListFragment == null) return false;
				var scrollView = parentListFragment.scrollView;
				
				if(scrollView != null)
				{
					// Down and Move stop the scroll view from intercepting, so a drag stays with
					// the map. Up releases that lock. Each of these returns false so the event
					// still reaches the map under the overlay.
					switch (e.Action)
					{                       
						case MotionEventActions.Down:
							scrollView.RequestDisallowInterceptTouchEvent(true);
							return false;
						
						case MotionEventActions.Up:
							scrollView.RequestDisallowInterceptTouchEvent(false);
							return false;
						
						case MotionEventActions.Move:
							scrollView.RequestDisallowInterceptTouchEvent(true);
							return false;
						
						// Any other action, for example a cancel, is consumed by the overlay and
						// does not reach the map.
						default:
							return true;
					}
				}
			}
			
			// In full screen, or when the list has no scroll view, the event is passed to the
			// touched view itself and consumed.
			v.OnTouchEvent(e);
			return true;
		}
        /// <summary>
        /// Each gesture callback reports the gesture as not handled, so the detector fed in OnTouch
        /// never changes what OnTouch returns.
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
        /// The map fragment is looked up by ID among the child fragments, so the inflated layout
        /// must contain a SupportMapFragment with that ID.
        /// </summary>
        public void InitMapFragment()
        {
            _mapFragment = ChildFragmentManager.FindFragmentById(Resource.Id.map) as SupportMapFragment;

        }

        /// <summary>
        /// Sets the new height on both the frame layout and the map fragment's own view, then
        /// requests layout on the map view so it actually resizes. Here the map fragment is looked
        /// up by the tag "map", not by ID.
        /// </summary>
        public void SetMapViewHeight(int h)
        {
            FrameLayout frameLayout = fragmentView.FindViewById(Resource.Id.Browser_Base_FrameLayout) as FrameLayout;
            frameLayout.LayoutParameters.Height = h;
            frameLayout.Invalidate();

            //https://code.google.com/p/gmaps-api-issues/issues/detail?id=8651

            _mapFragment = ChildFragmentManager.FindFragmentByTag("map") as SupportMapFragment;
            ViewGroup.LayoutParams params2 = _mapFragment.View.LayoutParameters;
            params2.Height = h;
            _mapFragment.View.LayoutParameters = params2;
            _mapFragment.View.Invalidate();
            _mapFragment.View.RequestLayout();
        }

        /// <summary>
        /// Runs once per delivered map. It reads the style flags first because
        /// PopulateNodeAndGeoPointLists and GenerateGeoPoints depend on them, then draws the
        /// markers and path, moves the camera, and attaches the handlers.
        /// </summary>
        void ConfigureMap()
        {
            listGeoPointNodes = new List<INode>();
            listGeoPoints = new List<GeoPointV2>();

            // These flags are only ever set to true, so a later UpdateContent keeps whatever flags
            // the first node set.
            if (nodeGeoTag.Tags != null)
            {
                if (nodeGeoTag.Tags.ContainsKey("Style.GeoTag.HideParentPoint"))
                {
                    hideParentMarker = true;
                }
            }

            if (nodeGeoTag.Tags != null)
            {
                if (nodeGeoTag.Tags.ContainsKey("Style.Icon.Hide"))
                {
                    excludeParentNode = true;
                }
            }

            if (nodeGeoTag.Tags != null)
            {
                if (nodeGeoTag.Tags.ContainsKey("Style.GeoTag.ShowUserLocation"))
                {
                    showUserLocation = true;
                }
            }

            // The lists must be filled before AddMarkersToMap and ShowPath run, because both walk
            // listGeoPoints.
            PopulateNodeAndGeoPointLists(nodeGeoTag);

            AddMarkersToMap();
            ShowPath();

            // One node gives a fixed zoom on that node. Two or more are fitted into the view. With
            // no nodes, the multi-point pan returns without moving the camera.
            if (listGeoPointNodes.Count() == 1)
                PanMapOutForSinglePoint();
            else
                PanMapOutForMultiplePoints();

            // Every camera move passes through here. Region fetches and restores happen only after
            // the first move and only when a region-change URI is set.
            _map.CameraChange += (sender, e) =>
            {
                if (cameraHasChangedOnLoad)
                {
                    if (!string.IsNullOrEmpty(regionChangePartUri))
                    {
                        // Zoom 14 with a connection fetches nodes for the visible area. Zoom 13 or
                        // lower puts back the first set of markers. Zoom 14 while offline does
                        // nothing.
                        if (e.Position.Zoom > 13)
                        {
                            if (Utilities.DeviceIsConnected(activity) == Utilities.DeviceConnectionStatus.Connected)
                            {
                                HandleRegionChange(sender, e, regionChangePartUri);
                            }
                        }
                        else
                        {

                            // restore base set of pins
                            if (e.Position.Zoom <= 13)
                            {

                                // Restoring needs a non-empty snapshot, and the snapshot exists
                                // only when PopulateNodeAndGeoPointLists ran with a region-change
                                // URI set.
                                if (listInitialGeoPoints != null && listInitialGeoPointNodes != null)
                                {
                                    if (listInitialGeoPoints.Count > 0 && listInitialGeoPointNodes.Count > 0)
                                    {
                                        listGeoPoints.Clear();
                                        listGeoPoints.AddRange(listInitialGeoPoints);
                                        listGeoPointNodes.Clear();
                                        listGeoPointNodes.AddRange(listInitialGeoPointNodes);

                                        // Clear removes every marker and the path polyline too,
                                        // so both are drawn again under the same rules as at
                                        // first.
                                        _map.Clear();

                                        AddMarkersToMap();
                                        ShowPath();
                                    }
                                }
                            }
                        }
                    }
                }

                // Set after the checks, so the very first camera change (normally the initial pan)
                // is skipped.
                cameraHasChangedOnLoad = true;
            };

            AddLocationAndClickHandlers();
        }

        /// <summary>
        /// The try block swallows any failure, including a missing activity during the permission
        /// check, and leaves the handlers that were already attached.
        /// </summary>
        private void AddLocationAndClickHandlers()
        {
            try
            {
                if (_map != null)
                {
					_map.MarkerClick += MapOnMarkerClick;
                    _map.InfoWindowClick += HandleInfoWindowClick;

                    _map.MapClick += MapClick;

                    if (showUserLocation)
                    {
                        // Permission check for GA 6.0+.
                        var nativePermissionCheck = ContextCompat.CheckSelfPermission(Activity, Android.Manifest.Permission.AccessCoarseLocation);
                        var nativePermissionCheckFine = ContextCompat.CheckSelfPermission(Activity, Android.Manifest.Permission.AccessFineLocation);
                        // The blue location layer is turned on only when both coarse and fine
                        // location have been granted. Otherwise it stays off and no permission is
                        // requested.
                        if (nativePermissionCheck == Permission.Granted && nativePermissionCheckFine == Permission.Granted)
                        {
                            _map.MyLocationEnabled = true;
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Stays true while a GetMapAsync request is pending, so repeated resumes do not queue a
        /// second request and run ConfigureMap twice.
        /// </summary>
        private bool _gettingMap = false;
        /// <summary>
        /// Returns at once when the map is already held or on its way. Otherwise the map arrives in
        /// the MyOnMapReady callback, which stores it, configures it and clears the pending flag.
        /// </summary>
        void SetUpMapIfNeeded()
        {
            if (_map != null || _gettingMap)
                return;

            var myOmr = new MyOnMapReady();
            myOmr.MapReady += (sender, args) =>
            {
                var theMap = (MyOnMapReady)sender;
                _map = theMap.Map;
                ConfigureMap();
                _gettingMap = false;
            };
            // Try to obtain the map from the SupportMapFragment.
            _gettingMap = true;
            _mapFragment.GetMapAsync(myOmr);
        }

        /// <summary>
        /// Requests nodes around the camera target within half the visible width and replaces the
        /// current markers with them when they arrive.
        /// </summary>
        public void HandleRegionChange(object sender, GoogleMap.CameraChangeEventArgs e, string regionChangePartUri)
        {
            //generate a radius as a percentage of screen space

            LatLng latlng = new LatLng(e.Position.Target.Latitude, e.Position.Target.Longitude);

            VisibleRegion vr = _map.Projection.VisibleRegion;
            LatLngBounds bounds = vr.LatLngBounds;

            // The distance in km between the top-left and top-right visible corners is turned into
            // metres and halved. A visible width of 2 km gives a radius of 1000.
            var radius = (float)(this.DistanceFrom(vr.FarLeft.Latitude, vr.FarLeft.Longitude, vr.FarRight.Latitude, vr.FarRight.Longitude, 'K') * 1000) / 2.0f;

            // The success callback may run off the UI thread, so the toast is posted to the UI
            // thread. The node list goes to AddRegionChangedNodes, whose task is not awaited here.
            Communications.GetRegionChangedGeoTags(activity, regionChangePartUri, latlng.Latitude, latlng.Longitude, radius, (nodes) =>
            {
                if (!string.IsNullOrEmpty(regionChangeMessage))
                {
                    activity.RunOnUiThread(() =>
                    {
                        Toast.MakeText(activity, regionChangeMessage, ToastLength.Short).Show();
                    });
                }

                AddRegionChangedNodes(nodes);
            }, OnRegionChangedFailed);

        }

        /// <summary>
        /// Great-circle distance by the spherical law of cosines. It gets the central angle from
        /// the two points' latitudes and longitude difference, converts it to degrees, and scales
        /// it to the requested unit.
        /// </summary>
        public double DistanceFrom(double lat1, double lon1, double lat2, double lon2, char unit = 'K')
        {
            double rlat1 = System.Math.PI * lat1 / 180;
            double rlat2 = System.Math.PI * lat2 / 180;
            double theta = lon1 - lon2;
            double rtheta = System.Math.PI * theta / 180;
            double dist =
                System.Math.Sin(rlat1) * System.Math.Sin(rlat2) + System.Math.Cos(rlat1) *
                System.Math.Cos(rlat2) * System.Math.Cos(rtheta);
            dist = System.Math.Acos(dist);
            dist = dist * 180 / System.Math.PI;
            // One degree of arc is 60 nautical miles, and 1.1515 turns that into statute miles.
            // Two equator points one degree apart give 69.09 miles.
            dist = dist * 60 * 1.1515;

            // The same 69.09 miles become 111.19 for 'K' and 60.0 for 'N'. Any other character
            // returns miles.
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
        /// Runs on a worker thread. It treats the first returned node as the parent and drops it,
        /// replaces both lists with the remaining nodes, and posts marker creation and removal to
        /// the UI thread.
        /// </summary>
        public async System.Threading.Tasks.Task AddRegionChangedNodes(IEnumerable<INode> _nodes)
        {
            await System.Threading.Tasks.Task.Run(() =>
            {

                // A response of zero or one node changes nothing, so the current markers stay.
                if (_nodes.Count() > 1)
                {
                    List<INode> listNodesWithoutParent = _nodes.ToList();
                    listNodesWithoutParent.RemoveAt(0);

                    // A copy of the current points is taken before the list is cleared, because it
                    // is the only remaining handle on the markers that must be removed.
                    List<GeoPointV2> origListGeoPoints = new List<GeoPointV2>();
                    origListGeoPoints.AddRange(this.listGeoPoints);

                    this.listGeoPoints.Clear();
                    this.listGeoPointNodes.Clear();
                    this.listGeoPointNodes.AddRange(listNodesWithoutParent);

                    // The parent was dropped above, so the first point is not drawn with the hidden
                    // parent's transparent icon.
                    List<GeoPointV2> geoPoints = GenerateGeoPoints(false, listNodesWithoutParent.Where(n => n.Type == "Node.GeoTag").ToList());

                    this.listGeoPoints.AddRange(geoPoints);

                    
                    // geoPoint is declared inside the loop body, so each posted lambda draws its
                    // own point and not the last one.
                    for (int i = 0; i < geoPoints.Count; i++)
                    {
                        var geoPoint = geoPoints[i];
                        activity.RunOnUiThread(() =>
                        {
                            var marker = CreateMarker(geoPoint);
                        });
                    }

                    // Removal is posted after all the additions, so on the UI thread the new
                    // markers appear before the old ones go.
                    origListGeoPoints.ForEach((geoPoint) =>
                    {
                        RemoveMarker(geoPoint);
                    });
                }
            });
        }

        /// <summary>
        /// A point never drawn (for example one skipped by AddMarkersToMap) has no marker, and the
        /// null check makes removing it do nothing.
        /// </summary>
        private void RemoveMarker(GeoPointV2 geoPoint)
        {
            try
            {
                activity.RunOnUiThread(() =>
				                       {
					geoPoint.marker?.Remove();
				});
            }
            catch(System.Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Only logs. The markers and lists stay as they were before the request.
        /// </summary>
        public void OnRegionChangedFailed()
        {
            Console.WriteLine("failed");
        }
        /// <summary>
        /// Turns the Java map-ready callback into a C# event. It derives from Java.Lang.Object so
        /// it can be handed to GetMapAsync.
        /// </summary>
        private class MyOnMapReady : Java.Lang.Object, IOnMapReadyCallback
        {
            public event EventHandler MapReady;

            public GoogleMap Map { get; private set; }

            public void OnMapReady(GoogleMap googleMap)
            {
                Map = googleMap;
                if (MapReady != null)
                {
                    MapReady(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Rebuilds both lists from scratch. The parent comes first unless Style.Icon.Hide is set,
        /// followed by its geotag children in SortOrder order, with one point generated per node.
        /// </summary>
        public void PopulateNodeAndGeoPointLists(INode nodeGeoTag)
        {
            listGeoPointNodes.Clear();
            listGeoPoints.Clear();

            if (!excludeParentNode)
            {
                listGeoPointNodes.Add(nodeGeoTag);
            }

            // Only children of type Node.GeoTag are read from the NodeStore, so other child types
            // never become markers here.
            listGeoPointNodes.AddRange(((CoreApplication)activity.Application).NodeStore.Children(nodeGeoTag.ID, "Node.GeoTag").OrderBy(node => node.SortOrder).ToList());

            listGeoPoints.AddRange(GenerateGeoPoints(hideParentMarker, listGeoPointNodes));

            // The snapshot holds the same GeoPointV2 objects as the live list, so restoring it
            // redraws those points with fresh markers.
            if (!string.IsNullOrEmpty(regionChangePartUri))
            {
                listInitialGeoPointNodes = new List<INode>();
                listInitialGeoPoints = new List<GeoPointV2>();

                listInitialGeoPointNodes.AddRange (listGeoPointNodes);
                listInitialGeoPoints.AddRange(listGeoPoints);
            }

        }

        /// <summary>
        /// Builds one GeoPointV2 per node, in list order. The icon comes from a cached Style.Icon
        /// file scaled to the screen density when that file exists, otherwise from a default or
        /// transparent marker.
        /// </summary>
        public List<GeoPointV2> GenerateGeoPoints(bool hideParentMarker, List<INode> _listGeoPointNodes)
        {
            List<GeoPointV2> listGeoPoints = new List<GeoPointV2>();
            int i = 0;

            _listGeoPointNodes.ForEach(node =>
            {
                var geoTag = (Node.GeoTag)node;
                double lat = geoTag.Lat;
                double lng = geoTag.Long;

                BitmapDescriptor markerIcon;

                // Returns null when the node has no Style.Icon tag or the cached file is missing,
                // which falls through to the default icons below.
                string markerIconFilePath = GetMarkerIconFilePath(geoTag, activity.activityDensity);

                Bitmap image;

                var display = Activity.WindowManager.DefaultDisplay;
                var metrics = new Android.Util.DisplayMetrics();
                display.GetMetrics(metrics);
                var dpi = (int)metrics.DensityDpi;

                if (!string.IsNullOrEmpty (markerIconFilePath))
                {
                    Utilities.ConsoleLog(geoTag.SortOrder);
                    image = BitmapFactory.DecodeFile(markerIconFilePath);

                    // The decoded file is treated as a 160 dpi (mdpi) image, and
                    // AdjustImageByDensityDpi scales it up from that baseline.
                    image.Density = 160;

                    var img = AdjustImageByDensityDpi(image, dpi);

                    markerIcon = Android.Gms.Maps.Model.BitmapDescriptorFactory.FromBitmap(img);
                }
                else
                {
                    // The first node in the list gets hue 0 (red), or the transparent icon when
                    // the parent is hidden. Every later node gets hue 120 (green). When
                    // excludeParentNode removed the parent, the first child takes this first
                    // place.
                    if (i == 0)
                    {
                        if (hideParentMarker)
                        {
                            markerIcon = Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource (Resource.Mipmap.Icon_Transparent);
                        }
                        else
                        {
                            markerIcon = Android.Gms.Maps.Model.BitmapDescriptorFactory.DefaultMarker(0);
                        }
                    }
                    else
                    {
                        markerIcon = Android.Gms.Maps.Model.BitmapDescriptorFactory.DefaultMarker(120);
                    }
                }

                // The marker starts as null and is filled in by CreateMarker only if the point is
                // drawn.
                listGeoPoints.Add(new GeoPointV2(geoTag.ID, geoTag.Name, geoTag.Subtitle, geoTag.SortOrder, new LatLng(lat, lng), null, markerIcon));

                i++;
            });

            return listGeoPoints;
        }

        /// <summary>
        /// Draws the current listGeoPoints and decides which points to include from the
        /// Style.GeoTag.HidePathMarkers tag.
        /// </summary>
        public void AddMarkersToMap()
        {
            bool showPathMarkers = false;

            // showPathMarkers ends up true when the tag is absent, and then every point is drawn.
            // When the tag is present, only points with sortOrder 0 are drawn. When there are no
            // tags at all, the flag stays false.
            if (nodeGeoTag.Tags != null)
                if (!nodeGeoTag.Tags.ContainsKey("Style.GeoTag.HidePathMarkers"))
                    showPathMarkers = true;

            for (int i = 0; i < listGeoPoints.Count; i++)
            {
                var geoPoint = listGeoPoints[i];

                if (!showPathMarkers)
                {
                    if (geoPoint.sortOrder == 0)
                        CreateMarker(geoPoint);
                }
                else
                {
                    CreateMarker(geoPoint);
                }
            }
        }

        /// <summary>
        /// Adds one marker to the map and stores it on the point, which lets clicks and removals
        /// find it again later. Must run on the UI thread because it calls the map.
        /// </summary>
        public Marker CreateMarker(GeoPointV2 geoPoint)
        {
            var mOptions = new MarkerOptions()
              .SetTitle(geoPoint.title)
              .SetSnippet(geoPoint.snippet)
              .SetPosition(geoPoint.position)
              .InvokeIcon(geoPoint.icon);

            var marker = _map.AddMarker(mOptions);

            try
            {
                float offset;

                if (nodeGeoTag.Tags != null)
                {
                    if (nodeGeoTag.Tags.ContainsKey("Style.Icon.VerticalOffset"))
                    {
                        offset = float.Parse(nodeGeoTag.Tags["Style.Icon.VerticalOffset"], System.Globalization.CultureInfo.InvariantCulture);

                        // The vertical anchor is 0.5 × offset + 0.5. Offset 1 gives 1.0, so the
                        // icon's bottom edge sits on the point. Offset −1 gives 0.0, its top edge.
                        // Offset 0 gives the centre. Without the tag, or with a value that does
                        // not parse, the marker keeps its default anchor.
                        if (offset == 0f)
                        {
                            marker.SetAnchor(0.5f, 0.5f);
                        }
                        else
                        {
                            var v = (0.5f * offset) + 0.5f;
                            marker.SetAnchor(0.5f, v);
                        }
                    }

                }
            }
            catch { }

            geoPoint.marker = marker;
            return marker;
        }

        /// <summary>
        /// Draws a 10-pixel polyline only when Style.GeoTag.ShowPath is present. It is gray unless
        /// Style.GeoTag.PathColor gives a hex colour.
        /// </summary>
        public void ShowPath()
        {
            if (nodeGeoTag.Tags != null)
            {
                if (nodeGeoTag.Tags.ContainsKey("Style.GeoTag.ShowPath"))
                {
                    var color = Android.Graphics.Color.Gray;

                    if (nodeGeoTag.Tags.ContainsKey("Style.GeoTag.PathColor"))
                    {
                        color = Utilities.GetColorFromHexString(nodeGeoTag.Tags["Style.GeoTag.PathColor"]);
                    }

                    var options = new PolylineOptions().Visible(true).InvokeColor((int)color).InvokeWidth(10f);

                    foreach (var geoPoint in listGeoPoints)
                    {
                        // Only points with a nonzero sortOrder form the line, joined in list
                        // order, which follows SortOrder for stored children.
                        if (geoPoint.sortOrder != 0)
                        {
                            options.Add(geoPoint.position);
                        }
                    }

                    var polyline = _map.AddPolyline(options);
                }
            }
        }

        /// <summary>
        /// The camera move waits for the map view's next layout pass and unregisters its listener,
        /// so it runs once.
        /// </summary>
        public void PanMapOutForSinglePoint()
        {
            View mapView = ChildFragmentManager.FindFragmentById(Resource.Id.map).View;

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

                    // Targets the fragment's own node at zoom 15, whichever node the single point
                    // belongs to.
                    CameraPosition cameraPosition = new CameraPosition.Builder()
                        .Target(nodeLatLng)
                        .Zoom(15)
                        .Build();

                    var r = CameraUpdateFactory.NewCameraPosition(cameraPosition);
                    _map.MoveCamera(r);

                });
                mapView.ViewTreeObserver.AddOnGlobalLayoutListener(gll);
            }
        }

        /// <summary>
        /// Fits every point into the view with 50 pixels of padding. It runs after layout because a
        /// bounds update needs the map view's size, and it does nothing for fewer than two points.
        /// </summary>
        public void PanMapOutForMultiplePoints()
        {
            int listGeoPointsCount = listGeoPoints.Count();

            if (listGeoPointsCount > 1)
            {
                View mapView = ChildFragmentManager.FindFragmentById(Resource.Id.map).View;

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
                        var cu = CameraUpdateFactory.NewLatLngBounds(bounds.Build(), 50);
                        _map.MoveCamera(cu);

                    });
                    mapView.ViewTreeObserver.AddOnGlobalLayoutListener(gll);
                }
            }
        }

        /// <summary>
        /// Marking the event handled stops the map's default response, so this code toggles the
        /// info window itself.
        /// </summary>
        private void MapOnMarkerClick(object sender, GoogleMap.MarkerClickEventArgs markerClickEventArgs)
        {
            // The tapped marker is matched to its point by marker ID. If that point is the parent
            // while the parent marker is hidden, the tap is ignored.
            markerClickEventArgs.Handled = true;
            var marker = markerClickEventArgs.Marker;

            // A tap on the hidden parent point does nothing.
            if (hideParentMarker && nodeGeoTag.ID == listGeoPoints.FirstOrDefault(g => g.marker != null && g.marker.Id == marker.Id)?.nodeID)
            {

            }
            else
            {
                if (!marker.IsInfoWindowShown)
                {
                    marker.ShowInfoWindow();
                }
                else
                {
                    marker.HideInfoWindow();
                }
            }
        }

        /// <summary>
        /// Finds the node behind the tapped marker by matching marker IDs in listGeoPoints, then
        /// opens it unless it is the fragment's own node.
        /// </summary>
        private void HandleInfoWindowClick(object sender, GoogleMap.InfoWindowClickEventArgs infoWindowClickEventArgs)
        {
            var circleOptions = new CircleOptions();
            circleOptions.InvokeCenter(nodeLatLng);
            circleOptions.InvokeRadius(100);

            Marker markerClicked = infoWindowClickEventArgs.Marker;

            string nodeID = string.Empty;

            if (listGeoPoints.Count > 0)
            {
                nodeID = listGeoPoints.Where(g => g.marker != null).Where(g => markerClicked.Id.Equals(g.marker.Id)).FirstOrDefault().nodeID;
            }

            if (nodeID != nodeGeoTag.ID)
            {
                NavigateToNode(nodeID);
            }
        }

        /// <summary>
        /// Opens a node shown on the map. A node with children opens its first child when that
        /// child is a Link, and opens the node itself otherwise. A childless node opens the first
        /// Link in listGeoPointNodes whose parent is that node. Any exception is swallowed.
        /// </summary>
        public void NavigateToNode(string _nodeID)
        {
            try
            {
                if (listGeoPointNodes != null)
                {
                    int numberOfChildren = 0;

                    // Find node within list
                    INode nodeToGoTo = listGeoPointNodes.ToList().Where(n => n.ID == _nodeID).FirstOrDefault();

                    if (nodeToGoTo != null)
                        numberOfChildren = app.NodeStore.Children(nodeToGoTo.ID).ToList().Count;

                    // The children are read twice: once to count them and once to take the first.
                    if (numberOfChildren > 0)
                    {
                        INode nodeToAttemptToOpen = app.NodeStore.Children(nodeToGoTo.ID).FirstOrDefault();

                        if (nodeToAttemptToOpen is Node.Link)
                            NavigationProcessor.StartNavigationIntent(nodeToAttemptToOpen, activity);
                        else
                            NavigationProcessor.StartNavigationIntent(nodeToGoTo, activity);
                    }
                    else
                    {
                        INode linkChildNodeToGoTo = listGeoPointNodes.Where(childNode => childNode.ParentID == nodeToGoTo.ID && childNode is Node.Link).FirstOrDefault();

                        if (linkChildNodeToGoTo != null)
                            NavigationProcessor.StartNavigationIntent(linkChildNodeToGoTo, activity);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// The button opens driving directions from the last known location to this node. Without a
        /// known location, a dialog offers the location settings.
        /// </summary>
        public void ConfigureNavigateButton()
        {
            btnNavigate = fragmentView.FindViewById(Resource.Id.Browser_Base_GeoTag_NavigateButton) as Button;

            btnNavigate.Click += (sender, e) =>
            {
                try
                {
                    Android.Locations.Location location = GeoLocationListener.GetLastKnownLocation();

                    if (location != null)
                    {
                        // Invariant culture keeps the decimal separator a period in the
                        // coordinates, whatever the device locale.
                        string link = string.Format(System.Globalization.CultureInfo.InvariantCulture, "http://maps.google.com/maps?saddr={0},{1}&daddr={2},{3}", location.Latitude, location.Longitude, nodeGeoTag.Lat, nodeGeoTag.Long);
                        Intent i = new Intent(Intent.ActionView, Android.Net.Uri.Parse(link));
                        activity.StartActivity(i);
                    }
                    else
                    {
                        // Title, message and button labels come from app.Localisation by key.
                        Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(activity);
                        alert.SetTitle(app.Localisation.GetStringWithKey("Information"));
                        alert.SetMessage(app.Localisation.GetStringWithKey("LocationCannotBeEstablished"));
                        alert.SetPositiveButton(app.Localisation.GetStringWithKey("OpenSettings"), (s, ea) =>
                        {
                            Intent i = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
                            activity.StartActivity(i);
                            ((Android.App.AlertDialog)s).Dismiss();
                        });
                        alert.SetNegativeButton(app.Localisation.GetStringWithKey("Cancel"), (s, ea) =>
                        {
                            ((Android.App.AlertDialog)s).Dismiss();
                        });
                        alert.Show();
                    }
                }
                catch { }
            };
        }

        /// <summary>
        /// Swaps in a new node and redraws on the UI thread. It keeps the style flags and
        /// region-change values read for the first node.
        /// </summary>
        public override void UpdateContent(INode _node)
        {
            try
            {
                node = _node;
                nodeGeoTag = _node as Node.GeoTag;

                FragmentViewTag fragmentViewData = new FragmentViewTag(node, tagName);
                fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(fragmentViewData);

                // The map is cleared before the lists are rebuilt. Only the multi-point pan is
                // applied, so with one point the camera stays where it was.
                activity.RunOnUiThread(() =>
                {
                    _map.Clear();
                    PopulateNodeAndGeoPointLists(nodeGeoTag);
                    AddMarkersToMap();
                    ShowPath();
                    PanMapOutForMultiplePoints();
                });
            }
            catch { }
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

        public override void OnDestroy()
        {
            System.GC.Collect();
            base.OnDestroy();
        }

        /// <summary>
        /// Scales an image from its own density to the screen dpi and then divides by
        /// app.MapPinScaleFactor, rounding to nearest before the division. A 48 px image at density
        /// 160 on a 480 dpi screen with factor 2 gives (48 × 480 + 80) / 160 = 144, then 72 px.
        /// </summary>
        protected Bitmap AdjustImageByDensityDpi(Bitmap image, int mDpi)
        {
            var imageDensity = image.Density;

            // dps = (pixels * 160 / dpi) / scaleValue
            int width = ((image.Width * mDpi) + (imageDensity / 2)) / imageDensity / app.MapPinScaleFactor;
            int height = ((image.Height * mDpi) + (imageDensity / 2)) / imageDensity / app.MapPinScaleFactor;

            var result = Bitmap.CreateScaledBitmap(image, width, height, true);
            result.Density = mDpi;

            return result;
        }

        /// <summary>
        /// Looks up the PNG that BrowserViewHelper caches for the Style.Icon value under the local
        /// application data folder, and returns its path only when the file exists. The density
        /// argument is not used.
        /// </summary>
        private static string GetMarkerIconFilePath(INode geoTag, float _displayDensity)
        {
            if (geoTag.Tags.ContainsKey("Style.Icon"))
            {
                var item = geoTag.Tags["Style.Icon"];
                var imagePath = BrowserViewHelper.GenerateCachedFilePath(
                    System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), item, ".png");

                FileInfo f = new FileInfo(imagePath);
                if (f.Exists)

                    return imagePath;
                else
                    return null;
            }
            else
                return null;
        }
    }
}
