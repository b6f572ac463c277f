using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

using Android;
using Android.OS;
using Android.App;
using Android.Widget;
using Android.Content;
using Android.Content.PM;
using Android.Util;
using Android.Graphics;
using Android.Provider;
using Android.Views;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Support.V7.App;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V4.App;
using Android.Telephony;
using Android.Support.V4.Content;


using Core.Fragments;

using static Android.Widget.AbsListView;
using static Android.Graphics.Bitmap;
using static Android.Support.V7.Widget.SearchView;
using static Android.Support.Design.Widget.BottomSheetBehavior;
using static Android.Support.V7.Widget.DividerItemDecoration;
using static Android.Support.V4.Widget.DrawerLayout;

using FragmentTransaction = Android.Support.V4.App.FragmentTransaction;


namespace Core
{
	[Activity(Label = "LCHS", ScreenOrientation = ScreenOrientation.Portrait)]
	public class CycleHireActivity : Core.Base_ActionBarActivity, ICoreActivity, View.IOnClickListener
	{
		CoreApplication app;

		public FrameLayout mainLayout;
		public SliderLayout sliderLayout = null;
		public ContextViewLayout contextViewLayout = null;
		public RelativeLayout sliderBackContent;
		public RelativeLayout sliderFrontContent;
		public double sliderMinHeight = 0.2;
		public double sliderMaxHeight = 0.8;

		public LinearLayout layoutPintToTop = null;

		public CycleHireMapFragment mapFragment = null;

		public Android.Support.V7.Widget.Toolbar toolbar;
		public TextView toolbarTitle;
		public DrawerLayout drawerLayout;
		public TabLayout tabLayout;
		public ViewPager viewPager;
		public PagerAdapter_v2 adapter;

		public Android.Support.V7.Widget.SearchView searchView;
		public MyActionBarDrawerToggle drawerToggle;

		public string StylePageDrawerSide = "left";
		public ListFragment_v2 contextViewListFragment = null;
		IMenuItem refreshMenuItem = null;
		public bool addedAutoCompleteTextBox = false;

		public ScrollView drawerScrollView;

		public string ActivityBrowserID = null;

		public int sliderVerticalRange = 0;

		bool activityIsActive = false;

		public List<TabNodeGroup> listTabNodeGroups;
		public IEnumerable<INode> listContextItems;
		public List<INode> listNodesToPinToTop;
		public INode geoTagNode;
		public INode StylePageDrawerNode = null;

		public string toolbarBackgroundColour;

		private IDictionary<string, Bitmap> _dictBitmapCache = new Dictionary<string, Bitmap>();

		private bool _activityCreated = false;


		/// <summary>
		/// Used to save the state of the activity in order to know what tab should be shown in the drawer
		/// </summary>
		/// <param name="savedInstanceState"></param>
		protected override void OnSaveInstanceState(Bundle savedInstanceState)
		{
			base.OnSaveInstanceState(savedInstanceState);

			//http://stackoverflow.com/questions/2141920/how-to-store-custom-objects-in-androids-bundle
			savedInstanceState.PutString("nodeID", Intent.GetStringExtra("NodeID"));

			//Creates a separate fragment (Has no view), that is permenately retained and contains data that needed to be restored by the activity in case
			//it was destroyed for example when changing the orientation
			//This is a solution and not the solution to this problem.
			//The "Best practice" manner would be to have a presenter that would retain the state of the activity so that when the
			//OS destroyed the activity we can get the presenter to restore the activity in whatever way we want
			//The alternative 100% working solution is to block the orientation change by adding this to the manifest
			//android:configChanges="orientation"
			//and the android:screenOrientation="portrait"
			//The reason why this is not 100% working was because in the onActivityresult it failed to reload the activity 
			//because the system destroyed it before it could reload
			//http://stackoverflow.com/questions/2900390/currentactivity-can-be-destroyed-before-activity-getresult-is-running - 1 Refrence
			//http://stackoverflow.com/questions/12087219/android-fragments-and-setretaininstanceretaininstancetrue - 2 Refrence (Simple explanation about fragments)
			SavedInstanceFragment.GetInstance(FragmentManager).Pushdata((Bundle)savedInstanceState.Clone());

			// The bundle is cleared after its copy is handed to SavedInstanceFragment, so the
			// state travels through the retained fragment rather than the system bundle; OnCreate
			// and OnRestoreInstanceState pop it back from there.
			savedInstanceState.Clear();
		}

		/// <summary>
		/// Used to restore the state of the activity in order to know what tab should be shown in the drawer
		/// </summary>
		/// <param name="savedInstanceState"></param>
		protected override void OnRestoreInstanceState(Bundle savedInstanceState)
		{
			// The saved copy is popped from the retained fragment instead of using the supplied
			// bundle, which was emptied in OnSaveInstanceState.
			base.OnRestoreInstanceState(SavedInstanceFragment.GetInstance(FragmentManager).PopData());
		}


