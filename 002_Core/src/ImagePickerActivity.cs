/*
 * Lets the user take or choose an image for an image picker form node, passes it to the
 * ProcessImage activity to be cropped and/or scaled, and stores the returned base64 string in
 * app.FormValues under the node's ID. OnCreate reads crop, quality, size and target URI from the
 * node, then uses its Source ("any", "camera" or "gallery") to show a chooser dialog, the camera
 * or the gallery. Each route starts with its own request code, so OnActivityResult can send the
 * image on for processing and, on the second result, save the string. In "server" launch mode the
 * value is then submitted by fetching nodes from the target URI and opening the first; in "inline"
 * mode the activity finishes. On API 23 and above the camera permission is checked first, and
 * app.OpenImagePickerAction holds a retry of OpenCamera until the camera is launched.
 */
using Android.Widget;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Support.V7.Widget;
using Android.Content.PM;
using Jint;
using Android.Support.V4.Content;
using Android.Support.V4.App;
using Android.Media;
using Android.Net;
using Android.Service.Autofill;
using Android.Provider;
using Uri = Android.Net.Uri;
using System.Text.RegularExpressions;
using static Android.Support.V7.Widget.RecyclerView;
using Android.Graphics;
using ZXing.Mobile;
using ProcessImage;

namespace Core
{
    /// <summary>
    /// The listed configuration changes do not recreate the activity, so imageCapturePath and the
    /// other fields survive rotation while the camera or ProcessImage is open.
    /// </summary>
    [Activity(Label = "Image Picker", ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenSize)]

    public class ImagePickerActivity : Base_ActionBarActivity, ICoreActivity
    {
        /// <summary>
        /// imageCaptureUri is the FileProvider content URI given to the camera. imageCapturePath is
        /// the matching file path later passed to ProcessImage.
        /// </summary>
        private Uri imageCaptureUri;
        private string imageCapturePath;
        /// <summary>
        /// Codes 1 to 4 mark the first step (camera or chooser, crop or resize only). Codes 5 to 7
        /// mark the result coming back from ProcessImage.
        /// </summary>
        private const int PICK_FROM_CAMERA_CROP = 1;
        private const int PICK_FROM_CHOOSER_CROP = 2;
        private const int PICK_FROM_CAMERA_RESIZE = 3;
        private const int PICK_FROM_CHOOSER_RESIZE = 4;
        private const int CAMERA_CROPPED = 5;
        private const int CHOOSER_CROPPED = 6;
        private const int IMAGE_RESIZED = 7;
        /// <summary>
        /// A permission request code; permission results go to a different callback than
        /// OnActivityResult, so sharing the value 1 with PICK_FROM_CAMERA_CROP does not collide.
        /// </summary>
        private static readonly int REQUEST_IMAGEPICKER = 1;
        /// <summary>
        /// All three permissions are requested together, though OpenCamera only checks Camera
        /// before deciding to ask.
        /// </summary>
        private static String[] PERMISSIONS_IMAGEPICKER = { Android.Manifest.Permission.Camera, Android.Manifest.Permission.WriteExternalStorage, Android.Manifest.Permission.ReadExternalStorage };
        Node.FormControls.ImagePicker nodeImagePicker;
        public CoreApplication app;
        Bitmap scaledIconBitmap;
        int jpgQuality;
        float maxWidth;
        float maxHeight;
        ImageView icon;
        string encodedIconBase64;
        TextView txtTitle;
        TextView txtSubtitleOne;
        LinearLayout layoutTextHolder;
        public float parentWidthPx;
        BrowserViewHelper.CellStyle cellStyles;
        /// <summary>
        /// Always null for this activity.
        /// </summary>
        public IDictionary<string, Bitmap> BitmapCache
        {
            get
            {
                return null;
            }
        }
        public bool activityCreated
        {
            get
            {
                return _activityCreated;
            }
            set
            {
                _activityCreated = value;
            }
        }
        public string activityRefTrackingID { get; set; }
        private bool cropImage { get; set; }
        private string currentEncodedIconBase64 { get; set; }

        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            app = (CoreApplication)this.Application;
            this.SetContentView(Resource.Layout.layout_loading);

