/*
 * Hosts a panel (id view_slider) that a ViewDragHelper drags vertically between an open top,
 * targetOrigY (sliderMinHeight of the activity height), and a closed top, mVerticalRange
 * (sliderMaxHeight of this layout's height). A drag can start only inside a band that begins at
 * the tab layout's top. The band is tab-height tall while the panel is open and pager-height tall
 * while it is closed or being dragged. lastState, true meaning open, is re-applied on every global
 * layout so layout passes keep the panel in place. Most state is static, so it is shared by all
 * instances and read directly by the nested callback. OnFinishInflate creates the helper, and Init
 * must set the activity before the first size change, since OnSizeChanged calls it.
 */
using System;
using Android.Content;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Core
{
    public class SliderLayout : RelativeLayout
    {
        /// <summary>
        /// Closed top and also the drag range; with a height of 1000 and sliderMaxHeight 0.8 it is
        /// 800.
        /// </summary>
        internal static int mVerticalRange;

        /// <summary>
        /// Open top; with an activity height of 1000 and sliderMinHeight 0.2 it is 200.
        /// </summary>
        internal static int targetOrigY;

        internal static bool lastState;

        private TabLayout tabLayout;

        private ViewPager viewPager;

        /// <summary>
        /// Both fractions are overwritten by Init.
        /// </summary>
        internal static double sliderMinHeight = 0.2;

        internal static double sliderMaxHeight = 0.8;

        public bool Paused
        {
            get; set;
        }

        /// <summary>
        /// Fling speed, in pixels per second as ViewDragHelper reports it, above which the
        /// direction of travel decides the state regardless of position.
        /// </summary>
        private const double AUTO_OPEN_SPEED_LIMIT = 1000.0;

        private static ViewDragHelper mDragHelper;

        /// <summary>
        /// Last top reported by the helper for the dragged panel.
        /// </summary>
        private static int mDraggingBorder;

        private View targetView;

        public CycleHireActivity cycleHireActivity;

        private static int tablayoutHeight = 0;

        private static int pagerHeight = 0;

        /// <summary>
        /// Height of the touch band used by isTabLayoutTarget.
        /// </summary>
        private static int draggableHeight = 0;

        public SliderLayout(Context context, IAttributeSet attributeSet)
            : base(context, attributeSet)
        {}

        public void Init(View slideView, bool showOpen, float activityHeightPx, double _sliderMinHeight, double _sliderMaxHeight, CycleHireActivity _activity)
        {
            cycleHireActivity = _activity;
            sliderMinHeight = _sliderMinHeight;
            sliderMaxHeight = _sliderMaxHeight;
            targetView = slideView;
            lastState = showOpen;
            // Places the panel at the open top immediately and records that top as the open
            // position.
            targetOrigY = targetView.Top = (int)(activityHeightPx * sliderMinHeight);

            targetView.ViewTreeObserver.GlobalLayout += OnLayoutChanged;
        }

        /// <summary>
        /// Runs on every global layout. A layout pass resets the panel's position, so its top is
        /// set again from lastState. This also resets the draggable band to match lastState.
        /// </summary>
        private void OnLayoutChanged(object sender, EventArgs e)
        {
            int top = lastState ? targetOrigY : mVerticalRange;
            targetView.Layout(targetView.Left, top, targetView.Right, targetView.Height + top);

            // Needs tabLayout and viewPager, which OnFinishInflate finds; both heights are cached
            // for the band switches in the callback.
            tablayoutHeight = tabLayout.MeasuredHeight;
            pagerHeight = viewPager.MeasuredHeight;
            draggableHeight = lastState ? tablayoutHeight : pagerHeight;
        }

        protected override void OnFinishInflate()
        {
            tabLayout = (TabLayout)FindViewById(Resource.Id.tab_layout);
            viewPager = (ViewPager)FindViewById(Resource.Id.view_pager);

            // Sensitivity 1.0 keeps the helper's default touch slop.
            mDragHelper = ViewDragHelper.Create(this, 1.0f, new DragHelperCallback(this));

            base.OnFinishInflate();
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            // The closed position depends on the final height, so it is recomputed on each size
            // change.
            mVerticalRange = (int)(h * sliderMaxHeight);
            cycleHireActivity.SetLocateMeButtonPosition(mVerticalRange, false);
            base.OnSizeChanged(w, h, oldw, oldh);
        }

        /**
         * Determines if the touch lies in the draggable band below the top of the tab layout
         * @param ev - touch event to check
         * @return true if the touch is within the draggable band, false otherwise
         */
        private bool isTabLayoutTarget(MotionEvent ev)
        {
            // Screen coordinates match RawY, so the check holds wherever this layout sits on
            // screen.
            int[] location = new int[2];
            tabLayout.GetLocationOnScreen(location);
            // The band's lower edge on screen is the tab top plus draggableHeight. Both edges
            // are left out.
            int bandBottomY = location[1] + draggableHeight;
            int bandTopY = location[1];

            int eventY = (int)ev.RawY;

            // With a tab top of 600 and draggableHeight 100, only touches at 601 through 699
            // count.
            return eventY > bandTopY && eventY < bandBottomY;
        }

        /// <summary>
        /// Last drag state seen by the callback; IsMoving and IsIdle read it.
        /// </summary>
        static int mDraggingState = 0;

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            // Only touches in the band are offered to the helper, which intercepts once the
            // movement passes touch slop.
            if (isTabLayoutTarget(ev))
            {
                if (mDragHelper.ShouldInterceptTouchEvent(ev))
                {
                    return true;
                }
            }
            return false;
        }

        public override bool OnTouchEvent(MotionEvent ev)
        {
            // IsMoving keeps events flowing to the helper once a drag has begun, even after the
            // finger leaves the band.
            if (isTabLayoutTarget(ev) || IsMoving)
            {
                // The ViewDragHelper does all the magic.
                mDragHelper.ProcessTouchEvent(ev);
                return true;
            }
            return base.OnTouchEvent(ev);
        }

        public override void ComputeScroll()
        {
            // Advances a running settle by one step and requests another frame until it finishes.
            if (mDragHelper.ContinueSettling(true))
            {
                ViewCompat.PostInvalidateOnAnimation(this);
            }
        }

        private class DragHelperCallback : ViewDragHelper.Callback
        {
            private readonly SliderLayout outerLayout;

            public DragHelperCallback(SliderLayout _outerLayout)
            {
                outerLayout = _outerLayout;
            }

            public override void OnViewDragStateChanged(int state)
            {
                // Repeated reports of the same state are ignored.
                if (state == mDraggingState) return;

                if ((mDraggingState == ViewDragHelper.StateDragging || mDraggingState == ViewDragHelper.StateSettling) && state == ViewDragHelper.StateIdle)
                {
                    // the view stopped from moving.

                    if (mDraggingBorder == mVerticalRange)
                    {
                        // A panel resting at the closed top gets the pager-height band; any other
                        // resting top gets the tab-height band.
                        onStopDraggingToClosed();
                    }
                    else
                    {
                        onStopDraggingToOpen();
                    }
                }

                if (state == ViewDragHelper.StateDragging)
                {
                    // The band widens to the pager height while a drag is in progress.
                    onStartDragging();
                }

                mDraggingState = state;
            }

            public override void OnViewPositionChanged(View changedView, int left, int top, int dx, int dy)
            {
                mDraggingBorder = top;
            }

            public override int GetViewVerticalDragRange(View child)
            {
                return mVerticalRange;
            }

            public override bool TryCaptureView(View child, int pointerId)
            {
                // Only the panel with this id can be captured.
                return child.Id == Resource.Id.view_slider;
            }

            public override int ClampViewPositionVertical(View child, int top, int dy)
            {
                int topBound = targetOrigY;
                int bottombBound = mVerticalRange;
                // Keeps the top between the open and closed positions: with bounds 200 and 800, a
                // requested 100 becomes 200 and 900 becomes 800.
                int newTop = System.Math.Min(System.Math.Max(top, topBound), bottombBound);

                return newTop;
            }

            public override void OnViewReleased(View releasedChild, float xvel, float yvel)
            {
                // Held as a float so that half of it keeps any fraction.
                float settleDest = mVerticalRange;

                if (mDraggingBorder == 0)
                {
                    return;
                }
                else if (mDraggingBorder == settleDest)
                {
                    // no need to move, it is already at the edge
                    SliderLayout.lastState = false;
                    return;
                }

                bool settleToClosed = false;

                // Fling takes precedence.
                if (yvel > AUTO_OPEN_SPEED_LIMIT)
                {
                    // speed has priority over position.
                    settleToClosed = true;
                }
                else if (yvel < -AUTO_OPEN_SPEED_LIMIT)
                {
                    settleToClosed = false;
                }
                else if (mDraggingBorder > settleDest / 2f)
                {  // Past the mid-line? Settle to closed.
                    settleToClosed = true;
                }
                else if (mDraggingBorder < settleDest / 2f)
                { // Otherwise, settle to open. 
                    settleToClosed = false;
                }

                int settleDestY = settleToClosed ? mVerticalRange : targetOrigY;

                // This returns false when the view is already at settleDestY. Otherwise lastState
                // ends as the opposite of settleToClosed, which keeps the next layout at
                // settleDestY.
                if (mDragHelper.SettleCapturedViewAt(0, settleDestY))
                {
                    if (SliderLayout.lastState == settleToClosed)
                        SliderLayout.lastState = !SliderLayout.lastState;
                    // Starts the frame loop in ComputeScroll that drives the settle.
                    ViewCompat.PostInvalidateOnAnimation(this.outerLayout);
                }
                else
                {
                    SliderLayout.lastState = !settleToClosed;
                }
            }

            private void onStopDraggingToClosed()
            {
                draggableHeight = pagerHeight;
            }

            private void onStopDraggingToOpen()
            {
                draggableHeight = tablayoutHeight;
            }

            private void onStartDragging()
            {
                draggableHeight = pagerHeight;
            }
        }

        public bool IsMoving
        {
            get { return mDraggingState == ViewDragHelper.StateDragging || mDraggingState == ViewDragHelper.StateSettling; }
        }

        public bool IsIdle
        {
            get { return mDraggingState == ViewDragHelper.StateIdle; }
        }

        public bool IsOpen
        {
            get
            {
                // Open only when the panel is not moving and its top is exactly the open position.
                bool value = !IsMoving && targetView.Top == targetOrigY;

                return value;
            }
        }

        public void SetState(bool open, bool animated)
        {
            if (animated)
            {
                // Animated changes slide through the helper and continue frame by frame in
                // ComputeScroll.
                mDragHelper.SmoothSlideViewTo(targetView, targetView.Left,
                        open ? targetOrigY : mVerticalRange);
                ViewCompat.PostInvalidateOnAnimation(this);
            }
            else
            {
                int top = open ? targetOrigY : mVerticalRange;
                // Without animation, the panel is laid out at the target top at once.
                targetView.Layout(targetView.Left,
                        top,
                        targetView.Right,
                        targetView.Height + top);
            }

            // Set immediately, so a layout pass during an animated slide already places the panel
            // at the destination.
            lastState = open;
        }
    }
}
