// Stands in for the Appboy SDK's news feed fragment (com.appboy.ui.AppboyFeedFragment). There is
// no Appboy server, so the feed has no cards: whatever category it is set to, the fragment shows
// the SDK's empty-feed text.
using Android.OS;
using Android.Views;
using Android.Widget;
using Com.Appboy.Enums;

namespace Com.Appboy.UI
{
	public class AppboyFeedFragment : Android.Support.V4.App.Fragment
	{
		public AppboyFeedFragment () { }

		public void SetCategory (CardCategory category) { }

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var empty = new TextView (inflater?.Context ?? Activity);
			empty.Text = "We have no updates. Please check again later.";
			return empty;
		}
	}
}
