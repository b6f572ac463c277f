/*
 * Wraps a Java repeat-when operator instance and its abstract source subscriber so that managed
 * code can drive them over JNI. Calls from C# to SubscribeActual, OnNext and OnSubscribe each look
 * up their Java method ID once, keep it in a static field and invoke it on the wrapped Handle.
 * Calls from Java to onComplete and onError take the other direction: a static n_ handler finds
 * the managed peer of the Java object and runs its override. Each class resolves its own Java
 * class through class_ref, and every method-ID lookup needs that class first.
 */
using System;
using Android.Runtime;

namespace IO.Reactivex.Internal.Operators.Flowable {

	// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableRepeatWhen']"
	[global::Android.Runtime.Register ("io/reactivex/internal/operators/flowable/FlowableRepeatWhen", DoNotGenerateAcw=true)]
	[global::Java.Interop.JavaTypeParameters (new string [] {"T"})]
	public sealed partial class FlowableRepeatWhen : global::IO.Reactivex.Internal.Operators.Flowable.AbstractFlowableWithUpstream {
		// JNI class reference for FlowableRepeatWhen, filled on the first read of class_ref.
		internal static IntPtr java_class_handle;
		// Every method-ID lookup in this class goes through this property, so the Java class is
		// always resolved before any of its method IDs.
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableRepeatWhen", ref java_class_handle);
			}
		}

		// These two tell the Java.Lang.Object base which Java class and which managed type this
		// wrapper binds.
		protected override IntPtr ThresholdClass { get { return class_ref; } }

		protected override global::System.Type ThresholdType { get { return typeof (FlowableRepeatWhen); } }

		// Builds the wrapper around an existing Java object. transfer says whether the wrapper
		// takes over the given reference or leaves it with the caller.
		internal FlowableRepeatWhen (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Starts as zero and holds the subscribeActual method ID once it has been resolved.
		static IntPtr id_subscribeActual_Lorg_reactivestreams_Subscriber_;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableRepeatWhen']/method[@name='subscribeActual' and count(parameter)=1 and parameter[1][@type='org.reactivestreams.Subscriber']]"
		[Register ("subscribeActual", "(Lorg/reactivestreams/Subscriber;)V", "")]
		public override unsafe void SubscribeActual (global::Org.Reactivestreams.ISubscriber s)
		{
			// A zero ID means not yet resolved. The lookup runs on the first call and its result
			// is reused after that.
			if (id_subscribeActual_Lorg_reactivestreams_Subscriber_ == IntPtr.Zero)
				id_subscribeActual_Lorg_reactivestreams_Subscriber_ = JNIEnv.GetMethodID (class_ref, "subscribeActual", "(Lorg/reactivestreams/Subscriber;)V");
			// A one-slot argument array on the stack. It stays valid for the length of this call,
			// which is all CallVoidMethod needs.
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (s);
			// This is a virtual call on the wrapped Java object, so an override of subscribeActual
			// in a Java subclass is the one that runs.
			JNIEnv.CallVoidMethod (Handle, id_subscribeActual_Lorg_reactivestreams_Subscriber_, __args);
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableRepeatWhen.WhenSourceSubscriber']"
		// The source-side subscriber shared by repeatWhen and retryWhen (FlowableRetryWhen's
		// RetryWhenSubscriber). onComplete and onError are left to the subclass in Java, so they
		// are abstract here and routed back through the handlers below.
		[global::Android.Runtime.Register ("io/reactivex/internal/operators/flowable/FlowableRepeatWhen$WhenSourceSubscriber", DoNotGenerateAcw=true)]
		[global::Java.Interop.JavaTypeParameters (new string [] {"T", "U"})]
		public abstract class WhenSourceSubscriber : global::IO.Reactivex.Internal.Subscriptions.SubscriptionArbiter, global::IO.Reactivex.IFlowableSubscriber {
			// This handle is separate from the outer class's handle, because the nested Java class
			// has its own class object and its own method IDs.
			internal static IntPtr java_class_handle;
			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableRepeatWhen$WhenSourceSubscriber", ref java_class_handle);
				}
			}

			protected override IntPtr ThresholdClass { get { return class_ref; } }

			protected override global::System.Type ThresholdType { get { return typeof (WhenSourceSubscriber); } }

			// Protected, because the class is abstract: concrete subclasses wrap an existing Java
			// reference through this constructor.
			protected WhenSourceSubscriber (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			static IntPtr id_onNext_Ljava_lang_Object_;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableRepeatWhen.WhenSourceSubscriber']/method[@name='onNext' and count(parameter)=1 and parameter[1][@type='T']]"
			[Register ("onNext", "(Ljava/lang/Object;)V", "")]
			public unsafe void OnNext (global::Java.Lang.Object t)
			{
				// Resolved on first use against the nested class, not the outer one, since onNext
				// is declared on the nested Java class.
				if (id_onNext_Ljava_lang_Object_ == IntPtr.Zero)
					id_onNext_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "onNext", "(Ljava/lang/Object;)V");
				// Converts the item into a local JNI reference that can go in the argument slot.
				// It has to be freed afterwards, or every onNext would add a local reference that
				// lasts until the native frame returns.
				IntPtr native_t = JNIEnv.ToLocalJniHandle (t);
				try {
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (native_t);
					JNIEnv.CallVoidMethod (Handle, id_onNext_Ljava_lang_Object_, __args);
				} finally {
					// The finally block releases the local reference whether or not the Java call
					// throws.
					JNIEnv.DeleteLocalRef (native_t);
				}
			}

			static IntPtr id_onSubscribe_Lorg_reactivestreams_Subscription_;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableRepeatWhen.WhenSourceSubscriber']/method[@name='onSubscribe' and count(parameter)=1 and parameter[1][@type='org.reactivestreams.Subscription']]"
			[Register ("onSubscribe", "(Lorg/reactivestreams/Subscription;)V", "")]
			public unsafe void OnSubscribe (global::Org.Reactivestreams.ISubscription s)
			{
				// Unlike OnNext, this passes the subscription's existing handle straight to
				// JValue, so there is no local reference to free afterwards.
				if (id_onSubscribe_Lorg_reactivestreams_Subscription_ == IntPtr.Zero)
					id_onSubscribe_Lorg_reactivestreams_Subscription_ = JNIEnv.GetMethodID (class_ref, "onSubscribe", "(Lorg/reactivestreams/Subscription;)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (s);
				JNIEnv.CallVoidMethod (Handle, id_onSubscribe_Lorg_reactivestreams_Subscription_, __args);
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='org.reactivestreams']/interface[@name='Subscriber']/method[@name='onComplete' and count(parameter)=0]"
			[Register ("onComplete", "()V", "GetOnCompleteHandler")]
			public abstract void OnComplete ();

			// Keeping the onComplete callback in a static field keeps the delegate alive while
			// Java can still call through it.
			static Delegate cb_onComplete;
#pragma warning disable 0169
			// The Register attribute on OnComplete names this method. The runtime calls it when it
			// registers native methods for a managed subclass, and the delegate is built on the
			// first request only.
			static Delegate GetOnCompleteHandler ()
			{
				if (cb_onComplete == null)
					cb_onComplete = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnComplete);
				return cb_onComplete;
			}

			// Java calls this entry point. jnienv and native__this come from the JNI call frame.
			static void n_OnComplete (IntPtr jnienv, IntPtr native__this)
			{
				// DoNotTransfer means the reference belongs to Java's calling frame, so the
				// managed peer found here must not delete it.
				global::IO.Reactivex.Internal.Operators.Flowable.FlowableRepeatWhen.WhenSourceSubscriber __this = global::Java.Lang.Object.GetObject<global::IO.Reactivex.Internal.Operators.Flowable.FlowableRepeatWhen.WhenSourceSubscriber> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Dispatches to the subclass override. Exceptions thrown there pass back through
				// the wrapper that CreateDelegate built.
				__this.OnComplete ();
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='org.reactivestreams']/interface[@name='Subscriber']/method[@name='onError' and count(parameter)=1 and parameter[1][@type='java.lang.Throwable']]"
			[Register ("onError", "(Ljava/lang/Throwable;)V", "GetOnError_Ljava_lang_Throwable_Handler")]
			public abstract void OnError (global::Java.Lang.Throwable p0);

			// Same role as cb_onComplete, for the onError callback, which takes one extra
			// argument.
			static Delegate cb_onError_Ljava_lang_Throwable_;
#pragma warning disable 0169
			static Delegate GetOnError_Ljava_lang_Throwable_Handler ()
			{
				if (cb_onError_Ljava_lang_Throwable_ == null)
					cb_onError_Ljava_lang_Throwable_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnError_Ljava_lang_Throwable_);
				return cb_onError_Ljava_lang_Throwable_;
			}

			static void n_OnError_Ljava_lang_Throwable_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::IO.Reactivex.Internal.Operators.Flowable.FlowableRepeatWhen.WhenSourceSubscriber __this = global::Java.Lang.Object.GetObject<global::IO.Reactivex.Internal.Operators.Flowable.FlowableRepeatWhen.WhenSourceSubscriber> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// The Throwable is wrapped without taking ownership, as the subscriber is. A zero
				// handle arrives as a null p0.
				global::Java.Lang.Throwable p0 = global::Java.Lang.Object.GetObject<global::Java.Lang.Throwable> (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.OnError (p0);
			}
#pragma warning restore 0169
		}
	}
}
