// Stand-in for Android's ActionBarNavigationMode: how an action bar navigates (plain, a list, tabs).
namespace Android.App
{
	public enum ActionBarNavigationMode
	{
		Standard = 0,
		List = 1,
		Tabs = 2,
	}
}
