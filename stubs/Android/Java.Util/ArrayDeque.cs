// Stand-in for Mono.Android's Java.Util.ArrayDeque (java.util.ArrayDeque), the base of two of 001's subscribers.
// There is no Java VM here, so the peer only carries the binding's shape: the JNI class name and the
// (IntPtr, JniHandleOwnership) constructor that 001's subclasses chain to. 001 calls none of its Java
// methods, so they are left out.
using System;
using Android.Runtime;

namespace Java.Util
{
	[global::Java.Interop.JavaTypeParameters (new string [] {"E"})]
	public partial class ArrayDeque : global::Java.Lang.Object
	{
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get { return JNIEnv.FindClass ("java/util/ArrayDeque", ref java_class_handle); }
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (ArrayDeque); }
		}

		protected ArrayDeque (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
