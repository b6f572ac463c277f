// Stand-in for the Android Support library's SearchView (v7). The app keeps one in a field, but no
// layout or code of the app makes one, so it holds nothing.
using Android.Content;
using Android.Widget;

namespace Android.Support.V7.Widget
{
	public class SearchView : LinearLayout
	{
		public SearchView (Context context) : base (context) { }
	}
}
