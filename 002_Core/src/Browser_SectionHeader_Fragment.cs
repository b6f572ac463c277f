/*
 * Shows one node's name in upper case as a section header row, styled from the node's cell tags.
 * The factory stores the node, tag name and parent width; OnCreateView tags the view with a
 * FragmentViewTag and calls SetUpView, and UpdateContent swaps in a new node, retags the view and
 * reruns SetUpView on the UI thread.
 */
using System;
using System.Xml.Serialization;
using System.Net.Http;
using System.Web;
using System.Net.Http.Headers;
using Android.Graphics;
using Android.Runtime;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Views.InputMethods;
using static Core.Node;
using Java.Util;
using Android.Util;
using Android.Text;

namespace Core
{
    public class Browser_SectionHeader_Fragment : Browser_Base_Fragment
    {
        public CoreApplication app;
        private float parentWidthPx;
        public TextView txtSectionName;

        public static Browser_SectionHeader_Fragment newInstance(INode _node, string _tagName, float _parentWidthPx = 0)
        {
            Browser_SectionHeader_Fragment f = new Browser_SectionHeader_Fragment();
            f.node = _node;
            f.tagName = _tagName;
            // parentWidthPx defaults to 0 and is only passed on to SetContainerStyles.
            f.parentWidthPx = _parentWidthPx;
            return f;
        }

        public override void OnAttach(Activity _activity)
        {
            base.OnAttach(_activity);
            activity = (ABS_Browser_Activity)_activity;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
        {
            app = (CoreApplication)activity.Application;
            fragmentView = inflater.Inflate(Resource.Layout.Browser_SectionHeader, container, false);
            RestoreStateFromBundle(bundle, app);

            if (node != null)
            {
                fragmentView.Tag = (Java.Lang.Object)node.ID;
                var fragViewTag = new FragmentViewTag(node, tagName);
                fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(fragViewTag);

                SetUpView();
            }

            return fragmentView;
        }

        public void SetUpView()
        {
            var cellStyle = new BrowserViewHelper.CellStyle(node);

            BrowserViewHelper.SetContainerStyles(activity, cellStyle, fragmentView, node.ID, parentWidthPx);

            bool showElement = true;
            // Only the presence of the Style.Cell.Hide key matters, not its value; HasTags is
            // checked first, so a node without tags skips the lookup.
            if (node.HasTags() && node.Tags.ContainsKey("Style.Cell.Hide"))
                showElement = false;

            if (!showElement)
            {
                // Only rlCell is hidden, with Gone so that it takes no space; if the layout has no
                // rlCell, nothing is hidden.
                var rlCell = fragmentView.FindViewById(Resource.Id.rlCell) as RelativeLayout;
                if (rlCell != null)
                    rlCell.Visibility = ViewStates.Gone;
            }


            txtSectionName = fragmentView.FindViewById(Resource.Id.txtSectionName) as TextView;
            // Upper-casing uses the invariant culture, so the result does not depend on the device
            // locale.
            txtSectionName.Text = node.Name.ToUpperInvariant();


            if (!String.IsNullOrEmpty(cellStyle.strStyleCellFontSize))
                txtSectionName.SetTextSize(ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(cellStyle.strStyleCellFontSize));
        }

        public override void UpdateContent(INode _node)
        {
            try
            {
                // The node and view tag are replaced on the calling thread, while the view rebuild
                // is posted to the UI thread; any exception here is swallowed.
                node = _node;

                var fragViewTag = new FragmentViewTag(node, tagName);
                fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(fragViewTag);

                activity.RunOnUiThread(() =>
                {
                    SetUpView();
                });
            }
            catch
            {
            }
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
