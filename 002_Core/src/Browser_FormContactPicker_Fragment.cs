/*
 * Shows one form field whose value is a detail taken from a device contact. OnCreateView builds
 * the cell through SetUpView and wires a tap to the system contact picker. OnActivityResult hands
 * the picked contact's URI and this node's ID to ContactPickerDetailActivity, which writes the
 * chosen detail into app.FormValues. When this fragment resumes after that activity, OnResume
 * re-reads app.FormValues through ShowSelection so the cell shows the new choice. SetUpView must
 * run before ShowSelection, because it finds the subtitle view that ShowSelection writes to.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json.Linq;

namespace Core
{
    /// <summary>
    /// A form field that takes one of a contact's phone numbers or addresses: a tap opens the
    /// device's contact list, then ContactPickerDetailActivity lists the chosen contact's details
    /// and stores the one tapped in app.FormValues under the node ID ({'type','label','value'}).
    /// </summary>
    public class Browser_FormContactPicker_Fragment : Browser_Base_Fragment
    {
        /// <summary>
        /// Request code passed to StartActivityForResult and checked in OnActivityResult, so
        /// results for other requests reaching this fragment are ignored.
        /// </summary>
        public const int RequestPickContact = 0x3C1;

        public CoreApplication app;

        private ImageView icon;
        private TextView txtTitle;
        private TextView txtSubtitleOne;
        /// <summary>
        /// Parent width in pixels given to newInstance, 0 when not given, and passed on to
        /// SetContainerStyles.
        /// </summary>
        private float parentWidthPx;

        public static Browser_FormContactPicker_Fragment newInstance(INode node, string tag, float width = 0)
        {
            Browser_FormContactPicker_Fragment fragment = new Browser_FormContactPicker_Fragment();
            fragment.node = node;
            fragment.tagName = tag;
            fragment.parentWidthPx = width;
            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
        {
            app = (CoreApplication)activity.Application;
            fragmentView = inflater.Inflate(Resource.Layout.BrowserFormImagePicker, container, false);
            // State is restored before node is read, so a recreated fragment can still find its
            // node. If node stays null, the view is returned bare, with no click handler.
            RestoreStateFromBundle(bundle, app);

            if (node != null)
            {
                // A failure while styling or finding views is logged rather than thrown, so the
                // click handler below is still attached.
                try
                {
                    SetUpView();
                }
                catch (Exception ex)
                {
                    Utilities.ConsoleLog(ex);
                }

                fragmentView.Click += (sender, e) =>
                {
                    // ActionPick on the contacts content URI asks the system for one contact and
                    // returns that contact's URI in the result intent's Data.
                    Intent intent = new Intent(Intent.ActionPick, ContactsContract.Contacts.ContentUri);
                    StartActivityForResult(intent, RequestPickContact);
                };

                CheckPinning();

                TagView();
            }

            return fragmentView;
        }

        public void SetUpView()
        {
            icon = fragmentView.FindViewById<ImageView>(Resource.Id.icon);
            txtTitle = fragmentView.FindViewById<TextView>(Resource.Id.txtTitle);
            txtSubtitleOne = fragmentView.FindViewById<TextView>(Resource.Id.txtSubtitleOne);

            BrowserViewHelper.CellStyle cellStyles = new BrowserViewHelper.CellStyle(node);
            BrowserViewHelper.SetContainerStyles(activity, cellStyles, fragmentView, node.ID, parentWidthPx);

            txtTitle.Text = node.Name;
            icon.SetImageResource(Resource.Drawable.contact_picker_item_check);

            BrowserViewHelper.SetForegroundColour(activity, cellStyles, txtTitle, txtSubtitleOne);
            BrowserViewHelper.SetFontSize(cellStyles.strStyleCellFontSize, txtTitle);

            // Only the style value "1" hides the label; any other value leaves it shown.
            if (cellStyles.strStyleCellHideLabel == "1")
            {
                txtTitle.Visibility = ViewStates.Gone;
            }

            ShowSelection();
        }

        /// <summary>The detail stored for this field (its label and value), else the node's subtitle.</summary>
        public void ShowSelection()
        {
            string stored;
            // A non-empty stored value wins over the node's subtitle, which wins over the
            // localised ClickHere prompt. The subtitle view is made visible in all three cases.
            if (app.FormValues.TryGetValue(node.ID, out stored) && !string.IsNullOrEmpty(stored))
            {
                try
                {
                    JObject contact = JObject.Parse(stored);
                    // Example: {'type':'mobile','label':'Mobile','value':'0123'} shows "Mobile
                    // 0123". A missing label casts to null, which concatenates as empty, and Trim
                    // then removes the leading space.
                    txtSubtitleOne.Text = ((string)contact["label"] + " " + (string)contact["value"]).Trim();
                }
                catch
                {
                    // Stored text that does not parse as a JSON object is shown as it stands.
                    txtSubtitleOne.Text = stored;
                }
                txtSubtitleOne.Visibility = ViewStates.Visible;
            }
            else if (!string.IsNullOrEmpty(node.Subtitle))
            {
                txtSubtitleOne.Text = node.Subtitle;
                txtSubtitleOne.Visibility = ViewStates.Visible;
            }
            else
            {
                txtSubtitleOne.Text = app.Localisation.GetStringWithKey("ClickHere");
                txtSubtitleOne.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>The contact was chosen: its details are listed for the user to pick one.</summary>
        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Returns early for a different request, a cancelled pick, or a result with no contact
            // URI.
            if (requestCode != RequestPickContact || resultCode != (int)Result.Ok || data == null || data.Data == null) return;

            Intent intent = new Intent();
            // The detail activity is started plainly, not for a result, because it stores the
            // choice itself and OnResume then shows it.
            intent.SetClass(activity, typeof(ContactPickerDetailActivity));
            intent.SetData(data.Data);
            intent.PutExtra("NodeID", node.ID);
            activity.StartActivity(intent);
        }

        public override void UpdateContent(INode _node)
        {
            // On refresh the view is rebuilt through SetUpView, which also redraws the shown
            // selection.
            ShowRefreshedNode(_node, SetUpView);
        }

        public override void OnResume()
        {
            base.OnResume();
            // txtSubtitleOne is still null if SetUpView never ran or failed before finding it, and
            // ShowSelection needs it.
            if (node != null && txtSubtitleOne != null)
            {
                app.closingContactPicker = false;
                ShowSelection();
            }
        }
    }
}
