// Stand-in for Android's View and ViewGroup: the view tree the app builds and the device shows.
// A view keeps what the app sets on it (id, tags, visibility, enabled state, padding, background,
// layout parameters, listeners) and its place in the tree; nothing is drawn. Clicks, touches and keys
// reach the app through PerformClick / DispatchTouchEvent / DispatchKeyEvent, as on a phone.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8,
	}

	public enum MeasureSpecMode
	{
		Unspecified = 0,
		Exactly = 1073741824,
		AtMost = -2147483648,
	}

	public interface IViewParent : IJavaObject
	{
		void RequestDisallowInterceptTouchEvent (bool disallowIntercept);
	}

	public enum FocusSearchDirection
	{
		Forward = 2,
		Right = 66,
		Down = 130,
	}

	public class View : Java.Lang.Object
	{
		static int nextGeneratedId;

		int id = -1;
		Java.Lang.Object tag;
		ViewStates visibility = ViewStates.Visible;
		bool enabled = true;
		ViewGroup.LayoutParams layoutParams;
		Drawable background;
		ViewTreeObserver observer;

		IOnClickListener clickListener;
		IOnTouchListener touchListener;
		IOnKeyListener keyListener;
		IOnFocusChangeListener focusChangeListener;

		public View (Context context) { Context = context; }
		public View (Context context, IAttributeSet attrs) : this (context) { ApplyAttributes (attrs); }
		public View (Context context, IAttributeSet attrs, int defStyleAttr) : this (context, attrs) { }
		public View (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		void ApplyAttributes (IAttributeSet attrs)
		{
			if (attrs == null)
				return;
			// Only id, visibility, enabled, tag and contentDescription are read; attributes such
			// as padding, background, clickable, focusable and minHeight are ignored, where
			// Android's View applies them.
			int idValue = attrs.GetAttributeResourceValue (LayoutInflater.AndroidNamespace, "id", -1);
			if (idValue != -1)
				id = idValue;
			switch (attrs.GetAttributeValue (LayoutInflater.AndroidNamespace, "visibility")) {
			case "invisible": visibility = ViewStates.Invisible; break;
			case "gone": visibility = ViewStates.Gone; break;
			}
			string en = attrs.GetAttributeValue (LayoutInflater.AndroidNamespace, "enabled");
			if (en != null)
				enabled = en != "false";
			string tagText = attrs.GetAttributeValue (LayoutInflater.AndroidNamespace, "tag");
			if (tagText != null)
				tag = tagText;
			string desc = attrs.GetAttributeValue (LayoutInflater.AndroidNamespace, "contentDescription");
			if (desc != null)
				ContentDescription = desc;
		}

		public Context Context { get; }

		public Android.Content.Res.Resources Resources => Context?.Resources;

		/// <summary>Inflates a layout resource (into root, when given).</summary>
		public static View Inflate (Context context, int resource, ViewGroup root) => LayoutInflater.From (context).Inflate (resource, root);

		// ---- identity and state ----

		public virtual int Id {
			get => id;
			set => id = value;
		}

		/// <summary>A new view id (1, 2, 3...: below the ids of resources).</summary>
		public static int GenerateViewId () => System.Threading.Interlocked.Increment (ref nextGeneratedId);

		public virtual Java.Lang.Object Tag {
			get => tag;
			set => tag = value;
		}

		public virtual ViewStates Visibility {
			get => visibility;
			set => visibility = value;
		}

		/// <summary>True when this view and all its ancestors are visible.</summary>
		public bool IsShown {
			get {
				for (View v = this; v != null; v = v.Parent as View)
					if (v.visibility != ViewStates.Visible)
						return false;
				return true;
			}
		}

		public virtual bool Enabled {
			get => enabled;
			set => enabled = value;
		}

		public virtual bool Clickable { get; set; }
		public virtual bool Focusable { get; set; }
		public virtual bool FocusableInTouchMode { get; set; }
		public virtual bool Selected { get; set; }
		public virtual string ContentDescription { get; set; }

		public virtual ViewGroup.LayoutParams LayoutParameters {
			get => layoutParams;
			set {
				// A null is stored as given, where Android's setLayoutParams throws
				// NullPointerException.
				layoutParams = value;
				RequestLayout ();
			}
		}

		public IViewParent Parent { get; internal set; }

		public View RootView {
			get {
				View v = this;
				while (v.Parent is View p)
					v = p;
				return v;
			}
		}

		public ViewTreeObserver ViewTreeObserver {
			get {
				// The observer lives on the current root, so listeners added while a view is
				// detached stay behind when it joins a tree; Android merges them into the window's
				// observer.
				return RootView.observer ??= new ViewTreeObserver ();
			}
		}

		// ---- looking up views ----

		public View FindViewById (int id) => FindViewTraversal (id);

		public T FindViewById<T> (int id) where T : View => (T) FindViewTraversal (id);

		/// <summary>
		/// A view's id is -1 until set, so a search for -1 matches the first view with no id;
		/// Android returns null for that id.
		/// </summary>
		internal virtual View FindViewTraversal (int id) => id == this.id ? this : null;

		// ---- background and padding ----

		public virtual Drawable Background {
			get => background;
			set => background = value;
		}

		public virtual void SetBackgroundColor (Color color) => background = new ColorDrawable (color);
		public virtual void SetBackgroundResource (int resid) => background = resid == 0 ? null : Drawable.FromResource (resid);
		public void SetBackgroundDrawable (Drawable d) => background = d;
		public virtual void SetBackground (Drawable d) => background = d;

		public int PaddingLeft { get; private set; }
		public int PaddingTop { get; private set; }
		public int PaddingRight { get; private set; }
		public int PaddingBottom { get; private set; }

		public virtual void SetPadding (int left, int top, int right, int bottom)
		{
			PaddingLeft = left;
			PaddingTop = top;
			PaddingRight = right;
			PaddingBottom = bottom;
		}

		public int MinimumHeight { get; private set; }
		public virtual void SetMinimumHeight (int minHeight) => MinimumHeight = minHeight;

		// ---- measuring and position (kept, not computed from a rendering) ----

		public int Left { get; set; }
		public int Top { get; set; }
		public int Right { get; set; }
		public int Bottom { get; set; }
		public int Width => Right - Left;
		public int Height => Bottom - Top;
		public int MeasuredWidth { get; private set; }
		public int MeasuredHeight { get; private set; }
		public virtual int ScrollX { get; set; }
		public virtual int ScrollY { get; set; }

		public static class MeasureSpec
		{
			public static int MakeMeasureSpec (int size, MeasureSpecMode mode) => (size & 0x3fffffff) | (int) mode;
			public static MeasureSpecMode GetMode (int measureSpec) => (MeasureSpecMode) (measureSpec & unchecked ((int) 0xc0000000));
			public static int GetSize (int measureSpec) => measureSpec & 0x3fffffff;
		}

		public void Measure (int widthMeasureSpec, int heightMeasureSpec) => OnMeasure (widthMeasureSpec, heightMeasureSpec);

		protected virtual void OnMeasure (int widthMeasureSpec, int heightMeasureSpec) =>
			SetMeasuredDimension (GetDefaultSize (0, widthMeasureSpec), GetDefaultSize (MinimumHeight, heightMeasureSpec));

		public static int GetDefaultSize (int size, int measureSpec) =>
			MeasureSpec.GetMode (measureSpec) == MeasureSpecMode.Unspecified ? size : MeasureSpec.GetSize (measureSpec);

		/// <summary>The size a view wants, within what the spec allows.</summary>
		public static int ResolveSize (int size, int measureSpec) =>
			MeasureSpec.GetMode (measureSpec) == MeasureSpecMode.Unspecified ? size
			: MeasureSpec.GetMode (measureSpec) == MeasureSpecMode.Exactly ? MeasureSpec.GetSize (measureSpec)
			: Math.Min (size, MeasureSpec.GetSize (measureSpec));

		protected void SetMeasuredDimension (int measuredWidth, int measuredHeight)
		{
			MeasuredWidth = measuredWidth;
			MeasuredHeight = measuredHeight;
		}

		public void Layout (int l, int t, int r, int b)
		{
			int oldW = Width, oldH = Height;
			bool changed = l != Left || t != Top || r != Right || b != Bottom;
			Left = l; Top = t; Right = r; Bottom = b;
			if (changed && (oldW != Width || oldH != Height))
				OnSizeChanged (Width, Height, oldW, oldH);
			OnLayout (changed, l, t, r, b);
		}

		protected virtual void OnLayout (bool changed, int left, int top, int right, int bottom) { }
		protected virtual void OnSizeChanged (int w, int h, int oldw, int oldh) { }
		protected virtual void OnFinishInflate () { }
		internal void FinishInflate () => OnFinishInflate ();
		protected virtual void OnDraw (Canvas canvas) { }
		protected virtual void OnScrollChanged (int l, int t, int oldl, int oldt) { }
		public virtual void ComputeScroll () { }

		public virtual void ScrollTo (int x, int y)
		{
			int oldX = ScrollX, oldY = ScrollY;
			ScrollX = x;
			ScrollY = y;
			if (oldX != x || oldY != y)
				OnScrollChanged (x, y, oldX, oldY);
		}

		public void GetLocationOnScreen (int[] location)
		{
			int x = 0, y = 0;
			for (View v = this; v != null; v = v.Parent as View) {
				x += v.Left - (v == this ? 0 : v.ScrollX);
				y += v.Top - (v == this ? 0 : v.ScrollY);
			}
			location[0] = x;
			location[1] = y;
		}

		public virtual void Invalidate () { }
		/// <summary>
		/// An empty body means no layout pass follows, so OnMeasure and OnLayout run only when
		/// Measure and Layout are called, where Android schedules a pass for the next frame.
		/// </summary>
		public virtual void RequestLayout () { }

		// ---- focus ----

		public bool HasFocus { get; private set; }

		/// <summary>Takes the focus (from the view in this window that had it).</summary>
		public bool RequestFocus ()
		{
			// Touch mode is not checked here, where Android refuses a view that is not
			// FocusableInTouchMode while in touch mode.
			if (!IsShown || !(Focusable || FocusableInTouchMode) || !enabled)
				return false;
			if (!HasFocus) {
				foreach (var v in TreeOrder (RootView))
					if (v != this && v.HasFocus)
						v.ClearFocus ();
				// Only this view is marked, where Android's hasFocus is also true for each
				// ancestor of the focused view.
				HasFocus = true;
				OnFocusChanged (true);
			}
			return true;
		}

		/// <summary>The next focusable view after this one (Right / Down / Forward) or before it (Left / Up / Backward), in the order of the tree.</summary>
		public View FocusSearch (FocusSearchDirection direction)
		{
			var all = new List<View> (TreeOrder (RootView));
			int i = all.IndexOf (this);
			bool forward = direction == FocusSearchDirection.Right || direction == FocusSearchDirection.Down || direction == FocusSearchDirection.Forward;
			// Every direction walks tree order, where Android's focus finder picks Right and Down
			// by position on screen.
			for (int j = forward ? i + 1 : i - 1; j >= 0 && j < all.Count; j += forward ? 1 : -1) {
				var v = all[j];
				if ((v.Focusable || v.FocusableInTouchMode) && v.enabled && v.IsShown)
					return v;
			}
			return null;
		}

		static IEnumerable<View> TreeOrder (View root)
		{
			yield return root;
			if (root is ViewGroup g)
				for (int i = 0; i < g.ChildCount; i++)
					foreach (var v in TreeOrder (g.GetChildAt (i)))
						yield return v;
		}

		public virtual void ClearFocus ()
		{
			if (HasFocus) {
				HasFocus = false;
				OnFocusChanged (false);
			}
		}

		void OnFocusChanged (bool hasFocus)
		{
			focusChangeListener?.OnFocusChange (this, hasFocus);
		}

		// ---- the UI thread ----

		public bool Post (Action action)
		{
			Looper.MainLooper.Enqueue (action, 0);
			return true;
		}

		// ---- animation ----

		public void StartAnimation (Android.Views.Animations.Animation animation) => animation?.Start (this);

		// ---- listeners and events ----

		public interface IOnClickListener : IJavaObject
		{
			void OnClick (View v);
		}

		public interface IOnTouchListener : IJavaObject
		{
			bool OnTouch (View v, MotionEvent e);
		}

		public interface IOnKeyListener : IJavaObject
		{
			bool OnKey (View v, Keycode keyCode, KeyEvent e);
		}

		public interface IOnFocusChangeListener : IJavaObject
		{
			void OnFocusChange (View v, bool hasFocus);
		}

		public class KeyEventArgs : EventArgs
		{
			public KeyEventArgs (bool handled, Keycode keyCode, KeyEvent e) { Handled = handled; KeyCode = keyCode; Event = e; }
			public bool Handled { get; set; }
			public Keycode KeyCode { get; }
			public KeyEvent Event { get; }
		}

		public class FocusChangeEventArgs : EventArgs
		{
			public FocusChangeEventArgs (bool hasFocus) { HasFocus = hasFocus; }
			public bool HasFocus { get; }
		}

		// The C# events stand on the Java listener, as in Mono.Android: subscribing installs one
		// implementor holding the handlers; SetOn...Listener replaces it, and the last one set wins.

		sealed class ClickImplementor : Java.Lang.Object, IOnClickListener
		{
			public EventHandler Handler;
			public void OnClick (View v) => Handler?.Invoke (v, EventArgs.Empty);
		}

		sealed class KeyImplementor : Java.Lang.Object, IOnKeyListener
		{
			public EventHandler<KeyEventArgs> Handler;
			public bool OnKey (View v, Keycode keyCode, KeyEvent ev)
			{
				var e = new KeyEventArgs (true, keyCode, ev);
				Handler?.Invoke (v, e);
				return e.Handled;
			}
		}

		sealed class FocusChangeImplementor : Java.Lang.Object, IOnFocusChangeListener
		{
			public EventHandler<FocusChangeEventArgs> Handler;
			public void OnFocusChange (View v, bool hasFocus) => Handler?.Invoke (v, new FocusChangeEventArgs (hasFocus));
		}

		public event EventHandler Click {
			add {
				if (!(clickListener is ClickImplementor impl))
					clickListener = impl = new ClickImplementor ();
				impl.Handler += value;
				Clickable = true;
			}
			remove {
				if (clickListener is ClickImplementor impl)
					impl.Handler -= value;
			}
		}

		public event EventHandler<KeyEventArgs> KeyPress {
			add {
				if (!(keyListener is KeyImplementor impl))
					keyListener = impl = new KeyImplementor ();
				impl.Handler += value;
			}
			remove {
				if (keyListener is KeyImplementor impl)
					impl.Handler -= value;
			}
		}

		public event EventHandler<FocusChangeEventArgs> FocusChange {
			add {
				if (!(focusChangeListener is FocusChangeImplementor impl))
					focusChangeListener = impl = new FocusChangeImplementor ();
				impl.Handler += value;
			}
			remove {
				if (focusChangeListener is FocusChangeImplementor impl)
					impl.Handler -= value;
			}
		}

		public virtual void SetOnTouchListener (IOnTouchListener l) => touchListener = l;

		/// <summary>True when a click listener (or Click handler) is set.</summary>
		public bool HasOnClickListeners => clickListener != null;

		/// <summary>Calls the click listener (the Click handlers), as Android's performClick does.</summary>
		public virtual bool PerformClick ()
		{
			var l = clickListener;
			if (l == null)
				return false;
			l.OnClick (this);
			return true;
		}

		/// <summary>Hands a touch to the touch listener, then to OnTouchEvent.</summary>
		public virtual bool DispatchTouchEvent (MotionEvent e)
		{
			if (touchListener != null && enabled && touchListener.OnTouch (this, e))
				return true;
			return OnTouchEvent (e);
		}

		/// <summary>
		/// The view's own touch handling: when the touch lifts, a view focusable in touch mode (a text
		/// field) takes the focus and a clickable, enabled view clicks.
		/// </summary>
		public virtual bool OnTouchEvent (MotionEvent e)
		{
			if (!(Clickable || FocusableInTouchMode))
				return false;
			// Any Up event clicks here; Android clicks only when an earlier Down pressed the view
			// and the touch neither left the view nor became a long press.
			if (enabled && e != null && e.ActionMasked == MotionEventActions.Up) {
				if (FocusableInTouchMode && !HasFocus)
					RequestFocus ();
				if (Clickable)
					PerformClick ();
			}
			return true;
		}

		/// <summary>Hands a key to the key listener, then to OnKeyDown / OnKeyUp.</summary>
		public virtual bool DispatchKeyEvent (KeyEvent e)
		{
			if (keyListener != null && enabled && keyListener.OnKey (this, e.KeyCode, e))
				return true;
			return e.Action == KeyEventActions.Down ? OnKeyDown (e.KeyCode, e) : OnKeyUp (e.KeyCode, e);
		}

		public virtual bool OnKeyDown (Keycode keyCode, KeyEvent e) => false;
		public virtual bool OnKeyUp (Keycode keyCode, KeyEvent e)
		{
			// No down is needed first: Android's onKeyDown marks the view pressed for these keys,
			// and its onKeyUp clicks only a pressed view.
			if ((keyCode == Keycode.Enter || keyCode == Keycode.DpadCenter) && enabled && Clickable)
				return PerformClick ();
			return false;
		}
	}

	public abstract class ViewGroup : View, IViewParent
	{
		readonly List<View> children = new List<View> ();

		protected ViewGroup (Context context) : base (context) { }
		protected ViewGroup (Context context, IAttributeSet attrs) : base (context, attrs) { }
		protected ViewGroup (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { }

		// ---- children ----

		public int ChildCount => children.Count;

		public View GetChildAt (int index) => index >= 0 && index < children.Count ? children[index] : null;

		public int IndexOfChild (View child) => children.IndexOf (child);

		public virtual void AddView (View child) => AddView (child, -1);

		public virtual void AddView (View child, int index)
		{
			var lp = child.LayoutParameters ?? GenerateDefaultLayoutParams ();
			AddView (child, index, lp);
		}

		public virtual void AddView (View child, LayoutParams @params) => AddView (child, -1, @params);

		public virtual void AddView (View child, int index, LayoutParams @params)
		{
			if (child == null)
				throw new Java.Lang.IllegalArgumentException ("Cannot add a null child view to a ViewGroup");
			if (child.Parent != null)
				throw new Java.Lang.IllegalStateException ("The specified child already has a parent. You must call removeView() on the child's parent first.");
			if (@params != null && !CheckLayoutParams (@params))
				@params = GenerateLayoutParams (@params);
			child.LayoutParameters = @params;
			// An index past the end appends here, where Android throws IndexOutOfBoundsException
			// for it; a negative index appends on both.
			if (index < 0 || index > children.Count)
				index = children.Count;
			children.Insert (index, child);
			child.Parent = this;
			OnViewAdded (child);
			RequestLayout ();
		}

		public virtual void RemoveView (View view)
		{
			int index = children.IndexOf (view);
			if (index >= 0)
				RemoveViewAt (index);
		}

		public virtual void RemoveViewAt (int index)
		{
			var child = children[index];
			children.RemoveAt (index);
			child.Parent = null;
			OnViewRemoved (child);
			RequestLayout ();
		}

		public virtual void RemoveAllViews ()
		{
			while (children.Count > 0)
				RemoveViewAt (children.Count - 1);
		}

		public void RemoveAllViewsInLayout () => RemoveAllViews ();

		public virtual void OnViewAdded (View child) { }
		public virtual void OnViewRemoved (View child) { }

		internal override View FindViewTraversal (int id)
		{
			if (id == Id)
				return this;
			foreach (var c in children.ToArray ()) {
				var v = c.FindViewTraversal (id);
				if (v != null)
					return v;
			}
			return null;
		}

		// ---- layout parameters ----

		protected virtual LayoutParams GenerateDefaultLayoutParams () => new LayoutParams (LayoutParams.WrapContent, LayoutParams.WrapContent);
		protected virtual LayoutParams GenerateLayoutParams (LayoutParams p) => p;
		public virtual LayoutParams GenerateLayoutParams (IAttributeSet attrs) => new LayoutParams (Context, attrs);
		protected virtual bool CheckLayoutParams (LayoutParams p) => p != null;

		/// <summary>Measures a child by its layout parameters within the parent's spec, less the parent's padding.</summary>
		protected virtual void MeasureChild (View child, int parentWidthMeasureSpec, int parentHeightMeasureSpec) =>
			child.Measure (GetChildMeasureSpec (parentWidthMeasureSpec, PaddingLeft + PaddingRight, child.LayoutParameters.Width),
				GetChildMeasureSpec (parentHeightMeasureSpec, PaddingTop + PaddingBottom, child.LayoutParameters.Height));

		// A fixed size is the child's own; match_parent takes the room left as the parent has it,
		// wrap_content at most that; where the parent's size is unspecified, so is the child's.
		public static int GetChildMeasureSpec (int spec, int padding, int childDimension)
		{
			if (childDimension >= 0)
				return MeasureSpec.MakeMeasureSpec (childDimension, MeasureSpecMode.Exactly);
			var mode = MeasureSpec.GetMode (spec);
			if (mode == MeasureSpecMode.Unspecified)
				return MeasureSpec.MakeMeasureSpec (0, MeasureSpecMode.Unspecified);
			int room = Math.Max (0, MeasureSpec.GetSize (spec) - padding);
			return MeasureSpec.MakeMeasureSpec (room, childDimension == LayoutParams.MatchParent ? mode : MeasureSpecMode.AtMost);
		}

		protected override abstract void OnLayout (bool changed, int l, int t, int r, int b);

		/// <summary>
		/// Nothing in View or ViewGroup calls this. A touch or key handed to a group goes to the
		/// group's own listener and handlers, never on to a child as on Android.
		/// </summary>
		public virtual bool OnInterceptTouchEvent (MotionEvent ev) => false;

		// No parent takes a gesture over from its child here, so the request only travels up.
		public virtual void RequestDisallowInterceptTouchEvent (bool disallowIntercept) =>
			(Parent as IViewParent)?.RequestDisallowInterceptTouchEvent (disallowIntercept);

		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public const int WrapContent = -2;

			public LayoutParams (int width, int height) { Width = width; Height = height; }
			public LayoutParams (LayoutParams source) { Width = source.Width; Height = source.Height; }
			public LayoutParams (Context c, IAttributeSet attrs)
			{
				Width = ParseSize (attrs?.GetAttributeValue (LayoutInflater.AndroidNamespace, "layout_width"), c);
				Height = ParseSize (attrs?.GetAttributeValue (LayoutInflater.AndroidNamespace, "layout_height"), c);
			}

			public int Width { get; set; }
			public int Height { get; set; }

			internal static int ParseSize (string value, Context c)
			{
				switch (value) {
				// A missing layout_width or layout_height gives WrapContent here, where Android
				// throws and asks for the attribute.
				case null: return WrapContent;
				case "match_parent":
				case "fill_parent": return MatchParent;
				case "wrap_content": return WrapContent;
				}
				return LayoutInflater.ParseDimension (value);
			}
		}

		public class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams (int width, int height) : base (width, height) { }
			public MarginLayoutParams (LayoutParams source) : base (source)
			{
				if (source is MarginLayoutParams m)
					SetMargins (m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin);
			}
			public MarginLayoutParams (Context c, IAttributeSet attrs) : base (c, attrs)
			{
				if (attrs == null)
					return;
				int all = LayoutInflater.ParseDimension (attrs.GetAttributeValue (LayoutInflater.AndroidNamespace, "layout_margin"));
				LeftMargin = TopMargin = RightMargin = BottomMargin = all;
				// A per-side margin overrides layout_margin here, where on Android a layout_margin
				// makes the per-side attributes ignored.
				string v;
				if ((v = attrs.GetAttributeValue (LayoutInflater.AndroidNamespace, "layout_marginLeft")) != null) LeftMargin = LayoutInflater.ParseDimension (v);
				if ((v = attrs.GetAttributeValue (LayoutInflater.AndroidNamespace, "layout_marginTop")) != null) TopMargin = LayoutInflater.ParseDimension (v);
				if ((v = attrs.GetAttributeValue (LayoutInflater.AndroidNamespace, "layout_marginRight")) != null) RightMargin = LayoutInflater.ParseDimension (v);
				if ((v = attrs.GetAttributeValue (LayoutInflater.AndroidNamespace, "layout_marginBottom")) != null) BottomMargin = LayoutInflater.ParseDimension (v);
			}

			public int LeftMargin { get; set; }
			public int TopMargin { get; set; }
			public int RightMargin { get; set; }
			public int BottomMargin { get; set; }

			public void SetMargins (int left, int top, int right, int bottom)
			{
				LeftMargin = left;
				TopMargin = top;
				RightMargin = right;
				BottomMargin = bottom;
			}
		}
	}
}

namespace Android.Util
{
	/// <summary>The attributes of one element of a layout file, as the inflater read them.</summary>
	public interface IAttributeSet : IJavaObject
	{
		string GetAttributeValue (string namespaceUri, string name);
		int GetAttributeResourceValue (string namespaceUri, string attribute, int defaultValue);
		bool GetAttributeBooleanValue (string namespaceUri, string attribute, bool defaultValue);
		int GetAttributeIntValue (string namespaceUri, string attribute, int defaultValue);
	}
}
