// Stand-in for Android's Toast: a short message. Show hands its text to the runtime, which keeps the
// toasts shown since the device last looked.
using Android.Content;

namespace Android.Widget
{
	public enum ToastLength
	{
		Short = 0,
		Long = 1,
	}

	public class Toast : Java.Lang.Object
	{
		public Toast (Context context) { }

		public string Text { get; private set; }

		public static Toast MakeText (Context context, string text, ToastLength duration) =>
			new Toast (context) { Text = text };

		/// <summary>Shows the toast: its text goes to the runtime's toasts, which the device shows.</summary>
		public virtual void Show () => Android.App.ActivityThread.ShowToast (Text);
	}
}
