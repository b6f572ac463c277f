// Stand-in for Android's Bundle: a map of keys to values that activities and fragments pass and save.
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;

namespace Android.OS
{
	public interface IParcelable : IJavaObject { }

	public class Bundle : Java.Lang.Object, IParcelable
	{
		/// <summary>
		/// A Dictionary rejects null keys, so putting a value under a null key throws here, while
		/// Android's Bundle accepts a null key.
		/// </summary>
		readonly Dictionary<string, object> map = new Dictionary<string, object> ();

		public Bundle () { }
		public Bundle (Bundle b) { if (b != null) PutAll (b); }
		public bool IsEmpty => map.Count == 0;
		public bool ContainsKey (string key) => key != null && map.ContainsKey (key);
		public void Clear () => map.Clear ();
		public void PutAll (Bundle bundle) { foreach (var kv in bundle.map) map[kv.Key] = kv.Value; }
		public Java.Lang.Object Clone () => new Bundle (this);

		internal void PutValue (string key, object value) => map[key] = value;
		internal object GetValue (string key) => key != null && map.TryGetValue (key, out var v) ? v : null;

		T Read<T> (string key, T defaultValue)
		{
			var v = GetValue (key);
			if (v is T t)
				return t;
			if (v is Java.Lang.Object o && o.boxed is T tb)
				return tb;
			return defaultValue;
		}

		public Java.Lang.Object Get (string key) => Java.Lang.JavaBox.Box (GetValue (key));

		public void PutString (string key, string value) => PutValue (key, value);
		public string GetString (string key) => Read<string> (key, null);
		public string GetString (string key, string defaultValue) => Read (key, defaultValue);
		public void PutInt (string key, int value) => PutValue (key, value);
		public int GetInt (string key) => Read (key, 0);
		public int GetInt (string key, int defaultValue) => Read (key, defaultValue);
		public void PutLong (string key, long value) => PutValue (key, value);
		public long GetLong (string key) => Read (key, 0L);
		public void PutBoolean (string key, bool value) => PutValue (key, value);
		public bool GetBoolean (string key) => Read (key, false);
		public void PutFloat (string key, float value) => PutValue (key, value);
		public float GetFloat (string key) => Read (key, 0f);
		public void PutStringArrayList (string key, IList<string> value) => PutValue (key, value == null ? null : new List<string> (value));
		public IList<string> GetStringArrayList (string key) => Read<IList<string>> (key, null);
		public void PutParcelable (string key, IParcelable value) => PutValue (key, value);
		public Java.Lang.Object GetParcelable (string key) => GetValue (key) as Java.Lang.Object;

		public override string ToString () => "Bundle[{" + string.Join (", ", map.Select (kv => kv.Key + "=" + kv.Value)) + "}]";
	}
}
