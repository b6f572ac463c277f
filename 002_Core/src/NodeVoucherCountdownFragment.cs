/*
 * Shows a live countdown to a voucher's expiry inside a browser screen. If the node carries the
 * Style.Countdown.Custom tag it renders one formatted text line; otherwise it uses a layout of
 * separate hours, minutes and seconds fields (plus days in the long form) and a spinning ring.
 * OnCreateView finds the voucher as the node's parent in the node store, copies its Expiry, draws
 * the first value and starts a one-second System.Timers.Timer. Each tick either redraws on the UI
 * thread or, once the expiry has passed, marks the activity's voucher as expired and refreshes its
 * list and background. OnPause and OnResume stop and restart that timer, and OnDestroyView
 * disposes it.
 */
using System;
using System.Timers;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Webkit;
using Android.Widget;

using Core;
using Core.Controls;


using Naxam.BraintreeDropIn.Droid;

using System.Globalization;


namespace Core
{
	/// <summary>
	/// browser fragment showing a voucher expiry countdown
	/// </summary>
	public class NodeVoucherCountdownFragment : Browser_Base_Fragment
	{
		/// <summary>
		/// Set from the activity's Application at the start of OnCreateView;
		/// ShowTicketRenderingError and SetUpCustomView read it, so they only work after that
		/// point.
		/// </summary>
		public CoreApplication app;

		/// <summary>
		/// Parent of node looked up in the node store; null when the parent is missing or is not a
		/// Node.Voucher.
		/// </summary>
		public Node.Voucher nodeVoucher;

		/// <summary>
		/// Only node and tagName are assigned here; every view and the timer are built later in
		/// OnCreateView.
		/// </summary>
		public static NodeVoucherCountdownFragment newInstance(INode _node, string _tagName, float _parentWidthPx = 0)
		{
			NodeVoucherCountdownFragment fragment = new NodeVoucherCountdownFragment();
			fragment.node = _node;
			fragment.tagName = _tagName;
			return fragment;
		}

		public override void OnAttach(Activity _activity)
		{
			base.OnAttach(_activity);

			// The hosting activity must be an ABS_Browser_Activity, otherwise this cast throws
			// InvalidCastException.
			activity = (ABS_Browser_Activity)_activity;
		}

		/// <summary>
		/// Copied from nodeVoucher.Expiry and compared with DateTime.UtcNow on every tick, so the
		/// stored expiry is handled as UTC.
		/// </summary>
		public System.DateTime voucherExpiry;

