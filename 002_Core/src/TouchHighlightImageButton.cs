/*
 * Tints the button's image with a translucent black filter from touch-down until the finger lifts
 * or the gesture is cancelled, and leaves all click handling to the base ImageButton.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Core.Controls
{
    /// <summary>
    /// Image button that darkens its image while a finger is on it, so that a tappable picture
    /// (the ticket photo) shows it was touched.
    /// </summary>
    public class TouchHighlightImageButton : ImageButton
    {
        /// <summary>
        /// An alpha of 96 out of 255 is about 38% opacity, so the black filter dims the image
        /// without hiding it.
        /// </summary>
        static readonly Color HighlightColor = Color.Argb(96, 0, 0, 0);

        public TouchHighlightImageButton(Context context) : base(context)
        {
        }

        public TouchHighlightImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public TouchHighlightImageButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        protected TouchHighlightImageButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // A disabled button gets no tint, and move events leave the current filter as it is.
            if (e != null && Enabled)
            {
                switch (e.ActionMasked)
                {
                    case MotionEventActions.Down:
                        SetColorFilter(HighlightColor);
                        break;
                    case MotionEventActions.Up:
                    case MotionEventActions.Cancel:
                        // The cast picks the ColorFilter overload, which a bare null could not
                        // pick, and clears the tint.
                        SetColorFilter((ColorFilter)null);
                        break;
                }
            }
            // The base result is returned so that click and press handling still work.
            return base.OnTouchEvent(e);
        }
    }
}
