// Stand-in for the Android Support library's AppCompatDialog and AlertDialog (v7). The alert dialog
// builds the same view tree as the platform's: title and message TextViews, the custom view or the
// items, and the buttons as Buttons whose click runs the app's handler (with this dialog as sender)
// and dismisses the dialog. While it shows, it is in ActivityThread.Dialogs, where the device sees it.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.Support.V7.App
{
	[Register ("android/support/v7/app/AppCompatDialog", DoNotGenerateAcw = true)]
	public class AppCompatDialog : Dialog
	{
		public AppCompatDialog (Context context) : base (context) { }
		public AppCompatDialog (Context context, int theme) : base (context, theme) { }
		protected AppCompatDialog (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
	}

	[Register ("android/support/v7/app/AlertDialog", DoNotGenerateAcw = true)]
	public class AlertDialog : AppCompatDialog, IDialogInterface
	{
		internal readonly AlertController Alert;

		protected internal AlertDialog (Context context) : this (context, 0) { }
		protected internal AlertDialog (Context context, int themeResId) : base (context, themeResId) { Alert = new AlertController (this, context); }
		protected AlertDialog (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			SetContentView (Alert.Build ());
		}

		internal override void OnTitleChanged () => Alert.SetTitle (Title);

		public void SetMessage (string message) => Alert.SetMessage (message);
		public void SetView (View view) => Alert.CustomView = view;

		public void SetButton (int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => Alert.SetButton (whichButton, text, handler);

		public Button GetButton (int whichButton) => Alert.GetButton (whichButton);

		[Register ("android/support/v7/app/AlertDialog$Builder", DoNotGenerateAcw = true)]
		public class Builder : Java.Lang.Object
		{
			readonly Context context;
			readonly int theme;
			string title, message;
			View view;
			int viewLayout;
			string[] items;
			int checkedItem = -1;
			bool singleChoice;
			EventHandler<DialogClickEventArgs> itemsHandler;
			bool cancelable = true;
			IDialogInterfaceOnCancelListener cancelListener;
			IDialogInterfaceOnDismissListener dismissListener;
			readonly List<(int which, string text, EventHandler<DialogClickEventArgs> handler)> buttons = new List<(int, string, EventHandler<DialogClickEventArgs>)> ();

			public Builder (Context context) : this (context, 0) { }
			public Builder (Context context, int themeResId)
			{
				this.context = context;
				theme = themeResId;
			}

			public Context Context => context;

			public Builder SetTitle (string title) { this.title = title; return this; }
			public Builder SetTitle (int titleId) => SetTitle (context.GetString (titleId));
			public Builder SetMessage (string message) { this.message = message; return this; }
			public Builder SetMessage (int messageId) => SetMessage (context.GetString (messageId));
			public Builder SetIcon (int iconId) => this;
			public Builder SetView (View view) { this.view = view; viewLayout = 0; return this; }
			public Builder SetView (int layoutResId) { viewLayout = layoutResId; view = null; return this; }
			// The spacing around the view is a matter of drawing only.
			public Builder SetView (View view, int viewSpacingLeft, int viewSpacingTop, int viewSpacingRight, int viewSpacingBottom) => SetView (view);
			public Builder SetCancelable (bool cancelable) { this.cancelable = cancelable; return this; }
			public Builder SetOnCancelListener (IDialogInterfaceOnCancelListener listener) { cancelListener = listener; return this; }
			public Builder SetOnDismissListener (IDialogInterfaceOnDismissListener listener) { dismissListener = listener; return this; }

			Builder Button (int which, string text, EventHandler<DialogClickEventArgs> handler)
			{
				buttons.RemoveAll (b => b.which == which);
				buttons.Add ((which, text, handler));
				return this;
			}

			public Builder SetPositiveButton (string text, EventHandler<DialogClickEventArgs> handler) => Button (DialogInterface.ButtonPositive, text, handler);
			public Builder SetPositiveButton (int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton (context.GetString (textId), handler);
			public Builder SetNegativeButton (string text, EventHandler<DialogClickEventArgs> handler) => Button (DialogInterface.ButtonNegative, text, handler);
			public Builder SetNegativeButton (int textId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton (context.GetString (textId), handler);
			public Builder SetNeutralButton (string text, EventHandler<DialogClickEventArgs> handler) => Button (DialogInterface.ButtonNeutral, text, handler);
			public Builder SetNeutralButton (int textId, EventHandler<DialogClickEventArgs> handler) => SetNeutralButton (context.GetString (textId), handler);

			public Builder SetItems (string[] items, EventHandler<DialogClickEventArgs> handler)
			{
				this.items = items;
				itemsHandler = handler;
				singleChoice = false;
				return this;
			}

			public Builder SetSingleChoiceItems (string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
			{
				this.items = items;
				this.checkedItem = checkedItem;
				itemsHandler = handler;
				singleChoice = true;
				return this;
			}

			// The adapter's items are shown by their text.
			public Builder SetSingleChoiceItems (IListAdapter adapter, int checkedItem, EventHandler<DialogClickEventArgs> handler)
			{
				var texts = new string[adapter?.Count ?? 0];
				for (int i = 0; i < texts.Length; i++)
					texts[i] = adapter.GetItem (i)?.ToString () ?? "";
				return SetSingleChoiceItems (texts, checkedItem, handler);
			}

			public AlertDialog Create ()
			{
				var d = new AlertDialog (context, theme);
				d.Alert.Title = title;
				d.Alert.Message = message;
				d.Alert.CustomView = view;
				d.Alert.CustomViewLayout = viewLayout;
				d.Alert.Items = items;
				d.Alert.CheckedItem = checkedItem;
				d.Alert.SingleChoice = singleChoice;
				d.Alert.ItemsHandler = itemsHandler;
				foreach (var (which, text, handler) in buttons)
					d.Alert.SetButton (which, text, handler);
				d.SetTitle (title);
				d.SetCancelable (cancelable);
				if (cancelListener != null)
					d.SetOnCancelListener (cancelListener);
				if (dismissListener != null)
					d.SetOnDismissListener (dismissListener);
				return d;
			}

			public AlertDialog Show ()
			{
				var d = Create ();
				d.Show ();
				return d;
			}
		}
	}
}
