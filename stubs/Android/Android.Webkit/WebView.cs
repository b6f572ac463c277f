// Stand-in for Android's WebView: it keeps the url it was asked to load and its history, and tells its
// WebViewClient that the page finished; no page is fetched or run. NavigateTo is what a tap on a link
// in the page does (the client may take the url over).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Android.Webkit
{
	public class WebView : AbsoluteLayout
	{
		readonly List<string> history = new List<string> ();
		readonly List<string> scripts = new List<string> ();
		WebViewClient client;

		public WebView (Context context) : base (context) { }
		public WebView (Context context, IAttributeSet attrs) : base (context, attrs) { }

		public WebSettings Settings { get; } = new WebSettings ();

		/// <summary>The url of the page shown, or null.</summary>
		public string Url => history.Count > 0 ? history[history.Count - 1] : null;

		/// <summary>The scripts run with LoadUrl("javascript:...") (none runs).</summary>
		public IReadOnlyList<string> Scripts => scripts;

		public virtual void SetWebViewClient (WebViewClient client) => this.client = client;
		// Nothing here calls a chrome client (no page runs scripts or asks for permissions).
		public virtual void SetWebChromeClient (WebChromeClient client) { }

		public virtual void LoadUrl (string url)
		{
			if (url != null && url.StartsWith ("javascript:", StringComparison.OrdinalIgnoreCase)) {
				scripts.Add (url.Substring ("javascript:".Length));
				return;
			}
			history.Add (url);
			Finished (url);
		}

		void Finished (string url)
		{
			var c = client;
			if (c != null)
				Post (() => {
					if (Url == url)
						c.OnPageFinished (this, url);
				});
		}

		public bool CanGoBack () => history.Count > 1;

		public void GoBack ()
		{
			if (!CanGoBack ())
				return;
			history.RemoveAt (history.Count - 1);
			Finished (Url);
		}
	}

	public class WebSettings : Java.Lang.Object
	{
		internal WebSettings () { }
		public bool JavaScriptEnabled { get; set; }
		public bool JavaScriptCanOpenWindowsAutomatically { get; set; }
		public void SetGeolocationEnabled (bool flag) { }
	}

	public class WebViewClient : Java.Lang.Object
	{
		public WebViewClient () { }

		public virtual bool ShouldOverrideUrlLoading (WebView view, string url) => false;
		public virtual void OnPageFinished (WebView view, string url) { }
	}

	public class WebChromeClient : Java.Lang.Object
	{
		public WebChromeClient () { }

		public virtual void OnGeolocationPermissionsShowPrompt (string origin, GeolocationPermissions.ICallback callback) { }
	}

	public class GeolocationPermissions : Java.Lang.Object
	{
		GeolocationPermissions () { }

		public interface ICallback : IJavaObject
		{
			void Invoke (string origin, bool allow, bool retain);
		}
	}
}
