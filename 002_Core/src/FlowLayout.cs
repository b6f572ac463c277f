using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Core
{
    /// <summary>
    /// Lays its children out one after another and starts a new line (or column, when vertical)
    /// whenever the next child does not fit, or a child asks for a new line. The cells of a browser
    /// screen flow in it, so cells narrower than the screen sit side by side.
    /// </summary>
    public class FlowLayout : ViewGroup
    {
        /// <summary>orientation: lines run across (0); any other value, down.</summary>
        const int HORIZONTAL = 0;

        const string AppNamespace = "http://schemas.android.com/apk/res-auto";

        public int horizontalSpacing = 0;
        public int verticalSpacing = 0;
        public int orientation = HORIZONTAL;

        public FlowLayout(Context context) : base(context)
        {
        }

        public FlowLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            ReadStyleParameters(attrs);
        }

        public FlowLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            ReadStyleParameters(attrs);
        }

        void ReadStyleParameters(IAttributeSet attrs)
        {
            if (attrs == null) return;
            horizontalSpacing = attrs.GetAttributeIntValue(AppNamespace, "horizontalSpacing", 0);
            verticalSpacing = attrs.GetAttributeIntValue(AppNamespace, "verticalSpacing", 0);
            orientation = attrs.GetAttributeIntValue(AppNamespace, "orientation", HORIZONTAL);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int sizeWidth = MeasureSpec.GetSize(widthMeasureSpec) - PaddingRight - PaddingLeft;
            int sizeHeight = MeasureSpec.GetSize(heightMeasureSpec) - PaddingTop - PaddingBottom;
            MeasureSpecMode modeWidth = MeasureSpec.GetMode(widthMeasureSpec);
            MeasureSpecMode modeHeight = MeasureSpec.GetMode(heightMeasureSpec);

            int size = orientation == HORIZONTAL ? sizeWidth : sizeHeight;
            MeasureSpecMode mode = orientation == HORIZONTAL ? modeWidth : modeHeight;

            int lineThicknessWithSpacing = 0, lineThickness = 0, lineLengthWithSpacing = 0;
            int prevLinePosition = 0;
            int controlMaxLength = 0, controlMaxThickness = 0;

            for (int i = 0; i < ChildCount; i++)
            {
                View child = GetChildAt(i);
                if (child.Visibility == ViewStates.Gone) continue;

                LayoutParams lp = child.LayoutParameters as LayoutParams;
                if (lp == null) child.LayoutParameters = lp = new LayoutParams(child.LayoutParameters ?? GenerateDefaultLayoutParams());
                child.Measure(ChildSpec(lp.Width, modeWidth, sizeWidth), ChildSpec(lp.Height, modeHeight, sizeHeight));

                int hSpacing = lp.horizontalSpacing >= 0 ? lp.horizontalSpacing : horizontalSpacing;
                int childLength = orientation == HORIZONTAL ? child.MeasuredWidth : child.MeasuredHeight;
                int childThickness = orientation == HORIZONTAL ? child.MeasuredHeight : child.MeasuredWidth;
                int spacingLength = orientation == HORIZONTAL ? hSpacing : verticalSpacing;
                int spacingThickness = orientation == HORIZONTAL ? verticalSpacing : hSpacing;

                int lineLength = lineLengthWithSpacing + childLength;
                lineLengthWithSpacing = lineLength + spacingLength;

                bool newLine = lp.newLine || (mode != MeasureSpecMode.Unspecified && lineLength > size);
                if (newLine)
                {
                    prevLinePosition = prevLinePosition + lineThicknessWithSpacing;
                    lineThickness = childThickness;
                    lineLength = childLength;
                    lineThicknessWithSpacing = childThickness + spacingThickness;
                    lineLengthWithSpacing = lineLength + spacingLength;
                }

                lineThicknessWithSpacing = Math.Max(lineThicknessWithSpacing, childThickness + spacingThickness);
                lineThickness = Math.Max(lineThickness, childThickness);

                int posX = orientation == HORIZONTAL ? PaddingLeft + lineLength - childLength : PaddingLeft + prevLinePosition;
                int posY = orientation == HORIZONTAL ? PaddingTop + prevLinePosition : PaddingTop + lineLength - childLength;
                lp.SetPosition(posX, posY);

                controlMaxLength = Math.Max(controlMaxLength, lineLength);
                controlMaxThickness = prevLinePosition + lineThickness;
            }

            int measuredLength = controlMaxLength + (orientation == HORIZONTAL ? PaddingLeft + PaddingRight : PaddingTop + PaddingBottom);
            int measuredThickness = controlMaxThickness + (orientation == HORIZONTAL ? PaddingTop + PaddingBottom : PaddingLeft + PaddingRight);

            int width = orientation == HORIZONTAL ? measuredLength : measuredThickness;
            int height = orientation == HORIZONTAL ? measuredThickness : measuredLength;
            SetMeasuredDimension(ResolveSize(width, widthMeasureSpec), ResolveSize(height, heightMeasureSpec));
        }

        static int ChildSpec(int childDimension, MeasureSpecMode parentMode, int parentSize)
        {
            if (childDimension >= 0) return MeasureSpec.MakeMeasureSpec(childDimension, MeasureSpecMode.Exactly);
            if (childDimension == LayoutParams.MatchParent && parentMode != MeasureSpecMode.Unspecified)
                return MeasureSpec.MakeMeasureSpec(Math.Max(parentSize, 0), MeasureSpecMode.Exactly);
            if (parentMode == MeasureSpecMode.Unspecified) return MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
            return MeasureSpec.MakeMeasureSpec(Math.Max(parentSize, 0), MeasureSpecMode.AtMost);
        }

        static int ResolveSize(int size, int measureSpec)
        {
            switch (MeasureSpec.GetMode(measureSpec))
            {
                case MeasureSpecMode.Exactly: return MeasureSpec.GetSize(measureSpec);
                case MeasureSpecMode.AtMost: return Math.Min(size, MeasureSpec.GetSize(measureSpec));
                default: return size;
            }
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            for (int i = 0; i < ChildCount; i++)
            {
                View child = GetChildAt(i);
                if (child.Visibility == ViewStates.Gone) continue;
                LayoutParams lp = child.LayoutParameters as LayoutParams;
                int x = lp != null ? lp.x : PaddingLeft;
                int y = lp != null ? lp.y : PaddingTop;
                child.Layout(x, y, x + child.MeasuredWidth, y + child.MeasuredHeight);
            }
        }

        protected override bool CheckLayoutParams(ViewGroup.LayoutParams p)
        {
            return p is LayoutParams;
        }

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
        {
            return new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
        }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs)
        {
            return new LayoutParams(Context, attrs);
        }

        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p)
        {
            return new LayoutParams(p);
        }

        /// <summary>A child's place in the flow; newLine starts a new line before the child.</summary>
        public new class LayoutParams : ViewGroup.LayoutParams
        {
            internal int x;
            internal int y;

            public int horizontalSpacing = -1;
            public bool newLine = false;

            public LayoutParams(Context context, IAttributeSet attrs) : base(context, attrs)
            {
                if (attrs == null) return;
                horizontalSpacing = attrs.GetAttributeIntValue(AppNamespace, "layout_horizontalSpacing", -1);
                newLine = attrs.GetAttributeBooleanValue(AppNamespace, "layout_newLine", false);
            }

            public LayoutParams(int w, int h) : base(w, h)
            {
            }

            public LayoutParams(ViewGroup.LayoutParams p) : base(p)
            {
            }

            public void SetPosition(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }
    }
}
