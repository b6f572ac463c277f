// Stand-in for the java.lang classes the app and the stand-in use beyond Object: the boxed values
// (String, Integer, Long, Double, Float, Boolean), ICharSequence, IRunnable, Class (with the
// reflection the app does through it), JavaSystem and the exceptions. With no Java VM a box is a
// Java.Lang.Object holding the .NET value.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Java.Lang
{
	/// <summary>Wraps a .NET value in the Java box Mono.Android would give it (String, Integer, Long, Double, Float, Boolean).</summary>
	internal static class JavaBox
	{
		/// <summary>
		/// Class reflects over the .NET type, so Field.Get reads a .NET field or property and wraps
		/// the result through Box. Values with no Java box of their own fall to a plain Object
		/// holding them.
		/// </summary>
		internal static Object Box (object value) => value switch {
			null => null,
			Object o => o,
			string s => new String (s),
			int i => new Integer (i),
			long l => new Long (l),
			double d => new Double (d),
			float f => new Float (f),
			bool b => new Boolean (b),
			short sh => new Integer (sh),
			byte by => new Integer (by),
			_ => new Object (value),
		};
	}

	public interface ICharSequence : IJavaObject, IEnumerable<char>
	{
		int Length ();
		ICharSequence SubSequenceFormatted (int start, int end);
		string ToString ();
	}

	public interface IRunnable : IJavaObject
	{
		void Run ();
	}

	public sealed class String : Object, ICharSequence
	{
		readonly string value;

		public String (string value) : base ((object) (value ?? "")) { this.value = value ?? ""; }
		public int Length () => value.Length;
		/// <summary>
		/// Bad bounds throw .NET's ArgumentOutOfRangeException from Substring, not Java's
		/// IndexOutOfBoundsException.
		/// </summary>
		public ICharSequence SubSequenceFormatted (int start, int end) => new String (value.Substring (start, end - start));
		public override string ToString () => value;
		public IEnumerator<char> GetEnumerator () => value.GetEnumerator ();
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator () => value.GetEnumerator ();
	}

	public abstract class Number : Object
	{
		protected Number (object value) : base (value) { }
	}

	public sealed class Integer : Number
	{
		public Integer (int value) : base (value) { }
	}

	public sealed class Long : Number
	{
		public Long (long value) : base (value) { }
	}

	public sealed class Double : Number
	{
		public Double (double value) : base (value) { }
	}

	public sealed class Float : Number
	{
		public Float (float value) : base (value) { }
	}

	public sealed class Boolean : Object
	{
		public Boolean (bool value) : base (value) { }
	}

	public sealed class Class : Object
	{
		readonly Type type;
		Class (Type type) { this.type = type; }

		public static Class FromType (Type type) => new Class (type ?? throw new NullPointerException ("type"));

		/// <summary>The public field of the class with this name (Java names, e.g. SERIAL, match the .NET member case-insensitively, underscores aside).</summary>
		public Java.Lang.Reflect.Field GetField (string name)
		{
			const System.Reflection.BindingFlags all = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Instance;
			// Unlike Java's getField, properties and instance members also match. A null name
			// throws NullReferenceException rather than NullPointerException.
			string key = name.Replace ("_", "");
			foreach (var m in type.GetMembers (all))
				if ((m is System.Reflection.FieldInfo || m is System.Reflection.PropertyInfo) && string.Equals (m.Name.Replace ("_", ""), key, StringComparison.OrdinalIgnoreCase))
					return new Java.Lang.Reflect.Field (m);
			throw new NoSuchFieldException (name);
		}

		public override string ToString () => (type.IsInterface ? "interface " : "class ") + type.FullName;
	}

	public static class JavaSystem
	{
		public static long CurrentTimeMillis () => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds ();
	}

	public class Error : Throwable
	{
	}

	public class OutOfMemoryError : Error
	{
	}

	public class RuntimeException : Exception
	{
		public RuntimeException () { }
		public RuntimeException (string message) : base (message) { }
	}

	public class IllegalArgumentException : RuntimeException
	{
		public IllegalArgumentException (string message) : base (message) { }
	}

	public class IllegalStateException : RuntimeException
	{
		public IllegalStateException () { }
		public IllegalStateException (string message) : base (message) { }
	}

	public class UnsupportedOperationException : RuntimeException
	{
		public UnsupportedOperationException () { }
		public UnsupportedOperationException (string message) : base (message) { }
	}

	public class SecurityException : RuntimeException
	{
		public SecurityException (string message) : base (message) { }
	}

	public class NullPointerException : RuntimeException
	{
		public NullPointerException () { }
		public NullPointerException (string message) : base (message) { }
	}

	public class ClassCastException : RuntimeException
	{
		public ClassCastException (string message) : base (message) { }
	}

	public class IndexOutOfBoundsException : RuntimeException
	{
		public IndexOutOfBoundsException (string message) : base (message) { }
	}

	public class NoSuchFieldException : Exception
	{
		public NoSuchFieldException (string message) : base (message) { }
	}
}

namespace Java.Lang.Reflect
{
	public sealed class Field : Java.Lang.Object
	{
		readonly System.Reflection.MemberInfo member;

		internal Field (System.Reflection.MemberInfo member) { this.member = member; }

		object Raw (Java.Lang.Object obj) => member switch {
			System.Reflection.FieldInfo f => f.GetValue (obj),
			System.Reflection.PropertyInfo p => p.GetValue (obj),
			_ => null,
		};

		public Java.Lang.Object Get (Java.Lang.Object obj) => JavaBox.Box (Raw (obj));
	}
}
