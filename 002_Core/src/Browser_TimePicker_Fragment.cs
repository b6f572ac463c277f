/*
 * Shows a labelled time field for a DateTimePicker node and stores the chosen time in
 * app.FormValues under the node's ID. Tapping the field opens a TimePickerDialogFragment seeded
 * with timeToSet; the dialog fills the edit text, and the AfterTextChanged handler passes that
 * text to OnTimeSet, which parses it, checks it against the node's bounds, and stores or removes
 * the form value. SetUpTime runs on resume and after UpdateContent and loads the node's current
 * value into the field, while the clear icon empties the field and removes the stored value.
 * SetUpView must run before SetUpTime and before the handlers are attached, because it looks up
 * the views they use.
 */
using System;
using System.Collections.Generic;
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
using Android.Text;
using Android.Util;
using static Android.App.TimePickerDialog;
using static Core.Node;
using Java.Util;

namespace Core
{
    public class Browser_TimePicker_Fragment : Browser_Base_Fragment
    {
        public CoreApplication app;
        /// <summary>
        /// Typed view of node, set in SetUpView and UpdateContent; it is null when node is not a
        /// DateTimePicker.
        /// </summary>
        public Node.FormControls.DateTimePicker pickerNode;

        /// <summary>
        /// The time the dialog opens on: the node's value when one is set, otherwise the current
        /// time.
        /// </summary>
        public DateTime timeToSet;
        public TimePickerDialogFragment dialog;
        public ImageView imgClearTime;
        public TextView title;
        public EditText editTextTimeDialog;
        private float parentWidthPx;

        public static Browser_TimePicker_Fragment newInstance(INode _node, string _tagName, float _parentWidthPx = 0)
        {
            Browser_TimePicker_Fragment f = new Browser_TimePicker_Fragment();
            f.node = _node;
            f.tagName = _tagName;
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
            fragmentView = inflater.Inflate(Resource.Layout.Browser_TimePicker, container, false);
            RestoreStateFromBundle(bundle, app);

            //if we've been passed a node in the constructor
            if (node != null)
            {
                // Must run first, because it assigns editTextTimeDialog and imgClearTime, which
                // the handler registrations below dereference.
                SetUpView();

                editTextTimeDialog.Click += new EventHandler(delegate (object sender, EventArgs args)
                {
                    // A new dialog is made on each tap, seeded with the latest timeToSet, and is
                    // handed the edit text it fills.
                    dialog = new TimePickerDialogFragment(editTextTimeDialog, timeToSet);
                    dialog.Show(FragmentManager, "");
                });

                imgClearTime.Click += new EventHandler(delegate (object sender, EventArgs args)
                {
                    // Emptying the text raises AfterTextChanged, but OnTimeSet returns at once on
                    // empty text, so only the Remove below clears the stored value.
                    editTextTimeDialog.Text = "";
                    editTextTimeDialog.Hint = app.Localisation.GetStringWithKey("ClickHere").ToLowerInvariant();
                    app.FormValues.Remove(pickerNode.ID);
                    // The next dialog then opens at the current time.
                    timeToSet = DateTime.Now;
                });


                //look for the flag which is set in BrowserParser
                CheckPinning();

                var fragViewTag = new FragmentViewTag(node, tagName);
                fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(fragViewTag);


                //fire this only after the date is set, not when the fragment is recreated since the form values will echo back the date set previously, which is what triggers the browser action
                //the checkframevalid is looking for an event like this because the text needs to change, and the textchanged event will notify it to check the input val location
                editTextTimeDialog.AfterTextChanged += new EventHandler<AfterTextChangedEventArgs>(delegate (object sender, AfterTextChangedEventArgs e)
                {
                    // This also fires when SetUpTime assigns the node's existing value to the
                    // text, so a loaded value is validated and stored again through OnTimeSet.
                    OnTimeSet(editTextTimeDialog.Text);
                });


            }

            return fragmentView;
        }

