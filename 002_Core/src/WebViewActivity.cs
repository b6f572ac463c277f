/*
 * Shows a URL from the Intent in a portrait WebView with JavaScript and geolocation turned on.
 * Links that start with "internal" finish this activity and are handed back to the application as
 * PendingInternalAction. Other links stay in the same WebView. After each page loads, JavaScript
 * rules passed in the Intent run on pages whose URL matches. Geolocation is granted only to the
 * origin of the first URL. The activity also implements ICoreActivity, mostly through dialogs and
 * empty members.
 */
using System;
using ZXing;
using System.Collections.Generic;

using Android;
using Newtonsoft.Json;
using Android.OS;
using Android.App;
using Android.Net;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Text.Method;

using static Core.Utilities;



namespace Core
{
	[Activity(Label = "WebViewActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class WebViewActivity : Activity, ICoreActivity
    {
        private WebView webView;
        /// <summary>
        /// Static so that the nested client classes, which hold no activity reference, can read
        /// them; starting this activity again overwrites both.
        /// </summary>
        private static string linkJSRules = string.Empty;
        private static string pageOrigin = null;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate (bundle);

            var app = (CoreApplication)Application.Context;
            // StartInternalLink finishes whatever is stored here, so this must be set before any
            // link can be clicked.
            app.CurrentActivity = this;

            SetContentView(Resource.Layout.activity_webview);
            webView = FindViewById<WebView>(Resource.Id.webview1);

            webView.Settings.JavaScriptCanOpenWindowsAutomatically = true;
            webView.SetWebViewClient(new GeoWebViewClient());
            webView.Settings.JavaScriptEnabled = true;
            webView.Settings.SetGeolocationEnabled(true);
            webView.SetWebChromeClient(new GeoWebChromeClient());

            string url = this.Intent.GetStringExtra("Uri");
            // Expected to be a JSON object that maps a regex pattern to a script, or empty for no
            // rules.
            linkJSRules = this.Intent.GetStringExtra("LinkJSRules");
            pageOrigin = OriginOf(url);

            webView.LoadUrl(url);
        }

        /// <summary>
        /// Reduces an absolute URL to scheme, host and any explicit port, dropping path and query;
        /// empty or relative input gives null.
        /// </summary>
        private static string OriginOf(string url)
        {
            System.Uri uri;
            if (String.IsNullOrEmpty(url) || !System.Uri.TryCreate(url, UriKind.Absolute, out uri))
                return null;
            return uri.GetLeftPart(UriPartial.Authority);
        }

        public class GeoWebViewClient : WebViewClient
        {
            /// <summary>
            /// Returning true means the WebView never navigates by itself: internal links leave the
            /// activity, and every other URL is loaded into the same view.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                if (url.StartsWith("internal"))
                {
                    WebViewActivity.StartInternalLink(url);
                }
                else
                {
                    view.LoadUrl(url);
                }
                return true;
            }

            /// <summary>
            /// The rules JSON is parsed again on every finished page. Each key is used as a regex
            /// on the full URL, and each matching rule injects its script through a "javascript:"
            /// URL, so several rules can run on one page.
            /// </summary>
            public override void OnPageFinished(WebView view, string url)
            {
                if (!String.IsNullOrEmpty(linkJSRules))
                {
                    var jsRules = JsonConvert.DeserializeObject<Dictionary<string, string>>(linkJSRules);
                    foreach (var jsRule in jsRules)
                    {
                        var matcher = new System.Text.RegularExpressions.Regex(jsRule.Key);
                        if (matcher.IsMatch(url))
                        {
                            view.LoadUrl("javascript:" + jsRule.Value);
                        }
                        else
                        {
                            Console.WriteLine("no match");
                        }
                    }
                }
            }

        }

        public class GeoWebChromeClient : WebChromeClient
        {
            /// <summary>
            /// Allows location only when the requesting origin equals the origin of the URL first
            /// loaded, ignoring case. If either origin is null, access is denied. Passing false as
            /// the last argument means the answer is not remembered.
            /// </summary>
            public override void OnGeolocationPermissionsShowPrompt(string origin, GeolocationPermissions.ICallback callback)
            {
                var requestOrigin = OriginOf(origin);
                bool allow = requestOrigin != null && pageOrigin != null
                             && String.Equals(requestOrigin, pageOrigin, StringComparison.OrdinalIgnoreCase);
                callback.Invoke(origin, allow, false);
            }
        }

		/// <summary>
		/// Finishes the current activity first and then records the link on the application object.
		/// </summary>
		public static void StartInternalLink(string internalLink)
		{
			var app = (CoreApplication)Application.Context;
            app.CurrentActivity.Finish();
			app.PendingInternalAction = internalLink;
		}

        /// <summary>
        /// Back moves through the WebView's history first; the activity closes only when there is
        /// no page to go back to.
        /// </summary>
        public override bool OnKeyDown(Keycode keyCode, KeyEvent e) {
            if(keyCode == Keycode.Back && webView.CanGoBack()) {
                webView.GoBack();
                return true;
            } else
                return base.OnKeyDown(keyCode, e);
        }

        public NodeStore NodeStore => ((CoreApplication)Application).NodeStore;
        /// <summary>
        /// This activity has no bitmap cache and returns null.
        /// </summary>
        public IDictionary<string, Bitmap> BitmapCache => null;
		public string activityRefTrackingID { get; set; }
		string ICoreActivity.GetString(int ResId) => base.GetString(ResId);
		private bool _activityIsPaused = false;
		public bool activityIsPaused
		{
			get { return _activityIsPaused; }
			set { _activityIsPaused = value; }
		}
        public float activityWidthPx { get; set; }
        public float activityDensity { get; set; }
        public float activityWidthDp { get; set; }
        public float activityHeightDp { get; set; }
        public bool activityCreated { get; set; }
		/// <summary>
		/// Does nothing once the activity is finishing. By default, dismissing the dialog also
		/// finishes the activity.
		/// </summary>
		public void ShowDialog(string title, string msg, bool finish = true) { if (!IsFinishing) RunOnUiThread(() => new AlertDialog.Builder(this).SetTitle(title).SetMessage(msg).SetNeutralButton(((CoreApplication)Application).Localisation.GetStringWithKey("OK"), (sender, e) => { ((Dialog)sender).Dismiss(); if (finish) Finish(); }).Show()); }
		public void ShowToast(string msg) { RunOnUiThread(() => Toast.MakeText(this, msg, ToastLength.Long).Show()); }
		ProgressDialog pd;
		public void ShowProgress(string Message) { ShowProgress(Message, string.Empty, false); }
		public void ShowProgress(string Message, bool IsCancelable) { ShowProgress(Message, string.Empty, IsCancelable); }
		public void ShowProgress(string Message, string Title) { ShowProgress(Message, Title, false); }
		/// <summary>
		/// One ProgressDialog is created lazily and reused, so later calls only change its message
		/// and cancelable flag.
		/// </summary>
		public void ShowProgress(string Message, string Title, bool IsCancelable) { RunOnUiThread(() => { if (IsFinishing) return; if (pd == null) pd = new ProgressDialog(this); pd.SetMessage(Message); pd.Indeterminate = true; pd.SetCancelable(IsCancelable); pd.Show(); }); }
		public void HideProgress() { RunOnUiThread(() => { if (pd != null) pd.Hide(); }); }
		public void SessionReset() { }
		public void ShowSessionReset(bool emptySessionResetDisplayMsg) { }
		public void SessionResetVouchers() { }
		public void SessionExpireVouchers(string voucherIDs) { }
		public void ShowBlockingDialog(string msg) { }
		public void HideBlockingDialog() { }
		public void ShowBlockWarningDialog(string msg) { }
		public void FinishActivity() { Finish(); }
		/// <summary>
		/// Height and width in dp are the pixel sizes divided by density: 1080 px at density 3.0
		/// gives 360 dp.
		/// </summary>
		public void GetMetrics() { DisplayMetrics dm = new DisplayMetrics(); WindowManager.DefaultDisplay.GetMetrics(dm); activityDensity = Resources.DisplayMetrics.Density; activityHeightDp = dm.HeightPixels / activityDensity; activityWidthDp = dm.WidthPixels / activityDensity; activityWidthPx = dm.WidthPixels; }
		public void RefreshView() { }
    }
}
