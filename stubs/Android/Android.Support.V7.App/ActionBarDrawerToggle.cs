// Stand-in for the Android Support library's ActionBarDrawerToggle (v7): ties a DrawerLayout to the
// navigation button of a Toolbar (or the action bar's home item): pressing it opens or closes the
// drawer, and it hears the drawer's events (it is the DrawerLayout's listener).
using System;
using Android.App;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Views;

namespace Android.Support.V7.App
{
	public class ActionBarDrawerToggle : Java.Lang.Object, DrawerLayout.IDrawerListener
	{
		readonly Activity activity;
		readonly DrawerLayout drawerLayout;
		readonly Android.Support.V7.Widget.Toolbar toolbar;
		readonly int openDrawerContentDescRes;
		readonly int closeDrawerContentDescRes;
		bool drawerIndicatorEnabled = true;

		public ActionBarDrawerToggle (Activity activity, DrawerLayout drawerLayout, Android.Support.V7.Widget.Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes)
		{
			this.activity = activity;
			this.drawerLayout = drawerLayout;
			this.toolbar = toolbar;
			this.openDrawerContentDescRes = openDrawerContentDescRes;
			this.closeDrawerContentDescRes = closeDrawerContentDescRes;
			if (toolbar != null)
				toolbar.NavigationClick += (s, e) => {
					if (drawerIndicatorEnabled)
						Toggle ();
				};
		}

		/// <summary>Shows the drawer indicator (the toolbar's navigation button) for the drawer's state.</summary>
		public virtual void SyncState ()
		{
			if (toolbar == null || !drawerIndicatorEnabled)
				return;
			if (toolbar.NavigationIcon == null)
				toolbar.SetNavigationIcon (new Android.Graphics.Drawables.ColorDrawable (Android.Graphics.Color.Transparent));
			toolbar.NavigationContentDescription = ContentDescription (drawerLayout.IsDrawerOpen (GravityCompat.Start));
			toolbar.NavigationIcon = toolbar.NavigationIcon;
		}

		string ContentDescription (bool open)
		{
			int res = open ? closeDrawerContentDescRes : openDrawerContentDescRes;
			try {
				return res == 0 ? null : activity.Resources.GetString (res);
			} catch (Exception) {
				return null;
			}
		}

		void Toggle ()
		{
			int lockMode = drawerLayout.GetDrawerLockMode (GravityCompat.Start);
			if (drawerLayout.IsDrawerVisible (GravityCompat.Start) && lockMode != DrawerLayout.LockModeLockedOpen)
				drawerLayout.CloseDrawer (GravityCompat.Start);
			else if (lockMode != DrawerLayout.LockModeLockedClosed)
				drawerLayout.OpenDrawer (GravityCompat.Start);
		}

		/// <summary>The home item opens or closes the drawer.</summary>
		public virtual bool OnOptionsItemSelected (IMenuItem item)
		{
			if (item != null && item.ItemId == Android.Resource.Id.Home && drawerIndicatorEnabled) {
				Toggle ();
				return true;
			}
			return false;
		}

		public virtual void OnDrawerOpened (View drawerView) => SyncState ();
		public virtual void OnDrawerClosed (View drawerView) => SyncState ();
		public virtual void OnDrawerSlide (View drawerView, float slideOffset) { }
		public virtual void OnDrawerStateChanged (int newState) { }
	}
}
