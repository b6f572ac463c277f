/*
 * Shows a voucher's barcode image sized to the screen, or an expired panel, depending on the
 * hosting activity's voucher status. OnCreateView sets the thread culture and works out the
 * barcode width in pixels, either from a physical-size tag or from the screen width minus spacing.
 * It then adds the barcode node, its view and that width to the activity's shared voucherCodeRows
 * list and renders. RunBarCodeLogicAndRender runs the barcode's script in the app's JavaScript
 * engine, and GetVoucherCode turns the result into a bitmap at the registered width, so the row
 * must be added before rendering. Screen brightness is raised on attach and restored in OnDestroy.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using System.Threading;

using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.OS;
using Android.Widget;
using Android.App;
using Android.Content;

namespace Core
{
	public class NodeVoucherBarCodeFragment : Browser_Base_Fragment
	{
		private CoreApplication app;

		public LinearLayout layoutRowBackground;      
		public RelativeLayout layoutVoucherImageHost;
		public FrameLayout layoutExpired;
		public ImageView imgVoucherCode;
		public ImageView imgLoadingSpinner;
		private Node.Voucher voucherNode;
		private Node.Voucher.BarCode voucherBarCode;

		public DateTime voucherExpiry;
		public Core.Controls.AutoResizeTextView txtExpiredAR;


		public CultureInfo cultureInfo;

		public static NodeVoucherBarCodeFragment newInstance(INode _node, string _tagName)
		{
			NodeVoucherBarCodeFragment fragmentNodeVoucherBarCode = new NodeVoucherBarCodeFragment();

			fragmentNodeVoucherBarCode.node = _node;
			fragmentNodeVoucherBarCode.tagName = _tagName;

			return fragmentNodeVoucherBarCode;
		}

		public override void OnAttach(Activity _activity)
		{
			base.OnAttach(_activity);
			activity = _activity as ABS_Browser_Activity;
			// Paired with RestoreBrightness in OnDestroy.
			activity.IncreaseBrightness();
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
		{
			app = (CoreApplication)activity.Application;

			fragmentView = inflater.Inflate(Resource.Layout.content_br_node_voucher_barcode, container, false) as LinearLayout;
			RestoreStateFromBundle(bundle, app);
			if (this.node != null)
			{
				if (app.LanguageSupport)
				{
					try
					{
						// Builds a name such as "en" + "-" + "GB"; a name the platform rejects
						// falls back to the invariant culture. The thread culture set here also
						// governs the float.Parse calls and the CurrentCulture expiry formatting
						// below.
						cultureInfo = new CultureInfo(app.Localisation.CurrentLanguage + "-" + app.Localisation.CurrentLocale, false);
						Thread.CurrentThread.CurrentCulture = cultureInfo;
					}
					catch
					{
						cultureInfo = CultureInfo.InvariantCulture;
						Thread.CurrentThread.CurrentCulture = cultureInfo;
					}
				}
				else
				{
					cultureInfo = CultureInfo.InvariantCulture;
					Thread.CurrentThread.CurrentCulture = cultureInfo;
				}

				voucherNode = (activity.Application as CoreApplication).NodeStore.NodeWithID(this.node.ParentID) as Node.Voucher;
				voucherBarCode = (this.node as Node.Voucher.BarCode);

				BrowserViewHelper.CellStyle cellStyle = new BrowserViewHelper.CellStyle(this.node);

				int widthInPixelBarcode = 0;
				// The tag value is "<number> <unit>", for example "1.5 in". Units other than "in"
				// and "mm" leave the width at 0. Any exception in this block is swallowed, leaving
				// the width at whatever it had reached by then (zero if the failure came first).
				int widthInPixelActivity = (int)activity.activityWidthPx;

				try
				{
					if (voucherBarCode.Tags != null && voucherBarCode.Tags.ContainsKey("Style.Barcode.MaximumPhysicalDimension"))
					{
						string[] arrayDimensonValue = voucherBarCode.Tags["Style.Barcode.MaximumPhysicalDimension"].Split(' ');

						String value = arrayDimensonValue[0];
						String type = arrayDimensonValue[1];

						DisplayMetrics metrics = new DisplayMetrics();
						activity.WindowManager.DefaultDisplay.GetMetrics(metrics);

						if (type == "in")
						{
							int xdpi = (int)metrics.Xdpi;
							// Inches times horizontal dots per inch: "1.5 in" at Xdpi 320 gives
							// 480 px.
							widthInPixelBarcode = (int)((float.Parse(value)) * xdpi);
						}
						else if (type == "mm")
						{
							// Turns dots per inch into whole dots per millimetre by truncation:
							// Xdpi 320 gives 12, so "40 mm" becomes 480 px.
							int dpimm = (int)(((int)metrics.Xdpi) * 0.0393);
							widthInPixelBarcode = (int)((float.Parse(value)) * dpimm);
						}

						if (widthInPixelBarcode > widthInPixelActivity)
						{
							widthInPixelBarcode = widthInPixelActivity;
						}


						// Padding is read as 1, 2 or more space-separated values, and the style is
						// rewritten as four values "left 0 right 0", so top and bottom padding
						// become zero. For example, "8 4 10 4" becomes "8 0 10 0".
						string st = cellStyle.strStyleCellPadding;
						var arraySt = st.Split(' ');
						int leftPadding = 0;
						int rightPadding = 0;
						if (arraySt.Count() == 2)
						{
							leftPadding = int.Parse(arraySt[0]);
							rightPadding = int.Parse(arraySt[0]);
						}
						else if (arraySt.Count() == 1)
						{
							leftPadding = int.Parse(arraySt[0]);
							rightPadding = int.Parse(arraySt[0]);
						}
						else
						{
							leftPadding = int.Parse(arraySt[0]);
							rightPadding = int.Parse(arraySt[2]);
						}

						cellStyle.strStyleCellPadding = leftPadding.ToString() + " 0 " + rightPadding.ToString() + " 0";
						BrowserViewHelper.SetContainerStyles(activity, cellStyle, fragmentView, this.node.ID);
					}
					else
					{
						BrowserViewHelper.SetContainerStyles(activity, cellStyle, fragmentView, this.node.ID);

						// Without the tag, the barcode fills the screen width minus the sum of
						// Item1 and Item3 of both the margin and the padding tuples; a null tuple
						// counts as zero.
						var arrayCellMargin = BrowserViewHelper.HandsetSpacingSet(activity.activityWidthPx, cellStyle.strStyleCellMargin);
						var arrayCellPadding = BrowserViewHelper.HandsetSpacingSet(activity.activityWidthPx, cellStyle.strStyleCellPadding);

						int leftMargin = 0;
						int leftPadding = 0;

						if (arrayCellMargin != null)
							leftMargin = arrayCellMargin.Item1 + arrayCellMargin.Item3;
						if (arrayCellPadding != null)
							leftPadding = arrayCellPadding.Item1 + arrayCellPadding.Item3;

						var totalLeftMarginPadding = leftMargin + leftPadding;

						widthInPixelBarcode = widthInPixelActivity - totalLeftMarginPadding;
					}
				}
				catch (Exception)
				{			

				}

				imgVoucherCode = fragmentView.FindViewById(Resource.Id.imgVoucherCode) as ImageView;
				imgVoucherCode.LayoutParameters.Width = widthInPixelBarcode;
				//Setup 
				layoutVoucherImageHost = fragmentView.FindViewById(Resource.Id.voucherImageHost) as RelativeLayout;
				layoutExpired = fragmentView.FindViewById(Resource.Id.layoutExpired) as FrameLayout;


				txtExpiredAR = fragmentView.FindViewById<Core.Controls.AutoResizeTextView>(Resource.Id.txtExpiredAR);

				// Cell foreground colour overrides the activity body colour; with neither set, the
				// text keeps its layout colour.
				var txtExpiredColor = string.Empty;
				if (!string.IsNullOrEmpty(activity.styleBodyForegroundColor))
					txtExpiredColor = activity.styleBodyForegroundColor;
				if (!string.IsNullOrEmpty(cellStyle.strStyleCellForegroundColor))
					txtExpiredColor = cellStyle.strStyleCellForegroundColor;
				if (!string.IsNullOrEmpty(txtExpiredColor))
				{
					var txtExpiredColorAr = Utilities.GetColorFromHexString(txtExpiredColor);
					txtExpiredAR.SetTextColor(txtExpiredColorAr);	
				}


				if (activity.voucherCodeRows == null)
				{
					activity.voucherCodeRows = new List<Tuple<INode, View, int>>();
				}
				// Each created view appends a row, and GetVoucherCode takes the first row with a
				// matching ID, so if the same barcode is added twice, the earliest width and view
				// are used.
				activity.voucherCodeRows.Add(new Tuple<INode, View, int>(this.voucherBarCode, fragmentView, widthInPixelBarcode));

				if (activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.none)
				{
					// Before activation, the bitmap is built from the Logic text itself rather
					// than from its script result, and cached under that text.
					var bitmap = Utilities.GenerateBarCodeBitmap(voucherBarCode, voucherBarCode.Logic, widthInPixelBarcode);
					activity.BitmapCache[voucherBarCode.Logic] = bitmap;
					if (bitmap != null)
					{
						imgVoucherCode.SetImageBitmap(bitmap);
						imgVoucherCode.LayoutParameters.Width = bitmap.Width;
						imgVoucherCode.LayoutParameters.Height = bitmap.Height;
						imgVoucherCode.Invalidate();
					}
				}

				ConfigureExpiredTextView();

				if (activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.active)
				{
					RunBarCodeLogicAndRender();
				}
				else if (activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.expired)
				{
					ShowExpiredView();
				}


				FragmentViewTag fragmentTag = new FragmentViewTag(this.node, tagName);
				fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(fragmentTag);
			}
			return fragmentView;
		}

		void ConfigureExpiredTextView()
		{
			//Expired
			var txtExpired = fragmentView.FindViewById<Core.Controls.AutoResizeTextView>(Resource.Id.txtExpired);
			// The plain expired label is always set; the detailed txtExpiredAR text is set only
			// when the app enables large expiry display.
			txtExpired.Text = app.Localisation.GetStringWithKey("Expired").ToUpperInvariant();
			if (voucherNode != null)
			{
				voucherExpiry = voucherNode.Expiry;

				try
				{
					if (app.ShowVoucherLargeExpiry)
					{
						bool roundExpDown = false;
						bool displayRoundDown = false;

						// Scans the voucher's tags for the round-down marker (any non-empty value
						// enables it) and for a DisplayRoundDownExpiryTime flag of exactly "1".
						if (app.ShowVoucherRoundDownExpiry && voucherNode.Tags != null)
						{
							string RoundExpiryDownToTime = string.Empty;
							foreach (KeyValuePair<string, string> t in voucherNode.GetAllTags())
							{
								if (t.Key == "Ticket.RoundExpiryDownToTime")
									RoundExpiryDownToTime = t.Value;

								if (t.Key == "DisplayRoundDownExpiryTime")
									displayRoundDown = (t.Value == "1");  
							}
							roundExpDown = !string.IsNullOrEmpty(RoundExpiryDownToTime);
						}

						var expiryDateTime = voucherExpiry.ToLocalTime();

						txtExpiredAR.Text = app.Localisation.GetStringWithKey("Expired") + " " + expiryDateTime.ToString("ddd d MMM yyyy", CultureInfo.CurrentCulture) + " " + app.Localisation.GetStringWithKey("At") + " " + expiryDateTime.ToString("HH:mm", CultureInfo.CurrentCulture);
					
						// Cancelled vouchers keep the full date-and-time text even when rounding
						// is configured.
						var cancled = (voucherNode.HasTag("Ticket.ExpiryReason") && voucherNode.Tags["Ticket.ExpiryReason"] == "Cancellation");

						if (roundExpDown && !cancled)
						{
							// When rounding applies, the date may move back one day, and unless
							// the display flag is "1" the time part is dropped from the text.
							if (app.VoucherRoundDownToPreviousDay) expiryDateTime = expiryDateTime.AddDays(-1);

							if (!displayRoundDown)
								txtExpiredAR.Text = app.Localisation.GetStringWithKey("Expired") + " " + expiryDateTime.ToString("ddd d MMM yyyy", CultureInfo.CurrentCulture);
						}
					}
				}
				catch (Exception ex)
				{
					Utilities.ConsoleLog(ex);
				}
			}		
		}

		public void RunBarCodeLogicAndRender()
		{
			if (activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.active)
			{
				CoreApplication app = (CoreApplication)activity.Application;
				var voucherJS = voucherBarCode.Logic;
				// The script's completion value, turned into a string, is the code to encode, and
				// it also serves as the cache key in BitmapCache.
				var bitMapAsStringFromJS = app.jsEngine.Execute(voucherJS).GetCompletionValue().ToString();					
				var bitmap = GetVoucherCode(activity, bitMapAsStringFromJS, voucherBarCode.ID);
				activity.BitmapCache[bitMapAsStringFromJS] = bitmap;

				if (bitmap != null)
				{
					imgVoucherCode.SetImageBitmap(bitmap);
					imgVoucherCode.LayoutParameters.Width = bitmap.Width;
					imgVoucherCode.LayoutParameters.Height = bitmap.Height;
					imgVoucherCode.Invalidate();
				}
				else
				{
					Android.App.AlertDialog.Builder alert = new AlertDialog.Builder(activity);

					alert.SetTitle(app.Localisation.GetStringWithKey("Sorry"));
					alert.SetMessage(app.Localisation.GetStringWithKey("ErrorCreatingVoucherCode"));
					alert.SetPositiveButton(app.Localisation.GetStringWithKey("OK"), (objbtn, deevent) =>
						{
							((AlertDialog)objbtn).Dismiss();
						});

					alert.Show();
				}
			}
		}

		internal static Bitmap GetVoucherCode(ABS_Browser_Activity _activity, string code, string nodeID)
		{
			// Uses the width stored in OnCreateView for this barcode node rather than recomputing
			// it, so this needs a registered row with a matching node ID.
			var zip = _activity.voucherCodeRows.FirstOrDefault(v => v.Item1.ID == nodeID);

			Node.Voucher.BarCode voucherBC = zip.Item1 as Node.Voucher.BarCode;		
			LinearLayout layoutVoucherCodeRow = (LinearLayout)zip.Item2;

			int width = 0;
			width = zip.Item3;

			Bitmap bitmap = Utilities.GenerateBarCodeBitmap(voucherBC, code, width);

			return bitmap;
		}

		public override void UpdateContent(INode _node)
		{            
			try
			{                            
				node = _node;
				voucherNode = (activity.Application as CoreApplication).NodeStore.NodeWithID(this.node.ParentID) as Node.Voucher;
				voucherBarCode = (this.node as Node.Voucher.BarCode);

				FragmentViewTag fragmentTag = new FragmentViewTag(node, tagName);
				fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(fragmentTag);

				activity.RunOnUiThread(() =>
				{
					// Updates only to show the expired panel; an active voucher is not re-rendered
					// here.
					if (activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.expired)
					{
						ShowExpiredView();
					}
				});  
			}
			catch { }  
		}

		public void ShowExpiredView()
		{
			// Hides the barcode host and shows the expired frame; nothing reverses this, so the
			// view stays expired.
			layoutVoucherImageHost.Visibility = ViewStates.Gone;
			layoutExpired.Visibility = ViewStates.Visible;
		}

		public override void OnDestroyView()
		{
			base.OnDestroyView();    
		}

		public override void OnCreateContextMenu(IContextMenu menu, View view, IContextMenuContextMenuInfo menuInfo)
		{
			base.OnCreateContextMenu(menu, view, menuInfo);
		}

		public override void OnPause()
		{
			base.OnPause();   
		}

		public override void OnResume()
		{
			base.OnResume();           
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			activity.RestoreBrightness();
		}
	}
}
