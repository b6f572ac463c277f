// Stand-in for Android's ContextThemeWrapper: a context with a theme (the base of activities).
using System;
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
	public class ContextThemeWrapper : ContextWrapper
	{
		public ContextThemeWrapper () { }
		public ContextThemeWrapper (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
	}
}
