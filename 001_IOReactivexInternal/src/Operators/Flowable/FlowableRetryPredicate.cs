/*
 * Exposes the Java RxJava retry operator that takes a count and a predicate, together with its
 * nested subscriber, to managed code over JNI. The public constructor creates the Java object from
 * a source Flowable, a long count and a predicate. SubscribeActual then hands a subscriber to that
 * object. RepeatSubscriber's four Reactive Streams callbacks are each a direct JNI call on its own
 * Java instance. Class references and method IDs are looked up on first use and cached in static
 * fields, so later calls skip the lookup.
 */
using System;
using Android.Runtime;

namespace IO.Reactivex.Internal.Operators.Flowable {

	// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableRetryPredicate']"
	[global::Android.Runtime.RegisterAttribute ("io/reactivex/internal/operators/flowable/FlowableRetryPredicate", DoNotGenerateAcw=true)]
	[global::Java.Interop.JavaTypeParameters (new string [] {"T"})]
	public sealed class FlowableRetryPredicate : global::IO.Reactivex.Internal.Operators.Flowable.AbstractFlowableWithUpstream {
		// Cache slot for the JNI class reference; zero until class_ref is first read.
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				// FindClass fills java_class_handle through the ref argument on the first call,
				// and later reads reuse it instead of searching for the class by name again.
				return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableRetryPredicate", ref java_class_handle);
			}
		}

		// Tells the Java.Lang.Object base which Java class this wrapper stands for: this class,
		// not AbstractFlowableWithUpstream.
		protected override IntPtr ThresholdClass { get { return class_ref; } }

		protected override global::System.Type ThresholdType { get { return typeof (FlowableRetryPredicate); } }

		// Wraps an existing Java object; transfer says whether this wrapper takes over the JNI
		// reference or leaves it with the caller.
		internal FlowableRetryPredicate (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_ctor_Lio_reactivex_Flowable_JLio_reactivex_functions_Predicate_;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableRetryPredicate']/constructor[@name='FlowableRetryPredicate' and count(parameter)=3 and parameter[1][@type='io.reactivex.Flowable'] and parameter[2][@type='long'] and parameter[3][@type='io.reactivex.functions.Predicate']]"
		[Register (".ctor", "(Lio/reactivex/Flowable;JLio/reactivex/functions/Predicate;)V", "")]
		public unsafe FlowableRetryPredicate (global::IO.Reactivex.Flowable source, long count, global::IO.Reactivex.Functions.IPredicate predicate) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// The base call leaves no Java object bound, so a non-zero Handle here means one
			// already exists and the constructor stops rather than create a second.
			if (Handle != IntPtr.Zero)
				return;

			const string __id = "(Lio/reactivex/Flowable;JLio/reactivex/functions/Predicate;)V";
			JValue* __args = stackalloc JValue [3];
			// A null source is sent to Java as a null reference (IntPtr.Zero) instead of reading
			// Handle on null.
			__args [0] = new JValue (source == null ? IntPtr.Zero : ((global::Java.Lang.Object) source).Handle);
			// count travels as a Java long, matching the J in the constructor signature.
			__args [1] = new JValue (count);
			__args [2] = new JValue (predicate);
			if (GetType () != typeof (FlowableRetryPredicate)) {
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), __id, __args),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, __id, __args);
				return;
			}

			// The constructor method ID is resolved once and kept in the static field for every
			// later instance.
			if (id_ctor_Lio_reactivex_Flowable_JLio_reactivex_functions_Predicate_ == IntPtr.Zero)
				id_ctor_Lio_reactivex_Flowable_JLio_reactivex_functions_Predicate_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Lio/reactivex/Flowable;JLio/reactivex/functions/Predicate;)V");
			// The Java object is created in two steps: the local reference from
			// StartCreateInstance is taken over by the wrapper through TransferLocalRef, then
			// FinishCreateInstance completes construction with the same three arguments.
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor_Lio_reactivex_Flowable_JLio_reactivex_functions_Predicate_, __args),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lio_reactivex_Flowable_JLio_reactivex_functions_Predicate_, __args);
		}

		// Method ID cache for subscribeActual, filled on the first call.
		static IntPtr id_subscribeActual_Lorg_reactivestreams_Subscriber_;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableRetryPredicate']/method[@name='subscribeActual' and count(parameter)=1 and parameter[1][@type='org.reactivestreams.Subscriber']]"
		[Register ("subscribeActual", "(Lorg/reactivestreams/Subscriber;)V", "")]
		public override unsafe void SubscribeActual (global::Org.Reactivestreams.ISubscriber s)
		{
			if (id_subscribeActual_Lorg_reactivestreams_Subscriber_ == IntPtr.Zero)
				id_subscribeActual_Lorg_reactivestreams_Subscriber_ = JNIEnv.GetMethodID (class_ref, "subscribeActual", "(Lorg/reactivestreams/Subscriber;)V");
			// The argument array only has to live for the duration of the JNI call, so the stack
			// is enough.
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (s);
			// All subscription work happens in the Java object behind Handle; the wrapper keeps no
			// state of its own.
			JNIEnv.CallVoidMethod (Handle, id_subscribeActual_Lorg_reactivestreams_Subscriber_, __args);
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableRetryPredicate.RepeatSubscriber']"
		[global::Android.Runtime.RegisterAttribute ("io/reactivex/internal/operators/flowable/FlowableRetryPredicate$RepeatSubscriber", DoNotGenerateAcw=true)]
		[global::Java.Interop.JavaTypeParameters (new string [] {"T"})]
		public sealed class RepeatSubscriber : global::Java.Util.Concurrent.Atomic.AtomicInteger, global::IO.Reactivex.IFlowableSubscriber {
			// The nested class keeps its own class reference cache, because it names the nested
			// Java class rather than the outer one.
			internal static IntPtr java_class_handle;
			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableRetryPredicate$RepeatSubscriber", ref java_class_handle);
				}
			}

			protected override IntPtr ThresholdClass { get { return class_ref; } }

			protected override global::System.Type ThresholdType { get { return typeof (RepeatSubscriber); } }

			internal RepeatSubscriber (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			static IntPtr id_onComplete;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableRetryPredicate.RepeatSubscriber']/method[@name='onComplete' and count(parameter)=0]"
			[Register ("onComplete", "()V", "")]
			public void OnComplete ()
			{
				// onComplete takes no arguments, so no argument array is built before the call.
				if (id_onComplete == IntPtr.Zero)
					id_onComplete = JNIEnv.GetMethodID (class_ref, "onComplete", "()V");
				JNIEnv.CallVoidMethod (Handle, id_onComplete);
			}

			static IntPtr id_onError_Ljava_lang_Throwable_;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableRetryPredicate.RepeatSubscriber']/method[@name='onError' and count(parameter)=1 and parameter[1][@type='java.lang.Throwable']]"
			[Register ("onError", "(Ljava/lang/Throwable;)V", "")]
			public unsafe void OnError (global::Java.Lang.Throwable t)
			{
				if (id_onError_Ljava_lang_Throwable_ == IntPtr.Zero)
					id_onError_Ljava_lang_Throwable_ = JNIEnv.GetMethodID (class_ref, "onError", "(Ljava/lang/Throwable;)V");
				JValue* __args = stackalloc JValue [1];
				// The Throwable goes to Java as its existing handle; no new reference is made, so
				// nothing has to be deleted afterwards.
				__args [0] = new JValue (t);
				JNIEnv.CallVoidMethod (Handle, id_onError_Ljava_lang_Throwable_, __args);
			}

			static IntPtr id_onNext_Ljava_lang_Object_;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableRetryPredicate.RepeatSubscriber']/method[@name='onNext' and count(parameter)=1 and parameter[1][@type='java.lang.Object']]"
			[Register ("onNext", "(Ljava/lang/Object;)V", "")]
			public unsafe void OnNext (global::Java.Lang.Object t)
			{
				if (id_onNext_Ljava_lang_Object_ == IntPtr.Zero)
					id_onNext_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "onNext", "(Ljava/lang/Object;)V");
				// Unlike the other callbacks, the item is turned into a fresh local JNI reference
				// here, so it must be released once the call ends.
				IntPtr native_t = JNIEnv.ToLocalJniHandle (t);
				try {
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (native_t);
					JNIEnv.CallVoidMethod (Handle, id_onNext_Ljava_lang_Object_, __args);
				} finally {
					// Deleting in finally frees the local reference even when the Java call
					// throws, so repeated onNext calls do not fill the thread's local reference
					// table.
					JNIEnv.DeleteLocalRef (native_t);
				}
			}

			static IntPtr id_onSubscribe_Lorg_reactivestreams_Subscription_;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableRetryPredicate.RepeatSubscriber']/method[@name='onSubscribe' and count(parameter)=1 and parameter[1][@type='org.reactivestreams.Subscription']]"
			[Register ("onSubscribe", "(Lorg/reactivestreams/Subscription;)V", "")]
			public unsafe void OnSubscribe (global::Org.Reactivestreams.ISubscription s)
			{
				if (id_onSubscribe_Lorg_reactivestreams_Subscription_ == IntPtr.Zero)
					id_onSubscribe_Lorg_reactivestreams_Subscription_ = JNIEnv.GetMethodID (class_ref, "onSubscribe", "(Lorg/reactivestreams/Subscription;)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (s);
				JNIEnv.CallVoidMethod (Handle, id_onSubscribe_Lorg_reactivestreams_Subscription_, __args);
			}

		}
	}
}
