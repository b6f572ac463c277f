/*
 * Builds one row cell for a node in a browser-style list. On creation it recovers the node and tag
 * name, sizes the row, and applies margin, background, border and padding from the node's tag
 * dictionary. It then adds an optional icon, an optional right-hand removal icon, and title and
 * subtitle text. The setup calls in OnCreateView run in a fixed order because each step reads
 * fields the step before it set: foregroundColour, viewOuterWidthPx and layoutContent. A tap
 * navigates to the node, asks to confirm removing a bucket item, or for a form button submits a
 * control-click request and opens the node that comes back. Background images are downloaded on a
 * worker task, cached on disk and in the application's bitmap cache, and applied on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using static Android.Widget.RelativeLayout;

namespace Core
{
	/// <summary>
	/// Fragment that renders a single node as a tappable row. The node and tagName fields belong to
	/// the base class; newInstance sets them, or OnCreateView restores them from the saved bundle.
	/// </summary>
	public class Node_Hybrid_Fragment : Browser_Base_Fragment
	{
		ImageView icon;
		ImageView rightIcon;
		TextView txtTitle;
		TextView txtSubtitle;

		LinearLayout layoutTextHolder;

		AlertDialog.Builder dialog;

		/// <summary>
		/// Created anew by each Submit that has a slow-request message, stopped when the navigation
		/// callback arrives, and disposed in OnDestroy. It stays null until such a submission
		/// happens.
		/// </summary>
		public System.Timers.Timer timerSlowRequestMessage;

		/// <summary>
		/// Set when the node has a DisableOnClick tag. A submission then disables the row and
		/// detaches its click handler until OnResume finds the node ID in the application's
		/// re-enable list.
		/// </summary>
		bool disableOnClick = false;
		string strConfirmationMessage = string.Empty;
		string strSlowRequestMessage = string.Empty;

		/// <summary>
		/// Decides in SetUpCustomView whether the row gets the right-hand icon, and whether taps go
		/// to the removal confirmation instead of to navigation.
		/// </summary>
		bool isBucketRemovableItem = false;
		string bucketRemovableItemBucketID = string.Empty;

		/// <summary>
		/// Hex colour used for the title and subtitle text; empty keeps the TextView default
		/// colour. SetUpCommonProperties fills it, so it must run before SetUpCustomView.
		/// </summary>
		public string foregroundColour = string.Empty;

		public CoreApplication app;
		/// <summary>
		/// Width the row is sized against. A value of 0 means the caller gave none, and
		/// SetUpCommonView then substitutes the activity's width.
		/// </summary>
		public float parentWidthPx;
		/// <summary>
		/// Row width in whole pixels after any width style is applied; the divider, the background
		/// drawable and the background image width all read it.
		/// </summary>
		public int viewOuterWidthPx;

		/// <summary>
		/// Root of the inflated layout, which is the same object as fragmentView.
		/// </summary>
		public LinearLayout layoutHost;
		/// <summary>
		/// Wrapper that carries the cell margin and background.
		/// </summary>
		public RelativeLayout layoutMarginAndBackground;
		/// <summary>
		/// Inner layout that receives the padding and the icon and text children.
		/// </summary>
		public RelativeLayout layoutContent;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// The activity field is already set here because Android calls OnAttach before
			// OnCreate.
			app = (CoreApplication)activity.Application;
		}

		/// <summary>
		/// Only stores values on the new fragment; views are built later in OnCreateView. Passing
		/// no width leaves parentWidthPx at 0, which later falls back to the activity width.
		/// </summary>
		public static Node_Hybrid_Fragment newInstance(INode _node, string _tagName, float _parentWidthPx = 0, bool actAsButton = false)
		{
			Node_Hybrid_Fragment fragment = new Node_Hybrid_Fragment();
			fragment.node = _node;
			fragment.tagName = _tagName;
			fragment.parentWidthPx = _parentWidthPx;
			return fragment;
		}

		public override void OnAttach(Activity _activity)
		{
			base.OnAttach(_activity);
			activity = (ABS_Browser_Activity)_activity;
		}

		/// <summary>
		/// Stores enough in the bundle for a recreated fragment, which starts with no node or tag
		/// name, to look its node up again.
		/// </summary>
		public override void OnSaveInstanceState(Bundle savedInstanceState)
		{
			if (node != null) savedInstanceState.PutString("nodeID", node.ID);
			savedInstanceState.PutString("tagName", tagName);

			if (node != null && node.HasTags())
			{
				if (node.Tags.ContainsKey("nodeJSON"))
				{
					savedInstanceState.PutString("nodeJSON", node.Tags["nodeJSON"]);
				}
			}

			base.OnSaveInstanceState(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// After recreation the node is fetched from the application's node store by the saved
			// ID. If the store has no such node, node stays null and the bare inflated view is
			// returned.
			if (node == null)
			{
				node = app.NodeStore.NodeWithID(savedInstanceState.GetString("nodeID"));
			}

			if (tagName == null)
			{
				tagName = savedInstanceState.GetString("tagName");
			}

			// The view is not attached to the container here; the container adds it itself.
			fragmentView = inflater.Inflate(Resource.Layout.FragmentNode_Hybrid, container, false);

			layoutHost = fragmentView as LinearLayout;

			// The order matters: properties first, because the views read foregroundColour; the
			// common view before the custom view, because the custom view adds children into
			// layoutContent, which the common view looks up.
			if (node != null)
			{
				SetUpCommonProperties();
				SetUpCustomProperties();
				SetUpCommonView();
				SetUpCustomView();

				// The view's Tag wraps the node and tag name in a Java object, so code holding
				// only the view can tell which node the row shows.
				var fragmentTag = new FragmentViewTag(node, tagName);
				fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(fragmentTag);
			}

			return fragmentView;
		}

		/// <summary>
		/// A DisableOnClick tag turns the option on whatever its value. A missing tag leaves the
		/// default: false, or an empty string.
		/// </summary>
		public void SetUpCustomProperties()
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
		/// Needs SetUpCommonView to have run so layoutContent exists. Children are added in order:
		/// icon, right icon, then text, and the click handler is wired last.
		/// </summary>
		public void SetUpCustomView()
		{
			int iconWidthPx = 0;
			int iconHeightPx = 0;


			// An ID of 0 means no icon was made. The text layout rules refer to the left icon only
			// when its ID is non-zero.
			int iconViewID = 0;
			int rightIconViewID = 0;

			bool blSuppressLabel = false;
			if (node.Tags != null && node.Tags.ContainsKey("Style.Icon"))
			{
				icon = new ImageView(activity);
				icon.Id = View.GenerateViewId();
				iconViewID = icon.Id;
				icon.SetScaleType(ImageView.ScaleType.FitCenter);
				layoutContent.AddView(icon);

				// Both size tags are in dp and are converted to pixels with rounding: W "40" at
				// density 2.5 gives (int)(100 + 0.5) = 100 px. Unless both tags exist, a 50 dp
				// square is used. Convert.ToInt32 throws on a non-numeric tag.
				if (node.Tags.ContainsKey("Style.Icon.W") && node.Tags.ContainsKey("Style.Icon.H"))
				{
					int w = Convert.ToInt32(node.Tags["Style.Icon.W"]);
					iconWidthPx = (int)((w * activity.Resources.DisplayMetrics.Density) + 0.5f);

					int h = Convert.ToInt32(node.Tags["Style.Icon.H"]);
					iconHeightPx = (int)((h * activity.Resources.DisplayMetrics.Density) + 0.5f);
				}
				else
				{
					iconWidthPx = (int)((50 * activity.Resources.DisplayMetrics.Density) + 0.5f);
					iconHeightPx = iconWidthPx;
				}

				RelativeLayout.LayoutParams lpIcon = new RelativeLayout.LayoutParams(iconWidthPx, iconHeightPx);
				icon.LayoutParameters = lpIcon;

				// The image loads on a task that is not awaited, so the row is laid out before the
				// image arrives; the helper receives the view and the target pixel size.
				var getImageTask = new Task(async () =>
				{
					await BrowserViewHelper.GetImageViewImage(activity, icon, node.Tags["Style.Icon"], iconWidthPx, iconHeightPx, true);
				});
				getImageTask.Start();
			}

			if (node.Tags != null && node.Tags.ContainsKey("Bucket.RemovableItem"))
			{
				isBucketRemovableItem = true;
			}

			if (node.Tags != null && node.Tags.ContainsKey("Bucket.RemovableItem.BucketID"))
			{
				bucketRemovableItemBucketID = node.Tags["Bucket.RemovableItem.BucketID"];
			}

			// The right icon is a fixed 50 dp square aligned to the parent's right edge. Its ID is
			// later the LeftOf anchor for the two-line text holder.
			if (isBucketRemovableItem)
			{
				rightIcon = new ImageView(activity);
				layoutContent.AddView(rightIcon);

				rightIcon.Id = View.GenerateViewId();
				rightIconViewID = rightIcon.Id;
				rightIcon.SetImageResource(Resource.Drawable.blank_icon_for_ios);

				int iconDimension = (int)((50 * activity.Resources.DisplayMetrics.Density) + 0.5f);
				int iconDimensionHeight = (int)((50 * activity.Resources.DisplayMetrics.Density) + 0.5f);

				RelativeLayout.LayoutParams rightIconLayoutParams = new RelativeLayout.LayoutParams(iconDimension, iconDimensionHeight);
				rightIconLayoutParams.AddRule(LayoutRules.AlignParentRight);
				rightIcon.LayoutParameters = rightIconLayoutParams;
			}

			// Only the exact value "1" hides the label; any other value shows it.
			if (node.Tags != null && node.Tags.ContainsKey("Style.Cell.HideLabel"))
			{
				string strStyleCellHideLabel = node.Tags["Style.Cell.HideLabel"];
				if (strStyleCellHideLabel == "1")
				{
					blSuppressLabel = true;
				}
			}

			if (blSuppressLabel == false)
			{
				string strNodeName = string.Empty;
				string strNodeSubtitle = string.Empty;

				// The name and subtitle are cleaned and stripped of tags. Whether the results are
				// empty decides between the one-line and two-line layouts below.
				if (!string.IsNullOrEmpty(node.Name))
				{
					string cleanedText = Utilities.CleanText(node.Name);
					strNodeName = Utilities.StripTagsCharArray(cleanedText);
				}
				if (!string.IsNullOrEmpty(node.Subtitle))
				{
					string cleanedText = Utilities.CleanText(node.Subtitle);
					strNodeSubtitle = Utilities.StripTagsCharArray(cleanedText);
				}
				else if (node is Node.Orderable.Purchaseable)
				{
					if (app != null)
					{
						// A purchaseable node with no subtitle gets a price line derived from its
						// purchaseable descendants and its own price.
						IEnumerable<INode> purchaseableChildren = app.NodeStore.Descendants(node.ID, "Node.Orderable.Purchaseable");

						// True when at least one purchaseable descendant has a price other than
						// zero.
						bool blPurchaseableChildrenContainingNonFreePrice = purchaseableChildren.Any(n => (n as Node.Orderable.Purchaseable).Price != 0);

						// The cases: a priced descendant while the app suppresses relative prices
						// gives the localised "TapForPrices" text. Otherwise, if the node's own
						// price is above 0, priced descendants add the "From" prefix, and no
						// priced descendants gives the symbol and price alone. A price of 0 or
						// less leaves the subtitle empty, so the title-only layout is used.
						if (blPurchaseableChildrenContainingNonFreePrice && app.SuppressRelativePriceDisplay)
						{
							strNodeSubtitle = app.Localisation.GetStringWithKey("TapForPrices");
						}
						else
						{
							try
							{
								// "N2" with the invariant culture always shows two decimals and
								// comma grouping: 1234.5 becomes "1,234.50".
								if (((Node.Orderable.Purchaseable)node).Price > 0)
								{
									if (app.SuppressRelativePriceDisplay == false & blPurchaseableChildrenContainingNonFreePrice)
									{
										strNodeSubtitle = app.Localisation.GetStringWithKey("From") + " " + app.Localisation.GetStringWithKey("CurrencyPrefixSymbol") + ((Node.Orderable.Purchaseable)node).Price.ToString("N2", System.Globalization.CultureInfo.InvariantCulture);
									}
									else
									{
										strNodeSubtitle = app.Localisation.GetStringWithKey("CurrencyPrefixSymbol") + ((Node.Orderable.Purchaseable)node).Price.ToString("N2", System.Globalization.CultureInfo.InvariantCulture);
									}
								}
							}
							catch
							{
								// On any failure above, the subtitle falls back to the symbol and
								// the price's default ToString, with no fixed decimals.
								strNodeSubtitle = app.Localisation.GetStringWithKey("CurrencyPrefixSymbol") + ((Node.Orderable.Purchaseable)node).Price.ToString();
							}
						}
					}
				}

				// Title only: the text is vertically centred and sits right of the icon when there
				// is one. An empty name adds no text at all, even when a subtitle exists.
				if (!(string.IsNullOrEmpty(strNodeName)) && string.IsNullOrEmpty(strNodeSubtitle))
				{
					txtTitle = new TextView(activity);
					txtTitle.Text = strNodeName;

					RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
					layoutParams.AddRule(LayoutRules.CenterVertical);
					if (iconViewID != 0)
					{
						layoutParams.AddRule(LayoutRules.RightOf, iconViewID);
					}
					txtTitle.LayoutParameters = layoutParams;

					if (!string.IsNullOrEmpty(foregroundColour))
					{
						Android.Graphics.Color color = Utilities.GetColorFromHexString(foregroundColour);
						txtTitle.SetTextColor(color);
					}

					layoutContent.AddView(txtTitle);
				}
				else if (!(string.IsNullOrEmpty(strNodeName)) && !string.IsNullOrEmpty(strNodeSubtitle))
				{
					// Title and subtitle are stacked in a vertical holder. The holder sits between
					// the left icon and the right icon and is centred vertically.
					layoutTextHolder = new LinearLayout(activity);
					layoutTextHolder.Orientation = Android.Widget.Orientation.Vertical;
					RelativeLayout.LayoutParams layoutParamsLayoutHolder = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
					layoutParamsLayoutHolder.AddRule(LayoutRules.CenterVertical);
					if (iconViewID != 0)
					{
						layoutParamsLayoutHolder.AddRule(LayoutRules.RightOf, iconViewID);
					}

					layoutParamsLayoutHolder.AddRule(LayoutRules.LeftOf, rightIconViewID);
					layoutTextHolder.LayoutParameters = layoutParamsLayoutHolder;

					layoutContent.AddView(layoutTextHolder);

					txtTitle = new TextView(activity);
					txtTitle.Text = strNodeName;

					txtSubtitle = new TextView(activity);
					txtSubtitle.Text = strNodeSubtitle;

					if (!string.IsNullOrEmpty(foregroundColour))
					{
						Android.Graphics.Color color = Utilities.GetColorFromHexString(foregroundColour);
						txtTitle.SetTextColor(color);
						txtSubtitle.SetTextColor(color);
					}

					layoutTextHolder.AddView(txtTitle);
					layoutTextHolder.AddView(txtSubtitle);
				}

				// The title size comes from Style.Cell.FontSize through the helper; without that
				// tag it is 18 sp.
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

				// The subtitle's own size tag wins. Otherwise it is three sp below the value the
				// helper returns for the title tag, or 14 sp if neither tag exists. With no tag
				// dictionary, the subtitle keeps its default size.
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

				// The font is loaded by the tag value with ".ttf" appended. A null typeface leaves
				// the default font.
				if (node.Tags.ContainsKey("Style.Cell.FontName"))
				{
					if (txtTitle != null)
					{
						Typeface fontTypeFace = app.GetTypeFace(activity, node.Tags["Style.Cell.FontName"] + ".ttf");
						if (fontTypeFace != null) txtTitle.SetTypeface(fontTypeFace, TypefaceStyle.Normal);
					}
				}

				if (node.Tags.ContainsKey("Style.Cell.Subtitle.FontName"))
				{
					if (txtSubtitle != null)
					{
						Typeface fontTypeFace = app.GetTypeFace(activity, node.Tags["Style.Cell.Subtitle.FontName"] + ".ttf");
						if (fontTypeFace != null) txtSubtitle.SetTypeface(fontTypeFace, TypefaceStyle.Normal);
					}
				}

				// Alignment is applied only when the tag is present. The overload is chosen by
				// which text views exist; with no title, alignment is skipped.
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

			// Removable items respond only through the right icon, so the row itself has no click
			// handler. Form buttons go through confirmation and submission, and every other node
			// navigates to itself.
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
					fragmentView.Click += (Object sender, EventArgs e) =>
					{
						NavigationProcessor.StartNavigationIntent(node, activity);
					};
				}
			}
		}

		public void SetTextAlignment(string strAlignment, int iconWidthPx, TextView txtTitle)
		{
			RelativeLayout.LayoutParams txtTitleLayoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
			// The new width starts at the row's left edge, so the title keeps its vertical centring
			// and is padded clear of the icon; a centred title then centres in the space beside it.
			txtTitleLayoutParams.AddRule(LayoutRules.CenterVertical);
			txtTitle.SetPadding(iconWidthPx, 0, 0, 0);
			txtTitle.LayoutParameters = txtTitleLayoutParams;

			// Matching is exact and case-sensitive. Any other value keeps the default gravity, but
			// the width and padding changes above still apply.
			switch (strAlignment)
			{
				case "left":
					txtTitle.Gravity = GravityFlags.Left;
					txtTitle.Gravity |= GravityFlags.CenterVertical;
					break;
				case "center":
					txtTitle.Gravity = GravityFlags.Center;
					break;
				case "right":
					txtTitle.Gravity = GravityFlags.Right;
					txtTitle.Gravity |= GravityFlags.CenterVertical;
					break;
			}
		}

		/// <summary>
		/// Both text views take the holder's full width, so gravity aligns the text inside it. The
		/// holder's existing RelativeLayout params, with their vertical-centring and icon rules,
		/// are extended rather than replaced.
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

					txtTitle.Gravity |= GravityFlags.CenterVertical;
					txtSubtitle.Gravity |= GravityFlags.CenterVertical;

					RelativeLayout.LayoutParams layoutTextHolderLayoutParamsLeft = (RelativeLayout.LayoutParams)layoutTextHolder.LayoutParameters;
					layoutTextHolderLayoutParamsLeft.AddRule(LayoutRules.AlignParentLeft);
					layoutTextHolder.LayoutParameters = layoutTextHolderLayoutParamsLeft;

					// With an icon, a left margin of the icon's width keeps left-aligned text
					// clear of it; the other margins are kept as they are.
					if (iconWidthPx != 0)
					{
						RelativeLayout.LayoutParams layoutTextHolderLayoutParamsLeftPadding = (RelativeLayout.LayoutParams)layoutTextHolder.LayoutParameters;
						layoutTextHolderLayoutParamsLeftPadding.SetMargins(iconWidthPx, layoutTextHolderLayoutParamsLeftPadding.TopMargin, layoutTextHolderLayoutParamsLeftPadding.RightMargin, layoutTextHolderLayoutParamsLeftPadding.BottomMargin);
						layoutTextHolder.LayoutParameters = layoutTextHolderLayoutParamsLeftPadding;
					}
					break;
				case "center":
					txtTitle.Gravity = GravityFlags.Center;
					txtSubtitle.Gravity = GravityFlags.Center;

					RelativeLayout.LayoutParams layoutTextHolderLayoutParamsCenter = (RelativeLayout.LayoutParams)layoutTextHolder.LayoutParameters;
					// The holder is centred in layoutContent on both axes, on top of its existing
					// rules.
					layoutTextHolderLayoutParamsCenter.AddRule(LayoutRules.CenterInParent);
					layoutTextHolder.LayoutParameters = layoutTextHolderLayoutParamsCenter;
					break;
				case "right":
					txtTitle.Gravity = GravityFlags.Right;
					txtSubtitle.Gravity = GravityFlags.Right;

					txtTitle.Gravity |= GravityFlags.CenterVertical;
					txtSubtitle.Gravity |= GravityFlags.CenterVertical;

					RelativeLayout.LayoutParams layoutTextHolderLayoutParamsRight = (RelativeLayout.LayoutParams)layoutTextHolder.LayoutParameters;
					layoutTextHolderLayoutParamsRight.AddRule(LayoutRules.AlignParentRight);
					layoutTextHolder.LayoutParameters = layoutTextHolderLayoutParamsRight;
					break;
			}
		}

		/// <summary>
		/// Shows a confirmation dialog with a localised title, message and OK label; the Cancel
		/// label is a literal, and choosing Cancel dismisses the dialog.
		/// </summary>
		void BucketDeleteIconClick(object sender, EventArgs eventArgs)
		{
			AlertDialog.Builder alert = new AlertDialog.Builder(activity);
			alert.SetTitle(app.Localisation.GetStringWithKey("Confirm"));
			alert.SetMessage(app.Localisation.GetStringWithKey("ConfirmBucketItemDelete"));
			alert.SetPositiveButton(app.Localisation.GetStringWithKey("OK"), delegate (System.Object btn, DialogClickEventArgs e)
			{
			});
			alert.SetNegativeButton("Cancel", delegate (System.Object btn, DialogClickEventArgs e)
			{
				(btn as Android.App.AlertDialog).Dismiss();
			});
			alert.Show();
		}

		void btnFormControlButton_Click(object sender, EventArgs e)
		{
			// The dialog appears only when the node had a ConfirmationMessage tag; OK then runs
			// Submit. Without the tag, Submit runs at once.
			if (!string.IsNullOrEmpty(strConfirmationMessage))
			{
				dialog = new AlertDialog.Builder(Activity);
				dialog.SetTitle(app.Localisation.GetStringWithKey("AreYouSure"));
				dialog.SetMessage(strConfirmationMessage);
				dialog.SetPositiveButton(app.Localisation.GetStringWithKey("OK"), delegate (System.Object btnConfirm, DialogClickEventArgs de)
				{
					Submit();
				});
				dialog.SetNegativeButton(app.Localisation.GetStringWithKey("Cancel"), delegate (System.Object btn, DialogClickEventArgs de)
				{
					(btn as Android.App.AlertDialog).Dismiss();
				});

				dialog.Show();
			}
			else
			{
				Submit();
			}
		}

		public void Submit()
		{
			// Nothing is sent unless the device reports Connected. A Connecting state or any other
			// state shows a short localised toast instead.
			if ((Utilities.DeviceIsConnected(this.activity) == Utilities.DeviceConnectionStatus.Connected))
			{

				// Removing the handler stops further taps from submitting again while the request
				// is pending. OnResume restores it when the application asks for it.
				if (disableOnClick)
				{
					fragmentView.Enabled = false;
					fragmentView.Click -= btnFormControlButton_Click;
				}

				if (!string.IsNullOrEmpty(strSlowRequestMessage))
				{
					//start timer to show the long processing message
					// A timer left from an earlier tap stops, so its message does not show later.
					timerSlowRequestMessage?.Stop();
					timerSlowRequestMessage = new System.Timers.Timer();
					// The slow-request message appears only if three seconds pass; the timer is
					// stopped when the request finishes.
					timerSlowRequestMessage.Interval = 3000;
					timerSlowRequestMessage.Enabled = true;
					timerSlowRequestMessage.Start();
					// Elapsed is raised on a thread-pool thread, so the progress message is posted
					// to the UI thread. The timer stops after its first firing, so the message
					// shows once.
					timerSlowRequestMessage.Elapsed += new ElapsedEventHandler((tsender, te) =>
					{
						if (activity != null)
						{
							activity.RunOnUiThread(() =>
							{
								activity.ShowProgress(strSlowRequestMessage);
							});
						}
						timerSlowRequestMessage.Stop();
					});
				}

				// These two entries tell the navigation processor that this is a control click and
				// which control node was clicked.
				Dictionary<string, string> navDict = new Dictionary<string, string>();

				navDict.Add("InitType", "HandleControlClickEvent");
				navDict.Add("ControlNodeID", this.node.ID);

				// The callback's node parameter is the result of the request, not this fragment's
				// node. It stops the timer first, so the slow-request message cannot appear after
				// the response; a null result leads to no navigation.
				NavigationProcessor.GetNodeForNavAction(navDict, activity, new Action<INode>((INode node) =>
				{
					timerSlowRequestMessage?.Stop();
					if (node != null)
					{
						activity.RunOnUiThread(() =>
						{
							if (node is Node.Link)
							{
								// A Link result navigates using the node that was returned.
								NavigationProcessor.StartNavigationIntent(node, activity);
							}
							else
							{
								//start new form page
								Intent intent = new Intent();
								// Any non-link result opens a new browser activity, which receives
								// only the result node's ID.
								intent.SetClass(activity, typeof(ABS_Browser_Activity));
								intent.PutExtra("NodeID", node.ID);
								activity.StartActivity(intent);
							}
						});
					}
				}));


			}
			else if ((Utilities.DeviceIsConnected(this.activity) == Utilities.DeviceConnectionStatus.Connecting))
			{
				Toast.MakeText(activity, app.Localisation.GetStringWithKey("NetworkConnecting"), ToastLength.Short).Show();
			}
			else
			{
				Toast.MakeText(activity, app.Localisation.GetStringWithKey("NetworkNotConnected"), ToastLength.Short).Show();
			}
		}

		/// <summary>
		/// The row keeps the node it was built with; a node passed here changes nothing.
		/// </summary>
		public override void UpdateContent(INode _node)
		{
		}

		/// <summary>
		/// The activity's body colour is used first, and the node's own ForegroundColor tag
		/// overrides it. With neither, foregroundColour stays empty.
		/// </summary>
		public void SetUpCommonProperties()
		{
			if (node != null)
			{
				if (!string.IsNullOrEmpty(activity.styleBodyForegroundColor))
				{
					foregroundColour = activity.styleBodyForegroundColor;
				}

				if (node.Tags.ContainsKey("Style.Cell.ForegroundColor"))
				{
					foregroundColour = node.Tags["Style.Cell.ForegroundColor"];
				}
			}
		}

		public void SetUpCommonView()
		{
			// A width of 0 means none was supplied, so the row spans the activity.
			if (parentWidthPx == 0)
			{
				parentWidthPx = activity.activityWidthPx;
			}

			viewOuterWidthPx = (int)parentWidthPx;

			// A width tag sizes the row as a percentage of the parent width. Without one, the row
			// is exactly the parent width, rounded to whole pixels. Both branches set params on
			// fragmentView, because layoutHost is the same view.
			if (node.Tags != null && node.Tags.ContainsKey("Style.Cell.Width"))
			{
				layoutHost = ApplyLayoutWidthStyle(layoutHost, node.Tags["Style.Cell.Width"]);
			}
			else
			{
				viewOuterWidthPx = (int)Math.Round(parentWidthPx, 0);
				LinearLayout.LayoutParams lpViewGroup = new LinearLayout.LayoutParams(viewOuterWidthPx, ViewGroup.LayoutParams.WrapContent);
				fragmentView.LayoutParameters = lpViewGroup;
			}

			// The wrapper is styled after viewOuterWidthPx is final, because its background and
			// background image are sized from it.
			layoutMarginAndBackground = fragmentView.FindViewById(Resource.Id.node_hybrid_fragment_root_view_margin_wrapper) as RelativeLayout;
			layoutMarginAndBackground = ApplyContainerStyles(layoutMarginAndBackground);

			layoutContent = fragmentView.FindViewById(Resource.Id.node_hybrid_fragment_root_view_relative_layout) as RelativeLayout;

			// Without a padding tag the spacing string "15" is used; HandsetSpacingSet turns
			// either one into pixel values.
			if (node.Tags.ContainsKey("Style.Cell.Padding"))
			{
				layoutContent = ApplyLayoutPaddingStyle(layoutContent, node.Tags["Style.Cell.Padding"]);
			}
			else
			{
				layoutContent = ApplyLayoutPaddingStyle(layoutContent, "15");
			}

			// The divider is 1 dp high, so at density 3 it is (int)(3 + 0.5) = 3 px. It is light
			// grey, as wide as the row, and appended to the root after the wrapper.
			if (activity.activityHideDividers == false)
			{
				LinearLayout divider = new LinearLayout(Activity);
				int dividerHeightPx = (int)((1 * activity.Resources.DisplayMetrics.Density) + 0.5f);
				LinearLayout.LayoutParams lpDivider = new LinearLayout.LayoutParams(viewOuterWidthPx, dividerHeightPx);
				divider.LayoutParameters = lpDivider;
				divider.SetBackgroundColor(Android.Graphics.Color.ParseColor("#CCCCCC"));

				LinearLayout fragmentViewLinearLayout = (fragmentView as LinearLayout);
				fragmentViewLinearLayout.AddView(divider);
			}
		}

		public RelativeLayout ApplyContainerStyles(RelativeLayout layoutMarginAndBackground)
		{
			if (node.Tags != null)
			{
				// Nothing is styled unless a margin or background colour tag exists. A border
				// colour or background image tag alone has no effect.
				if (node.Tags.ContainsKey("Style.Cell.Margin") || node.Tags.ContainsKey("Style.Cell.BackgroundColor"))
				{
					layoutMarginAndBackground = fragmentView.FindViewById(Resource.Id.node_hybrid_fragment_root_view_margin_wrapper) as RelativeLayout;

					// The wrapper receives fresh LinearLayout params here. ApplyLayoutMarginStyle
					// then casts and edits them, so this step must come first.
					LinearLayout.LayoutParams lpMarginWrapper = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
					layoutMarginAndBackground.LayoutParameters = lpMarginWrapper;

					if (node.Tags.ContainsKey("Style.Cell.Margin"))
					{
						layoutMarginAndBackground = (ApplyLayoutMarginStyle(layoutMarginAndBackground, node.Tags["Style.Cell.Margin"]));
					}

					if (node.Tags.ContainsKey("Style.Cell.BackgroundColor") || node.Tags.ContainsKey("Style.Cell.BorderColor"))
					{
						string strStyleCellBackgroundColor = string.Empty;
						string strStyleCellBorderColor = string.Empty;

						if (node.Tags.ContainsKey("Style.Cell.BackgroundColor")) strStyleCellBackgroundColor = node.Tags["Style.Cell.BackgroundColor"];
						if (node.Tags.ContainsKey("Style.Cell.BorderColor")) strStyleCellBorderColor = node.Tags["Style.Cell.BorderColor"];

						layoutMarginAndBackground = (ApplyLayoutBackgroundColorStyle(layoutMarginAndBackground, strStyleCellBackgroundColor, strStyleCellBorderColor));
					}

					if (node.Tags.ContainsKey("Style.Cell.BackgroundImage"))
					{
						// The image width is the row width minus the left and right margins. A
						// 1080 px row with 20 px side margins gives 1040 px.
						int imageWidthPx = viewOuterWidthPx;

						int sideMargins = 0;
						if (node.Tags.ContainsKey("Style.Cell.Margin"))
						{
							var fm = BrowserViewHelper.HandsetSpacingSet(parentWidthPx, node.Tags["Style.Cell.Margin"]);
							sideMargins = fm.Item1 + fm.Item3;
						}

						imageWidthPx = imageWidthPx - (sideMargins);

						string strStyleCellBackgroundImageSizeX = string.Empty;
						if (node.Tags.ContainsKey("Style.Cell.BackgroundImage.SizeX"))
						{
							strStyleCellBackgroundImageSizeX = node.Tags["Style.Cell.BackgroundImage.SizeX"];
						}

						// The download runs on a task that is not awaited, so this method returns
						// the wrapper before any image is applied.
						var getBackgroundImageTask = new Task(async () =>
						{
							await GetViewBackgroundImage(activity, layoutMarginAndBackground, node.Tags["Style.Cell.BackgroundImage"], imageWidthPx, strStyleCellBackgroundImageSizeX);
						});
						getBackgroundImageTask.Start();
					}
				}
			}

			return layoutMarginAndBackground;
		}

		/// <summary>
		/// The last character, expected to be "%", is dropped and the rest is read as a percentage
		/// of the parent width. "50%" with a 1080 px parent gives 50 × 10.8 = 540 px. The result
		/// also updates viewOuterWidthPx.
		/// </summary>
		public LinearLayout ApplyLayoutWidthStyle(LinearLayout viewGroup, string strStyleWidth)
		{
			float nodeLayoutParamsWidthPx = parentWidthPx;
			viewOuterWidthPx = (int)Math.Round(nodeLayoutParamsWidthPx, 0);

			float percent = 100;
			if (float.TryParse(strStyleWidth.Remove(strStyleWidth.Length - 1), out percent))
			{
			}
			nodeLayoutParamsWidthPx = percent * (parentWidthPx / 100);

			viewOuterWidthPx = (int)Math.Round(nodeLayoutParamsWidthPx, 0);

			LinearLayout.LayoutParams lpviewGroup = new LinearLayout.LayoutParams(viewOuterWidthPx, ViewGroup.LayoutParams.WrapContent);
			viewGroup.LayoutParameters = lpviewGroup;

			return viewGroup;
		}

		//Custom View Logic

		public RelativeLayout ApplyLayoutMarginStyle(RelativeLayout viewGroup, string strStyleCellMargin)
		{
			try
			{
				// The spacing string becomes four pixel values relative to the parent width,
				// applied as left, top, right and bottom margins. A null result leaves the margins
				// unchanged, and any exception is swallowed. The cast needs the LinearLayout
				// params that ApplyContainerStyles sets.
				var fm = BrowserViewHelper.HandsetSpacingSet(parentWidthPx, strStyleCellMargin);
				if (fm != null)
				{
					LinearLayout.LayoutParams lpviewMarginWrapper = (LinearLayout.LayoutParams)viewGroup.LayoutParameters;
					lpviewMarginWrapper.SetMargins(fm.Item1, fm.Item2, fm.Item3, fm.Item4);
					viewGroup.LayoutParameters = lpviewMarginWrapper;
				}
			}
			catch
			{
				Console.WriteLine();
			}

			return viewGroup;
		}

		public RelativeLayout ApplyLayoutPaddingStyle(RelativeLayout viewGroup, string strStyleCellPadding)
		{
			try
			{
				// Any exception, including a null result from the helper, leaves the padding
				// unchanged.
				var fp = BrowserViewHelper.HandsetSpacingSet(parentWidthPx, strStyleCellPadding);
				viewGroup.SetPadding(fp.Item1, fp.Item2, fp.Item3, fp.Item4);
			}
			catch
			{
			}

			return viewGroup;
		}

		public RelativeLayout ApplyLayoutBackgroundColorStyle(RelativeLayout viewGroup, string strStyleCellBackgroundColor, string strStyleCellBorderColor)
		{
			// The corner radius and corner tags are read only when there is a background colour,
			// and the border width only when there is a border colour. Opacity applies to both
			// colours.
			string strStyleCellBackgroundOpacity = string.Empty;
			string strStyleCellBackgroundBorderRadius = string.Empty;
			string strStyleCellBackgroundBorderCorners = string.Empty;
			string strStyleCellBorderWidth = string.Empty;

			if (!string.IsNullOrEmpty(strStyleCellBackgroundColor))
			{
				if (node.Tags.ContainsKey("Style.Cell.BackgroundBorderRadius"))
				{
					strStyleCellBackgroundBorderRadius = node.Tags["Style.Cell.BackgroundBorderRadius"];
				}
				if (node.Tags.ContainsKey("Style.Cell.BackgroundBorderCorners"))
				{
					strStyleCellBackgroundBorderCorners = node.Tags["Style.Cell.BackgroundBorderCorners"];
				}
			}

			if (!string.IsNullOrEmpty(strStyleCellBorderColor))
			{
				if (node.Tags.ContainsKey("Style.Cell.BorderWidth"))
				{
					strStyleCellBorderWidth = node.Tags["Style.Cell.BorderWidth"];
				}
			}

			if (node.Tags.ContainsKey("Style.Cell.BackgroundOpacity"))
			{
				strStyleCellBackgroundOpacity = node.Tags["Style.Cell.BackgroundOpacity"];
			}

			// The drawable is sized against viewOuterWidthPx and replaces the wrapper's
			// background.
			GradientDrawable cellBackground = GetBackgroundGradientDrawable(activity, viewGroup, viewOuterWidthPx, strStyleCellBackgroundColor, strStyleCellBorderColor, strStyleCellBackgroundOpacity, strStyleCellBackgroundBorderRadius, strStyleCellBackgroundBorderCorners, strStyleCellBorderWidth);
			viewGroup.SetBackgroundDrawable(cellBackground);

			return viewGroup;
		}

		//Custom View Static Methods
		public static GradientDrawable GetBackgroundGradientDrawable(ICoreActivity activity, ViewGroup view, int intWidthPx, string strStyleCellBackgroundColor, string strStyleCellBorderColor, string strStyleCellBackgroundOpacity, string strStyleCellBackgroundBorderRadius, string strStyleCellBackgroundBorderCorners, string strStyleCellBorderWidth)
		{
			// Fills, rounds and borders a single rectangle shape. Every input is an optional tag
			// string, and an empty string means the feature is absent.
			GradientDrawable shape = new GradientDrawable();

			if (!string.IsNullOrEmpty(strStyleCellBackgroundColor))
			{
				string strColor = string.Empty;
				if (!string.IsNullOrEmpty(strStyleCellBackgroundOpacity))
				{
					//assumes strStyleCellBackgroundOpacity of 0.0(transparent) - 1.0(opaque)
					//passed in as decimal value converted to a hex opacity value for later addition to rgb colour

					if (!double.TryParse(strStyleCellBackgroundOpacity, out double dblDecimalValue))
					{
						dblDecimalValue = 1;
					}
					// Example: opacity "0.5" gives Math.Round(127.5) = 128, which is "80" in hex.
					// Inserted after the first character, "#FF0000" becomes "#80FF0000". An
					// unparsable opacity counts as 1, which gives "ff".
					int intRoundedStyleCellBackgroundOpacity = (int)Math.Round(255 * dblDecimalValue);
					string strHexBackgroundOpacity = string.Format("{0:x2} ", intRoundedStyleCellBackgroundOpacity);
					strColor = strStyleCellBackgroundColor.Insert(1, strHexBackgroundOpacity.Trim());
				}
				else
				{
					strColor = strStyleCellBackgroundColor;
				}

				Android.Graphics.Color colorRGBA = Utilities.GetColorFromHexString(strColor);
				shape.SetColor(colorRGBA);
			}
			else
			{
				// With no fill colour the shape is transparent, so only a border, if any, is
				// drawn.
				shape.SetColor(Android.Graphics.Color.Transparent);
			}

			if (!string.IsNullOrEmpty(strStyleCellBackgroundBorderRadius))
			{
				string strStyleBodyBackgroundBorderRadiusWithoutPercentSign = strStyleCellBackgroundBorderRadius;
				float percent = 100;

				if (strStyleBodyBackgroundBorderRadiusWithoutPercentSign.Contains("%"))
				{
					strStyleBodyBackgroundBorderRadiusWithoutPercentSign = strStyleBodyBackgroundBorderRadiusWithoutPercentSign.Remove(strStyleBodyBackgroundBorderRadiusWithoutPercentSign.Length - 1);
				}

				if (float.TryParse(strStyleBodyBackgroundBorderRadiusWithoutPercentSign, out percent))
				{
				}
				// The radius is a percentage of the activity width, and that width is divided by
				// 100 as an integer first: 1080 / 100 = 10, so "5%" gives 50 px. The result is
				// capped at the row width.
				float dpRadius = (((int)activity.activityWidthPx / 100) * percent);

				float viewDimension = intWidthPx;
				float radius = dpRadius > viewDimension ? viewDimension : dpRadius;

				if (string.IsNullOrEmpty(strStyleCellBackgroundBorderCorners))
				{
					shape.SetCornerRadius(radius);
				}
				else
				{
					//topleft topright bottomleft bottomright or combined with a space
					float tl = 0;
					float tr = 0;
					float bl = 0;
					float br = 0;

					// Corners are matched by substring, so "topleft bottomright" rounds two
					// corners and leaves the others square.
					if (strStyleCellBackgroundBorderCorners.Contains("topleft")) tl = radius;
					if (strStyleCellBackgroundBorderCorners.Contains("topright")) tr = radius;
					if (strStyleCellBackgroundBorderCorners.Contains("bottomleft")) bl = radius;
					if (strStyleCellBackgroundBorderCorners.Contains("bottomright")) br = radius;

					// GradientDrawable takes an x and a y radius for each corner, in the order
					// top-left, top-right, bottom-right, bottom-left.
					shape.SetCornerRadii(new float[] { tl, tl, tr, tr, br, br, bl, bl });
				}
			}

			if (!string.IsNullOrEmpty(strStyleCellBorderColor))
			{
				// The border goes on the same shape, and the cell's background opacity is applied
				// to the border colour too.
				shape = AddViewBorder(shape, strStyleCellBorderColor, strStyleCellBorderWidth, strStyleCellBackgroundOpacity, activity.activityDensity);
			}

			return shape;
		}

		public static GradientDrawable AddViewBorder(GradientDrawable shape, string strStyleCellBorderColor, string strStyleCellBorderWidth, string strStyleCellBackgroundOpacity, float activityDensity)
		{
			string strBackgroundOpacityMergedColour = string.Empty;
			if (!string.IsNullOrEmpty(strStyleCellBackgroundOpacity))
			{
				//assumes strStyleCellBackgroundOpacity of 0.0(transparent) - 1.0(opaque)
				//passed in as decimal value converted to a hex opacity value for later addition to rgb colour

				if (!double.TryParse(strStyleCellBackgroundOpacity, out double dblDecimalValue))
				{
					dblDecimalValue = 1;
				}
				// The same conversion as the fill colour: a value from 0 to 1 becomes a two-digit
				// hex alpha placed after the first character of the colour.
				int intRoundedStyleCellBackgroundOpacity = (int)Math.Round(255 * dblDecimalValue);
				string strHexBackgroundOpacity = string.Format("{0:x2} ", intRoundedStyleCellBackgroundOpacity);
				strBackgroundOpacityMergedColour = strStyleCellBorderColor.Insert(1, strHexBackgroundOpacity.Trim());
			}
			else
			{
				strBackgroundOpacityMergedColour = strStyleCellBorderColor;
			}

			Android.Graphics.Color borderColourRGBA = Utilities.GetColorFromHexString(strBackgroundOpacityMergedColour);

			string strStyleCellBorderWidthDensity = string.Empty;
			int intStyleCellBorderWidthValue = 1; //default when no border width is specified
			float fltStyleCellBorderWidthValue = 1;

			//get integer part
			if (!string.IsNullOrEmpty(strStyleCellBorderWidth))
			{
				// The number and the unit are split apart, so "2dp" gives 2 and "dp";
				// "1.5dp" gives 1.5 and "dp".
				string numericNumberParseString = new string(strStyleCellBorderWidth.ToCharArray().Where(c => Char.IsDigit(c) || c == '.').ToArray());
				Utilities.ConsoleLog(numericNumberParseString);
				//non-numeric section parse
				strStyleCellBorderWidthDensity = new string(strStyleCellBorderWidth.ToCharArray().Where(c => !Char.IsDigit(c) && c != '.').ToArray()).ToLowerInvariant();
				Utilities.ConsoleLog(strStyleCellBorderWidthDensity);

				// A width made only of letters, such as "dp", leaves an empty digit string and
				// keeps the default width.
				if (float.TryParse(numericNumberParseString, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float parsedBorderWidth))
				{
					fltStyleCellBorderWidthValue = parsedBorderWidth;
				}
				// The number is truncated for use as plain pixels, so "1.5" gives 1.
				intStyleCellBorderWidthValue = (int)fltStyleCellBorderWidthValue;
			}

			//add non-numeric section from density check formula
			if (!string.IsNullOrEmpty(strStyleCellBorderWidthDensity))
			{
				// Only the "dp" unit is scaled by density: "1.5dp" at density 3 gives 4.5, which
				// truncates to 4 px. Any other unit, such as "px", uses the truncated number as
				// pixels.
				if (strStyleCellBorderWidthDensity == "dp")
				{
					float densityIndependantBorderWidth = (fltStyleCellBorderWidthValue * activityDensity);
					intStyleCellBorderWidthValue = (int)densityIndependantBorderWidth;
				}
			}

			// The stroke width is in pixels; with no width tag it is 1 px.
			shape.SetStroke(intStyleCellBorderWidthValue, borderColourRGBA);
			shape.SetShape(ShapeType.Rectangle);
			return shape;
		}

		public static async Task GetViewBackgroundImage(ICoreActivity activity, ViewGroup viewGroup, string styleCellBackgroundImage, int imageWidthPx, string styleCellBackgroundImageSizeX)
		{
			try
			{
				// SizeX is multiplied by density and rounded to the nearest pixel, so SizeX "100"
				// at density 2.0 gives 200 px.
				float density = activity.activityDensity;

				// An explicit SizeX replaces the computed width. int.Parse throws on a non-integer
				// value, and the outer catch then leaves the cell with no background.
				if (!string.IsNullOrEmpty(styleCellBackgroundImageSizeX))
				{
					imageWidthPx = int.Parse(styleCellBackgroundImageSizeX);
					imageWidthPx = (int)((imageWidthPx * density) + 0.5f);
				}

				string imgUri = CoreApplication.HostOr("http://mediaprocessing.example/") + "cropthumb?u=" + Uri.EscapeUriString(styleCellBackgroundImage) + "&w=" + imageWidthPx + "&enp=true";
				string baseDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
				// The cache name is a hash of the full request, width included, so each width of
				// the same image is cached as its own file.
				string hashedFilename = Utilities.Security.GenerateMD5(imgUri) + ".png";
				string strCachedFilePath = System.IO.Path.Combine(baseDir, hashedFilename);
				FileInfo imgFile = new FileInfo(strCachedFilePath);
				// A file already on disk is reused without a download. A failed or cancelled
				// download returns quietly and leaves the background unchanged.
				if (imgFile.Exists == false)
				{
					WebClient webClient = new WebClient();
					Uri url = new Uri(imgUri);
					byte[] bytes;
					try
					{
						bytes = await webClient.DownloadDataTaskAsync(url);
					}
					catch (TaskCanceledException)
					{
						Utilities.ConsoleLog("Task Cancelled!");
						return;
					}
					catch (Exception)
					{
						return;
					}

					// The file is written and closed before SetViewBackgroundImage reads it back
					// from disk.
					FileStream fs = new FileStream(strCachedFilePath, FileMode.Create);
					await fs.WriteAsync(bytes, 0, bytes.Length);
					fs.Close();
					Console.WriteLine();
					await SetViewBackgroundImage(activity, viewGroup, styleCellBackgroundImage, imageWidthPx, strCachedFilePath, hashedFilename);
				}
				else
				{
					Console.WriteLine();
					await SetViewBackgroundImage(activity, viewGroup, styleCellBackgroundImage, imageWidthPx, strCachedFilePath, hashedFilename);
				}
			}
			catch
			{
			}
		}

		public static async Task SetViewBackgroundImage(ICoreActivity activity, ViewGroup viewGroup, string styleCellBackgroundImage, int imageWidthPx, string strCachedFilePath, string hashedFilename)
		{
			try
			{
				FileInfo cachedFile = new FileInfo(strCachedFilePath);
				// A missing cache file does nothing, and any exception is swallowed.
				if ((cachedFile != null) && (cachedFile.Exists))
				{
					byte[] bitmapData = File.ReadAllBytes(strCachedFilePath);

					// Only sources whose address contains ".png" are checked for nine-patch data.
					// A nine-patch becomes the wrapper's stretchable background; everything else
					// is shown as a bitmap in a child image view.
					if (styleCellBackgroundImage.Contains(".png"))
					{
						NinePatchEditor editor = new NinePatchEditor(bitmapData);
						if (editor.IsNinePatch)
						{
							//load 9-patch
							Activity act = (Activity)activity;
							act.RunOnUiThread(() =>
							{
								viewGroup.SetBackgroundDrawable(BrowserViewHelper.GetNinePatchDrawable(strCachedFilePath, hashedFilename, (Activity)activity));
							});
						}
						else
						{
							await SetBackgroundImageView(activity, viewGroup, strCachedFilePath);
						}
					}
					else
					{
						await SetBackgroundImageView(activity, viewGroup, strCachedFilePath);
					}
				}
			}
			catch
			{
			}
		}

		public static async Task SetBackgroundImageView(ICoreActivity activity, ViewGroup viewGroup, string strCachedFilePath)
		{
			Context context = (Context)activity;

			Android.Graphics.Bitmap bitmap = null;
			CoreApplication app = (CoreApplication)((Activity)activity).Application;
			// Decoded bitmaps are cached by file path in the application, so rows using the same
			// cached file share one decode.
			if (app != null && app.BitmapCache.ContainsKey(strCachedFilePath))
			{
				bitmap = app.BitmapCache[strCachedFilePath];
			}
			if (bitmap == null)
			{
				bitmap = await BitmapFactory.DecodeFileAsync(strCachedFilePath);
				if (app != null) app.BitmapCache[strCachedFilePath] = bitmap;
			}
			Activity act = (Activity)activity;
			// View creation, layout and invalidation are posted to the UI thread because this
			// method can run on a worker task started from ApplyContainerStyles.
			act.RunOnUiThread(() =>
			{
				ImageView imageViewBackground = new ImageView(context);

				// The image view is added as a child of the wrapper, placed top-centre at its
				// natural size.
				viewGroup.AddView(imageViewBackground);

				RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
				layoutParams.AddRule(LayoutRules.CenterHorizontal);
				layoutParams.AddRule(LayoutRules.AlignParentTop);
				imageViewBackground.LayoutParameters = layoutParams;

				imageViewBackground.SetImageBitmap(bitmap);
				imageViewBackground.RequestLayout();
				viewGroup.Invalidate();
			});
		}

		public override void OnPause()
		{
			base.OnPause();
		}

		public override void OnResume()
		{
			base.OnResume();

			try
			{
				// A form button that was disabled on click is re-enabled only when the application
				// lists its node ID. The ID is then removed, so the re-enable happens once. Any
				// exception is swallowed.
				if (node.Type == "Node.FormControls.Button")
				{
					if (disableOnClick)
					{
						CoreApplication app = (CoreApplication)((Activity)Activity).Application;
						if (app.ControlsToReEnableByClientAction.Contains(node.ID))
						{
							fragmentView.Enabled = true;
							fragmentView.Click += btnFormControlButton_Click;
							app.ControlsToReEnableByClientAction.Remove(node.ID);
						}
					}
				}
			}
			catch
			{
			}
		}

		public override void OnDestroy()
		{
			base.OnDestroy();

			try
			{
				// Disposing the timer stops any slow-request message that is still pending for
				// this fragment.
				timerSlowRequestMessage?.Dispose();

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
					fragmentView.Click -= (Object sender, EventArgs e) =>
					{
						NavigationProcessor.StartNavigationIntent(node, activity);
					};
				}
			}
			catch
			{
			}
		}
	}
}
