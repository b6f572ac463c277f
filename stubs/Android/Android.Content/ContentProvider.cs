// Stand-in for Android's ContentProvider, ContentResolver, ContentValues and UriMatcher. A resolver call
// reaches the provider registered for the URI's authority: the app's own (from its manifest or its
// [ContentProvider] attribute) or one the device registers (e.g. contacts).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Database;
using Android.OS;

namespace Android.Content
{
	public abstract class ContentProvider : Java.Lang.Object
	{
		protected ContentProvider () { }

		Context context;
		public Context Context => context;
		internal void Attach (Context ctx) { context = ctx; }

		public abstract bool OnCreate ();
		public abstract ICursor Query (Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder);
		public abstract string GetType (Android.Net.Uri uri);
		public abstract Android.Net.Uri Insert (Android.Net.Uri uri, ContentValues values);
		public abstract int Delete (Android.Net.Uri uri, string selection, string[] selectionArgs);
		public abstract int Update (Android.Net.Uri uri, ContentValues values, string selection, string[] selectionArgs);

		/// <summary>The stream behind a URI the provider serves as a file; none unless a provider says.</summary>
		public virtual Stream OpenInputStream (Android.Net.Uri uri) => throw new Java.IO.FileNotFoundException ("No files supported by provider at " + uri);
	}

	public class ContentResolver : Java.Lang.Object
	{
		public const string SchemeContent = "content";
		public const string SchemeFile = "file";

		internal static readonly ContentResolver Instance = new ContentResolver ();

		static readonly Dictionary<string, ContentProvider> providers = new Dictionary<string, ContentProvider> ();

		protected ContentResolver () { }

		/// <summary>Makes the provider answer for its authority (the runtime does this for the app's providers).</summary>
		public static void RegisterProvider (string authority, ContentProvider provider)
		{
			// Android has no such public method. Registering here neither attaches a context nor
			// calls OnCreate, so the caller must do both if the provider needs them.
			lock (providers)
				providers[authority] = provider;
		}

		internal static void ClearProviders ()
		{
			lock (providers)
				providers.Clear ();
		}

		ContentProvider Provider (Android.Net.Uri uri)
		{
			lock (providers)
				return uri?.Authority != null && providers.TryGetValue (uri.Authority, out var p) ? p : null;
		}

		public ICursor Query (Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
			=> Provider (uri)?.Query (uri, projection, selection, selectionArgs, sortOrder);

		public Stream OpenInputStream (Android.Net.Uri uri)
		{
			if (uri == null)
				throw new Java.Lang.NullPointerException ("uri");
			// Only file and registered-authority URIs are handled. An android.resource URI, which
			// Android opens from the app's resources, fails here with FileNotFoundException.
			if (uri.Scheme == SchemeFile) {
				if (!File.Exists (uri.Path))
					throw new Java.IO.FileNotFoundException (uri.Path + ": open failed: ENOENT (No such file or directory)");
				return new FileStream (uri.Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			}
			var provider = Provider (uri) ?? throw new Java.IO.FileNotFoundException ("No content provider: " + uri);
			return provider.OpenInputStream (uri);
		}
	}

	public sealed class ContentValues : Java.Lang.Object, IParcelable
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object> ();

		public ContentValues () { }
		internal IEnumerable<KeyValuePair<string, object>> Entries => values;

		/// <summary>
		/// Only string values can be put, unlike Android's ContentValues, which has overloads for
		/// numbers, booleans and byte arrays.
		/// </summary>
		public void Put (string key, string value) => values[key] = value;

		public override string ToString () => string.Join (" ", values.Select (kv => kv.Key + "=" + kv.Value));
	}

	public class UriMatcher : Java.Lang.Object
	{
		public const int NoMatch = -1;

		readonly int rootCode;
		readonly List<(string authority, string[] segments, int code)> entries = new List<(string, string[], int)> ();

		public UriMatcher (int code) { rootCode = code; }

		public void AddURI (string authority, string path, int code)
		{
			var segs = (path ?? "").TrimStart ('/').Split ('/', StringSplitOptions.RemoveEmptyEntries);
			entries.Add ((authority, segs, code));
		}

		public int Match (Android.Net.Uri uri)
		{
			var segs = uri.PathSegments;
			foreach (var (authority, pattern, code) in entries) {
				if (authority != "*" && authority != uri.Authority)
					continue;
				if (pattern.Length != segs.Count)
					continue;
				bool ok = true;
				for (int i = 0; i < pattern.Length && ok; i++)
					ok = pattern[i] == "*" || (pattern[i] == "#" ? segs[i].Length > 0 && segs[i].All (char.IsDigit) : pattern[i] == segs[i]);
				if (ok)
					return code;
			}
			return segs.Count == 0 && uri.Authority == null ? rootCode : NoMatch;
		}
	}
}
