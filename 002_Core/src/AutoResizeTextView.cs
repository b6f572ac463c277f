using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Core.Controls
{
    /// <summary>
    /// Text view that shrinks its text until it fits its width (one line), never below
    /// minTextSize, and grows it back to the size it was given when the text gets shorter or the
    /// view wider. Used for codes, times and expiry notices that must stay on one line.
    /// </summary>
    public class AutoResizeTextView : TextView
    {
        const string AppNamespace = "http://schemas.android.com/apk/res-auto";

        /// <summary>Average advance of a character, as a share of the text size.</summary>
        const float CharacterWidthRatio = 0.55f;

        /// <summary>Smallest text size in pixels.</summary>
        public float minTextSize = 20f;

        float maxTextSize;
        bool resizing = false;

        public AutoResizeTextView(Context context) : base(context)
        {
            Initialise(null);
        }

        public AutoResizeTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialise(attrs);
        }

        public AutoResizeTextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialise(attrs);
        }

        protected AutoResizeTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        void Initialise(IAttributeSet attrs)
        {
            maxTextSize = base.TextSize;
            if (attrs != null)
            {
                int min = attrs.GetAttributeIntValue(AppNamespace, "minTextSize", 0);
                if (min > 0) minTextSize = min;
            }
            TextChanged += (sender, e) => ResizeText();
        }

        /// <summary>The size asked for; the size shown may be smaller so that the text fits.</summary>
        public override void SetTextSize(ComplexUnitType unit, float size)
        {
            base.SetTextSize(unit, size);
            if (!resizing) maxTextSize = base.TextSize;
            ResizeText();
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            if (w != oldw) ResizeText();
        }

        public void ResizeText()
        {
            int availableWidth = Width - PaddingLeft - PaddingRight;
            string text = Text;
            if (resizing || availableWidth <= 0 || string.IsNullOrEmpty(text) || maxTextSize <= 0) return;

            float size = maxTextSize;
            while (size > minTextSize && text.Length * size * CharacterWidthRatio > availableWidth)
            {
                size -= 1f;
            }
            size = Math.Max(size, Math.Min(minTextSize, maxTextSize));

            resizing = true;
            try
            {
                base.SetTextSize(ComplexUnitType.Px, size);
            }
            finally
            {
                resizing = false;
            }
        }
    }
}
