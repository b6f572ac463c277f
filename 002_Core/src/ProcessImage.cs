using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;

namespace ProcessImage
{
    /// <summary>
    /// Prepares a picked or photographed image for upload and returns it to the caller as a
    /// Base64 JPEG ("encodedImageBase64" in the result's extras).
    /// Extras read: "image-path" (the file), "crop-image" (cut the middle to the outputX:outputY
    /// shape first), "scale" (shrink to fit outputX x outputY, never enlarge), "outputX",
    /// "outputY" (pixels; 0 = no limit), "jpeg_quality" (1-100, default 80), "return_base64".
    /// An unreadable image ends with Result.Canceled.
    /// </summary>
    [Activity(Label = "ProcessImage")]
    public class ProcessImage : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            try
            {
                string path = Intent.GetStringExtra("image-path");
                bool crop = Intent.GetBooleanExtra("crop-image", false);
                bool scale = Intent.GetBooleanExtra("scale", true);
                int outputX = Intent.GetIntExtra("outputX", 0);
                int outputY = Intent.GetIntExtra("outputY", 0);
                int quality = Intent.GetIntExtra("jpeg_quality", 80);
                if (quality < 1 || quality > 100) quality = 80;

                string encoded = Encode(path, crop, scale, outputX, outputY, quality);
                if (string.IsNullOrEmpty(encoded))
                {
                    SetResult(Result.Canceled);
                }
                else
                {
                    var result = new Intent();
                    result.PutExtra("encodedImageBase64", encoded);
                    SetResult(Result.Ok, result);
                }
            }
            catch (Exception ex)
            {
                Core.Utilities.ConsoleLog(ex);
                SetResult(Result.Canceled);
            }
            Finish();
        }

        /// <summary>The image at path as a Base64 JPEG, cropped and scaled as asked; null if unreadable.</summary>
        public static string Encode(string path, bool crop, bool scale, int outputX, int outputY, int quality)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return null;

            Bitmap bitmap = BitmapFactory.DecodeFile(path);
            if (bitmap == null) return null;

            if (crop && outputX > 0 && outputY > 0)
            {
                // The largest part of the middle of the image with the outputX:outputY shape.
                double targetRatio = (double)outputX / outputY;
                int w = bitmap.Width, h = bitmap.Height;
                int cropW = w, cropH = h;
                if ((double)w / h > targetRatio) cropW = Math.Max(1, (int)Math.Round(h * targetRatio));
                else cropH = Math.Max(1, (int)Math.Round(w / targetRatio));
                if (cropW != w || cropH != h)
                    bitmap = Bitmap.CreateBitmap(bitmap, (w - cropW) / 2, (h - cropH) / 2, cropW, cropH);
            }

            if (scale && (outputX > 0 || outputY > 0))
            {
                double fx = outputX > 0 ? (double)outputX / bitmap.Width : double.MaxValue;
                double fy = outputY > 0 ? (double)outputY / bitmap.Height : double.MaxValue;
                double f = Math.Min(fx, fy);
                if (f < 1.0)
                {
                    int nw = Math.Max(1, (int)Math.Round(bitmap.Width * f));
                    int nh = Math.Max(1, (int)Math.Round(bitmap.Height * f));
                    bitmap = Bitmap.CreateScaledBitmap(bitmap, nw, nh, true);
                }
            }

            using (var stream = new MemoryStream())
            {
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, quality, stream);
                return Convert.ToBase64String(stream.ToArray());
            }
        }
    }
}
