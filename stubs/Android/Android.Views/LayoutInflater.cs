// Stand-in for Android's LayoutInflater: builds a view tree from a layout file of the app
// (AppDirectory/Resources/layout/<name>.xml). Element names map to view classes: plain names to
// Android.Widget / Android.Views / Android.Webkit, dotted Java names (android.support.v7.widget.Toolbar)
// to the C# namespace of the same words (Android.Support.V7.Widget.Toolbar), custom views to their C#
// full name; each view is made with its (Context, IAttributeSet) constructor.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
	public class LayoutInflater : Java.Lang.Object
	{
		public const string AndroidNamespace = "http://schemas.android.com/apk/res/android";

		public LayoutInflater (Context context) { Context = context; }

		public Context Context { get; }

		public static LayoutInflater From (Context context) => new LayoutInflater (context);
		public static LayoutInflater FromContext (Context context) => From (context);

		public View Inflate (int resource, ViewGroup root) => Inflate (resource, root, root != null);

		public View Inflate (int resource, ViewGroup root, bool attachToRoot)
		{
			var builtIn = BuiltInLayout (resource);
			if (builtIn != null)
				return Finish (builtIn (Context), root, attachToRoot, null);

			string path = LayoutPath (resource);
			using var reader = XmlReader.Create (path, new XmlReaderSettings { IgnoreComments = true, IgnoreWhitespace = true });
			var doc = new XmlDocument ();
			doc.Load (reader);
			var element = doc.DocumentElement;
			var attrs = new XmlAttributeSet (element);
			// A <merge> root goes through CreateView like any other element and fails as an
			// unknown class, where Android adds its children straight to root.
			var view = CreateView (element, attrs);
			if (view is ViewGroup group)
				InflateChildren (element, group);
			view.FinishInflate ();
			return Finish (view, root, attachToRoot, attrs);
		}

		View Finish (View view, ViewGroup root, bool attachToRoot, IAttributeSet attrs)
		{
			if (root == null)
				return view;
			var lp = attrs != null ? root.GenerateLayoutParams (attrs) : null;
			if (attachToRoot) {
				if (lp != null)
					root.AddView (view, lp);
				else
					root.AddView (view);
				return root;
			}
			if (lp != null)
				view.LayoutParameters = lp;
			return view;
		}

		void InflateChildren (XmlElement parentElement, ViewGroup parent)
		{
			foreach (XmlNode node in parentElement.ChildNodes) {
				if (!(node is XmlElement element))
					continue;
				var attrs = new XmlAttributeSet (element);
				// <include> and <requestFocus> children also fail as unknown classes here, where
				// Android expands the first and applies the second.
				var view = CreateView (element, attrs);
				if (view is ViewGroup group)
					InflateChildren (element, group);
				view.FinishInflate ();
				parent.AddView (view, parent.GenerateLayoutParams (attrs));
			}
		}

		View CreateView (XmlElement element, IAttributeSet attrs)
		{
			string name = element.LocalName;
			if (name == "fragment")
				return CreateFragmentPlaceholder (element, attrs);
			var type = ViewType (name);
			if (type == null)
				throw new InflateException ("Binary XML file: Error inflating class " + name);
			var ctor = type.GetConstructor (new[] { typeof (Context), typeof (IAttributeSet) });
			try {
				if (ctor != null)
					return (View) ctor.Invoke (new object[] { Context, attrs });
				// This fallback goes beyond Android, which needs the (Context, IAttributeSet)
				// constructor; a view built this way gets none of the element's attributes.
				ctor = type.GetConstructor (new[] { typeof (Context) });
				if (ctor != null)
					return (View) ctor.Invoke (new object[] { Context });
			} catch (TargetInvocationException e) {
				throw new InflateException ("Binary XML file: Error inflating class " + name, e.InnerException);
			}
			throw new InflateException ("Binary XML file: Error inflating class " + name + " (no (Context, IAttributeSet) constructor)");
		}

		/// <summary>
		/// Called for a &lt;fragment&gt; element with the placeholder FrameLayout that takes its place
		/// (it carries the element's id and tag), the fragment's class name and the context. The
		/// fragment runtime puts the fragment's view into the placeholder.
		/// </summary>
		internal static Action<Context, FrameLayout, string> FragmentElementInflated;

		View CreateFragmentPlaceholder (XmlElement element, IAttributeSet attrs)
		{
			// Android puts the fragment's own view in the element's place, with its id; here a
			// FrameLayout takes the id and the fragment view goes inside it.
			var frame = new FrameLayout (Context, attrs);
			string className = element.GetAttribute ("name", AndroidNamespace);
			if (string.IsNullOrEmpty (className))
				className = element.GetAttribute ("class");
			FragmentElementInflated?.Invoke (Context, frame, className);
			return frame;
		}

		// ---- class names ----

		static readonly ConcurrentDictionary<string, Type> typeCache = new ConcurrentDictionary<string, Type> ();

		static readonly string[] plainNamespaces = { "Android.Widget.", "Android.Views.", "Android.Webkit." };

		internal static Type ViewType (string name)
		{
			return typeCache.GetOrAdd (name, n => {
				if (!n.Contains ('.')) {
					foreach (var ns in plainNamespaces) {
						var t = typeof (View).Assembly.GetType (ns + n);
						if (t != null)
							return t;
					}
					return null;
				}
				return FindClass (n, typeof (View));
			});
		}

		/// <summary>The class a layout names: its C# full name, or its Java name (android.support.v7.widget.Toolbar
		/// -> Android.Support.V7.Widget.Toolbar; com.google.android.gms.maps.X -> Android.Gms.Maps.X, as Xamarin binds them).</summary>
		internal static Type FindClass (string name, Type baseType)
		{
			string java = name.StartsWith ("com.google.android.gms.", StringComparison.Ordinal) ? "android.gms." + name.Substring ("com.google.android.gms.".Length) : name;
			string csharp = string.Join (".", java.Split ('.').Select (p => p.Length > 0 ? char.ToUpperInvariant (p[0]) + p.Substring (1) : p));
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies ())
				foreach (var candidate in new[] { name, csharp }) {
					var t = asm.GetType (candidate);
					if (t != null && baseType.IsAssignableFrom (t))
						return t;
				}
			return null;
		}

		// ---- resources ----

		static string LayoutPath (int resource)
		{
			var (type, name) = AppResources.ResourceName (resource);
			if (type != "layout" || name == null)
				throw AppResources.NotFound ("Resource ID #0x" + resource.ToString ("x") + " is not a layout");
			// Only the plain layout folder is read. Folders with qualifiers, such as layout-land,
			// which Android would pick by configuration, are never looked at.
			string path = Path.Combine (AppResources.AppDirectory, "Resources", "layout", name + ".xml");
			if (!File.Exists (path))
				throw AppResources.NotFound ("Layout file " + path + " not found");
			return path;
		}

		static Func<Context, View> BuiltInLayout (int resource)
		{
			if (resource == Android.Resource.Layout.SimpleListItem1)
				return c => new TextView (c) { Id = Android.Resource.Id.Text1 };
			if (resource == Android.Resource.Layout.SimpleListItem2)
				return c => {
					var item = new TwoLineListItem (c);
					item.AddView (new TextView (c) { Id = Android.Resource.Id.Text1 });
					item.AddView (new TextView (c) { Id = Android.Resource.Id.Text2 });
					return item;
				};
			return null;
		}

		/// <summary>"@+id/x", "@id/x", "@layout/x", "@android:id/x" ... -> the resource id, or 0.</summary>
		internal static int ResolveReference (string value)
		{
			if (string.IsNullOrEmpty (value) || value[0] != '@')
				return 0;
			string s = value.Substring (1);
			if (s.StartsWith ("+", StringComparison.Ordinal))
				s = s.Substring (1);
			bool framework = false;
			if (s.StartsWith ("android:", StringComparison.Ordinal)) {
				framework = true;
				s = s.Substring ("android:".Length);
			}
			int slash = s.IndexOf ('/');
			if (slash < 0)
				return 0;
			string type = s.Substring (0, slash), name = s.Substring (slash + 1);
			int colon = type.IndexOf (':');
			if (colon >= 0)
				type = type.Substring (colon + 1);
			if (framework)
				return AppResources.FrameworkId (type, name);
			return AppResources.ResourceId (type, name);
		}

		/// <summary>A text attribute: "@string/x" is looked up in the app's strings, other text is taken as written.</summary>
		internal static string ResolveText (Context context, string value)
		{
			if (value == null)
				return null;
			if (value.StartsWith ("@string/", StringComparison.Ordinal) || value.StartsWith ("@android:string/", StringComparison.Ordinal)) {
				int id = ResolveReference (value);
				return id != 0 ? AppResources.GetString (context, id) ?? value : value;
			}
			if (value.StartsWith ("\\@", StringComparison.Ordinal) || value.StartsWith ("\\?", StringComparison.Ordinal))
				return value.Substring (1);
			return value;
		}

		/// <summary>"12dp", "14sp", "3px", "@dimen/x" -> pixels on this device.</summary>
		internal static int ParseDimension (string value)
		{
			if (string.IsNullOrEmpty (value))
				return 0;
			if (value.StartsWith ("@dimen/", StringComparison.Ordinal)) {
				int id = ResolveReference (value);
				return id != 0 ? AppResources.GetDimensionPixelSize (id) : 0;
			}
			var metrics = DisplayMetrics.Screen;
			string[] units = { "dip", "dp", "sp", "px", "pt", "in", "mm" };
			foreach (var unit in units)
				if (value.EndsWith (unit, StringComparison.Ordinal)) {
					if (!float.TryParse (value.Substring (0, value.Length - unit.Length), NumberStyles.Float, CultureInfo.InvariantCulture, out float n))
						return 0;
					ComplexUnitType u = unit switch {
						"dip" => ComplexUnitType.Dip,
						"dp" => ComplexUnitType.Dip,
						"sp" => ComplexUnitType.Sp,
						"pt" => ComplexUnitType.Pt,
						"in" => ComplexUnitType.In,
						"mm" => ComplexUnitType.Mm,
						_ => ComplexUnitType.Px,
					};
					// Math.Round rounds halves to even and lets a small size fall to 0, where
					// Android rounds halves up and keeps at least 1 pixel (0.1dp at density 3 is
					// 0.3: 0 here, 1 on Android).
					return (int) Math.Round (TypedValue.ApplyDimension (u, n, metrics));
				}
			return float.TryParse (value, NumberStyles.Float, CultureInfo.InvariantCulture, out float px) ? (int) px : 0;
		}
	}

	/// <summary>The app's resources as the runtime (Android.App.ActivityThread, Resources) knows them.</summary>
	static class AppResources
	{
		public static string AppDirectory => Android.App.ActivityThread.AppDirectory;

		public static (string type, string name) ResourceName (int id) => Android.App.ActivityThread.ResourceName (id);

		public static int ResourceId (string type, string name) => Android.App.ActivityThread.ResourceId (type, name);

		// android:id/text1 -> Android.Resource.Id.Text1
		public static int FrameworkId (string type, string name) => Android.App.ActivityThread.ResourceId (type, "android:" + name);

		static Android.Content.Res.Resources Resources (Context context) => (context ?? Android.App.Application.Context)?.Resources;

		public static string GetString (Context context, int id) => Resources (context)?.GetString (id);

		public static int GetDimensionPixelSize (int id) => Resources (null)?.GetDimensionPixelSize (id) ?? 0;

		public static Exception NotFound (string message) => new Android.Content.Res.Resources.NotFoundException (message);
	}

	public class InflateException : Java.Lang.RuntimeException
	{
		public InflateException (string message) : base (message) { }
		/// <summary>
		/// The inner exception only ends up in the message text, not kept as the cause as Android's
		/// two-argument constructor keeps it.
		/// </summary>
		public InflateException (string message, Exception inner) : base (message + ": " + inner) { }
	}

	/// <summary>The attributes of one layout element.</summary>
	sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
	{
		readonly List<(string ns, string name, string value)> attributes = new List<(string, string, string)> ();

		public XmlAttributeSet (XmlElement element)
		{
			foreach (XmlAttribute a in element.Attributes) {
				if (a.Prefix == "xmlns" || a.Name == "xmlns")
					continue;
				attributes.Add ((a.NamespaceURI ?? "", a.LocalName, a.Value));
			}
		}

		// A null namespace matches an attribute of that name in any namespace (app attributes of custom views).
		public string GetAttributeValue (string namespaceUri, string name)
		{
			foreach (var a in attributes)
				if (a.name == name && (namespaceUri == null || a.ns == namespaceUri))
					return a.value;
			// This second pass is more lenient than Android: when the namespace asked for misses,
			// any non-android attribute of that name is taken, whatever its namespace.
			foreach (var a in attributes)
				if (a.name == name && namespaceUri != LayoutInflater.AndroidNamespace && a.ns != LayoutInflater.AndroidNamespace)
					return a.value;
			return null;
		}

		public int GetAttributeResourceValue (string namespaceUri, string attribute, int defaultValue)
		{
			int id = LayoutInflater.ResolveReference (GetAttributeValue (namespaceUri, attribute));
			return id != 0 ? id : defaultValue;
		}

		public bool GetAttributeBooleanValue (string namespaceUri, string attribute, bool defaultValue)
		{
			string v = GetAttributeValue (namespaceUri, attribute);
			return v == null ? defaultValue : v == "true";
		}

		public int GetAttributeIntValue (string namespaceUri, string attribute, int defaultValue)
		{
			string v = GetAttributeValue (namespaceUri, attribute);
			if (v == null)
				return defaultValue;
			if (v.StartsWith ("0x", StringComparison.OrdinalIgnoreCase) && int.TryParse (v.Substring (2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int hex))
				return hex;
			return int.TryParse (v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int n) ? n : defaultValue;
		}
	}
}
