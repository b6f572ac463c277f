// Stand-in for Android's input-method types: the IME actions of a text field and the soft-keyboard
// manager. The device has no on-screen keyboard: it types into the views itself.
using System;

namespace Android.Views.InputMethods
{
	[Flags]
	public enum ImeAction
	{
		None = 1,
		Go = 2,
		Search = 3,
		Send = 4,
		Next = 5,
	}

	[Flags]
	public enum ShowFlags
	{
		Implicit = 1,
	}

	/// <summary>The device's input-method manager (what Context.InputMethodService gives).</summary>
	public sealed class InputMethodManager : Java.Lang.Object
	{
		public static readonly InputMethodManager Instance = new InputMethodManager ();

		InputMethodManager () { }

		public bool ShowSoftInput (View view, ShowFlags flags) => true;
	}
}
