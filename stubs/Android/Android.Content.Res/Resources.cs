// Stand-in for Android's Resources, Resources.Theme, AssetManager and Configuration. Values come from
// the app's AppDirectory/Resources/values/*.xml (strings, colors, dimensions, integers, booleans,
// arrays, styles), drawables from AppDirectory/Resources/<type>/, assets from AppDirectory/Assets/.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Content.Res
{
	public class Resources : Java.Lang.Object
	{
		internal static readonly Resources App = new Resources ();

		sealed class Value
		{
			public string Text;
			public string Parent;
			public Dictionary<string, string> StyleItems;
		}

		Dictionary<(string type, string name), Value> values;
		readonly AssetManager assets = new AssetManager ();

		protected Resources () { }

		public AssetManager Assets => assets;

		public DisplayMetrics DisplayMetrics {
			get {
				var m = new DisplayMetrics ();
				m.SetTo (DisplayMetrics.Screen);
				return m;
			}
		}

		static string ResourcesDirectory => Path.Combine (ActivityThread.AppDirectory, "Resources");

		Dictionary<(string type, string name), Value> Values {
			get {
				if (values != null)
					return values;
				var map = new Dictionary<(string, string), Value> ();
				string dir = Path.Combine (ResourcesDirectory, "values");
				if (Directory.Exists (dir))
					foreach (var file in Directory.GetFiles (dir, "*.xml")) {
						XElement root;
						try {
							root = XElement.Load (file);
						} catch (Exception) {
							continue;
						}
						foreach (var e in root.Elements ()) {
							string name = (string) e.Attribute ("name");
							if (name == null)
								continue;
							string kind = e.Name.LocalName;
							if (kind == "item")
								kind = (string) e.Attribute ("type") ?? "item";
							var v = new Value { Text = InnerText (e) };
							if (kind == "style") {
								v.Parent = (string) e.Attribute ("parent");
								if (v.Parent == null && name.Contains ('.'))
									v.Parent = name.Substring (0, name.LastIndexOf ('.'));
								v.StyleItems = e.Elements ("item").Where (i => i.Attribute ("name") != null)
									.GroupBy (i => (string) i.Attribute ("name")).ToDictionary (g => g.Key, g => g.Last ().Value.Trim ());
								name = name.Replace ('.', '_');
							}
							map[(kind, name)] = v;
						}
					}
				return values = map;
			}
		}

		static string InnerText (XElement e)
		{
			// <string> may hold markup (<b>, <u>, <xliff:g>); its text is what the app sees.
			string text = string.Concat (e.DescendantNodes ().OfType<XText> ().Select (t => t.Value));
			// A fully quoted string is returned with its escapes left as written. Unquoted text
			// keeps its runs of whitespace, whereas Android's resource compiler collapses them.
			if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
				return text.Substring (1, text.Length - 2);
			text = text.Replace ("\\'", "'").Replace ("\\\"", "\"").Replace ("\\n", "\n").Replace ("\\t", "\t").Replace ("\\@", "@").Replace ("\\?", "?");
			return text;
		}

		public class NotFoundException : Android.Util.AndroidException
		{
			public NotFoundException (string name) : base (name) { }
		}

		(string type, string name) Name (int id)
		{
			var n = ActivityThread.ResourceName (id);
			if (n.type == null)
				throw new NotFoundException ("Resource ID #0x" + id.ToString ("x"));
			return n;
		}

		Value Lookup (int id)
		{
			var (type, name) = Name (id);
			return Lookup (type, name) ?? throw new NotFoundException ("Resource ID #0x" + id.ToString ("x") + " (" + type + "/" + name + ")");
		}

		// An <item type="..."> of the values files is keyed by its type.
		Value Lookup (string type, string name) => Values.TryGetValue ((type, name), out var v) ? v : null;

		/// <summary>Follows @type/name references to the final text.</summary>
		string Resolve (string text, int depth = 0)
		{
			if (text == null || depth > 10)
				return text;
			var m = Regex.Match (text.Trim (), @"^@(?:\+)?(android:)?([a-z]+)/(.+)$");
			if (!m.Success)
				return text;
			// Only the four framework colors that FrameworkValue knows resolve. Any other
			// @android: reference comes back as the reference text itself.
			if (m.Groups[1].Success && m.Groups[1].Length > 0)
				return FrameworkValue (m.Groups[2].Value, m.Groups[3].Value) ?? text;
			var v = Lookup (m.Groups[2].Value, m.Groups[3].Value.Replace ('.', '_'));
			return v == null ? text : Resolve (v.Text, depth + 1);
		}

		static string FrameworkValue (string type, string name)
		{
			if (type == "color")
				switch (name) {
				case "white": return "#ffffffff";
				case "black": return "#ff000000";
				case "transparent": return "#00000000";
				case "darker_gray": return "#ffaaaaaa";
				}
			return null;
		}

		public string GetString (int id) => GetText (id);

		public string GetString (int id, params Java.Lang.Object[] formatArgs) => JavaFormat (GetString (id), formatArgs?.Select (a => (object) a).ToArray () ?? new object[0]);

		public string GetText (int id)
		{
			var (type, name) = Name (id);
			var v = Lookup (type, name) ?? throw new NotFoundException ("String resource ID #0x" + id.ToString ("x"));
			string text = Resolve (v.Text);
			if (type == "color")
				return NormalizeColorText (text);
			return text;
		}

		static string NormalizeColorText (string text)
		{
			try {
				return "#" + ((uint) ParseColor (text)).ToString ("x8");
			} catch (Exception) {
				return text;
			}
		}

		internal static int ParseColor (string text)
		{
			string s = text.Trim ();
			if (!s.StartsWith ("#"))
				throw new NotFoundException ("Not a color: " + text);
			s = s.Substring (1);
			switch (s.Length) {
			case 3: s = "ff" + string.Concat (s.Select (c => new string (c, 2))); break;
			case 4: s = string.Concat (s.Select (c => new string (c, 2))); break;
			case 6: s = "ff" + s; break;
			case 8: break;
			default: throw new NotFoundException ("Not a color: " + text);
			}
			return unchecked ((int) uint.Parse (s, NumberStyles.HexNumber, CultureInfo.InvariantCulture));
		}

		public Color GetColor (int id) => new Color (ColorValue (id));

		int ColorValue (int id)
		{
			if ((id >> 24) == 0x01) {
				var (type, name) = ActivityThread.ResourceName (id);
				var fv = FrameworkValue ("color", name);
				if (fv != null)
					return ParseColor (fv);
			}
			var v = Lookup (id);
			return ParseColor (Resolve (v.Text));
		}

		public float GetDimension (int id) => DimensionValue (Resolve (Lookup (id).Text));
		public int GetDimensionPixelSize (int id)
		{
			float f = GetDimension (id);
			// Math.Round rounds halves to even, so 2.5 px gives 2 where Android's
			// GetDimensionPixelSize gives 3. A small negative value gives 0 here, whereas Android
			// gives -1.
			int px = (int) Math.Round (f);
			return px == 0 && f > 0 ? 1 : px;
		}

		internal static float DimensionValue (string text)
		{
			var m = Regex.Match (text.Trim (), @"^(-?[0-9]*\.?[0-9]+)\s*(dp|dip|sp|px|pt|in|mm)?$");
			if (!m.Success)
				throw new NotFoundException ("Not a dimension: " + text);
			float value = float.Parse (m.Groups[1].Value, CultureInfo.InvariantCulture);
			var metrics = DisplayMetrics.Screen;
			switch (m.Groups[2].Value) {
			case "dp":
			case "dip": return value * metrics.Density;
			case "sp": return value * metrics.ScaledDensity;
			case "pt": return value * metrics.Xdpi / 72f;
			case "in": return value * metrics.Xdpi;
			case "mm": return value * metrics.Xdpi / 25.4f;
			default: return value;
			}
		}

		public Drawable GetDrawable (int id)
		{
			var (type, name) = Name (id);
			if (type == "color")
				return new ColorDrawable (GetColor (id));
			return Drawable.FromResource (id);
		}

		public Theme NewTheme () => new Theme (this);

		/// <summary>The items of a style and its parents (nearest first wins), keyed by attribute name without "android:".</summary>
		internal Dictionary<string, string> StyleItems (int styleId)
		{
			var result = new Dictionary<string, string> ();
			var (type, name) = ActivityThread.ResourceName (styleId);
			if (type != "style")
				return result;
			string current = name;
			for (int depth = 0; current != null && depth < 20; depth++) {
				var v = Lookup ("style", current.Replace ('.', '_'));
				if (v == null)
					break;
				foreach (var kv in v.StyleItems) {
					string key = kv.Key.StartsWith ("android:") ? kv.Key.Substring (8) : kv.Key;
					if (!result.ContainsKey (key))
						result[key] = kv.Value;
				}
				string parent = v.Parent;
				// A parent written as @android:style/... is looked up among the app's own styles,
				// finds nothing and ends the chain, so framework theme items are never inherited
				// as they are on Android.
				if (parent != null && parent.StartsWith ("@style/"))
					parent = parent.Substring (7);
				current = parent;
			}
			return result;
		}

		/// <summary>Formats as java.lang.String.format does for the specifiers Android strings use (%s %d %f %1$s %%...).</summary>
		internal static string JavaFormat (string format, object[] args)
		{
			int next = 0;
			return Regex.Replace (format, @"%(?:(\d+)\$)?([-#+ 0,(]*)(\d+)?(?:\.(\d+))?([a-zA-Z%])", m => {
				char conv = m.Groups[5].Value[0];
				if (conv == '%')
					return "%";
				if (conv == 'n')
					return "\n";
				int index = m.Groups[1].Success ? int.Parse (m.Groups[1].Value) - 1 : next++;
				// A missing argument becomes null, so %s prints "null" and %d prints 0, whereas
				// Java's String.format throws MissingFormatArgumentException.
				object arg = index < args.Length ? args[index] : null;
				if (arg is Java.Lang.Object jo && jo.boxed != null)
					arg = jo.boxed;
				string flags = m.Groups[2].Value;
				int width = m.Groups[3].Success ? int.Parse (m.Groups[3].Value) : 0;
				int? precision = m.Groups[4].Success ? int.Parse (m.Groups[4].Value) : (int?) null;
				string s;
				var inv = CultureInfo.InvariantCulture;
				switch (char.ToLowerInvariant (conv)) {
				case 'd': s = Convert.ToInt64 (arg, inv).ToString (flags.Contains (',') ? "N0" : "D", inv); break;
				case 'f': s = Convert.ToDouble (arg, inv).ToString ("F" + (precision ?? 6), inv); break;
				case 'x': s = Convert.ToInt64 (arg, inv).ToString ("x", inv); break;
				case 'b': s = arg == null ? "false" : arg is bool b ? (b ? "true" : "false") : "true"; break;
				case 'c': s = Convert.ToChar (arg, inv).ToString (); break;
				// Unlike Java, a bool given to %s prints "True" or "False". Conversions not listed
				// above, such as %e and %g, are printed as %s, and the '+', ' ', '(' and '#' flags
				// are ignored.
				default: s = arg == null ? "null" : Convert.ToString (arg, inv); if (precision.HasValue && s.Length > precision) s = s.Substring (0, precision.Value); break;
				}
				if (char.IsUpper (conv))
					s = s.ToUpperInvariant ();
				if (width > s.Length)
					s = flags.Contains ('-') ? s.PadRight (width) : s.PadLeft (width, flags.Contains ('0') ? '0' : ' ');
				return s;
			});
		}

		public sealed class Theme : Java.Lang.Object
		{
			readonly Resources resources;
			readonly Dictionary<string, string> items = new Dictionary<string, string> ();

			internal Theme (Resources resources) { this.resources = resources; }

			public void ApplyStyle (int resId, bool force)
			{
				foreach (var kv in resources.StyleItems (resId))
					if (force || !items.ContainsKey (kv.Key))
						items[kv.Key] = kv.Value;
			}

			/// <summary>Looks the attribute up in the theme; outValue gets the resource it names (0 for a plain value).</summary>
			public bool ResolveAttribute (int resid, TypedValue outValue, bool resolveRefs)
			{
				var (type, name) = ActivityThread.ResourceName (resid);
				if (name == null || !items.TryGetValue (name, out var text))
					return false;
				var m = Regex.Match (text, @"^@(?:\+)?(android:)?([a-z]+)/(.+)$");
				// Only ResourceId is set, and resolveRefs is ignored. Android's ResolveAttribute
				// also fills the value's type and data.
				outValue.ResourceId = m.Success ? ActivityThread.ResourceId (m.Groups[2].Value, m.Groups[1].Value + m.Groups[3].Value.Replace ('.', '_')) : 0;
				return true;
			}
		}
	}

	public sealed class AssetManager : Java.Lang.Object
	{
		internal AssetManager () { }

		static string Root => Path.Combine (ActivityThread.AppDirectory, "Assets");

		static string PathOf (string fileName)
		{
			var full = Path.GetFullPath (Path.Combine (Root, fileName ?? ""));
			if (!full.StartsWith (Path.GetFullPath (Root)))
				throw new Java.IO.FileNotFoundException (fileName);
			return full;
		}

		public global::System.IO.Stream Open (string fileName)
		{
			var path = PathOf (fileName);
			if (!File.Exists (path))
				throw new Java.IO.FileNotFoundException (fileName);
			return new FileStream (path, FileMode.Open, FileAccess.Read, FileShare.Read);
		}
	}
}
