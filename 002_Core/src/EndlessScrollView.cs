using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Core
{
    /// <summary>
    /// Scroll view that reports every scroll to a listener (the list pages in more nodes when the
    /// end is reached) and can be locked so that it does not scroll.
    /// </summary>
    public class EndlessScrollView : ScrollView
    {
        /// <summary>Told of every change of the scroll position.</summary>
        public interface ScrollViewListener
        {
            void OnScrollChanged(EndlessScrollView scrollView, int l, int t, int oldl, int oldt);
        }

        ScrollViewListener scrollViewListener = null;

        /// <summary>When false, touches do not scroll the view.</summary>
        public bool scrollable = true;

        public EndlessScrollView(Context context) : base(context)
        {
        }

        public EndlessScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public EndlessScrollView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public void setOnScrollViewListener(ScrollViewListener listener)
        {
            scrollViewListener = listener;
        }

        protected override void OnScrollChanged(int l, int t, int oldl, int oldt)
        {
            base.OnScrollChanged(l, t, oldl, oldt);
            if (scrollViewListener != null)
            {
                scrollViewListener.OnScrollChanged(this, l, t, oldl, oldt);
            }
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (!scrollable) return false;
            return base.OnTouchEvent(e);
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            if (!scrollable) return false;
            return base.OnInterceptTouchEvent(ev);
        }

        public override void ScrollTo(int x, int y)
        {
            if (!scrollable) return;
            base.ScrollTo(x, y);
        }
    }
}
