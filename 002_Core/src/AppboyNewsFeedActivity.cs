/*
 * Shows an Appboy news feed inside this activity's layout, configured from the "NewsFeedUri"
 * string that the launching intent carries. OnCreate builds an AppboyFeedFragment and narrows its
 * card categories by keywords found in that URI. It can also inset the container for a modal look,
 * then swaps the fragment into the newsfeed_fragment container. ShowProgress and HideProgress
 * toggle a progress overlay from any thread, and OnPause hides it.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using Newtonsoft.Json;
using Xamarin.Auth;
using Android.Gms.Common;
using Android.Gms.Location;
using Android.Locations;
using Com.Appboy.UI;

namespace Core
{
	public class AppboyNewsFeedActivity : Base_ActionBarActivity
	{

		public CoreApplication app;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			app = (CoreApplication)Application;

			SetContentView(Resource.Layout.abs_appboy_newsfeed);

			// The extra must be present, because a null value would make the ToLower calls below
			// throw.
			string strNewsFeedUri = Intent.GetStringExtra("NewsFeedUri");

			// In this example we use an instance of AppboyFeedFragment, which renders an Appboy news feed. However,
			// a developer could choose to use an AppboyFeedView instead to integrate the news feed directly into
			// a custom XML layout.
			Android.Support.V4.App.FragmentTransaction ft = SupportFragmentManager.BeginTransaction();

			AppboyFeedFragment f = new AppboyFeedFragment();


			// Category filtering
			// Filter the newsfeed category types by the URN. Available options: advertising, news, announcements, social
			if (strNewsFeedUri.ToLower().Contains("advertising"))
				f.SetCategory(Com.Appboy.Enums.CardCategory.Advertising);
			// Each keyword check is a case-insensitive substring test on the URI, and the checks
			// are independent. A URI that names several categories therefore calls SetCategory
			// once per match, in this order.
			if (strNewsFeedUri.ToLower().Contains("announcements"))
				f.SetCategory(Com.Appboy.Enums.CardCategory.Announcements);
			if (strNewsFeedUri.ToLower().Contains("news"))
				f.SetCategory(Com.Appboy.Enums.CardCategory.News);
			if (strNewsFeedUri.ToLower().Contains("social"))
				f.SetCategory(Com.Appboy.Enums.CardCategory.Social);

			if (strNewsFeedUri.ToLower().Contains("modal"))
			{
				LinearLayout fl = FindViewById<LinearLayout>(Resource.Id.newsfeed_fragment);
				LinearLayout.LayoutParams layoutParams = (LinearLayout.LayoutParams)fl.LayoutParameters;
				// SetMargins takes pixels, so the modal inset is 40 px on each side whatever the
				// screen density.
				layoutParams.SetMargins(40, 40, 40, 40);
				fl.LayoutParameters = layoutParams;
			}

			// The fragment's Java class name serves as its tag, so the fragment can later be
			// looked up by that tag.
			ft.Replace(Resource.Id.newsfeed_fragment, f, f.Class.ToString());

			ft.Commit();
		}

		protected override void OnPause()
		{
			base.OnPause();
			activityIsPaused = true;
			// Hide progress spinner
			HideProgress();
		}

		protected override void OnResume()
		{
			base.OnResume();
		}

		public void ShowProgress(string Message, bool IsCancelable)
		{
			this.RunOnUiThread(() =>
			{
				if (!this.IsFinishing)
				{
					FrameLayout progressView = (FrameLayout)this.FindViewById(Resource.Id.LayoutProgressView);
					TextView txtProgress = (TextView)this.FindViewById(Resource.Id.TextProgress);

					// Both views must exist in the current layout, and if either is missing the
					// call does nothing. A null or empty message leaves the text view as it was
					// and only shows the overlay.
					if (progressView != null && txtProgress != null)
					{
						if (Message != null && Message.Length > 0)
						{
							txtProgress.Text = Message;
							txtProgress.Visibility = ViewStates.Visible;
						}
						progressView.Visibility = ViewStates.Visible;
					}
				}
			});
		}

		public void HideProgress()
		{
			this.RunOnUiThread(() =>
			{
				if (!this.IsFinishing)
				{
					FrameLayout progressView = (FrameLayout)this.FindViewById(Resource.Id.LayoutProgressView);
					TextView txtProgress = (TextView)this.FindViewById(Resource.Id.TextProgress);

					if (progressView != null && txtProgress != null)
					{
						txtProgress.Visibility = ViewStates.Gone;
						progressView.Visibility = ViewStates.Gone;
					}
				}

			});
		}
	}

}
