/*
 * Shows a form button and sends its tap on. OnCreateView inflates sb_cellbutton, styles it through
 * SetUpView and attaches btnFormControlButton_Click. The click handler wraps PostControlClick in
 * ConfirmIfAsked and passes the analytics call as a step instead of running it itself. The same
 * handler delegate goes to PostControlClick and, from UpdateContent and OnResume, to
 * ReEnableIfAsked, so both receive the delegate that OnCreateView attached to the view. OnDestroy
 * detaches that delegate again.
 */
using System;
using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Core
{
    /// <summary>
    /// A form's button. A tap (after the ConfirmationMessage, when the node has one) posts the
    /// click to the server through NavigationProcessor (InitType HandleControlClickEvent), which
    /// sends the form values with it; the answer opens as the next screen, or goes where it links.
    /// With DisableOnClick the button stays disabled until a client action enables it again.
    /// </summary>
    public class Browser_FormButton_Fragment : Browser_Base_Fragment
    {
        public CoreApplication app;

        private ImageView icon;
        private ImageView rightIcon;
        private TextView txtTitle;
        private TextView txtSubtitleOne;

        private float parentWidthPx;
        public bool isWide = false;

        /// <summary>isWide: the button spans its container (the drawer) instead of sitting in a row.</summary>
        public static Browser_FormButton_Fragment newInstance(INode node, string tag, float width = 0, bool isWide = false)
        {
            Browser_FormButton_Fragment fragment = new Browser_FormButton_Fragment();
            fragment.node = node;
            fragment.tagName = tag;
            fragment.parentWidthPx = width;
            fragment.isWide = isWide;
            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
        {
            app = (CoreApplication)Activity.Application;
            fragmentView = inflater.Inflate(Resource.Layout.sb_cellbutton, container, false);
            RestoreStateFromBundle(bundle, app);

            if (node != null)
            {
                // Same as the basket button: a styling error is logged and the click handler is
                // still attached.
                try
                {
                    SetUpView();
                }
                catch (Exception ex)
                {
                    Utilities.ConsoleLog(ex);
                }

                fragmentView.Click += btnFormControlButton_Click;

                CheckPinning();

                TagView();
            }

            return fragmentView;
        }

        public void SetUpView()
        {
            icon = fragmentView.FindViewById<ImageView>(Resource.Id.TitleIcon);
            rightIcon = fragmentView.FindViewById<ImageView>(Resource.Id.BrowserRightIcon);
            txtTitle = fragmentView.FindViewById<TextView>(Resource.Id.cell_button_title_text_view);
            txtSubtitleOne = fragmentView.FindViewById<TextView>(Resource.Id.cell_button_subtitle_text_view);

            BrowserViewHelper.CellStyle cellStyles = new BrowserViewHelper.CellStyle(node);
            // A wide button passes 0 instead of parentWidthPx as the parent width.
            BrowserViewHelper.SetContainerStyles(activity, cellStyles, fragmentView, node.ID, isWide ? 0 : parentWidthPx);

            ShowNameAndSubtitle(txtTitle, txtSubtitleOne);

            // A button leads nowhere by itself, so it shows no navigation accessory.
            rightIcon.Visibility = ViewStates.Gone;

            string strStyleIcon = node.GetTag("Style.Icon");
            if (!string.IsNullOrEmpty(strStyleIcon))
            {
                // 50 density-independent pixels in device pixels; at density 2.0 the icon is asked
                // for at 100 by 100.
                int imgViewWidthPx = (int)(50 * activity.Resources.DisplayMetrics.Density);
                // The image loads on a background task that is not awaited, so the icon becomes
                // visible before its picture arrives.
                Task task = new Task(async () =>
                {
                    await BrowserViewHelper.GetImageViewImage(activity, icon, strStyleIcon, imgViewWidthPx, imgViewWidthPx, true);
                });
                task.Start();
                icon.Visibility = ViewStates.Visible;
            }
            else
            {
                icon.Visibility = ViewStates.Gone;
            }

            BrowserViewHelper.SetForegroundColour(activity, cellStyles, txtTitle, txtSubtitleOne);
            // Title and subtitle take separate font-size keys, while the typeface below is applied
            // to the title only.
            BrowserViewHelper.SetFontSize(cellStyles.strStyleCellFontSize, txtTitle);
            BrowserViewHelper.SetFontSize(cellStyles.strStyleCellSubtitleFontSize, txtSubtitleOne);
            BrowserViewHelper.SetTypeface(activity, node, "Style.Cell.FontName", txtTitle);

            if (activity.activityHideDividers)
            {
                LinearLayout layoutRowDividers = fragmentView.FindViewById<LinearLayout>(Resource.Id.BrowserOuterCellRowDividers);
                layoutRowDividers.Visibility = ViewStates.Gone;
            }

            // When TextAlignGravity yields null, both lines are centred.
            GravityFlags textGravity = BrowserViewHelper.TextAlignGravity(cellStyles.strStyleCellTextAlign) ?? GravityFlags.Center;
            txtTitle.Gravity = textGravity;
            txtSubtitleOne.Gravity = textGravity;

            if (node.HasTag("Style.Accessibility.Label"))
            {
                // Without the tag, ContentDescription is not changed here.
                fragmentView.ContentDescription = node.GetTag("Style.Accessibility.Label");
            }
        }

        private void btnFormControlButton_Click(object sender, EventArgs e)
        {
            // Both the posting and the analytics step sit inside the confirmation callback, and
            // the analytics call reaches PostControlClick as a callback.
            ConfirmIfAsked("OK", "Cancel", () => PostControlClick(btnFormControlButton_Click, () => activity.ProcessAnalyticsNode(node)));
        }

        public override void UpdateContent(INode _node)
        {
            ShowRefreshedNode(_node, () =>
            {
                SetUpView();
                // Runs after SetUpView, so the re-enable step sees the refreshed view.
                ReEnableIfAsked(btnFormControlButton_Click);
            });
        }

        public override void OnResume()
        {
            base.OnResume();
            ReEnableIfAsked(btnFormControlButton_Click);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Same as the basket button: detaching stops the view calling into a destroyed
            // fragment.
            if (fragmentView != null) fragmentView.Click -= btnFormControlButton_Click;
        }
    }
}
