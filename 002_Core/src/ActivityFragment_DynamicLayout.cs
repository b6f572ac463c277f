/*
 * Builds a screen from one node in the application's node store. OnCreate reads the NodeID extra,
 * looks up that node and its children, picks a layout and adds a Node_Dynamic_Fragment per child
 * into rootContainerView in one fragment transaction. GetMetrics runs before the fragments are
 * created because each fragment is given activityWidthPx. The remaining members serve
 * ICoreActivity, and the toast, dialog and progress helpers post their work to the UI thread
 * through the single ProgressDialog created in OnCreate.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V4;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using Android.Net;
using Android.Provider;
using Android.Graphics;
using System.Linq;
using Java.Util;
using ZXing.Mobile;
using Android.Graphics.Drawables;
using Android.Com.Braintreepayments.Api;
using Xamarin.Auth;
using Org.Json;
using Newtonsoft.Json;
using Org.BouncyCastle.Utilities.Encoders;


using Newtonsoft.Json.Linq;
using Uri = Android.Net.Uri;
using Com.Braintreepayments.Api.Models;
using Com.Braintreepayments.Cardform.View;
using Com.Braintreepayments.Api.Interfaces;
using Android.App.Job;
using System.Collections;
using System.Timers;
using Android.Webkit;
using ChipDNADirect;


namespace Core {
	[Activity(Label = "ActivityFragmentView")]
	public class ActivityFragment_DynamicLayout: Base_Dynamic_Activity, ICoreActivity {

		/// <summary>
		/// Every node the store returns as a child of the requested ID; listChildren is the
		/// filtered, sorted view of it that is actually rendered.
		/// </summary>
		public IEnumerable<INode> listNodes = null;
		public IEnumerable<INode> listChildren = null;

		private CoreApplication app;

		public INode nodeRoot;

		IDictionary<string, Bitmap> _dictBitmapCache = new Dictionary<string, Bitmap>();
		public IDictionary<string, Bitmap> BitmapCache { get { return _dictBitmapCache; } }

		IDictionary<string, Typeface> _dictTypefaceCache = new Dictionary<string, Typeface>();
		public IDictionary<string, Typeface> TypefaceCache { get { return _dictTypefaceCache; } }


		public bool activityRemovableItemRefreshCheckout = false;






		protected override void OnCreate(Bundle bundle) {





			// The theme is set before base.OnCreate so it is in force when views are inflated.
			this.SetTheme(Resource.Style.MyMaterial_Theme);

			

			base.OnCreate(bundle);

			app = (CoreApplication)this.Application;

			// Must precede fragment creation, which reads activityWidthPx.
			GetMetrics();

			var NodeID = this.Intent.GetStringExtra ("NodeID");

			nodeRoot = app.NodeStore.NodeWithID (NodeID);
			listNodes = app.NodeStore.Children (NodeID);

			// Keeps only direct children of the root, ordered by SortOrder then Name, and for a
			// repeated ID keeps the first in that order; e.g. two entries with ID "a" leave one.
			listChildren = listNodes.Where (n => n.ParentID == nodeRoot.ID).OrderBy (node => node.SortOrder).ThenBy (node => node.Name).ToList().DistinctBy(n => n.ID);

			// Only the "Flow" node ID chooses the flow layout.
			if (this.Intent.GetStringExtra ("NodeID") == "Flow") {
				this.SetContentView (Resource.Layout.layout_activity_flow);
			} else {
				this.SetContentView (Resource.Layout.layout_activity_dynamic);
			}
				

			// Created here, so the progress helpers depend on OnCreate having run.
			pd = new ProgressDialog(this);

			string styleForegroundColour = string.Empty;
			if (nodeRoot.Tags.ContainsKey ("Style.Body.ForegroundColor"))
				styleForegroundColour = nodeRoot.Tags ["Style.Body.ForegroundColor"];
			 




			// All fragments go into one transaction and are added to rootContainerView in
			// iteration order.
			var ft = SupportFragmentManager.BeginTransaction();


			int nodeCount = 0;

			// Five passes over the same children, so each child gets five fragments and nodeCount
			// ends at five times the child count; e.g. 4 children give 20.
			for(int i = 0; i<5; i++){
				foreach (INode node in listChildren) {

					var f3 = Node_Dynamic_Fragment.newInstance (node, node.ID, activityWidthPx, false);

					ft.Add(Resource.Id.rootContainerView, f3);

					nodeCount++;
				}
			}

			// Commit schedules the transaction, so the fragments attach after OnCreate returns,
			// not here.
			ft.Commit ();


			RunOnUiThread (() => {

				Toast.MakeText(this, nodeCount.ToString() + " nodes rendered", ToastLength.Long).Show();

			});

		}


		public NodeStore NodeStore { get { return app.NodeStore; } }



		public bool activityCreated { get; set; }

		public string activityRefTrackingID { get; set; }

		public bool activityIsPaused { get; set; }

		public void ShowToast(string title)
		{
			RunOnUiThread(() => Toast.MakeText(this, title, ToastLength.Long).Show());
		}

		public void ShowDialog(string title, string msg, bool finish = false )
		{
			// Nothing is shown once the activity is finishing; the OK button dismisses the dialog
			// and, when finish is true, also closes the activity.
			if (!IsFinishing) RunOnUiThread(() => new Android.Support.V7.App.AlertDialog.Builder(this).SetTitle(title).SetMessage(msg).SetNeutralButton(app.Localisation.GetStringWithKey("OK"), (sender, e) => { ((Dialog)sender).Dismiss(); if (finish) Finish(); }).Show());
		}


		/// <summary>
		/// The shorter overloads chain down to the four-argument one, supplying the localised
		/// "PleaseWait" text and non-cancelable as defaults.
		/// </summary>
		public void ShowProgress(string Message)
		{
			ShowProgress(Message, app.Localisation.GetStringWithKey("PleaseWait"));
		}

		public void ShowProgress(string Message, bool IsCancelable)
		{
			ShowProgress(Message, app.Localisation.GetStringWithKey("PleaseWait"),IsCancelable);
		}


		public void ShowProgress(string Message, string Title)
		{
			ShowProgress(Message, Title, false);
		}


		public void ShowProgress(string Message, string Title, bool IsCancelable)
		{
			// IsFinishing is checked inside the posted action because the activity may start
			// finishing between the call and the action running.
			RunOnUiThread(() => { if (IsFinishing) return; pd.SetMessage(Message); pd.Indeterminate = true; pd.SetCancelable(IsCancelable); pd.Show(); });
		}



		public void ShowProgressWithTitle(string Message, string Title)
		{
		}

		public void HideProgress() 
		{
			// Hide keeps the dialog instance, so a later ShowProgress reuses it.
			RunOnUiThread(() => pd.Hide());
		}


		public string GetString(int ResId)
		{
			return "";
		}












		public void FinishActivity ()
		{
			Finish ();
		}


		/// <summary>
		/// Pixel sizes come from the default display; dp values divide them by density, e.g. 1080
		/// px wide at density 3 gives 360 dp.
		/// </summary>
		public void GetMetrics() {
			Display d = this.WindowManager.DefaultDisplay;
			Android.Util.DisplayMetrics dms = new Android.Util.DisplayMetrics ();
			d.GetMetrics (dms);

			this.activityDensity = this.Resources.DisplayMetrics.Density;
			this.activityHeightDp = dms.HeightPixels / this.activityDensity;
			this.activityHeightPx = dms.HeightPixels;
			this.activityWidthDp = dms.WidthPixels / this.activityDensity;
			this.activityWidthPx = dms.WidthPixels;
		}

		public float activityWidthPx { get; set; }
		public float activityDensity { get; set; }
		public float activityWidthDp { get; set; }
		public float activityHeightDp { get; set; }
		public float activityHeightPx { get; set; }

		public void SessionReset()
		{
		}

		public void SessionResetVouchers()
		{
		}

		public void SessionExpireVouchers(string voucherIDs)
		{
		}

		public void ShowSessionReset(bool emptySessionResetDisplayMsg)
		{

		}
			
		public void ShowBlockingDialog(string msg) {
		}

		public void ShowBlockWarningDialog(string msg) {}

		public void HideBlockingDialog() {
		}

		public void RefreshView() {
			
		}

	}
}
