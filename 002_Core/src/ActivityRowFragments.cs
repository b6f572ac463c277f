/*
 * Builds a screen of rows for the children of the node whose ID arrives in the intent extra
 * "NodeID", and places one Node_Dynamic_Fragment per child into those rows. OnCreate reads the
 * screen size first, then loads and sorts the children, and then packs them into rows in
 * PopulateRowLayouts by their "Style.Cell.Width" percentage. Each row is stored as a key of
 * "nodeID~pixelWidth" entries joined by '|', paired with an empty LinearLayout. The layouts are
 * added to the host, and then a single fragment transaction fills them. The rest of the class
 * provides dialog, progress and metric members for ICoreActivity, many of them empty.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Android.OS;
using Android.Util;
using Android.Webkit;
using Android.Views;
using Android.Support.V4.App;
using Android.Support.V7.App;

using File = Java.IO.File;
using ContentValues = Android.Content.ContentValues;

namespace Core
{
	[Activity(Label = "ActivityRowFragments")]
	public class ActivityRowFragments : Base_Dynamic_Activity, ICoreActivity
	{
		CoreApplication app;
		public INode nodeRoot = null;
		ScrollView scrollView;
		LinearLayout layoutHost;

		public IEnumerable<INode> listNodes = null;
		public IEnumerable<INode> listChildren = null;
		/// <summary>
		/// Handed out through BitmapCache as this same dictionary instance, so callers share and
		/// change one cache per activity.
		/// </summary>
		IDictionary<string, Bitmap> _dictBitmapCache = new Dictionary<string, Bitmap>();
		public IDictionary<string, Bitmap> BitmapCache { get { return _dictBitmapCache; } }

		/// <summary>
		/// Kept in creation order; each key holds the node IDs and pixel widths of one row, and the
		/// value is the layout that receives that row's fragments.
		/// </summary>
		public List<KeyValuePair<string, LinearLayout>> listRowLayouts = new List<KeyValuePair<string, LinearLayout>>();

		public bool activityRemovableItemRefreshCheckout = false;

		IDictionary<string, Typeface> _dictTypefaceCache = new Dictionary<string, Typeface>();
		public IDictionary<string, Typeface> TypefaceCache { get { return _dictTypefaceCache; } }

		protected override void OnCreate(Bundle bundle)
		{
			SetTheme(Resource.Style.EomAppTheme);
			base.OnCreate(bundle);

			app = (CoreApplication)Application;

			// Must run before PopulateRowLayouts, because the pixel widths in the row keys are
			// computed from activityWidthPx.
			GetMetrics();

			string NodeID = this.Intent.GetStringExtra("NodeID");
			nodeRoot = app.NodeStore.NodeWithID(NodeID);

			listNodes = app.NodeStore.Children(NodeID);
			// Keeps only direct children of the root, ordered by SortOrder and then Name, with
			// duplicate IDs dropped.
			listChildren = listNodes.Where(n => n.ParentID == nodeRoot.ID).OrderBy(node => node.SortOrder).ThenBy(node => node.Name).ToList().DistinctBy(n => n.ID);

			SetContentView(Resource.Layout.layout_test);

			scrollView = FindViewById<ScrollView>(Resource.Id.scrollview);
			layoutHost = FindViewById<LinearLayout>(Resource.Id.layoutHost);

			PopulateRowLayouts();

			// Row layouts join the view hierarchy before the transaction below is committed, so
			// each generated container Id can be found when the fragments attach.
			if (listRowLayouts.Count > 0)
			{
				listRowLayouts.ForEach(rowItem =>
				{
					layoutHost.AddView(rowItem.Value);
				});
			}

			Android.Support.V4.App.FragmentTransaction ft = SupportFragmentManager.BeginTransaction();

			listRowLayouts.ForEach(rowItem =>
			{
				// Decodes a row key such as "a~540|b~324" into one entry per node, and adds one
				// fragment per entry to that row's container.
				string[] widthIDs = rowItem.Key.Split('|');
				for (int i = 0; i < widthIDs.Count(); i++)
				{
					string[] widthID = widthIDs[i].Split('~');
					INode n = NodeStore.NodeWithID(widthID[0]);
					int width = int.Parse(widthID[1]);
					Node_Dynamic_Fragment fragment = Node_Dynamic_Fragment.newInstance(n, n.ID, this.activityWidthPx, false);
					ft.Add(rowItem.Value.Id, fragment);
				}
			});

			ft.Commit();

			// Creates the dialog that ShowProgress and HideProgress use, so those calls depend on
			// OnCreate having reached this point.
			pd = new ProgressDialog(this);
			string styleBodyForegroundColor = string.Empty;
			if (nodeRoot.Tags.ContainsKey("Style.Body.ForegroundColor")) styleBodyForegroundColor = nodeRoot.Tags["Style.Body.ForegroundColor"];
		}

		public void PopulateRowLayouts()
		{
			// Starts at 1 and goes up by one for each row added; the value is shown in a toast
			// when packing ends.
			int rowNumber = 1;
			int remainder = 0;

			string rowID = string.Empty;
			string rowText = string.Empty;
			foreach (INode node in listChildren)
			{
				// Children with a width tag are packed side by side. Children without one get a
				// full-width row of their own.
				if (node.Tags != null && node.Tags.ContainsKey("Style.Cell.Width"))
				{
					int width = 0; // From percentage string to int.
					string widthText = node.Tags["Style.Cell.Width"];
					// Drops the last character, as in "50%" to "50". If parsing fails, width is 0.
					if (int.TryParse(widthText.Remove((widthText.Length - 1)), out width))
					{
					}
					// A child tagged exactly 100 is skipped and gets no row.
					if (width == 100) continue;
					// Example at 1080 px with widths 50, 30 and 40: after 50 and 30 the pending
					// key is "a~540|b~324|". Adding 40 would reach 120, so that key is closed as
					// one row, and c starts a new pending key at 40.
					if (remainder + width > 100 && rowID != string.Empty)
					{
						rowID = rowID.TrimEnd('|');
						listRowLayouts.Add(new KeyValuePair<string, LinearLayout>(rowID, CreateRowLayout(rowID, rowText)));
						rowID = string.Empty;
						rowText = string.Empty;
						remainder = 0;
						rowNumber++;
					}
					remainder += width;
					// A row closes when the running total reaches 100; pending entries that this
					// child would push past 100 are closed first. Entries still pending when the
					// loop ends get no row.
					if (remainder >= 100)
					{
						// activityWidthPx is a float, so the division keeps fractions; 50% of 1080
						// gives 540.
						int pixelWidth = (int)Math.Round(width * (activityWidthPx / 100), 0);
						rowID += node.ID + "~" + pixelWidth; ;
						rowText += node.Name + "|";

						LinearLayout rowLayout = CreateRowLayout(rowID, rowText);
						listRowLayouts.Add(new KeyValuePair<string, LinearLayout>(rowID, rowLayout));

						rowID = string.Empty;
						rowText = string.Empty;
						remainder = 0;
						rowNumber++;
					}
					else
					{
						int pixelWidth = (int)Math.Round(width * (activityWidthPx / 100), 0);
						rowID += node.ID + "~" + pixelWidth + "|";
						rowText += node.Name + "|";
					}
				}
				else
				{
					// Pending percentage entries are closed into their own row first, and
					// remainder is reset.
					if (rowID != string.Empty)
					{
						rowID = rowID.TrimEnd('|');
						listRowLayouts.Add(new KeyValuePair<string, LinearLayout>(rowID, CreateRowLayout(rowID, rowText)));
						rowNumber++;
					}
					remainder = 0;
					rowID = node.ID + "~" + activityWidthPx;
					rowText = node.Name;
					LinearLayout rowLayout = CreateRowLayout(rowID, rowText);
					listRowLayouts.Add(new KeyValuePair<string, LinearLayout>(rowID, rowLayout));
					rowID = string.Empty;
					rowText = string.Empty;
					rowNumber++;
				}
			}

			RunOnUiThread(() =>
			{
				Toast.MakeText(this, "row count: " + rowNumber, ToastLength.Long).Show();
			});
		}

		public LinearLayout CreateRowLayout(string rowID, string rowText)
		{
			// Ignores rowID and rowText. It returns an empty full-width layout with a fresh view
			// Id that the fragment transaction uses as the container.
			LinearLayout layout = new LinearLayout(this as Context);
			layout.Id = View.GenerateViewId();
			LinearLayout.LayoutParams layoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
			layout.LayoutParameters = layoutParameters;
			return layout;
		}

		/// <summary>
		/// Builds a fixed-pixel-width cell with a random background and a label showing the node
		/// ID.
		/// </summary>
		public LinearLayout CreateChildLayout(string nodeID, int width)
		{
			LinearLayout childLayout = new LinearLayout(this);
			LinearLayout.LayoutParams layoutParameters = new LinearLayout.LayoutParams(width, LinearLayout.LayoutParams.MatchParent);
			childLayout.LayoutParameters = layoutParameters;

			childLayout.SetBackgroundColor(Android.Graphics.Color.ParseColor(Utilities.RandomHexString()));
			TextView text = new TextView(this);
			text.Text = nodeID.ToString();
			LinearLayout.LayoutParams textParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);

			text.LayoutParameters = textParameters;
			childLayout.AddView(text);
			return childLayout;
		}

		public NodeStore NodeStore { get { return app.NodeStore; } }

		public bool activityCreated { get; set; }
		public string activityRefTrackingID { get; set; }
		public bool activityIsPaused { get; set; }
		public void ShowToast(string title)
		{
			RunOnUiThread(() => Toast.MakeText(this, title, ToastLength.Long).Show());
		}
		public void ShowDialog(string title, string msg, bool finish = false)
		{
			// Nothing is shown once the activity is finishing. The OK button dismisses the dialog
			// and also finishes the activity when finish is true.
			if (!IsFinishing) RunOnUiThread(() => new Android.Support.V7.App.AlertDialog.Builder(this).SetTitle(title).SetMessage(msg).SetNeutralButton(app.Localisation.GetStringWithKey("OK"), (sender, e) => { ((Dialog)sender).Dismiss(); if (finish) Finish(); }).Show());
		}

		public void ShowProgress(string Message)
		{
			// The title defaults to the localised "PleaseWait" string, and the cancelable flag
			// defaults to false in the chained overloads.
			ShowProgress(Message, app.Localisation.GetStringWithKey("PleaseWait"));
		}
		public void ShowProgress(string Message, bool IsCancelable)
		{
			ShowProgress(Message, app.Localisation.GetStringWithKey("PleaseWait"), IsCancelable);
		}
		public void ShowProgress(string Message, string Title)
		{
			ShowProgress(Message, Title, false);
		}
		public void ShowProgress(string Message, string Title, bool IsCancelable)
		{
			// The IsFinishing check runs on the UI thread, so a request queued just before the
			// activity finishes shows nothing.
			RunOnUiThread(() => { if (IsFinishing) return; pd.SetMessage(Message); pd.Indeterminate = true; pd.SetCancelable(IsCancelable); pd.Show(); });
		}
		public void ShowProgressWithTitle(string Message, string Title)
		{
		}
		public void HideProgress()
		{
			RunOnUiThread(() => pd.Hide());
		}
		public string GetString(int ResId)
		{
			return "";
		}

		public void FinishActivity()
		{
			Finish();
		}

		/// <summary>
		/// Both sizes come from the default display. The dp values are pixels divided by density,
		/// for example 1080 px at density 3.0 gives 360 dp.
		/// </summary>
		public void GetMetrics()
		{
			Display display = WindowManager.DefaultDisplay;
			DisplayMetrics outMetrics = new DisplayMetrics();
			display.GetMetrics(outMetrics);

			activityDensity = Resources.DisplayMetrics.Density;
			activityHeightDp = outMetrics.HeightPixels / activityDensity;
			activityHeightPx = outMetrics.HeightPixels;
			activityWidthDp = outMetrics.WidthPixels / activityDensity;
			activityWidthPx = outMetrics.WidthPixels;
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

		public void ShowBlockingDialog(string msg)
		{
		}

		public void ShowBlockWarningDialog(string msg)
		{
		}

		public void HideBlockingDialog()
		{
		}

		public void RefreshView()
		{
		}
	}
}
