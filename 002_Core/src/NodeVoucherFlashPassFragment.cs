/*
 * Shows a flash-pass voucher ticket: an animated background with a time-based watermark word,
 * optionally swapped on a timer with the clock time, or an expired panel when the voucher is no
 * longer valid. OnCreateView restores the node, sets the thread culture, then runs SetUpView
 * before ConfigureExpiredTextView and the ticket setup, because both read view fields that
 * SetUpView assigns. The pass type picks a FlashType, which selects the watermark and the
 * background animation. A photo ID, if tagged, is decoded on a worker thread and opens a zoomed
 * view on click. OnPause, OnResume and OnDestroyView stop, restart and dispose the timer and
 * recycle the decoded bitmap.
 */
#region Using Directives

using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Timers;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Core.Controls;
using Newtonsoft.Json.Linq;
using static Android.Views.ViewGroup;
using GlobalLayoutListener = Core.CycleHireActivity.GlobalLayoutListener;

#endregion

namespace Core
{
    public class NodeVoucherFlashPassFragment : Browser_Base_Fragment
    {
        public CoreApplication app;

        /// <summary>
        /// Parent voucher of the shown node, looked up in the node store by ParentID; null when the
        /// parent is absent or not a Voucher, and ConfigureExpiredTextView then does nothing.
        /// </summary>
        public Node.Voucher nodeVoucher;
        /// <summary>
        /// The shown node cast to a flash pass; null when the node is some other type, which sends
        /// OnCreateView to the rendering-error dialog.
        /// </summary>
        public Node.Voucher.FlashPass nodeFlashPass;

        public FrameLayout frameLayoutVoucher;
        public FrameLayout layoutAnimated;
        public FrameLayout layoutExpired;
        /// <summary>
        /// Created only when VoucherAlternateClockInterval is above zero, so every lifecycle method
        /// checks it for null before use.
        /// </summary>
        public System.Timers.Timer timerWordTimeToggle;
        /// <summary>
        /// Shared between timer ticks: true while the watermark word is visible and false while the
        /// clock time is, so each tick shows the other one.
        /// </summary>
        bool wordShowing = true;
        /// <summary>
        /// Copied from the parent voucher in ConfigureExpiredTextView; left at its default when
        /// there is no parent.
        /// </summary>
        public DateTime voucherExpiry;
        public AutoResizeTextView txtExpiredAR;
        public ImageView imgAnimatedBrowserTicket;
        /// <summary>
        /// Full-size decoded photo, kept for the zoom activity launched by OnScaleUpClicked and
        /// recycled in OnDestroyView; null until decoding succeeds.
        /// </summary>
        public Bitmap bitmapFromBase64;
        /// <summary>
        /// Culture set on the UI thread in OnCreateView, which shapes the date and time strings
        /// built later on that thread.
        /// </summary>
        public CultureInfo cultureInfo;

        /// <summary>
        /// Set from PassType in OnCreateView; an unrecognised PassType leaves it at the value it
        /// already holds, so no background branch may match.
        /// </summary>
        public FlashType flashType { get; set; }

        /// <summary>
        /// Factory that sets the node and tag name directly; nothing goes into Arguments, so after
        /// a recreation OnCreateView relies on the bundle written by OnSaveInstanceState instead.
        /// </summary>
        public static NodeVoucherFlashPassFragment newInstance(INode _node, string _tagName)
        {
            NodeVoucherFlashPassFragment nodeFragment = new NodeVoucherFlashPassFragment();
            nodeFragment.node = _node;
            nodeFragment.tagName = _tagName;
            return nodeFragment;
        }

        /// <summary>
        /// Stores the host as ABS_Browser_Activity; the cast throws if the fragment is attached to
        /// any other activity type.
        /// </summary>
        public override void OnAttach(Activity _context)
        {
            base.OnAttach(_context);
            activity = (ABS_Browser_Activity)_context;
        }

