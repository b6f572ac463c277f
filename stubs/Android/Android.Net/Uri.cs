// Stand-in for Android's Uri: an immutable URI reference (content://, file://, http://, market://...),
// parsed into its parts as RFC 3986 describes, and its Builder.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Android.OS;

namespace Android.Net
{
	public class Uri : Java.Lang.Object, IParcelable, IComparable<Uri>
	{
		static readonly Regex parts = new Regex (@"^(?:([^:/?#]+):)?(?://([^/?#]*))?([^?#]*)(?:\?([^#]*))?(?:#(.*))?$", RegexOptions.Singleline);

		readonly string text;
		readonly string scheme, authority, path, query, fragment;
		readonly bool hasAuthority, hasQuery, hasFragment;

		Uri (string uriString)
		{
			text = uriString ?? throw new Java.Lang.NullPointerException ("uriString");
			var m = parts.Match (text);
			scheme = m.Groups[1].Success ? m.Groups[1].Value : null;
			hasAuthority = m.Groups[2].Success;
			authority = hasAuthority ? m.Groups[2].Value : null;
			path = m.Groups[3].Value;
			hasQuery = m.Groups[4].Success;
			query = hasQuery ? m.Groups[4].Value : null;
			hasFragment = m.Groups[5].Success;
			fragment = hasFragment ? m.Groups[5].Value : null;
		}

		public static Uri Parse (string uriString) => new Uri (uriString);

		public static Uri FromFile (Java.IO.File file)
		{
			if (file == null)
				throw new Java.Lang.NullPointerException ("file");
			return new Builder ().Scheme ("file").Authority ("").Path (file.AbsolutePath).Build ();
		}

		public static Uri WithAppendedPath (Uri baseUri, string pathSegment)
			=> baseUri.BuildUpon ().AppendEncodedPath (pathSegment).Build ();

		public string Scheme => scheme;
		public bool IsHierarchical => scheme == null || text.Length > scheme.Length + 1 && text[scheme.Length + 1] == '/';
		public bool IsOpaque => !IsHierarchical;

		public string EncodedSchemeSpecificPart {
			get {
				string s = scheme == null ? text : text.Substring (scheme.Length + 1);
				int hash = s.IndexOf ('#');
				return hash < 0 ? s : s.Substring (0, hash);
			}
		}

		public string EncodedAuthority => IsHierarchical ? authority : null;
		public string Authority => Decode (EncodedAuthority);
		public string EncodedPath => IsHierarchical ? path : null;
		public string Path => Decode (EncodedPath);

		public IList<string> PathSegments =>
			(EncodedPath ?? "").Split ('/').Where (s => s.Length > 0).Select (Decode).ToList ();
		public string LastPathSegment => PathSegments.LastOrDefault ();

		public Builder BuildUpon ()
		{
			var b = new Builder ().Scheme (scheme);
			if (IsOpaque)
				return b.OpaquePart (EncodedSchemeSpecificPart).EncodedFragment (fragment);
			if (hasAuthority)
				b.EncodedAuthority (authority);
			b.EncodedPath (path);
			if (hasQuery)
				b.EncodedQuery (query);
			if (hasFragment)
				b.EncodedFragment (fragment);
			return b;
		}

		public override string ToString () => text;
		public override bool Equals (object obj) => obj is Uri u && u.text == text;
		public override int GetHashCode () => text.GetHashCode ();
		public int CompareTo (Uri other) => string.CompareOrdinal (text, other?.text);

		public static bool operator == (Uri a, Uri b) => ReferenceEquals (a, b) || (a is object && a.Equals (b));
		public static bool operator != (Uri a, Uri b) => !(a == b);

		const string Unreserved = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789_!.~'()*-";

		public static string Encode (string s, string allow)
		{
			if (s == null)
				return null;
			var sb = new StringBuilder ();
			foreach (byte b in Encoding.UTF8.GetBytes (s)) {
				char c = (char) b;
				if (b < 0x80 && (Unreserved.IndexOf (c) >= 0 || (allow != null && allow.IndexOf (c) >= 0)))
					sb.Append (c);
				else
					sb.Append ('%').Append (b.ToString ("X2"));
			}
			return sb.ToString ();
		}

		public static string Decode (string s)
		{
			if (s == null)
				return null;
			if (s.IndexOf ('%') < 0)
				return s;
			var bytes = new List<byte> ();
			var sb = new StringBuilder ();
			for (int i = 0; i < s.Length; i++) {
				if (s[i] == '%' && i + 2 < s.Length && IsHex (s[i + 1]) && IsHex (s[i + 2])) {
					bytes.Add (Convert.ToByte (s.Substring (i + 1, 2), 16));
					i += 2;
					continue;
				}
				if (bytes.Count > 0) {
					sb.Append (Encoding.UTF8.GetString (bytes.ToArray ()));
					bytes.Clear ();
				}
				sb.Append (s[i]);
			}
			if (bytes.Count > 0)
				sb.Append (Encoding.UTF8.GetString (bytes.ToArray ()));
			return sb.ToString ();
		}

		static bool IsHex (char c) => (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');

		public sealed class Builder : Java.Lang.Object
		{
			string scheme, opaque, authority, path = "", query, fragment;

			public Builder () { }

			public Builder Scheme (string value) { scheme = value; return this; }
			public Builder OpaquePart (string value) { opaque = value; return this; }
			public Builder Authority (string value) { opaque = null; authority = Encode (value, "@:[]"); return this; }
			public Builder EncodedAuthority (string value) { opaque = null; authority = value; return this; }
			public Builder Path (string value) { opaque = null; path = Encode (value, "/"); return this; }
			public Builder EncodedPath (string value) { opaque = null; path = value ?? ""; return this; }
			/// <summary>
			/// Here a leading slash on the segment is not doubled and an empty segment changes
			/// nothing, while Android always adds one slash unless the old path already ends in
			/// one, so "a" plus "/b" gives "a//b" there and an empty segment adds a trailing slash.
			/// </summary>
			public Builder AppendEncodedPath (string segment)
			{
				opaque = null;
				if (string.IsNullOrEmpty (segment))
					return this;
				if (path.Length == 0 || !path.EndsWith ("/"))
					path += segment.StartsWith ("/") ? segment : "/" + segment;
				else
					path += segment.TrimStart ('/');
				return this;
			}
			public Builder EncodedQuery (string value) { opaque = null; query = value; return this; }
			public Builder EncodedFragment (string value) { fragment = value; return this; }

			public Uri Build ()
			{
				var sb = new StringBuilder ();
				if (scheme != null)
					sb.Append (scheme).Append (':');
				if (opaque != null)
					sb.Append (opaque);
				else {
					if (authority != null)
						sb.Append ("//").Append (authority);
					// A slash is added only when an authority is set, while Android's builder
					// makes the path absolute whenever a scheme or authority is present, so scheme
					// "x" with path "a" gives "x:a" here but "x:/a" on Android.
					if (path.Length > 0 && authority != null && !path.StartsWith ("/"))
						sb.Append ('/');
					sb.Append (path);
					if (query != null)
						sb.Append ('?').Append (query);
				}
				if (fragment != null)
					sb.Append ('#').Append (fragment);
				return new Uri (sb.ToString ());
			}

			public override string ToString () => Build ().ToString ();
		}
	}
}
