// Stand-in for Android's WebView: it loads each page over the phone's network (a GET; no script in the
// page runs), keeps the pages' history, and tells its WebViewClient, as Android does, that a page has
// finished and that a link in the page was tapped (ClickLink: the client may take the url over, else the
// page loads here). What it keeps of a page is its title and its links, or why it failed to load.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Android.Webkit
{
	public class WebView : AbsoluteLayout
	{
		static readonly HttpClient http = new HttpClient ();

		/// <summary>A page in the history: its url, and once loaded, its title and links or its error.</summary>
		sealed class Page
		{
			public string Url, Title, Error;
			public List<(string Text, string Url)> Links = new List<(string, string)> ();
		}

		readonly List<Page> history = new List<Page> ();
		readonly List<string> scripts = new List<string> ();
		WebViewClient client;

		public WebView (Context context) : base (context) { }
		public WebView (Context context, IAttributeSet attrs) : base (context, attrs) { }

		public WebSettings Settings { get; } = new WebSettings ();

		Page Current => history.LastOrDefault ();

		/// <summary>The url of the page shown, or null.</summary>
		public string Url => Current?.Url;

		/// <summary>The title of the page shown, once loaded.</summary>
		public string Title => Current?.Title;

		/// <summary>Why the page shown failed to load, or null.</summary>
		public string Error => Current?.Error;

		/// <summary>The links of the page shown: their text and their absolute url.</summary>
		public IReadOnlyList<(string Text, string Url)> Links => Current?.Links ?? new List<(string, string)> ();

		/// <summary>The scripts run on the page shown with LoadUrl("javascript:...") (none runs).</summary>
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
			var page = new Page { Url = url };
			history.Add (page);
			scripts.Clear ();
			Task.Run (() => Fetch (page)).ContinueWith (_ => Finished (page));
		}

		/// <summary>A tap on a link in the page: the client may take the url over; else the page loads here.</summary>
		public void ClickLink (string url)
		{
			if (client?.ShouldOverrideUrlLoading (this, url) != true)
				LoadUrl (url);
		}

		static void Fetch (Page page)
		{
			string html;
			try {
				using var reply = http.Send (new HttpRequestMessage (HttpMethod.Get, page.Url));
				html = reply.Content.ReadAsStringAsync ().Result;
			} catch (Exception e) {
				page.Error = e.Message;
				return;
			}
			var title = Regex.Match (html, "<title[^>]*>(.*?)</title>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
			page.Title = title.Success ? Text (title.Groups[1].Value) : null;
			foreach (Match a in Regex.Matches (html, "<a\\s[^>]*href\\s*=\\s*[\"']([^\"']*)[\"'][^>]*>(.*?)</a>", RegexOptions.Singleline | RegexOptions.IgnoreCase)) {
				string href = WebUtility.HtmlDecode (a.Groups[1].Value);
				// A url with a scheme stays as written; the others are relative to the page.
				if (!Regex.IsMatch (href, "^[a-zA-Z][a-zA-Z0-9+.-]*:"))
					href = new Uri (new Uri (page.Url), href).ToString ();
				page.Links.Add ((Text (a.Groups[2].Value), href));
			}
		}

		/// <summary>The text of some HTML: no tags, entities decoded, spaces joined.</summary>
		static string Text (string html) => Regex.Replace (WebUtility.HtmlDecode (Regex.Replace (html, "<[^>]*>", "")), "\\s+", " ").Trim ();

		void Finished (Page page)
		{
			var c = client;
			Post (() => {
				if (Current == page)
					c?.OnPageFinished (this, page.Url);
			});
		}

		public bool CanGoBack () => history.Count > 1;

		public void GoBack ()
		{
			if (!CanGoBack ())
				return;
			history.RemoveAt (history.Count - 1);
			scripts.Clear ();
			Finished (Current);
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