            // Read before the node lookup; OnActivityResult uses it to choose between submitting
            // ("server") and finishing ("inline").
            launchMode = this.Intent.GetStringExtra("LaunchMode");
            var strNodeImagePickerID = this.Intent.GetStringExtra("ImagePickerID");
            nodeImagePicker = (Node.FormControls.ImagePicker)NodeStore.NodeWithID(strNodeImagePickerID);

            // Crop flag, JPEG quality and maximum size come from the node and are forwarded to
            // ProcessImage for every route.
            currentEncodedIconBase64 = string.Empty;
            cropImage = nodeImagePicker.Crop;
            jpgQuality = nodeImagePicker.Quality;
            maxWidth = nodeImagePicker.MaxWidth;
            maxHeight = nodeImagePicker.MaxHeight;
            strTargetUri = nodeImagePicker.TargetUri;

            // Registers this as the app's current activity; OnResume does the same again.
            app.CurrentActivity = this;
            activityCreated = true;

            // Source is compared case-insensitively; any value other than the three shown opens
            // nothing and leaves the loading layout on screen.
            if (nodeImagePicker.Source.ToLowerInvariant() == "any")
            {
                AlertDialog.Builder alert = new AlertDialog.Builder(this);

                // Dismissing the dialog without a choice closes the activity.
                alert.SetOnCancelListener(new AlertDialogCancel(this, this));

                alert.SetTitle(app.Localisation.GetStringWithKey("SelectAnImage"));
                alert.SetMessage(app.Localisation.GetStringWithKey("ChooseALocation"));

                alert.SetPositiveButton(app.Localisation.GetStringWithKey("Gallery"), (s, ev) =>
                {
                    OpenGallery();
                });

                alert.SetNeutralButton(app.Localisation.GetStringWithKey("Camera"), (s, ev) =>
                {
                    OpenCamera();
                });
                alert.Show();
            }
            else if (nodeImagePicker.Source.ToLowerInvariant() == "camera")
            {
                OpenCamera();
            }
            else if (nodeImagePicker.Source.ToLowerInvariant() == "gallery")
            {
                OpenGallery();
            }
        }

        /// <summary>
        /// Cancel listener that finishes the given activity, so a dismissed source dialog does not
        /// leave an empty screen behind.
        /// </summary>
        public class AlertDialogCancel : Java.Lang.Object, IDialogInterfaceOnCancelListener
        {
            private Context _context;
            private readonly Activity _activity;
            public AlertDialogCancel(Context context, Activity activity)
            {
                _context = context;
                _activity = activity;
            }
            public void OnCancel(IDialogInterface dialog)
            {
                _activity.Finish();
            }
        }


        /// <summary>
        /// Below API 23 permissions are granted at install, so the camera opens at once.
        /// </summary>
        protected void OpenCamera()
        {
            if ((int)Android.OS.Build.VERSION.SdkInt < 23)
            {
                LaunchCamera();
                return;
            }

            // Stored so that code outside this method can run OpenCamera again after the
            // permission is granted; LaunchCamera clears it.
            app.OpenImagePickerAction = () => OpenCamera();

            int readCameraPermissionCheck = (int)ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.Camera);
            if (readCameraPermissionCheck != (int)Android.Content.PM.Permission.Granted)
            {
                RequestImagePickerCameraPermission();
                return;
            }

