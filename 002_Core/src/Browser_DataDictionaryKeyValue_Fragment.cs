using System;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Core
{
    /// <summary>
    /// One entry of a data dictionary: its name (the key) over its value, as a cell that leads
    /// nowhere.
    /// </summary>
    public class Browser_DataDictionaryKeyValue_Fragment : Browser_Base_Fragment
    {
        public CoreApplication app;
        private float parentWidthPx;

        public static Browser_DataDictionaryKeyValue_Fragment newInstance(INode node, string tag, float width = 0)
        {
            Browser_DataDictionaryKeyValue_Fragment fragment = new Browser_DataDictionaryKeyValue_Fragment();
            fragment.node = node;
            fragment.tagName = tag;
            fragment.parentWidthPx = width;
            return fragment;
        }

        public override void OnAttach(Activity _activity)
        {
            base.OnAttach(_activity);
            activity = (ABS_Browser_Activity)_activity;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
        {
            app = (CoreApplication)activity.Application;
            fragmentView = inflater.Inflate(Resource.Layout.layout_node_fragment, container, false);
            RestoreStateFromBundle(bundle, app);

            if (node != null)
            {
                SetUpView();
                CheckPinning();

                FragmentViewTag viewTag = new FragmentViewTag(node, tagName);
                fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(viewTag);
            }

            return fragmentView;
        }

        public void SetUpView()
        {
            BrowserViewHelper.CellStyle cellStyles = new BrowserViewHelper.CellStyle(node);
            BrowserViewHelper.SetContainerStyles(activity, cellStyles, fragmentView, node.ID, parentWidthPx);
            ShowKeyValue(activity, app, fragmentView, node, cellStyles);
        }

        /// <summary>
        /// Fills a layout_node_fragment view with an entry: the key as title, the value as
        /// subtitle, no icon and no accessory. The dictionary fragment uses it for its rows.
        /// </summary>
        internal static void ShowKeyValue(ABS_Browser_Activity activity, CoreApplication app, View view, INode entry, BrowserViewHelper.CellStyle cellStyles)
        {
            TextView txtTitle = view.FindViewById<TextView>(Resource.Id.title);
            TextView txtSubtitleOne = view.FindViewById<TextView>(Resource.Id.subtitle_one);
            view.FindViewById<ImageView>(Resource.Id.icon).Visibility = ViewStates.Gone;
            view.FindViewById<ImageView>(Resource.Id.rightIcon).Visibility = ViewStates.Gone;

            string value = entry is Node.Data.Dictionary.KeyValuePair ? ((Node.Data.Dictionary.KeyValuePair)entry).Value : entry["Value"];
            txtTitle.Text = Utilities.StripTagsCharArray(Utilities.CleanText(entry.Name));
            txtSubtitleOne.Text = string.IsNullOrEmpty(value) ? (entry.Subtitle ?? string.Empty) : value;
            txtSubtitleOne.Visibility = string.IsNullOrEmpty(txtSubtitleOne.Text) ? ViewStates.Gone : ViewStates.Visible;

            string foregroundColour = !string.IsNullOrEmpty(cellStyles.strStyleCellForegroundColor) ? cellStyles.strStyleCellForegroundColor : activity.styleBodyForegroundColor;
            if (!string.IsNullOrEmpty(foregroundColour))
            {
                Color colour = Utilities.GetColorFromHexString(foregroundColour);
                txtTitle.SetTextColor(colour);
                txtSubtitleOne.SetTextColor(colour);
            }

            if (!string.IsNullOrEmpty(cellStyles.strStyleCellFontSize))
            {
                txtTitle.SetTextSize(ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(cellStyles.strStyleCellFontSize));
                txtSubtitleOne.SetTextSize(ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(cellStyles.strStyleCellFontSize));
            }

            try
            {
                if (entry.HasTag("Style.Cell.FontName"))
                {
                    var tf = app.GetTypeFace(activity, entry.Tags["Style.Cell.FontName"] + ".ttf");
                    if (tf != null)
                    {
                        txtTitle.SetTypeface(tf, TypefaceStyle.Normal);
                        txtSubtitleOne.SetTypeface(tf, TypefaceStyle.Normal);
                    }
                }
            }
            catch
            {
            }
        }

        public override void UpdateContent(INode _node)
        {
            try
            {
                node = _node;
                FragmentViewTag viewTag = new FragmentViewTag(node, tagName);
                fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(viewTag);

                activity.RunOnUiThread(() =>
                {
                    SetUpView();
                });
            }
            catch
            {
            }
        }
    }
}
