/*
 * Shows a message in a borderless dialog with a transparent background and a dismiss button.
 * newInstance stores the message both in a field and in the Arguments bundle. OnCreateView prefers
 * the field and falls back to the bundle, which is all a fragment rebuilt by the system still has.
 * OnResume sizes the window to its content, and Dispose unhooks the button's click handler.
 */
using Android.Widget;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Views;
using System;
using Android.OS;
using Android.Support.V4.App;


namespace Core
{
    public class CustomDialogFragment : DialogFragment
    {
        string text;
        Button Button_Dismiss;

        /// <summary>
        /// The text is also kept in Arguments, so it is restored if the system
        /// recreates the fragment.
        /// </summary>
        public static CustomDialogFragment newInstance(string _text)
        {
            var frag = new CustomDialogFragment();
            frag.text = _text;
            var args = new Bundle();
            args.PutString("text", _text);
            frag.Arguments = args;
            return frag;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            this.Dialog.Window.RequestFeature(Android.Views.WindowFeatures.NoTitle);

            var view = inflater.Inflate(Resource.Layout.custom_alert, container, true);

            TextView Text_Message = view.FindViewById<TextView>(Resource.Id.Text_Message);
            // A recreated fragment has a null field, so the Arguments copy fills in; the text
            // stays null if neither was set.
            Text_Message.Text = text ?? Arguments?.GetString("text");



            Button_Dismiss = view.FindViewById<Button>(Resource.Id.Button_Dismiss);
            // The handler is attached on each view creation and removed in Dispose, so the
            // fragment holds no stray subscription once disposed.
            Button_Dismiss.Click += Button_Dismiss_Click;

            
            return view;
        }

        public override void OnResume()
        {
            // WrapContent in both directions makes the window only as large as the inflated
            // layout.
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
            SetStyle(DialogFragment.StyleNoFrame, 16973829);

            base.OnResume();
        }

        void Button_Dismiss_Click(object sender, EventArgs e)
        {
            Dismiss();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // The handler is removed only on the disposing path.
            if (disposing)
            {
                Button_Dismiss.Click -= Button_Dismiss_Click;
            }
        }

        public override void OnDetach()
        {
            base.OnDetach();

            Utilities.ConsoleLog("Detach...");
        }
    }
}
