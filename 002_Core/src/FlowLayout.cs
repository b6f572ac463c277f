using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Core
{
    /// <summary>
    /// Lays its children in lines across, in order, and starts a new line under the tallest child of
    /// the line before when the next child does not fit in the width left. The cells of a browser screen
    /// and the images of an option picker flow in it, so cells narrower than the screen sit side by side.
    /// </summary>
    public class FlowLayout : ViewGroup
    {
        public FlowLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            for (int i = 0; i < ChildCount; i++)
            {
                View child = GetChildAt(i);
                if (child.Visibility != ViewStates.Gone) MeasureChild(child, widthMeasureSpec, heightMeasureSpec);
            }
            // An unspecified width puts every child on one line.
            int width = MeasureSpec.GetMode(widthMeasureSpec) == MeasureSpecMode.Unspecified ? int.MaxValue : MeasureSpec.GetSize(widthMeasureSpec) - PaddingLeft - PaddingRight;
            int height = Flow(width, false, out int widest);
            SetMeasuredDimension(ResolveSize(widest + PaddingLeft + PaddingRight, widthMeasureSpec), ResolveSize(height + PaddingTop + PaddingBottom, heightMeasureSpec));
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            Flow(r - l - PaddingLeft - PaddingRight, true, out _);
        }

        /// <summary>
        /// Goes through the children that show, at their measured sizes, in lines of the width given;
        /// with place, puts each one there. Returns the height of the lines, and the widest line's width.
        /// </summary>
        int Flow(int width, bool place, out int widest)
        {
            int x = 0, y = 0, lineHeight = 0;
            widest = 0;
            for (int i = 0; i < ChildCount; i++)
            {
                View child = GetChildAt(i);
                if (child.Visibility == ViewStates.Gone) continue;
                if (x > 0 && x + child.MeasuredWidth > width)
                {
                    x = 0;
                    y += lineHeight;
                    lineHeight = 0;
                }
                if (place) child.Layout(PaddingLeft + x, PaddingTop + y, PaddingLeft + x + child.MeasuredWidth, PaddingTop + y + child.MeasuredHeight);
                x += child.MeasuredWidth;
                lineHeight = Math.Max(lineHeight, child.MeasuredHeight);
                widest = Math.Max(widest, x);
            }
            return y + lineHeight;
        }
    }
}
