// Stand-in for the Android Support library's AppCompatDialog and AlertDialog (v7). The alert dialog
// builds the same view tree as the platform's: title and message TextViews, the custom view or the
// items, and the buttons as Buttons whose click runs the app's handler (with this dialog as sender)
// and dismisses the dialog. While it shows, it is in ActivityThread.Dialogs, where the device sees it.
using Android.App;
using Android.Content;

namespace Android.Support.V7.App
{
	public class AppCompatDialog : Dialog
	{
		public AppCompatDialog (Context context, int theme) : base (context, theme) { }
	}

	public class AlertDialog : AppCompatDialog, IDialogInterface
	{
		protected internal AlertDialog (Context context) : base (context, 0) { Alert = new AlertController (this, context); }

		public class Builder : AlertDialogBuilder<Builder, AlertDialog>
		{
			public Builder (Context context) : base (context) { }
			internal override AlertDialog NewDialog (Context context) => new AlertDialog (context);
		}
	}
}
