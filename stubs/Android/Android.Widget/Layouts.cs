// Stand-in for Android's layout containers (LinearLayout, RelativeLayout, FrameLayout, ScrollView,
// TwoLineListItem): they keep their children and the layout parameters set on them; nothing is
// measured on a screen.
using System;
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
			if (attrs?.GetAttributeValue (LayoutInflater.AndroidNamespace, "orientation") == "vertical")
				Orientation = Orientation.Vertical;
		}
		public LinearLayout (Context context, IAttributeSet attrs, int defStyleAttr) : this (context, attrs) { }

		public virtual Orientation Orientation { get; set; }
		public GravityFlags Gravity { get; private set; } = GravityFlags.Start | GravityFlags.Top;
		public virtual void SetGravity (GravityFlags gravity) => Gravity = gravity;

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
				if (p is LayoutParams lp) {
					Weight = lp.Weight;
					Gravity = lp.Gravity;
				}
			}
			public LayoutParams (MarginLayoutParams source) : this ((ViewGroup.LayoutParams) source) { }
			public LayoutParams (Context c, IAttributeSet attrs) : base (c, attrs)
			{
				if (float.TryParse (attrs?.GetAttributeValue (LayoutInflater.AndroidNamespace, "layout_weight"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float w))
					Weight = w;
			}
			public float Weight { get; set; }
			public GravityFlags Gravity { get; set; } = (GravityFlags) (-1);
		}
	}

	public enum LayoutRules
	{
		LeftOf = 0,
		RightOf = 1,
		Above = 2,
		Below = 3,
		AlignBaseline = 4,
		AlignLeft = 5,
		AlignTop = 6,
		AlignRight = 7,
		AlignBottom = 8,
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
		public const int True = -1;

		public RelativeLayout (Context context) : base (context) { }
		public RelativeLayout (Context context, IAttributeSet attrs) : base (context, attrs) { }

		public GravityFlags Gravity { get; private set; } = GravityFlags.Start | GravityFlags.Top;
		public virtual void SetVerticalGravity (GravityFlags verticalGravity) =>
			Gravity = (Gravity & ~GravityFlags.FillVertical) | (verticalGravity & GravityFlags.FillVertical);

		protected override void OnLayout (bool changed, int l, int t, int r, int b) { }

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams () => new LayoutParams (LayoutParams.WrapContent, LayoutParams.WrapContent);
		public override ViewGroup.LayoutParams GenerateLayoutParams (IAttributeSet attrs) => new LayoutParams (Context, attrs);
		protected override ViewGroup.LayoutParams GenerateLayoutParams (ViewGroup.LayoutParams p) => new LayoutParams (p);
		protected override bool CheckLayoutParams (ViewGroup.LayoutParams p) => p is LayoutParams;

		public new class LayoutParams : MarginLayoutParams
		{
			readonly int[] rules = new int[16];

			public LayoutParams (int width, int height) : base (width, height) { }
			public LayoutParams (ViewGroup.LayoutParams source) : base (source)
			{
				if (source is LayoutParams lp)
					Array.Copy (lp.rules, rules, rules.Length);
			}
			public LayoutParams (Context c, IAttributeSet attrs) : base (c, attrs)
			{
				if (attrs == null)
					return;
				foreach (LayoutRules rule in Enum.GetValues (typeof (LayoutRules))) {
					string name = "layout_" + RuleAttribute (rule);
					string value = attrs.GetAttributeValue (LayoutInflater.AndroidNamespace, name);
					if (value == null)
						continue;
					rules[(int) rule] = value == "true" ? True : value == "false" ? 0 : attrs.GetAttributeResourceValue (LayoutInflater.AndroidNamespace, name, 0);
				}
			}

			static string RuleAttribute (LayoutRules rule) => rule switch {
				LayoutRules.LeftOf => "toLeftOf",
				LayoutRules.RightOf => "toRightOf",
				_ => char.ToLowerInvariant (rule.ToString ()[0]) + rule.ToString ().Substring (1),
			};

			public void AddRule (LayoutRules verb) => rules[(int) verb] = True;
			public void AddRule (LayoutRules verb, int subject) => rules[(int) verb] = subject;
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