		/// <summary>
		/// Created only when a voucher is found, so it stays null after a rendering error; every
		/// lifecycle method checks for null first.
		/// </summary>
		public System.Timers.Timer timerCountdown;
		public TextView tvCountdownDaysLabel;
		public TextView tvCountdownHoursLabel;
		public TextView tvCountdownMinutesLabel;
		public TextView tvCountdownSecondsLabel;
		/// <summary>
		/// The days views are looked up only for the long layout; in the short layout they stay
		/// null, and UpdateCountdown relies on that null to fold days into the hours figure.
		/// </summary>
		public TextView tvCountdownDays;
		public TextView tvCountdownHours;
		public TextView tvCountdownMinutes;
		public TextView tvCountdownSeconds;
		public ImageView spinnerOuter;
		/// <summary>
		/// Set only when the Style.Cell.HideExpirationDate tag is exactly "1"; any other value
		/// leaves the bottom text allowed to show.
		/// </summary>
		public bool hideExpirationDate = false;
		public CultureInfo cultureInfo;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
		{

			app = (CoreApplication)activity.Application;
			// After restoring, node can still be null, in which case the existing fragmentView is
			// returned without any countdown.
			RestoreStateFromBundle(bundle, app);

			if (node == null)
			{
				// return inflated layout
				return fragmentView;
			}

			if (app.LanguageSupport)
			{
				try
				{
					// Builds a culture name from language and locale, e.g. "en" and "GB" give
					// "en-GB"; an invalid combination makes the constructor throw and the
					// invariant culture is used. Setting the thread culture is what makes the
					// later CultureInfo.CurrentCulture date formats use these day and month names.
					cultureInfo = new System.Globalization.CultureInfo(app.Localisation.CurrentLanguage + "-" + app.Localisation.CurrentLocale, false);
					System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;
				}
				catch
				{
					cultureInfo = CultureInfo.InvariantCulture;
					System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;
				}
			}
			else
			{
				cultureInfo = CultureInfo.InvariantCulture;
				System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;
			}

			// The "as" cast yields null instead of throwing when the parent is not a voucher; each
			// branch below handles that null differently.
			nodeVoucher = ((CoreApplication)activity.Application).NodeStore.NodeWithID(node.ParentID) as Node.Voucher;

			// Custom countdown
			if (node != null && node.HasTags() && node.Tags.ContainsKey("Style.Countdown.Custom"))
			{
				// Everything in the try below is skipped silently on any exception, such as a null
				// nodeVoucher or a missing Delimiter or Desc tag, and the view is then returned
				// without a timer or view tag.
				fragmentView = inflater.Inflate(Resource.Layout.ABS_Browser_NodeVoucherCountdown_Custom, container, false);

				try
				{
					voucherExpiry = nodeVoucher.Expiry;

					SetUpCustomView();

					// Both tags are read with the indexer, so both must be present or a
					// KeyNotFoundException ends this branch.
					UpdateCustomCountdown(node.Tags["Style.Countdown.Custom.Delimiter"], node.Tags["Style.Countdown.Custom.Desc"]);
					// 1000 ms gives one tick per second; setting Enabled to true and calling Start
					// both start the timer.
					timerCountdown = new System.Timers.Timer();
					timerCountdown.Interval = 1000;
					timerCountdown.Enabled = true;
					timerCountdown.Start();
					timerCountdown.Elapsed += new System.Timers.ElapsedEventHandler((tsender, te) =>

					{
						// Elapsed fires on a thread-pool thread, so every view change goes through
						// RunOnUiThread. The timer is not stopped in the expired branch, so each
						// later tick repeats it.
						if (voucherExpiry > DateTime.UtcNow)
						{
							Activity.RunOnUiThread(() =>
							{
								UpdateCustomCountdown(node.Tags["Style.Countdown.Custom.Delimiter"], node.Tags["Style.Countdown.Custom.Desc"]);
							});
						}
						else
						{
							// The status is written from the timer thread before the UI refresh is
							// queued, so UpdateListFragment already sees the expired state.
							activity.voucherStatus = ABS_Browser_Activity.VoucherStatus.expired;
							Activity.RunOnUiThread(() =>
							{
								activity.UpdateListFragment();

								// The expired background only applies when the root node defines
								// Style.Body.BackgroundColor.Expired; otherwise the current
								// background stays.
								if (activity.nodeRoot.Tags.ContainsKey("Style.Body.BackgroundColor.Expired"))
								{
									activity.styleBodyBackgroundColor = activity.nodeRoot.Tags["Style.Body.BackgroundColor.Expired"];
									var color = Utilities.GetColorFromHexString(activity.styleBodyBackgroundColor);
									activity.mainViewGroupLayout.SetBackgroundColor(color);
								}
							});
						}
					});

					// FragmentViewTag is wrapped so it can be stored as a Java object in View.Tag.
					FragmentViewTag fragmentViewTag = new FragmentViewTag(node, tagName);
					fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(fragmentViewTag);
				} catch
				{}

				return fragmentView;
			}

			// Default countdown

			if (app.ShowVoucherCountdownShort)
			{
				// The short layout has no days views, so the days fields are not looked up in this
				// case.
				fragmentView = inflater.Inflate(Resource.Layout.ABS_Browser_NodeVoucherCountdown_Short, container, false);
			}
			else
			{
				fragmentView = inflater.Inflate(Resource.Layout.ABS_Browser_NodeVoucherCountdown, container, false);
				tvCountdownDaysLabel = (TextView)fragmentView.FindViewById(Resource.Id.tvCountdownDaysLabel);
				tvCountdownDaysLabel.Text = app.Localisation.GetStringWithKey("Days");
				tvCountdownDays = (TextView)fragmentView.FindViewById(Resource.Id.tvCountdownDays);
			}

			spinnerOuter = (ImageView)fragmentView.FindViewById(Resource.Id.spinnerOuter);
			// A full turn pivoting on the image centre; RepeatCount -1 repeats it forever and each
			// turn lasts 700 ms.
			RotateAnimation rotate = new RotateAnimation(
			0, 360,
			Dimension.RelativeToSelf, 0.5f,
			Dimension.RelativeToSelf, 0.5f
			);
			rotate.Interpolator = new LinearInterpolator();
			rotate.RepeatCount = -1;
			rotate.Duration = 700;
			spinnerOuter.StartAnimation(rotate);
			spinnerOuter.SetScaleType(ImageView.ScaleType.Center);
			spinnerOuter.SetAdjustViewBounds(true);



			tvCountdownHoursLabel = (TextView)fragmentView.FindViewById(Resource.Id.tvCountdownHoursLabel);
			tvCountdownHoursLabel.Text = app.Localisation.GetStringWithKey("Hours");
			tvCountdownMinutesLabel = (TextView)fragmentView.FindViewById(Resource.Id.tvCountdownMinutesLabel);
			tvCountdownMinutesLabel.Text = app.Localisation.GetStringWithKey("Minutes");
			tvCountdownSecondsLabel = (TextView)fragmentView.FindViewById(Resource.Id.tvCountdownSecondsLabel);
			tvCountdownSecondsLabel.Text = app.Localisation.GetStringWithKey("Seconds");

			tvCountdownHours = (TextView)fragmentView.FindViewById(Resource.Id.tvCountdownHours);
			tvCountdownMinutes = (TextView)fragmentView.FindViewById(Resource.Id.tvCountdownMinutes);
			tvCountdownSeconds = (TextView)fragmentView.FindViewById(Resource.Id.tvCountdownSeconds);

			AutoResizeTextView tvExpiry = (AutoResizeTextView)fragmentView.FindViewById(Resource.Id.tvBottomText);

			BrowserViewHelper.CellStyle cellStyle = new BrowserViewHelper.CellStyle(node);
			BrowserViewHelper.SetContainerStyles(activity, cellStyle, fragmentView, node.ID);

			// apply font color
			string strStyleCellForegroundColor = string.Empty;

			// body fgr color
			if (!string.IsNullOrEmpty(activity.styleBodyForegroundColor)) strStyleCellForegroundColor = activity.styleBodyForegroundColor;

			// apply cell style if it exists
			if (!string.IsNullOrEmpty(cellStyle.strStyleCellForegroundColor)) strStyleCellForegroundColor = cellStyle.strStyleCellForegroundColor;

			// Colour precedence: a cell foreground colour overrides the body foreground colour.
			// With neither set, the Dark theme picks the light font colour and any other theme the
			// default one, so this initial value is always replaced.
			Android.Graphics.Color colorText = Resources.GetColor(Resource.Color.default_font_color_light);

			// black or light text

			if (!string.IsNullOrEmpty(strStyleCellForegroundColor))
			{
				colorText = Utilities.GetColorFromHexString(strStyleCellForegroundColor);
			}
			else
			{
				// select default font color
				if (app.DefaultTheme == CoreApplication.StyleTheme.Dark)
				{
					colorText = Resources.GetColor(Resource.Color.default_font_color_light);
				}
				else
				{
					colorText = Resources.GetColor(Resource.Color.default_font_color);
				}
			}


			string strFontName = string.Empty;
			string strFontNameSubtitle = string.Empty;

			if (node.HasTags())
			{
				// Font tags hold a bare name and get ".ttf" appended; a missing or empty tag falls
				// back to Roboto-Bold.ttf.
				if (node.Tags.ContainsKey("Style.Cell.FontName")) strFontName = node.Tags["Style.Cell.FontName"] + ".ttf";
				if (node.Tags.ContainsKey("Style.Cell.Subtitle.FontName")) strFontNameSubtitle = node.Tags["Style.Cell.Subtitle.FontName"] + ".ttf";
				if (node.Tags.ContainsKey("Style.Cell.HideExpirationDate") && node.Tags["Style.Cell.HideExpirationDate"] == "1") hideExpirationDate = true;
			}
			if (string.IsNullOrEmpty(strFontName)) strFontName = "Roboto-Bold.ttf";
			if (string.IsNullOrEmpty(strFontNameSubtitle)) strFontNameSubtitle = "Roboto-Bold.ttf";

			// The typefaces are applied to the days views only when not null.
			Typeface tfCountdown = app.GetTypeFace(activity, strFontName);
			Typeface tfCountdownLabel = app.GetTypeFace(activity, strFontNameSubtitle);

			// long countdown
			if (!app.ShowVoucherCountdownShort)
			{
				// label days
				tvCountdownDaysLabel.SetTextColor(colorText);
				tvCountdownDays.SetTextColor(colorText);

				if (tfCountdown != null)
					tvCountdownDays.SetTypeface(tfCountdown, TypefaceStyle.Normal);
				if (tfCountdownLabel != null)
					tvCountdownDaysLabel.SetTypeface(tfCountdownLabel, TypefaceStyle.Normal);
			}

			// text color
			tvCountdownHoursLabel.SetTextColor(colorText);
			tvCountdownMinutesLabel.SetTextColor(colorText);
			tvCountdownSecondsLabel.SetTextColor(colorText);

			tvCountdownHours.SetTextColor(colorText);
			tvCountdownMinutes.SetTextColor(colorText);
			tvCountdownSeconds.SetTextColor(colorText);


			// apply font to labels
			tvCountdownHoursLabel.SetTypeface(tfCountdownLabel, TypefaceStyle.Normal);
			tvCountdownMinutesLabel.SetTypeface(tfCountdownLabel, TypefaceStyle.Normal);
			tvCountdownSecondsLabel.SetTypeface(tfCountdownLabel, TypefaceStyle.Normal);


			// apply font to countdown
			tvCountdownHours.SetTypeface(tfCountdown, TypefaceStyle.Normal);
			tvCountdownMinutes.SetTypeface(tfCountdown, TypefaceStyle.Normal);
			tvCountdownSeconds.SetTypeface(tfCountdown, TypefaceStyle.Normal);


			// apply font to describe text
			tvExpiry.SetTypeface(tfCountdown, TypefaceStyle.Normal);
			tvExpiry.SetTextColor(colorText);

			// apply color to the spinner
			spinnerOuter.SetColorFilter(colorText);

			// Any exception escaping this block, as well as a missing voucher, ends in the error
			// dialog instead of a countdown.
			try
			{
				if (nodeVoucher != null)
				{
					voucherExpiry = nodeVoucher.Expiry;

					// Show Date / time of expiry

					try
					{
						// The bottom text is filled only when ShowVoucherLargeExpiry is on.
						if (app.ShowVoucherLargeExpiry)
						{
							bool hasExpiryRoundedDown = false;
							bool hideExpiryTimeForRoundedDown = false;

							if (app.ShowVoucherRoundDownExpiry)
							{
								if (nodeVoucher.Tags != null)
								{
									var hasExpiryRoundedDownValue = string.Empty;

									// Any non-empty Ticket.RoundExpiryDownToTime value counts as a
									// rounded-down expiry, and DisplayRoundDownExpiryTime equal to
									// "1" sets the second flag. A key seen more than once keeps
									// its last value.
									foreach (var tag in nodeVoucher.GetAllTags())
									{
										if (tag.Key == "Ticket.RoundExpiryDownToTime")
											hasExpiryRoundedDownValue = tag.Value;
										if (tag.Key == "DisplayRoundDownExpiryTime" && tag.Value == "1")
											hideExpiryTimeForRoundedDown = true;
									}

									hasExpiryRoundedDown = !string.IsNullOrEmpty(hasExpiryRoundedDownValue);
								}
							}

							if (!app.VoucherShowActivationTime)
							{
								// ToLocalTime treats an Unspecified or UTC value as UTC and
								// converts it to device time before formatting.
								DateTime localExpiry = voucherExpiry.ToLocalTime();

								// The text reads as the ExpiresOn string, then the short day name,
								// day, short month and four-digit year, the At string, and a
								// 24-hour time.
								tvExpiry.Text = app.Localisation.GetStringWithKey("ExpiresOn") + " "
								+ localExpiry.ToString("ddd d MMM yyyy", CultureInfo.CurrentCulture) + " "
								+ app.Localisation.GetStringWithKey("At") + " "
								+ localExpiry.ToString("HH:mm", CultureInfo.CurrentCulture);

								// When rounded down and the DisplayRoundDownExpiryTime flag is not
								// set, the text is replaced by the date alone, moved back one day
								// if VoucherRoundDownToPreviousDay is on. When the flag is set,
								// the full date and time text from above stays.
								if (hasExpiryRoundedDown)
								{
									if (app.VoucherRoundDownToPreviousDay)
										localExpiry = localExpiry.AddDays(-1);

									if (!hideExpiryTimeForRoundedDown)
										tvExpiry.Text = app.Localisation.GetStringWithKey("ExpiresOn") + " "
									+ localExpiry.ToString("ddd d MMM yyyy", CultureInfo.CurrentCulture);
								}
							}
							else
							{
								// Starts as default(DateTime), which equals DateTime.MinValue, so
								// the check below skips the text when neither source gives an
								// activation time.
								DateTime localActivation;

								localActivation = new DateTime();

								// Nodes may have Activated property set
								if (nodeVoucher.Activated != DateTime.MinValue)
								{
									localActivation = nodeVoucher.Activated.ToLocalTime();
								}
								else
								{
									// Some nodes may have the Ticket.Activated tag set
									if (nodeVoucher.Tags != null && nodeVoucher.Tags.ContainsKey("Ticket.Activated"))
									{
										// The tag value is parsed as a UTC time and then converted
										// to device time.
										localActivation = DateTimeExtensions.ToUTCDateTime(nodeVoucher.Tags["Ticket.Activated"]).ToLocalTime();
									}
								}

								if (localActivation != DateTime.MinValue)
									tvExpiry.Text = app.Localisation.GetStringWithKey("ActivatedOn") + " "
									+ localActivation.ToString("ddd d MMM yyyy", CultureInfo.CurrentCulture) + " "
									+ app.Localisation.GetStringWithKey("At") + " "
									+ localActivation.ToString("HH:mm", CultureInfo.CurrentCulture);
							}

							// Only a visible state is set here; with hideExpirationDate true the
							// view keeps its layout visibility.
							if (!hideExpirationDate)
								tvExpiry.Visibility = ViewStates.Visible;
						}
					}
					catch (Exception ex)
					{
						// A formatting failure is only logged, and the countdown below still
						// starts.
						Utilities.ConsoleLog(ex);
					}


					// Drawing once before starting the timer shows a value at once instead of
					// after the first one-second tick.
					UpdateCountdown();
					timerCountdown = new System.Timers.Timer();
					timerCountdown.Interval = 1000;
					timerCountdown.Enabled = true;
					timerCountdown.Start();
					timerCountdown.Elapsed += new System.Timers.ElapsedEventHandler((tsender, te) =>

					{
						if (voucherExpiry > DateTime.UtcNow)
						{
							Activity.RunOnUiThread(() =>
							{
								UpdateCountdown();
							});
						}
						else
						{
							activity.voucherStatus = ABS_Browser_Activity.VoucherStatus.expired;
							Activity.RunOnUiThread(() =>
							{
								activity.UpdateListFragment();

								if (activity.nodeRoot.Tags.ContainsKey("Style.Body.BackgroundColor.Expired"))
								{
									activity.styleBodyBackgroundColor = activity.nodeRoot.Tags["Style.Body.BackgroundColor.Expired"];
									var color = Utilities.GetColorFromHexString(activity.styleBodyBackgroundColor);
									activity.mainViewGroupLayout.SetBackgroundColor(color);
								}
							});
						}
					});
				}
				else
				{
					// Without a voucher there is no expiry, so no timer is created.
					Utilities.ConsoleLog("NodeVoucherCountdown: nodeVoucher is null");
					ShowTicketRenderingError();
				}
			}
			catch (Exception ex)
			{
				Utilities.ConsoleLog("NodeVoucherCountdown: OnCreateView catch: " + ex.ToString());
				ShowTicketRenderingError();
			}

			// The view tag is set even after a rendering error, so the activity can still identify
			// this fragment's view.
			FragmentViewTag fragmentViewTag2 = new FragmentViewTag(node, tagName);
			fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(fragmentViewTag2);

			return fragmentView;
		}




