using System;
using Android.OS;
using Android.Text.Format;
using Android.Widget;
using Android.App;
using Android.Text;
using Android.Content;
using Core;

namespace Core
{
    /// <summary>
    /// Time picker that writes the chosen time to the given EditText.
    /// </summary>
    public class TimePickerDialogFragment : Android.Support.V4.App.DialogFragment, TimePickerDialog.IOnTimeSetListener
    {
        private EditText editTextTimeDialog;
        public DateTime startTime;
        private const string ArgStartTicks = "startTicks";

        public TimePickerDialogFragment()
        {
        }

        /// <summary>
        /// This constructor also stores the start time in Arguments, so a platform recreation of the
        /// fragment can restore it; the text box is not restored, and the time set is then dropped.
        /// </summary>
        public TimePickerDialogFragment(EditText _editTextTimeDialog, DateTime _startTime)
        {
            editTextTimeDialog = _editTextTimeDialog;
            startTime = _startTime;
            Bundle args = new Bundle();
            args.PutLong(ArgStartTicks, _startTime.Ticks);
            Arguments = args;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            if (editTextTimeDialog == null && Arguments != null)
            {
                startTime = new DateTime(Arguments.GetLong(ArgStartTicks));
            }
            return new TimePickerDialog(Activity, this, startTime.Hour, startTime.Minute, Android.Text.Format.DateFormat.Is24HourFormat(Activity));
        }

        public void OnTimeSet(TimePicker view, int hourOfDay, int minute)
        {            
            // Year 1, January 1 is only a carrier for the time; only HH:mm is written.
            DateTime date = new DateTime(1, 1, 1, hourOfDay, minute, 0);
            if (editTextTimeDialog != null)
            {
                editTextTimeDialog.Text = date.ToString("HH:mm");
            }
        }
    }
}
