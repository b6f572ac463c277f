// Stand-in for the Android Support Design library's BottomSheetBehavior: the behaviour of a view that
// slides up from the bottom of a CoordinatorLayout. It keeps the sheet's state (expanded, collapsed,
// hidden) and tells its callback when the state changes; a hidden sheet's view is gone.
using System;
using System.Runtime.CompilerServices;
using Android.Views;

namespace Android.Support.Design.Widget
{
	public class BottomSheetBehavior : CoordinatorLayout.Behavior
	{
		public const int StateExpanded = 3;
		public const int StateCollapsed = 4;
		public const int StateHidden = 5;

		static readonly ConditionalWeakTable<View, BottomSheetBehavior> attached = new ConditionalWeakTable<View, BottomSheetBehavior> ();

		View sheet;
		int state = StateCollapsed;
		BottomSheetCallback callback;

		public BottomSheetBehavior () { }

		public abstract class BottomSheetCallback : Java.Lang.Object
		{
			protected BottomSheetCallback () { }
			public abstract void OnSlide (View bottomSheet, float slideOffset);
			public abstract void OnStateChanged (View bottomSheet, int newState);
		}

		/// <summary>The behaviour of a child of a CoordinatorLayout (from its layout parameters).</summary>
		public static BottomSheetBehavior From (View view)
		{
			if (view.LayoutParameters is CoordinatorLayout.LayoutParams lp) {
				if (lp.Behavior is BottomSheetBehavior b) {
					b.sheet = view;
					return b;
				}
				throw new ArgumentException ("The view is not associated with BottomSheetBehavior");
			}
			// A sheet outside a CoordinatorLayout keeps its behaviour here.
			var behavior = attached.GetValue (view, v => new BottomSheetBehavior ());
			behavior.sheet = view;
			return behavior;
		}
		public bool Hideable { get; set; }

		public int State {
			get => state;
			set {
				if (value == state)
					return;
				if (value == StateHidden && !Hideable)
					throw new ArgumentException ("Illegal state argument: " + value);
				state = value;
				if (sheet != null)
					sheet.Visibility = value == StateHidden ? ViewStates.Gone : ViewStates.Visible;
				if (sheet != null && callback != null) {
					callback.OnSlide (sheet, value == StateExpanded ? 1f : value == StateCollapsed ? 0f : -1f);
					callback.OnStateChanged (sheet, value);
				}
			}
		}

		public void SetBottomSheetCallback (BottomSheetCallback callback) => this.callback = callback;
	}
}
