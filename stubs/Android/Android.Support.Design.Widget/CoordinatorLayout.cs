// Stand-in for the Android Support Design library's CoordinatorLayout: a FrameLayout whose children's
// layout parameters can carry a Behavior (such as a BottomSheetBehavior).
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.Design.Widget
{
	public class CoordinatorLayout : FrameLayout
	{
		public CoordinatorLayout (Context context) : base (context) { }

		public override ViewGroup.LayoutParams GenerateLayoutParams (IAttributeSet attrs) => new LayoutParams (Context, attrs);
		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams () => new LayoutParams (LayoutParams.WrapContent, LayoutParams.WrapContent);
		protected override ViewGroup.LayoutParams GenerateLayoutParams (ViewGroup.LayoutParams p) => new LayoutParams (p);
		protected override bool CheckLayoutParams (ViewGroup.LayoutParams p) => p is LayoutParams;

		public abstract class Behavior : Java.Lang.Object
		{
			protected Behavior () { }
		}

		public new class LayoutParams : FrameLayout.LayoutParams
		{
			public LayoutParams (int width, int height) : base (width, height) { }
			public LayoutParams (ViewGroup.LayoutParams source) : base (source)
			{
				if (source is LayoutParams lp)
					Behavior = lp.Behavior;
			}
			public LayoutParams (Context c, IAttributeSet attrs) : base (c, attrs)
			{
				string behavior = attrs?.GetAttributeValue ("http://schemas.android.com/apk/res-auto", "layout_behavior");
				// Only a value containing BottomSheetBehavior gets a behaviour; any other is left
				// null, while the real CoordinatorLayout creates whatever class the attribute
				// names.
				if (behavior != null && behavior.Contains ("BottomSheetBehavior"))
					Behavior = new BottomSheetBehavior ();
			}

			public Behavior Behavior { get; set; }
		}
	}
}
