// Stand-in for Mono.Android's Java.Lang.Object, Throwable and the boxed Java values.
// With no Java VM, a peer is an ordinary managed object whose Handle stays IntPtr.Zero; a Java.Lang.Object
// made from a .NET value (string, bool, int, ...) keeps that value, which Bundle, Intent and the casts back read.
using System;
using Android.Runtime;

namespace Java.Lang
{
	/// <summary>
	/// Peers here wrap no Java object. Dispose releases nothing, and ToString, Equals and
	/// GetHashCode use the held .NET value instead of calling into Java.
	/// </summary>
	public class Object : IJavaObject, IDisposable
	{
		IntPtr handle;
		internal object boxed;

		public Object () { }
		public Object (IntPtr handle, JniHandleOwnership transfer) { this.handle = handle; }
		internal Object (object value) { boxed = value; }

		public IntPtr Handle => handle;
		protected virtual IntPtr ThresholdClass => IntPtr.Zero;
		protected virtual Type ThresholdType => GetType ();

		protected void SetHandle (IntPtr value, JniHandleOwnership transfer) { handle = value; }

		public void Dispose ()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}
		protected virtual void Dispose (bool disposing) { }

		/// <summary>
		/// Mono.Android wraps a non-zero handle in a managed peer; this always returns null.
		/// </summary>
		public static T GetObject<T> (IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject => null;
		public static T GetObject<T> (IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject => null;

		public override string ToString () => boxed != null ? Convert.ToString (boxed, System.Globalization.CultureInfo.InvariantCulture) : base.ToString ();
		public override bool Equals (object obj) => boxed != null && obj is Object o ? Equals (boxed, o.boxed) : base.Equals (obj);
		public override int GetHashCode () => boxed != null ? boxed.GetHashCode () : base.GetHashCode ();

		public Class Class => Class.FromType (GetType ());

		public static implicit operator Object (string value) => value == null ? null : new String (value);
		public static implicit operator Object (bool value) => new Boolean (value);
		public static implicit operator Object (int value) => new Integer (value);
		public static implicit operator Object (long value) => new Long (value);
		public static implicit operator Object (double value) => new Double (value);
		public static explicit operator bool (Object value) => Convert.ToBoolean (value.boxed);
	}

	public class Throwable : System.Exception, IJavaObject
	{
		public Throwable () { }
		public Throwable (string message) : base (message) { }

		public IntPtr Handle => IntPtr.Zero;
		public void Dispose () { }
	}

	public class Exception : Throwable
	{
		public Exception () { }
		public Exception (string message) : base (message) { }
	}

	public interface IIterable : IJavaObject { }
}

namespace Java.Interop
{
	[AttributeUsage (AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor)]
	public sealed class JavaTypeParametersAttribute : Attribute
	{
		public JavaTypeParametersAttribute (string[] typeParameters) { }
	}
}
