// Stand-in for the Android Support library's DrawerLayout (v4): a layout whose first child is the
// content and whose drawers (children with layout_gravity start/end, or else the children after the
// first) slide in from the side. A closed drawer is invisible, as on Android; opening and closing
// tell the drawer listeners. A finger from the screen's edge dragged inwards opens the drawer on that
// side unless it is locked.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.Widget
{
	using View = Android.Views.View;

	public class DrawerLayout : ViewGroup
	{
		public const int LockModeUnlocked = 0;
		public const int LockModeLockedClosed = 1;
		public const int LockModeLockedOpen = 2;
		public const int LockModeLocked = LockModeLockedClosed;

		readonly List<IDrawerListener> listeners = new List<IDrawerListener> ();
		readonly HashSet<View> openDrawers = new HashSet<View> ();
		int lockModeStart = LockModeUnlocked, lockModeEnd = LockModeUnlocked;

		public DrawerLayout (Context context) : base (context) { }
		public DrawerLayout (Context context, IAttributeSet attrs) : base (context, attrs) { }

		/// <summary>
		/// Children are not positioned in this stub, while the library lays out the content to fill
		/// the layout and each drawer at its edge.
		/// </summary>
		protected override void OnLayout (bool changed, int l, int t, int r, int b) { }

		public interface IDrawerListener : IJavaObject
		{
			void OnDrawerClosed (View drawerView);
			void OnDrawerOpened (View drawerView);
			void OnDrawerSlide (View drawerView, float slideOffset);
		}

		public void SetDrawerListener (IDrawerListener listener)
		{
			// This drops every listener, including those given to AddDrawerListener; the library
			// removes only the listener that an earlier SetDrawerListener call set.
			listeners.Clear ();
			if (listener != null)
				listeners.Add (listener);
		}

		public void AddDrawerListener (IDrawerListener listener)
		{
			if (listener != null && !listeners.Contains (listener))
				listeners.Add (listener);
		}

		// ---- drawers ----

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams (int width, int height) : base (width, height) { }
			public LayoutParams (int width, int height, int gravity) : base (width, height) { Gravity = gravity; }
			public LayoutParams (ViewGroup.LayoutParams source) : base (source)
			{
				if (source is LayoutParams lp)
					Gravity = lp.Gravity;
			}
			public LayoutParams (Context c, IAttributeSet attrs) : base (c, attrs)
			{
				Gravity = ParseGravity (attrs?.GetAttributeValue (LayoutInflater.AndroidNamespace, "layout_gravity"));
			}
			public int Gravity { get; set; }
		}

		static int ParseGravity (string value)
		{
			if (string.IsNullOrEmpty (value))
				return 0;
			int g = 0;
			foreach (var part in value.Split ('|'))
				switch (part.Trim ()) {
				case "start": g |= GravityCompat.Start; break;
				case "end": g |= GravityCompat.End; break;
				case "left": g |= (int) GravityFlags.Left; break;
				case "right": g |= (int) GravityFlags.Right; break;
				}
			return g;
		}

		public override ViewGroup.LayoutParams GenerateLayoutParams (IAttributeSet attrs) => new LayoutParams (Context, attrs);
		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams () => new LayoutParams (LayoutParams.MatchParent, LayoutParams.MatchParent);
		protected override ViewGroup.LayoutParams GenerateLayoutParams (ViewGroup.LayoutParams p) => new LayoutParams (p);
		protected override bool CheckLayoutParams (ViewGroup.LayoutParams p) => p is LayoutParams;

		/// <summary>
		/// Start is treated as left and end as right whatever the layout direction, while the
		/// library resolves start and end by the layout direction.
		/// </summary>
		static int Side (int gravity)
		{
			int g = gravity & GravityCompat.RelativeHorizontalGravityMask;
			if (g == GravityCompat.Start || g == (int) GravityFlags.Left)
				return GravityCompat.Start;
			if (g == GravityCompat.End || g == (int) GravityFlags.Right)
				return GravityCompat.End;
			return 0;
		}

		int DrawerSide (View child)
		{
			if (child?.LayoutParameters is LayoutParams lp && lp.Gravity != 0)
				return Side (lp.Gravity);
			// Without gravities on the children, the children after the content are drawers.
			bool anyGravity = false;
			for (int i = 0; i < ChildCount; i++)
				if (GetChildAt (i).LayoutParameters is LayoutParams p && p.Gravity != 0)
					anyGravity = true;
			if (!anyGravity && IndexOfChild (child) > 0)
				return IndexOfChild (child) == 1 ? GravityCompat.Start : GravityCompat.End;
			return 0;
		}

		bool IsDrawerView (View child) => DrawerSide (child) != 0;

		View FindDrawer (int gravity)
		{
			int side = Side (gravity);
			for (int i = 0; i < ChildCount; i++) {
				var child = GetChildAt (i);
				if (DrawerSide (child) == side)
					return child;
			}
			return null;
		}

		View RequireDrawer (int gravity)
		{
			var drawer = FindDrawer (gravity);
			if (drawer == null)
				throw new ArgumentException ("No drawer view found with gravity " + (Side (gravity) == GravityCompat.End ? "RIGHT" : "LEFT"));
			return drawer;
		}

		public override void OnViewAdded (View child)
		{
			base.OnViewAdded (child);
			if (IsDrawerView (child) && !openDrawers.Contains (child))
				child.Visibility = ViewStates.Invisible;
		}

		protected override void OnFinishInflate ()
		{
			base.OnFinishInflate ();
			for (int i = 0; i < ChildCount; i++) {
				var child = GetChildAt (i);
				if (IsDrawerView (child) && !openDrawers.Contains (child))
					child.Visibility = ViewStates.Invisible;
			}
		}

		public void OpenDrawer (int gravity) => OpenDrawer (RequireDrawer (gravity));

		/// <summary>
		/// The drawer opens at once, and listeners hear a single slide of 1 and then opened; the
		/// library animates the slide and reports each offset along the way.
		/// </summary>
		public void OpenDrawer (View drawerView)
		{
			if (!IsDrawerView (drawerView))
				throw new ArgumentException ("View " + drawerView + " is not a sliding drawer");
			if (openDrawers.Contains (drawerView))
				return;
			openDrawers.Add (drawerView);
			drawerView.Visibility = ViewStates.Visible;
			foreach (var l in listeners.ToList ()) {
				l.OnDrawerSlide (drawerView, 1f);
				l.OnDrawerOpened (drawerView);
			}
		}

		public void CloseDrawer (int gravity) => CloseDrawer (RequireDrawer (gravity));

		public void CloseDrawer (View drawerView)
		{
			if (!IsDrawerView (drawerView))
				throw new ArgumentException ("View " + drawerView + " is not a sliding drawer");
			if (!openDrawers.Remove (drawerView))
				return;
			drawerView.Visibility = ViewStates.Invisible;
			foreach (var l in listeners.ToList ()) {
				l.OnDrawerSlide (drawerView, 0f);
				l.OnDrawerClosed (drawerView);
			}
		}

		public void CloseDrawers ()
		{
			foreach (var d in openDrawers.ToList ())
				CloseDrawer (d);
		}

		public bool IsDrawerOpen (int drawerGravity)
		{
			var drawer = FindDrawer (drawerGravity);
			return drawer != null && IsDrawerOpen (drawer);
		}

		public bool IsDrawerOpen (View drawer) => openDrawers.Contains (drawer);
		public bool IsDrawerVisible (int drawerGravity) => IsDrawerOpen (drawerGravity);

		public void SetDrawerLockMode (int lockMode)
		{
			lockModeStart = lockModeEnd = lockMode;
			if (lockMode == LockModeLockedClosed)
				CloseDrawers ();
			else if (lockMode == LockModeLockedOpen) {
				var s = FindDrawer (GravityCompat.Start);
				if (s != null)
					OpenDrawer (s);
				var e = FindDrawer (GravityCompat.End);
				if (e != null)
					OpenDrawer (e);
			}
		}

		public int GetDrawerLockMode (int edgeGravity) => Side (edgeGravity) == GravityCompat.End ? lockModeEnd : lockModeStart;

		// ---- the edge swipe ----

		const float EdgeSize = 20f * 3, OpenDistance = 64f * 3;
		float downX = float.NaN;

		/// <summary>Down at an edge starts a swipe (a tap is not the drawer's); the finger lifted far enough inwards opens the drawer there.</summary>
		public override bool OnTouchEvent (MotionEvent ev)
		{
			// A tap on the content never closes an open drawer in this stub, and the drawer shows
			// only when the finger is lifted; the library closes drawers on such a tap and lets
			// the drawer follow the finger.
			if (ev.ActionMasked == MotionEventActions.Down) {
				int width = Context.Resources.DisplayMetrics.WidthPixels;
				downX = ev.GetX () <= EdgeSize || ev.GetX () >= width - EdgeSize ? ev.GetX () : float.NaN;
				return false;
			}
			if (ev.ActionMasked != MotionEventActions.Up || float.IsNaN (downX))
				return false;
			int side = downX <= EdgeSize ? GravityCompat.Start : GravityCompat.End;
			float inwards = side == GravityCompat.Start ? ev.GetX () - downX : downX - ev.GetX ();
			var drawer = FindDrawer (side);
			downX = float.NaN;
			if (inwards < OpenDistance || drawer == null || GetDrawerLockMode (side) != LockModeUnlocked)
				return false;
			OpenDrawer (drawer);
			return true;
		}
	}
}
