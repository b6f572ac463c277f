// Stands in for the Appboy SDK's news feed fragment (com.appboy.ui.AppboyFeedFragment). There is
// no Appboy server, so the feed has no cards: the fragment shows the SDK's empty-feed text and
// keeps the category it was set to.
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Com.Appboy.Enums;

namespace Com.Appboy.UI
{
	public class AppboyFeedFragment : Android.Support.V4.App.Fragment
	{
		public AppboyFeedFragment () { }

		/// <summary>The category of cards the feed shows (null: all).</summary>
		public CardCategory Category { get; private set; }

		public void SetCategory (CardCategory category) => Category = category;

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var empty = new TextView (inflater?.Context ?? Activity);
			empty.Text = "We have no updates. Please check again later.";
			return empty;
		}
	}
}