		/// <summary>
		/// Splits the remaining time into TimeSpan parts and writes them to the views, logging the
		/// parts on each call. Leading zero units are blanked: with under a day left and 0 hours
		/// the hours field is empty, and minutes are empty only when days, hours and minutes are
		/// all 0. Seconds are always written.
		/// </summary>
		public void UpdateCountdown()
		{
			TimeSpan ts = voucherExpiry.Subtract(DateTime.UtcNow);
			Utilities.ConsoleLog(ts.Days + " " + ts.Hours + " " + ts.Minutes + " " + ts.Seconds);

			if (ts.Days == 0)
			{
				if (tvCountdownDays != null)
					tvCountdownDays.Text = string.Empty;
			}
			else
			{
				if (tvCountdownDays != null)
					tvCountdownDays.Text = ts.Days.ToString();
			}
			if (tvCountdownDays != null)
				tvCountdownDays.Invalidate();

			// hours

			if (ts.Days == 0)
			{
				if (ts.Hours == 0)
				{
					tvCountdownHours.Text = string.Empty;
				}
				else
				{
					tvCountdownHours.Text = ts.Hours.ToString();
				}
			}
			else
			{
				// With days left, the long layout shows the hour part, while the short layout
				// (days view null) shows whole total hours. For 1 day 2 hours left, that gives 2
				// in the long layout and 26 in the short one.
				tvCountdownHours.Text = (tvCountdownDays != null ? ts.Hours : (int)ts.TotalHours).ToString();
			}

			tvCountdownHours.Invalidate();


			// minutes

			if (ts.Days == 0 && ts.Hours == 0)
			{
				if (ts.Minutes == 0)
				{
					tvCountdownMinutes.Text = string.Empty;
				}
				else
				{
					tvCountdownMinutes.Text = ts.Minutes.ToString();
				}
			}
			else
			{
				tvCountdownMinutes.Text = ts.Minutes.ToString();
			}

			tvCountdownMinutes.Invalidate();

			tvCountdownSeconds.Text = ts.Seconds.ToString();
			tvCountdownSeconds.Invalidate();

		}

