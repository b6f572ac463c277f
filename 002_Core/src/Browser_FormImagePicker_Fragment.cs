/*
 * Draws a tappable form row for an image picker control. It shows the control's title and subtitle
 * and a 60 dp thumbnail of the chosen photo. The photo is kept as a Base64 JPEG string in
 * CoreApplication.FormValues under the picker's ID, and if that entry is absent the node's own
 * Value is used. Tapping the row opens ImagePickerActivity in inline mode. SetImageView runs again
 * on every resume, so a photo chosen there appears when the user returns. SetUpView applies the
 * node's cell styles: colours, font sizes, typefaces, label hiding and text alignment.
 * UpdateContent reruns both when the node changes.
 */
using System;
using Android;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Core
{
    public class Browser_FormImagePicker_Fragment : Browser_Base_Fragment
    {

        private static readonly int REQUEST_IMAGEPICKER = 1;
        private static string[] PERMISSIONS_IMAGEPICKER = { Manifest.Permission.Camera,Manifest.Permission.WriteExternalStorage,Manifest.Permission.ReadExternalStorage };
     
        /// <summary>
        /// The fields from here down to cropImage and the picker settings are filled from the node
        /// in OnCreateView.
        /// </summary>
        private Android.Net.Uri imageCaptureUri;
     
        private const int PICK_FROM_CAMERA_CROP = 1;
        private const int PICK_FROM_CHOOSER_CROP = 2;
        private const int PICK_FROM_CAMERA_RESIZE = 3;
        private const int PICK_FROM_CHOOSER_RESIZE = 4;
        private const int CAMERA_CROPPED = 5;
        private const int CHOOSER_CROPPED = 6;
        private const int IMAGE_RESIZED = 7;

        private Node.FormControls.ImagePicker nodeImagePicker;

        private bool cropImage
        {
            get;
            set;
        }

        public CoreApplication app;
        private Bitmap scaledIconBitmap;

        private int jpgQuality;
        private float maxWidth;
        private float maxHeight;
        private bool hasBackground = false;
        private ImageView icon;
        private String encodedIconBase64;
        private TextView txtTitle;
        private TextView txtSubtitleOne;
        private LinearLayout layoutTextHolder;
        public float parentWidthPx;
        string foregroundColour = string.Empty;
        private BrowserViewHelper.CellStyle cellStyles;
        /// <summary>
        /// Holds the Base64 string that was last decoded into the thumbnail, so SetImageView
        /// decodes and scales again only when the stored value changes.
        /// </summary>
        private string currentEncodedIconBase64 { get; set; }

        /// <summary>
        /// Static factory that fills the base-class node and tag before the fragment is attached. A
        /// parentWidthPx of 0 is passed to SetContainerStyles unchanged.
        /// </summary>
        public static Browser_FormImagePicker_Fragment newInstance(INode _node, String _tagName, float _parentWidthPx = 0)
        {
            Browser_FormImagePicker_Fragment fragment = new Browser_FormImagePicker_Fragment();
            fragment.node = _node;
            fragment.tagName = _tagName;
            fragment.parentWidthPx = _parentWidthPx;
            return fragment;
        }
        /// <summary>
        /// The host must be an ABS_Browser_Activity; SetUpView reads its body colour and divider
        /// settings.
        /// </summary>
        public override void OnAttach(Activity _activity)
        {
            base.OnAttach(_activity);
            activity = (ABS_Browser_Activity)_activity;
        }
        /// <summary>
        /// Saved state is restored before node is checked, so a recreated fragment can still build
        /// its row. If node is null, only the empty inflated layout is returned.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
        {
            app = (CoreApplication)activity.Application;
            RestoreStateFromBundle(bundle, app);
            fragmentView = inflater.Inflate(Resource.Layout.BrowserFormImagePicker, container, false);
            if (node != null)
            {
                txtTitle = fragmentView.FindViewById(Resource.Id.txtTitle) as TextView;
                txtSubtitleOne = fragmentView.FindViewById(Resource.Id.txtSubtitleOne) as TextView;
                layoutTextHolder = fragmentView.FindViewById(Resource.Id.layout_text_holder) as LinearLayout;
                icon = fragmentView.FindViewById(Resource.Id.icon) as ImageView;

                // SetUpView reads cellStyles, so they are built first.
                cellStyles = new BrowserViewHelper.CellStyle(node);

                BrowserViewHelper.SetContainerStyles(activity, cellStyles, fragmentView, node.ID, parentWidthPx);
                SetUpView();

                // This is reset so that the first SetImageView call always decodes the current
                // value.
                currentEncodedIconBase64 = string.Empty;
                // The node is expected to be an ImagePicker; its Crop, Quality and size limits are
                // copied into fields here.
                nodeImagePicker = node as Node.FormControls.ImagePicker;
                cropImage = nodeImagePicker.Crop;

                jpgQuality = nodeImagePicker.Quality;
                maxWidth = nodeImagePicker.MaxWidth;
                maxHeight = nodeImagePicker.MaxHeight;

                SetImageView();

                fragmentView.Click += (sender, e) =>
                {
                    Intent intent = new Intent();
                    intent.SetClass(activity, typeof(ImagePickerActivity));
                    intent.PutExtra("ImagePickerID", nodeImagePicker.ID);
                    intent.PutExtra("LaunchMode", "inline");
                    // Started from app.CurrentActivity, so the picker opens on top of whichever
                    // activity is current.
                    app.CurrentActivity.StartActivity(intent);
                };

                CheckPinning();
            }

            return fragmentView;
        }

        /// <summary>
        /// Refreshes the thumbnail after returning from ImagePickerActivity, which may have written
        /// a new value into FormValues.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            if (nodeImagePicker != null)
            {
                SetImageView();
            }
        }

        protected void SetImageView()
        {
            icon.SetScaleType(ImageView.ScaleType.CenterInside);

            // A value already in FormValues takes priority over the node's Value. A non-empty node
            // value is copied into FormValues, so later reads and form submission see it.
            if (app.FormValues.ContainsKey(nodeImagePicker.ID))
            {
                encodedIconBase64 = app.FormValues[nodeImagePicker.ID];
            }
            else
            {
                encodedIconBase64 = nodeImagePicker.Value;
            }

            // An empty value shows the camera placeholder and the add-photo hint.
            if (string.IsNullOrEmpty(encodedIconBase64))
            {
                icon.SetImageResource(Resource.Drawable.camera);
                txtSubtitleOne.Text = app.Localisation.GetStringWithKey("TapToAddAPhoto");
            }
            else
            {
                app.FormValues[nodeImagePicker.ID] = encodedIconBase64;
            }

            icon.Visibility = ViewStates.Visible;
            txtSubtitleOne.Visibility = ViewStates.Visible;

            if (currentEncodedIconBase64 != encodedIconBase64)
            {
                if (!string.IsNullOrEmpty(encodedIconBase64))
                {
                    txtSubtitleOne.Text = app.Localisation.GetStringWithKey("TapToReplaceThisPhoto");
                    try
                    {
                        Bitmap decodedByte = Utilities.DecodeBase64JpgToBitmap(encodedIconBase64);
                        // The thumbnail is a 60 dp square, so 120 by 120 px at density 2. The
                        // image is stretched to that square and its aspect ratio is not kept.
                        int wd = (int)(60 * activity.Resources.DisplayMetrics.Density);
                        int ht = (int)(60 * activity.Resources.DisplayMetrics.Density);
                        scaledIconBitmap = Bitmap.CreateScaledBitmap(decodedByte, wd, ht, true);
                        icon.SetImageBitmap(scaledIconBitmap);
                        // CreateScaledBitmap can return the source bitmap itself when no scaling
                        // is needed. The decoded bitmap is released only when it is a separate
                        // object from the one now shown.
                        if (!decodedByte.Equals(scaledIconBitmap))
                        {
                            decodedByte.Recycle(); decodedByte.Dispose();
                        }
                        // This is updated only after a successful decode. If decoding throws, the
                        // value is tried again on the next call.
                        currentEncodedIconBase64 = encodedIconBase64;
                        Utilities.ConsoleLog(encodedIconBase64);
                    }
                    catch (Exception) {
                    }
                }
            }
        }

        /// <summary>
        /// Swaps in a new node, stores a tag wrapping the node and tag name on the view, and reruns
        /// view setup and thumbnail loading on the UI thread. Exceptions are swallowed.
        /// </summary>
        public override void UpdateContent(INode _node)
        {
            try
            {
                node = _node;
                nodeImagePicker = node as Node.FormControls.ImagePicker;
                FragmentViewTag fragmentViewTag = new FragmentViewTag(node, this.tagName);
                fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(fragmentViewTag);

                activity.RunOnUiThread(() =>
                {
                    SetUpView();
                    SetImageView();
                });

            }
            catch { }
        }
        /// <summary>
        /// Frees the thumbnail's pixel memory when the fragment is destroyed; the IsRecycled check
        /// stops it being released twice.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            if (scaledIconBitmap != null && !scaledIconBitmap.IsRecycled)
            {
                scaledIconBitmap.Recycle();
            }
        }

        /// <summary>
        /// The views are looked up again each time so the method also works when UpdateContent
        /// calls it. The whole body is inside a catch-all, so a failure partway through leaves the
        /// later styles unapplied.
        /// </summary>
        public void SetUpView()
        {
            try
            {
                layoutTextHolder = fragmentView.FindViewById(Resource.Id.layout_text_holder) as LinearLayout;
                icon = fragmentView.FindViewById(Resource.Id.icon) as ImageView;
                txtTitle = fragmentView.FindViewById(Resource.Id.txtTitle) as TextView;
                txtSubtitleOne = fragmentView.FindViewById(Resource.Id.txtSubtitleOne) as TextView;
                txtTitle.Text = node.Name;

                // Before API 21 a selector background gives tap feedback, but only when no cell
                // margin background colour has been set.
                if ((int)Android.OS.Build.VERSION.SdkInt < 21)
                {
                    if (string.IsNullOrEmpty(cellStyles.strStyleCellMarginBackgroundColor))
                    {
                        fragmentView.SetBackgroundResource(Resource.Drawable.abc_list_selector_holo_light);
                    }
                }

                int wd = (int)(50 * activity.Resources.DisplayMetrics.Density);
                int ht = (int)(50 * activity.Resources.DisplayMetrics.Density);

                //Handle padding
                var density = activity.Resources.DisplayMetrics.Density;
                // Adding 0.5 rounds to the nearest pixel. For example, density 1.5 gives 7.5 + 0.5
                // = 8 px.
                int paddingRegular = (int)(5 * density + 0.5f);
                layoutTextHolder.SetPadding(0, paddingRegular, 0, paddingRegular);

                if (!string.IsNullOrEmpty(activity.styleBodyForegroundColor)) foregroundColour = activity.styleBodyForegroundColor;
                // The cell colour is assigned after the body colour, so it wins when both are set.
                if (!string.IsNullOrEmpty(cellStyles.strStyleCellForegroundColor)) foregroundColour = cellStyles.strStyleCellForegroundColor;

                // Only the exact value "1" hides the title and subtitle.
                if (!string.IsNullOrEmpty(cellStyles.strStyleCellHideLabel))
                {
                    if (cellStyles.strStyleCellHideLabel == "1")
                    {
                        txtTitle.Visibility = (ViewStates.Gone);
                        txtSubtitleOne.Visibility = (ViewStates.Gone);
                    }
                }

                if (!string.IsNullOrEmpty(cellStyles.strStyleCellFontSize))
                {
                    txtTitle.SetTextSize(ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(cellStyles.strStyleCellFontSize));
                }

                if (!string.IsNullOrEmpty(cellStyles.strStyleCellSubtitleFontSize))
                {
                    txtSubtitleOne.SetTextSize(ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(cellStyles.strStyleCellSubtitleFontSize));
                }
                else
                {
                    if (!string.IsNullOrEmpty(cellStyles.strStyleCellFontSize))
                    {
                        // Without its own subtitle size, the subtitle uses the cell font size
                        // minus 3 sp.
                        txtSubtitleOne.SetTextSize(ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(cellStyles.strStyleCellFontSize) - 3);
                    }
                }

                //Title
                txtTitle.Text = Utilities.StripTagsCharArray(Utilities.CleanText(node.Name));

                if (!String.IsNullOrEmpty(foregroundColour))
                {
                    Color fgColourUI = Utilities.GetColorFromHexString(foregroundColour);
                    txtSubtitleOne.SetTextColor(fgColourUI);
                    txtTitle.SetTextColor(fgColourUI);

                }
                if (!String.IsNullOrEmpty(node.Subtitle))
                {
                    txtSubtitleOne.Text = Utilities.StripTagsCharArray(Utilities.CleanText(node.Subtitle));

                }
                else
                {
                    txtSubtitleOne.Visibility = ViewStates.Gone;
                }

                //Fonts
                try
                {
                    // The subtitle font is applied after the cell font, so it replaces the cell
                    // font on the subtitle only. A missing typeface (null) leaves the current font
                    // in place.
                    if (node.Tags != null)
                    {
                        if (node.Tags.ContainsKey("Style.Cell.FontName"))
                        {
                            Typeface tf = app.GetTypeFace(activity, node.Tags["Style.Cell.FontName"] + ".ttf");
                            if (tf != null)
                            {
                                txtTitle.SetTypeface(tf, TypefaceStyle.Normal);
                                txtSubtitleOne.SetTypeface(tf, TypefaceStyle.Normal);
                            }
                        }
                        if (node.Tags.ContainsKey("Style.Cell.Subtitle.FontName"))
                        {
                            Typeface tf = app.GetTypeFace(activity, node.Tags["Style.Cell.Subtitle.FontName"] + ".ttf");
                            if (tf != null) txtSubtitleOne.SetTypeface(tf, TypefaceStyle.Normal);
                        }
                    }
                }
                catch
                {

                }
                if (activity.activityHideDividers)
                {
                    LinearLayout layoutDivider = fragmentView.FindViewById(Resource.Id.layout_div_bottom) as LinearLayout;
                    layoutDivider.Visibility = ViewStates.Gone;
                }

                #region Alignment and positioning
                // Only left, center and right change the layout. Any other value, including null,
                // leaves the text holder's alignment unchanged. The casts assume that the text
                // holder's parent is a RelativeLayout.
                switch (cellStyles.strStyleCellTextAlign)
                {
                    case "left":
                        txtTitle.Gravity = GravityFlags.Left;
                        txtSubtitleOne.Gravity = GravityFlags.Left;
                        txtTitle.Gravity = GravityFlags.CenterVertical;
                        txtSubtitleOne.Gravity = GravityFlags.CenterVertical;
                        var layoutParamsTextHolder = (RelativeLayout.LayoutParams)layoutTextHolder.LayoutParameters;
                        layoutParamsTextHolder.AddRule(LayoutRules.AlignParentLeft);
                        layoutTextHolder.LayoutParameters = layoutParamsTextHolder;
                        break;

                    case "center":
                        txtTitle.Gravity = GravityFlags.Center;
                        txtSubtitleOne.Gravity = GravityFlags.Center;
                        var layoutParamsTextHolderCenter = (RelativeLayout.LayoutParams)layoutTextHolder.LayoutParameters;
                        layoutParamsTextHolderCenter.AddRule(LayoutRules.CenterInParent);
                        layoutTextHolder.LayoutParameters = layoutParamsTextHolderCenter;
                        break;
                    case "right":
                        txtTitle.Gravity = GravityFlags.Right;
                        txtSubtitleOne.Gravity = GravityFlags.Right;
                        txtTitle.Gravity = GravityFlags.Right | GravityFlags.CenterVertical;
                        txtSubtitleOne.Gravity = GravityFlags.Right | GravityFlags.CenterVertical;
                        var layoutParamsTextHolderRight = (RelativeLayout.LayoutParams)layoutTextHolder.LayoutParameters;
                        layoutParamsTextHolderRight.AddRule(LayoutRules.AlignParentRight);
                        layoutTextHolder.LayoutParameters = layoutParamsTextHolderRight;
                        break;
                }
                #endregion
            }
            catch { }
        }
    }
}
