// Stand-in for the Android Support library's CardView (v7): a FrameLayout drawn as a card.
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Android.Support.V7.Widget
{
	public class CardView : FrameLayout
	{
		public CardView (Context context) : base (context) { }
		public CardView (Context context, IAttributeSet attrs) : base (context, attrs) { }
	}
}
