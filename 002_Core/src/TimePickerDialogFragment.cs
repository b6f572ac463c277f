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

        /// <summary>
        /// This constructor takes arguments, so a platform recreation of the fragment cannot
        /// rebuild these fields.
        /// </summary>
        public TimePickerDialogFragment(EditText _editTextTimeDialog, DateTime _startTime)
        {
            editTextTimeDialog = _editTextTimeDialog;
            startTime = _startTime;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new TimePickerDialog(Activity, this, startTime.Hour, startTime.Minute, Android.Text.Format.DateFormat.Is24HourFormat(Activity));
        }

        public void OnTimeSet(TimePicker view, int hourOfDay, int minute)
        {            
            // Year 1, January 1 is only a carrier for the time; only HH:mm is written.
            DateTime date = new DateTime(1, 1, 1, hourOfDay, minute, 0);
            editTextTimeDialog.Text = date.ToString("HH:mm");
        }
    }
}