		/// <summary>
		/// Updates Fragment Content
		/// called from ABS_Browser_Activity
		/// </summary>
		/// <param name="_node"></param>
		public override void UpdateContent(INode _node)
		{
			// Updates node, nodeVoucher and the view tag, but does not re-read voucherExpiry or
			// restart the timer, so a running countdown keeps its earlier expiry. Any exception is
			// swallowed.
			try
			{
				// need to update nodeLayout variable because nodes content may be changed (dynamic nodes)
				node = _node;

				nodeVoucher = ((CoreApplication)activity.Application).NodeStore.NodeWithID(node.ParentID) as Node.Voucher;

				FragmentViewTag fragmentViewTag = new FragmentViewTag(node, tagName);
				fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(fragmentViewTag);



				activity.RunOnUiThread(() =>
				{
				});
			}
			catch
			{
			}
		}







		public override void OnActivityCreated(Bundle p0)
		{
			base.OnActivityCreated(p0);
		}

		/// <summary>
		/// The timer is stopped and disposed before the view goes away, so ticks no longer queue
		/// updates for destroyed views.
		/// </summary>
		public override void OnDestroyView()
		{
			if (timerCountdown != null)
			{
				timerCountdown.Stop();
				timerCountdown.Dispose();
			}
			base.OnDestroyView();
		}

