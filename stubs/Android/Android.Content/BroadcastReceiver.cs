// Stand-in for Android's BroadcastReceiver, IServiceConnection and the dialog callback
// interfaces of Android.Content (IDialogInterface...).
using System;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		protected BroadcastReceiver () { }

		public abstract void OnReceive (Context context, Intent intent);
	}

	/// <summary>
	/// Android's IServiceConnection also requires OnServiceDisconnected, which this stub does not
	/// declare.
	/// </summary>
	public interface IServiceConnection : IJavaObject
	{
		void OnServiceConnected (ComponentName name, IBinder service);
	}

	public interface IDialogInterface : IJavaObject
	{
	}

	public interface IDialogInterfaceOnCancelListener : IJavaObject
	{
		void OnCancel (IDialogInterface dialog);
	}

	public interface IDialogInterfaceOnDismissListener : IJavaObject
	{
		void OnDismiss (IDialogInterface dialog);
	}

	public static class DialogInterface
	{
		public const int ButtonPositive = -1;
		public const int ButtonNegative = -2;
		public const int ButtonNeutral = -3;
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs (int which) { Which = which; }
		public int Which { get; }
	}
}
