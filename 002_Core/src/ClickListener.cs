/*
 * Adapts a C# delegate to Android's Java click-listener interface, passing the tapped view to
 * Handler; a null Handler ignores taps.
 */
using Android.Views;
using System;

namespace Core
{
    public class ClickListener : Java.Lang.Object, View.IOnClickListener
    {
        public ClickListener(Action<View> handler)
        {
            Handler = handler;
        }
        public Action<View> Handler { get; set; }
        public void OnClick(View v)
        {
            Handler?.Invoke(v);
        }
    }
}