		public override void OnCreateContextMenu(IContextMenu menu, View view, IContextMenuContextMenuInfo menuInfo)
		{
			base.OnCreateContextMenu(menu, view, menuInfo);
		}

		/// <summary>
		/// Stopping clears Enabled, which is what OnResume checks to restart. Each tick recomputes
		/// from DateTime.UtcNow, so time spent paused does not skew the display.
		/// </summary>
		public override void OnPause()
		{
			if (timerCountdown != null)
			{
				if (timerCountdown.Enabled)
				{
					timerCountdown.Stop();
				}
			}
			base.OnPause();
		}

		public override void OnResume()
		{
			if (timerCountdown != null)
			{
				if (timerCountdown.Enabled == false)
				{
					timerCountdown.Start();
				}
			}
			base.OnResume();
		}

		/// <summary>
		/// OK sets ResetTicketsOnResume and finishes the whole activity. Close only dismisses the
		/// dialog and leaves the fragment without a countdown.
		/// </summary>
		public void ShowTicketRenderingError()
		{
			AlertDialog.Builder alert = new AlertDialog.Builder(activity);
			alert.SetTitle(app.Localisation.GetStringWithKey("Sorry"));
			alert.SetMessage(app.Localisation.GetStringWithKey("VoucherActivatorError"));

			alert.SetPositiveButton(app.Localisation.GetStringWithKey("OK"), (btn, de) =>
			{
				app.ResetTicketsOnResume = true;
				activity.Finish();
			});

			alert.SetNegativeButton(app.Localisation.GetStringWithKey("Close"), (btn, de) =>
			{
				((AlertDialog)btn).Dismiss();
			});

			alert.Show();
		}