        /// <summary>
        /// Saves the node ID and, when the node carries a nodeJSON tag, its JSON as well, so
        /// OnCreateView can rebuild the node even if the store no longer holds that ID.
        /// </summary>
        public override void OnSaveInstanceState(Bundle savedInstanceState)
        {
            if (node != null)
            {
                savedInstanceState.PutString("nodeID", node.ID);
                if (node.HasTags())
                {
                    if (node.Tags.ContainsKey("nodeJSON"))
                    {
                        savedInstanceState.PutString("nodeJSON", node.Tags["nodeJSON"]);
                    }
                }
            }
            if (!String.IsNullOrEmpty(tagName)) savedInstanceState.PutString("tagName", tagName);
            base.OnSaveInstanceState(savedInstanceState);
        }

        /// <summary>
        /// Builds the ticket view, restoring node and tagName from the saved bundle when the
        /// fragment was recreated. The lookup order is node store by ID first, then the saved JSON.
        /// When both fail, node stays null and the bare inflated layout is returned with no setup
        /// and no view tag.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
        {
            app = (CoreApplication)activity.Application;

            if (node == null)
            {
                node = app.NodeStore.NodeWithID(bundle.GetString("nodeID"));

                if (node == null)
                {
                    //Try to construct from saved JSON
                    var nodeJSON = bundle.GetString("nodeJSON");
                    // A missing or malformed JSON string makes parsing throw; the empty catch
                    // leaves node null rather than failing the view creation.
                    try
                    {
                        var parsed = JObject.Parse(nodeJSON);
                        node = NodeFactory.GetNode(parsed);
                    }
                    catch
                    {
                    }
                }
            }

            if (tagName == null)
            {
                tagName = bundle.GetString("tagName");
            }

            #region Set UI Culture
            // Builds a culture name from language and locale joined by a hyphen; the constructor
            // throws for an unknown name, and the catch falls back to the invariant culture.
            if (app.LanguageSupport)
            {
                try
                {
                    cultureInfo = new CultureInfo(app.Localisation.CurrentLanguage + "-" + app.Localisation.CurrentLocale, false);
                    System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;
                }
                catch
                {
                    cultureInfo = System.Globalization.CultureInfo.InvariantCulture;
                    System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;
                }
            }
            else
            {
                cultureInfo = System.Globalization.CultureInfo.InvariantCulture;
                System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;
            }
            #endregion

            fragmentView = inflater.Inflate(Resource.Layout.NodeVoucherFlashPass, container, false);

            if (node != null)
            {
                // Resolved here, before SetUpView and ConfigureExpiredTextView, because
                // ConfigureExpiredTextView reads nodeVoucher.
                nodeVoucher = ((CoreApplication)activity.Application).NodeStore.NodeWithID(node.ParentID) as Node.Voucher;
                nodeFlashPass = node as Node.Voucher.FlashPass;

                #region Container Setup
                // Must run first: it assigns frameLayoutVoucher, layoutAnimated, layoutExpired and
                // txtExpiredAR, which every later step reads.
                SetUpView();
                #endregion

                #region Expiry Text View
                ConfigureExpiredTextView();
                #endregion

                #region Ticket Setup
                if (nodeFlashPass != null)
                {

                    // A null or empty PassType skips all ticket setup and shows the
                    // rendering-error dialog in the else branch below.
                    if (!string.IsNullOrEmpty(nodeFlashPass.PassType))
                    {
                        switch (nodeFlashPass.PassType)
                        {
                            case "Basic":
                                flashType = FlashType.Basic;
                                break;
                            case "TwoTone":
                                flashType = FlashType.TwoTone;
                                break;
                            case "TwoTone_Gen2":
                                flashType = FlashType.TwoTone_Gen2;
                                break;
                            case "MidelixNumeric":
                                flashType = FlashType.MidelixNumeric;
                                break;
                            case "TwoTone_Numeric":
                                flashType = FlashType.TwoTone_Numeric;
                                break;
                            default:
                                break;
                        }
                        // Only a valid or unset status shows the live ticket; any other status is
                        // turned into expired below.
                        if (activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.valid || activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.none)
                        {
                            layoutAnimated.Visibility = ViewStates.Visible;
                            layoutExpired.Visibility = ViewStates.Invisible;
                            // The watermark is computed from the current UTC time; the timer
                            // swaps it with the clock and regenerates the word when it swaps back.
                            var watermark = Utilities.GenerateWatermark(activity, DateTime.UtcNow, nodeFlashPass.UpdateResolution, nodeFlashPass.Seed, flashType);
                            // Item1 is the text shown as the ticket code; Item2 is a colour value,
                            // used as a hex string for Basic passes and as a palette name for
                            // two-tone passes.
                            var watermarkWord = watermark.Item1;
                            var passColor = watermark.Item2;
                            var textTicketCode = fragmentView.FindViewById(Resource.Id.txtTicketCode) as AutoResizeTextView;
                            var textTicketTime = fragmentView.FindViewById(Resource.Id.txtTicketTime) as AutoResizeTextView;
                            var layoutTicket = fragmentView.FindViewById(Resource.Id.layout_ticket_code) as LinearLayout;
                            textTicketCode.Text = watermarkWord;

                            #region Alternate Ticket Code and Clock Time
                            // A zero or negative interval means no timer, so the watermark word
                            // stays fixed at the value generated above.
                            if (app.VoucherAlternateClockInterval > 0)
                            {
                                timerWordTimeToggle = new System.Timers.Timer();
                                // The setting is in seconds and the timer wants milliseconds; for
                                // example 5 becomes 5000 ms, one swap every five seconds.
                                timerWordTimeToggle.Interval = (app.VoucherAlternateClockInterval * 1000);
                                timerWordTimeToggle.Enabled = true;
                                timerWordTimeToggle.Start();
                                // Elapsed fires on a thread-pool thread, so every view change is
                                // posted to the UI thread. The word is regenerated from the
                                // current UTC time each time it comes back, so it reflects the
                                // time of display rather than the first render.
                                timerWordTimeToggle.Elapsed += new ElapsedEventHandler((tsender, te) =>
                                {
                                    DateTime time = DateTime.Now;
                                    String strTime = time.ToString("HH:mm", CultureInfo.CurrentCulture);
                                    this.Activity.RunOnUiThread(() =>
                                    {
                                        if (wordShowing)
                                        {
                                            textTicketTime.Text = strTime;
                                            textTicketTime.Visibility = ViewStates.Visible;
                                            textTicketCode.Visibility = ViewStates.Gone;
                                            wordShowing = false;
                                        }
                                        else
                                        {
                                            textTicketCode.Text = Utilities.GenerateWatermark(activity, DateTime.UtcNow, nodeFlashPass.UpdateResolution, nodeFlashPass.Seed, flashType).Item1;
                                            textTicketTime.Visibility = ViewStates.Gone;
                                            textTicketCode.Visibility = ViewStates.Visible;
                                            wordShowing = true;
                                        }

                                        textTicketCode.RequestLayout();
                                        textTicketCode.Invalidate();
                                    });

                                });
                            }
                            #endregion

                            #region Set Background
                            // Basic passes use a single fixed animation, tinted by putting the
                            // watermark colour behind the ticket code.
                            if (flashType == FlashType.Basic)
                            {
                                imgAnimatedBrowserTicket = fragmentView.FindViewById(Resource.Id.img_animated_browser_ticket) as ImageView;
                                imgAnimatedBrowserTicket.SetImageResource(Resource.Animation.voucherflashpass);
                                layoutTicket.SetBackgroundColor(Utilities.GetColorFromHexString("#7F" + passColor));
                                layoutTicket.SetBackgroundColor(Utilities.GetColorFromHexString("#7F" + passColor));
                            }
                            else if (flashType == FlashType.TwoTone || flashType == FlashType.TwoTone_Gen2 || flashType == FlashType.TwoTone_Numeric)
                            {
                                imgAnimatedBrowserTicket = fragmentView.FindViewById(Resource.Id.img_animated_browser_ticket) as ImageView;

                                // The palette name from the watermark picks one of four
                                // animations; any other name leaves the image from the layout
                                // unchanged.
                                switch (passColor)
                                {
                                    case "brownblue":
                                        imgAnimatedBrowserTicket.SetImageResource(Resource.Animation.flashpasscoachdark);
                                        break;
                                    case "orangegreen":
                                        imgAnimatedBrowserTicket.SetImageResource(Resource.Animation.flashpasscoachlight);
                                        break;
                                    case "redgray":
                                        imgAnimatedBrowserTicket.SetImageResource(Resource.Animation.flashpassmetrored);
                                        break;
                                    case "yellowpurple":
                                        imgAnimatedBrowserTicket.SetImageResource(Resource.Animation.flashpassmetroyellow);
                                        break;
                                    default:
                                        break;
                                }
                            }
                            else if (flashType == FlashType.MidelixNumeric)
                            {
                                #region Numeric

                                imgAnimatedBrowserTicket = fragmentView.FindViewById(Resource.Id.img_animated_browser_ticket) as ImageView;

                                // Numeric passes take their palette from an application setting
                                // rather than from the watermark, using the same four names as the
                                // two-tone case.
                                switch (app.NumericFlashPassColor)
                                {
                                    case "brownblue":
                                        imgAnimatedBrowserTicket.SetImageResource(Resource.Animation.flashpasscoachdark);
                                        break;
                                    case "orangegreen":
                                        imgAnimatedBrowserTicket.SetImageResource(Resource.Animation.flashpasscoachlight);
                                        break;
                                    case "redgray":
                                        imgAnimatedBrowserTicket.SetImageResource(Resource.Animation.flashpassmetrored);
                                        break;
                                    case "yellowpurple":
                                        imgAnimatedBrowserTicket.SetImageResource(Resource.Animation.flashpassmetroyellow);
                                        break;
                                    default:
                                        break;
                                }
                                #endregion

                            }
                            #endregion

                            #region Start Animation
                            // The cast throws if the image's drawable is not an AnimationDrawable,
                            // for example when no palette matched; the catch leaves the still
                            // image in place.
                            try
                            {
                                if (imgAnimatedBrowserTicket != null)
                                {
                                    AnimationDrawable animationRate = (AnimationDrawable)imgAnimatedBrowserTicket.Drawable;
                                    if (animationRate != null)
                                        animationRate.Start();
                                }
                            }
                            catch (Exception)
                            {
                            }
                            #endregion

                            #region Typeface
                            // When the font cannot be loaded, both text views keep their default
                            // typeface.
                            Android.Graphics.Typeface face = app.GetTypeFace(activity, "HelveticaWorld-Regular-AZNumeric.ttf");
                            if (face != null)
                            {
                                textTicketCode.SetTypeface(face, Android.Graphics.TypefaceStyle.Bold);
                                textTicketTime.SetTypeface(face, Android.Graphics.TypefaceStyle.Bold);
                            }
                            #endregion

                            #region Ticket Photo ID
                            // A photo ID shifts the code and time text right by the photo's width
                            // and enlarges it, so the photo and text sit side by side.
                            if (nodeFlashPass.Tags != null && nodeFlashPass.Tags.ContainsKey("Ticket_PhotoID"))
                            {
                                TouchHighlightImageButton imgPhotoID = fragmentView.FindViewById(Resource.Id.imgPhotoID) as TouchHighlightImageButton;
                                try
                                {
                                    // The photo box is 85 by 93 dp converted to pixels; at density
                                    // 2.0 that is 170 by 186 px.
                                    int imgViewWidthPx = (int)(85 * Resources.DisplayMetrics.Density);
                                    int imgViewHeightPx = (int)(93 * Resources.DisplayMetrics.Density);
                                    // Decoding runs on a thread-pool thread so the UI thread is
                                    // not blocked by Base64 and JPEG work; the result is posted
                                    // back to the UI thread.
                                    ThreadPool.QueueUserWorkItem(o => DecodeBase64JpgToBitmapAsync(imgPhotoID, nodeFlashPass.Tags["Ticket_PhotoID"], imgViewWidthPx, imgViewHeightPx));

                                    // The left padding uses the same 85 dp as the photo width, so
                                    // the text starts just past the photo.
                                    var textSizePx = (int)(85 * Resources.DisplayMetrics.Density);
                                    textTicketCode.SetPadding(textSizePx, 0, 0, 0);
                                    textTicketCode.SetTextSize(ComplexUnitType.Sp, 60);

                                    textTicketTime.SetPadding(textSizePx, 0, 0, 0);
                                    textTicketTime.SetTextSize(ComplexUnitType.Sp, 60);

                                    imgPhotoID.Click += OnScaleUpClicked;

                                    if (nodeFlashPass.HasTag("Style.Accessibility.Label"))
                                    {
                                        imgPhotoID.ContentDescription = node.Tags["Style.Accessibility.Label"];
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                            #endregion

                            #region Set Ticket Code Center
                            try
                            {
                                // Applies only on API 21 and above; older versions keep the
                                // layout's own margins.
                                if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Lollipop)
                                {
                                    GlobalLayoutListener gll = null;
                                    // The listener is declared as null first so the lambda can
                                    // refer to itself and unregister after its first run;
                                    // otherwise it would reset the margins on every layout pass.
                                    gll = new GlobalLayoutListener(() =>
                                     {
                                         // Centres the code vertically in the voucher frame; for
                                         // example a 400 px frame and 120 px text give a 140 px
                                         // top margin.
                                         var topAndBottomMargin = (frameLayoutVoucher.MeasuredHeight - textTicketCode.MeasuredHeight) / 2;
                                         var lp = (LinearLayout.LayoutParams)textTicketCode.LayoutParameters;
                                         lp.SetMargins(lp.LeftMargin, topAndBottomMargin, lp.RightMargin, lp.BottomMargin);

                                         textTicketCode.LayoutParameters = lp;
                                         // The same LayoutParams object is given to both views, so
                                         // the clock time lines up exactly where the code sits.
                                         textTicketTime.LayoutParameters = lp;

                                         textTicketCode.ViewTreeObserver.RemoveGlobalOnLayoutListener(gll);
                                     });
                                    textTicketCode.ViewTreeObserver.AddOnGlobalLayoutListener(gll);
                                }
                            }
                            catch
                            {

                            }
                            #endregion
                        }
                        else
                        {
                            #region Expired
                            // Writes the expired status back to the shared activity field, which
                            // UpdateContent later reads to decide which panel to show.
                            activity.voucherStatus = ABS_Browser_Activity.VoucherStatus.expired;
                            this.Activity.RunOnUiThread(() =>
                            {
                                layoutAnimated.Visibility = ViewStates.Gone;
                                layoutExpired.Visibility = ViewStates.Visible;
                                txtExpiredAR.Visibility = ViewStates.Visible;

                            });
                            #endregion
                        }
                    }

                    else
                    {
                        Utilities.ConsoleLog("NodeVoucherFlashPass: nodeFlashPass.PassType is null");
                        ShowTicketRenderingError();
                    }
                }
                else
                {
                    Utilities.ConsoleLog("NodeVoucherFlashPass: nodeFlashPass is null");
                    ShowTicketRenderingError();
                }

                #endregion

                #region Bottom Right Element
                // A Style.Cell.BackgroundColor.Expired tag recolours the voucher container and
                // hides the title. Color.ParseColor throws on a malformed colour string, and the
                // catch then leaves whatever background was already set.
                try
                {
                    var layoutBackgroundVoucherContainer = fragmentView.FindViewById(Resource.Id.layout_background_voucher_container) as ImageView;
                    if (node.Tags.ContainsKey("Style.Cell.BackgroundColor.Expired"))
                    {
                        layoutBackgroundVoucherContainer.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.rounded_corners_white_dialog_asset));
                        //changing the color of layout whiteDialog
                        layoutBackgroundVoucherContainer.SetBackgroundColor(Color.ParseColor(node.Tags["Style.Cell.BackgroundColor.Expired"]));

                        //voucher title
                        var txtVoucherTitle = fragmentView.FindViewById(Resource.Id.txtVoucherTitle) as ImageView;
                        txtVoucherTitle.Visibility = ViewStates.Gone;

                    }
                    else
                    {
                        layoutBackgroundVoucherContainer.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.layout_background_voucher));
                    }
                }
                catch
                {
                }
                #endregion