		protected override void OnCreate(Bundle savedInstanceState)
		{
			// The base call gets the state popped from the retained fragment, not the supplied
			// bundle, because OnSaveInstanceState clears that bundle.
			base.OnCreate(SavedInstanceFragment.GetInstance(FragmentManager).PopData());

			app = (CoreApplication)Application;
			try
			{
				// A non-null bundle means the system is recreating this activity, so it finishes
				// itself and starts a fresh root instance on the brand content node; the pending
				// transition is set to 0,0 before and after so the swap shows no animation.
				if (savedInstanceState != null)
				{
					RunOnUiThread(() =>
					{
						Finish();
						OverridePendingTransition(0, 0);
						var intent = new Intent();
						intent.SetClass(this, typeof(CycleHireActivity));
						intent.PutExtra("IsRoot", true);
						intent.PutExtra("NodeID", app.BrandContent);
						StartActivity(intent);
						OverridePendingTransition(0, 0);
					});
				}
			}
			catch { }

			try
			{
				app.CurrentActivity = this;

				SetContentView(Resource.Layout.coreactivitylistwithnavbar);

				InstantiateDataObjects(Intent.GetStringExtra("NodeID"));

				GetMetrics();

				// The root node ID keys this activity in app.ActivityBrowserIDs, and OnDestroy
				// removes that same ID, so it must be set before the tracking lists are touched.
				ActivityBrowserID = nodeRoot.ID; //This ID is used to delete all remaining activites that are created by a DISTINCT URI when back button is pressed so we dont have a back stack from hell

				if (!app.ActivityBrowserIDs.Contains(ActivityBrowserID))
				{
					app.ActivityBrowserIDs.Add(ActivityBrowserID);
				}

				// Only the first creation of this instance is added to ActivityReferenceTracker;
				// the flag below is set right after, so a later pass through OnCreate does not add
				// it twice.
				if (!activityCreated)
				{
					//This list is used so that when can execute the onDestroy code that closes the current activity.
					//Problem is that we use ClearTop to refresh the data with fresh objects and therefore we can call
					//OnDestroy at any time which can close all the references out from under the app.
					//We only add the first instance of the activity on the backstack to this reference tracker.
					app.ActivityReferenceTracker.Add(this);
				}

				//Set this here because we need it to control OnDestroy method
				//We dont want OnDestroy to be called on activities created by the same URI 
				//as this will cause a back stack from hell
				activityCreated = true;

				// IsRoot must be present in the intent extras; the cast throws if it is missing,
				// and the catch at the end of OnCreate only shows a toast.
				activityIsRoot = (bool)this.Intent.Extras.Get("IsRoot");

				mainLayout = (FrameLayout)FindViewById(Resource.Id.frmMainLayout);

				toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
				toolbarTitle = FindViewById<TextView>(Resource.Id.lblToolbarTitle);

				SetSupportActionBar(toolbar);
				SupportActionBar.SetDisplayShowTitleEnabled(true);

				if (!activityIsRoot)
				{
					//Used to override the back arrow onClick function. Simply show the back arrow without the
					//drawer able to be opened
					SupportActionBar.SetDisplayHomeAsUpEnabled(true);
				}


				SupportActionBar.SetHomeButtonEnabled(true);


				// This sets StylePageDrawerNode as a side effect; its return value is always null
				// and is not used. It must run before the drawer setup below, which branches on
				// that field.
				SetStylePageDrawerNode(nodeRoot, listChildren);

				drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);

				//Dynmaically add the list frag to the drawer layouts to display the Style.Page.Drawer container and its children
				//This was set up as a tabs nav to the side but can be changed to anything really
				//By setting a tag in config like Style.Page.Drawer = "left" or "right"
				//Ammended to be able to display many node trees
				if (StylePageDrawerNode != null)
				{
					//ActionBarDrawerToggle provides the hamburger icon and controls that can spin open the drawer layout
					//Attaches the toolbar  

					drawerToggle = new MyActionBarDrawerToggle(this, drawerLayout, toolbar, Resource.String.open_drawer, Resource.String.close_drawer);

					//Cant catch an onclick event - so attach it to the client interface for mouse/button up event handling..
					drawerToggle.DrawerClosed += (object a, ActionBarDrawerEventArgs b) =>
					{
						//Close the drawer
						SupportInvalidateOptionsMenu();
					};
					// The drawer opening pauses the slider; sliderLayout is only created for map
					// listing roots, so other root types skip the pause.
					drawerToggle.DrawerOpened += (object a, ActionBarDrawerEventArgs b) =>
					{

						////Problem is that this is run constantly as its an event and it wont let us overwrite the base from here, 
						////so a repetitive event holds up the togglestate from opening again from user action until fired event had completed
						////Pause the slider when the drawer is open
						if (sliderLayout != null)
							sliderLayout.Paused = true;
						//Open the drawer
						SupportInvalidateOptionsMenu();

						ProcessAnalyticsNode(StylePageDrawerNode);
					};

					//Attach the listener and flags the toggle to catch user click events on the hamburger icon to spin
					//Interface level - not button level
					drawerLayout.SetDrawerListener(drawerToggle);

					////THESE are the tab fragments we add as our header to the ListFragment_v2 which is for some reason stuffed into the Drawer_Layout Xml view
					LinearLayout drawerLayoutParent = FindViewById<LinearLayout>(Resource.Id.drawer_layout_parent);
					drawerScrollView = new ScrollView(this);
					// The fixed ID 3 is what the drawer list fragment transaction targets, so it
					// must be set before the fragment is added.
					drawerScrollView.Id = 3;
					LinearLayout.LayoutParams drawerScrollViewParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
					drawerScrollView.LayoutParameters = drawerScrollViewParams;
					drawerLayoutParent.AddView(drawerScrollView);

					if (StylePageDrawerNode.HasTags() && StylePageDrawerNode.Tags.ContainsKey("Style.Body.BackgroundColor"))
						drawerScrollView.SetBackgroundColor(Color.ParseColor(StylePageDrawerNode.Tags["Style.Body.BackgroundColor"]));
					List<INode> listCycleHireMenu = app.NodeStore.Children(StylePageDrawerNode.ID).ToList();
					FragmentTransaction transactionDrawerCycleHire = this.SupportFragmentManager.BeginTransaction();
					ListFragment_v2 newfragment_cyclehire = new ListFragment_v2(StylePageDrawerNode.ID, listCycleHireMenu, false, false, "", true, true, false);
					transactionDrawerCycleHire.Add(drawerScrollView.Id, newfragment_cyclehire, "drawerCycleHireListFragment");
					transactionDrawerCycleHire.Commit();
					// Fragments are recorded by tag in dictActivityTabListFragments so
					// RefreshLists can find them by the same keys later.
					dictActivityTabListFragments["drawerCycleHireListFragment"] = newfragment_cyclehire;
				}
				else
				{
					// Without a drawer node the drawer is locked so it cannot be swiped open with
					// nothing inside.
					drawerLayout.SetDrawerLockMode(LockModeLocked);
				}



				// Only map listing roots get the slider, context view, map and tabs; every other
				// root shows a plain scrolling list. Later code such as CloseSlider and
				// ResetContextView uses these views without null checks.
				if (nodeRoot is Node.Container.MapListingNavigator)
				{
					LayoutInflater inflater = (LayoutInflater)GetSystemService(Context.LayoutInflaterService);
					sliderLayout = inflater.Inflate(Resource.Layout.component_containers_slider, null) as SliderLayout;
					mainLayout.AddView(sliderLayout);
					sliderBackContent = (RelativeLayout)FindViewById(Resource.Id.sliderBackContent);
					sliderFrontContent = (RelativeLayout)FindViewById(Resource.Id.sliderFrontContent);
					//Anchor all the children to the slider witht he callback to me to init the map and details contetn layouts
					sliderLayout.Init(sliderFrontContent, false, activityHeightPx, sliderMinHeight, sliderMaxHeight, this);


					contextViewLayout = inflater.Inflate(Resource.Layout.containers_contextformview, null) as ContextViewLayout;
					mainLayout.AddView(contextViewLayout);
					LinearLayout contextLayoutParent = (LinearLayout)FindViewById(Resource.Id.context_layout_parent);
					contextViewLayout.Init(contextLayoutParent, this);

					// The map fragment is added only if the root has a direct GeoTag child, so
					// mapFragment can stay null.
					if (geoTagNode != null)
						AddMapFragment();

					if (listTabNodeGroups != null)
					{
						//Add the tab layouts top to the slider for the tabs and the viewpager with an adapter containing a list frag per page
						tabLayout = (TabLayout)FindViewById(Resource.Id.sliderTabLayout);
						// One tab per TabNodeGroup; the custom views set below index
						// listTabNodeGroups by tab position, so both lists must stay the same
						// length and order.
						listTabNodeGroups.ForEach(item =>
						{
							tabLayout.AddTab(tabLayout.NewTab());
						});
						tabLayout.TabGravity = TabLayout.GravityFill;


						//Config
						tabLayout.SetSelectedTabIndicatorColor((int)Color.ParseColor("#EF0000"));

						viewPager = FindViewById<Android.Support.V4.View.ViewPager>(Resource.Id.viewpager);
						adapter = new PagerAdapter_v2(this.SupportFragmentManager, listTabNodeGroups, this);
						viewPager.Adapter = adapter;
						//Set how many pages each side of this visible one should still have active
						//Recreate all the fragments, because they are stored in a tracking directiory that i just tag onto so that i have
						//a ref to the fragment to refresh when ii need to
						viewPager.OffscreenPageLimit = 2;

						// Paging is synced both ways: the pager moves the tab indicator, and
						// choosing a tab moves the pager and opens the slider.
						viewPager.AddOnPageChangeListener(new TabLayout.TabLayoutOnPageChangeListener(tabLayout));
						tabLayout.SetOnTabSelectedListener(new OnTabSelectedListener(viewPager, sliderLayout));

						//Trying to remove the center loc of the tab header layout
						for (int i = 0; i < tabLayout.TabCount; i++)
						{
							TabLayout.Tab tab = tabLayout.GetTabAt(i);
							tab.SetCustomView(adapter.GetTabView(i, listTabNodeGroups[i]));
						}
					}
				}
				else
				{
					////Create a scollview for the listfragment attached to this layout
					ScrollView parentscrollview = new ScrollView(this);
					mainLayout.AddView(parentscrollview);
					// IDs 99 and 98 are fixed values; 98 is the container the single list fragment
					// is added to.
					parentscrollview.Id = 99;

					////Create a linearlayout for the listfragment attached to this layout
					LinearLayout linearlayout = new LinearLayout(this);
					linearlayout.Orientation = Orientation.Vertical;
					linearlayout.Id = 98;
					parentscrollview.AddView(linearlayout);

					////THESE are the tab fragments we add as our content
					FragmentTransaction transaction_cyclehire = this.SupportFragmentManager.BeginTransaction();
					ListFragment_v2 newfragment_cyclehire = new ListFragment_v2(nodeRoot.ID, listChildren.ToList(), false, false, "", true, false, false);
					transaction_cyclehire.Add(98, newfragment_cyclehire, "singleCycleHireListFragment");
					transaction_cyclehire.Commit();
					dictActivityTabListFragments["singleCycleHireListFragment"] = newfragment_cyclehire;
				}

				//This is still used to pin a cell to the top
				layoutPintToTop = new LinearLayout(this);
				LinearLayout.LayoutParams layoutPintToTopParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
				this.layoutPintToTop.LayoutParameters = layoutPintToTopParams;
				// ID 22 is the container for the pinned list fragment, which RefreshLists expects
				// to find under the key pinToTopCycleHireListFragment.
				this.layoutPintToTop.Id = 22;
				mainLayout.AddView(layoutPintToTop);

				FragmentTransaction transaction_cyclehireRoot = this.SupportFragmentManager.BeginTransaction();
				ListFragment_v2 newfragment_cyclehireRoot = new ListFragment_v2(nodeRoot.ID, listNodesToPinToTop, true, false, string.Empty, false, false, false);
				transaction_cyclehireRoot.Add(layoutPintToTop.Id, newfragment_cyclehireRoot, "pinToTopCycleHireListFragment");
				transaction_cyclehireRoot.Commit();
				dictActivityTabListFragments["pinToTopCycleHireListFragment"] = newfragment_cyclehireRoot;


				// The action bar title is blanked so only the custom toolbar TextView shows the
				// node name.
				SupportActionBar.Title = string.Empty;
				toolbarTitle.Text = nodeRoot.Name;

				toolbarTitle.Visibility = ViewStates.Visible;
				toolbarTitle.SetTextSize(ComplexUnitType.Sp, 20);
				toolbarTitle.SetTextColor(Color.ParseColor("#FFFFFF"));

				if (nodeRoot.HasTags())
				{
					if (nodeRoot.Tags.ContainsKey("Style.Header.FontName"))
					{
						try
						{
							// The font tag holds a name without its extension, so ".ttf" is
							// appended; any failure keeps the default typeface.
							Typeface newtypeface = app.GetTypeFace(this, nodeRoot.Tags["Style.Header.FontName"] + ".ttf");
							if (newtypeface != null)
								toolbarTitle.SetTypeface(newtypeface, TypefaceStyle.Normal);
						}
						catch { }
					}

					if (nodeRoot.Tags.ContainsKey("Style.Header.BackgroundColor"))
					{
						toolbarBackgroundColour = nodeRoot.Tags["Style.Header.BackgroundColor"];
						toolbar.SetBackgroundColor(Color.ParseColor(toolbarBackgroundColour));
					}
				}

				ProcessAnalyticsNode(nodeRoot);

				if (activityIsRoot)
				{
					//Ask the user if they would like to rate this App (If enabled)
					bool showAppRatingDialog = DisplayRatingDialogue();

					//App rating dialogue
					if (showAppRatingDialog)
						OpenRatingDialogue();
				}
			}
			catch (Exception e)
			{
				//Catch any crash here - possibly an orientation change
				ShowToast(e.ToString());
			}
		}

