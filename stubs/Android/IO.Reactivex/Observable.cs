// Stand-in for the public RxJava 2 binding (io.reactivex). There is no Java VM with RxJava here, so this peer
// only carries the binding's shape: the (IntPtr, JniHandleOwnership) constructor subclasses
// chain to and the abstract methods 001 overrides. Nothing calls back from Java, so the binding's
// n_*/Get*Handler callback plumbing is left out.
// io.reactivex.Observable: the base of AbstractObservableWithUpstream and of the observables in IO.Reactivex.Observables.
using System;
using Android.Runtime;

namespace IO.Reactivex
{
	public abstract partial class Observable : global::Java.Lang.Object, global::IO.Reactivex.IObservableSource
	{
		protected Observable (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Public, because every override in 001 is public.
		public abstract void SubscribeActual (global::IO.Reactivex.IObserver p0);
	}
}
