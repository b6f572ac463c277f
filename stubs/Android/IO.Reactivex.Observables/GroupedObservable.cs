// Stand-in for the public RxJava 2 binding (io.reactivex). There is no Java VM with RxJava here, so this peer
// only carries the binding's shape: the (IntPtr, JniHandleOwnership) constructor subclasses
// chain to and the abstract methods 001 overrides. Nothing calls back from Java, so the binding's
// n_*/Get*Handler callback plumbing is left out.
// io.reactivex.observables.GroupedObservable, the base of 001's GroupedObservableInvoker.
using System;
using Android.Runtime;

namespace IO.Reactivex.Observables
{
	public abstract partial class GroupedObservable : global::IO.Reactivex.Observable
	{
		internal static new IntPtr java_class_handle;
		// Protected internal: the invoker that reads it lives in the binding library (001), not here.
		protected internal static new IntPtr class_ref {
			get { return JNIEnv.FindClass ("io/reactivex/observables/GroupedObservable", ref java_class_handle); }
		}

		protected GroupedObservable (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