		public void AddMapFragment()
		{
			//Map intercation to map marker sliding out contentview and selecting the marker
			//If the re sliding map marker view then we have to retouch down on the map to set the center marker again
			//Problem was that mapmarkers were sliding in behind the appbar (Off view))          
			FragmentTransaction mapFragmentTransaction = this.SupportFragmentManager.BeginTransaction();
			// The map gets the screen height so it can keep markers clear of the slider and app
			// bar.
			mapFragment = CycleHireMapFragment.newInstance(geoTagNode, "mapfragment", activityHeightPx);
			mapFragmentTransaction.Add(Resource.Id.sliderBackContent, mapFragment);
			mapFragmentTransaction.Commit();
		}

		public void SelectMapMarker(Node.GeoTag nodeGeoTag)
		{
			// The slider is closed before the camera moves so the marker is not hidden behind the
			// panel.
			CloseSlider();
			mapFragment.AnimateCameraToLatLon(nodeGeoTag, true);
		}

		public void InstantiateDataObjects(string nodeRootID)
		{
			// This fills nodeRoot, the child lists, the geo tag and the tab groups that OnCreate
			// reads; it must run before anything that uses them.
			nodeRoot = app.NodeStore.NodeWithID(nodeRootID);
			listChildren = app.NodeStore.Children(nodeRootID).ToList();
			listContextItems = listChildren.Where(n => n is Node.FormControls.ContextItem).ToList();
			// Only direct children of the root with the Style.Cell.PinToTop tag are pinned; the
			// tag's value is ignored.
			listNodesToPinToTop = listChildren.Where(n => n.ParentID == nodeRoot.ID &&
												     n.HasTags() &&
												     n.Tags.ContainsKey("Style.Cell.PinToTop")).ToList();

			geoTagNode = listChildren.Where(n => n.ParentID == nodeRoot.ID &&
											n is Node.GeoTag).FirstOrDefault();

			// The first direct Tabs child supplies the slider limits and the tab groups; if there
			// is none, listTabNodeGroups stays null and no tabs are built.
			INode StyleCellPinToBottomGroups = listChildren.Where(n => n.ParentID == nodeRoot.ID &&
																	   n is Node.Container.Tabs).FirstOrDefault();


			if (StyleCellPinToBottomGroups != null)
			{
				if (StyleCellPinToBottomGroups.HasTags() && StyleCellPinToBottomGroups.Tags.ContainsKey("Style.Cell.PinToBottom.Gesture.Min"))
				{
					//Default to 0.2
					sliderMinHeight = 0.2;
					// TryParse writes 0 to the field when parsing fails, so an unparsable tag
					// gives 0, not the 0.2 default set just above.
					if (double.TryParse(StyleCellPinToBottomGroups.Tags["Style.Cell.PinToBottom.Gesture.Min"], out sliderMinHeight)) { }
				}

				if (StyleCellPinToBottomGroups.HasTags() && StyleCellPinToBottomGroups.Tags.ContainsKey("Style.Cell.PinToBottom.Gesture.Max"))
				{
					//Default to 0.8
					sliderMaxHeight = 0.8;
					// As with the minimum, an unparsable value leaves the maximum at 0, not 0.8.
					if (double.TryParse(StyleCellPinToBottomGroups.Tags["Style.Cell.PinToBottom.Gesture.Max"], out sliderMaxHeight)) { }
				}

				//Config is providing a Group Object with a tab and tree child
				IEnumerable<INode> eNumerableStyleCellPinToBottomChildren_Groups = app.NodeStore.Children(StyleCellPinToBottomGroups.ID, "Node.Group").ToList().OrderBy(n => n.SortOrder);
				listTabNodeGroups = new List<TabNodeGroup>();
				eNumerableStyleCellPinToBottomChildren_Groups.ForEach(item =>
				{
					TabNodeGroup tabObject = new TabNodeGroup()
					{
						ID = item.ID,
						Name = item.Name,
						SortOrder = item.SortOrder,
						AliasUri = item.AliasUri,
						Node = app.NodeStore.NodeWithID(item.ID),
						Nodes = app.NodeStore.Children(item.ID).ToList()
					};
					listTabNodeGroups.Add(tabObject);
				});
			}
		}

