/*
 * Shows a data dictionary as a header followed by one row per child node. OnCreateView inflates
 * Browser_SectionHeader and treats its root as the LinearLayout that holds both header and rows.
 * SetUpView styles the header and then rebuilds every row from NodeStore, filling each one with
 * the static Browser_DataDictionaryKeyValue_Fragment.ShowKeyValue. The rows are plain views rather
 * than fragments, and each is tagged with its own entry.
 */
using System;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Core
{
    /// <summary>
    /// A data dictionary: its name as a section header, then one row per entry (its
    /// Node.Data.Dictionary.KeyValuePair children, in SortOrder), key over value.
    /// </summary>
    public class Browser_DataDictionary_Fragment : Browser_Base_Fragment
    {
        public CoreApplication app;
        public TextView txtSectionName;
        private LinearLayout layoutEntries;

        public static Browser_DataDictionary_Fragment newInstance(INode node, string tag)
        {
            Browser_DataDictionary_Fragment fragment = new Browser_DataDictionary_Fragment();
            fragment.node = node;
            fragment.tagName = tag;
            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
        {
            app = (CoreApplication)activity.Application;
            fragmentView = inflater.Inflate(Resource.Layout.Browser_SectionHeader, container, false);
            RestoreStateFromBundle(bundle, app);

            if (node != null)
            {
                // Precondition: the layout root must be a LinearLayout whose first child is the
                // header, because SetUpView removes and adds rows on it.
                layoutEntries = fragmentView as LinearLayout;
                SetUpView();
                CheckPinning();

                TagView();
            }

            return fragmentView;
        }

        public void SetUpView()
        {
            BrowserViewHelper.CellStyle cellStyle = new BrowserViewHelper.CellStyle(node);
            BrowserViewHelper.SetContainerStyles(activity, cellStyle, fragmentView, node.ID, 0);

            txtSectionName = fragmentView.FindViewById<TextView>(Resource.Id.txtSectionName);
            // ToUpperInvariant gives the same casing on every device locale.
            txtSectionName.Text = node.Name.ToUpperInvariant();
            BrowserViewHelper.SetFontSize(cellStyle.strStyleCellFontSize, txtSectionName);

            // The header stays first; the entry rows are made again each time.
            while (layoutEntries.ChildCount > 1)
            {
                // Removes from the end down to one child; for example, a header and 4 rows
                // (ChildCount 5) lose children 4, 3, 2 and 1, so a refresh never duplicates rows.
                layoutEntries.RemoveViewAt(layoutEntries.ChildCount - 1);
            }

            LayoutInflater inflater = LayoutInflater.From(activity);
            // Every child is listed whatever its type, ordered by SortOrder with Name breaking
            // ties.
            foreach (INode entry in app.NodeStore.Children(node.ID).OrderBy(n => n.SortOrder).ThenBy(n => n.Name))
            {
                // Passing the parent gives the row correct layout parameters, while attachToRoot
                // false leaves adding it to the AddView call below.
                View row = inflater.Inflate(Resource.Layout.layout_node_fragment, layoutEntries, false);
                Browser_DataDictionaryKeyValue_Fragment.ShowKeyValue(activity, row, entry, new BrowserViewHelper.CellStyle(entry));
                // View.Tag needs a Java object, so the FragmentViewTag, which carries the entry
                // and this fragment's tagName, is wrapped.
                row.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(new FragmentViewTag(entry, tagName));
                layoutEntries.AddView(row);
            }
        }

        public override void UpdateContent(INode _node)
        {
            ShowRefreshedNode(_node, SetUpView);
        }
    }
}
