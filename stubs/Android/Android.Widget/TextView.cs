// Stand-in for Android's text widgets: TextView, EditText, Button, the compound buttons (CheckBox,
// Switch, ToggleButton) and ProgressBar. A text view keeps its text, hint, error, size, gravity and
// input settings. Setting Text (the device types by setting it) raises
// BeforeTextChanged / TextChanged / AfterTextChanged and calls the text watchers, as typing does;
// setting Checked raises CheckedChange; clicking a compound button toggles it first.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
	public class TextView : View
	{
		string text = "";
		readonly List<ITextWatcher> watchers = new List<ITextWatcher> ();

		public TextView (Context context) : base (context) { }
		public TextView (Context context, IAttributeSet attrs) : base (context, attrs) { ReadAttributes (attrs); }
		public TextView (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { ReadAttributes (attrs); }
		protected TextView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		void ReadAttributes (IAttributeSet attrs)
		{
			if (attrs == null)
				return;
			string ns = LayoutInflater.AndroidNamespace;
			string v;
			if ((v = attrs.GetAttributeValue (ns, "text")) != null)
				text = LayoutInflater.ResolveText (Context, v) ?? "";
			if ((v = attrs.GetAttributeValue (ns, "hint")) != null)
				Hint = LayoutInflater.ResolveText (Context, v);
			if ((v = attrs.GetAttributeValue (ns, "textSize")) != null)
				TextSize = LayoutInflater.ParseDimension (v);
			if ((v = attrs.GetAttributeValue (ns, "password")) == "true")
				TransformationMethod = PasswordTransformationMethod.Instance;
		}

		// ---- text ----

		/// <summary>The text. Setting it (typing) applies the input filters and raises the text-change events.</summary>
		public virtual string Text {
			get => text;
			set => SetTextAndNotify (value ?? "");
		}

		/// <summary>The text as a char sequence (spanned text shows as its plain text).</summary>
		public Java.Lang.ICharSequence TextFormatted {
			get => new Java.Lang.String (text);
			set => Text = value?.ToString ();
		}

		public void SetText (string value, BufferType type) => Text = value;
		public void Append (string value) => Text = text + value;

		void SetTextAndNotify (string value)
		{
			foreach (var f in filters) {
				var filtered = f.FilterFormatted (new Java.Lang.String (value), 0, value.Length, new SpannableString (""), 0, 0);
				if (filtered != null)
					value = filtered.ToString ();
			}
			string old = text;
			NotifyBeforeTextChanged (old, 0, old.Length, value.Length);
			text = value;
			OnTextChanged (new Java.Lang.String (value), 0, old.Length, value.Length);
			NotifyTextChanged (value, 0, old.Length, value.Length);
			NotifyAfterTextChanged ();
		}

		public enum BufferType
		{
			Normal = 0,
		}

		public virtual string Hint { get; set; }
		public virtual string Error { get; set; }

		/// <summary>The text is drawn with this transformation (a password field hides it).</summary>
		public ITransformationMethod TransformationMethod { get; set; }

		// How the text is laid out and drawn (lines, colours, typeface, cursor) is not kept: nothing is drawn.
		public virtual void SetLines (int lines) { }
		public virtual void SetSingleLine (bool singleLine) { }

		readonly List<IInputFilter> filters = new List<IInputFilter> ();
		public void SetFilters (IInputFilter[] newFilters)
		{
			filters.Clear ();
			if (newFilters != null)
				filters.AddRange (newFilters);
		}

		public virtual InputTypes InputType { get; set; } = InputTypes.ClassText;
		public virtual ImeAction ImeOptions { get; set; }

		// ---- look ----

		public virtual void SetTextColor (Color color) { }
		public void SetHintTextColor (Color color) { }

		/// <summary>The text size in pixels.</summary>
		public virtual float TextSize { get; set; } = 14 * 3;
		public virtual void SetTextSize (ComplexUnitType unit, float size) => TextSize = TypedValue.ApplyDimension (unit, size, DisplayMetrics.Screen);

		public virtual void SetTypeface (Typeface tf, TypefaceStyle style) { }

		public virtual GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Start;

		/// <summary>The id of the view this text labels (for accessibility).</summary>
		public int LabelFor { get; set; }

		public void SetCursorVisible (bool visible) { }

		// ---- text change events and watchers ----

		public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
		public event EventHandler<TextChangedEventArgs> TextChanged;
		public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

		public void AddTextChangedListener (ITextWatcher watcher) => watchers.Add (watcher);

		void NotifyBeforeTextChanged (string s, int start, int count, int after)
		{
			foreach (var w in watchers.ToArray ())
				w.BeforeTextChanged (new Java.Lang.String (s), start, count, after);
			BeforeTextChanged?.Invoke (this, new TextChangedEventArgs (new Java.Lang.String (s), start, count, after));
		}

		/// <summary>Called when the text has changed (subclasses override it).</summary>
		protected virtual void OnTextChanged (Java.Lang.ICharSequence text, int start, int lengthBefore, int lengthAfter) { }

		void NotifyTextChanged (string s, int start, int before, int count)
		{
			foreach (var w in watchers.ToArray ())
				w.OnTextChanged (new Java.Lang.String (s), start, before, count);
			TextChanged?.Invoke (this, new TextChangedEventArgs (new Java.Lang.String (s), start, before, count));
		}

		void NotifyAfterTextChanged ()
		{
			var editable = new EditableText (this);
			foreach (var w in watchers.ToArray ())
				w.AfterTextChanged (editable);
			AfterTextChanged?.Invoke (this, new AfterTextChangedEventArgs (editable));
		}

		/// <summary>The view's text as an IEditable: editing it edits the view (and notifies again).</summary>
		sealed class EditableText : Java.Lang.Object, IEditable
		{
			readonly TextView view;
			public EditableText (TextView view) { this.view = view; }
			public override string ToString () => view.text;
			public int Length () => view.text.Length;
			public Java.Lang.ICharSequence SubSequenceFormatted (int start, int end) => new Java.Lang.String (view.text.Substring (start, end - start));
			public IEnumerator<char> GetEnumerator () => view.text.GetEnumerator ();
			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator () => GetEnumerator ();
		}
	}

	public class EditText : TextView
	{
		// As on Android, a text field comes with the theme's field background (its underline).
		public EditText (Context context) : base (context) { Focusable = true; FocusableInTouchMode = true; Background = new Android.Graphics.Drawables.GradientDrawable (); }
		public EditText (Context context, IAttributeSet attrs) : base (context, attrs) { Focusable = true; FocusableInTouchMode = true; Background = new Android.Graphics.Drawables.GradientDrawable (); }

		public void SetSelection (int index) => SetSelection (index, index);

		public void SetSelection (int start, int stop)
		{
			if (start < 0 || stop > Text.Length || start > Text.Length || stop < 0)
				throw new Java.Lang.IndexOutOfBoundsException ("setSelection " + start + ", " + stop + " out of bounds");
		}
	}

	public class Button : TextView
	{
		public Button (Context context) : base (context) { Clickable = true; Focusable = true; }
		public Button (Context context, IAttributeSet attrs) : base (context, attrs) { Clickable = true; Focusable = true; }
	}

	public abstract class CompoundButton : Button
	{
		bool isChecked;
		bool broadcasting;
		IOnCheckedChangeListener checkedChangeListener;

		protected CompoundButton (Context context) : base (context) { }
		protected CompoundButton (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			isChecked = attrs?.GetAttributeValue (LayoutInflater.AndroidNamespace, "checked") == "true";
		}

		public interface IOnCheckedChangeListener : IJavaObject
		{
			void OnCheckedChanged (CompoundButton buttonView, bool isChecked);
		}

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs (bool isChecked) { IsChecked = isChecked; }
			public bool IsChecked { get; }
		}

		sealed class CheckedChangeImplementor : Java.Lang.Object, IOnCheckedChangeListener
		{
			public EventHandler<CheckedChangeEventArgs> Handler;
			public void OnCheckedChanged (CompoundButton buttonView, bool isChecked) => Handler?.Invoke (buttonView, new CheckedChangeEventArgs (isChecked));
		}

		/// <summary>Setting a new value calls the checked-change listener / CheckedChange handlers.</summary>
		public virtual bool Checked {
			get => isChecked;
			set {
				if (isChecked == value)
					return;
				isChecked = value;
				if (broadcasting)
					return;
				broadcasting = true;
				try {
					checkedChangeListener?.OnCheckedChanged (this, isChecked);
				} finally {
					broadcasting = false;
				}
			}
		}

		public virtual void Toggle () => Checked = !Checked;

		/// <summary>A click toggles the button, then runs the click listener.</summary>
		public override bool PerformClick ()
		{
			Toggle ();
			base.PerformClick ();
			return true;
		}

		public event EventHandler<CheckedChangeEventArgs> CheckedChange {
			add {
				if (!(checkedChangeListener is CheckedChangeImplementor impl))
					checkedChangeListener = impl = new CheckedChangeImplementor ();
				impl.Handler += value;
			}
			remove {
				if (checkedChangeListener is CheckedChangeImplementor impl)
					impl.Handler -= value;
			}
		}
	}

	public class CheckBox : CompoundButton
	{
		public CheckBox (Context context) : base (context) { }
		public CheckBox (Context context, IAttributeSet attrs) : base (context, attrs) { }
	}

	public class Switch : CompoundButton
	{
		public Switch (Context context) : base (context) { }
		public Switch (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			TextOn = LayoutInflater.ResolveText (context, attrs?.GetAttributeValue (LayoutInflater.AndroidNamespace, "textOn")) ?? TextOn;
			TextOff = LayoutInflater.ResolveText (context, attrs?.GetAttributeValue (LayoutInflater.AndroidNamespace, "textOff")) ?? TextOff;
		}

		public string TextOn { get; set; } = "ON";
		public string TextOff { get; set; } = "OFF";
	}

	public class ProgressBar : View
	{
		public ProgressBar (Context context) : base (context) { }
		public ProgressBar (Context context, IAttributeSet attrs) : base (context, attrs) { }
		public Drawable IndeterminateDrawable { get; set; } = new ColorDrawable ();
	}
}