		public INode SetStylePageDrawerNode(INode _nodeRoot, IEnumerable<INode> _listChildren)
		{
			// Every direct child is checked, so if several carry Style.Page.Drawer the last one
			// wins. Node.Tags is read without a HasTags check.
			_listChildren.ForEach((INode node) =>
			{
				if (node.ParentID == _nodeRoot.ID)
				{
					if (node.Tags.ContainsKey("Style.Page.Drawer"))
					{
						StylePageDrawerNode = node;
						// The side value is lowercased so "Left" and "left" are treated the same.
						StylePageDrawerSide = node.Tags["Style.Page.Drawer"].ToLowerInvariant();
					}
				}
			});
			return null;
		}

		public void ProcessNodesInContextView(INode _rootNode, string origin)
		{
			RunOnUiThread(() =>
			{
				contextViewLayout.AnimateOpenContextView();

				HideProgress();

				List<INode> nodeListing = app.NodeStore.Children(_rootNode.ID).ToList();
				var newContextViewListFragment = new ListFragment_v2(_rootNode.ID, nodeListing, true, false, string.Empty, true, false, false);
				string key = "contextViewListFragment";

				// The first context fragment is added; later ones replace it with animation.
				// ExecutePendingTransactions runs the change at once, and state-loss commits let
				// this run even after state has been saved.
				if (contextViewListFragment == null)
				{
					var fragmentTransaction = this.SupportFragmentManager.BeginTransaction();
					fragmentTransaction.Add(contextViewLayout.contextViewContent.Id, newContextViewListFragment, key);
					fragmentTransaction.CommitAllowingStateLoss();
					this.SupportFragmentManager.ExecutePendingTransactions();
				}
				else
				{
					var fragmentTransaction = this.SupportFragmentManager.BeginTransaction();
					fragmentTransaction.SetCustomAnimations(Resource.Animation.enter_animation_v2, Resource.Animation.exit_animation_v2);
					fragmentTransaction.Replace(contextViewLayout.contextViewContent.Id, newContextViewListFragment, key);
					fragmentTransaction.CommitAllowingStateLoss();
					this.SupportFragmentManager.ExecutePendingTransactions();
				}

				// This is stored both in the field and the dictionary so ResetContextView and
				// RefreshLists can reach the current fragment.
				contextViewListFragment = newContextViewListFragment;
				dictActivityTabListFragments[key] = newContextViewListFragment;
			});
		}

		public void ShowNavigateButton()
		{
			mapFragment.btnNavigate.Visibility = ViewStates.Visible;
		}

		public override void OnBackPressed()
		{

			//Delegate Input Handling to the contextFragment if context menu is open
			if (contextViewLayout != null && contextViewLayout.contextViewIsOpen)
			{
				contextViewLayout.AnimateCloseContextView();
				return;
			}

			if (sliderLayout != null && sliderLayout.IsOpen)
			{
				CloseSlider();
				return;
			}

			base.OnBackPressed();
		}

		/// <summary>
		/// Close the slider
		/// </summary>
		public void CloseSlider()
		{
			// SetState(false, ...) closes the panel; the tab listener passes true to open it.
			sliderLayout.SetState(false, true);
		}

		/// <summary>
		/// Removes the context node fragment in the scrollable context node layout, updates the map, hides nav button if it is shown
		/// </summary>
		public void ResetContextView()
		{
			mapFragment.btnNavigate.Visibility = ViewStates.Gone;
			mapFragment.DeselectSelectedMarker();
			// The views are cleared by hand after the remove, so the content area is empty even
			// before the commit runs.
			if (contextViewListFragment != null)
			{
				var fragmentTransaction = this.SupportFragmentManager.BeginTransaction();
				fragmentTransaction.Remove(contextViewListFragment);
				fragmentTransaction.Commit();
				contextViewLayout.contextViewContent.RemoveAllViews();
				contextViewLayout.contextViewContent.Invalidate();
			}
		}

		public void GetMetrics()
		{
			//Get screen metrics
			Android.Views.Display display = this.WindowManager.DefaultDisplay;
			DisplayMetrics metrics = new DisplayMetrics();
			display.GetMetrics(metrics);
			// Raw display pixels; other code uses these for slider height, map sizing and list
			// widths.
			activityWidthPx = metrics.WidthPixels;
			activityHeightPx = metrics.HeightPixels;
		}
		protected override void OnStart()
		{
			base.OnStart();
		}

		public void SetLocateMeButtonPosition(int currentTop, bool contextMenuIsOpen)
		{
			// While the context menu is open the slider position is not recorded, so
			// sliderVerticalRange keeps the panel's own last position.
			if (!contextMenuIsOpen)
				sliderVerticalRange = currentTop;

			ImageButton locateMeButton = (ImageButton)FindViewById(Resource.Id.btnRelocateMe);
			if (locateMeButton != null)
			{
				// 40dp in pixels, rounded. The button sits 50dp above the slider top, since 40 +
				// 40/4 = 50; at density 2 that is 80 + 20 = 100 px.
				int fourtyDp = (int)(40 * Resources.DisplayMetrics.Density + 0.5f);
				int topMargin = currentTop - (fourtyDp + fourtyDp / 4);
				mapFragment.btnMoveRelocateMe(topMargin);
			}
		}

