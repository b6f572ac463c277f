/*
 * Base activity that works with CoreApplication to notice when the app returns from the
 * background. OnPause starts the application's transition timer and OnResume stops it. If
 * WasInBackground is set on resume, a check-in runs first. Failures in either step are swallowed,
 * including a cast failure when Application is not a CoreApplication.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Core
{
    [Activity(Label = "Base_Activity")]
    public class Base_Activity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
        }

        protected override void OnResume()
        {
            base.OnResume();

            try
            {
                var myApp = (CoreApplication)Application; 

                if (myApp.WasInBackground)
                {
                    Communications.CheckInAsync(this, false, true);
                }

                // Every resume stops the timer that the last OnPause started, whether or not a
                // check-in ran.
                myApp.StopActivityTransitionTimer();
            }
            catch
            {

            }
        }

        protected override void OnPause()
        {
            base.OnPause();

            try
            {
                var myApp = (CoreApplication)Application;

                myApp.StartActivityTransitionTimer();
            }
            catch
            {

            }
        }

    }
}
