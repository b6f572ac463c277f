// Stand-in for Android's BroadcastReceiver, IntentFilter, IServiceConnection and the dialog callback
// interfaces of Android.Content (IDialogInterface...).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		protected BroadcastReceiver () { }

		public abstract void OnReceive (Context context, Intent intent);
	}

	public class IntentFilter : Java.Lang.Object
	{
		readonly List<string> actions = new List<string> ();
		readonly List<string> categories = new List<string> ();
		readonly List<string> schemes = new List<string> ();

		/// <summary>True when the intent's action is one of the filter's, its categories are all in the filter and its scheme (if the filter names schemes) is one of them.</summary>
		public bool Matches (Intent intent)
		{
			if (intent?.Action == null || !actions.Contains (intent.Action))
				return false;
			if (intent.Categories != null && intent.Categories.Any (c => !categories.Contains (c)))
				return false;
			if (schemes.Count > 0 && (intent.Data == null || !schemes.Contains (intent.Data.Scheme)))
				return false;
			return true;
		}
	}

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

	public interface IDialogInterfaceOnShowListener : IJavaObject
	{
		void OnShow (IDialogInterface dialog);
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
