// Stand-in for Android's Dialog, AlertDialog, ProgressDialog, DatePickerDialog and TimePickerDialog.
// A dialog has a content view tree like an activity; while it shows it is in ActivityThread.Dialogs,
// where the device sees it. An AlertDialog's tree is a vertical LinearLayout: the title and message
// TextViews, the custom view or the list of items, then the buttons, each a Button whose click runs the
// app's handler and dismisses the dialog, as on a phone.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	/// <summary>
	/// Show runs OnCreate once, which for an alert dialog turns its AlertController's choices into
	/// the view tree, then OnStart, and lists the dialog with ActivityThread; Dismiss unlists it,
	/// runs OnStop and tells the dismiss handlers. Cancel tells the cancel handlers first and then
	/// dismisses. A builder keeps its choices until Create, which copies them onto the
	/// AlertController of a fresh dialog. That controller builds its views only once the dialog is
	/// first shown, so a title or message set earlier is kept in its fields and shown when the tree
	/// is built.
	/// </summary>
	public enum DialogButtonType
	{
		Positive = -1,
		Negative = -2,
	}

	public class Dialog : Java.Lang.Object, IDialogInterface
	{
		readonly Context context;
		Window window;
		FrameLayout content;
		bool created;
		IDialogInterfaceOnCancelListener cancelListener;
		IDialogInterfaceOnDismissListener dismissListener;
		/// <summary>
		/// themeResId is ignored, so the dialog gets no theme, unlike Android, which styles the
		/// dialog with that resource.
		/// </summary>
		public Dialog (Context context, int themeResId)
		{
			this.context = context ?? throw new Java.Lang.NullPointerException ("context");
		}

		public Context Context => context;
		public Window Window => window ??= new Window (context);
		public bool IsShowing { get; private set; }
		public bool Cancelable { get; private set; } = true;
		public string Title { get; private set; }

		/// <summary>The root of the dialog's views.</summary>
		public FrameLayout ContentFrame => content ??= new FrameLayout (context) { Id = Android.Resource.Id.Content };

		/// <summary>An alert dialog's title, message, items and buttons (null for other dialogs).</summary>
		internal AlertController Alert;

		public event EventHandler CancelEvent;
		public event EventHandler DismissEvent;
		public event EventHandler ShowEvent;

		protected virtual void OnCreate (Bundle savedInstanceState)
		{
			if (Alert != null)
				SetContentView (Alert.Build ());
		}
		protected virtual void OnStart () { }
		protected virtual void OnStop () { }
		public virtual void OnBackPressed ()
		{
			if (Cancelable)
				Cancel ();
		}
		public virtual bool OnKeyDown (Keycode keyCode, KeyEvent e) => false;

		internal void EnsureCreated ()
		{
			if (created)
				return;
			created = true;
			OnCreate (null);
		}

		public virtual void Show ()
		{
			if (IsShowing)
				return;
			EnsureCreated ();
			OnStart ();
			IsShowing = true;
			ActivityThread.AddDialog (this);
			ShowEvent?.Invoke (this, EventArgs.Empty);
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
		public virtual void SetContentView (View view)
		{
			ContentFrame.RemoveAllViews ();
			ContentFrame.AddView (view);
		}

		public virtual void SetTitle (string title)
		{
			Title = title;
			Alert?.SetTitle (title);
		}

		public virtual void SetCancelable (bool flag) => Cancelable = flag;
		public virtual void SetCanceledOnTouchOutside (bool cancel)
		{
			if (cancel)
				Cancelable = true;
		}

		public void SetOnCancelListener (IDialogInterfaceOnCancelListener listener) => cancelListener = listener;
		public void SetOnDismissListener (IDialogInterfaceOnDismissListener listener) => dismissListener = listener;

		public override string ToString () => GetType ().Name + (Title == null ? "" : " \"" + Title + "\"");
	}

	/// <summary>Builds an alert dialog's view tree (title, message, custom view or items, buttons) and runs
	/// its buttons; the platform's and the support library's alert dialogs share it.</summary>
	internal sealed class AlertController
	{
		readonly Dialog dialog;
		readonly Context context;
		readonly Dictionary<int, (string text, EventHandler<DialogClickEventArgs> handler)> buttons = new Dictionary<int, (string, EventHandler<DialogClickEventArgs>)> ();

		public AlertController (Dialog dialog, Context context)
		{
			this.dialog = dialog;
			this.context = context;
		}

		public string Title;
		public string Message;
		public View CustomView;
		public string[] Items;
		public int CheckedItem = -1;
		public bool SingleChoice;
		public EventHandler<DialogClickEventArgs> ItemsHandler;
		TextView titleView, messageView;

		public void SetButton (int which, string text, EventHandler<DialogClickEventArgs> handler) => buttons[which] = (text, handler);

		static void Show (TextView view, string text)
		{
			if (view == null)
				return;
			view.Text = text ?? "";
			view.Visibility = string.IsNullOrEmpty (text) ? ViewStates.Gone : ViewStates.Visible;
		}

		public void SetTitle (string title) => Show (titleView, Title = title);
		public void SetMessage (string message) => Show (messageView, Message = message);

		public LinearLayout Build ()
		{
			var root = new LinearLayout (context) { Orientation = Orientation.Vertical };
			root.AddView (titleView = new TextView (context) { Id = Android.Resource.Id.Title });
			root.AddView (messageView = new TextView (context) { Id = Android.Resource.Id.Message });
			SetTitle (Title);
			SetMessage (Message);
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
								if (list.GetChildAt (k) is CheckBox box)
									box.Checked = k == which;
					};
					list.AddView (item);
				}
				root.AddView (list);
			}
			var bar = new LinearLayout (context) { Orientation = Orientation.Horizontal };
			foreach (var which in new[] { DialogInterface.ButtonNeutral, DialogInterface.ButtonNegative, DialogInterface.ButtonPositive }) {
				if (!buttons.TryGetValue (which, out var spec))
					continue;
				var button = new Button (context) {
					Id = which == DialogInterface.ButtonPositive ? Android.Resource.Id.Button1 : which == DialogInterface.ButtonNegative ? Android.Resource.Id.Button2 : Android.Resource.Id.Button3,
					Text = spec.text,
				};
				button.Click += (s, e) => {
					spec.handler?.Invoke (dialog, new DialogClickEventArgs (which));
					dialog.Dismiss ();
				};
				bar.AddView (button);
			}
			root.AddView (bar);
			return root;
		}
	}

	/// <summary>What the platform's and the support library's AlertDialog.Builder do: keep the choices
	/// and put them on a new alert dialog.</summary>
	public abstract class AlertDialogBuilder<TBuilder, TDialog> : Java.Lang.Object
		where TBuilder : AlertDialogBuilder<TBuilder, TDialog> where TDialog : Dialog
	{
		readonly Context context;
		string title, message;
		View view;
		string[] items;
		int checkedItem = -1;
		EventHandler<DialogClickEventArgs> itemsHandler;
		bool cancelable = true;
		IDialogInterfaceOnCancelListener cancelListener;
		readonly List<(int which, string text, EventHandler<DialogClickEventArgs> handler)> buttons = new List<(int, string, EventHandler<DialogClickEventArgs>)> ();

		protected AlertDialogBuilder (Context context) { this.context = context; }

		internal abstract TDialog NewDialog (Context context);

		TBuilder Set (Action change)
		{
			change ();
			return (TBuilder) this;
		}

		public TBuilder SetTitle (string title) => Set (() => this.title = title);
		public TBuilder SetMessage (string message) => Set (() => this.message = message);
		public TBuilder SetView (View view) => Set (() => this.view = view);
		// The spacing around the view is a matter of drawing only.
		public TBuilder SetView (View view, int viewSpacingLeft, int viewSpacingTop, int viewSpacingRight, int viewSpacingBottom) => SetView (view);
		public TBuilder SetCancelable (bool cancelable) => Set (() => this.cancelable = cancelable);
		public TBuilder SetOnCancelListener (IDialogInterfaceOnCancelListener listener) => Set (() => cancelListener = listener);

		TBuilder Button (int which, string text, EventHandler<DialogClickEventArgs> handler) => Set (() => {
			buttons.RemoveAll (b => b.which == which);
			buttons.Add ((which, text, handler));
		});

		public TBuilder SetPositiveButton (string text, EventHandler<DialogClickEventArgs> handler) => Button (DialogInterface.ButtonPositive, text, handler);
		public TBuilder SetNegativeButton (string text, EventHandler<DialogClickEventArgs> handler) => Button (DialogInterface.ButtonNegative, text, handler);
		public TBuilder SetNeutralButton (string text, EventHandler<DialogClickEventArgs> handler) => Button (DialogInterface.ButtonNeutral, text, handler);

		public TBuilder SetSingleChoiceItems (string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler) => Set (() => {
			this.items = items;
			this.checkedItem = checkedItem;
			itemsHandler = handler;
		});

		// The adapter's items are shown by their text.
		public TBuilder SetSingleChoiceItems (IListAdapter adapter, int checkedItem, EventHandler<DialogClickEventArgs> handler)
		{
			var texts = new string[adapter?.Count ?? 0];
			for (int i = 0; i < texts.Length; i++)
				texts[i] = adapter.GetItem (i)?.ToString () ?? "";
			return SetSingleChoiceItems (texts, checkedItem, handler);
		}

		public TDialog Create ()
		{
			var d = NewDialog (context);
			d.Alert.Message = message;
			d.Alert.CustomView = view;
			d.Alert.Items = items;
			d.Alert.CheckedItem = checkedItem;
			d.Alert.SingleChoice = items != null;
			d.Alert.ItemsHandler = itemsHandler;
			foreach (var (which, text, handler) in buttons)
				d.Alert.SetButton (which, text, handler);
			d.SetTitle (title);
			d.SetCancelable (cancelable);
			if (cancelListener != null)
				d.SetOnCancelListener (cancelListener);
			return d;
		}

		public TDialog Show ()
		{
			var d = Create ();
			d.Show ();
			return d;
		}
	}

	public class AlertDialog : Dialog
	{
		protected internal AlertDialog (Context context) : base (context, 0) { Alert = new AlertController (this, context); }

		public void SetMessage (string message) => Alert.SetMessage (message);

		public void SetButton (int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => Alert.SetButton (whichButton, text, handler);

		public class Builder : AlertDialogBuilder<Builder, AlertDialog>
		{
			public Builder (Context context) : base (context) { }
			internal override AlertDialog NewDialog (Context context) => new AlertDialog (context);
		}
	}

	public enum ProgressDialogStyle
	{
		Spinner = 0,
	}

	public class ProgressDialog : AlertDialog
	{
		ProgressBar bar;

		public ProgressDialog (Context context) : base (context) { }

		public bool Indeterminate { get; set; } = true;
		/// <summary>
		/// The style is ignored and Indeterminate is only stored, unlike Android, where both decide
		/// how the progress bar is drawn.
		/// </summary>
		public void SetProgressStyle (ProgressDialogStyle style) { }

		protected override void OnCreate (Bundle savedInstanceState)
		{
			bar = new ProgressBar (Context) { Id = Android.Resource.Id.Progress };
			Alert.CustomView = bar;
			base.OnCreate (savedInstanceState);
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
			// The button texts are fixed English words, unlike Android, which takes localized
			// system strings for this dialog's OK and Cancel buttons.
			SetButton (DialogInterface.ButtonPositive, "OK", (s, e) => Set ());
			SetButton (DialogInterface.ButtonNegative, "Cancel", (s, e) => { });
		}
		public DatePicker DatePicker { get; }

		void Set ()
		{
			var d = DatePicker.DateTime;
			listener?.OnDateSet (DatePicker, d.Year, d.Month - 1, d.Day);
		}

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
			// The same fixed English button texts as in DatePickerDialog, where Android uses
			// localized system strings.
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
