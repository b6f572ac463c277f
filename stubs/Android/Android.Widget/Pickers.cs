// Stand-in for Android's DatePicker and TimePicker: the date / time the user picked (the dialogs that
// show them set and read these).
using System;
using Android.Content;

namespace Android.Widget
{
	public class DatePicker : FrameLayout
	{
		public DatePicker (Context context) : base (context) { DateTime = System.DateTime.Today; }

		/// <summary>The picked date (Month here is 1-12, as in .NET).</summary>
		public DateTime DateTime { get; set; }

		public void UpdateDate (int year, int month, int dayOfMonth) => DateTime = new DateTime (year, month + 1, dayOfMonth);
	}

	public class TimePicker : FrameLayout
	{
		public TimePicker (Context context) : base (context) { }

		public int Hour { get; set; }
		public int Minute { get; set; }
		public bool Is24HourView { get; set; } = true;
	}
}
