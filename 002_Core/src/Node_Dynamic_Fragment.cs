/*
 * Builds one tappable row for a node: an optional left icon loaded from a tag, an optional right
 * delete icon for removable bucket items, and a title with an optional subtitle that can be a
 * price worked out from the node and its purchaseable descendants. SetUpCustomProperties fills the
 * behaviour fields that the click handlers read later, and SetUpCustomView builds the views and
 * wires the click target. A form-control button tap can confirm first and then Submit, which sends
 * a control-click request through NavigationProcessor and opens the node it returns. With
 * DisableOnClick the row is disabled on submit, and OnResume re-enables it once the application
 * lists the node's ID in ControlsToReEnableByClientAction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using System.Threading.Tasks;
using System.Globalization;

namespace Core
{
	public class Node_Dynamic_Fragment : Base_Dynamic_Fragment
	{
		/// <summary>
		/// Cached from the activity in OnCreate; SetUpCustomView checks it for null before it looks
		/// up prices.
		/// </summary>
		private CoreApplication app;

		/// <summary>
		/// Set by the mere presence of a DisableOnClick tag, whatever its value; Submit then
		/// disables the row until OnResume re-enables it.
		/// </summary>
		private bool disableOnClick = false;
		/// <summary>
		/// Empty means a button tap submits at once; otherwise this text is shown in an OK/Cancel
		/// dialog first.
		/// </summary>
		private string strConfirmationMessage = string.Empty;
		/// <summary>
		/// Empty means no delayed message; otherwise Submit shows it in the activity's progress
		/// dialog if no reply arrives within three seconds.
		/// </summary>
		private string strSlowRequestMessage = string.Empty;

		/// <summary>
		/// When true, the right-hand delete icon becomes the only click target instead of the whole
		/// row.
		/// </summary>
		private bool isBucketRemovableItem = false;
		private string bucketRemovableItemBucketID = string.Empty;

		/// <summary>
		/// These views stay null unless the node's tags and text call for them, and the later
		/// sizing and alignment steps test for null.
		/// </summary>
		private ImageView icon = null;
		private ImageView rightIcon = null;
		private TextView txtTitle = null;
		private TextView txtSubtitle = null;
		private LinearLayout layoutTextHolder = null;

		/// <summary>
		/// Holds the confirmation dialog builder created by a button tap.
		/// </summary>
		private Android.App.AlertDialog.Builder dialog;
		/// <summary>
		/// Replaced on each Submit that has a slow-request message; it is stopped when the timer
		/// fires or when the reply arrives.
		/// </summary>
		public System.Timers.Timer timerSlowRequestMessage;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			app = (CoreApplication)activity.Application;
		}

		/// <summary>
		/// Stores the node, tag name and parent width directly on the new fragment before it is
		/// attached.
		/// </summary>
		public static Node_Dynamic_Fragment newInstance(INode _node, string _tagName, float _parentWidthPx = 0, bool actAsButton = false)
		{
			Node_Dynamic_Fragment detail = new Node_Dynamic_Fragment();

			detail.node = _node;
			detail.tagName = _tagName;
			detail.parentWidthPx = _parentWidthPx;

			return detail;
		}

		/// <summary>
		/// Of the three tags, only DisableOnClick's presence counts; the other two copy the tag's
		/// text into the message fields.
		/// </summary>
		public override void SetUpCustomProperties()
		{
			if (node.Tags != null)
			{
				if (node.Tags.ContainsKey("DisableOnClick"))
				{
					disableOnClick = true;
				}
			}

			if (node.Tags != null)
			{
				if (node.Tags.ContainsKey("ConfirmationMessage"))
				{
					strConfirmationMessage = node.Tags["ConfirmationMessage"];
				}
			}

			if (node.Tags != null)
			{
				if (node.Tags.ContainsKey("SlowRequestMessage"))
				{
					strSlowRequestMessage = node.Tags["SlowRequestMessage"];
				}
			}
		}

		/// <summary>
		/// Builds, in order, the left icon, the right delete icon, the text views with their sizes,
		/// fonts and alignment, and then the click wiring.
		/// </summary>
		public override void SetUpCustomView()
		{
			// These stay 0 when there is no icon, and a 0 width later means no padding or margin
			// is added for it.
			int iconWidthPx = 0;
			int iconHeightPx = 0;

			// A view ID of 0 stands for an absent view, so no RightOf rule is added when there is
			// no icon.
			int iconViewID = 0;
			int idRightIcon = 0;

			if (node.Tags != null && node.Tags.ContainsKey("Style.Icon"))
			{
				icon = new ImageView(activity);
				icon.Id = View.GenerateViewId();
				iconViewID = icon.Id;

				icon.SetScaleType(ImageView.ScaleType.FitCenter);

				layoutContent.AddView(icon);

				if (node.Tags.ContainsKey("Style.Icon.W") && node.Tags.ContainsKey("Style.Icon.H"))
				{
					// Both tags must be present and numeric, or Convert.ToInt32 throws; dp become
					// px with rounding, e.g. 40 dp at density 2.625 is 105.0 + 0.5, truncated to
					// 105 px.
					int widthDp = Convert.ToInt32(node.Tags["Style.Icon.W"]);
					iconWidthPx = (int)((widthDp * this.activity.Resources.DisplayMetrics.Density) + 0.5f);

					int heightDp = Convert.ToInt32(node.Tags["Style.Icon.H"]);
					iconHeightPx = (int)((heightDp * this.activity.Resources.DisplayMetrics.Density) + 0.5f);
				}
				else
				{
					// Default is a 50 dp square, e.g. 50 × 2.625 + 0.5 = 131.75, which truncates
					// to 131 px.
					iconWidthPx = (int)((50 * this.activity.Resources.DisplayMetrics.Density) + 0.5f);
					iconHeightPx = iconWidthPx;
				}

				RelativeLayout.LayoutParams iconLayoutParams = new RelativeLayout.LayoutParams(iconWidthPx, iconHeightPx);
				icon.LayoutParameters = iconLayoutParams;

				// The image loads on a separate task, so setup goes on without waiting for the
				// image to arrive.
				var imageTask = new Task(async () =>
				{
					await BrowserViewHelper.GetImageViewImage((ICoreActivity)activity, icon, node.Tags["Style.Icon"], iconWidthPx, iconHeightPx, true);
				});
				imageTask.Start();
			}

			if (node.Tags != null && node.Tags.ContainsKey("Bucket.RemovableItem"))
			{
				isBucketRemovableItem = true;
			}

			if (node.Tags != null && node.Tags.ContainsKey("Bucket.RemovableItem.BucketID"))
			{
				bucketRemovableItemBucketID = node.Tags["Bucket.RemovableItem.BucketID"];
			}

			if (isBucketRemovableItem)
			{
				rightIcon = new ImageView(activity);
				layoutContent.AddView(rightIcon);
				// The ID is generated here so the two-line text holder can anchor LeftOf it.
				rightIcon.Id = View.GenerateViewId();
				idRightIcon = rightIcon.Id;
				rightIcon.SetImageResource(Resource.Drawable.icn_tr_del);

				int iconWH = (int)((50 * this.activity.Resources.DisplayMetrics.Density) + 0.5f);
				int iconHt = iconWH;
				RelativeLayout.LayoutParams iconLayoutParams = new RelativeLayout.LayoutParams(iconWH, iconHt);
				iconLayoutParams.AddRule(LayoutRules.AlignParentRight);
				rightIcon.LayoutParameters = iconLayoutParams;
			}

			// Only the exact value "1" hides the labels; any other value still shows them.
			bool hideLabel = false;
			if (node.Tags != null && node.Tags.ContainsKey("Style.Cell.HideLabel"))
			{
				if (node.Tags["Style.Cell.HideLabel"] == "1")
				{
					hideLabel = true;
				}
			}
			if (!hideLabel)
			{
				string strTitle = string.Empty;
				string strSubTitle = string.Empty;

				// Text is cleaned and then has its tags stripped before it is shown.
				if (!String.IsNullOrEmpty(node.Name))
				{
					strTitle = Utilities.StripTagsCharArray(Utilities.CleanText(node.Name));
				}

				if (!String.IsNullOrEmpty(node.Subtitle))
				{
					strSubTitle = Utilities.StripTagsCharArray(Utilities.CleanText(node.Subtitle));
				}
				else if (node is Node.Orderable.Purchaseable)
				{
					if (app != null)
					{
						// Checks whether any purchaseable descendant has a price other than zero,
						// which decides between "Tap for prices", a "From" price and a plain
						// price.
						IEnumerable<INode> purchaseableCells = app.NodeStore.Descendants(node.ID, "Node.Orderable.Purchaseable");
						bool hasSomePurchaseableChildrenWithPrice = purchaseableCells.Any(n => (n as Node.Orderable.Purchaseable).Price != 0);
						// E.g. priced descendants with suppression on show the TapForPrices text;
						// with suppression off and an own price of 12.5 the text is "From", the
						// currency symbol, then "12.50".
						if (hasSomePurchaseableChildrenWithPrice && app.SuppressRelativePriceDisplay)
						{
							strSubTitle = app.Localisation.GetStringWithKey("TapForPrices");
						}
						else
						{
							try
							{
								// An own price of zero or below leaves the subtitle empty, so the
								// row shows a title only.
								if (((Node.Orderable.Purchaseable)node).Price > 0)
								{
									if (!app.SuppressRelativePriceDisplay && hasSomePurchaseableChildrenWithPrice)
									{
										// N2 with the invariant culture gives two decimals and
										// comma grouping, e.g. 1234.5 becomes "1,234.50".
										strSubTitle = app.Localisation.GetStringWithKey("From") + " " + app.Localisation.GetStringWithKey("CurrencyPrefixSymbol") + ((Node.Orderable.Purchaseable)node).Price.ToString("N2", CultureInfo.InvariantCulture);
									}
									else
									{
										strSubTitle = app.Localisation.GetStringWithKey("CurrencyPrefixSymbol") + ((Node.Orderable.Purchaseable)node).Price.ToString("N2", CultureInfo.InvariantCulture);
									}
								}
							}
							catch
							{
								// If formatting fails, the price falls back to its default
								// ToString text.
								strSubTitle = app.Localisation.GetStringWithKey("CurrencyPrefixSymbol") + ((Node.Orderable.Purchaseable)node).Price.ToString();
							}
						}
					}
				}

				// An empty title creates no text views at all, even when a subtitle exists.
				if (!String.IsNullOrEmpty(strTitle) && String.IsNullOrEmpty(strSubTitle))
				{
					txtTitle = new TextView(activity);
					txtTitle.Text = strTitle;

					RelativeLayout.LayoutParams txtTitleLayoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
					txtTitleLayoutParams.AddRule(LayoutRules.CenterVertical);

					if (iconViewID != 0)
					{
						txtTitleLayoutParams.AddRule(LayoutRules.RightOf, iconViewID);
					}

					txtTitle.LayoutParameters = txtTitleLayoutParams;

					if (!String.IsNullOrEmpty(foregroundColour))
					{
						Android.Graphics.Color txtColor = Utilities.GetColorFromHexString(foregroundColour);
						txtTitle.SetTextColor(txtColor);
					}

					layoutContent.AddView(txtTitle);
				}
				else if (!String.IsNullOrEmpty(strTitle) && !String.IsNullOrEmpty(strSubTitle))
				{
					// The two-line case stacks title and subtitle in a vertical holder kept
					// between the icons.
					layoutTextHolder = new LinearLayout(activity);
					layoutTextHolder.Orientation = Orientation.Vertical;

					RelativeLayout.LayoutParams layoutTextHolderLayoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
					layoutTextHolderLayoutParams.AddRule(LayoutRules.CenterVertical);

					if (iconViewID != 0)
					{
						layoutTextHolderLayoutParams.AddRule(LayoutRules.RightOf, iconViewID);
					}

					// With no right icon idRightIcon is 0, which RelativeLayout treats as no
					// anchor for this rule.
					layoutTextHolderLayoutParams.AddRule(LayoutRules.LeftOf, idRightIcon);
					layoutTextHolder.LayoutParameters = layoutTextHolderLayoutParams;

					layoutContent.AddView(layoutTextHolder);

					txtTitle = new TextView(activity);
					txtTitle.Text = strTitle;

					txtSubtitle = new TextView(activity);
					txtSubtitle.Text = strSubTitle;

					if (!String.IsNullOrEmpty(foregroundColour))
					{
						Android.Graphics.Color txtColor = Utilities.GetColorFromHexString(foregroundColour);
						txtTitle.SetTextColor(txtColor);
						txtSubtitle.SetTextColor(txtColor);
					}

					layoutTextHolder.AddView(txtTitle);
					layoutTextHolder.AddView(txtSubtitle);
				}

				// The title uses the helper's size for the font size tag, or 18 sp by default.
				if (txtTitle != null)
				{
					if (node.Tags != null && node.Tags.ContainsKey("Style.Cell.FontSize"))
					{
						txtTitle.SetTextSize(Android.Util.ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(node.Tags["Style.Cell.FontSize"]));
					}
					else
					{
						txtTitle.SetTextSize(Android.Util.ComplexUnitType.Sp, 18);
					}
				}

				// The subtitle uses its own size tag, else 3 less than the helper's size for the
				// title tag, else 14 sp; when Tags is null no size is set.
				if (txtSubtitle != null)
				{
					if (node.Tags != null)
					{
						if (node.Tags.ContainsKey("Style.Cell.Subtitle.FontSize"))
						{
							txtSubtitle.SetTextSize(Android.Util.ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(node.Tags["Style.Cell.Subtitle.FontSize"]));
						}
						else if (node.Tags.ContainsKey("Style.Cell.FontSize"))
						{
							txtSubtitle.SetTextSize(Android.Util.ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(node.Tags["Style.Cell.FontSize"]) - 3);
						}
						else
						{
							txtSubtitle.SetTextSize(Android.Util.ComplexUnitType.Sp, 14);
						}
					}
				}

				// The font name gets ".ttf" appended, and a null typeface leaves the default font
				// in place.
				if (node.Tags.ContainsKey("Style.Cell.FontName"))
				{
					if (txtTitle != null)
					{
						Typeface tf = app.GetTypeFace(activity, node.Tags["Style.Cell.FontName"] + ".ttf");
						if (tf != null) txtTitle.SetTypeface(tf, TypefaceStyle.Normal);
					}
				}

				if (node.Tags.ContainsKey("Style.Cell.Subtitle.FontName"))
				{
					if (txtSubtitle != null)
					{
						Typeface tf = app.GetTypeFace(activity, node.Tags["Style.Cell.Subtitle.FontName"] + ".ttf");
						if (tf != null) txtSubtitle.SetTypeface(tf, TypefaceStyle.Normal);
					}
				}

				// The overload is picked by which text views exist, and the two-line one needs
				// layoutTextHolder.
				if (node.Tags.ContainsKey("Style.Cell.TextAlign"))
				{
					if (txtTitle != null && txtSubtitle == null)
					{
						SetTextAlignment(node.Tags["Style.Cell.TextAlign"], iconWidthPx, txtTitle);
					}
					else if (txtTitle != null && txtSubtitle != null)
					{
						SetTextAlignment(node.Tags["Style.Cell.TextAlign"], iconWidthPx, txtTitle, txtSubtitle, layoutTextHolder);
					}
				}
			}

			// A removable bucket item is clicked only through its delete icon; a form button goes
			// through confirmation and Submit; any other node navigates when the row is tapped.
			if (isBucketRemovableItem)
			{
				rightIcon.Click += BucketDeleteIconClick;
			}
			else
			{
				if (node.Type == "Node.FormControls.Button")
				{
					fragmentView.Click += btnFormControlButton_Click;
				}
				else
				{
					fragmentView.Click += delegate
					{
						NavigationProcessor.StartNavigationIntent(node, (ICoreActivity)activity);
					};
				}
			}
		}

		/// <summary>
		/// Gives the title full width so that its gravity decides where the text sits; only the
		/// exact lowercase values "left", "center" and "right" change it.
		/// </summary>
		public void SetTextAlignment(string strAlignment, int iconWidthPx, TextView txtTitle)
		{
			RelativeLayout.LayoutParams txtTitleLayoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
			// The new width starts at the row's left edge, so the title keeps its vertical centring
			// and is padded clear of the icon; a centred title then centres in the space beside it.
			txtTitleLayoutParams.AddRule(LayoutRules.CenterVertical);
			txtTitle.SetPadding(iconWidthPx, 0, 0, 0);
			txtTitle.LayoutParameters = txtTitleLayoutParams;

			switch (strAlignment)
			{
				case "left":
					txtTitle.Gravity = GravityFlags.Left;
					txtTitle.Gravity = GravityFlags.CenterVertical;
					break;
				case "center":
					txtTitle.Gravity = GravityFlags.Center;
					break;
				case "right":
					txtTitle.Gravity = GravityFlags.Right;
					txtTitle.Gravity = GravityFlags.Right | GravityFlags.CenterVertical;
					break;
			}
		}

		/// <summary>
		/// Gives both lines full width inside the holder, then moves the holder itself within the
		/// RelativeLayout row with an extra rule.
		/// </summary>
		public void SetTextAlignment(string strAlignment, int iconWidthPx, TextView txtTitle, TextView txtSubtitle, LinearLayout layoutTextHolder)
		{
			LinearLayout.LayoutParams txtTitleLayoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
			txtTitle.LayoutParameters = txtTitleLayoutParams;

			LinearLayout.LayoutParams txtSubtitleLayoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
			txtSubtitle.LayoutParameters = txtSubtitleLayoutParams;

			switch (strAlignment)
			{
				case "left":
					txtTitle.Gravity = GravityFlags.Left;
					txtSubtitle.Gravity = GravityFlags.Left;
					txtTitle.Gravity = GravityFlags.CenterVertical;
					txtSubtitle.Gravity = GravityFlags.CenterVertical;

					// The holder's layout parameters are RelativeLayout ones, set when
					// SetUpCustomView created it.
					RelativeLayout.LayoutParams layoutTextHolderLayoutParams = (RelativeLayout.LayoutParams)layoutTextHolder.LayoutParameters;
					layoutTextHolderLayoutParams.AddRule(LayoutRules.AlignParentLeft);
					layoutTextHolder.LayoutParameters = layoutTextHolderLayoutParams;

					// A left-aligned holder gets a left margin equal to the icon width, so the
					// text clears the icon; a width of 0 means no icon and no margin.
					if (iconWidthPx != 0)
					{
						RelativeLayout.LayoutParams layoutTextHolderLayoutParams3 = (RelativeLayout.LayoutParams)layoutTextHolder.LayoutParameters;
						layoutTextHolderLayoutParams3.SetMargins(iconWidthPx, layoutTextHolderLayoutParams3.TopMargin, layoutTextHolderLayoutParams3.RightMargin, layoutTextHolderLayoutParams3.BottomMargin);
						layoutTextHolder.LayoutParameters = layoutTextHolderLayoutParams3;
					}
					break;
				case "center":
					txtTitle.Gravity = GravityFlags.Center;
					txtSubtitle.Gravity = GravityFlags.Center;

					RelativeLayout.LayoutParams layoutTextHolderLayoutParams2 = (RelativeLayout.LayoutParams)layoutTextHolder.LayoutParameters;
					// Centring the holder in the parent, rather than just its text, centres the
					// whole block in the row.
					layoutTextHolderLayoutParams2.AddRule(LayoutRules.CenterInParent);
					layoutTextHolder.LayoutParameters = layoutTextHolderLayoutParams2;
					break;
				case "right":
					txtTitle.Gravity = GravityFlags.Right;
					txtSubtitle.Gravity = GravityFlags.Right;
					txtTitle.Gravity = GravityFlags.Right | GravityFlags.CenterVertical;
					txtSubtitle.Gravity = GravityFlags.Right | GravityFlags.CenterVertical;

					RelativeLayout.LayoutParams layoutTextHolderLayoutParams4 = (RelativeLayout.LayoutParams)layoutTextHolder.LayoutParameters;
					layoutTextHolderLayoutParams4.AddRule(LayoutRules.AlignParentRight);
					layoutTextHolder.LayoutParameters = layoutTextHolderLayoutParams4;
					break;
			}
		}

		/// <summary>
		/// Asks for confirmation before a bucket item is removed; Cancel dismisses the dialog.
		/// </summary>
		private void BucketDeleteIconClick(object sender, EventArgs eventArgs)
		{
			Android.App.AlertDialog.Builder dialog = new Android.App.AlertDialog.Builder(activity);
			dialog.SetTitle(app.Localisation.GetStringWithKey("Confirm"));
			dialog.SetMessage(app.Localisation.GetStringWithKey("ConfirmBucketItemDelete"));
			dialog.SetPositiveButton(app.Localisation.GetStringWithKey("OK"), (btn, e) =>
			{
			});
			// The sender of a dialog button click is the dialog itself, which is why the cast to
			// AlertDialog works.
			dialog.SetNegativeButton("Cancel", (btn, e) => { ((Android.App.AlertDialog)btn).Dismiss(); });
			dialog.Show();
		}

		/// <summary>
		/// With a confirmation message set, Submit runs only when OK is pressed; Cancel just
		/// dismisses the dialog.
		/// </summary>
		private void btnFormControlButton_Click(object sender, EventArgs e)
		{
			if (!String.IsNullOrEmpty(strConfirmationMessage))
			{
				dialog = new Android.App.AlertDialog.Builder(Activity);
				dialog.SetTitle(app.Localisation.GetStringWithKey("AreYouSure"));

				dialog.SetMessage(strConfirmationMessage);
				dialog.SetPositiveButton(app.Localisation.GetStringWithKey("OK"), (btnConfirm, de) =>
				{
					Submit();
				});
				dialog.SetNegativeButton(app.Localisation.GetStringWithKey("Cancel"), (btn, de) => { ((Android.App.AlertDialog)btn).Dismiss(); });
				dialog.Show();
			}
			else
			{
				Submit();
			}
		}

		/// <summary>
		/// Acts only when the device is connected; while it is connecting or offline, a localised
		/// toast is shown and nothing is sent.
		/// </summary>
		public void Submit()
		{
			if (Utilities.DeviceIsConnected(this.activity) == Utilities.DeviceConnectionStatus.Connected)
			{
				if (disableOnClick)
				{
					// Detaching the handler as well as disabling the view stops repeat submits
					// until OnResume restores both.
					fragmentView.Enabled = false;
					fragmentView.Click -= btnFormControlButton_Click;
				}

				if (!String.IsNullOrEmpty(strSlowRequestMessage))
				{
					// A timer left from an earlier tap stops, so its message does not show later.
					timerSlowRequestMessage?.Stop();
					timerSlowRequestMessage = new System.Timers.Timer();
					// System.Timers.Timer raises Elapsed on a thread-pool thread, so the progress
					// dialog is updated through RunOnUiThread.
					timerSlowRequestMessage.Interval = 3000;
					timerSlowRequestMessage.Enabled = true;
					timerSlowRequestMessage.Start();
					timerSlowRequestMessage.Elapsed += delegate (object tsender, ElapsedEventArgs te)
					{
						if (this.activity != null)
						{
							// The message is set every time, but the dialog is shown only if it is
							// not already showing.
							this.activity.RunOnUiThread(() => { activity.pd.SetMessage(strSlowRequestMessage); if (!activity.pd.IsShowing) activity.pd.Show(); });
						}

						// Stopping here makes the message appear at most once per submit.
						timerSlowRequestMessage.Stop();
					};
				}

				// Tells the server side which control was clicked, by this row's node ID.
				Dictionary<string, string> dictQueryStringParameters = new Dictionary<string, string> { { "InitType", "HandleControlClickEvent" }, { "ControlNodeID", node.ID } };

				// The callback's node parameter hides the field, so inside it node is the returned
				// result, not this row's node.
				NavigationProcessor.GetNodeForNavAction(dictQueryStringParameters, (ICoreActivity)this.activity, delegate (INode node)
				{
					// Stopping the timer on reply keeps the slow message from showing after the
					// answer has come back.
					if (timerSlowRequestMessage != null)
						timerSlowRequestMessage.Stop();
					// A null result leaves the screen as it is.
					if (node != null)
					{
						this.activity.RunOnUiThread(() =>
						{
							// A Link result navigates using the returned node. Any other result
							// opens the browser activity on the returned node's ID.
							if (node is Node.Link)
							{
								NavigationProcessor.StartNavigationIntent(node, (ICoreActivity)this.activity);
							}
							else
							{
								Intent intent = new Intent();
								intent.SetClass(this.activity, typeof(ABS_Browser_Activity));
								intent.PutExtra("NodeID", node.ID);
								this.activity.StartActivity(intent);
							}
						});
					}
				});
			}
			else if (Utilities.DeviceIsConnected(this.activity) == Utilities.DeviceConnectionStatus.Connecting)
			{
				Toast.MakeText(activity, app.Localisation.GetStringWithKey("NetworkConnecting"), ToastLength.Short).Show();
			}
			else
			{
				Toast.MakeText(activity, app.Localisation.GetStringWithKey("NetworkNotConnected"), ToastLength.Short).Show();
			}
		}

		public override void UpdateContent(INode node)
		{
		}

		public override void OnPause()
		{
			base.OnPause();
		}

		/// <summary>
		/// For a DisableOnClick button whose ID the application has listed, re-enables the row,
		/// reattaches the handler and removes the ID so this happens once; any exception is
		/// ignored.
		/// </summary>
		public override void OnResume()
		{
			base.OnResume();

			try
			{
				if (node.Type == "Node.FormControls.Button")
				{
					if (disableOnClick)
					{
						CoreApplication app = (CoreApplication)this.Activity.Application;

						if (app.ControlsToReEnableByClientAction.Contains(node.ID))
						{
							fragmentView.Enabled = true;
							fragmentView.Click += btnFormControlButton_Click;

							app.ControlsToReEnableByClientAction.Remove(node.ID);
						}
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// Detaches the click handlers after base cleanup, and any exception during this is
		/// ignored.
		/// </summary>
		public override void OnDestroy()
		{
			base.OnDestroy();

			try
			{
				if (isBucketRemovableItem)
				{
					rightIcon.Click -= BucketDeleteIconClick;
				}

				if (node.Type == "Node.FormControls.Button")
				{
					fragmentView.Click -= btnFormControlButton_Click;
				}
				else
				{
					fragmentView.Click -= delegate
					{
						NavigationProcessor.StartNavigationIntent(node, (ICoreActivity)activity);
					};
				}
			}
			catch { }
		}
	}
}
