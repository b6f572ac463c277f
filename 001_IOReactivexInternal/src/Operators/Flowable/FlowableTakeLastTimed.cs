/*
 * Exposes the Java classes registered as FlowableTakeLastTimed and its nested
 * TakeLastTimedSubscriber to managed code, forwarding every member through JNI to the Java object
 * in Handle. The outer type is built from seven values: a source Flowable, two longs, a TimeUnit,
 * a Scheduler, an int and a bool. Together they are passed to one Java constructor, and
 * subscribeActual is the only operation forwarded on it. The nested subscriber extends
 * AtomicInteger and implements both the subscriber and the subscription interfaces, so one object
 * both receives onSubscribe, onNext, onError and onComplete and answers request and cancel. Each
 * forwarding method resolves its Java method ID once into a static field before calling.
 */
using System;
using Java.Interop;
using Android.Runtime;

namespace IO.Reactivex.Internal.Operators.Flowable {
	// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTakeLastTimed']"
	[global::Android.Runtime.Register ("io/reactivex/internal/operators/flowable/FlowableTakeLastTimed", DoNotGenerateAcw=true)]
	[global::Java.Interop.JavaTypeParameters (new string [] {"T"})]
	public sealed class FlowableTakeLastTimed : global::IO.Reactivex.Internal.Operators.Flowable.AbstractFlowableWithUpstream {