        public void SetUpView()
        {
            pickerNode = node as Node.FormControls.DateTimePicker;

            Utilities.ConsoleLog(pickerNode.MinValue);
            Utilities.ConsoleLog(pickerNode.MaxValue);
            Utilities.ConsoleLog(pickerNode.Value);


            title = fragmentView.FindViewById<TextView>(Resource.Id.txtProperty);
            editTextTimeDialog = fragmentView.FindViewById<EditText>(Resource.Id.editTextTimeDialog);
            imgClearTime = fragmentView.FindViewById<ImageView>(Resource.Id.imgClearTime);
            title.Text = node.Name;



            var cellStyle = new BrowserViewHelper.CellStyle(node);

            BrowserViewHelper.SetContainerStyles(activity, cellStyle, fragmentView, node.ID, parentWidthPx);

            // Only the title is hidden, and the presence of the key is enough.
            if (node.Tags != null && node.Tags.ContainsKey("Style.Cell.HideLabel"))
            {
                title.Visibility = ViewStates.Gone;
            }

            // The cell colour overrides the activity body colour, and both the title and the field
            // receive it.
            string fgColour = String.Empty;
            if (!String.IsNullOrEmpty(activity.styleBodyForegroundColor)) fgColour = activity.styleBodyForegroundColor;
            if (!String.IsNullOrEmpty(cellStyle.strStyleCellForegroundColor)) fgColour = cellStyle.strStyleCellForegroundColor;

            if (!String.IsNullOrEmpty(fgColour))
            {
                var fgColourParsed = Utilities.GetColorFromHexString(fgColour);
                title.SetTextColor(fgColourParsed);
                editTextTimeDialog.SetTextColor(fgColourParsed);
            }




            if (!String.IsNullOrEmpty(cellStyle.strStyleCellFontSize))
            {
                title.SetTextSize(ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(cellStyle.strStyleCellFontSize));
                editTextTimeDialog.SetTextSize(ComplexUnitType.Sp, BrowserViewHelper.SetFontSizeInSp(cellStyle.strStyleCellFontSize));
            }

            //Font name setting gets picked up
            try
            {
                if (node.Tags != null && node.Tags.ContainsKey("Style.Cell.FontName"))
                {
                    var typeFace = app.GetTypeFace(activity, node.Tags["Style.Cell.FontName"] + ".ttf");
                    if (typeFace != null)
                    {
                        title.SetTypeface(typeFace, TypefaceStyle.Normal);
                        editTextTimeDialog.SetTypeface(typeFace, TypefaceStyle.Normal);
                    }
                }
            }
            catch (Exception exTypeface)
            {
                //typeface assignment not essential
            }

            try
            {
                // Links the label to the field for accessibility; any failure is ignored.
                title.LabelFor = editTextTimeDialog.Id;
            }
            catch
            {
            }
        }

        /// <summary>
        /// The parameter shadows the node field, hence the use of this.node below.
        /// </summary>
        public override void UpdateContent(INode node)
        {
            try
            {
                this.node = node;

                pickerNode = node as Node.FormControls.DateTimePicker;


                var fragViewTag = new FragmentViewTag(this.node, tagName);
                fragmentView.Tag = new Utilities.JavaLangObjectWrapper<FragmentViewTag>(fragViewTag);

                // Both run on the UI thread in this order, since SetUpTime uses the views that
                // SetUpView finds.
                activity.RunOnUiThread(() =>
                {
                    SetUpView();
                    SetUpTime();
                });
            }
            catch
            {
            }

        }

        public void SetUpTime()
        {
            //initialise time and date
            timeToSet = pickerNode.Value;


            bool isTimeSet = false;

            // A value equal to DateTime.MinValue.ToUniversalTime() marks "no time set"; OnTimeSet
            // uses the same sentinel for absent bounds.
            if (timeToSet != DateTime.MinValue.ToUniversalTime())
            {
                isTimeSet = true;
                // A time already exists, so the clear button shows.
                imgClearTime.Visibility = ViewStates.Visible;
            }

            if (!isTimeSet)
            {
                timeToSet = DateTime.Now;
                editTextTimeDialog.Hint = app.Localisation.GetStringWithKey("ClickHere").ToLowerInvariant();
            }
            else
            {
                editTextTimeDialog.Text = timeToSet.ToString("HH:mm");
                // The "u" pattern writes year-month-day, a space, hours:minutes:seconds and a
                // literal Z, without converting the time zone.
                app.FormValues[pickerNode.ID] = timeToSet.ToString("u");
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            // Reloads the value every time the fragment resumes; when a time is set, the text
            // assignment fires AfterTextChanged again.
            SetUpTime();
        }

        public void OnTimeSet(string timeSet)
        {
            if (String.IsNullOrEmpty(timeSet))
                return;

            // Expects "hours:minutes" text with at least two colon-separated parts; Int32.Parse
            // throws on a non-numeric part, and a missing part throws on the index.
            var timeArr = timeSet.Split(':');
            int hour = Int32.Parse(timeArr[0]);
            // The time is built on date 0001-01-01, so "09:30" gives 0001-01-01 09:30:00, and the
            // bound checks below compare this full value, date included.
            int min = Int32.Parse(timeArr[1]);

            //sets timetoset
            timeToSet = new DateTime(1, 1, 1, hour, min, 0);

            // A bound equal to the sentinel is treated as absent.
            if (pickerNode.MinValue != DateTime.MinValue.ToUniversalTime())
            {
                if (timeToSet < pickerNode.MinValue)
                {
                    // Out-of-range input shows a short toast with the bound's short time and
                    // removes any stored value; the typed text stays in the field.
                    Toast.MakeText(activity, app.Localisation.GetStringWithKey("DateInvalidFallsBeforeText") + " " + pickerNode.MinValue.ToShortTimeString(), ToastLength.Short).Show();
                    app.FormValues.Remove(pickerNode.ID);
                    return;
                }
            }

            if (pickerNode.MaxValue != DateTime.MinValue.ToUniversalTime())
            {

                if (timeToSet > pickerNode.MaxValue)
                {
                    Toast.MakeText(activity, app.Localisation.GetStringWithKey("DateInvalidFallsAfterText") + " " + pickerNode.MaxValue.ToShortTimeString(), ToastLength.Short).Show();
                    app.FormValues.Remove(pickerNode.ID);
                    return;
                }

            }

            // Only a time that passes both bounds reaches here; it is stored under the node's ID
            // in "u" format.
            app.FormValues[pickerNode.ID] = timeToSet.ToString("u");


        }

        public override void OnActivityCreated(Bundle p0)
        {
            base.OnActivityCreated(p0);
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
    }
}
