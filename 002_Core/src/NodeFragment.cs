/*
 * Shows one node as a tappable cell inside an ActivityFragmentView. newInstance stores the node, a
 * tag name and the parent width; OnCreateView inflates the cell, applies container styles, then
 * SetUpView fills icon, title, subtitle, price and text alignment from the node's Tags and
 * CellStyle. Click handling follows the node type: a plain Node leaf gets no handler, a
 * form-control button goes through an optional confirmation to Submit, and other nodes navigate
 * directly. Submit asks NavigationProcessor for a response node and opens it, and a button marked
 * DisableOnClick stays disabled until OnResume finds its ID in the application's
 * ControlsToReEnableByClientAction.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Support.V4.App;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using System.Collections.Generic;
using System.Threading;
using System.Timers;


namespace Core
{
	public class NodeFragment: Android.App.Fragment{

		/// <summary>
		/// Set in OnAttach; OnCreateView and Submit need it before they run.
		/// </summary>
		public ActivityFragmentView activity;
		/// <summary>
		/// When null, OnCreateView returns the inflated layout with no styling or click handling.
		/// </summary>
		public INode node;
		public string tagName;

		private View _fragmentView;

		public CoreApplication app;

		private LinearLayout layoutTextHolder;
		private ImageView icon;
		private ImageView rightIcon;
		private TextView txtTitle;
		private TextView txtSubtitleOne;

		private BrowserViewHelper.CellStyle cellStyles;

		/// <summary>
		/// Passed to SetContainerStyles; defaults to 0 from newInstance.
		/// </summary>
		public float parentWidthPx = 0;

		private AlertDialog.Builder dialog;

		/// <summary>
		/// Created per Submit only when a SlowRequestMessage tag exists; OnDestroy stops and
		/// disposes it.
		/// </summary>
		public System.Timers.Timer timerSlowRequestMessage;

		/// <summary>
		/// Set by SetUpView when a Style.Icon tag exists; left alignment uses it to make room for
		/// the icon.
		/// </summary>
		private bool renderIcon = false;
		/// <summary>
		/// When true, OnCreateView attaches no click handler at all.
		/// </summary>
		private bool isBucketRemovableItem = false;
		private string bucketRemovableItemBucketID = string.Empty;
		private string foregroundColour = string.Empty;
		/// <summary>
		/// Makes Submit disable the cell and detach its handler after one press.
		/// </summary>
		private bool disableOnClick = false;
		private string strConfirmationMessage = string.Empty;
		private string strSlowRequestMessage = string.Empty;

		public NodeFragment ()
		{
		}


		public static NodeFragment newInstance(INode _node, string _tagName, float _parentWidthPx = 0, bool actAsButton = false)
		{
			NodeFragment fragment = new NodeFragment();
			fragment.node = _node;
			fragment.tagName = _tagName;
			fragment.parentWidthPx = _parentWidthPx;

			return fragment;
		}



		/// <summary>
		/// Assigning also tags the view with the node and tagName, wrapped so it can sit in the
		/// Java-object Tag, so node and tagName should be set before assignment.
		/// </summary>
		public View fragmentView {

			get{

				return _fragmentView;

			}

			set{

				_fragmentView = value;
				FragmentViewTag tag = new FragmentViewTag(node, tagName);
				_fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(tag);

			}

		}


		public override void OnAttach (Android.App.Activity _activity)
		{
			base.OnAttach(_activity);

			// The cast means only an ActivityFragmentView can host this fragment; any other
			// activity throws InvalidCastException here.
			activity = (ActivityFragmentView)_activity;
		}



		public override View OnCreateView (Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Bundle bundle)
		{
			// attachToRoot is false because the fragment manager adds the returned view to the
			// container itself.
			fragmentView = inflater.Inflate(Resource.Layout.layout_node_fragment, container, false);

			try
			{

			if(node != null)
			{
				

				app = (CoreApplication)activity.Application;

				cellStyles = new BrowserViewHelper.CellStyle(node);

				BrowserViewHelper.SetContainerStyles(activity, cellStyles, fragmentView, node.ID, parentWidthPx);


				// SetUpView sets isBucketRemovableItem and rightIcon, both read by the click
				// wiring below, so it must run first.
				SetUpView();

				if(node.Tags != null){
					if(node.Tags.ContainsKey("DisableOnClick")){
						disableOnClick = true;
					}
				}


				if(node.Tags != null)
				{
					if(node.Tags.ContainsKey ("ConfirmationMessage"))
					{
						strConfirmationMessage = node.Tags["ConfirmationMessage"];
					}
				}


				if(node.Tags != null){
					if(node.Tags.ContainsKey ("SlowRequestMessage"))
					{
						strSlowRequestMessage = node.Tags["SlowRequestMessage"];
					}
				}


                // Removable bucket items skip click wiring entirely.
                if(!isBucketRemovableItem)
                {

                // E.g. type "Node" with TreeMode "Leaf" hides the arrow and stays untappable;
                // "Node.FormControls.Button" gets the named handler; any other type, including a
                // non-leaf "Node", navigates on tap.
                if(node.Type == "Node" && node.TreeMode.ToLower() == "leaf")
                {
                    rightIcon.Visibility = ViewStates.Gone;
                }else if (node.Type == "Node.FormControls.Button") {

						// A named method rather than a lambda, so Submit and OnDestroy can detach
						// it and OnResume can reattach it.
						fragmentView.Click += btnFormControlButton_Click;

                }
                else
                {

                        fragmentView.Click +=  delegate {
                            NavigationProcessor.StartNavigationIntent(node, activity);
                        };

                }

                }


				FragmentViewTag tag = new FragmentViewTag(node, tagName);
				fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(tag);
					

			}

			}  catch {
			}


			return fragmentView;
		}


		private void btnFormControlButton_Click(object sender, EventArgs e){

			// With a confirmation message, Submit runs only from the positive button and Cancel
			// just dismisses; otherwise Submit runs at once.
			if (!string.IsNullOrEmpty (strConfirmationMessage)) {

				//Show alert and make the call on positive button click

				dialog = new AlertDialog.Builder(Activity);
				dialog.SetTitle(app.Localisation.GetStringWithKey("AreYouSure"));
				dialog.SetMessage(strConfirmationMessage);
				dialog.SetPositiveButton(app.Localisation.GetStringWithKey("OK"),
					(btnConfirm, de) =>
					{

						Submit();

					});
				dialog.SetNegativeButton(app.Localisation.GetStringWithKey("Cancel"), (btn, de) =>{
					((AlertDialog)btn).Dismiss();
				});

				dialog.Show();

			} else {

				//Initiate request without confirmation alert set
				Submit();

			}

		}


		public void Submit() {

		// The request is sent only when connected; "Connecting" and any other status show a short
		// toast instead.
		if (Utilities.DeviceIsConnected(activity) == Utilities.DeviceConnectionStatus.Connected) {

			// Disabling and detaching the handler blocks repeated presses until OnResume
			// re-enables the control.
			if (disableOnClick) {

				//Give the user a visual cue that they have clicked the button already

				fragmentView.Enabled = false;
				fragmentView.Click -= btnFormControlButton_Click;

			}

			if (
				!string.IsNullOrEmpty (strSlowRequestMessage)) {
				
				// A 3000 ms timer that stops itself on its first Elapsed event.
				timerSlowRequestMessage = new System.Timers.Timer ();
				timerSlowRequestMessage.Interval = 3000; //IMPORTANT
				timerSlowRequestMessage.Enabled = true;
				timerSlowRequestMessage.Start ();

				timerSlowRequestMessage.Elapsed += delegate {

					timerSlowRequestMessage.Stop ();

				};

			}




		// Identifies the request as a control click and names the clicked control by this
		// fragment's node ID.
		var initData = new Dictionary<string, string> {
				{ "InitType", "HandleControlClickEvent" },
				{ "ControlNodeID", this.node.ID }
		};


		// Inside the callback, node is the response node, which hides this fragment's field; a
		// null response does nothing.
		NavigationProcessor.GetNodeForNavAction (
			initData,
			activity,
			node => {

				System.Diagnostics.Debug.WriteLine ("RESPONSE NODE ");

				if (node != null) {

					// Work is posted with RunOnUiThread, so view and activity calls happen on the
					// UI thread whichever thread runs the callback.
					activity.RunOnUiThread (() => {
					
						// A Link response opens the returned link; any other response opens
						// the browser activity on the returned node's ID.
						if (node is Node.Link) {
							NavigationProcessor.StartNavigationIntent (node, activity);
						} else {

							var intent = new Android.Content.Intent();
							intent.SetClass(activity, typeof(ABS_Browser_Activity));
							intent.PutExtra("NodeID", node.ID);
							activity.StartActivity(intent);

						}

					});


				}

			});

		}else if(Utilities.DeviceIsConnected(activity) == Utilities.DeviceConnectionStatus.Connecting)
		{
			Android.Widget.Toast.MakeText(activity, 
				app.Localisation.GetStringWithKey("NetworkConnecting"), ToastLength.Short).Show();
		}else{
			//Toast
			Android.Widget.Toast.MakeText(activity, 
				app.Localisation.GetStringWithKey("NetworkNotConnected"), ToastLength.Short).Show();
		}

	}


		/// <summary>
		/// Requires fragmentView, cellStyles and activity to be set; an exception at any step ends
		/// setup with the view as styled so far.
		/// </summary>
		public void SetUpView(){

			try{

			layoutTextHolder = fragmentView.FindViewById(Resource.Id.layoutTextHolder) as LinearLayout;
			icon = fragmentView.FindViewById(Resource.Id.icon) as ImageView; 
			rightIcon = fragmentView.FindViewById(Resource.Id.rightIcon) as ImageView;

			txtTitle = fragmentView.FindViewById (Resource.Id.title) as TextView;
			txtSubtitleOne = fragmentView.FindViewById (Resource.Id.subtitle_one) as TextView;

			// Below API 21 the list selector background is used only when no cell margin
			// background colour is styled.
			if((int)Android.OS.Build.VERSION.SdkInt < 21){
				if(String.IsNullOrEmpty(cellStyles.strStyleCellMarginBackgroundColor)){
					fragmentView.SetBackgroundResource(Resource.Drawable.list_selector);
				}
			}


			// The default icon box is 50 dp in pixels, e.g. 100 px at density 2.
			var imgViewWidthPx = (int)(50 * activity.Resources.DisplayMetrics.Density);
			var imgViewHeightPx = (int)(50 * activity.Resources.DisplayMetrics.Density);

			if(node.Tags != null)
			{
			if(node.Tags.ContainsKey ("Style.Icon"))
			{

				var strStyleIcon = node.Tags["Style.Icon"];
				if(!string.IsNullOrEmpty(strStyleIcon))
				{
					
					// Both W and H are needed; e.g. W "40" at density 1.5 gives 40 × 1.5 + 0.5 =
					// 60.5, truncated to 60 px.
					if(node.Tags.ContainsKey("Style.Icon.W") && node.Tags.ContainsKey("Style.Icon.H"))
					{
						var tagStyleIconW = Convert.ToInt32(node.Tags["Style.Icon.W"]);
						imgViewWidthPx = (int)(tagStyleIconW * activity.Resources.DisplayMetrics.Density + 0.5f);
						icon.LayoutParameters.Width = imgViewWidthPx;

						var tagStyleIconH = Convert.ToInt32(node.Tags["Style.Icon.H"]);
						imgViewHeightPx = (int)(tagStyleIconH * activity.Resources.DisplayMetrics.Density + 0.5f);
						icon.LayoutParameters.Height = imgViewHeightPx;
					}

						// Image loading is started without waiting, so the method continues while
						// the icon loads.
						Task task = new Task (async () => {
							await BrowserViewHelper.GetImageViewImage(activity, icon, strStyleIcon, imgViewWidthPx, imgViewHeightPx, true);
						});


						task.Start();

						icon.Visibility = ViewStates.Visible;


						// 5 dp of vertical padding around the text, e.g. 10 px at density 2.
						var scale = activity.Resources.DisplayMetrics.Density;
						int pixels = (int) (5 * scale + 0.5f);

						layoutTextHolder.SetPadding (0, pixels, 0, pixels);

					}

                // renderIcon follows the presence of the Style.Icon key, whether or not its value
                // is empty.
                renderIcon = true;

				}
			}


				if(!renderIcon){
				icon.Visibility = ViewStates.Gone;
			}



			// Only the value "1" hides the accessory.
			if(!String.IsNullOrEmpty(cellStyles.strStyleCellHideAccessory)){
				if(cellStyles.strStyleCellHideAccessory == "1")
					rightIcon.Visibility = ViewStates.Gone;
			}

			// With the accessory gone, the text holder's right margin is zeroed so text can extend
			// to the edge.
			if(rightIcon.Visibility == ViewStates.Gone){
				var parms = (RelativeLayout.LayoutParams)layoutTextHolder.LayoutParameters;
				parms.SetMargins(parms.LeftMargin, parms.TopMargin, 0, parms.BottomMargin);
				layoutTextHolder.LayoutParameters = parms;
			}


			if(!String.IsNullOrEmpty(cellStyles.strStyleCellHideLabel)){
				if(cellStyles.strStyleCellHideLabel == "1"){
					txtTitle.Visibility = ViewStates.Gone;
					txtSubtitleOne.Visibility = ViewStates.Gone;
				}
			}

			if(!String.IsNullOrEmpty(cellStyles.strStyleCellFontSize)){
				txtTitle.SetTextSize(Android.Util.ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(cellStyles.strStyleCellFontSize));
			}

			// Without its own size, the subtitle takes the title's converted size minus 3, e.g. 16
			// gives 13.
			if(!String.IsNullOrEmpty(cellStyles.strStyleCellSubtitleFontSize)){
				txtSubtitleOne.SetTextSize(Android.Util.ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(cellStyles.strStyleCellSubtitleFontSize));
			}else{
				if(!String.IsNullOrEmpty(cellStyles.strStyleCellFontSize)){
					txtSubtitleOne.SetTextSize(Android.Util.ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(cellStyles.strStyleCellFontSize) - 3f);
				}
			}


			// This flag is read back in OnCreateView to suppress click handling.
			if(node.Tags != null && node.Tags.ContainsKey("Bucket.RemovableItem")){
				if(!string.IsNullOrEmpty(node.Tags["Bucket.RemovableItem"])){
					isBucketRemovableItem = true;
				}
			}

			if(node.Tags != null && node.Tags.ContainsKey("Bucket.RemovableItem.BucketID")){
				if(!string.IsNullOrEmpty(node.Tags["Bucket.RemovableItem.BucketID"])){
					bucketRemovableItemBucketID = node.Tags["Bucket.RemovableItem.BucketID"];
				}
			}


			txtTitle.Text = Utilities.StripTagsCharArray(Utilities.CleanText(node.Name));

			Android.Graphics.Color textColour;


				if(!string.IsNullOrEmpty(foregroundColour))
				{
					textColour = Utilities.GetColorFromHexString(foregroundColour);


					txtSubtitleOne.SetTextColor(textColour);
					txtTitle.SetTextColor(textColour);

				}


			// A hidden subtitle can be made visible again by the price logic below.
			if(!string.IsNullOrEmpty(node.Subtitle))
			{
				txtSubtitleOne.Text = Utilities.StripTagsCharArray(Utilities.CleanText(node.Subtitle));
			}
			else
			{
				txtSubtitleOne.Visibility = ViewStates.Gone;
			}


			// Font names get ".ttf" appended, e.g. "Roboto" loads "Roboto.ttf"; the subtitle font
			// overrides the cell font for the subtitle only. This inner catch lets a font failure
			// leave price and alignment to run.
			try{
				if(node.Tags != null)
				{
					if(node.Tags.ContainsKey("Style.Cell.FontName"))
					{

						//applicationg font based on the node.Tags data
						var fontCell = app.GetTypeFace(activity, node.Tags["Style.Cell.FontName"] + ".ttf");
						if(fontCell != null){
							txtTitle.SetTypeface(fontCell, Android.Graphics.TypefaceStyle.Normal);
							txtSubtitleOne.SetTypeface(fontCell, TypefaceStyle.Normal);
						}

					}

					if(node.Tags.ContainsKey("Style.Cell.Subtitle.FontName"))
					{
						var fontCellSubtitle = app.GetTypeFace(activity, node.Tags["Style.Cell.Subtitle.FontName"] + ".ttf");
						if(fontCellSubtitle != null)
							txtSubtitleOne.SetTypeface(fontCellSubtitle, TypefaceStyle.Normal);  
					}
				}
			}catch{
			}


			// With SuppressRelativePriceDisplay on and any descendant priced non-zero, the
			// subtitle reads "TapForPrices". Otherwise a positive price shows as prefix plus N2
			// invariant text, e.g. 1234.5 gives "1,234.50", with "From " in front when a priced
			// descendant exists; zero or negative prices hide it.
			if(node is Node.Orderable.Purchaseable)
			{
				var purchaseableDescendants = app.NodeStore.Descendants(node.ID, "Node.Orderable.Purchaseable");
				var nonZeroPriceStructureExists = purchaseableDescendants.Any (n => (n as Node.Orderable.Purchaseable).Price != 0);

				if(nonZeroPriceStructureExists && app.SuppressRelativePriceDisplay)
				{
					txtSubtitleOne.Text = app.Localisation.GetStringWithKey("TapForPrices");
					txtSubtitleOne.Visibility = ViewStates.Visible;
				}
				else
				{
					try{
					if(((Node.Orderable.Purchaseable)node).Price > 0)
					{

						if(!app.SuppressRelativePriceDisplay && nonZeroPriceStructureExists)
						{
							txtSubtitleOne.Text = app.Localisation.GetStringWithKey("From") + " " + app.Localisation.GetStringWithKey("CurrencyPrefixSymbol") + ((Node.Orderable.Purchaseable)node).Price.ToString("N2",System.Globalization.CultureInfo.InvariantCulture);
						}else
						{
								txtSubtitleOne.Text = app.Localisation.GetStringWithKey("CurrencyPrefixSymbol") + ((Node.Orderable.Purchaseable)node).Price.ToString("N2",System.Globalization.CultureInfo.InvariantCulture);
						}
						txtSubtitleOne.Visibility = ViewStates.Visible;
					}else{
						txtSubtitleOne.Visibility = ViewStates.Gone;
					}

					}catch(Exception)
					{
						// If building the localised price text throws, the raw price followed by "
						// GBP" is shown instead.
						txtSubtitleOne.Text = ((Node.Orderable.Purchaseable)node).Price.ToString() + " GBP";
						txtSubtitleOne.Visibility = ViewStates.Visible;
					}
				}
			}


			// Values other than left, center and right keep the layout's default alignment.
			switch(cellStyles.strStyleCellTextAlign)
			{
			case "left":

				txtTitle.Gravity = GravityFlags.Left;
				txtSubtitleOne.Gravity = GravityFlags.Left;

				txtTitle.Gravity = GravityFlags.CenterVertical;
				txtSubtitleOne.Gravity = GravityFlags.CenterVertical;

				var leftParams = (RelativeLayout.LayoutParams)layoutTextHolder.LayoutParameters;
				leftParams.AddRule(LayoutRules.AlignParentLeft);
				layoutTextHolder.LayoutParameters = leftParams;

                                        // The text is pushed right by 50 × the host's density to
                                        // clear the icon, e.g. 100 px at density 2.
                                        if(renderIcon)
                                        {
                                            var iconPx = 50;
                                        	var density = activity.activityDensity;
						    var dpWidthIcon = (int)(iconPx * density);
                                            	var layoutTextHolderParams = (RelativeLayout.LayoutParams)layoutTextHolder.LayoutParameters;

                                        	layoutTextHolderParams.SetMargins(dpWidthIcon, layoutTextHolderParams.TopMargin, layoutTextHolderParams.RightMargin, layoutTextHolderParams.BottomMargin);
                                        layoutTextHolder.LayoutParameters = layoutTextHolderParams;
                                        }
				break;
			case "center":
				txtTitle.Gravity = GravityFlags.Center;
				txtSubtitleOne.Gravity = GravityFlags.Center;


                var centerParams = (RelativeLayout.LayoutParams)layoutTextHolder.LayoutParameters;
                centerParams.AddRule(LayoutRules.CenterInParent);
                layoutTextHolder.LayoutParameters = centerParams;

				break;
			case "right":

				txtTitle.Gravity = GravityFlags.Right;
				txtSubtitleOne.Gravity = GravityFlags.Right;

				txtTitle.Gravity = GravityFlags.Right | GravityFlags.CenterVertical;
				txtSubtitleOne.Gravity = GravityFlags.Right | GravityFlags.CenterVertical;

				var rightParams = (RelativeLayout.LayoutParams)layoutTextHolder.LayoutParameters;
				rightParams.AddRule(LayoutRules.AlignParentRight);
				layoutTextHolder.LayoutParameters = rightParams;
				break;
			}

			}catch{
				

			}

		}


		public override void OnActivityCreated (Bundle bundle)
		{
			base.OnActivityCreated (bundle);
		}


		public override void OnDestroyView ()
		{
			base.OnDestroyView ();
		}


		public override void OnCreateContextMenu (IContextMenu menu, View view, IContextMenuContextMenuInfo menuInfo)
		{
			base.OnCreateContextMenu (menu, view, menuInfo);
		}



		public override void OnPause ()
		{
			base.OnPause ();

		}


		public override void OnResume ()
		{
			base.OnResume ();




			try {

				// Re-enabling applies only to disable-on-click buttons whose ID the application
				// has listed. Removing the ID makes each listing re-enable the button once.
				if (node.Type == "Node.FormControls.Button") {
					if (disableOnClick) {

						var applicationCore = (CoreApplication)Activity.Application;
						if (applicationCore.ControlsToReEnableByClientAction.Contains (node.ID)) {



							fragmentView.Enabled = true;
							fragmentView.Click += btnFormControlButton_Click;
							applicationCore.ControlsToReEnableByClientAction.Remove (node.ID);

						}
					}
				}

						

			}catch {
				
			}

		}

		public override void OnDestroy() 
		{

			base.OnDestroy();

			try{

				// Detaches the named click handler and stops and disposes any slow-request timer;
				// other node types have neither.
				if(node != null)
				{
			
					if (node.Type == "Node.FormControls.Button") {

						if (fragmentView != null) {
							fragmentView.Click -= btnFormControlButton_Click;
						}

						if (timerSlowRequestMessage != null) {
							timerSlowRequestMessage.Stop ();
							timerSlowRequestMessage.Dispose ();
						}

					}
				}

				}catch{

				}
		}

	}

}
