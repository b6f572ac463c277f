// Stand-in for Android's Dialog, AlertDialog, ProgressDialog, DatePickerDialog and TimePickerDialog.
// A dialog has a content view tree like an activity; while it shows it is in ActivityThread.Dialogs,
// where the device sees it. An AlertDialog's tree is a vertical LinearLayout: the title and message
// TextViews, the custom view or the list of items, then the buttons, each a Button whose click runs the
// app's handler and dismisses the dialog, as on a phone.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	public enum DialogButtonType
	{
		Positive = -1,
		Negative = -2,
		Neutral = -3,
	}

	public class Dialog : Java.Lang.Object, IDialogInterface
	{
		readonly Context context;
		Window window;
		FrameLayout content;
		bool created;
		IDialogInterfaceOnCancelListener cancelListener;
		IDialogInterfaceOnDismissListener dismissListener;
		IDialogInterfaceOnShowListener showListener;

		public Dialog (Context context) : this (context, 0) { }
		public Dialog (Context context, int themeResId)
		{
			this.context = context ?? throw new Java.Lang.NullPointerException ("context");
			OwnerActivity = context as Activity;
		}
		protected Dialog (Context context, bool cancelable, IDialogInterfaceOnCancelListener cancelListener) : this (context)
		{
			Cancelable = cancelable;
			this.cancelListener = cancelListener;
		}
		protected Dialog (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		public Context Context => context;
		public Activity OwnerActivity { get; set; }
		public Window Window => window ??= new Window (context);
		public LayoutInflater LayoutInflater => LayoutInflater.From (context);
		public bool IsShowing { get; private set; }
		public bool Cancelable { get; private set; } = true;
		public bool CanceledOnTouchOutside { get; private set; } = true;
		public string Title { get; private set; }

		/// <summary>The root of the dialog's views.</summary>
		public FrameLayout ContentFrame => content ??= new FrameLayout (context) { Id = Android.Resource.Id.Content };

		public event EventHandler CancelEvent;
		public event EventHandler DismissEvent;
		public event EventHandler ShowEvent;

		protected virtual void OnCreate (Bundle savedInstanceState) { }
		protected virtual void OnStart () { }
		protected virtual void OnStop () { }
		public virtual void OnBackPressed ()
		{
			if (Cancelable)
				Cancel ();
		}
		public virtual void OnAttachedToWindow () { }
		public virtual void OnDetachedFromWindow () { }
		public virtual bool OnKeyDown ([GeneratedEnum] Keycode keyCode, KeyEvent e) => false;

		internal void EnsureCreated ()
		{
			if (created)
				return;
			created = true;
			OnCreate (null);
		}

		public virtual void Create () => EnsureCreated ();

		public virtual void Show ()
		{
			if (IsShowing)
				return;
			EnsureCreated ();
			OnStart ();
			IsShowing = true;
			ActivityThread.AddDialog (this);
			ShowEvent?.Invoke (this, EventArgs.Empty);
			showListener?.OnShow (this);
		}

		public virtual void Hide ()
		{
			if (IsShowing) {
				IsShowing = false;
				ActivityThread.RemoveDialog (this);
			}
		}

		public virtual void Dismiss ()
		{
			if (!IsShowing) {
				ActivityThread.RemoveDialog (this);
				return;
			}
			IsShowing = false;
			ActivityThread.RemoveDialog (this);
			OnStop ();
			DismissEvent?.Invoke (this, EventArgs.Empty);
			dismissListener?.OnDismiss (this);
		}

		public virtual void Cancel ()
		{
			CancelEvent?.Invoke (this, EventArgs.Empty);
			cancelListener?.OnCancel (this);
			Dismiss ();
		}

		internal bool DispatchKey (Keycode code, KeyEvent e) => OnKeyDown (code, e);

		public virtual void SetContentView (int layoutResID)
		{
			ContentFrame.RemoveAllViews ();
			LayoutInflater.Inflate (layoutResID, ContentFrame, true);
		}
		public virtual void SetContentView (View view)
		{
			ContentFrame.RemoveAllViews ();
			ContentFrame.AddView (view);
		}
		public virtual void SetContentView (View view, ViewGroup.LayoutParams @params)
		{
			ContentFrame.RemoveAllViews ();
			ContentFrame.AddView (view, @params);
		}
		public virtual void AddContentView (View view, ViewGroup.LayoutParams @params) => ContentFrame.AddView (view, @params);

		public View FindViewById (int id) => ContentFrame.FindViewById (id);
		public T FindViewById<T> (int id) where T : View => (T) FindViewById (id);

		public virtual void SetTitle (string title)
		{
			Title = title;
			OnTitleChanged ();
		}
		public virtual void SetTitle (Java.Lang.ICharSequence title) => SetTitle (title?.ToString ());
		public virtual void SetTitle (int titleId) => SetTitle (context.GetString (titleId));
		internal virtual void OnTitleChanged () { }

		public virtual void SetCancelable (bool flag) => Cancelable = flag;
		public virtual void SetCanceledOnTouchOutside (bool cancel)
		{
			if (cancel)
				Cancelable = true;
			CanceledOnTouchOutside = cancel;
		}

		public void SetOnCancelListener (IDialogInterfaceOnCancelListener listener) => cancelListener = listener;
		public void SetOnDismissListener (IDialogInterfaceOnDismissListener listener) => dismissListener = listener;

		public override string ToString () => GetType ().Name + (Title == null ? "" : " \"" + Title + "\"");
	}

	/// <summary>Builds an alert dialog's view tree (title, message, custom view or items, buttons) and runs
	/// its buttons. Kept separate so other alert dialogs (the support library's) build the same tree.</summary>
	internal sealed class AlertController
	{
		readonly Dialog dialog;
		readonly Context context;
		readonly Dictionary<int, (string text, EventHandler<DialogClickEventArgs> handler)> buttons = new Dictionary<int, (string, EventHandler<DialogClickEventArgs>)> ();
		readonly Dictionary<int, Button> buttonViews = new Dictionary<int, Button> ();

		public AlertController (Dialog dialog, Context context)
		{
			this.dialog = dialog;
			this.context = context;
		}

		public string Title;
		public string Message;
		public View CustomView;
		public int CustomViewLayout;
		public string[] Items;
		public int CheckedItem = -1;
		public bool SingleChoice;
		public EventHandler<DialogClickEventArgs> ItemsHandler;
		public TextView TitleView { get; private set; }
		public TextView MessageView { get; private set; }
		public LinearLayout Root { get; private set; }

		public void SetButton (int which, string text, EventHandler<DialogClickEventArgs> handler) => buttons[which] = (text, handler);

		public Button GetButton (int which) => buttonViews.TryGetValue (which, out var b) ? b : null;

		public void SetTitle (string title)
		{
			Title = title;
			if (TitleView != null) {
				TitleView.Text = title;
				TitleView.Visibility = string.IsNullOrEmpty (title) ? ViewStates.Gone : ViewStates.Visible;
			}
		}

		public void SetMessage (string message)
		{
			Message = message;
			if (MessageView != null) {
				MessageView.Text = message;
				MessageView.Visibility = string.IsNullOrEmpty (message) ? ViewStates.Gone : ViewStates.Visible;
			}
		}

		public LinearLayout Build ()
		{
			var root = new LinearLayout (context) { Orientation = Orientation.Vertical };
			TitleView = new TextView (context) { Id = Android.Resource.Id.Title, Text = Title ?? "" };
			TitleView.Visibility = string.IsNullOrEmpty (Title) ? ViewStates.Gone : ViewStates.Visible;
			root.AddView (TitleView);
			MessageView = new TextView (context) { Id = Android.Resource.Id.Message, Text = Message ?? "" };
			MessageView.Visibility = string.IsNullOrEmpty (Message) ? ViewStates.Gone : ViewStates.Visible;
			root.AddView (MessageView);
			if (CustomViewLayout != 0)
				CustomView = LayoutInflater.From (context).Inflate (CustomViewLayout, null, false);
			if (CustomView != null) {
				var frame = new FrameLayout (context) { Id = Android.Resource.Id.Custom };
				if (CustomView.Parent is ViewGroup old)
					old.RemoveView (CustomView);
				frame.AddView (CustomView);
				root.AddView (frame);
			}
			if (Items != null) {
				var list = new LinearLayout (context) { Orientation = Orientation.Vertical };
				for (int i = 0; i < Items.Length; i++) {
					int which = i;
					TextView item = SingleChoice ? new CheckBox (context) { Checked = i == CheckedItem } : new TextView (context);
					item.Text = Items[i];
					item.Clickable = true;
					item.Click += (s, e) => {
						CheckedItem = which;
						ItemsHandler?.Invoke (dialog, new DialogClickEventArgs (which));
						if (!SingleChoice)
							dialog.Dismiss ();
						else
							for (int k = 0; k < list.ChildCount; k++)
								if (list.GetChildAt (k) is CheckBox rb)
									rb.Checked = k == which;
					};
					list.AddView (item);
				}
				root.AddView (list);
			}
			var bar = new LinearLayout (context) { Orientation = Orientation.Horizontal };
			foreach (var which in new[] { DialogInterface.ButtonNeutral, DialogInterface.ButtonNegative, DialogInterface.ButtonPositive }) {
				if (!buttons.TryGetValue (which, out var spec))
					continue;
				int w = which;
				var button = new Button (context) {
					Id = w == DialogInterface.ButtonPositive ? Android.Resource.Id.Button1 : w == DialogInterface.ButtonNegative ? Android.Resource.Id.Button2 : Android.Resource.Id.Button3,
					Text = spec.text,
				};
				button.Click += (s, e) => {
					buttons[w].handler?.Invoke (dialog, new DialogClickEventArgs (w));
					dialog.Dismiss ();
				};
				buttonViews[w] = button;
				bar.AddView (button);
			}
			root.AddView (bar);
			Root = root;
			return root;
		}
	}

	public class AlertDialog : Dialog
	{

		internal readonly AlertController Alert;

		protected internal AlertDialog (Context context) : this (context, 0) { }
		protected internal AlertDialog (Context context, int themeResId) : base (context, themeResId) { Alert = new AlertController (this, context); }
		protected AlertDialog (Context context, bool cancelable, IDialogInterfaceOnCancelListener cancelListener) : base (context, cancelable, cancelListener) { Alert = new AlertController (this, context); }
		protected AlertDialog (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			SetContentView (Alert.Build ());
		}

		internal override void OnTitleChanged () => Alert.SetTitle (Title);

		public void SetMessage (string message) => Alert.SetMessage (message);
		public void SetMessage (Java.Lang.ICharSequence message) => Alert.SetMessage (message?.ToString ());
		public void SetView (View view) => Alert.CustomView = view;
		public void SetIcon (int iconId) { }
		public void SetIcon (Android.Graphics.Drawables.Drawable icon) { }

		public void SetButton (int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => Alert.SetButton (whichButton, text, handler);
		public void SetButton (int whichButton, string text, IDialogInterfaceOnClickListener listener)
			=> Alert.SetButton (whichButton, text, listener == null ? null : (s, e) => listener.OnClick (this, e.Which));
		public void SetButton (int whichButton, Java.Lang.ICharSequence text, EventHandler<DialogClickEventArgs> handler) => SetButton (whichButton, text?.ToString (), handler);
		public void SetButton (string text, EventHandler<DialogClickEventArgs> handler) => SetButton (DialogInterface.ButtonPositive, text, handler);

		public Button GetButton (int whichButton) => Alert.GetButton (whichButton);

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
			EventHandler cancelHandler, dismissHandler;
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
			public Builder SetTitle (Java.Lang.ICharSequence title) => SetTitle (title?.ToString ());
			public Builder SetMessage (string message) { this.message = message; return this; }
			public Builder SetMessage (int messageId) => SetMessage (context.GetString (messageId));
			public Builder SetMessage (Java.Lang.ICharSequence message) => SetMessage (message?.ToString ());
			public Builder SetIcon (int iconId) => this;
			public Builder SetIcon (Android.Graphics.Drawables.Drawable icon) => this;
			public Builder SetView (View view) { this.view = view; viewLayout = 0; return this; }
			public Builder SetView (int layoutResId) { viewLayout = layoutResId; view = null; return this; }
			public Builder SetCancelable (bool cancelable) { this.cancelable = cancelable; return this; }
			public Builder SetOnCancelListener (IDialogInterfaceOnCancelListener listener) { cancelListener = listener; return this; }
			public Builder SetOnDismissListener (IDialogInterfaceOnDismissListener listener) { dismissListener = listener; return this; }

			Builder Button (int which, string text, EventHandler<DialogClickEventArgs> handler)
			{
				buttons.RemoveAll (b => b.which == which);
				buttons.Add ((which, text, handler));
				return this;
			}
			EventHandler<DialogClickEventArgs> Wrap (IDialogInterfaceOnClickListener l) =>
				l == null ? null : (s, e) => l.OnClick (s as IDialogInterface, e.Which);

			public Builder SetPositiveButton (string text, EventHandler<DialogClickEventArgs> handler) => Button (DialogInterface.ButtonPositive, text, handler);
			public Builder SetPositiveButton (int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton (context.GetString (textId), handler);
			public Builder SetPositiveButton (string text, IDialogInterfaceOnClickListener listener) => SetPositiveButton (text, Wrap (listener));
			public Builder SetPositiveButton (int textId, IDialogInterfaceOnClickListener listener) => SetPositiveButton (context.GetString (textId), Wrap (listener));
			public Builder SetNegativeButton (string text, EventHandler<DialogClickEventArgs> handler) => Button (DialogInterface.ButtonNegative, text, handler);
			public Builder SetNegativeButton (int textId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton (context.GetString (textId), handler);
			public Builder SetNegativeButton (string text, IDialogInterfaceOnClickListener listener) => SetNegativeButton (text, Wrap (listener));
			public Builder SetNegativeButton (int textId, IDialogInterfaceOnClickListener listener) => SetNegativeButton (context.GetString (textId), Wrap (listener));
			public Builder SetNeutralButton (string text, EventHandler<DialogClickEventArgs> handler) => Button (DialogInterface.ButtonNeutral, text, handler);
			public Builder SetNeutralButton (int textId, EventHandler<DialogClickEventArgs> handler) => SetNeutralButton (context.GetString (textId), handler);
			public Builder SetNeutralButton (string text, IDialogInterfaceOnClickListener listener) => SetNeutralButton (text, Wrap (listener));

			public Builder SetItems (string[] items, EventHandler<DialogClickEventArgs> handler)
			{
				this.items = items;
				itemsHandler = handler;
				singleChoice = false;
				return this;
			}
			public Builder SetItems (string[] items, IDialogInterfaceOnClickListener listener) => SetItems (items, Wrap (listener));
			public Builder SetSingleChoiceItems (string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
			{
				this.items = items;
				this.checkedItem = checkedItem;
				itemsHandler = handler;
				singleChoice = true;
				return this;
			}
			public Builder SetSingleChoiceItems (string[] items, int checkedItem, IDialogInterfaceOnClickListener listener) => SetSingleChoiceItems (items, checkedItem, Wrap (listener));

			public virtual AlertDialog Create ()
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

			public virtual AlertDialog Show ()
			{
				var d = Create ();
				d.Show ();
				return d;
			}
		}
	}

	public enum ProgressDialogStyle
	{
		Spinner = 0,
		Horizontal = 1,
	}

	public class ProgressDialog : AlertDialog
	{

		ProgressBar bar;

		public ProgressDialog (Context context) : base (context) { }
		public ProgressDialog (Context context, int theme) : base (context, theme) { }
		protected ProgressDialog (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		public bool Indeterminate { get; set; } = true;
		public int Progress { get; set; }
		public int Max { get; set; } = 100;
		public ProgressDialogStyle Style { get; private set; }

		public void SetProgressStyle (ProgressDialogStyle style) => Style = style;
		public void SetProgressStyle (int style) => Style = (ProgressDialogStyle) style;

		protected override void OnCreate (Bundle savedInstanceState)
		{
			bar = new ProgressBar (Context) { Id = Android.Resource.Id.Progress };
			Alert.CustomView = bar;
			base.OnCreate (savedInstanceState);
		}

		public static ProgressDialog Show (Context context, string title, string message) => Show (context, title, message, false);
		public static ProgressDialog Show (Context context, string title, string message, bool indeterminate) => Show (context, title, message, indeterminate, false);
		public static ProgressDialog Show (Context context, string title, string message, bool indeterminate, bool cancelable)
		{
			var d = new ProgressDialog (context);
			d.SetTitle (title);
			d.SetMessage (message);
			d.Indeterminate = indeterminate;
			d.SetCancelable (cancelable);
			d.Show ();
			return d;
		}
	}

	public class DatePickerDialog : AlertDialog
	{
		readonly IOnDateSetListener listener;

		public DatePickerDialog (Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth) : base (context)
		{
			this.listener = listener;
			DatePicker = new DatePicker (context);
			DatePicker.UpdateDate (year, month, dayOfMonth);
			Alert.CustomView = DatePicker;
			SetButton (DialogInterface.ButtonPositive, "OK", (s, e) => Set ());
			SetButton (DialogInterface.ButtonNegative, "Cancel", (s, e) => { });
		}
		public DatePicker DatePicker { get; }

		void Set ()
		{
			var d = DatePicker.DateTime;
			listener?.OnDateSet (DatePicker, d.Year, d.Month - 1, d.Day);
		}

		public void UpdateDate (int year, int month, int dayOfMonth) => DatePicker.UpdateDate (year, month, dayOfMonth);

		public interface IOnDateSetListener : IJavaObject
		{
			void OnDateSet (DatePicker view, int year, int month, int dayOfMonth);
		}
	}

	public class TimePickerDialog : AlertDialog
	{
		readonly IOnTimeSetListener listener;
		readonly TimePicker picker;

		public TimePickerDialog (Context context, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView) : base (context)
		{
			this.listener = listener;
			picker = new TimePicker (context);
			picker.Is24HourView = is24HourView;
			picker.Hour = hourOfDay;
			picker.Minute = minute;
			Alert.CustomView = picker;
			SetButton (DialogInterface.ButtonPositive, "OK", (s, e) => Set ());
			SetButton (DialogInterface.ButtonNegative, "Cancel", (s, e) => { });
		}
		void Set ()
		{
			listener?.OnTimeSet (picker, picker.Hour, picker.Minute);
		}

		public interface IOnTimeSetListener : IJavaObject
		{
			void OnTimeSet (TimePicker view, int hourOfDay, int minute);
		}
	}
}
