// Stand-in for Mono.Android's Java.Util.Concurrent.Atomic.AtomicInteger, the base of many of 001's subscribers.
// There is no Java VM here, so the peer only carries the binding's shape: the
// (IntPtr, JniHandleOwnership) constructor that 001's subclasses chain to. 001 calls none of its Java
// methods, so they are left out.
using System;
using Android.Runtime;

namespace Java.Util.Concurrent.Atomic
{
	public partial class AtomicInteger : global::Java.Lang.Object
	{
		protected AtomicInteger (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