		protected override void OnResume()
		{
			base.OnResume();

			//setup the current activity
			activityIsPaused = false;

			//Chekc if activity should be moved to front or display data again
			if (app != null)
			{
				app.CurrentActivity = this;

				// Another screen can set a geo tag ID to show on return; it is cleared even when
				// there is no map, so it is never applied late.
				if (!string.IsNullOrEmpty(app.geoTagIDToSelectOnMap))
				{
					if (mapFragment != null)
					{
						Node.GeoTag geoTagNode = (Node.GeoTag)app.NodeStore.NodeWithID(app.geoTagIDToSelectOnMap);
						if (geoTagNode != null)
						{
							SelectMapMarker(geoTagNode);
						}
					}
					app.geoTagIDToSelectOnMap = string.Empty;
				}

				// ReturnToRoot finishes each non-root activity as it resumes, until the root
				// clears the flag.
				if (app.ReturnToRoot)
				{
					if (!activityIsRoot)
					{
						Finish();
					}
					else
					{
						app.ReturnToRoot = false;
					}
				}

				if (activityIsRoot)
				{
					// activityIsActive is false on the first resume, so the cache check only runs
					// when the activity comes back, not right after creation.
					if (activityIsActive)
					{
						INode rootNode = app.NodeStore.NodeWithID(nodeRoot.ID);
						if (rootNode.CacheExpires != DateTime.MinValue)
						{
							// CompareTo returns 1 when the current time is past CacheExpires, so
							// data is reloaded only once it has expired; DateTime.MinValue means
							// there is no expiry.
							if (DateTime.UtcNow.CompareTo(rootNode.CacheExpires) == 1)
							{
								GetNodesandRefreshUI(null);
							}
						}
					}
				}
			}

			activityIsActive = true;
		}

		protected override void OnPause()
		{
			base.OnPause();

			activityIsPaused = true;

			HideProgress();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			try
			{
				HideProgress();
			}
			catch { }

			try
			{
				//Safety check that will remove and release resources if this activity is the top child activity. If not the top child activity then
				//I have left it open for referencing the parent items in the BACK STACK (INSTEAD OF THE CACHE) and therefore data is still needed
				if (!app.AppIsExitting)
				{
					// Only this instance's entry is removed, found by activityRefTrackingID;
					// SingleOrDefault throws if two entries share that ID, and the catch swallows
					// it.
					if (app.ActivityReferenceTracker.Count > 0)
					{
						ICoreActivity childActivity = app.ActivityReferenceTracker.SingleOrDefault(a => a.activityRefTrackingID == activityRefTrackingID);
						if (childActivity != null)
						{
							app.ActivityReferenceTracker.Remove(childActivity);
						}
					}
				}
			}
			catch { }

			//Used to clear up the browser activity ID session for the activity that is being finished

			try
			{
				app.ActivityBrowserIDs.Remove(ActivityBrowserID);
				app.ActivityBrowserIDsToRemoveFromBackStack.Remove(ActivityBrowserID);
			}
			catch { }

			/// XASMEMORY - Destory all cached Bitmap references
			try
			{
				// The cached bitmaps are recycled and disposed so their native memory is freed
				// now, not left to the garbage collector.
				_dictBitmapCache.ForEach(d =>
				{
					if (d.Value != null)
					{
						d.Value.Recycle();
						d.Value.Dispose();
					}
				});
				_dictBitmapCache.Clear();
			}
			catch { }
		}

		public void OnClick(View v)
		{
		}

