/*
 * Places a panel (contextViewParent) either just below its parent's bottom edge (closed) or raised
 * by the height of its content (open). It re-applies that placement on every global layout so a
 * layout pass does not undo it. Init must run before any layout event or animation, because it
 * sets the parent, content and activity that the other methods read. The open and close methods
 * set contextViewIsOpen at once, run a 100 ms TranslateAnimation, and on its end lay out the panel
 * at the stored bounds and notify the activity. Touches passing through this layout are also fed
 * to a GestureDetector, and a downward fling closes the panel.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

namespace Core
{
    public class ContextViewLayout : LinearLayout, GestureDetector.IOnGestureListener
    {
        public Base_ActionBarActivity activity;
        public CycleHireActivity cycleHireActivity;
        public ViewGroup parentViewGroup;
        public ViewGroup contextViewParent;
        public ViewGroup contextViewContent;
        /// <summary>
        /// Set as soon as an animation starts, so a layout pass that happens during the 100 ms
        /// animation already uses the new bounds.
        /// </summary>
        public bool contextViewIsOpen = false;
        private GestureDetector gestureDetector;
        /// <summary>
        /// Compared with fling distance in pixels and with GestureDetector velocity in pixels per
        /// second.
        /// </summary>
        private static int SWIPE_THRESHOLD = 100;
        private static int SWIPE_VELOCITY_THRESHOLD = 100;
        /// <summary>
        /// Measured height of the content view, refreshed on every layout; it is the distance the
        /// panel moves between states.
        /// </summary>
        private int contentViewOffset = 0;
        private int closedTop;
        private int closedBottom;
        private int openTop = 0;
        private int openBottom = 0;
        /// <summary>
        /// Guards the open bounds so they are computed only on the first open and reused
        /// afterwards.
        /// </summary>
        private bool runOnce = false;

        public ContextViewLayout(Context context, IAttributeSet attributeSet)
            : base(context, attributeSet)
        {
            // This layout is its own listener, so the detector reports flings to OnFling below.
            gestureDetector = new GestureDetector(this);
        }

        public void Init(ViewGroup _contextViewParent, Base_ActionBarActivity _activity)
        {
            activity = _activity;
            // Throws InvalidCastException if the activity is not a CycleHireActivity.
            cycleHireActivity = (CycleHireActivity)activity;
            contextViewParent = _contextViewParent;
            // The content view is looked up among this layout's own children and must be a
            // LinearLayout.
            contextViewContent = (LinearLayout)FindViewById(Resource.Id.context_view_content);

            // From here on, every layout pass of the panel's view tree calls OnLayoutChanged.
            contextViewParent.ViewTreeObserver.GlobalLayout += OnLayoutChanged;
        }

        public void OnLayoutChanged(object sender, EventArgs e)
        {
            parentViewGroup = (ViewGroup)contextViewParent.Parent;
            contentViewOffset = contextViewContent.MeasuredHeight;

            // Closed means the panel's top sits at the parent's full height, below its visible
            // area.
            closedTop = parentViewGroup.MeasuredHeight;
            closedBottom = contextViewParent.MeasuredHeight + contentViewOffset;

            if (!contextViewIsOpen)
            {
                contextViewParent.Layout(contextViewParent.Left, closedTop, contextViewParent.Right, closedBottom);
                parentViewGroup.Invalidate();
            }
            else
            {
                System.Console.WriteLine(contextViewParent.Top);

                contextViewParent.Layout(contextViewParent.Left, openTop, contextViewParent.Right, openBottom);
                parentViewGroup.Invalidate();
            }
        }

        public void AnimateOpenContextView()
        {
            if (!runOnce)
            {
                // The open top is the panel's top at first open, raised by the content height;
                // later size changes do not move it.
                openTop = contextViewParent.Top - contentViewOffset;
                openBottom = contextViewParent.MeasuredHeight + contentViewOffset;
                runOnce = true;
            }
            // The translation covers zero distance, so the animation only times the 100 ms before
            // the end handler moves the panel.
            Android.Views.Animations.Animation slide = new TranslateAnimation(0, 0, 0, 0);
            slide.Duration = 100;
            contextViewParent.StartAnimation(slide);
            slide.FillEnabled = true;
            contextViewIsOpen = true;
            // The handler snaps the panel to the open bounds, then asks the activity to show its
            // navigate button and close the slider.
            slide.AnimationEnd += (object sender, Android.Views.Animations.Animation.AnimationEndEventArgs args) =>
            {
                contextViewParent.Layout(contextViewParent.Left, openTop, contextViewParent.Right, openBottom);
                parentViewGroup.Invalidate();
                cycleHireActivity.ShowNavigateButton();
                cycleHireActivity.CloseSlider();
            };
        }

        public void AnimateCloseContextView()
        {
            // Slides the panel down by the content height over 100 ms; the end handler then snaps
            // it to the closed bounds.
            Android.Views.Animations.Animation slide = new TranslateAnimation(0, 0, 0, contentViewOffset);
            slide.Duration = 100;
            contextViewParent.StartAnimation(slide);
            slide.FillEnabled = true;
            contextViewIsOpen = false;
            slide.AnimationEnd += (object sender, Android.Views.Animations.Animation.AnimationEndEventArgs args) =>
            {
                contextViewParent.Layout(contextViewParent.Left, closedTop, contextViewParent.Right, closedBottom);
                parentViewGroup.Invalidate();
                cycleHireActivity.ResetContextView();
            };
        }

        // Gesture stuff
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            // Each intercepted event goes to the detector, but the base result is returned, so
            // gestures are watched while children still receive the touches.
            var x = (int)ev.ActionMasked;
            gestureDetector.OnTouchEvent(ev);
            return base.OnInterceptTouchEvent(ev);
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            return true;
        }

        public bool OnDown(MotionEvent e)
        {
            return false;
        }

        public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            bool result = false;
            try
            {
                // Differences run from the down event to the event that ended the fling.
                float diffY = e2.GetY() - e1.GetY();
                float diffX = e2.GetX() - e1.GetX();
                // Horizontal movement dominates: diffX -150 with diffY 40 and velocityX -500 gives
                // OnSwipeLeft.
                if (System.Math.Abs(diffX) > System.Math.Abs(diffY))
                {
                    if (System.Math.Abs(diffX) > SWIPE_THRESHOLD && System.Math.Abs(velocityX) > SWIPE_VELOCITY_THRESHOLD)
                    {
                        if (diffX > 0)
                        {
                            OnSwipeRight();
                        }
                        else
                        {
                            OnSwipeLeft();
                        }
                    }
                    result = true;
                }
                else if (System.Math.Abs(diffY) > SWIPE_THRESHOLD && System.Math.Abs(velocityY) > SWIPE_VELOCITY_THRESHOLD)
                {
                    if (diffY > 0)
                    {
                        OnSwipeBottom();
                    }
                    else
                    {
                        OnSwipeTop();
                    }
                }
                // Reached in either branch, so the result is true unless an exception is thrown.
                result = true;

            }
            catch (Exception)
            {

            }
            return result;
        }

        public void OnLongPress(MotionEvent e)
        {
        }

        public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
        {
            return false;
        }

        public void OnShowPress(MotionEvent e)
        {
        }

        public bool OnSingleTapUp(MotionEvent e)
        {
            return false;
        }

        public void OnSwipeRight()
        {
        }

        public void OnSwipeLeft()
        {
        }

        public void OnSwipeTop()
        {
        }

        public void OnSwipeBottom()
        {
            try
            {
                // Goes through the activity's contextViewLayout field; any exception, such as a
                // null activity before Init, is swallowed.
                cycleHireActivity.contextViewLayout.AnimateCloseContextView();

            }
            catch (Exception)
            {
            }
        }
    }
}