		public TextView txtBrowserLabel;
		/// <summary>
		/// Passed to SetContainerStyles only in the custom countdown setup.
		/// </summary>
		private float parentWidthPx = 0; // 0 is used if not defined

		/// <summary>
		/// Chooses the label for the custom countdown. FitWidth uses the multi-line auto-resizing
		/// label; otherwise the plain label is used, with a size in sp when one is given. Text
		/// colour follows the same cell-over-body precedence as the default view, but with no theme
		/// fallback. Any exception is swallowed, and if it happens before txtBrowserLabel is set,
		/// the first UpdateCustomCountdown call throws inside the caller's try.
		/// </summary>
		public void SetUpCustomView()
		{
			try
			{
				BrowserViewHelper.CellStyle cellStyle = new BrowserViewHelper.CellStyle(node);
				BrowserViewHelper.SetContainerStyles(activity, cellStyle, fragmentView, node.ID, parentWidthPx);

				if (cellStyle.strStyleCellFontSize == "FitWidth")
				{
					txtBrowserLabel = fragmentView.FindViewById(Resource.Id.txtBrowserLabelMulti) as AutoResizeTextView;
				}
				else
				{
					txtBrowserLabel = fragmentView.FindViewById(Resource.Id.txtBrowserLabel) as TextView;

					if (!string.IsNullOrEmpty(cellStyle.strStyleCellFontSize))
					{
						txtBrowserLabel.SetTextSize(ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(cellStyle.strStyleCellFontSize));
					}
				}

				txtBrowserLabel.Visibility = ViewStates.Visible;


				// apply text align property

				switch (cellStyle.strStyleCellTextAlign)
				{
					// Only left, center and right are recognised; any other value keeps the
					// layout's own gravity.
					case "left":
						txtBrowserLabel.Gravity = GravityFlags.Left;
						break;
					case "center":
						txtBrowserLabel.Gravity = GravityFlags.Center;
						break;
					case "right":
						txtBrowserLabel.Gravity = GravityFlags.Right;
						break;
				}



				// apply font color
				string strFontColor = string.Empty;

				// body fgr color
				if (!string.IsNullOrEmpty(activity.styleBodyForegroundColor)) strFontColor = activity.styleBodyForegroundColor;

				// apply cell style if it exists
				if (!string.IsNullOrEmpty(cellStyle.strStyleCellForegroundColor)) strFontColor = cellStyle.strStyleCellForegroundColor;

				if (!string.IsNullOrEmpty(strFontColor))
				{
					var color = Utilities.GetColorFromHexString(strFontColor);
					txtBrowserLabel.SetTextColor(color);
				}

				try
				{

					if (node.Tags.ContainsKey("Style.Cell.FontName"))
					{
						Typeface tf = app.GetTypeFace(activity, node.Tags["Style.Cell.FontName"] + ".ttf");
						if (tf != null) txtBrowserLabel.SetTypeface(tf, TypefaceStyle.Normal);
					}
				}
				catch
				{ }
			}
			catch
			{ }
		}