		/// <summary>
		/// Refresh icon on menu or 3 dot menu if less than 3 action buttons to support different screen rendering
		/// This can be refactored to use the supports node a typical menu items instance. nothing special
		/// </summary>
		/// <param name="menu"></param>
		/// <returns></returns>
		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			//Add dynamic icons
			if (listContextItems != null && listContextItems.Count() > 0)
			{
				// Both items share ID 1; OnOptionsItemSelected takes IDs 0 to 9 as context items
				// and finds the node by title, not by ID.
				int menuID = 1; //This can be any unqiue number for the within child item
				listContextItems.ForEach(n =>
				{
					Node.FormControls.ContextItem contextItemNode = n as Node.FormControls.ContextItem;

					// An item is added only if both its name and IconType match, ignoring case.
					if (n.Name.ToLowerInvariant() == "refresh listings" && contextItemNode.IconType.ToLowerInvariant() == "refresh")
					{
						IMenuItem refreshItem = menu.Add(0, menuID, 1, n.Name);
						refreshItem.SetIcon(Resource.Drawable.ic_action_refresh);
						MenuCompat.SetShowAsAction(refreshItem, (int)Android.Support.V4.View.MenuItemCompat.ShowAsActionIfRoom);
					}

					if (n.Name.ToLowerInvariant() == "search" && contextItemNode.IconType.ToLowerInvariant() == "search")
					{
						IMenuItem searchItem = menu.Add(0, menuID, 2, n.Name);
						searchItem.SetIcon(Resource.Drawable.ic_action_search);
						MenuCompat.SetShowAsAction(searchItem, (int)Android.Support.V4.View.MenuItemCompat.ShowAsActionIfRoom);
					}
				});
			}
			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnPrepareOptionsMenu(IMenu menu)
		{

			var loginItem = menu.FindItem(21);
			if (loginItem != null)
			{
				// Login shows only without a saved AuthHeader and logout only with one;
				// SupportInvalidateOptionsMenu after logout re-runs this check.
				if (string.IsNullOrEmpty(Settings.GetSetting(Android.App.Application.Context, "AuthHeader")))
				{
					loginItem.SetVisible(true);
				}
				else
				{
					loginItem.SetVisible(false);
				}
			}

			var logoutItem = menu.FindItem(22);
			if (logoutItem != null)
			{
				if (!string.IsNullOrEmpty(Settings.GetSetting(Android.App.Application.Context, "AuthHeader")))
				{
					logoutItem.SetVisible(true);
				}
				else
				{
					logoutItem.SetVisible(false);
				}
			}

			return true;
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			// The Home button finishes the activity only when there is no drawer; with a drawer
			// the toggle handles the tap.
			if (item.ItemId == Android.Resource.Id.Home) //Navigation up button for Titlebar 
			{
				//Android.Resource.Id.Home is the navigations up button in the tiltebar IF and only IF the activityIsRoot variable is falls
				//The activityIsRoot variable is used to show/hide the hamburguer icon and setup the drawer toggle variable. Its all or nothing really
				//http://stackoverflow.com/questions/17916117/unable-to-change-the-appearance-of-navigationbar-back-button-in-android?rq=1
				if (StylePageDrawerNode == null)
				{					
					Finish();
				}
			}


			//Context menu and button handling
			if (item.ItemId >= 0 && item.ItemId < 10)
			{
				//Jump in to the System.Linq IEnumerable extension method with default linq style where condition
				//Android passes the title.name to the option Item select which i can use to reverse lookup the object in the node store
				Node.FormControls.ContextItem node = (listContextItems.FirstOrDefault(n => n.Name == item.TitleFormatted.ToString())) as Node.FormControls.ContextItem;
				if (node != null)
				{
					if (node.Name.ToLowerInvariant() == "refresh listings")
					{
						// The map, slider and context view are reset before the reload so nothing
						// points at stale nodes.
						if (mapFragment != null)
							mapFragment.DeselectSelectedMarker();
						if (sliderLayout != null)
							sliderLayout.SetState(false, true);
						if (contextViewLayout != null)
							contextViewLayout.AnimateCloseContextView();

						switch (Utilities.DeviceIsConnected(this))
						{
							case Utilities.DeviceConnectionStatus.Connected:
								RunOnUiThread(() =>
								{
									try
									{
										//This is used to include a progress icon in the action bar
										//https://social.msdn.microsoft.com/Forums/en-US/916d34e9-ce2f-47ec-9389-3a3646163c80/making-a-refresh-menuitem-spin?forum=xamarinandroid
										LayoutInflater inflator = (LayoutInflater)this.GetSystemService(Context.LayoutInflaterService);
										FrameLayout iv = inflator.Inflate(Resource.Layout.activity_refresh_progress, null) as FrameLayout;
										iv.FindViewById<ProgressBar>(Resource.Id.pbHeaderProgress).IndeterminateDrawable.SetColorFilter(Android.Graphics.Color.White, Android.Graphics.PorterDuff.Mode.Multiply);
										//Make sure the root nodes are reloaded from the pool or API and then refresh the UI
										item.SetActionView(iv);

									}
									catch { }
								});
								// The spinner replaces the refresh icon until the reload callback
								// sets the action view back to null.
								GetNodesandRefreshUI(item);
								break;
							default:
								RunOnUiThread(() =>
								{
									Toast.MakeText(this, "No network connection", ToastLength.Short).Show();
								});
								break;
						}

						ProcessAnalyticsNode(node);
					}
					else if (node.Name.ToLowerInvariant() == "search")
					{
						switch (Utilities.DeviceIsConnected(this))
						{
							case Utilities.DeviceConnectionStatus.Connected:
								Dictionary<String, String> dictParams = new Dictionary<string, string>();
								//The node in the list is a type of ContextItemNode so it can be treated like any other node. Usually this would be a NavItemNode
								//IOW These callbacks are for forms, servers auth through ABS, for nav to navigate this is inherited and is reverse looked up as a NodeRoot and with this native callback we
								//expect a strNodeID - for navigation only by the nav processor
								if (node.TargetUri.StartsWith("part://"))
								{
									dictParams.Add("InitType", "Query");
									dictParams.Add("Query", node.TargetUri);
								}
								else
								{
									dictParams.Add("InitType", "HandleControlClickEvent");
									dictParams.Add("ControlNodeID", node.ID);
								}
								NavigationProcessor.GetNodeIDForNavAction(dictParams, this, delegate (string strNodeID)
								   {
									   RunOnUiThread(() =>
									   {
										   Intent intent = new Intent();
										   intent.SetClass(this, typeof(CycleHireActivity));
										   intent.PutExtra("IsRoot", false);
										   intent.PutExtra("NodeID", strNodeID);
										   this.StartActivity(intent);
									   });
								   });
								break;
							default:
								RunOnUiThread(() =>
								{
									Toast.MakeText(this, "No network connection", ToastLength.Short).Show();
								});
								break;
						}
					}
				}
			}

			//Drawer handling
			else if (item.ItemId >= 11 && item.ItemId < 30)
			{
				switch (item.ItemId)
				{
					case 21:
						//We are not logged in (Toolbar menu shows login as the disaply item)
						switch (Utilities.DeviceIsConnected(this))
						{
							case Utilities.DeviceConnectionStatus.Connected:

								Dictionary<String, String> dictLoginParams = new Dictionary<string, string>();
								dictLoginParams.Add("InitType", "ServerLogin");
								NavigationProcessor.GetNodeIDForNavAction(dictLoginParams, this, delegate (string strNodeID)
								{
									RunOnUiThread(() =>
									{
										Intent intent = new Intent();
										intent.SetClass(this, typeof(ABS_Browser_Activity));
										intent.PutExtra("NodeID", strNodeID);
										//Open the auth screen
										intent.AddFlags(ActivityFlags.NewTask);
										this.StartActivity(intent);
									});
								});
								break;

							case Utilities.DeviceConnectionStatus.Connecting:
								Toast.MakeText(this, app.Localisation.GetStringWithKey("NetworkConnecting"), ToastLength.Short).Show();
								break;

							default:
								Toast.MakeText(this, app.Localisation.GetStringWithKey("NetworkNotConnected"), ToastLength.Short).Show();
								break;
						}
						break;

					case 22:
						//Were are logged in and this is the logout option.
						Android.Support.V7.App.AlertDialog.Builder alert = new Android.Support.V7.App.AlertDialog.Builder(this);
						alert.SetTitle(app.Localisation.GetStringWithKey("Logout"));
						alert.SetMessage(app.Localisation.GetStringWithKey("ConfirmLogout"));
						alert.SetPositiveButton(app.Localisation.GetStringWithKey("Yes"), delegate (object sender, DialogClickEventArgs e)
						{
							LogOutUser();
							//Make sure the toolbar refreshes the menu options for login/logout
							SupportInvalidateOptionsMenu();
						});
						alert.SetNeutralButton(app.Localisation.GetStringWithKey("No"), delegate (object sender, DialogClickEventArgs e)
						{
						});
						alert.Show();
						break;
				}
			}
			return base.OnOptionsItemSelected(item);
		}

		/// <summary>
		/// Used to download config again in order to get all the root node object for each  list in the tab, mixing between the cache and a pull from the API
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public void GetNodesandRefreshUI(IMenuItem item)
		{
			Dictionary<String, String> dict = new Dictionary<string, string>();
			// A root reloads with the Root init type; other screens re-run their alias URI as a
			// query.
			if (activityIsRoot) dict.Add("InitType", "Root"); else dict.Add("InitType", "Query");
			dict.Add("Query", nodeRoot.AliasUri);
			dict.Add("HideProgress", ""); //neither the user or the system can hide this progress dialogue as its a query quickly
										  //QUERY request again when processed by Arc still has the same query values - when the parser processes it, it checks for and adds the _screen to the query
			NavigationProcessor.GetNodeIDForNavAction(dict, this, delegate (string strNodeID)
			{
				//Returns on the main thread
				RunOnUiThread(() =>
				{
					if (item != null)
						item.SetActionView(null);
					// The callback clears the refresh spinner before redrawing the lists.
					RefreshView();
				});
			});
		}

		public void LogOutUser()
		{
			app.DisableBucketSubmission = string.Empty;
			app.AllowScreenCapture = false;

			// ResetSessionData is async void, so RefreshView runs before the cache save and the
			// config reload finish.
			ResetSessionData();
			RefreshView();

			//Let the user know they have been logged out
			Toast.MakeText(this, app.Localisation.GetStringWithKey("YouHaveBeenLoggedOut"), ToastLength.Short).Show();
		}

		/// <summary>
		/// Clears any session data from phone and restores default setup, re-reads the app config
		/// </summary>
		public async void ResetSessionData()
		{
			// The brand content is read before all settings are cleared, then written back, since
			// it chooses which brand loads.
			string previousBrandContent = app.BrandContent;
			//Remove all session objects from local storage (Here we need to delete all user objects from the app first, also should rate flag here
			Settings.ClearAllSettings(this);
			//Save back the brand content value in order to prevent it being removed after the clearall settings function. This is the main setting value that defines the brand we have set up
			Settings.SaveSetting(Android.App.Application.Context, "BrandContent", previousBrandContent);
			//Save back the DeviceGUID as well. THis is used to identify a device to the server and dont want to clear it to pick a new one
			Settings.SaveSetting(Android.App.Application.Context, "DeviceGUID", app.RuntimeDeviceGUID);

			//Clear Values
			app.FormValues.Clear();

			//Remove all wallet pay items
			app.SecureWalletItemRepository.DeleteAllWalletItems();

			//Multiple tickets - tickets now loaded from route table
			app.Buckets.Clear();

			//Remove the token from both in memory and in storage
			Utilities.UpdateRuntimeAuthToken(app, string.Empty);
			app.NodeStore.DeleteAllTickets();

			//Save the in-memory node store to cache as it contains the newly parsed node - in future this should be a full DB to cache not lazy mode
			await app.NodeStore.SaveToCache();

			//Delete the firebase Instance ID when User Logs out
			//Turn off subscriptions for this app for this id
			Utilities.DeleteFirebaseInstance(this);

			// The config is read again only after the store is saved, so it loads over the cleared
			// session.
			await app.ReadConfigFile();
		}

