/*
 * Shows one data-dictionary entry as a plain cell. OnCreateView inflates layout_node_fragment and,
 * when there is a node, SetUpView applies container styles using the width given to newInstance.
 * ShowKeyValue then fills the title and subtitle. ShowKeyValue is static and works only on the
 * view it is given, so it can fill rows that have no fragment of their own.
 */
using System;
using Android.OS;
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

        /// <summary>
        /// The width defaults to 0 and is passed on unchanged to SetContainerStyles as the parent
        /// width.
        /// </summary>
        public static Browser_DataDictionaryKeyValue_Fragment newInstance(INode node, string tag, float width = 0)
        {
            Browser_DataDictionaryKeyValue_Fragment fragment = new Browser_DataDictionaryKeyValue_Fragment();
            fragment.node = node;
            fragment.tagName = tag;
            fragment.parentWidthPx = width;
            return fragment;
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

                TagView();
            }

            return fragmentView;
        }

        public void SetUpView()
        {
            BrowserViewHelper.CellStyle cellStyles = new BrowserViewHelper.CellStyle(node);
            BrowserViewHelper.SetContainerStyles(activity, cellStyles, fragmentView, node.ID, parentWidthPx);
            ShowKeyValue(activity, fragmentView, node, cellStyles);
        }

        /// <summary>
        /// Fills a layout_node_fragment view with an entry: the key as title, the value as
        /// subtitle, no icon and no accessory. The dictionary fragment uses it for its rows.
        /// </summary>
        internal static void ShowKeyValue(ABS_Browser_Activity activity, View view, INode entry, BrowserViewHelper.CellStyle cellStyles)
        {
            TextView txtTitle = view.FindViewById<TextView>(Resource.Id.title);
            TextView txtSubtitleOne = view.FindViewById<TextView>(Resource.Id.subtitle_one);
            view.FindViewById<ImageView>(Resource.Id.icon).Visibility = ViewStates.Gone;
            view.FindViewById<ImageView>(Resource.Id.rightIcon).Visibility = ViewStates.Gone;

            // A typed KeyValuePair gives its Value property; any other node is read through its
            // "Value" indexer.
            string value = entry is Node.Data.Dictionary.KeyValuePair ? ((Node.Data.Dictionary.KeyValuePair)entry).Value : entry["Value"];
            // The name is cleaned first and then stripped of tags.
            txtTitle.Text = Utilities.StripTagsCharArray(Utilities.CleanText(entry.Name));
            // An empty value falls back to the Subtitle, then to an empty string; for example,
            // Value "" with a null Subtitle gives "", which hides the subtitle on the next line.
            txtSubtitleOne.Text = string.IsNullOrEmpty(value) ? (entry.Subtitle ?? string.Empty) : value;
            // This tests the text actually set, so it covers both the value and the fallback.
            txtSubtitleOne.Visibility = string.IsNullOrEmpty(txtSubtitleOne.Text) ? ViewStates.Gone : ViewStates.Visible;

            BrowserViewHelper.SetForegroundColour(activity, cellStyles, txtTitle, txtSubtitleOne);
            BrowserViewHelper.SetFontSize(cellStyles.strStyleCellFontSize, txtTitle, txtSubtitleOne);
            BrowserViewHelper.SetTypeface(activity, entry, "Style.Cell.FontName", txtTitle, txtSubtitleOne);
        }

        public override void UpdateContent(INode _node)
        {
            // SetUpView is handed over as the redraw step, so a refresh runs the same styling and
            // filling path.
            ShowRefreshedNode(_node, SetUpView);
        }
    }
}
