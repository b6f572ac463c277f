// Stand-in for Android's layout containers (LinearLayout, RelativeLayout, FrameLayout, ScrollView,
// TwoLineListItem): they keep their children and the layout parameters set on them; nothing is
// measured on a screen.
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public enum Orientation
	{
		Horizontal = 0,
		Vertical = 1,
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout (Context context) : base (context) { }
		public FrameLayout (Context context, IAttributeSet attrs) : base (context, attrs) { }
		public FrameLayout (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { }

		protected override void OnLayout (bool changed, int left, int top, int right, int bottom) { }

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams () => new LayoutParams (LayoutParams.MatchParent, LayoutParams.MatchParent);
		public override ViewGroup.LayoutParams GenerateLayoutParams (IAttributeSet attrs) => new LayoutParams (Context, attrs);
		protected override ViewGroup.LayoutParams GenerateLayoutParams (ViewGroup.LayoutParams p) =>
			p is MarginLayoutParams m ? new LayoutParams (m) : new LayoutParams (p);
		protected override bool CheckLayoutParams (ViewGroup.LayoutParams p) => p is LayoutParams;

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams (int width, int height) : base (width, height) { }
			public LayoutParams (ViewGroup.LayoutParams source) : base (source) { }
			public LayoutParams (Context c, IAttributeSet attrs) : base (c, attrs) { }
		}
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout (Context context) : base (context) { }
		public LinearLayout (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			// Only an orientation of "vertical" is read from the attributes, and gravity and the
			// other layout attributes are ignored, unlike Android's LinearLayout.
			if (attrs?.GetAttributeValue (LayoutInflater.AndroidNamespace, "orientation") == "vertical")
				Orientation = Orientation.Vertical;
		}
		public LinearLayout (Context context, IAttributeSet attrs, int defStyleAttr) : this (context, attrs) { }

		public virtual Orientation Orientation { get; set; }
		/// <summary>
		/// The gravity is dropped in this stub, while Android keeps it and uses it to place
		/// children.
		/// </summary>
		public virtual void SetGravity (GravityFlags gravity) { }

		protected override void OnLayout (bool changed, int l, int t, int r, int b) { }

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams () =>
			Orientation == Orientation.Horizontal
				? new LayoutParams (LayoutParams.WrapContent, LayoutParams.WrapContent)
				: new LayoutParams (LayoutParams.MatchParent, LayoutParams.WrapContent);
		public override ViewGroup.LayoutParams GenerateLayoutParams (IAttributeSet attrs) => new LayoutParams (Context, attrs);
		protected override ViewGroup.LayoutParams GenerateLayoutParams (ViewGroup.LayoutParams p) =>
			p is MarginLayoutParams m ? new LayoutParams (m) : new LayoutParams (p);
		protected override bool CheckLayoutParams (ViewGroup.LayoutParams p) => p is LayoutParams;

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams (int width, int height) : base (width, height) { }
			public LayoutParams (ViewGroup.LayoutParams p) : base (p)
			{
				if (p is LayoutParams lp)
					Weight = lp.Weight;
			}
			public LayoutParams (MarginLayoutParams source) : this ((ViewGroup.LayoutParams) source) { }
			public LayoutParams (Context c, IAttributeSet attrs) : base (c, attrs)
			{
				// Only layout_weight is read here, while Android's LinearLayout.LayoutParams also
				// reads layout_gravity from the attributes.
				if (float.TryParse (attrs?.GetAttributeValue (LayoutInflater.AndroidNamespace, "layout_weight"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float w))
					Weight = w;
			}
			public float Weight { get; set; }
		}
	}

	public enum LayoutRules
	{
		LeftOf = 0,
		RightOf = 1,
		Below = 3,
		AlignParentLeft = 9,
		AlignParentTop = 10,
		AlignParentRight = 11,
		AlignParentBottom = 12,
		CenterInParent = 13,
		CenterHorizontal = 14,
		CenterVertical = 15,
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout (Context context) : base (context) { }
		public RelativeLayout (Context context, IAttributeSet attrs) : base (context, attrs) { }

		public virtual void SetVerticalGravity (GravityFlags verticalGravity) { }

		protected override void OnLayout (bool changed, int l, int t, int r, int b) { }

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams () => new LayoutParams (LayoutParams.WrapContent, LayoutParams.WrapContent);
		public override ViewGroup.LayoutParams GenerateLayoutParams (IAttributeSet attrs) => new LayoutParams (Context, attrs);
		protected override ViewGroup.LayoutParams GenerateLayoutParams (ViewGroup.LayoutParams p) => new LayoutParams (p);
		protected override bool CheckLayoutParams (ViewGroup.LayoutParams p) => p is LayoutParams;

		// Nothing is placed on a screen, so the rules that place a child are not kept.
		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams (int width, int height) : base (width, height) { }
			public LayoutParams (ViewGroup.LayoutParams source) : base (source) { }
			public LayoutParams (Context c, IAttributeSet attrs) : base (c, attrs) { }

			public void AddRule (LayoutRules verb) { }
			public void AddRule (LayoutRules verb, int subject) { }
		}
	}

	public class ScrollView : FrameLayout
	{
		public ScrollView (Context context) : base (context) { }
		public ScrollView (Context context, IAttributeSet attrs) : base (context, attrs) { }
		public ScrollView (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { }

		public override void AddView (View child, int index, ViewGroup.LayoutParams @params)
		{
			if (ChildCount > 0)
				throw new Java.Lang.IllegalStateException ("ScrollView can host only one direct child");
			base.AddView (child, index, @params);
		}
	}

	/// <summary>The two-line row of Android's simple_list_item_2 (text1 over text2).</summary>
	public class TwoLineListItem : RelativeLayout
	{
		/// <summary>
		/// Unlike Android's TwoLineListItem, this one has no Text1 or Text2 properties for its two
		/// text views.
		/// </summary>
		public TwoLineListItem (Context context) : base (context) { }
	}
}

namespace Android.Widget
{
	public class AbsoluteLayout : ViewGroup
	{
		public AbsoluteLayout (Context context) : base (context) { }
		public AbsoluteLayout (Context context, IAttributeSet attrs) : base (context, attrs) { }

		protected override void OnLayout (bool changed, int l, int t, int r, int b) { }
	}
}