		public void AddAutoCompleteTextBoxToToolbar(INode nodeTextBox)
		{
			// The flag lets the text box be added to the toolbar only once; it then replaces the
			// title.
			if (!addedAutoCompleteTextBox)
			{
				FragmentTransaction fragmentTransaction = this.SupportFragmentManager.BeginTransaction();
				TextBoxFragment_v2 textBoxInputFragment = TextBoxFragment_v2.newInstance(nodeTextBox, activityWidthPx, 100, true);
				fragmentTransaction.Add(toolbar.Id, textBoxInputFragment, nodeTextBox.ID);
				fragmentTransaction.Commit();
				toolbarTitle.Visibility = ViewStates.Gone;
				addedAutoCompleteTextBox = true;
			}
		}

		protected override void OnPostCreate(Bundle savedInstanceState)
		{
			base.OnPostCreate(savedInstanceState);
			if (activityIsRoot)
			{
				// SyncState runs after restore so the hamburger icon matches the drawer's real
				// state; only the root has the toggle.
				if (drawerToggle != null)
					drawerToggle.SyncState();
			}
		}

		public IDictionary<string, Bitmap> BitmapCache { get { return _dictBitmapCache; } }

		public bool activityCreated
		{
			get
			{
				return _activityCreated;
			}

			set
			{
				_activityCreated = value;
			}
		}
		public string activityRefTrackingID
		{
			get;set;
		}

		public void ShowBlockingDialog(string msg)
		{
		}

		public void ShowDialog(string title, string msg, bool finish = false)
		{
			base.ShowDialog(title, msg, finish);
		}

		public void ShowToast(string title)
		{
			RunOnUiThread(() =>
			{
				Toast.MakeText(this, title, ToastLength.Short).Show();
			});
		}

		public void HideProgress()
		{
			RunOnUiThread(() =>
			{
				// Finishing activities are skipped so views are not changed during teardown.
				if (!IsFinishing)
				{
					FrameLayout progressLayout = (FrameLayout)FindViewById(Resource.Id.layFooterContainer);
					TextView lblProgress = (TextView)FindViewById(Resource.Id.lblProgress);
					if (progressLayout != null && lblProgress != null)
					{
						lblProgress.Visibility = ViewStates.Gone;
						progressLayout.Visibility = ViewStates.Gone;
					}
				}
			});
		}

		public void ShowProgress(string Message)
		{
			RunOnUiThread(() =>
			{
				if (!IsFinishing)
				{
					FrameLayout progressLayout = (FrameLayout)FindViewById(Resource.Id.layFooterContainer);
					TextView lblProgress = (TextView)FindViewById(Resource.Id.lblProgress);
					if (progressLayout != null && lblProgress != null)
					{
						// An empty or null message shows the bar without changing the label.
						if (Message != null && Message.Length > 0)
						{
							lblProgress.Text = Message;
							lblProgress.Visibility = ViewStates.Visible;
						}
						progressLayout.Visibility = ViewStates.Visible;
					}
				}
			});
		}

		public void ShowProgress(string Message, bool IsCancelable)
		{
			ShowProgress(Message);
		}

		public void ShowProgress(string Message, string Title)
		{
			ShowProgress(Message);
		}

		public void ShowProgress(string Message, string Title, bool IsCancelable)
		{
			ShowProgress(Message);
		}

		public void FinishActivity()
		{
			Finish();
		}

		public void SessionReset()
		{
			app.FormValues.Clear();
			Utilities.UpdateRuntimeAuthToken(app, string.Empty);
			GetNodesandRefreshUI(null);
		}

		public void SessionResetVouchers()
		{
		}

		public void ShowBlockWarningDialog(string msg)
		{
		}

		public void HideBlockingDialog()
		{
		}

		/// <summary>
		/// Refreshes the UI - Refresh the context view and the list control , map too
		/// The actual data was refreshed in the NavigationParser so the data
		/// Objects being interrogated already reflect the newly parsed data
		/// This applies only to the refresh internal icon, not applied to external refreshes
		/// </summary>
		public void RefreshView()
		{
			try
			{
				RunOnUiThread(() =>
				{
					RefreshLists();
				});
			}
			catch { }
		}

		public void ResetMap()
		{
			RunOnUiThread(() =>
			{
				if (mapFragment != null)
					mapFragment.ResetMap();
			});
		}

