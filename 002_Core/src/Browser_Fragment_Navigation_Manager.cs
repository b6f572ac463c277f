/*
 * Builds a navigation drawer's contents from a node tree and keeps them in step with later
 * changes. NavigationDrawerFragment reads the drawer node's children from the app's NodeStore. It
 * filters them by voucher status, script tags and login state and flattens group nodes one level
 * deep. It then turns each kept node into a child fragment hosted in a FlowLayout. UpdateViewData
 * reruns that filtering and compares old and new by node ID to update, add or remove fragments in
 * one transaction. Smaller helpers are a two-line list adapter, a drawer item holder, a
 * bottom-sheet callback that clears a map marker on collapse, and a date picker dialog with
 * localised buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Text;
using System.Xml.Linq;

using Android;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Content.Res;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;

using Android.Support.Design.Widget;
using AndroidHUD;
using Kbc.Dev.Sdk;
using Core;
using ZXing.Mobile;
using Jint;
using Android.Gms.Common;
using ZXing;
using ZXing.Common;
using Com.Adyen.Core.Models.Paymentdata;
using Xamarin.Auth;
using Card.IO;
using Com.Apptentive.Android.Sdk;
using System.Net.Http;
using System.Net.Http.Headers;
using Java.Text;
using Android.Runtime;
using Com.Google.Android.Gms.Common;
using AndroidHUD;
using Android.Support.V4.Content;
using System.Threading.Tasks;
using Naxam.Controls.ChipDNA.Base;
using Naxam.Controls.ChipDNA;
using Naxam.Controls.ChipDNA.Models;
using Kbc.Dev.Sdk;
using Android.Support.V4.Content;
using Android.InputMethodServices;
using Plugin.FilePicker;

namespace Core
{
	/// <summary>
	/// List adapter over a plain string array. Each row uses the platform's two-line list item,
	/// with the array entry as the title.
	/// </summary>
	public class NavDrawerAdapter : BaseAdapter<string>
	{
		string[] items;
		Activity context;
		public NavDrawerAdapter(Activity context, string[] items){
			this.context = context;
			this.items = items;
		}

		/// <summary>
		/// Ids are just positions, so an id only names the same item while the array stays
		/// unchanged.
		/// </summary>
		public override long GetItemId (int position)
		{
			return position;
		}
		public override string this[int position] {
			get{ return items[position]; }
		}
		public override Java.Lang.Object GetItem (int position)
		{
			return items [position];
		}
		public override int Count {
			get {
				return items.Length;
			}
		}
		/// <summary>
		/// A recycled row still holds the texts of its previous position, so both text views are
		/// written on every call, not only when a row is inflated.
		/// </summary>
		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			View view = convertView; // re-use an existing view, if one is available
			if (view == null) // otherwise create a new one
				view = context.LayoutInflater.Inflate(global::Android.Resource.Layout.SimpleListItem2, null);
			view.FindViewById<TextView>(global::Android.Resource.Id.Text1).Text = items [position];
			// The second line is the fixed text "subtitle" for every row, whatever the position.
			view.FindViewById<TextView>(global::Android.Resource.Id.Text2).Text = "subtitle";
			return view;
		}
	}

	/// <summary>
	/// Plain holder for a title, subtitle and icon; it has no behaviour of its own.
	/// </summary>
	public class NavDrawerItem
	{
		public string strTitle { get; set; }
		public string strSubTitle { get; set; }
		public Drawable icon{ get; set; }

		public NavDrawerItem(string _strTitle, string _strSubTitle, Drawable _icon)
		{
			this.strTitle = _strTitle;
			this.strSubTitle = _strSubTitle;
			this.icon = _icon;
		}
	}

	/// <summary>
	/// Links a bottom sheet's state to a clustering map fragment; only the collapsed state causes
	/// any action.
	/// </summary>
	public class BottomSheetCallBack : BottomSheetBehavior.BottomSheetCallback
	{
		public Browser_GeoTagMap_Fragment_Clustering mapFragment;
		public BottomSheetCallBack(Browser_GeoTagMap_Fragment_Clustering _mapFragment)
		{
			this.mapFragment = _mapFragment;
		}

		/// <summary>
		/// Intermediate drag positions are ignored; only final state changes matter here.
		/// </summary>
		public override void OnSlide(View bottomSheet, float slideOffset)
		{
			
		}

		public override void OnStateChanged(View bottomSheet, int newState)
		{
			// Collapsing the sheet clears the map's selected marker. Expanded, dragging and other
			// states leave the selection as it is.
			if(newState == BottomSheetBehavior.StateCollapsed)
			{
				this.mapFragment.DeselectSelectedMarker(true);
			}
		}
	}

	/// <summary>
	/// Hosts a platform DatePickerDialog inside a support DialogFragment. saveUserSelection records
	/// whether the user last pressed Set (true) or Cancel (false).
	/// </summary>
	public class DatePickerDialogFragment : Android.Support.V4.App.DialogFragment
	{
		public CoreApplication app;
		public Android.App.Activity activity;
		readonly Android.Content.Context _context;
		DateTime _date;
		readonly Android.App.DatePickerDialog.IOnDateSetListener _listener;
		public Android.App.DatePickerDialog datePickerDialog;
		public DateTime dateSelected;
		EditText _editTextDateDialog;
		public bool saveUserSelection = true;

		/// <summary>
		/// Android uses the parameterless constructor when it recreates a fragment. Here the date
		/// falls back to now and the context and listener stay null, so after recreation no
		/// listener receives the chosen date.
		/// </summary>
		public DatePickerDialogFragment()
		{
			_date = DateTime.Now;
		}

		/// <summary>
		/// Context and listener are readonly and can only be supplied through this constructor. A
		/// null context falls back to the attached activity in OnCreateDialog.
		/// </summary>
		public DatePickerDialogFragment(Android.Content.Context context, DateTime date,
			Android.App.DatePickerDialog.IOnDateSetListener listener)
		{    
			_context = context;
			_date = date;
			_listener = listener;
		}

		/// <summary>
		/// The activity is kept because OnCreateDialog needs it for the Application and as the
		/// fallback context.
		/// </summary>
		public override void OnAttach (Activity _activity)
		{
			base.OnAttach (_activity);
			this.activity = _activity;
		}
		public override Android.App.Dialog OnCreateDialog (Android.OS.Bundle savedState)
		{
			// The cast uses as, so app is null when the Application is not a CoreApplication; the
			// localised button texts below read from it.
			this.app = this.activity.Application as CoreApplication;
			// DatePickerDialog counts months from 0 while DateTime counts from 1. A DateTime in
			// March (Month 3) is therefore passed as month 2.
			this.datePickerDialog = new Android.App.DatePickerDialog(_context ?? this.activity, _listener, _date.Year, _date.Month - 1, _date.Day);

			// Only when the Utilities check passes does the dialog get cancel-on-outside-touch and
			// buttons labelled from the "Cancel" and "Set" localisation keys. Otherwise the dialog
			// keeps its default buttons.
			if (Utilities.hasJellyBeanAndAbove ()) {
				this.datePickerDialog.SetCancelable (true);
				this.datePickerDialog.SetCanceledOnTouchOutside (true);
				this.datePickerDialog.SetButton ((int)DialogButtonType.Negative, this.app.Localisation.GetStringWithKey ("Cancel"), CancelClicked);
				// The positive button is replaced by OKClicked, so on this path the listener is
				// called from OKClicked, not from the dialog's built-in set handling.
				this.datePickerDialog.SetButton ((int)DialogButtonType.Positive, this.app.Localisation.GetStringWithKey ("Set"), OKClicked);
			}
			return this.datePickerDialog;
		}

		public virtual void OKClicked (object sender, DialogClickEventArgs e)
		{
			this.saveUserSelection = true;
			// Reads the picker's date at click time and converts its month back to zero-based,
			// matching the IOnDateSetListener contract. For example, December (12) is passed as
			// 11.
			DateTime currentlySelectedDate = this.datePickerDialog.DatePicker.DateTime;
			// The null-conditional call means a fragment built without a listener only records the
			// flag when Set is pressed.
			_listener?.OnDateSet (this.datePickerDialog.DatePicker, currentlySelectedDate.Year, currentlySelectedDate.Month - 1, currentlySelectedDate.Day);
		}
		/// <summary>
		/// Cancel only clears the flag; no listener call is made.
		/// </summary>
		public virtual void CancelClicked (object sender, DialogClickEventArgs e)
		{
			this.saveUserSelection = false;
		}
	}


	/// <summary>
	/// Drawer fragment that turns the children of drawerNode into child fragments. Android's
	/// lifecycle calls OnAttach, OnCreate, OnCreateView and OnActivityCreated in that order, and
	/// each step relies on fields set by the one before.
	/// </summary>
	public class NavigationDrawerFragment : Android.Support.V4.App.Fragment
	{
		public CoreApplication app;
		/// <summary>
		/// Set in OnAttach by a direct cast, so attaching to any activity that is not an
		/// ABS_Browser_Activity throws InvalidCastException.
		/// </summary>
		internal ABS_Browser_Activity activity;
		public View navigationDrawerFragmentView;
		/// <summary>
		/// Supplied by newInstance, or looked up again from the saved "nodeID" in OnCreateView
		/// after recreation.
		/// </summary>
		public INode drawerNode;

		public FlowLayout flowLayoutView = null;
		public float DrawerWidthPx = 0.0f;
		public string styleBodyBackgroundColor = null;
		public string styleBodyBackgroundImage = null;

		/// <summary>
		/// Raw children of the drawer node from the last PopulateListChildNodeData call, before any
		/// filtering.
		/// </summary>
		IEnumerable<INode> listChildren;
		/// <summary>
		/// Flattened, filtered nodes to display. PopulateListChildNodeData only appends to it, so
		/// callers must start from an empty list, as UpdateViewData does by clearing it first.
		/// </summary>
		public List<INode> listChildNodeData;
		/// <summary>
		/// Fragments currently placed in the flow layout. They are matched to listChildNodeData by
		/// node.ID, not by position.
		/// </summary>
		public List<Browser_Base_Fragment> listChildNodeDataViews;  
		/// <summary>
		/// Results of the last UpdateViewData comparison, kept as fields after the call returns.
		/// </summary>
		public List<INode> listRefreshedChildNodesToAdd;
		public List<Browser_Base_Fragment> listRefreshedChildDataViewsToRemove;
		public List<Browser_Base_Fragment> listRefreshedChildDataViewsToUpdate;

		/// <summary>
		/// Drawer width in dp, converted in OnCreate: with an activityDensity of 2.0 it gives 600
		/// px. That pixel width is passed to most child fragments.
		/// </summary>
		public const float DrawerWidthDp = 300.0f;

		/// <summary>
		/// The node is stored in a field, not in fragment arguments, so after recreation drawerNode
		/// is null until OnCreateView restores it from the saved ID.
		/// </summary>
		public static NavigationDrawerFragment newInstance(INode _drawerNode)
		{
			NavigationDrawerFragment navigationDrawerFragment = new NavigationDrawerFragment ();
			navigationDrawerFragment.drawerNode = _drawerNode;
			return navigationDrawerFragment;
		}

		public override void OnAttach (Activity _activity)
		{
			base.OnAttach (_activity);
			this.activity = (ABS_Browser_Activity)_activity;
		}

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			this.app = this.activity.Application as CoreApplication;
			this.DrawerWidthPx = DrawerWidthDp * this.activity.activityDensity;

			// The lists are created only when null, so an instance that already has lists keeps
			// their contents.
			if (this.listChildNodeData == null) { this.listChildNodeData = new List<INode> (); }
			if (this.listChildNodeDataViews == null) { this.listChildNodeDataViews = new List<Browser_Base_Fragment> (); }
		}

		public override void OnSaveInstanceState (Bundle savedInstanceState)
		{
			// Only the node ID is saved. drawerNode must be non-null here, because its ID is read
			// without a check.
			savedInstanceState.PutString ("nodeID", this.drawerNode.ID);
			base.OnSaveInstanceState (savedInstanceState);
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle bundle)
		{
			this.navigationDrawerFragmentView = inflater.Inflate (Resource.Layout.browser_fragment_navdrawer, container, false);


			// The lookup depends on the bundle holding the "nodeID" saved in OnSaveInstanceState.
			if (this.drawerNode == null) {
				this.drawerNode = app.NodeStore.NodeWithID (bundle.GetString ("nodeID"));
			}
			// If no node is found, flowLayoutView stays null and an empty drawer view is returned.
			if (this.drawerNode != null) {
				this.flowLayoutView = this.navigationDrawerFragmentView.FindViewById<FlowLayout> (Resource.Id.flowLayout);
				// Any exception while applying the drawer styling is swallowed, so the view is
				// still returned with its default look.
				try{
					SetNavDrawerUI ();
				}catch{}
			}
			return this.navigationDrawerFragmentView;
		}

		/// <summary>
		/// Applies the drawer node's background colour and image tags. The fields keep a value read
		/// earlier if a later call finds the tag missing.
		/// </summary>
		public void SetNavDrawerUI()
		{
			if (this.drawerNode.Tags.ContainsKey ("Style.Body.BackgroundColor")) { this.styleBodyBackgroundColor = this.drawerNode.Tags ["Style.Body.BackgroundColor"]; }
			if (!string.IsNullOrEmpty (styleBodyBackgroundColor)) {
				Android.Graphics.Color color = Utilities.GetColorFromHexString (this.styleBodyBackgroundColor);
				navigationDrawerFragmentView.SetBackgroundColor (color);
			}

			if (this.drawerNode.Tags.ContainsKey ("Style.Body.BackgroundImage")) { this.styleBodyBackgroundImage = this.drawerNode.Tags ["Style.Body.BackgroundImage"]; }
			if (!string.IsNullOrEmpty (styleBodyBackgroundImage)) {
				// The background image is loaded on a thread-pool task that is started and never
				// awaited, so this method returns before the image is applied.
				Task t = new Task (async () => {
					await BrowserViewHelper.GetActivityBodyBackground(activity, navigationDrawerFragmentView, styleBodyBackgroundImage);
				});
				t.Start ();
			}
		}

		public override void OnActivityCreated (Bundle savedInstanceState)
		{
			base.OnActivityCreated (savedInstanceState);
			// Children are built only on a fresh start. When state is restored, the child fragment
			// manager restores the children it already had, and adding them again would duplicate
			// them.
			if (savedInstanceState == null) {
				PopulateListChildNodeData ();
				listChildNodeDataViews = ReturnChildNodeDataViews (listChildNodeData);
				Android.Support.V4.App.FragmentTransaction fragmentTransaction = this.ChildFragmentManager.BeginTransaction();
				this.listChildNodeDataViews.ForEach (childFragment => {
					// Each fragment goes into flowLayoutView under its tagName, so flowLayoutView
					// must have been found in OnCreateView.
					fragmentTransaction.Add (flowLayoutView.Id, childFragment, childFragment.tagName);
				});
				// CommitAllowingStateLoss commits even after state has been saved; such a commit
				// may then be missing when that state is restored.
				fragmentTransaction.CommitAllowingStateLoss ();
			}
		}
			
		/// <summary>
		/// Filters the drawer node's children and appends the visible ones to listChildNodeData.
		/// Every hide rule can only set hideChildNode, never clear it, so any one matching rule
		/// hides the node.
		/// </summary>
		public void PopulateListChildNodeData()
		{
			var app = this.activity.Application as CoreApplication;

			this.listChildren = app.NodeStore.Children (drawerNode.ID);

			foreach (INode childNode in this.listChildren) {
				bool hideChildNode = false;

				// Voucher tags apply only on voucher pages, and the current status chooses the tag
				// that counts. For example, status active with "Style.Cell.HideWhenVoucherActive"
				// hides the node, while status available ignores that tag.
				if (this.activity.activityIsVoucher) {
					if (this.activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.available) {
						if (childNode.Tags != null && childNode.Tags.ContainsKey ("Style.Cell.HideWhenVoucherAvailable")) {
							hideChildNode = true;
						}
					}
					if (this.activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.active) {
						if (childNode.Tags != null && childNode.Tags.ContainsKey ("Style.Cell.HideWhenVoucherActive")) {
							hideChildNode = true;
						}
					}
					if (this.activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.expired) {
						if (childNode.Tags != null && childNode.Tags.ContainsKey ("Style.Cell.HideWhenVoucherExpired")) {
							hideChildNode = true;
						}
					}
				}
				// The tag value is executed as JavaScript on the app-wide jsEngine. The node is
				// hidden only when the completion value's string form equals exactly "True";
				// HideIfFalse below works the same way with "False".
				if (childNode.Tags != null && childNode.Tags.ContainsKey ("Style.Cell.HideIfTrue")) {

					string hideIfTrueExpression = childNode.Tags ["Style.Cell.HideIfTrue"];
					string hideIfTrueResult = app.jsEngine.Execute (hideIfTrueExpression).GetCompletionValue ().ToString();

					if (hideIfTrueResult == "True") {
						hideChildNode = true;
					}
				}
				if (childNode.Tags != null && childNode.Tags.ContainsKey ("Style.Cell.HideIfFalse")) {
					string hideIfFalseExpression = childNode.Tags ["Style.Cell.HideIfFalse"];
					string hideIfFalseResult = app.jsEngine.Execute (hideIfFalseExpression).GetCompletionValue ().ToString();

					if (hideIfFalseResult == "False") {
						hideChildNode = true;
					}
				}
				// Login state is judged only by whether app.RuntimeAuthHeader is empty. Because of
				// the else-if, HideIfLoggedOut is only checked when HideIfLoggedIn is not true.
				if (childNode.TagValueIsTrue ("Style.Cell.HideIfLoggedIn")) {
					if (!string.IsNullOrEmpty (app.RuntimeAuthHeader)) {
						hideChildNode = true;
					}
				} else if (childNode.TagValueIsTrue ("Style.Cell.HideIfLoggedOut")) {
					if (string.IsNullOrEmpty (app.RuntimeAuthHeader)) {
						hideChildNode = true;
					}
				}
				if (hideChildNode) {
					//do nothing
				} else if (!childNode.Tags.ContainsKey("Style.Page.Drawer")) {
					// A group node is flattened one level: its children are sorted by SortOrder,
					// then Name. A group with no CommonChildType adds nothing, not even itself.
					if (childNode.Type == "Node.Group") {
						if (childNode.CommonChildType != null) {
							List<INode> listNextDeepestChildNodes = ((CoreApplication)this.activity.Application).NodeStore.Children (childNode.ID).OrderBy (node => node.SortOrder).ThenBy (node => node.Name).ToList ();
							Boolean childGroupNodeIsCollapsed = false;
							// Image groups add only their children, with no entry for the group.
							// With three children, this adds 3 entries, where the general branch
							// below would add 4 (the group plus three).
							if (childNode.CommonChildType.StartsWith ("Node.Media.Image")) {
								listNextDeepestChildNodes.ForEach (childGroupNode => {
									if (childGroupNodeIsCollapsed == false) { this.listChildNodeData.Add (childGroupNode); };
								});
							} else if (childNode.CommonChildType.StartsWith ("Node.Orderable")) {
								this.listChildNodeData.Add (childNode);
								foreach (Node childGroupNode in listNextDeepestChildNodes) {
									if (childGroupNode is Node.Orderable.Option) {
										if (childGroupNodeIsCollapsed == false) { this.listChildNodeData.Add (childGroupNode); };
									} else if (childGroupNode is Node.Orderable) {
										if (childGroupNodeIsCollapsed == false) { this.listChildNodeData.Add (childGroupNode); };
									}
								}
							} else if(childNode is Node.Data.Dictionary){
								this.listChildNodeData.Add (childNode);
							}else if(childNode is Node.Data.Dictionary.KeyValuePair){
								this.listChildNodeData.Add (childNode);
							}else{//catches only group nodes and any other node types of any depth
								this.listChildNodeData.Add (childNode);
								listNextDeepestChildNodes.ForEach (childGroupNode => {
									if (childGroupNodeIsCollapsed == false) { this.listChildNodeData.Add (childGroupNode); };
								});
							}
						}
					} else {
						// Voucher widgets depend on the status: Activator appears when available,
						// BarCode and Countdown when active, FlashPass when unavailable or
						// expired. Every other non-group node is added by the last two branches.
						if (childNode is Node.Voucher.Activator) {
							if (this.activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.available) {
								this.listChildNodeData.Add (childNode);
							}
						}else if (childNode is Node.Voucher.BarCode) {
							if (this.activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.active) {
								this.listChildNodeData.Add (childNode);
							}
						}else if (childNode is Node.Voucher.Countdown) {
							if (this.activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.active) {
								this.listChildNodeData.Add (childNode);
							}
						}else if (childNode is Node.Voucher.FlashPass) {
							if (this.activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.unavailable || this.activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.expired) {
								this.listChildNodeData.Add (childNode);
							}
						}else if (childNode is Node.FormControls.ContextItem) {
							this.listChildNodeData.Add (childNode);
						}else if (!(childNode is Node.FormControls.ContextItem)){
							this.listChildNodeData.Add (childNode);
						}
					}
				}
			}
		}

		/// <summary>
		/// Maps each node to one child fragment. The type checks run top to bottom and the first
		/// match wins, so a node matching several checks gets the earlier fragment. An empty list
		/// gives an empty result, and some nodes produce no fragment at all.
		/// </summary>
		public List<Core.Browser_Base_Fragment> ReturnChildNodeDataViews(List<INode> _listNodes)
		{
			List<Browser_Base_Fragment> _listChildNodeDataViews = new List<Browser_Base_Fragment> ();
			if (_listNodes.Count > 0) {
				_listNodes.ForEach (childNode => {
					if (childNode is Node.Media.Image) {
						//if chidnode is an image, create an image fragment
						string fragTag = "Browser_Image_Fragment-" +  childNode.ID;
						Browser_Image_Fragment fragment = Browser_Image_Fragment.newInstance (childNode, fragTag, this.DrawerWidthPx );
						_listChildNodeDataViews.Add (fragment);
					} else if (childNode is Node.FormControls.Label) {
						//if chidnode is a label, create an label fragment
						string fragTag = "Browser_Label_Fragment-" +  childNode.ID;
						Browser_Label_Fragment fragment = Browser_Label_Fragment.newInstance (childNode, fragTag, this.DrawerWidthPx );
						_listChildNodeDataViews.Add (fragment);
					} else if (childNode is Node.FormControls.TextBox) {
						//if chidnode is a formtextbox, create a textbox fragment
						string fragTag = "Browser_FormTextBox_Fragment-" +  childNode.ID;
						Browser_FormTextBox_Fragment fragment = Browser_FormTextBox_Fragment.newInstance (childNode, fragTag, this.DrawerWidthPx);
						_listChildNodeDataViews.Add (fragment);
					} else if (childNode is Node.FormControls.Button) {
						//check for safe browser tag
						if (childNode.Tags != null && childNode.Tags.ContainsKey ("Style.Cell.HideNativeWidgets")) {
							string fragTag = "Browser_Node_Fragment-" + childNode.ID;
							Browser_Node_Fragment fragment = Browser_Node_Fragment.newInstance(node: childNode, tag: fragTag, width: 0.0f, isWide: true);
							_listChildNodeDataViews.Add (fragment);
						}else {
							string fragTag = "Browser_FormButton_Fragment-" + childNode.ID;
							Browser_FormButton_Fragment fragment = Browser_FormButton_Fragment.newInstance (childNode, fragTag, this.DrawerWidthPx, true);
							_listChildNodeDataViews.Add (fragment);
						}
					} else if (childNode is Node.FormControls.ListBox) {
						//if chidnode is a formlistbox, create a listbox fragment
						string fragTag = "Browser_FormListBox_Fragment-" +  childNode.ID;
						Browser_FormListBox_Fragment fragment = Browser_FormListBox_Fragment.newInstance (node: childNode, tag: fragTag, width: this.DrawerWidthPx);
						_listChildNodeDataViews.Add (fragment);
					} else if (childNode is Node.FormControls.Toggle) {
						string fragTag = "Browser_FormToggle_Fragment-" +  childNode.ID;
						Browser_FormToggle_Fragment fragment = Browser_FormToggle_Fragment.newInstance (childNode, fragTag, this.DrawerWidthPx);
						_listChildNodeDataViews.Add (fragment);
					} else if (childNode is Node.FormControls.DateTimePicker) {
						Node.FormControls.DateTimePicker datetimepickerNode = childNode as Node.FormControls.DateTimePicker;
						// Only the picker types "Date" and "Time" produce a fragment; any other
						// PickerType value adds nothing.
						switch (datetimepickerNode.PickerType) {
						case "Date":
							{
								//picker type = date
								string fragTag = "Browser_DatePicker_Fragment-" +  childNode.ID;
								Browser_DatePicker_Fragment fragment = Browser_DatePicker_Fragment.newInstance (node: childNode, tag: fragTag, width: this.DrawerWidthPx);
								_listChildNodeDataViews.Add (fragment);
								break;
							}
						case "Time":
							{
								//picker type = time
								string fragTag = "Browser_TimePicker_Fragment-" +  childNode.ID;
								Browser_TimePicker_Fragment fragment = Browser_TimePicker_Fragment.newInstance (childNode, fragTag, this.DrawerWidthPx );
								_listChildNodeDataViews.Add (fragment);
								break;
							}
						}
					} else if (childNode is Node.FormControls.SecureWalletPicker) {
						//create securewalletpicker
						string fragTag = "Browser_FormSecureWalletPicker_Fragment-" +  childNode.ID;
						Browser_FormSecureWalletPicker_Fragment fragment = Browser_FormSecureWalletPicker_Fragment.newInstance (node: childNode, tag: fragTag, width: this.DrawerWidthPx);
						_listChildNodeDataViews.Add (fragment);
					} else if (childNode is Node.Orderable.Option) {
						// Unlike the other branches, option fragments share one fixed tag with no
						// node ID.
						string fragTag = "Browser_OrderableOption_Fragment";
						Browser_OrderableOption_Fragment fragment = Browser_OrderableOption_Fragment.newInstance (childNode, fragTag);
						_listChildNodeDataViews.Add (fragment);
					} else if (childNode is Node.Orderable) {
						string fragTag = "Browser_Node_Fragment-" + childNode.ID;
						Browser_Node_Fragment fragment = Browser_Node_Fragment.newInstance(node: childNode, tag: fragTag, width: this.DrawerWidthPx, isWide: false);
						_listChildNodeDataViews.Add (fragment);
					} else if (childNode is Node.Data.Dictionary) {
						string fragTag = "Browser_DataDictionary_Fragment-" +  childNode.ID;
						Browser_DataDictionary_Fragment fragment = Browser_DataDictionary_Fragment.newInstance (node: childNode, tag: fragTag);
						_listChildNodeDataViews.Add (fragment);
					} else if (childNode is Node.Data.Dictionary.KeyValuePair) {
						string fragTag = "Browser_DataDictionaryKeyValue_Fragment-" +  childNode.ID;
						Browser_DataDictionaryKeyValue_Fragment fragment = Browser_DataDictionaryKeyValue_Fragment.newInstance (node: childNode, tag: fragTag, width: this.DrawerWidthPx);
						_listChildNodeDataViews.Add (fragment);
					} else if (childNode is Node.GeoTag) {
						//open small map unless basic rendering is requested
						if (childNode.Tags.ContainsKey ("Style.Cell.RenderBasic")) {
							string fragTag = "Browser_Node_Fragment-" + childNode.ID;
							Browser_Node_Fragment fragment = Browser_Node_Fragment.newInstance(node: childNode, tag: fragTag, width: this.DrawerWidthPx, isWide: false);
							_listChildNodeDataViews.Add (fragment);
						}else{
							string fragTag = "Browser_GeoTagMap_Fragment-" +  childNode.ID;
							Browser_GeoTagMap_Fragment fragment = Browser_GeoTagMap_Fragment.newInstance (childNode, fragTag, this.DrawerWidthPx, null);
							_listChildNodeDataViews.Add (fragment);
						}
					} else if (childNode is Node.Voucher.Activator) {
						//if voucher is available, then show voucher activator
						if (this.activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.available) {
							string fragTag = "NodeVoucherActivatorFragment-" +  childNode.ID;
							NodeVoucherActivatorFragment fragment = NodeVoucherActivatorFragment.newInstance (childNode, fragTag);
							_listChildNodeDataViews.Add (fragment);
						}
					} else if (childNode is Node.Voucher.BarCode) {
						//if voucher is active, then show barcode
						if (this.activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.active) {
							string fragTag = "NodeVoucherBarCodeFragment-" + childNode.ID;
							NodeVoucherBarCodeFragment fragment = NodeVoucherBarCodeFragment.newInstance (childNode, fragTag);
							_listChildNodeDataViews.Add (fragment);
							// Barcode fragments are also registered with the activity in a list
							// created on first use. This method never clears that list, so each
							// call that builds barcodes appends more.
							if (this.activity.listBarCodeFragments == null) { this.activity.listBarCodeFragments = new List<NodeVoucherBarCodeFragment> (); }
							this.activity.listBarCodeFragments.Add (fragment);
						}
					} else if (childNode is Node.Voucher.Countdown) {
						//if voucher is active, then show countdown
						if (this.activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.active) {
							string fragTag = "NodeVoucherCountdownFragment-" +  childNode.ID;
							NodeVoucherCountdownFragment fragment = NodeVoucherCountdownFragment.newInstance (childNode, fragTag, 0.0f);
							_listChildNodeDataViews.Add (fragment);
						}
					} else if (childNode is Node.Voucher.FlashPass) {
						//if voucher is unavailable or expired, then show flashpass
						if (this.activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.unavailable || this.activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.expired) {
							string fragTag = "NodeVoucherFlashPassFragment-" +  childNode.ID;
							NodeVoucherFlashPassFragment fragment = NodeVoucherFlashPassFragment.newInstance (childNode, fragTag);
							_listChildNodeDataViews.Add (fragment);
						}
					} else {
						// A leftover node whose Type is "Node.Group" gets a section header. A
						// ContextItem gets nothing, and any other node gets the generic node
						// fragment.
						if (childNode.Type == "Node.Group") {
							//if chidnode is a group node, create a section header fragment
							string fragTag = "Browser_SectionHeader_Fragment-" +  childNode.ID;
							Browser_SectionHeader_Fragment fragment = Browser_SectionHeader_Fragment.newInstance (childNode, fragTag, 0.0f);
							_listChildNodeDataViews.Add (fragment);
						} else {
							//contextitem stays hidden
							if (!(childNode is Node.FormControls.ContextItem)) {
								//this should catch unknown nodes too!
								string fragTag = "Browser_Node_Fragment-" + childNode.ID;
								Browser_Node_Fragment fragment = Browser_Node_Fragment.newInstance(node: childNode, tag: fragTag, width: this.DrawerWidthPx, isWide: false);
								_listChildNodeDataViews.Add (fragment);
							}
						}
					}
				});
			}
			return _listChildNodeDataViews;
		}
			
		/// <summary>
		/// Rebuilds the filtered node list and compares it with the current fragments by node ID.
		/// Suppose fragments exist for A, B and C and the new data holds A, C and D: A and C are
		/// updated in place, a fragment is built and added for D, and B's fragment is removed.
		/// </summary>
		public void UpdateViewData()
		{
			//build collections of fragments to add or remove, based on changes to underlying data
			this.listChildNodeData.Clear ();
			this.PopulateListChildNodeData ();

			//update list of nodes to find those that are duplicates and require an update (not remove+add)
			this.listRefreshedChildDataViewsToUpdate = new List<Core.Browser_Base_Fragment> ();
			this.listRefreshedChildDataViewsToUpdate = listChildNodeDataViews.Where (n => listChildNodeData.Any(n2 => n2.ID == n.node.ID)).ToList ();
			if (this.listRefreshedChildDataViewsToUpdate.Count > 0) {
				this.listRefreshedChildDataViewsToUpdate.ForEach(childFragment => {
					// Each kept fragment receives the node fetched again from the activity's
					// NodeStore by ID, not the instance held in listChildNodeData.
					INode updatedData = this.activity.NodeStore.NodeWithID(childFragment.node.ID);
					childFragment.UpdateContent(updatedData);
				});
			}
				
			// Nodes that never produce a fragment, such as a ContextItem, have no matching view.
			// They therefore count as new on every refresh and are passed to
			// ReturnChildNodeDataViews again.
			this.listRefreshedChildNodesToAdd = listChildNodeData.Where (n => !listChildNodeDataViews.Any (n2 => n2.node.ID == n.ID)).ToList ();
			List<Core.Browser_Base_Fragment> listRefreshedChildDataViewsToAdd = new List<Core.Browser_Base_Fragment>();
			listRefreshedChildDataViewsToAdd = ReturnChildNodeDataViews (listRefreshedChildNodesToAdd);
			// The new fragments are merged into the list before removals are worked out. Their IDs
			// are all in the new data, so none of them can be picked for removal.
			this.listChildNodeDataViews = listChildNodeDataViews.Union (listRefreshedChildDataViewsToAdd).ToList();

			Android.Support.V4.App.FragmentTransaction fragmentTransaction = this.ChildFragmentManager.BeginTransaction();
			listRefreshedChildDataViewsToAdd.ForEach (childFragment => {
				fragmentTransaction.Add (flowLayoutView.Id, childFragment, childFragment.tagName);
				// Adds and removes share one transaction and one fade transition, so they appear
				// together.
				fragmentTransaction.SetTransition(Android.Support.V4.App.FragmentTransaction.TransitFragmentFade);
			});

			Utilities.ConsoleLog ("items to ADD: " + listRefreshedChildDataViewsToAdd.Count());

			//list of old fragments to remove
			this.listRefreshedChildDataViewsToRemove = listChildNodeDataViews.Where (n => !listChildNodeData.Any (n2 => n2.ID == n.node.ID)).ToList ();
			listRefreshedChildDataViewsToRemove.ForEach (childFragment => {
				fragmentTransaction.Remove (childFragment);
				fragmentTransaction.SetTransition(Android.Support.V4.App.FragmentTransaction.TransitFragmentFade);
			});
			Utilities.ConsoleLog ("items to REMOVE: " + listRefreshedChildDataViewsToRemove.Count());

			// The transaction is not committed when the activity is finishing. The list below is
			// pruned either way.
			if (!this.activity.IsFinishing) {
				fragmentTransaction.CommitAllowingStateLoss ();
			}

			// Removal goes by ID through a HashSet, which drops every listed fragment sharing a
			// removed ID.
			HashSet<string> nodeIDToRemove = new HashSet<string>(listRefreshedChildDataViewsToRemove.Select(f => f.node.ID));
			listChildNodeDataViews.RemoveAll(f => nodeIDToRemove.Contains(f.node.ID));

			//updates existing fragments - last line of defence
			if (listRefreshedChildDataViewsToUpdate.Count > 0 && listRefreshedChildNodesToAdd.Count == 0 && listRefreshedChildDataViewsToRemove.Count == 0) { this.activity.RunOnUiThread (()=>{ flowLayoutView.RequestLayout(); }); }
		}

		/// <summary>
		/// These lifecycle overrides only pass through to the base class.
		/// </summary>
		public override void OnResume ()
		{
			base.OnResume ();
		}

		public override void OnPause ()
		{
			base.OnPause ();
		}
		public override void OnDestroy ()
		{
			base.OnDestroy ();
		}
	}
}
