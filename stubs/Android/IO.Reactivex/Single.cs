// Stand-in for the public RxJava 2 binding (io.reactivex). There is no Java VM with RxJava here, so this peer
// only carries the binding's shape: the (IntPtr, JniHandleOwnership) constructor subclasses
// chain to and the abstract methods 001 overrides. Nothing calls back from Java, so the binding's
// n_*/Get*Handler callback plumbing is left out.
// io.reactivex.Single: the base of SingleTakeUntil.
using System;
using Android.Runtime;

namespace IO.Reactivex
{
	public abstract partial class Single : global::Java.Lang.Object, global::IO.Reactivex.ISingleSource
	{
		protected Single (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Protected, unlike the other families: SingleTakeUntil overrides it as protected.
		protected abstract void SubscribeActual (global::IO.Reactivex.ISingleObserver p0);
	}
}
