/*
 * Edits a date form field. OnCreateView inflates Browser_TimePicker, binds and styles the views
 * through SetUpView, and attaches two handlers. Tapping the text field opens a
 * DatePickerDialogFragment on dateToSet, with this fragment as the listener. The clear icon
 * removes the stored value. SetUpDate, run from OnResume and UpdateContent, moves the stored value
 * into the field. OnDateSet, the dialog's callback, checks the picked date and writes it back, so
 * app.FormValues, keyed by node ID, is the state that every path reads and writes.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Core
{
    /// <summary>
    /// A form field that edits a date through a dialog. The value is stored in app.FormValues
    /// under the node ID, in "u" format, and is range-checked against the node's MinValue and
    /// MaxValue.
    /// </summary>
    public class Browser_DatePicker_Fragment : Browser_Base_Fragment, DatePickerDialog.IOnDateSetListener
    {
        public CoreApplication app;
        /// <summary>
        /// This is null when the node is not a DateTimePicker, yet SetUpDate, OnDateSet and the
        /// clear handler all use it.
        /// </summary>
        public Node.FormControls.DateTimePicker pickerNode;

        /// <summary>
        /// The date the dialog opens on; it is Today whenever there is no value.
        /// </summary>
        public DateTime dateToSet;
        public ImageView imgClearDate;
        public TextView title;
        public EditText editTextDateDialog;
        private float parentWidthPx;

        public static Browser_DatePicker_Fragment newInstance(INode node, string tag, float width = 0)
        {
            Browser_DatePicker_Fragment f = new Browser_DatePicker_Fragment();
            f.node = node;
            f.tagName = tag;
            f.parentWidthPx = width;
            return f;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
        {
            app = (CoreApplication)activity.Application;
            fragmentView = inflater.Inflate(Resource.Layout.Browser_TimePicker, container, false);
            RestoreStateFromBundle(bundle, app);

            if (node != null)
            {
                SetUpView();

                // A non-focusable EditText raises no keyboard, so a tap only opens the dialog.
                editTextDateDialog.Focusable = false;
                editTextDateDialog.Click += (sender, args) =>
                {
                    // A new dialog is built on every tap and opens on the current dateToSet.
                    new DatePickerDialogFragment(activity, dateToSet, this).Show(FragmentManager, "");
                };

                imgClearDate.Click += (sender, args) =>
                {
                    editTextDateDialog.Text = "";
                    editTextDateDialog.Hint = app.Localisation.GetStringWithKey("ClickHere").ToLowerInvariant();
                    app.FormValues.Remove(pickerNode.ID);
                    dateToSet = DateTime.Today;
                };

                CheckPinning();

                TagView();
            }

            return fragmentView;
        }

        public void SetUpView()
        {
            pickerNode = node as Node.FormControls.DateTimePicker;

            title = fragmentView.FindViewById<TextView>(Resource.Id.txtProperty);
            editTextDateDialog = fragmentView.FindViewById<EditText>(Resource.Id.editTextTimeDialog);
            imgClearDate = fragmentView.FindViewById<ImageView>(Resource.Id.imgClearTime);
            title.Text = node.Name;

            var cellStyle = new BrowserViewHelper.CellStyle(node);
            BrowserViewHelper.SetContainerStyles(activity, cellStyle, fragmentView, node.ID, parentWidthPx);

            // Only the label's visibility changes; LabelFor below still links it to the field.
            if (node.HasTag("Style.Cell.HideLabel"))
            {
                title.Visibility = ViewStates.Gone;
            }

            BrowserViewHelper.SetForegroundColour(activity, cellStyle, title, editTextDateDialog);
            BrowserViewHelper.SetFontSize(cellStyle.strStyleCellFontSize, title, editTextDateDialog);
            BrowserViewHelper.SetTypeface(activity, node, "Style.Cell.FontName", title, editTextDateDialog);

            title.LabelFor = editTextDateDialog.Id;
        }

        /// <summary>
        /// Shows the date the user picked earlier (kept in FormValues), else the node's value;
        /// with neither the field is empty and the dialog opens on today.
        /// </summary>
        public void SetUpDate()
        {
            // A value in FormValues wins over the node's own Value; an empty stored string is
            // ignored.
            dateToSet = pickerNode.Value;
            string stored;
            if (app.FormValues.TryGetValue(pickerNode.ID, out stored) && !string.IsNullOrEmpty(stored))
            {
                dateToSet = stored.ToUTCDateTime();
            }

            // Year 1 covers DateTime.MinValue, so a default date counts as having no value.
            if (dateToSet == DateTime.MinValue || dateToSet.Year <= 1)
            {
                dateToSet = DateTime.Today;
                editTextDateDialog.Text = "";
                editTextDateDialog.Hint = app.Localisation.GetStringWithKey("ClickHere").ToLowerInvariant();
                imgClearDate.Visibility = ViewStates.Gone;
            }
            else
            {
                // Displayed with "d MMM yyyy", which uses the device culture's month names.
                editTextDateDialog.Text = dateToSet.ToString("d MMM yyyy");
                imgClearDate.Visibility = ViewStates.Visible;
                // Merely showing a date writes it into FormValues, so the node's own value becomes
                // a form value. ".Date" zeroes the time, and "u" gives a culture-independent
                // string ending in Z.
                app.FormValues[pickerNode.ID] = dateToSet.Date.ToString("u");
            }
        }

        /// <summary>
        /// The dialog's month counts from 0. A date outside MinValue..MaxValue is refused with a
        /// toast and leaves no value.
        /// </summary>
        public void OnDateSet(DatePicker view, int year, int month, int dayOfMonth)
        {
            // The dialog counts months from 0, so month 0 becomes January (1).
            DateTime picked = new DateTime(year, month + 1, dayOfMonth);

            // DateTime.MinValue means no limit. Both limits are compared by day, so a date on the
            // limit's own day is accepted.
            if (pickerNode.MinValue != DateTime.MinValue && picked < pickerNode.MinValue.Date)
            {
                Toast.MakeText(activity, app.Localisation.GetStringWithKey("DateInvalidFallsBeforeText") + " " + pickerNode.MinValue.ToShortDateString(), ToastLength.Short).Show();
                app.FormValues.Remove(pickerNode.ID);
                return;
            }

            if (pickerNode.MaxValue != DateTime.MinValue && picked > pickerNode.MaxValue.Date)
            {
                Toast.MakeText(activity, app.Localisation.GetStringWithKey("DateInvalidFallsAfterText") + " " + pickerNode.MaxValue.ToShortDateString(), ToastLength.Short).Show();
                app.FormValues.Remove(pickerNode.ID);
                return;
            }

            dateToSet = picked;
            // The picked date has no time part, so this string matches the format SetUpDate
            // writes.
            app.FormValues[pickerNode.ID] = picked.ToString("u");
            editTextDateDialog.Text = picked.ToString("d MMM yyyy");
            imgClearDate.Visibility = ViewStates.Visible;
        }

        public override void UpdateContent(INode node)
        {
            // SetUpView must run first, because SetUpDate writes to the views it binds.
            ShowRefreshedNode(node, () =>
            {
                SetUpView();
                SetUpDate();
            });
        }

        public override void OnResume()
        {
            base.OnResume();
            // Reloading on resume shows whatever FormValues now holds for this node.
            SetUpDate();
        }
    }
}
