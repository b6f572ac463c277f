// Stand-in for Android's DatePicker and TimePicker: the date / time the user picked (the dialogs that
// show them set and read these).
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public class DatePicker : FrameLayout
	{
		public DatePicker (Context context) : base (context) { DateTime = System.DateTime.Today; }
		public DatePicker (Context context, IAttributeSet attrs) : base (context, attrs) { DateTime = System.DateTime.Today; }

		/// <summary>The picked date (Month here is 1-12, as in .NET).</summary>
		public DateTime DateTime { get; set; }

		public int Year => DateTime.Year;
		/// <summary>The month as Android counts it: 0-11.</summary>
		public int Month => DateTime.Month - 1;
		public int DayOfMonth => DateTime.Day;

		public void UpdateDate (int year, int month, int dayOfMonth) => DateTime = new DateTime (year, month + 1, dayOfMonth);
	}

	public class TimePicker : FrameLayout
	{
		public TimePicker (Context context) : base (context) { }
		public TimePicker (Context context, IAttributeSet attrs) : base (context, attrs) { }

		public int Hour { get; set; }
		public int Minute { get; set; }
		public bool Is24HourView { get; set; } = true;
	}
}
