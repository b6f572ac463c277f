using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Util;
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
        public Node.FormControls.Button nodeButton;

        private LinearLayout layoutTextHolder;
        private ImageView icon;
        private ImageView rightIcon;
        private TextView txtTitle;
        private TextView txtSubtitleOne;

        private float parentWidthPx;
        public bool isWide = false;

        private bool disableOnClick = false;
        private string strConfirmationTitle = string.Empty;
        private string strConfirmationMessage = string.Empty;
        private string strSlowRequestMessage = string.Empty;
        private AlertDialog.Builder dialog;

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

        public override void OnAttach(Activity _activity)
        {
            base.OnAttach(_activity);
            activity = (ABS_Browser_Activity)_activity;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
        {
            app = (CoreApplication)Activity.Application;
            fragmentView = inflater.Inflate(Resource.Layout.sb_cellbutton, container, false);
            RestoreStateFromBundle(bundle, app);

            if (node != null)
            {
                nodeButton = node as Node.FormControls.Button;
                disableOnClick = node.HasTag("DisableOnClick");
                strConfirmationTitle = node.HasTag("ConfirmationTitle") ? node.GetTag("ConfirmationTitle") : string.Empty;
                strConfirmationMessage = node.HasTag("ConfirmationMessage") ? node.GetTag("ConfirmationMessage") : string.Empty;
                strSlowRequestMessage = node.HasTag("SlowRequestMessage") ? node.GetTag("SlowRequestMessage") : string.Empty;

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

                FragmentViewTag viewTag = new FragmentViewTag(node, tagName);
                fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(viewTag);
            }

            return fragmentView;
        }

        public void SetUpView()
        {
            layoutTextHolder = fragmentView.FindViewById<LinearLayout>(Resource.Id.TextHolder);
            icon = fragmentView.FindViewById<ImageView>(Resource.Id.TitleIcon);
            rightIcon = fragmentView.FindViewById<ImageView>(Resource.Id.BrowserRightIcon);
            txtTitle = fragmentView.FindViewById<TextView>(Resource.Id.cell_button_title_text_view);
            txtSubtitleOne = fragmentView.FindViewById<TextView>(Resource.Id.cell_button_subtitle_text_view);

            BrowserViewHelper.CellStyle cellStyles = new BrowserViewHelper.CellStyle(node);
            BrowserViewHelper.SetContainerStyles(activity, cellStyles, fragmentView, node.ID, isWide ? 0 : parentWidthPx);

            txtTitle.Text = Utilities.StripTagsCharArray(Utilities.CleanText(node.Name));
            if (!string.IsNullOrEmpty(node.Subtitle))
            {
                txtSubtitleOne.Text = Utilities.StripTagsCharArray(Utilities.CleanText(node.Subtitle));
                txtSubtitleOne.Visibility = ViewStates.Visible;
            }
            else
            {
                txtSubtitleOne.Visibility = ViewStates.Gone;
            }

            // A button leads nowhere by itself, so it shows no navigation accessory.
            rightIcon.Visibility = ViewStates.Gone;

            string strStyleIcon = node.GetTag("Style.Icon");
            if (!string.IsNullOrEmpty(strStyleIcon))
            {
                int imgViewWidthPx = (int)(50 * activity.Resources.DisplayMetrics.Density);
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
            }
            if (!string.IsNullOrEmpty(cellStyles.strStyleCellSubtitleFontSize))
            {
                txtSubtitleOne.SetTextSize(ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(cellStyles.strStyleCellSubtitleFontSize));
            }

            try
            {
                if (node.HasTag("Style.Cell.FontName"))
                {
                    var tf = app.GetTypeFace(activity, node.Tags["Style.Cell.FontName"] + ".ttf");
                    if (tf != null) txtTitle.SetTypeface(tf, TypefaceStyle.Normal);
                }
            }
            catch
            {
            }

            if (activity.activityHideDividers)
            {
                LinearLayout layoutRowDividers = fragmentView.FindViewById<LinearLayout>(Resource.Id.BrowserOuterCellRowDividers);
                layoutRowDividers.Visibility = ViewStates.Gone;
            }

            switch (cellStyles.strStyleCellTextAlign)
            {
                case "left":
                    txtTitle.Gravity = GravityFlags.Left | GravityFlags.CenterVertical;
                    txtSubtitleOne.Gravity = GravityFlags.Left | GravityFlags.CenterVertical;
                    break;
                case "right":
                    txtTitle.Gravity = GravityFlags.Right | GravityFlags.CenterVertical;
                    txtSubtitleOne.Gravity = GravityFlags.Right | GravityFlags.CenterVertical;
                    break;
                default:
                    txtTitle.Gravity = GravityFlags.Center;
                    txtSubtitleOne.Gravity = GravityFlags.Center;
                    break;
            }

            if (node.HasTag("Style.Accessibility.Label"))
            {
                fragmentView.ContentDescription = node.GetTag("Style.Accessibility.Label");
            }
        }

        private void btnFormControlButton_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(strConfirmationMessage))
            {
                dialog = new AlertDialog.Builder(Activity);
                dialog.SetTitle(!string.IsNullOrEmpty(strConfirmationTitle) ? strConfirmationTitle : app.Localisation.GetStringWithKey("AreYouSure"));
                dialog.SetMessage(strConfirmationMessage);
                dialog.SetPositiveButton(app.Localisation.GetStringWithKey("OK"), (btnConfirm, de) => { Submit(); });
                dialog.SetNegativeButton(app.Localisation.GetStringWithKey("Cancel"), (btn, de) => { ((AlertDialog)btn).Dismiss(); });
                dialog.Show();
            }
            else
            {
                Submit();
            }
        }

        public void Submit()
        {
            switch (Utilities.DeviceIsConnected(activity))
            {
                case Utilities.DeviceConnectionStatus.Connected:
                    break;
                case Utilities.DeviceConnectionStatus.Connecting:
                    Toast.MakeText(activity, app.Localisation.GetStringWithKey("NetworkConnecting"), ToastLength.Short).Show();
                    return;
                default:
                    Toast.MakeText(activity, app.Localisation.GetStringWithKey("NetworkNotConnected"), ToastLength.Short).Show();
                    return;
            }

            if (disableOnClick)
            {
                // A visual cue, and no second request until a client action re-enables it.
                fragmentView.Enabled = false;
                fragmentView.Click -= btnFormControlButton_Click;
            }

            activity.ProcessAnalyticsNode(node);

            var initData = new Dictionary<string, string> {
                { "InitType", "HandleControlClickEvent" },
                { "ControlNodeID", node.ID }
            };
            if (!string.IsNullOrEmpty(strSlowRequestMessage)) initData["ProgressCaption"] = strSlowRequestMessage;

            NavigationProcessor.GetNodeForNavAction(initData, activity, answer =>
            {
                if (answer == null) return;
                activity.RunOnUiThread(() =>
                {
                    if (answer is Node.Link)
                        NavigationProcessor.StartNavigationIntent(answer, activity);
                    else
                        activity.OpenBrowserActivity(answer.ID);
                });
            });
        }

        public override void UpdateContent(INode _node)
        {
            try
            {
                node = _node;
                nodeButton = node as Node.FormControls.Button;

                FragmentViewTag viewTag = new FragmentViewTag(node, tagName);
                fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(viewTag);

                activity.RunOnUiThread(() =>
                {
                    SetUpView();
                    ReEnableIfAsked();
                });
            }
            catch
            {
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            ReEnableIfAsked();
        }

        /// <summary>
        /// The server re-enables a button disabled by DisableOnClick (ReEnableControl); the ID is
        /// then taken off the list so this happens once.
        /// </summary>
        void ReEnableIfAsked()
        {
            try
            {
                if (node != null && disableOnClick && app.ControlsToReEnableByClientAction.Contains(node.ID))
                {
                    fragmentView.Enabled = true;
                    fragmentView.Click -= btnFormControlButton_Click;
                    fragmentView.Click += btnFormControlButton_Click;
                    app.ControlsToReEnableByClientAction.Remove(node.ID);
                }
            }
            catch
            {
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            if (fragmentView != null) fragmentView.Click -= btnFormControlButton_Click;
        }
    }
}
