/*
 * Activity that shows the direct children of a node, named by the Intent's NodeID extra, as
 * NodeView rows added straight into the layoutMenu container. OnCreate measures the screen, reads
 * the node and its children from the application's node store, picks a layout, and passes each row
 * the pixel width and the root's body foreground colour. NodeView's setup casts its context to
 * this class, so these rows rely on being hosted here. The ICoreActivity members supply the node
 * store, a bitmap cache and UI-thread dialogs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Content.PM;

namespace Core {
	[Activity(Label = "ActivityNodeView")]			
	public class ActivityNodeView : Activity, ICoreActivity {
		CoreApplication app;
		public INode nodeRoot;
		public IEnumerable<INode> listNodes = null;
		public IEnumerable<INode> listChildren = null;

		/// <summary>
		/// Per-activity image cache returned by BitmapCache; it is empty until something fills it.
		/// </summary>
		IDictionary<string, Android.Graphics.Bitmap> _dictBitmapCache = new Dictionary<string, Android.Graphics.Bitmap>();

		protected override void OnCreate(Bundle bundle) {
			base.OnCreate(bundle);

			app = (CoreApplication)Application;

			// Fills activityWidthPx before it is passed to every NodeView below.
			GetMetrics ();

			String strNodeID = Intent.GetStringExtra("NodeID");
			nodeRoot = app.NodeStore.NodeWithID (strNodeID);
			listNodes = app.NodeStore.Children (strNodeID);
			// Children of nodeRoot sorted by SortOrder then Name, with duplicate IDs reduced to
			// the first one in that order; the DistinctBy part is lazy and re-runs on each
			// enumeration.
			listChildren = new List<INode>(listNodes.Where (n => n.ParentID == nodeRoot.ID).OrderBy(node => node.SortOrder).ThenBy (node => node.Name)).DistinctBy (n => n.ID);


			// Only the exact ID "Flow" selects MenuFlow; any other value, null included, selects
			// MenuFlowGrid.
			if (Intent.GetStringExtra ("NodeID") == "Flow") {
				SetContentView (Resource.Layout.MenuFlow);
			} else {
				SetContentView (Resource.Layout.MenuFlowGrid);
			}

			ViewGroup layoutMenu = FindViewById (Resource.Id.layoutMenu) as ViewGroup;

			// The root's Style.Body.ForegroundColor tag becomes the default text colour for every
			// row; it stays empty when the tag is absent, and each row then uses only its own cell
			// colour.
			var strStyleBodyForegroundColor = string.Empty;
			if(nodeRoot.Tags.ContainsKey("Style.Body.ForegroundColor")) strStyleBodyForegroundColor = nodeRoot.Tags["Style.Body.ForegroundColor"];

			// Both layouts must contain layoutMenu, or AddView fails on null; the whole child list
			// is added ten times in order.
			for (int i = 0; i < 10; i++) {
				foreach (var childNode in this.listChildren) {
					View currentView = new NodeView (this, childNode, activityWidthPx, strStyleBodyForegroundColor);
					layoutMenu.AddView (currentView);
				}
			}
		}

		#region ICoreActivity implementation

		public NodeStore NodeStore { get { return app.NodeStore; } }

		public IDictionary<string, Android.Graphics.Bitmap> BitmapCache { get { return _dictBitmapCache; } }

		public bool activityCreated {get; set;}
		public string activityRefTrackingID {get; set;}
		public bool activityIsPaused {get; set;}

		public void ShowToast (string title) { RunOnUiThread (() => Toast.MakeText (this, title, ToastLength.Long).Show ()); }
		/// <summary>
		/// The dialog is shown only if the activity is not finishing, and its button can also close
		/// the activity when finish is true.
		/// </summary>
		public void ShowDialog (string title, string msg, bool finish = false) { if (!IsFinishing) RunOnUiThread (() => new AlertDialog.Builder (this).SetTitle (title).SetMessage (msg).SetNeutralButton (app.Localisation.GetStringWithKey ("OK"), (sender, e) => { ((Dialog)sender).Dismiss (); if (finish) Finish (); }).Show ()); }
		public void ShowProgress (string Message) {ShowProgress (Message, app.Localisation.GetStringWithKey ("PleaseWait"));}
		public void ShowProgress (string Message, bool IsCancelable) {ShowProgress (Message, app.Localisation.GetStringWithKey ("PleaseWait"), IsCancelable);}
		ProgressDialog pd;
		public void ShowProgress (string Message, string Title) { ShowProgress (Message, Title, false); }
		/// <summary>
		/// The first call creates pd on the UI thread and later calls reuse it, changing only the
		/// message and whether it can be cancelled.
		/// </summary>
		public void ShowProgress (string Message, string Title, bool IsCancelable) { RunOnUiThread (() => { if (IsFinishing) return; if (pd == null) pd = new ProgressDialog (this); pd.SetMessage (Message); pd.Indeterminate = true; pd.SetCancelable (IsCancelable); pd.Show (); }); }
		public void ShowProgressWithTitle (string Message, string Title) { }
		/// <summary>
		/// Hide keeps the dialog object, so the next ShowProgress shows the same instance again.
		/// </summary>
		public void HideProgress () { RunOnUiThread (() => { if (pd != null) pd.Hide (); }); }
		public string GetString (int ResId) { return ""; }
		public void FinishActivity () { Finish (); }
		public void GetMetrics () {
			var display = WindowManager.DefaultDisplay;
			var outMetrics = new DisplayMetrics();
			display.GetMetrics(outMetrics);
			activityDensity = Resources.DisplayMetrics.Density;
			// Density comes from Resources while pixels come from the default display, e.g. 1920
			// px at density 3 gives 640 dp high.
			activityHeightDp = outMetrics.HeightPixels / activityDensity;
			activityHeightPx = outMetrics.HeightPixels;
			activityWidthDp = outMetrics.WidthPixels / activityDensity;
			activityWidthPx = outMetrics.WidthPixels;
		}
		public float activityWidthPx {get; set;}
		public float activityDensity {get; set;}
		public float activityWidthDp {get; set;}
		public float activityHeightDp {get; set;}
		public float activityHeightPx {get; set;}

		public void SessionReset() {}
		public void SessionResetVouchers() {}
		public void SessionExpireVouchers(string voucherIDs) {}

		public void ShowSessionReset(bool emptySessionResetDisplayMsg) { }

		public void ShowBlockingDialog(string msg) { }
		public void ShowBlockWarningDialog(string msg) { }
		public void HideBlockingDialog() { }
		public void RefreshView() { }
				
		#endregion
	}
}
