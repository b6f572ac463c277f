// Stand-in for the Reactive Streams binding (org.reactivestreams) that the RxJava 2 binding builds on.
// There is no Java VM with RxJava here, so this interface only carries the binding's shape (the JNI names
// of the Java interface and its methods); no Java object ever implements it and nothing calls back.
// org.reactivestreams.Subscriber: the four signals every subscriber wrapper in 001 implements.
using System;
using Android.Runtime;

namespace Org.Reactivestreams
{
	[Register ("org/reactivestreams/Subscriber", DoNotGenerateAcw=true)]
	[global::Java.Interop.JavaTypeParameters (new string [] {"T"})]
	public partial interface ISubscriber : IJavaObject
	{
		[Register ("onComplete", "()V", "")]
		void OnComplete ();

		[Register ("onError", "(Ljava/lang/Throwable;)V", "")]
		void OnError (global::Java.Lang.Throwable p0);

		[Register ("onNext", "(Ljava/lang/Object;)V", "")]
		void OnNext (global::Java.Lang.Object p0);

		[Register ("onSubscribe", "(Lorg/reactivestreams/Subscription;)V", "")]
		void OnSubscribe (global::Org.Reactivestreams.ISubscription p0);
	}
}