		public void RefreshLists()
		{
			RunOnUiThread(() =>
			{
				try
				{
					//1. Refresh tab lists

					//Hack to deal with the tab list new views
					//Pull fresh nodes
					List<INode> listNodes0 = app.NodeStore.Children("lchs_root_v2_tabs_nearby").ToList();
					if (dictActivityTabListFragments.ContainsKey("tabListFragment_0"))
						dictActivityTabListFragments["tabListFragment_0"].RefreshRowFragments(listNodes0, false);

					List<INode> listNodes1 = app.NodeStore.Children("lchs_root_v2_tabs_recent").ToList();
					if (dictActivityTabListFragments.ContainsKey("tabListFragment_1"))
						dictActivityTabListFragments["tabListFragment_1"].RefreshRowFragments(listNodes1, false);

					List<INode> listNodes2 = app.NodeStore.Children("lchs_root_v2_tabs_favourite").ToList();
					if (dictActivityTabListFragments.ContainsKey("tabListFragment_2"))
						dictActivityTabListFragments["tabListFragment_2"].RefreshRowFragments(listNodes2, false);

					//2. Refresh top list
					//Config is making the top and bottom views the same width, but the top one fails to get this, so added a hack to force its width first by getting nodes and calling the 
					//refresh row fragments again with the same nodes
					//Node in the store doesnt declare the forced pin to top

					//This hack is used because the healthstore and another view cannot complete its child views on intial load so the fragment has only 2 ontents and an empty layout size
					//We need at least 3 for it to laout properly, just calling recreateView view does not solve the problem
					//http://stackoverflow.com/questions/1969405/how-to-run-a-method-for-a-given-time
					Timer tmrHack = new Timer();
					// After 3 seconds the pinned list is rebuilt from the store and refreshed
					// again; Elapsed runs on a pool thread, so the work goes back to the UI thread
					// and the timer then stops itself.
					tmrHack.Interval = 3000;
					tmrHack.Enabled = true;
					tmrHack.Start();
					tmrHack.Elapsed += (tsender, te) =>
					{
						RunOnUiThread(() =>
						{
							listNodesToPinToTop = app.NodeStore.Children("lchs_root_v2").Where(n => n.ParentID == nodeRoot.ID && n.HasTags() &&
												  n.Tags.ContainsKey("Style.Cell.PinToTop")).ToList();
							dictActivityTabListFragments["pinToTopCycleHireListFragment"].RefreshRowFragments(listNodesToPinToTop, true);

							tmrHack.Stop();
							tmrHack.Dispose();
						});
					};


					//Before this is run for the first time the home nodes may not yet be initalised
					//Reassert the layout size for the refreshed data
					//Added width of device ... otherwise it wont render....
					LinearLayout.LayoutParams topListParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
					// The pinned list is given the device width minus 1 so it gets a fixed width.
					topListParams.Width = (int)activityWidthPx - 1;
					dictActivityTabListFragments["pinToTopCycleHireListFragment"].layoutListRoot.LayoutParameters = topListParams;

					//3. Refresh Drawer List (THis will need to be "Destroyed" and reinstated as view structure so we cant call RefreshRowFragments
					if (dictActivityTabListFragments.ContainsKey("drawerCycleHireListFragment"))
					{
						// The drawer list is emptied and its node looked up again before the rows
						// are rebuilt, so no old rows remain.
						dictActivityTabListFragments["drawerCycleHireListFragment"].layoutListRoot.RemoveAllViewsInLayout();
						SetStylePageDrawerNode(nodeRoot, listChildren);
						List<INode> listNodes3 = app.NodeStore.Children(StylePageDrawerNode.ID).ToList();
						dictActivityTabListFragments["drawerCycleHireListFragment"].RefreshRowFragments(listNodes3, false);
					}

					//Call all the fragment transactions fo far
					this.FragmentManager.ExecutePendingTransactions();

					//Need no override these otherwise they dont animate. I added in an override of the invalidate() method to ImageNodeLayout because its the layout that was being skipped
					dictActivityTabListFragments["pinToTopCycleHireListFragment"].layoutListRoot.RequestLayout();
					// The drawer key is read without a ContainsKey check, so roots without a
					// drawer throw here; the catch below logs it.
					dictActivityTabListFragments["drawerCycleHireListFragment"].layoutListRoot.Invalidate();
					dictActivityTabListFragments["drawerCycleHireListFragment"].layoutListRoot.RequestLayout();
				}
				catch (Exception e)
				{
					//Destroys and recreates the views for some reason and the app crashes
					System.Console.WriteLine(e.ToString());
				}
			});
		}

		//Needs to be added to a utilites class
		internal static List<Android.Views.View> FindViewRecursivelybyType(Android.Views.ViewGroup root)
		{
			List<Android.Views.View> listView = new List<Android.Views.View>();
			var count = root.ChildCount;
			// Iterating through child elements
			for (var i = 0; i < count; i++)
			{
				//Get the first view in the layout by its index
				Android.Views.View child = root.GetChildAt(i);
				//If this is a view group then it could contain children - so get the children and add them to the listview
				if (child is Android.Views.ViewGroup)
				{
					// Only plain TextView leaves are collected; the exact type check leaves out
					// subclasses, and ViewGroups are searched but never added.
					listView.AddRange(FindViewRecursivelybyType((Android.Views.ViewGroup)child));
				}
				else
				{
					if (child.GetType() == typeof(Android.Widget.TextView))
					{
						listView.Add(child);
					}
				}
			}
			return listView;
		}

		public void RefreshSingleList(IEnumerable<INode> listNodes, List<string> fragmentIDsToKeep = null)
		{
			// The fragment is found by tag, so this does nothing on map listing roots, which never
			// add that fragment.
			ListFragment_v2 singleCycleHireListFragment = (ListFragment_v2)this.SupportFragmentManager.FindFragmentByTag("singleCycleHireListFragment");
			if(singleCycleHireListFragment != null)
			   singleCycleHireListFragment.RefreshRowFragments(listNodes, false);
		}

		public class OnTabSelectedListener :
			Java.Lang.Object,
			TabLayout.IOnTabSelectedListener
		{
			private ViewPager viewPager;

			private SliderLayout sliderLayout;

			public OnTabSelectedListener(ViewPager viewPager, SliderLayout sliderLayout)
			{
				this.viewPager = viewPager;
				this.sliderLayout = sliderLayout;
			}

			public void OnTabSelected(TabLayout.Tab tab)
			{
				viewPager.SetCurrentItem(tab.Position, true);
				// Selecting or reselecting a tab always opens the slider, so the list can be seen.
				sliderLayout.SetState(true, true);
			}

			public void OnTabUnselected(TabLayout.Tab tab) { }

			public void OnTabReselected(TabLayout.Tab tab)
			{
				sliderLayout.SetState(true, true);
			}
		}

		public class ActionBarDrawerEventArgs : EventArgs
		{
			/// <summary>
			/// The drawer view.
			/// </summary>
			public View DrawerView
			{
				get; set;
			}

			/// <summary>
			/// The slide offset.
			/// </summary>
			public float SlideOffset
			{
				get; set;
			}

			/// <summary>
			/// The new state of the toggle.
			/// </summary>
			public int NewState
			{
				get; set;
			}
		}

		public delegate void ActionBarDrawerChangedEventHandler(object s, ActionBarDrawerEventArgs e);

		public class MyActionBarDrawerToggle : Android.Support.V7.App.ActionBarDrawerToggle
		{
			public event ActionBarDrawerChangedEventHandler DrawerClosed;
			public event ActionBarDrawerChangedEventHandler DrawerOpened;
			public event ActionBarDrawerChangedEventHandler DrawerSlide;
			public event ActionBarDrawerChangedEventHandler DrawerStateChanged;

			public MyActionBarDrawerToggle(Activity activity, DrawerLayout drawerLayout, Android.Support.V7.Widget.Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes) :
				base(activity, drawerLayout, toolbar, openDrawerContentDescRes, closeDrawerContentDescRes)
			{ }

			public override void OnDrawerClosed(View drawerView)
			{
				// Each override raises its event first and then calls the base, so the base toggle
				// behaviour still runs.
				if (DrawerClosed != null)
					DrawerClosed(this, new ActionBarDrawerEventArgs { DrawerView = drawerView });
				base.OnDrawerClosed(drawerView);
			}

			public override void OnDrawerOpened(View drawerView)
			{
				if (DrawerOpened != null)
					DrawerOpened(this, new ActionBarDrawerEventArgs { DrawerView = drawerView });
				base.OnDrawerOpened(drawerView);
			}

			public override void OnDrawerSlide(View drawerView, float slideOffset)
			{
				if (DrawerSlide != null)
					DrawerSlide(this, new ActionBarDrawerEventArgs { DrawerView = drawerView, SlideOffset = slideOffset });
				base.OnDrawerSlide(drawerView, slideOffset);
			}

			public override void OnDrawerStateChanged(int newState)
			{
				if (DrawerStateChanged != null)
					DrawerStateChanged(this, new ActionBarDrawerEventArgs { NewState = newState });
				base.OnDrawerStateChanged(newState);
			}
		}

		//Will be pulling this out of this class at some point
		public class GlobalLayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
		{
			Action on_global_layout;

			public GlobalLayoutListener(Action onGlobalLayout)
			{
				on_global_layout = onGlobalLayout;
			}

			public void OnGlobalLayout()
			{
				on_global_layout();
			}
		}
	}
}
