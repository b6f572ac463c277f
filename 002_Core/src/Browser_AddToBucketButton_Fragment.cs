/*
 * Shows an add-to-basket button and adds the item when it is tapped. OnCreateView inflates
 * sb_cellbutton and restores saved state. When there is a node, it styles the cell through
 * SetUpView and attaches the click handler. Both SetUpView and the click handler read the
 * activity's orderableToAddCount, so the subtitle and the amount added come from the same source.
 * UpdateContent reuses SetUpView for a refreshed node, and OnDestroy removes the click handler
 * again.
 */
using System;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Core
{
    /// <summary>
    /// The button under an orderable item's price: adds the item (with the options ticked on the
    /// screen, as many times as the screen's count) to its basket, within the basket's maximum.
    /// </summary>
    public class Browser_AddToBucketButton_Fragment : Browser_Base_Fragment
    {
        public CoreApplication app;
        public Node.Orderable nodeOrderable;

        private TextView txtTitle;
        private TextView txtSubtitleOne;

        /// <summary>
        /// Only fields are set here; app and the text views are filled in OnCreateView, so
        /// SetUpView must not run before it.
        /// </summary>
        public static Browser_AddToBucketButton_Fragment newInstance(INode node, string tag)
        {
            Browser_AddToBucketButton_Fragment fragment = new Browser_AddToBucketButton_Fragment();
            fragment.node = node;
            fragment.tagName = tag;
            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
        {
            app = (CoreApplication)activity.Application;
            fragmentView = inflater.Inflate(Resource.Layout.sb_cellbutton, container, false);
            RestoreStateFromBundle(bundle, app);

            // With no node, the bare layout is returned without a click handler or view tag.
            if (node != null)
            {
                // A styling error is logged and the button still gets its click handler;
                // nodeOrderable is assigned on SetUpView's first line, so taps keep working even
                // if later styling throws.
                try
                {
                    SetUpView();
                }
                catch (Exception ex)
                {
                    Utilities.ConsoleLog(ex);
                }

                fragmentView.Click += btnAddToBucket_Click;

                TagView();
            }

            return fragmentView;
        }

        public void SetUpView()
        {
            // For a node that is not an Orderable, the as-cast gives null and the click handler
            // then does nothing.
            nodeOrderable = node as Node.Orderable;
            txtTitle = fragmentView.FindViewById<TextView>(Resource.Id.cell_button_title_text_view);
            txtSubtitleOne = fragmentView.FindViewById<TextView>(Resource.Id.cell_button_subtitle_text_view);
            fragmentView.FindViewById<ImageView>(Resource.Id.TitleIcon).Visibility = ViewStates.Gone;
            fragmentView.FindViewById<ImageView>(Resource.Id.BrowserRightIcon).Visibility = ViewStates.Gone;

            txtTitle.Text = app.Localisation.GetStringWithKey("AddToBasket");
            txtTitle.Gravity = GravityFlags.Center;

            // With more than one to add, the subtitle says how many and what they cost together.
            int count = activity.orderableToAddCount;
            // Example: count 3 and Price 2.5 give "3 <ItemsBracket> <CurrencyPrefixSymbol>7.50"; a
            // count of 1, 0 or less hides the subtitle, and a zero price or a non-Purchaseable
            // node shows only the count.
            if (count > 1)
            {
                string subtitle = count + " " + app.Localisation.GetStringWithKey("ItemsBracket");
                if (node is Node.Orderable.Purchaseable && ((Node.Orderable.Purchaseable)node).Price > 0)
                {
                    // InvariantCulture keeps a dot as the decimal separator whatever the device
                    // locale is, and "F2" always gives two decimals.
                    subtitle += " " + app.Localisation.GetStringWithKey("CurrencyPrefixSymbol") + (((Node.Orderable.Purchaseable)node).Price * count).ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
                }
                txtSubtitleOne.Text = subtitle;
                txtSubtitleOne.Gravity = GravityFlags.Center;
                txtSubtitleOne.Visibility = ViewStates.Visible;
            }
            else
            {
                txtSubtitleOne.Visibility = ViewStates.Gone;
            }

            // An empty colour setting leaves the layout's own colours in place.
            if (!string.IsNullOrEmpty(app.AddToBucketBtn_BgColor))
            {
                fragmentView.SetBackgroundColor(Utilities.GetColorFromHexString(app.AddToBucketBtn_BgColor));
            }
            if (!string.IsNullOrEmpty(app.AddToBucketBtn_TextColor))
            {
                Color textColour = Utilities.GetColorFromHexString(app.AddToBucketBtn_TextColor);
                txtTitle.SetTextColor(textColour);
                txtSubtitleOne.SetTextColor(textColour);
            }

            if (activity.activityHideDividers)
            {
                fragmentView.FindViewById<LinearLayout>(Resource.Id.BrowserOuterCellRowDividers).Visibility = ViewStates.Gone;
            }

            // Any non-empty DisableBucketSubmission value disables the button; each SetUpView run
            // sets it again, so clearing the setting enables the button on the next refresh.
            fragmentView.Enabled = string.IsNullOrEmpty(app.DisableBucketSubmission);
        }

        void btnAddToBucket_Click(object sender, EventArgs e)
        {
            if (nodeOrderable == null) return;

            CoreListFragment bucketFragment = HostListFragment;
            // These checks come before the analytics call, so analytics are recorded only for adds
            // that go ahead.
            if (bucketFragment == null || !FitsInBasket(node)) return;

            activity.ProcessAnalyticsNode(node);
            // The count is read again at tap time, so it can differ from the subtitle if it
            // changed after the last SetUpView run.
            Bucket.AddOrderableToBasket(nodeOrderable, bucketFragment, app, activity, activity.orderableToAddCount);
        }

        public override void UpdateContent(INode _node)
        {
            ShowRefreshedNode(_node, SetUpView);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Removing the handler stops the view from calling back into a destroyed fragment.
            if (fragmentView != null) fragmentView.Click -= btnAddToBucket_Click;
        }
    }
}
