// Stand-in for Mono.Android's Java.Util.ArrayDeque (java.util.ArrayDeque), the base of two of 001's subscribers.
// There is no Java VM here, so the peer only carries the binding's shape: the
// (IntPtr, JniHandleOwnership) constructor that 001's subclasses chain to. 001 calls none of its Java
// methods, so they are left out.
using System;
using Android.Runtime;

namespace Java.Util
{
	public partial class ArrayDeque : global::Java.Lang.Object
	{
		protected ArrayDeque (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
