// Stand-in for the public RxJava 2 binding (io.reactivex). There is no Java VM with RxJava here, so this
// interface only carries the binding's shape (the JNI names of the Java interface and its methods); no
// Java object ever implements it and nothing calls back into managed code.
// io.reactivex.SingleObserver: the consumer of a Single.
using System;
using Android.Runtime;

namespace IO.Reactivex
{
	[Register ("io/reactivex/SingleObserver", DoNotGenerateAcw=true)]
	[global::Java.Interop.JavaTypeParameters (new string [] {"T"})]
	public partial interface ISingleObserver : IJavaObject
	{
		[Register ("onError", "(Ljava/lang/Throwable;)V", "")]
		void OnError (global::Java.Lang.Throwable p0);

		[Register ("onSubscribe", "(Lio/reactivex/disposables/Disposable;)V", "")]
		void OnSubscribe (global::IO.Reactivex.Disposables.IDisposable p0);

		[Register ("onSuccess", "(Ljava/lang/Object;)V", "")]
		void OnSuccess (global::Java.Lang.Object p0);
	}
}
