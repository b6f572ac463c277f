// Stand-in for the public RxJava 2 binding (io.reactivex). There is no Java VM with RxJava here, so this peer
// only carries the binding's shape: the JNI names, the (IntPtr, JniHandleOwnership) constructor subclasses
// chain to and the abstract methods 001 overrides. Nothing calls back from Java, so the binding's
// n_*/Get*Handler callback plumbing is left out.
// io.reactivex.Scheduler: 001 only passes schedulers on to Java constructors.
using System;
using Android.Runtime;

namespace IO.Reactivex
{
	public abstract partial class Scheduler : global::Java.Lang.Object
	{
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get { return JNIEnv.FindClass ("io/reactivex/Scheduler", ref java_class_handle); }
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (Scheduler); }
		}
	}
}
