// Stand-in for the Android Support library's AppCompatActivity (v7): a FragmentActivity with an
// action bar. The action bar is either a Toolbar of the layout (SetSupportActionBar) or, when the app
// asks for SupportActionBar without one, a bar of the window: a view put first in the activity's
// content frame (title, up button, navigation tabs) so the device shows it.
using Android.Support.V4.App;
using Android.Views;

namespace Android.Support.V7.App
{
	public class AppCompatActivity : FragmentActivity
	{
		ActionBar actionBar;

		public AppCompatActivity () { }

		public ActionBar SupportActionBar {
			get {
				if (actionBar == null) {
					var bar = new WindowDecorActionBar (this);
					actionBar = bar;
					bar.AttachToContent ();
				}
				return actionBar;
			}
		}

		public void SetSupportActionBar (Android.Support.V7.Widget.Toolbar toolbar)
		{
			if (actionBar is WindowDecorActionBar decor)
				decor.DetachFromContent ();
			actionBar = toolbar == null ? null : new ToolbarActionBar (toolbar, this);
		}

		public override void SetContentView (int layoutResID)
		{
			base.SetContentView (layoutResID);
			(actionBar as WindowDecorActionBar)?.AttachToContent ();
		}

		public override void SetContentView (View view)
		{
			base.SetContentView (view);
			(actionBar as WindowDecorActionBar)?.AttachToContent ();
		}

		public override void SupportInvalidateOptionsMenu () => InvalidateOptionsMenu ();

		public override bool OnMenuItemSelected (int featureId, IMenuItem item)
		{
			if (base.OnMenuItemSelected (featureId, item))
				return true;
			if (item != null && item.ItemId == Android.Resource.Id.Home && actionBar != null
				&& (actionBar.DisplayOptions & ActionBar.DisplayHomeAsUp) != 0)
				return OnSupportNavigateUp ();
			return false;
		}

		/// <summary>The up button of the action bar was pressed (and OnOptionsItemSelected did not take it).</summary>
		public virtual bool OnSupportNavigateUp () => false;

		/// <summary>What the action bar's up (home) button does: the activity's home menu item.</summary>
		internal void NavigateHome ()
		{
			var item = new MenuItem (0, Android.Resource.Id.Home, 0, "");
			OnMenuItemSelected (0, item);
		}
	}
}
