// Stand-in for the public RxJava 2 binding (io.reactivex). There is no Java VM with RxJava here, so this peer
// only carries the binding's shape: the (IntPtr, JniHandleOwnership) constructor subclasses
// chain to and the abstract methods 001 overrides. Nothing calls back from Java, so the binding's
// n_*/Get*Handler callback plumbing is left out.
// io.reactivex.Flowable: the base of the Flowable operators (directly or through AbstractFlowableWithUpstream).
using System;
using Android.Runtime;

namespace IO.Reactivex
{
	public abstract partial class Flowable : global::Java.Lang.Object, global::Org.Reactivestreams.IPublisher
	{
		protected Flowable (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Public, because every operator in 001 overrides it as public.
		public abstract void SubscribeActual (global::Org.Reactivestreams.ISubscriber p0);
	}
}
