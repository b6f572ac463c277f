// Stand-in for Android's SharedPreferences: named key-value stores that outlive the process, kept as
// Android keeps them, in <data folder>/shared_prefs/<name>.xml (<map><string name="k">v</string>...</map>).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Runtime;

namespace Android.Content
{
	public interface ISharedPreferences : IJavaObject
	{
		ISharedPreferencesEditor Edit ();
		string GetString (string key, string defValue);
	}

	public interface ISharedPreferencesEditor : IJavaObject
	{
		ISharedPreferencesEditor PutString (string key, string value);
		ISharedPreferencesEditor Remove (string key);
		ISharedPreferencesEditor Clear ();
		bool Commit ();
	}

	sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
	{
		static readonly Dictionary<string, SharedPreferences> open = new Dictionary<string, SharedPreferences> ();

		readonly string path;
		readonly Dictionary<string, object> values = new Dictionary<string, object> ();

		internal static SharedPreferences Get (string name)
		{
			string dir = Path.Combine (Android.App.ActivityThread.DataDirectory ?? Path.GetTempPath (), "shared_prefs");
			string path = Path.Combine (dir, name + ".xml");
			lock (open) {
				if (!open.TryGetValue (path, out var prefs))
					open[path] = prefs = new SharedPreferences (path);
				return prefs;
			}
		}

		/// <summary>Forgets the stores read so far (the device calls this when the app's process restarts).</summary>
		internal static void Reset ()
		{
			lock (open)
				open.Clear ();
		}

		SharedPreferences (string path)
		{
			this.path = path;
			if (File.Exists (path))
				Load ();
		}

		void Load ()
		{
			var root = XElement.Load (path);
			foreach (var e in root.Elements ()) {
				string key = (string) e.Attribute ("name");
				if (key == null)
					continue;
				string v = (string) e.Attribute ("value");
				var inv = CultureInfo.InvariantCulture;
				switch (e.Name.LocalName) {
				case "string": values[key] = e.Value; break;
				case "int": values[key] = int.Parse (v, inv); break;
				case "long": values[key] = long.Parse (v, inv); break;
				case "float": values[key] = float.Parse (v, inv); break;
				case "boolean": values[key] = bool.Parse (v); break;
				case "set": values[key] = new HashSet<string> (e.Elements ("string").Select (x => x.Value)); break;
				}
			}
		}

		void Save ()
		{
			var inv = CultureInfo.InvariantCulture;
			var root = new XElement ("map");
			foreach (var kv in values.OrderBy (kv => kv.Key, StringComparer.Ordinal)) {
				var name = new XAttribute ("name", kv.Key);
				XElement e;
				switch (kv.Value) {
				case string str: e = new XElement ("string", name, str); break;
				case int i: e = new XElement ("int", name, new XAttribute ("value", i.ToString (inv))); break;
				case long l: e = new XElement ("long", name, new XAttribute ("value", l.ToString (inv))); break;
				case float f: e = new XElement ("float", name, new XAttribute ("value", f.ToString ("R", inv))); break;
				case bool b: e = new XElement ("boolean", name, new XAttribute ("value", b ? "true" : "false")); break;
				case ICollection<string> set: e = new XElement ("set", name, set.Select (x => new XElement ("string", x))); break;
				default: continue;
				}
				root.Add (e);
			}
			Directory.CreateDirectory (Path.GetDirectoryName (path));
			string tmp = path + ".tmp";
			using (var w = System.Xml.XmlWriter.Create (tmp, new System.Xml.XmlWriterSettings { Encoding = new System.Text.UTF8Encoding (false), Indent = true }))
				new XDocument (new XDeclaration ("1.0", "utf-8", "yes"), root).Save (w);
			File.Move (tmp, path, true);
		}

		T Read<T> (string key, T defValue)
		{
			lock (values) {
				if (!values.TryGetValue (key, out var v))
					return defValue;
				if (v is T t)
					return t;
				throw new Java.Lang.ClassCastException (v.GetType ().Name + " cannot be cast to " + typeof (T).Name);
			}
		}

		public string GetString (string key, string defValue) => Read (key, defValue);

		public ISharedPreferencesEditor Edit () => new Editor (this);

		bool Apply (bool clear, Dictionary<string, object> changes)
		{
			lock (values) {
				if (clear)
					values.Clear ();
				foreach (var kv in changes) {
					if (kv.Value == null)
						values.Remove (kv.Key);
					else
						values[kv.Key] = kv.Value;
				}
				Save ();
			}
			return true;
		}

		sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
		{
			readonly SharedPreferences prefs;
			readonly Dictionary<string, object> changes = new Dictionary<string, object> ();
			bool clear;

			public Editor (SharedPreferences prefs) { this.prefs = prefs; }

			ISharedPreferencesEditor Put (string key, object value) { changes[key] = value; return this; }
			public ISharedPreferencesEditor PutString (string key, string value) => Put (key, value);
			public ISharedPreferencesEditor Remove (string key) => Put (key, null);
			public ISharedPreferencesEditor Clear () { clear = true; return this; }

			public bool Commit ()
			{
				// Commit here always returns true, and a failed write throws out of Save instead.
				// Android's commit returns false when the values could not be written to storage.
				bool ok = prefs.Apply (clear, changes);
				changes.Clear ();
				clear = false;
				return ok;
			}
		}
	}
}
