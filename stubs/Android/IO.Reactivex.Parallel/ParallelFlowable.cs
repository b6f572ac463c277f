// Stand-in for the public RxJava 2 binding (io.reactivex). There is no Java VM with RxJava here, so this peer
// only carries the binding's shape: the (IntPtr, JniHandleOwnership) constructor subclasses
// chain to and the abstract methods 001 overrides. Nothing calls back from Java, so the binding's
// n_*/Get*Handler callback plumbing is left out.
// io.reactivex.parallel.ParallelFlowable, the source of ParallelReduceFull and the base of 001's ParallelFlowableInvoker.
using System;
using Android.Runtime;

namespace IO.Reactivex.Parallel
{
	public abstract partial class ParallelFlowable : global::Java.Lang.Object
	{
		internal static IntPtr java_class_handle;
		// Protected internal: the invoker that reads it lives in the binding library (001), not here.
		protected internal static IntPtr class_ref {
			get { return JNIEnv.FindClass ("io/reactivex/parallel/ParallelFlowable", ref java_class_handle); }
		}

		protected ParallelFlowable (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		public abstract int Parallelism ();

		public abstract void Subscribe (global::Org.Reactivestreams.ISubscriber[] p0);
	}
}