            LaunchCamera();
        }

        /// <summary>
        /// If the system says a rationale should be shown for any of the three permissions, the
        /// request is delayed until the user taps the snackbar action. Any exception here is
        /// swallowed, so no request is made.
        /// </summary>
        public void RequestImagePickerCameraPermission()
        {
            try
            {
                if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.Camera)
                    || ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.WriteExternalStorage)
                    || ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.ReadExternalStorage))
                {

                    Snackbar.Make(FindViewById(Android.Resource.Id.Content), app.Localisation.GetStringWithKey("ImagePickerCameraPermissionRationale"), Snackbar.LengthIndefinite)
                    .SetAction(app.Localisation.GetStringWithKey("OK"),
                    obj =>
                    {
                        ActivityCompat.RequestPermissions(this, PERMISSIONS_IMAGEPICKER, REQUEST_IMAGEPICKER);
                    })
                    .Show();
                    return;
                }

                ActivityCompat.RequestPermissions(this, PERMISSIONS_IMAGEPICKER, REQUEST_IMAGEPICKER);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Creates the target file first, then turns it into a content URI under the
        /// "&lt;package&gt;.fileprovider" authority and grants read and write on it to every
        /// activity that can handle the capture intent.
        /// </summary>
        public void LaunchCamera()
        {
            try
            {
                app.OpenImagePickerAction = null;
                
                Intent intent = new Intent(MediaStore.ActionImageCapture);
                Java.IO.File imageFile = CreateImageFile();
                imageCapturePath = imageFile.AbsolutePath;
                imageCaptureUri = FileProvider.GetUriForFile(this, Android.App.Application.Context.PackageName + ".fileprovider", imageFile);

                IList<ResolveInfo> resolvedIntentActivities = PackageManager.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly);
                resolvedIntentActivities.ForEach(resolvedIntentInfo =>
                {
                    var packageName = resolvedIntentInfo.ActivityInfo.PackageName;
                    GrantUriPermission(packageName, imageCaptureUri, ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission);
                });

                // With ExtraOutput set, the camera writes to that file. The path is later read
                // from imageCapturePath, not from the result intent.
                intent.PutExtra(MediaStore.ExtraOutput, imageCaptureUri);
                // The request code only records whether a crop follows; the camera step itself is
                // the same for both.
                intent.PutExtra("return-data", true);
                if (cropImage)
                {
                    StartActivityForResult(intent, PICK_FROM_CAMERA_CROP);
                }
                else
                {
                    StartActivityForResult(intent, PICK_FROM_CAMERA_RESIZE);
                }
            }
            catch
            {
                Toast.MakeText(this, app.Localisation.GetStringWithKey("AnErrorOccurred"), ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// The name is "JPEG_" plus a yyyyMMdd_HHmmss timestamp and "_". CreateTempFile adds a
        /// unique suffix and ".jpg" inside DCIM/Camera, and the folder is created first if it does
        /// not exist.
        /// </summary>
        private Java.IO.File CreateImageFile()
        {
            string timeStamp = System.DateTime.Now.ToString("yyyyMMdd_HHmmss");
            string imageFileName = "JPEG_" + timeStamp + "_";
            Java.IO.File pictureDirectory = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDcim), "Camera");
            if (!pictureDirectory.Exists())
            {
                pictureDirectory.Mkdirs();
            }
            Java.IO.File image = Java.IO.File.CreateTempFile(imageFileName, ".jpg", pictureDirectory);

            return image;

        }

        /// <summary>
        /// Opens a system chooser for any image type; the request code carries the crop choice to
        /// OnActivityResult.
        /// </summary>
        protected void OpenGallery()
        {
            Intent intent = new Intent();
            intent.SetType("image/*");
            intent.SetAction(Intent.ActionGetContent);
            if(cropImage)
                this.StartActivityForResult(Intent.CreateChooser(intent, app.Localisation.GetStringWithKey("SelectAnImage")), PICK_FROM_CHOOSER_CROP);
            else
                this.StartActivityForResult(Intent.CreateChooser(intent, app.Localisation.GetStringWithKey("SelectAnImage")), PICK_FROM_CHOOSER_RESIZE);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {
                // A cancelled result finishes the activity and then also fails the OK check below,
                // so it returns without more work.
                if (resultCode == Result.Canceled)
                {
                    this.Finish();
                }
                if (resultCode != Result.Ok)
                {
                    return;
                }

                if (requestCode == PICK_FROM_CAMERA_CROP)
                {
                    // Cropped Camera Capture
                    var intent = new Intent(this, typeof(ProcessImage.ProcessImage));
                    // The camera path comes from the field set in LaunchCamera, not from the
                    // result intent.
                    intent.PutExtra("image-path", imageCapturePath);
                    intent.PutExtra("crop-image", true);
                    intent.PutExtra("scale", true);
                    intent.PutExtra("return_base64", true);
                    intent.PutExtra("jpeg_quality", jpgQuality);
                    // Maximum sizes are rounded up to whole pixels, for example 640.2 becomes 641.
                    intent.PutExtra("outputX", (int)Math.Ceiling(maxWidth));
                    intent.PutExtra("outputY", (int)Math.Ceiling(maxHeight));
                    StartActivityForResult(intent, CAMERA_CROPPED);
                }
                else if (requestCode == PICK_FROM_CHOOSER_CROP)
                {
                    // Cropped Gallery Capture
                    var path = Utilities.GetPath(this, data.Data);
                    var intent = new Intent(this, typeof(ProcessImage.ProcessImage));
                    intent.PutExtra("crop-image", true);
                    intent.PutExtra("image-path", path);
                    intent.PutExtra("scale", true);
                    intent.PutExtra("return_base64", true);
                    intent.PutExtra("jpeg_quality", jpgQuality);
                    intent.PutExtra("outputX", (int)Math.Ceiling(maxWidth));
                    intent.PutExtra("outputY", (int)Math.Ceiling(maxHeight));
                    StartActivityForResult(intent, CHOOSER_CROPPED);
                }
                else if (requestCode == PICK_FROM_CAMERA_RESIZE || requestCode == PICK_FROM_CHOOSER_RESIZE)
                {
                    // Resizing only - without cropping
                    var path = requestCode == PICK_FROM_CAMERA_RESIZE ? imageCapturePath : Utilities.GetPath(this, data.Data);
                    var intent = new Intent(this, typeof(ProcessImage.ProcessImage));
                    intent.PutExtra("crop-image", false);
                    intent.PutExtra("image-path", path);
                    intent.PutExtra("scale", true);
                    intent.PutExtra("return_base64", true);
                    intent.PutExtra("jpeg_quality", jpgQuality);
                    intent.PutExtra("outputX", (int)Math.Ceiling(maxWidth));
                    intent.PutExtra("outputY", (int)Math.Ceiling(maxHeight));
                    StartActivityForResult(intent, IMAGE_RESIZED);
                }
                else if (requestCode == CAMERA_CROPPED || requestCode == CHOOSER_CROPPED || requestCode == IMAGE_RESIZED)
                {
                    // ProcessImage returns the string in the "encodedImageBase64" extra, and it
                    // replaces any earlier value for this node.
                    var extras = data.Extras;
                    string encodedImageBase64 = extras.GetString("encodedImageBase64");
                    app.FormValues[nodeImagePicker.ID] = encodedImageBase64;
                    // With any other launch mode the value is stored but the activity stays open.
                    if (launchMode == "server")
                    {
                        SubmitImageToServer();
                    }
                    else if (launchMode == "inline")
                    {
                        this.Finish();
                    }
                }
            }
            catch (Exception ex)
            {
                Utilities.ConsoleLog(ex);
                Toast.MakeText(this, app.Localisation.GetStringWithKey("AnErrorOccurred"), ToastLength.Long).Show();
            }
        }

		/// <summary>
		/// Uses the form values already stored, including the image under the node's ID, when
		/// fetching nodes from the target URI.
		/// </summary>
		public void SubmitImageToServer()
		{
            ShowProgress(app.Localisation.GetStringWithKey("PleaseWait"), false);

            NodeFactory.FetchNodesWithPartUri(this, strTargetUri, async nodes =>
			{
				// An empty result does nothing, so the progress view stays and the activity stays
				// open.
				if (nodes.Count() > 0)
				{
					// Awaited so the nodes are in the store before the browser activity starts
					// with the first node's ID.
					await app.NodeStore.Add(nodes, true);

					RunOnUiThread(() =>
					{
						Intent intent = new Intent();
						intent.SetClass(this, typeof(Core.ABS_Browser_Activity));
						intent.PutExtra("NodeID", nodes.FirstOrDefault().ID);
						intent.AddFlags(ActivityFlags.NewTask);
						StartActivity(intent);
					});
					// Finish is called here directly, while starting the browser activity is
					// posted to the UI thread.
					Finish();
				}
			}, ex =>
			{
				HideProgress();
				ShowToast(app.Localisation.GetStringWithKey("AnErrorOccurred"));
			});
		}
        #region Activity lifecycle handling
        bool _activityIsPaused = false;
        bool _activityCreated = false;
		protected override void OnStart()
		{
			base.OnStart();
		}

		protected override void OnStop()
		{
			base.OnStop();
		}

		protected override void OnPause()
		{
			base.OnPause();
			// Progress is hidden on pause and is not shown again on resume.
			activityIsPaused = true;

			HideProgress();
		}

		protected override void OnResume()
		{
			base.OnResume();

			// Each resume makes this the app's current activity again and, when an idle timeout is
			// set, restarts the idle count.
			var application = ((Core.CoreApplication)this.Application);
			application.CurrentActivity = this;
            activityIsPaused = false;

            if (application.AppIdleTimeout.HasValue)
            {
                application.ResetAppIdleCount();
            }
        }
        #endregion

        #region ICoreActivity implementation
        /// <summary>
        /// Explicit interface member that passes the call straight to the activity's own GetString.
        /// </summary>
        string ICoreActivity.GetString(int ResId)
		{
			return base.GetString(ResId);
		}

		string strTargetUri = string.Empty;
		string launchMode = string.Empty;
		bool hasBackground = false;
		string foregroundColour = string.Empty;

		public void ShowDialog(string title, string msg, bool finish = true)
		{
			base.ShowDialog(title, msg, finish);
		}

		public void ShowToast(string msg)
		{
			RunOnUiThread(() =>
			{
				Toast.MakeText(this, msg, ToastLength.Long).Show();
			});
		}

        /// <summary>
        /// The Title argument of these overloads is ignored; all of them end in the two-argument
        /// ShowProgress below.
        /// </summary>
        public void ShowProgress(string Message)
        {
            ShowProgress(Message, false);
        }

        public void ShowProgress(string Message, string Title)
        {
            ShowProgress(Message, false);
        }

        public void ShowProgress(string Message, string Title, bool IsCancelable)
        {
            ShowProgress(Message, IsCancelable);
        }

        /// <summary>
        /// Posted to the UI thread and skipped while finishing. It needs both views in the current
        /// layout, and a null or empty message leaves the message text as it was.
        /// </summary>
        public void ShowProgress(string Message, bool IsCancelable)
        {
            RunOnUiThread(() =>
            {
                if (IsFinishing)
                    return;

                FrameLayout layoutProgressView = (FrameLayout)this.FindViewById(Resource.Id.layoutProgressView);
                TextView progressMsg = (TextView)this.FindViewById(Resource.Id.progressMessage);
                if (layoutProgressView != null && progressMsg != null)
                {
                    if (Message != null && Message.Length > 0)
                    {
                        progressMsg.Text = Message;
                        progressMsg.Visibility = ViewStates.Visible;
                    }
                    layoutProgressView.Visibility = ViewStates.Visible;
                }
            });
        }

        public void HideProgress()
        {
            RunOnUiThread(() =>
            {
                if (IsFinishing)
                    return;

                FrameLayout layoutProgressView = (FrameLayout)this.FindViewById(Resource.Id.layoutProgressView);
                TextView progressMsg = (TextView)this.FindViewById(Resource.Id.progressMessage);
                if (layoutProgressView != null && progressMsg != null)
                {
                    progressMsg.Visibility = ViewStates.Gone;
                    layoutProgressView.Visibility = ViewStates.Gone;
                }
            });
        }

		/// <summary>
		/// The session, blocking-dialog and refresh members below are empty no-ops that this
		/// activity keeps only to satisfy ICoreActivity.
		/// </summary>
		public void SessionReset()
		{

		}

		public void SessionResetVouchers()
		{
			
		}
        public void ShowBlockingDialog(string msg)
        {

        }
        public void HideBlockingDialog()
        {

        }

        public void ShowBlockWarningDialog(string msg)
        {

        }

        public void FinishActivity()
		{
		       this.Finish();
		}

		public void RefreshView()
		{

		}
        /// <summary>
        /// Converts screen pixels to dp by dividing by the density; for example 1080 px wide at
        /// density 2.5 gives 432 dp. The width in pixels is also kept.
        /// </summary>
        public void GetMetrics()
        {
            // Try to determine device screen metrics (e.g. dimensions)
            Android.Views.Display display = WindowManager.DefaultDisplay;
            Android.Util.DisplayMetrics metrics = new Android.Util.DisplayMetrics();
            display.GetMetrics(metrics);
            activityDensity = this.Resources.DisplayMetrics.Density;
            activityHeightDp = metrics.HeightPixels / activityDensity;
            activityWidthDp = metrics.WidthPixels / activityDensity;
            activityWidthPx = metrics.WidthPixels;
        }
        #endregion
    }
}
