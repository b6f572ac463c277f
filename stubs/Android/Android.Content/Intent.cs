// Stand-in for Android's Intent: what to start (a component or an action with data) and its extras.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace Android.Content
{
	[Flags]
	public enum ActivityFlags
	{
		GrantReadUriPermission = 0x1,
		GrantWriteUriPermission = 0x2,
		NoHistory = 0x40000000,
		SingleTop = 0x20000000,
		NewTask = 0x10000000,
		ClearTop = 0x04000000,
		ClearTask = 0x00008000,
	}

	public class Intent : Java.Lang.Object, IParcelable
	{
		public const string ActionMain = "android.intent.action.MAIN";
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionPick = "android.intent.action.PICK";
		public const string ActionGetContent = "android.intent.action.GET_CONTENT";
		public const string ActionChooser = "android.intent.action.CHOOSER";
		public const string CategoryLauncher = "android.intent.category.LAUNCHER";
		public const string CategoryDefault = "android.intent.category.DEFAULT";
		public const string ExtraIntent = "android.intent.extra.INTENT";
		public const string ExtraTitle = "android.intent.extra.TITLE";

		Bundle extras;
		readonly List<string> categories = new List<string> ();

		public Intent () { }
		public Intent (string action) { Action = action; }
		public Intent (string action, Android.Net.Uri uri) { Action = action; Data = uri; }
		public Intent (Context packageContext, System.Type type) { SetClass (packageContext, type); }
		public Intent (Intent o)
		{
			// A null source gives an empty intent here, whereas Android's copy constructor throws
			// a NullPointerException.
			if (o == null)
				return;
			Action = o.Action;
			Data = o.Data;
			Type = o.Type;
			Flags = o.Flags;
			Component = o.Component;
			ComponentType = o.ComponentType;
			categories.AddRange (o.categories);
			if (o.extras != null)
				extras = new Bundle (o.extras);
		}

		/// <summary>The .NET class the intent names, when it was given as a type.</summary>
		public System.Type ComponentType { get; private set; }

		public string Action { get; set; }
		public Android.Net.Uri Data { get; set; }
		public string Type { get; set; }
		public ActivityFlags Flags { get; set; }
		public ComponentName Component { get; set; }
		/// <summary>
		/// A copy is returned, or null when there are none, so adding to the result changes
		/// nothing. Android returns the intent's own category set.
		/// </summary>
		public ICollection<string> Categories => categories.Count == 0 ? null : categories.ToList ();
		public Bundle Extras => extras == null ? null : new Bundle (extras);

		public Intent SetAction (string action) { Action = action; return this; }
		public Intent SetData (Android.Net.Uri data) { Data = data; Type = null; return this; }
		public Intent SetType (string type) { Type = type; Data = null; return this; }
		public Intent AddFlags (ActivityFlags flags) { Flags |= flags; return this; }
		public Intent SetFlags (ActivityFlags flags) { Flags = flags; return this; }
		public Intent AddCategory (string category) { if (!categories.Contains (category)) categories.Add (category); return this; }

		public Intent SetClass (Context packageContext, System.Type type)
		{
			ComponentType = type;
			Component = type == null ? null : new ComponentName (packageContext?.PackageName ?? Android.App.ActivityThread.PackageName, type.FullName);
			return this;
		}
		public Intent SetClassName (Context packageContext, string className) => SetComponent (new ComponentName (packageContext?.PackageName, className));
		public Intent SetComponent (ComponentName component)
		{
			Component = component;
			ComponentType = null;
			return this;
		}

		public static Intent CreateChooser (Intent target, string title)
		{
			var chooser = new Intent (ActionChooser);
			chooser.PutExtra (ExtraIntent, target);
			if (title != null)
				chooser.PutExtra (ExtraTitle, title);
			return chooser;
		}

		Bundle E => extras ??= new Bundle ();

		Intent Put (string name, object value) { E.PutValue (name, value); return this; }
		public Intent PutExtra (string name, string value) => Put (name, value);
		public Intent PutExtra (string name, bool value) => Put (name, value);
		public Intent PutExtra (string name, int value) => Put (name, value);
		public Intent PutExtra (string name, float value) => Put (name, value);
		public Intent PutExtra (string name, int[] value) => Put (name, value);
		public Intent PutExtra (string name, IParcelable value) => Put (name, value);
		public bool HasExtra (string name) => extras != null && extras.ContainsKey (name);

		object Raw (string name) => extras?.GetValue (name);
		T Get<T> (string name, T defaultValue)
		{
			var v = Raw (name);
			if (v is T t)
				return t;
			if (v is Java.Lang.Object o && o.boxed is T tb)
				return tb;
			return defaultValue;
		}

		public string GetStringExtra (string name) => Raw (name) switch { string s => s, Java.Lang.ICharSequence c => c.ToString (), _ => null };
		public bool GetBooleanExtra (string name, bool defaultValue) => Get (name, defaultValue);
		public int GetIntExtra (string name, int defaultValue) => Get (name, defaultValue);
		public float GetFloatExtra (string name, float defaultValue) => Get (name, defaultValue);
		public int[] GetIntArrayExtra (string name) => Get<int[]> (name, null);
		public Java.Lang.Object GetParcelableExtra (string name) => Raw (name) as Java.Lang.Object;
		public Java.IO.ISerializable GetSerializableExtra (string name) => Raw (name) as Java.IO.ISerializable;

		public bool FilterEquals (Intent other)
		{
			if (other == null)
				return false;
			return Action == other.Action && Equals (Data, other.Data) && Type == other.Type
				&& Equals (Component, other.Component) && categories.OrderBy (c => c).SequenceEqual (other.categories.OrderBy (c => c));
		}

		/// <summary>Copies the fill-in intent's fields into this one as Android's fillIn does (action, data, extras...).</summary>
		public int FillIn (Intent other, int flags)
		{
			if (other == null)
				return 0;
			if (Action == null && other.Action != null)
				Action = other.Action;
			if (Data == null && other.Data != null)
				Data = other.Data;
			if (Type == null && other.Type != null)
				Type = other.Type;
			if (other.categories.Count > 0 && categories.Count == 0)
				categories.AddRange (other.categories);
			Flags |= other.Flags;
			// The fill-in's extras overwrite extras of the same name here. Android's fillIn keeps
			// this intent's existing values over the fill-in's.
			if (other.extras != null)
				E.PutAll (other.extras);
			// The flags argument is ignored and 0 is always returned. Android uses the flags to
			// allow overwriting fields already set and returns a mask of the fields it changed.
			return 0;
		}

		public override string ToString ()
		{
			var parts = new List<string> ();
			if (Action != null) parts.Add ("act=" + Action);
			if (categories.Count > 0) parts.Add ("cat=[" + string.Join (",", categories) + "]");
			if (Data != null) parts.Add ("dat=" + Data);
			if (Type != null) parts.Add ("typ=" + Type);
			if (Flags != 0) parts.Add ("flg=0x" + ((int) Flags).ToString ("x"));
			if (Component != null) parts.Add ("cmp=" + Component.FlattenToShortString ());
			if (extras != null && !extras.IsEmpty) parts.Add ("(has extras)");
			return "Intent { " + string.Join (" ", parts) + " }";
		}
	}

	public sealed class ComponentName : Java.Lang.Object, IParcelable
	{
		public ComponentName (string pkg, string cls)
		{
			PackageName = pkg;
			ClassName = cls;
		}

		public string PackageName { get; }
		public string ClassName { get; }
		public string ShortClassName => PackageName != null && ClassName != null && ClassName.StartsWith (PackageName + ".") ? ClassName.Substring (PackageName.Length) : ClassName;

		public string FlattenToString () => PackageName + "/" + ClassName;
		public string FlattenToShortString () => PackageName + "/" + ShortClassName;

		public override bool Equals (object obj) => obj is ComponentName c && c.PackageName == PackageName && c.ClassName == ClassName;
		public override int GetHashCode () => (PackageName + "/" + ClassName).GetHashCode ();
		public override string ToString () => "ComponentInfo{" + FlattenToString () + "}";
	}
}
