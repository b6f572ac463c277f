// Stand-in for Android's ContextThemeWrapper: a context with a theme (the base of activities).
using Android.Content;

namespace Android.Views
{
	public class ContextThemeWrapper : ContextWrapper
	{
		public ContextThemeWrapper () { }
	}
}
