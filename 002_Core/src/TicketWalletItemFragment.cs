/*
 * Builds one row of a ticket wallet list for a voucher node, on Android. A static factory stores
 * the node and the list tab on a new fragment, and OnAttach records the host wallet activity.
 * OnCreateView inflates the row layout and sets the thread culture that later date formatting
 * relies on. It then calls SetUpView, which applies icon, colour, size, text and font settings
 * from the node's tags and the tab's expiry rules, and wires a click that resolves the node ID and
 * opens the browser activity. The remaining lifecycle overrides add nothing beyond the base class.
 */
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Core
{
	public class TicketWalletItemFragment : Browser_Base_Fragment
	{
		/// <summary>
		/// Application object cast from the host activity in OnCreateView, giving access to
		/// localisation, root styles and typefaces.
		/// </summary>
		public CoreApplication app;

        /// <summary>
        /// Host activity, set in OnAttach; OnCreateView and SetUpView both depend on it, so it must
        /// be assigned before the view is built.
        /// </summary>
        internal TicketWalletActivity activity;

        /// <summary>
        /// Selects which expiry line SetUpView writes. Values other than the three listed leave the
        /// expiry text as the layout defines it.
        /// </summary>
        public string voucherListTabTag;// active, available, expired

		/// <summary>
		/// The node cast to a voucher. SetUpView reads Expiry and tags through it without a null
		/// check, so the node passed in must be a Node.Voucher.
		/// </summary>
		public Node.Voucher nodeVoucher;

		/// <summary>
		/// Culture chosen in OnCreateView and also installed as the thread's current culture, which
		/// the date strings in SetUpView use.
		/// </summary>
		public CultureInfo cultureInfo;

        public bool addBottomSpacer = false;

        /// <summary>
        /// Builds a fragment from its arguments. The 'as' cast yields null rather than throwing
        /// when the node is not a voucher, so that case only surfaces later in SetUpView.
        /// </summary>
        public static TicketWalletItemFragment newInstance(INode _node, string _tagName, string _voucherListTabTag, bool _addBottomSpacer = false)
		{
			TicketWalletItemFragment myFragment = new TicketWalletItemFragment();
			myFragment.node = _node;
            myFragment.voucherListTabTag = _voucherListTabTag;
			myFragment.tagName = _tagName;
            myFragment.addBottomSpacer = _addBottomSpacer;
			myFragment.nodeVoucher = myFragment.node as Node.Voucher;
			return myFragment;
		}

        public override void OnAttach(Android.App.Activity _activity)
        {
            base.OnAttach(_activity);
            // The direct cast throws InvalidCastException if this fragment is hosted by any
            // activity other than TicketWalletActivity.
            this.activity = (TicketWalletActivity)_activity;
        }

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
		{
			this.app = (CoreApplication)activity.Application;

            fragmentView = inflater.Inflate(Resource.Layout.Ticket_Wallet_Item, container, false);

            // Runs after inflation and before the node check, so any state it restores is in place
            // before the row is built.
            RestoreStateFromBundle(bundle, app);

			// With no node, the bare inflated layout is returned without styling, text or a view
			// tag.
			if (node != null)
			{
				if (this.app.LanguageSupport)
				{
					try
					{
						// Combines language and locale into a culture name; for example "en" and
						// "GB" give "en-GB". An unknown name makes the constructor throw, and the
						// catch falls back to the invariant culture.
						cultureInfo = new CultureInfo(app.Localisation.CurrentLanguage + "-" + app.Localisation.CurrentLocale, false);
						// Changing the thread culture is what makes the CultureInfo.CurrentCulture
						// arguments in SetUpView produce localised weekday and month names.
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

                SetUpView();

                FragmentViewTag fragTag = new FragmentViewTag(this.node, this.tagName);
                // View.Tag takes a Java object, so the plain C# tag holding node and tag name is
                // wrapped before it is attached to the row.
                fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(fragTag);
			}

			return fragmentView;
		}

        private void SetUpView()
        {
            // Stays empty unless the body or cell style supplies a colour. The cell colour is
            // checked second and so wins.
            string strForegroundColor = string.Empty;

            var linearLayoutContainer = (LinearLayout)fragmentView.FindViewById(Resource.Id.parentContainer);
            var imgViewIcon = (ImageView)fragmentView.FindViewById(Resource.Id.icon);
            var imgViewAccessoryImage = (ImageView)fragmentView.FindViewById(Resource.Id.imageView1);
            var txtViewTitle = (TextView)fragmentView.FindViewById(Resource.Id.txtView_Title);
            TextView txtViewSubtitle = null;
            var txtViewCellTimeStamp = (TextView)fragmentView.FindViewById(Resource.Id.txtView_CellTimeStamp);
            var txtViewCellExpiry = (TextView)fragmentView.FindViewById(Resource.Id.txtView_CellExpiry);

            BrowserViewHelper.CellStyle cellStyles = new BrowserViewHelper.CellStyle(node);
            BrowserViewHelper.SetContainerStyles(activity, cellStyles, fragmentView, node.ID, 0);

            // Default icon size is 50 dp converted to pixels; for example, a density of 2.0 gives
            // 100 px. These values are used when the tag has no width and height.
            int imgViewWidthPx = (int)(50 * activity.Resources.DisplayMetrics.Density);
            int imgViewHeightPx = (int)(50 * activity.Resources.DisplayMetrics.Density);

            if (node.Tags != null && node.Tags.ContainsKey("Style.Icon"))
            {
                string strStyleIcon = node.Tags["Style.Icon"];

                if (!string.IsNullOrEmpty(strStyleIcon))
                {
                    // Custom icon size needs both W and H tags. Each value is dp scaled by
                    // density, with 0.5 added to round; for example, W 40 at density 2.0 gives
                    // 80.5, stored as 80 px.
                    if (node.Tags.ContainsKey("Style.Icon.W") && node.Tags.ContainsKey("Style.Icon.H"))
                    {
                        int styleIconWidth = Convert.ToInt32(node.Tags["Style.Icon.W"]);
                        imgViewWidthPx = (int)(styleIconWidth * activity.Resources.DisplayMetrics.Density + 0.5f);
                        imgViewIcon.LayoutParameters.Width = imgViewWidthPx;

                        int styleIconHeight = Convert.ToInt32(node.Tags["Style.Icon.H"]);
                        imgViewHeightPx = (int)(styleIconHeight * activity.Resources.DisplayMetrics.Density + 0.5f);
                        imgViewIcon.LayoutParameters.Height = imgViewHeightPx;
                    }

                    // The image load runs on a started task that is not awaited, so the row is
                    // returned and shown before the image arrives.
                    Task taskGetImage = new Task(async () =>
                        {
                            await BrowserViewHelper.GetImageViewImage(activity, imgViewIcon, strStyleIcon, imgViewWidthPx, imgViewHeightPx, true);
                        });
                    taskGetImage.Start();
                    imgViewIcon.Visibility = ViewStates.Visible;

                    float dense = activity.Resources.DisplayMetrics.Density;
                    // Five dp of vertical padding, rounded the same way; at density 3.0 that is
                    // 15.5, truncated to 15 px, applied to top and bottom only.
                    int padding_in_px = (int)(5 * dense + 0.5f);
                    linearLayoutContainer.SetPadding(0, padding_in_px, 0, padding_in_px);
                }
            }
            else
            {
                // The icon is hidden only when the Style.Icon tag is absent. A present but empty
                // tag leaves the icon's layout visibility unchanged.
                imgViewIcon.Visibility = ViewStates.Gone;
            }

            if (node.HasTag("Ticket.SubtitleOne"))
            {
                // The subtitle view is looked up only when the tag exists. Otherwise
                // txtViewSubtitle stays null, which the later colour code checks for.
                txtViewSubtitle = (TextView)fragmentView.FindViewById(Resource.Id.txtView_Subtitle);

                txtViewSubtitle.Text = node.Tags["Ticket.SubtitleOne"];
                txtViewSubtitle.Visibility = ViewStates.Visible;
            }

            if (!string.IsNullOrEmpty(app.rootActivityStyles.styleBodyForegroundColor))
                strForegroundColor = app.rootActivityStyles.styleBodyForegroundColor;

            if (!string.IsNullOrEmpty(cellStyles.strStyleCellForegroundColor))
                strForegroundColor = cellStyles.strStyleCellForegroundColor;

            if (!string.IsNullOrEmpty(strForegroundColor))
            {
                var color = Utilities.GetColorFromHexString(strForegroundColor);
                txtViewTitle.SetTextColor(color);
                
                if (txtViewSubtitle != null)
                    txtViewSubtitle.SetTextColor(color);
                
                txtViewCellTimeStamp.SetTextColor(color);
                txtViewCellExpiry.SetTextColor(color);
            }

            // A subtitle colour tag overrides the general foreground colour, but only for the
            // subtitle, timestamp and expiry lines; the title keeps the earlier colour.
            if (nodeVoucher.HasTags() && nodeVoucher.Tags.ContainsKey("Style.Cell.Subtitle.ForegroundColor"))
            {
                var color = Utilities.GetColorFromHexString(nodeVoucher.Tags["Style.Cell.Subtitle.ForegroundColor"]);

                if (txtViewSubtitle != null)
                    txtViewSubtitle.SetTextColor(color);

                txtViewCellTimeStamp.SetTextColor(color);
                txtViewCellExpiry.SetTextColor(color);
            }


            if (!string.IsNullOrEmpty(cellStyles.strStyleCellHideAccessory))
            {
                if (cellStyles.strStyleCellHideAccessory == "1")
                    imgViewAccessoryImage.Visibility = ViewStates.Gone;
            }

            // The cell font size sets the title; the subtitle, timestamp and expiry lines get six
            // sp less than the value SetFontSizeInSp returns.
            if (!string.IsNullOrEmpty(cellStyles.strStyleCellFontSize))
            {
                txtViewTitle.SetTextSize(Android.Util.ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(cellStyles.strStyleCellFontSize));

                if (node.HasTag("Ticket.SubtitleOne"))
                    txtViewSubtitle.SetTextSize(Android.Util.ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(cellStyles.strStyleCellFontSize) - 6);

                txtViewCellTimeStamp.SetTextSize(Android.Util.ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(cellStyles.strStyleCellFontSize) - 6);
                txtViewCellExpiry.SetTextSize(Android.Util.ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(cellStyles.strStyleCellFontSize) - 6);
            }

            // A subtitle font-size tag, checked after the cell size, replaces the reduced size on
            // the three secondary lines.
            if (nodeVoucher.HasTags() && nodeVoucher.Tags.ContainsKey("Style.Cell.Subtitle.FontSize"))
            {
                if (node.HasTag("Ticket.SubtitleOne"))
                    txtViewSubtitle.SetTextSize(Android.Util.ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(nodeVoucher.Tags["Style.Cell.Subtitle.FontSize"]));
                
                txtViewCellTimeStamp.SetTextSize(Android.Util.ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(nodeVoucher.Tags["Style.Cell.Subtitle.FontSize"]));
                txtViewCellExpiry.SetTextSize(Android.Util.ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(nodeVoucher.Tags["Style.Cell.Subtitle.FontSize"]));
            }

            // A display-name tag takes precedence over the node's own name for the title.
            if (nodeVoucher.HasTags() && nodeVoucher.Tags.ContainsKey("Ticket.Display.Name"))
            {
                txtViewTitle.Text = nodeVoucher.Tags["Ticket.Display.Name"];
            }
            else
            {
                txtViewTitle.Text = node.Name;
            }

            if (!string.IsNullOrEmpty(node["TimeStamp"]))
            {
                DateTime dt;
                // If the timestamp does not parse, the line is neither filled nor hidden and keeps
                // its layout visibility.
                var tryDTparse = DateTime.TryParse(node["TimeStamp"], out dt);

                if (tryDTparse)
                {
                    DateTime localDt = dt.ToLocalTime();

                    string strPurchased = app.Localisation.GetStringWithKey("Purchased");

                    if (node != null && node.HasTags())
                    {
                        if (node.Tags.ContainsKey("Style.Voucher.SubtitlePrefix"))
                        {
                            // A subtitle-prefix tag replaces the localised "Purchased" word in
                            // front of the date.
                            strPurchased = node.Tags["Style.Voucher.SubtitlePrefix"];
                        }
                    }

                    // Produces prefix, abbreviated weekday, day, abbreviated month, four-digit
                    // year, the localised "At", and a 24-hour time, using the culture set in
                    // OnCreateView.
                    txtViewCellTimeStamp.Text = strPurchased + " " + localDt.ToString("ddd d MMM yyyy", CultureInfo.CurrentCulture) + " " + app.Localisation.GetStringWithKey("At") + " " + localDt.ToString("HH:mm", CultureInfo.CurrentCulture);
                    txtViewCellTimeStamp.Visibility = ViewStates.Visible;
                }
            }
            else
            {
                txtViewCellTimeStamp.Visibility = ViewStates.Gone;
            }

            if (voucherListTabTag == "active")
            {
                string strTimestamp = app.Localisation.GetStringWithKey("ExpiresIn");
                // Remaining time is expiry minus the current UTC time. When expiry has passed,
                // every component is zero or negative, so the LessThanAMinute text is used.
                TimeSpan timeToExpiry = nodeVoucher.Expiry.Subtract(DateTime.UtcNow);

                // Each part appends " value unit, ". For example, 2 days 3 hours 5 minutes gives
                // ExpiresIn, days, hours and minutes segments, and the final ", " is trimmed
                // below.
                if (timeToExpiry.Days > 0)
                {
                    strTimestamp = strTimestamp + " " + timeToExpiry.Days + " " + app.Localisation.GetStringWithKey("Days").ToLowerInvariant() + ", ";
                }

                if (timeToExpiry.Hours > 0)
                {
                    // Singular "Hour" is used only for exactly one hour; any larger count uses
                    // "Hours".
                    if (timeToExpiry.Hours > 1)
                    {
                        strTimestamp = strTimestamp + " " + timeToExpiry.Hours + " " + app.Localisation.GetStringWithKey("Hours").ToLowerInvariant() + ", ";
                    }
                    else
                    {
                        strTimestamp = strTimestamp + " " + timeToExpiry.Hours + " " + app.Localisation.GetStringWithKey("Hour").ToLowerInvariant() + ", ";
                    }

                    strTimestamp = strTimestamp + " " + timeToExpiry.Minutes + " " + app.Localisation.GetStringWithKey("Minutes").ToLowerInvariant() + ", ";
                }
                else
                {
                    // Below one hour, minutes and seconds are shown instead of hours and minutes;
                    // for example, 4 minutes 20 seconds shows both parts.
                    if (timeToExpiry.Minutes > 0)
                    {
                        strTimestamp = strTimestamp + " " + timeToExpiry.Minutes + " " + app.Localisation.GetStringWithKey("Minutes").ToLowerInvariant() + ", ";
                        strTimestamp = strTimestamp + " " + timeToExpiry.Seconds + " " + app.Localisation.GetStringWithKey("Seconds").ToLowerInvariant() + ", ";
                    }
                    else
                    {
                        strTimestamp = app.Localisation.GetStringWithKey("LessThanAMinute");
                    }
                }

                // Removes the separator left by the last appended part. The LessThanAMinute text
                // has none, so it passes through unchanged.
                if (strTimestamp.EndsWith(", "))
                {
                    strTimestamp = strTimestamp.Remove(strTimestamp.Length - 2, 2);
                }

                txtViewCellExpiry.Text = strTimestamp;
                txtViewCellExpiry.Visibility = ViewStates.Visible;
            }
            else if (voucherListTabTag == "available")
            {
                if (node.Tags.ContainsKey("Ticket.Timeout"))
                {
					// The timeout tag is read as UTC and converted to local time before it is
					// formatted like the purchase line, prefixed with "AvailableUntil".
					var timeoutUtc = DateTimeExtensions.ToUTCDateTime(node.Tags["Ticket.Timeout"]);
					var timeout = timeoutUtc.ToLocalTime();
					txtViewCellExpiry.Text = app.Localisation.GetStringWithKey("AvailableUntil") + " " + timeout.ToString("ddd d MMM yyyy", CultureInfo.CurrentCulture) + " " + app.Localisation.GetStringWithKey("At") + " " + timeout.ToString("HH:mm", CultureInfo.CurrentCulture);
                    txtViewCellExpiry.Visibility = ViewStates.Visible;
                }
            }
            else if (voucherListTabTag == "expired")
            {
                if (!string.IsNullOrEmpty(node["Expiry"]))
                {
                    // When the invalid-device tag is present, the expiry date is not shown. Only
                    // the value "1" writes the different-device message; any other value leaves
                    // the text as it was.
                    if (node.Tags.ContainsKey("Ticket_InvalidDevice"))
                    {
                        if (node.Tags["Ticket_InvalidDevice"] == "1")
                        {
                            txtViewCellExpiry.Text = app.Localisation.GetStringWithKey("PurchasedOnDifferentDevice");
                            txtViewCellExpiry.Visibility = ViewStates.Visible;
                        }
                    }
                    else
                    {
                        DateTime dt;
                        var tryDTparse = DateTime.TryParse(node["Expiry"], out dt);

                        if (tryDTparse)
                        {
                            // The parsed expiry value is formatted as it stands, without the
                            // local-time conversion used for the purchase timestamp.
                            DateTime localDt = dt;

                            txtViewCellExpiry.Text = app.Localisation.GetStringWithKey("Expired") + " " + localDt.ToString("ddd d MMM yyyy", CultureInfo.CurrentCulture) + " " + app.Localisation.GetStringWithKey("At") + " " + localDt.ToString("HH:mm", CultureInfo.CurrentCulture);
                            txtViewCellExpiry.Visibility = ViewStates.Visible;
                        }
                    }

                    if (node.HasTag("Ticket.ExpiryReason"))
                    {
                        string strSpacer = string.Empty;

                        // The ". " separator is added only when an expiry or device message was
                        // written, so the reason never starts with a stray period.
                        if (!string.IsNullOrEmpty(txtViewCellExpiry.Text))
                            strSpacer = ". ";

                        strSpacer = strSpacer + app.Localisation.GetStringWithKey("ExpiredDueTo") + " " + node.GetTag("Ticket.ExpiryReason");

                        txtViewCellExpiry.Text = txtViewCellExpiry.Text + strSpacer;
                        txtViewCellExpiry.Visibility = ViewStates.Visible;
                    }
                }
            }

            /** Fonts */
            try
            {
                // Font names are given without extension, and ".ttf" is appended. Any exception
                // while loading or applying a font is swallowed, so the row keeps its default
                // fonts.
                if (node.Tags.ContainsKey("Style.Cell.FontName"))
                {
                    var typeFace = app.GetTypeFace(app, node.Tags["Style.Cell.FontName"] + ".ttf");

                    if (typeFace != null)
                    {
                        txtViewTitle.SetTypeface(typeFace, Android.Graphics.TypefaceStyle.Normal);
                        txtViewCellTimeStamp.SetTypeface(typeFace, Android.Graphics.TypefaceStyle.Normal);
                    }
                }

                // The subtitle font is applied after the cell font, so the timestamp line ends up
                // with the subtitle font when both tags exist.
                if (node.Tags.ContainsKey("Style.Cell.Subtitle.FontName"))
                {
                    var typeFace = app.GetTypeFace(app, node.Tags["Style.Cell.Subtitle.FontName"] + ".ttf");

                    if (typeFace != null)
                    {
                        txtViewCellTimeStamp.SetTypeface(typeFace, Android.Graphics.TypefaceStyle.Normal);
                        txtViewCellExpiry.SetTypeface(typeFace, Android.Graphics.TypefaceStyle.Normal);
                    }
                }
            }
            catch { }


            fragmentView.Click += (sender, e) =>
            {
                // The query selects this node by its ID, for example //@ID='42' for ID 42. The
                // navigation processor resolves it to the node ID to open.
                Dictionary<string, string> dictParams = new Dictionary<string, string>
                {
                    { "InitType", "Query" },
                    { "Query", "//@ID='" + node.ID + "'" },
                };

                NavigationProcessor.GetNodeIDForNavAction(dictParams, activity, (string strNodeID) =>
                {
                    // The callback may run off the UI thread, so the intent is built and started
                    // on the UI thread.
                    activity.RunOnUiThread(() =>
                    {
                        Android.Content.Intent i = new Android.Content.Intent();
                        i.SetClass(activity, typeof(ABS_Browser_Activity));
                        i.PutExtra("NodeID", strNodeID);
                        // Tells the browser activity to open the resolved node in portrait.
                        i.PutExtra("Orientation", "portrait");

                        activity.StartActivity(i);
                    });
                });
            };
		}

        /// <summary>
        /// Content is built once in OnCreateView, so a later node update leaves this row unchanged.
        /// </summary>
        public override void UpdateContent(INode node)
        {
        }

        public override void OnActivityCreated(Bundle bundle)
        {
            base.OnActivityCreated(bundle);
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
    }
}