		// FindClass fills this on the first read and reuses it; it hides the base wrapper's field
		// so this type resolves its own Java class.
		internal static new IntPtr java_class_handle;
		internal static new IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableTakeLastTimed", ref java_class_handle);
			}
		}

		// These overrides give the base binding code this wrapper's Java class and managed type
		// instead of those of its base.
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (FlowableTakeLastTimed); }
		}

		// Wraps an existing Java object; transfer states whether this instance takes ownership of
		// the given reference.
		internal FlowableTakeLastTimed (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		static IntPtr id_ctor_Lio_reactivex_Flowable_JJLjava_util_concurrent_TimeUnit_Lio_reactivex_Scheduler_IZ;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTakeLastTimed']/constructor[@name='FlowableTakeLastTimed' and count(parameter)=7 and parameter[1][@type='io.reactivex.Flowable'] and parameter[2][@type='long'] and parameter[3][@type='long'] and parameter[4][@type='java.util.concurrent.TimeUnit'] and parameter[5][@type='io.reactivex.Scheduler'] and parameter[6][@type='int'] and parameter[7][@type='boolean']]"
		[Register (".ctor", "(Lio/reactivex/Flowable;JJLjava/util/concurrent/TimeUnit;Lio/reactivex/Scheduler;IZ)V", "")]
		public unsafe FlowableTakeLastTimed (global::IO.Reactivex.Flowable source, long count, long time, global::Java.Util.Concurrent.TimeUnit unit, global::IO.Reactivex.Scheduler scheduler, int bufferSize, bool delayError) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Construction stops if a Java object is already bound, so no second object is
			// created.
			if (Handle != IntPtr.Zero)
				return;

			// The slots must follow the signature order exactly: count and time are both J, so
			// swapping them would still match the signature and quietly pass each value in the
			// other's place.
			JValue *__args = stackalloc JValue [7];
			__args [0] = new JValue (source);
			__args [1] = new JValue (count);
			__args [2] = new JValue (time);
			__args [3] = new JValue (unit);
			__args [4] = new JValue (scheduler);
			__args [5] = new JValue (bufferSize);
			__args [6] = new JValue (delayError);
			if (GetType () != typeof (FlowableTakeLastTimed)) {
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "(Lio/reactivex/Flowable;JJLjava/util/concurrent/TimeUnit;Lio/reactivex/Scheduler;IZ)V", __args),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "(Lio/reactivex/Flowable;JJLjava/util/concurrent/TimeUnit;Lio/reactivex/Scheduler;IZ)V", __args);
				return;
			}

			// Resolved only while zero, so the long signature is looked up once for all instances.
			if (id_ctor_Lio_reactivex_Flowable_JJLjava_util_concurrent_TimeUnit_Lio_reactivex_Scheduler_IZ == IntPtr.Zero)
				id_ctor_Lio_reactivex_Flowable_JJLjava_util_concurrent_TimeUnit_Lio_reactivex_Scheduler_IZ = JNIEnv.GetMethodID (class_ref, "<init>", "(Lio/reactivex/Flowable;JJLjava/util/concurrent/TimeUnit;Lio/reactivex/Scheduler;IZ)V");
			// The object is allocated, bound here with ownership of its local reference, and only
			// then constructed, so this instance is already bound if the Java constructor calls
			// back.
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor_Lio_reactivex_Flowable_JJLjava_util_concurrent_TimeUnit_Lio_reactivex_Scheduler_IZ, __args),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lio_reactivex_Flowable_JJLjava_util_concurrent_TimeUnit_Lio_reactivex_Scheduler_IZ, __args);
		}

		// Cached ID; the call dispatches virtually to the Java subscribeActual of the object's
		// actual class.
		static IntPtr id_subscribeActual_Lorg_reactivestreams_Subscriber_;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTakeLastTimed']/method[@name='subscribeActual' and count(parameter)=1 and parameter[1][@type='org.reactivestreams.Subscriber&lt;? super T&gt;']]"
		[Register ("subscribeActual", "(Lorg/reactivestreams/Subscriber;)V", "")]
		public override unsafe void SubscribeActual (global::Org.Reactivestreams.ISubscriber s)
		{
			if (id_subscribeActual_Lorg_reactivestreams_Subscriber_ == IntPtr.Zero)
				id_subscribeActual_Lorg_reactivestreams_Subscriber_ = JNIEnv.GetMethodID (class_ref, "subscribeActual", "(Lorg/reactivestreams/Subscriber;)V");

			JValue *__args = stackalloc JValue [1];
			__args [0] = new JValue (s);
			JNIEnv.CallVoidMethod  (Handle, id_subscribeActual_Lorg_reactivestreams_Subscriber_, __args);
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTakeLastTimed.TakeLastTimedSubscriber']"
		[global::Android.Runtime.Register ("io/reactivex/internal/operators/flowable/FlowableTakeLastTimed$TakeLastTimedSubscriber", DoNotGenerateAcw=true)]
		[global::Java.Interop.JavaTypeParameters (new string [] {"T"})]
		public sealed class TakeLastTimedSubscriber : global::Java.Util.Concurrent.Atomic.AtomicInteger, global::IO.Reactivex.IFlowableSubscriber, global::Org.Reactivestreams.ISubscription {

			// The $ form is the JNI name of the nested class, giving it a class handle separate
			// from the outer type's.
			internal static new IntPtr java_class_handle;
			internal static new IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableTakeLastTimed$TakeLastTimedSubscriber", ref java_class_handle);
				}
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (TakeLastTimedSubscriber); }
			}

			internal TakeLastTimedSubscriber (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			// cancel takes no parameters, so the argument-free CallVoidMethod overload is used.
			static IntPtr id_cancel;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTakeLastTimed.TakeLastTimedSubscriber']/method[@name='cancel' and count(parameter)=0]"
			[Register ("cancel", "()V", "")]
			public void Cancel ()
			{
				if (id_cancel == IntPtr.Zero)
					id_cancel = JNIEnv.GetMethodID (class_ref, "cancel", "()V");
					JNIEnv.CallVoidMethod  (Handle, id_cancel);
			}

			// Forwards the completion signal to the Java object, resolving the method ID only on
			// first use.
			static IntPtr id_onComplete;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTakeLastTimed.TakeLastTimedSubscriber']/method[@name='onComplete' and count(parameter)=0]"
			[Register ("onComplete", "()V", "")]
			public void OnComplete ()
			{
				if (id_onComplete == IntPtr.Zero)
					id_onComplete = JNIEnv.GetMethodID (class_ref, "onComplete", "()V");
					JNIEnv.CallVoidMethod  (Handle, id_onComplete);
			}

			static IntPtr id_onError_Ljava_lang_Throwable_;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTakeLastTimed.TakeLastTimedSubscriber']/method[@name='onError' and count(parameter)=1 and parameter[1][@type='java.lang.Throwable']]"
			[Register ("onError", "(Ljava/lang/Throwable;)V", "")]
			public unsafe void OnError (global::Java.Lang.Throwable t)
			{
				// The Throwable travels by its existing handle; no local reference is created
				// here, so there is nothing to delete afterward.
				if (id_onError_Ljava_lang_Throwable_ == IntPtr.Zero)
					id_onError_Ljava_lang_Throwable_ = JNIEnv.GetMethodID (class_ref, "onError", "(Ljava/lang/Throwable;)V");

				JValue *__args = stackalloc JValue [1];
				__args [0] = new JValue (t);
				JNIEnv.CallVoidMethod  (Handle, id_onError_Ljava_lang_Throwable_, __args);
			}

			static IntPtr id_onNext_Ljava_lang_Object_;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTakeLastTimed.TakeLastTimedSubscriber']/method[@name='onNext' and count(parameter)=1 and parameter[1][@type='T']]"
			[Register ("onNext", "(Ljava/lang/Object;)V", "")]
			public unsafe void OnNext (global::Java.Lang.Object t)
			{
				if (id_onNext_Ljava_lang_Object_ == IntPtr.Zero)
					id_onNext_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "onNext", "(Ljava/lang/Object;)V");
				// The item is turned into a fresh local reference, and the finally block deletes
				// it even when onNext throws, so references do not accumulate across many items.
				IntPtr native_t = JNIEnv.ToLocalJniHandle (t);
				try {
					JValue *__args = stackalloc JValue [1];
					__args [0] = new JValue (native_t);
					JNIEnv.CallVoidMethod  (Handle, id_onNext_Ljava_lang_Object_, __args);
				} finally {
					JNIEnv.DeleteLocalRef (native_t);
				}
			}

			static IntPtr id_onSubscribe_Lorg_reactivestreams_Subscription_;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTakeLastTimed.TakeLastTimedSubscriber']/method[@name='onSubscribe' and count(parameter)=1 and parameter[1][@type='org.reactivestreams.Subscription']]"
			[Register ("onSubscribe", "(Lorg/reactivestreams/Subscription;)V", "")]
			public unsafe void OnSubscribe (global::Org.Reactivestreams.ISubscription s)
			{
				// The subscription is passed by its own handle, and the lookup is cached like the
				// rest.
				if (id_onSubscribe_Lorg_reactivestreams_Subscription_ == IntPtr.Zero)
					id_onSubscribe_Lorg_reactivestreams_Subscription_ = JNIEnv.GetMethodID (class_ref, "onSubscribe", "(Lorg/reactivestreams/Subscription;)V");

				JValue *__args = stackalloc JValue [1];
				__args [0] = new JValue (s);
				JNIEnv.CallVoidMethod  (Handle, id_onSubscribe_Lorg_reactivestreams_Subscription_, __args);
			}

			// The J in "(J)V" means n is sent as a Java long; the C# long has the same 64-bit
			// range, so any value is passed through unchanged.
			static IntPtr id_request_J;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTakeLastTimed.TakeLastTimedSubscriber']/method[@name='request' and count(parameter)=1 and parameter[1][@type='long']]"
			[Register ("request", "(J)V", "")]
			public unsafe void Request (long n)
			{
				if (id_request_J == IntPtr.Zero)
					id_request_J = JNIEnv.GetMethodID (class_ref, "request", "(J)V");

				JValue *__args = stackalloc JValue [1];
				__args [0] = new JValue (n);
				JNIEnv.CallVoidMethod  (Handle, id_request_J, __args);
			}

		}

	}
}