                //Essential for passing information between fragment and activity
                var fvTag = new FragmentViewTag(node, tagName);
                // View.Tag accepts only Java objects, so the managed FragmentViewTag is wrapped
                // before it is stored on the view.
                fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(fvTag);
            }
            return fragmentView;
        }

        /// <summary>
        /// Called from a thread-pool work item. It decodes the Base64 text, then the JPEG, then
        /// scales the image to the photo box size. Only the scaled copy is shown; the full bitmap
        /// is kept for zooming. Malformed Base64 or image data throws and is swallowed, so the
        /// photo stays as the layout left it.
        /// </summary>
        public async void DecodeBase64JpgToBitmapAsync(TouchHighlightImageButton imgPhotoID, string encodedImage, int imgViewWidthPx, int imgViewHeightPx)
        {
            try
            {
                byte[] decodedString = Base64.Decode(encodedImage, Base64Flags.Default);
                bitmapFromBase64 = await BitmapFactory.DecodeByteArrayAsync(decodedString, 0, decodedString.Length);
                if (bitmapFromBase64 != null)
                {
                    var scaledIconBitmap = Bitmap.CreateScaledBitmap(bitmapFromBase64, imgViewWidthPx, imgViewHeightPx, true);

                    activity.RunOnUiThread(() =>
                    {
                        imgPhotoID.SetImageBitmap(scaledIconBitmap);
                        imgPhotoID.SetScaleType(ImageView.ScaleType.CenterInside);
                        imgPhotoID.Visibility = ViewStates.Visible;
                    });
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Opens ImageActivity with the full photo. The zoom width is the activity width scaled by
        /// an optional percentage tag; for example "150%" on a 1080 px activity gives 1620 px. Text
        /// that still fails to parse once the percent signs are trimmed leaves the plain width.
        /// </summary>
        void OnScaleUpClicked(object sender, EventArgs e)
        {
            Intent intent = new Intent(this.activity, typeof(ImageActivity));
            // Holds null if the photo was clicked before decoding finished.
            intent.PutExtra("bitmap", bitmapFromBase64);

            if (nodeFlashPass.HasTag("Style.Accessibility.Label"))
            {
                intent.PutExtra("StyleAccessibilityLabel", node.Tags["Style.Accessibility.Label"]);
            }

            float zoomedWidthPx = this.activity.activityWidthPx;
            if (nodeFlashPass.Tags != null && nodeFlashPass.Tags.ContainsKey("Ticket_PhotoID_Zoom"))
            {
                int zoomPercent;
                if (int.TryParse(nodeFlashPass.Tags["Ticket_PhotoID_Zoom"].Trim(new Char[] { '%' }), out zoomPercent))
                    zoomedWidthPx = zoomedWidthPx * zoomPercent / 100f;
            }
            intent.PutExtra("activity-width-px", zoomedWidthPx);

            // On API 16 and above the new activity grows out of the thumbnail's bounds; older
            // versions start it without that animation.
            if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.JellyBean)
            {
                View thumbnailView = (View)sender;

                var options = ActivityOptions.MakeScaleUpAnimation(thumbnailView, 0, 0, thumbnailView.Width, thumbnailView.Height);
                activity.StartActivity(intent, options.ToBundle());
            }
            else
                activity.StartActivity(intent);
        }

        /// <summary>
        /// Applies the node's cell styles to the fragment view and caches the frame, animated,
        /// expired and expired-text views. UpdateContent calls it again so the styling follows a
        /// replaced node.
        /// </summary>
        public void SetUpView()
        {

            var cellStyle = new BrowserViewHelper.CellStyle(node);
            BrowserViewHelper.SetContainerStyles(activity, cellStyle, fragmentView, node.ID, 0f);

            frameLayoutVoucher = fragmentView.FindViewById<FrameLayout>(Resource.Id.frame_layout_activity_voucher_flashpass);
            layoutAnimated = fragmentView.FindViewById<FrameLayout>(Resource.Id.layout_animated);
            layoutExpired = fragmentView.FindViewById<FrameLayout>(Resource.Id.frame_layout_txtVoucherExpired);

            txtExpiredAR = fragmentView.FindViewById<AutoResizeTextView>(Resource.Id.txtVoucherExpiredAR);

            var txtVoucherExpired = fragmentView.FindViewById<AutoResizeTextView>(Resource.Id.txtVoucherExpired);
            txtVoucherExpired.Text = app.Localisation.GetStringWithKey("Expired").ToUpperInvariant();

            // The cell foreground colour wins over the activity's body foreground colour; with
            // neither set, txtExpiredAR keeps its layout colour.
            String strStyleTicketTintColor = string.Empty;
            if (!string.IsNullOrEmpty(activity.styleBodyForegroundColor))
                strStyleTicketTintColor = activity.styleBodyForegroundColor;
            if (!string.IsNullOrEmpty(cellStyle.strStyleCellForegroundColor))
                strStyleTicketTintColor = cellStyle.strStyleCellForegroundColor;
            if (!string.IsNullOrEmpty(strStyleTicketTintColor))
            {
                Color ticketTintColor = Utilities.GetColorFromHexString(strStyleTicketTintColor);
                txtExpiredAR.SetTextColor(ticketTintColor);
            }
        }

        /// <summary>
        /// Fills txtExpiredAR with the expiry date in local time, using the pattern "ddd d MMM
        /// yyyy" followed by the localised "At" and "HH:mm". Nothing happens without a parent
        /// voucher or when ShowVoucherLargeExpiry is off, and the layout text stays. Any exception
        /// is logged, and the text keeps whatever value it had by then.
        /// </summary>
        void ConfigureExpiredTextView()
        {
            if (nodeVoucher != null)
            {
                voucherExpiry = nodeVoucher.Expiry;

                try
                {
                    if (app.ShowVoucherLargeExpiry)
                    {
                        //Voucher expiry date round down to 00:00
                        bool voucherShowRoundDownExpiry = false;
                        //Hide expiry date for Flash Pass
                        bool voucherHideExpiry = false;

                        // The indexer gives null for a voucher that has tags but not this key, so
                        // the expiry text is then shown.
                        if (nodeVoucher.HasTags() && nodeVoucher.Tags["Style.Voucher.FlashPassHideExpiry"] == "1")
                        {
                            txtExpiredAR.Visibility = ViewStates.Gone;
                            return;
                        }

                        if (app.ShowVoucherRoundDownExpiry)
                        {
                            if (nodeVoucher.Tags != null)
                            {
                                var eligibilityRoundDownTime = string.Empty;

                                // Scans every tag: a non-empty round-down time turns round-down
                                // display on, and the display flag set to "1" keeps the full date
                                // and time text.
                                foreach (var item in nodeVoucher.GetAllTags())
                                {
                                    if (item.Key == "Ticket.RoundExpiryDownToTime")
                                        eligibilityRoundDownTime = item.Value;

                                    if (item.Key == "DisplayRoundDownExpiryTime" && item.Value == "1")
                                        voucherHideExpiry = true;
                                }

                                voucherShowRoundDownExpiry = !String.IsNullOrEmpty(eligibilityRoundDownTime);
                            }
                        }

                        DateTime localExpiry = voucherExpiry.ToLocalTime();
                        txtExpiredAR.Text = app.Localisation.GetStringWithKey("Expired")
                            + " " + localExpiry.ToString("ddd d MMM yyyy", CultureInfo.CurrentCulture)
                            + " " + app.Localisation.GetStringWithKey("At")
                            + " " + localExpiry.ToString("HH:mm", CultureInfo.CurrentCulture);

                        // A cancelled voucher always shows its real expiry with the time, even
                        // when rounding down is configured.
                        bool voucherIsCancelled = (nodeVoucher.HasTag("Ticket.ExpiryReason") && nodeVoucher.Tags["Ticket.ExpiryReason"] == "Cancellation");

                        if (voucherShowRoundDownExpiry && !voucherIsCancelled)
                        {
                            // Rounding to the previous day subtracts one whole day from the local
                            // expiry, so an expiry at 00:00 is shown as the day before.
                            if (app.VoucherRoundDownToPreviousDay)
                               localExpiry = localExpiry.AddDays(-1);

                            // Replaces the full text with the date alone, dropping the time,
                            // unless the display flag found above asks to keep it.
                            if (!voucherHideExpiry)
                                txtExpiredAR.Text = app.Localisation.GetStringWithKey("Expired") + " " + localExpiry.ToString("ddd d MMM yyyy", CultureInfo.CurrentCulture);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utilities.ConsoleLog(ex);
                }
            }
        }

        /// <summary>
        /// Offers two ways out: OK asks the application to reset tickets on the next resume and
        /// closes the host activity, while Close only dismisses the dialog.
        /// </summary>
        public void ShowTicketRenderingError()
        {
            var builder = new AlertDialog.Builder(activity);
            builder.SetTitle(app.Localisation.GetStringWithKey("Sorry"));
            builder.SetMessage(app.Localisation.GetStringWithKey("VoucherActivatorError"));
            builder.SetPositiveButton(app.Localisation.GetStringWithKey("OK"), (btn, de) =>
            {
                app.ResetTicketsOnResume = true;
                activity.Finish();
            });
            builder.SetNegativeButton(app.Localisation.GetStringWithKey("Close"), (btn, de) =>
            {
                ((Dialog)btn).Dismiss();
            });
            builder.Show();
        }

        public override void OnActivityCreated(Bundle p0)
        {
            base.OnActivityCreated(p0);
        }

        /// <summary>
        /// Stops and disposes the word and clock timer so it cannot post into a destroyed view, and
        /// frees the full-size photo bitmap.
        /// </summary>
        public override void OnDestroyView()
        {
            if (timerWordTimeToggle != null)
            {
                timerWordTimeToggle.Stop();
                timerWordTimeToggle.Dispose();
            }

            if (bitmapFromBase64 != null && !bitmapFromBase64.IsRecycled)
                bitmapFromBase64.Recycle();

            base.OnDestroyView();
        }

        public override void OnCreateContextMenu(IContextMenu menu, View view, IContextMenuContextMenuInfo menuInfo)
        {
            base.OnCreateContextMenu(menu, view, menuInfo);
        }

        /// <summary>
        /// Stops the timer while the fragment is not visible; Enabled turns false, which OnResume
        /// checks.
        /// </summary>
        public override void OnPause()
        {
            //Cancel timer on pause
            if (timerWordTimeToggle != null)
            {
                if (timerWordTimeToggle.Enabled)
                {
                    timerWordTimeToggle.Stop();
                }
            }

            base.OnPause();
        }

        /// <summary>
        /// Restarts a timer that OnPause stopped; a fragment with no timer is left unchanged.
        /// </summary>
        public override void OnResume()
        {
            //Restart timer on resume
            if (timerWordTimeToggle != null)
            {
                if (!timerWordTimeToggle.Enabled)
                {
                    timerWordTimeToggle.Start();
                }
            }
            base.OnResume();
        }

        /// <summary>
        /// Swaps in a new node without rebuilding the view. It re-resolves the parent voucher,
        /// re-tags the view, restyles it, and shows the expired panel when the shared status says
        /// expired. It does not redo the watermark or the expiry text. Exceptions raised before the
        /// UI post are swallowed.
        /// </summary>
        public override void UpdateContent(INode _node)
        {
            try
            {
                node = _node;
                nodeVoucher = ((CoreApplication)activity.Application).NodeStore.NodeWithID(node.ParentID) as Node.Voucher;
                nodeFlashPass = node as Node.Voucher.FlashPass;

                //Essential for passing information between fragment and activity
                var fvTag = new FragmentViewTag(node, tagName);
                fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(fvTag);

                activity.RunOnUiThread(() =>
                {
                    SetUpView();

                    if (activity.voucherStatus == ABS_Browser_Activity.VoucherStatus.expired)
                    {
                        layoutAnimated.Visibility = ViewStates.Gone;
                        layoutExpired.Visibility = ViewStates.Visible;

                        // Clock-tampering text is chosen when the voucher is force-expired or its
                        // ID is in the application's tampered set; otherwise the text from
                        // ConfigureExpiredTextView stays.
                        if ((nodeVoucher.ForceExpired || app.VouchersTimeTampered.Contains(nodeVoucher.ID)))
                            txtExpiredAR.Text = app.Localisation.GetStringWithKey("ExpiredDueToClockTampering");

                        txtExpiredAR.Visibility = ViewStates.Visible;
                    }
                });
            }
            catch
            {
            }
        }
    }
}
