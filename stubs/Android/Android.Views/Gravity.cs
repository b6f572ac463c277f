// Stand-in for Android's Gravity constants (Android.Views.GravityFlags).
using System;

namespace Android.Views
{
	[Flags]
	public enum GravityFlags
	{
		CenterHorizontal = 1,
		Left = 3,
		Right = 5,
		CenterVertical = 16,
		Center = 17,
		Top = 48,
		Start = 8388611,
	}
}
