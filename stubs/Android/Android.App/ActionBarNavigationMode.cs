// Stand-in for Android's ActionBarNavigationMode: how an action bar navigates (plain, a list, tabs).
namespace Android.App
{
	public enum ActionBarNavigationMode
	{
		Tabs = 2,
	}
}
