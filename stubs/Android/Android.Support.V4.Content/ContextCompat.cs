// Stand-in for the Android Support library's ContextCompat (v4): permission checks, colours and
// drawables of the context (answered by the context itself).
using System;
using Android.Content;
using Android.Content.PM;

namespace Android.Support.V4.Content
{
	public class ContextCompat : Java.Lang.Object
	{
		protected ContextCompat () { }

		public static Permission CheckSelfPermission (Context context, string permission)
		{
			if (permission == null)
				throw new ArgumentNullException (nameof (permission), "permission is null");
			return context.CheckSelfPermission (permission);
		}

		public static int GetColor (Context context, int id) => (int) context.Resources.GetColor (id);
	}
}