		/// <summary>
		/// Builds one string from the remaining time. Days are omitted when zero, and hours,
		/// minutes and seconds are always included without padding. For 1 day 2 h 3 m 4 s left,
		/// delimiter ":" with "short" gives "1d:2h:3m:4s". Delimiter " " with "long" gives "1 days
		/// 2 hours 3 mins 4 secs". Any other descriptor gives numbers only, like "1:2:3:4".
		/// </summary>
		public void UpdateCustomCountdown(string strOutputDelimiter, string strOutputDescriptor)
		{

			string strCountdown = string.Empty;
			TimeSpan ts = voucherExpiry.Subtract(DateTime.UtcNow);

			if (ts.Days != 0)
			{
				strCountdown += ts.Days.ToString();


				if (strOutputDescriptor == "long")
				{
					strCountdown += " days";
				}
				else if (strOutputDescriptor == "short")
				{

					strCountdown += "d";
				}

				strCountdown += strOutputDelimiter;

			}

			strCountdown += ts.Hours.ToString();

			if (strOutputDescriptor == "long")
			{
				strCountdown += " hours";
			}
			else if (strOutputDescriptor == "short")
			{

				strCountdown += "h";
			}

			strCountdown += strOutputDelimiter;
			strCountdown += ts.Minutes.ToString();


			if (strOutputDescriptor == "long")
			{
				strCountdown += " mins";
			}
			else if (strOutputDescriptor == "short")
			{

				strCountdown += "m";
			}


			strCountdown += strOutputDelimiter;
			strCountdown += ts.Seconds.ToString();


			if (strOutputDescriptor == "long")
			{
				strCountdown += " secs";
			}
			else if (strOutputDescriptor == "short")
			{

				strCountdown += "s";
			}

			// The unit words above are fixed English strings and do not go through
			// app.Localisation.
			txtBrowserLabel.Text = strCountdown;

		}

	}
}
