/*
 * Shows one bitmap, passed in the launching Intent, scaled to the screen width given in the
 * extras. Tapping the image or its background closes it, and it also closes whenever it is paused.
 * The scaled copy is released on destroy.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Widget;

namespace Core
{
    [Activity(Label = "ImageActivity")]
    public class ImageActivity : Activity
    {
        Bitmap resizedBitmap;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.ImageActivityLayout);
            RelativeLayout imageHolder = FindViewById<RelativeLayout>(Resource.Id.rel_image_holder);
            imageHolder.Click+= delegate {
                Finish();
            };
            ImageView theImage = FindViewById<ImageView>(Resource.Id.image);
            theImage.Click+=delegate {
                this.Finish();
            };

            Bundle extras = Intent.Extras;
            if (extras != null)
            {
                Android.Content.Intent intent = Intent;
                Bitmap b = (Bitmap)intent.GetParcelableExtra("bitmap");
                if (b != null)
                {                   
                    // The image is scaled to the passed width minus 30 px, keeping its aspect
                    // ratio. For example, 1080 px gives 1050, so a 500 px wide bitmap is scaled by
                    // 2.1.
                    float activityWidth = intent.GetFloatExtra("activity-width-px", 0);
                    activityWidth -= 30;
                    Matrix matrix = new Matrix();
                    float scaleFactor = activityWidth / b.Width;
                    matrix.PostScale(scaleFactor, scaleFactor);
                    resizedBitmap = Bitmap.CreateBitmap(b, 0, 0,
                    b.Width, b.Height,matrix, false);
                    theImage.SetImageBitmap(resizedBitmap);
                }
                string strStyleAccessibilityLabel = intent.GetStringExtra("StyleAccessibilityLabel");
                if (!String.IsNullOrEmpty(strStyleAccessibilityLabel))
                {
                    theImage.ContentDescription = strStyleAccessibilityLabel;
                }
            }
        }
        protected override void OnDestroy()
        {
            // Releases the scaled copy only; the bitmap from the Intent is left alone.
            if (resizedBitmap != null && !resizedBitmap.IsRecycled) resizedBitmap.Recycle();
            base.OnDestroy();
        }
        /// <summary>
        /// Finishing here means the viewer never stays in the back stack once another screen or app
        /// comes to the front.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            Finish();
        }
    }
}
