/*
 * Wraps the Java class FlowableConcatMapEager and its nested ConcatMapEagerDelayErrorSubscriber so
 * that managed code can create and drive them through JNI. Every member follows the same path: it
 * resolves the Java class once, looks up a method ID the first time it is needed and caches it in
 * a static field, packs its arguments into a stack-allocated JValue array in signature order, and
 * then invokes the Java method on Handle. No member keeps any managed state of its own; the Java
 * object holds the operator's state.
 */
using System;
using Android.Runtime;
using Java.Interop;


namespace IO.Reactivex.Internal.Operators.Flowable {
	// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableConcatMapEager']"
	[global::Android.Runtime.Register ("io/reactivex/internal/operators/flowable/FlowableConcatMapEager", DoNotGenerateAcw=true)]
	[global::Java.Interop.JavaTypeParameters (new string [] {"T","R"})]
	public sealed partial class FlowableConcatMapEager : global::IO.Reactivex.Internal.Operators.Flowable.AbstractFlowableWithUpstream {
		// Holds the JNI class reference that FindClass fills in by ref, so the class lookup
		// happens only once per process.
		internal static IntPtr java_class_handle;

		// Every method-ID lookup in this class resolves against this reference, so it must name
		// the exact JNI class path.
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableConcatMapEager", ref java_class_handle);
			}
		}

		// Gives the binding runtime the Java class and managed type, so it can tell whether a call
		// targets this class or a subclass.
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (FlowableConcatMapEager); }
		}

		// Wraps a Java object that already exists, as when Java returns one to managed code;
		// transfer decides whether the wrapper takes over the reference.
		internal FlowableConcatMapEager (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Caches the constructor ID for the five-argument signature; it stays zero until the first
		// construction of this exact type.
		static IntPtr id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Function_IILio_reactivex_internal_util_ErrorMode_;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableConcatMapEager']/constructor[@name='FlowableConcatMapEager' and count(parameter)=5 and parameter[1][@type='io.reactivex.Flowable'] and parameter[2][@type='io.reactivex.functions.Function'] and parameter[3][@type='int'] and parameter[4][@type='int'] and parameter[5][@type='io.reactivex.internal.util.ErrorMode']]"
		[Register (".ctor", "(Lio/reactivex/Flowable;Lio/reactivex/functions/Function;IILio/reactivex/internal/util/ErrorMode;)V", "")]
		public unsafe FlowableConcatMapEager (global::IO.Reactivex.Flowable source, global::IO.Reactivex.Functions.IFunction mapper, int maxConcurrency, int prefetch, global::IO.Reactivex.Internal.Util.ErrorMode errorMode) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero Handle means the Java object already exists, so a second one must not be
			// created here.
			if (Handle != IntPtr.Zero)
				return;

			// The order must match the JNI signature: Flowable, Function, the two ints
			// maxConcurrency and prefetch, then ErrorMode; swapping the two ints would be accepted
			// silently.
			JValue* __args = stackalloc JValue [5];
			__args [0] = new JValue (source);
			__args [1] = new JValue (mapper);
			__args [2] = new JValue (maxConcurrency);
			__args [3] = new JValue (prefetch);
			__args [4] = new JValue (errorMode);
			// For a runtime type other than this class, the Java instance is created from that
			// type and the signature string instead of the cached ID.
			if (GetType () != typeof (FlowableConcatMapEager)) {
				// TransferLocalRef hands the new local reference to the wrapper, which takes
				// ownership of it.
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "(Lio/reactivex/Flowable;Lio/reactivex/functions/Function;IILio/reactivex/internal/util/ErrorMode;)V", __args),
						JniHandleOwnership.TransferLocalRef);
				// Runs the Java constructor on the allocated object; Handle has to be set first
				// because this call reads it.
				JNIEnv.FinishCreateInstance (Handle, "(Lio/reactivex/Flowable;Lio/reactivex/functions/Function;IILio/reactivex/internal/util/ErrorMode;)V", __args);
				return;
			}

			// The constructor ID is looked up lazily under the name "<init>", which JNI uses for
			// all constructors.
			if (id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Function_IILio_reactivex_internal_util_ErrorMode_ == IntPtr.Zero)
				id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Function_IILio_reactivex_internal_util_ErrorMode_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Lio/reactivex/Flowable;Lio/reactivex/functions/Function;IILio/reactivex/internal/util/ErrorMode;)V");
			// Allocation and construction come in two steps, so the managed peer is bound to
			// Handle before any Java constructor code runs.
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Function_IILio_reactivex_internal_util_ErrorMode_, __args),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Function_IILio_reactivex_internal_util_ErrorMode_, __args);
		}

		// Caches the ID of subscribeActual, looked up on the first subscription.
		static IntPtr id_subscribeActual_Lorg_reactivestreams_Subscriber_;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableConcatMapEager']/method[@name='subscribeActual' and count(parameter)=1 and parameter[1][@type='org.reactivestreams.Subscriber']]"
		[Register ("subscribeActual", "(Lorg/reactivestreams/Subscriber;)V", "")]
		public override unsafe void SubscribeActual (global::Org.Reactivestreams.ISubscriber s)
		{
			// The ID is resolved against class_ref, so the Java side still selects the override
			// through virtual dispatch.
			if (id_subscribeActual_Lorg_reactivestreams_Subscriber_ == IntPtr.Zero)
				id_subscribeActual_Lorg_reactivestreams_Subscriber_ = JNIEnv.GetMethodID (class_ref, "subscribeActual", "(Lorg/reactivestreams/Subscriber;)V");

			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (s);

				// Passes the subscriber straight through; the Java operator does all the
				// subscription work.
				JNIEnv.CallVoidMethod (Handle, id_subscribeActual_Lorg_reactivestreams_Subscriber_, __args);
		}
		
		// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableConcatMapEager.ConcatMapEagerDelayErrorSubscriber']"
		[global::Android.Runtime.Register ("io/reactivex/internal/operators/flowable/FlowableConcatMapEager$ConcatMapEagerDelayErrorSubscriber", DoNotGenerateAcw=true)]
		[global::Java.Interop.JavaTypeParameters (new string [] {"T","R"})]
		public sealed partial class ConcatMapEagerDelayErrorSubscriber : global::Java.Util.Concurrent.Atomic.AtomicInteger, global::IO.Reactivex.IFlowableSubscriber, global::IO.Reactivex.Internal.Subscribers.IInnerQueuedSubscriberSupport, global::Org.Reactivestreams.ISubscription {

			// Declared new because the base AtomicInteger binding has its own fields with these
			// names; this one caches the nested class's reference instead.
			internal new static IntPtr java_class_handle;

			// The JNI name uses '$' to reach the nested class inside FlowableConcatMapEager.
			internal new static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableConcatMapEager$ConcatMapEagerDelayErrorSubscriber", ref java_class_handle);
				}
			}

			// Reports the nested class, not the outer operator, so calls dispatch against the
			// right Java type.
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (ConcatMapEagerDelayErrorSubscriber); }
			}

			// Only wraps an existing Java subscriber; there is no public constructor, so instances
			// come from the Java side.
			internal ConcatMapEagerDelayErrorSubscriber (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			// Each method below caches its own ID in a matching static field, which starts at zero
			// and is filled on the first call.
			static IntPtr id_cancel;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableConcatMapEager.ConcatMapEagerDelayErrorSubscriber']/method[@name='cancel' and count(parameter)=0]"
			[Register ("cancel", "()V", "")]
			public void Cancel ()
			{
				if (id_cancel == IntPtr.Zero)
					id_cancel = JNIEnv.GetMethodID (class_ref, "cancel", "()V");

					// Takes no arguments, so no JValue array is built.
					JNIEnv.CallVoidMethod (Handle, id_cancel);
			}

			// The ID for the no-argument drain method is cached here.
			static IntPtr id_drain;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableConcatMapEager.ConcatMapEagerDelayErrorSubscriber']/method[@name='drain' and count(parameter)=0]"
			[Register ("drain", "()V", "")]
			public void Drain ()
			{
				if (id_drain == IntPtr.Zero)
					id_drain = JNIEnv.GetMethodID (class_ref, "drain", "()V");

					// Forwards to the Java drain, which does the operator's delivery work.
					JNIEnv.CallVoidMethod (Handle, id_drain);
			}

			// The cached ID is keyed on the full signature, since innerComplete takes an
			// InnerQueuedSubscriber.
			static IntPtr id_innerComplete_Lio_reactivex_internal_subscribers_InnerQueuedSubscriber_;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableConcatMapEager.ConcatMapEagerDelayErrorSubscriber']/method[@name='innerComplete' and count(parameter)=1 and parameter[1][@type='io.reactivex.internal.subscribers.InnerQueuedSubscriber']]"
			[Register ("innerComplete", "(Lio/reactivex/internal/subscribers/InnerQueuedSubscriber;)V", "")]
			public unsafe void InnerComplete (global::IO.Reactivex.Internal.Subscribers.InnerQueuedSubscriber inner)
			{
				if (id_innerComplete_Lio_reactivex_internal_subscribers_InnerQueuedSubscriber_ == IntPtr.Zero)
					id_innerComplete_Lio_reactivex_internal_subscribers_InnerQueuedSubscriber_ = JNIEnv.GetMethodID (class_ref, "innerComplete", "(Lio/reactivex/internal/subscribers/InnerQueuedSubscriber;)V");

				JValue* __args = stackalloc JValue [1];
				// The inner subscriber is passed as its existing JNI reference, so no extra local
				// reference is created for it.
				__args [0] = new JValue (inner);
				JNIEnv.CallVoidMethod (Handle, id_innerComplete_Lio_reactivex_internal_subscribers_InnerQueuedSubscriber_, __args);
			}

			static IntPtr id_innerError_Lio_reactivex_internal_subscribers_InnerQueuedSubscriber_Ljava_lang_Throwable_;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableConcatMapEager.ConcatMapEagerDelayErrorSubscriber']/method[@name='innerError' and count(parameter)=2 and parameter[1][@type='io.reactivex.internal.subscribers.InnerQueuedSubscriber'] and parameter[2][@type='java.lang.Throwable']]"
			[Register ("innerError", "(Lio/reactivex/internal/subscribers/InnerQueuedSubscriber;Ljava/lang/Throwable;)V", "")]
			public unsafe void InnerError (global::IO.Reactivex.Internal.Subscribers.InnerQueuedSubscriber inner, global::Java.Lang.Throwable e)
			{
				// The innerError lookup uses a two-argument signature: the inner subscriber, then
				// the Throwable.
				if (id_innerError_Lio_reactivex_internal_subscribers_InnerQueuedSubscriber_Ljava_lang_Throwable_ == IntPtr.Zero)
					id_innerError_Lio_reactivex_internal_subscribers_InnerQueuedSubscriber_Ljava_lang_Throwable_ = JNIEnv.GetMethodID (class_ref, "innerError", "(Lio/reactivex/internal/subscribers/InnerQueuedSubscriber;Ljava/lang/Throwable;)V");

				// The two slots follow that signature order; reversing them would hand a Throwable
				// where an InnerQueuedSubscriber is expected.
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (inner);
				__args [1] = new JValue (e);
				JNIEnv.CallVoidMethod (Handle, id_innerError_Lio_reactivex_internal_subscribers_InnerQueuedSubscriber_Ljava_lang_Throwable_, __args);
			}

			static IntPtr id_innerNext_Lio_reactivex_internal_subscribers_InnerQueuedSubscriber_Ljava_lang_Object_;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableConcatMapEager.ConcatMapEagerDelayErrorSubscriber']/method[@name='innerNext' and count(parameter)=2 and parameter[1][@type='io.reactivex.internal.subscribers.InnerQueuedSubscriber'] and parameter[2][@type='R']]"
			[Register ("innerNext", "(Lio/reactivex/internal/subscribers/InnerQueuedSubscriber;Ljava/lang/Object;)V", "")]
			public unsafe void InnerNext (global::IO.Reactivex.Internal.Subscribers.InnerQueuedSubscriber inner, global::Java.Lang.Object value)
			{
				if (id_innerNext_Lio_reactivex_internal_subscribers_InnerQueuedSubscriber_Ljava_lang_Object_ == IntPtr.Zero)
					id_innerNext_Lio_reactivex_internal_subscribers_InnerQueuedSubscriber_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "innerNext", "(Lio/reactivex/internal/subscribers/InnerQueuedSubscriber;Ljava/lang/Object;)V");

				// The value is turned into a local JNI handle, and the handle is freed after the
				// call.
				IntPtr native_value = JNIEnv.ToLocalJniHandle (value);

				try {
					JValue* __args = stackalloc JValue [2];
					__args [0] = new JValue (inner);
					__args [1] = new JValue (native_value);
					JNIEnv.CallVoidMethod (Handle, id_innerNext_Lio_reactivex_internal_subscribers_InnerQueuedSubscriber_Ljava_lang_Object_, __args);
				} finally {
					// Runs even when the Java call throws, so each forwarded item releases its
					// local reference instead of filling the local reference table.
					JNIEnv.DeleteLocalRef (native_value);
				}
			}

			// onComplete takes no arguments, so only the method ID is cached.
			static IntPtr id_onComplete;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableConcatMapEager.ConcatMapEagerDelayErrorSubscriber']/method[@name='onComplete' and count(parameter)=0]"
			[Register ("onComplete", "()V", "")]
			public void OnComplete ()
			{
				if (id_onComplete == IntPtr.Zero)
					id_onComplete = JNIEnv.GetMethodID (class_ref, "onComplete", "()V");

					JNIEnv.CallVoidMethod (Handle, id_onComplete);
			}

			static IntPtr id_onError_Ljava_lang_Throwable_;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableConcatMapEager.ConcatMapEagerDelayErrorSubscriber']/method[@name='onError' and count(parameter)=1 and parameter[1][@type='java.lang.Throwable']]"
			[Register ("onError", "(Ljava/lang/Throwable;)V", "")]
			public unsafe void OnError (global::Java.Lang.Throwable t)
			{
				// Resolves onError with a Throwable parameter, matching the Register attribute.
				if (id_onError_Ljava_lang_Throwable_ == IntPtr.Zero)
					id_onError_Ljava_lang_Throwable_ = JNIEnv.GetMethodID (class_ref, "onError", "(Ljava/lang/Throwable;)V");

				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (t);
				JNIEnv.CallVoidMethod (Handle, id_onError_Ljava_lang_Throwable_, __args);
			}

			// The Java parameter type is the generic T, which JNI sees as java.lang.Object, hence
			// the Object signature.
			static IntPtr id_onNext_Ljava_lang_Object_;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableConcatMapEager.ConcatMapEagerDelayErrorSubscriber']/method[@name='onNext' and count(parameter)=1 and parameter[1][@type='T']]"
			[Register ("onNext", "(Ljava/lang/Object;)V", "")]
			public unsafe void OnNext (global::Java.Lang.Object t)
			{
				if (id_onNext_Ljava_lang_Object_ == IntPtr.Zero)
					id_onNext_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "onNext", "(Ljava/lang/Object;)V");

				// Same local-handle pattern as InnerNext: the item becomes a local reference that
				// the finally block frees.
				IntPtr native_t = JNIEnv.ToLocalJniHandle (t);

				try {
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (native_t);
					JNIEnv.CallVoidMethod (Handle, id_onNext_Ljava_lang_Object_, __args);
				} finally {
					JNIEnv.DeleteLocalRef (native_t);
				}
			}

			// Caches the onSubscribe ID, which takes the upstream Subscription.
			static IntPtr id_onSubscribe_Lorg_reactivestreams_Subscription_;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableConcatMapEager.ConcatMapEagerDelayErrorSubscriber']/method[@name='onSubscribe' and count(parameter)=1 and parameter[1][@type='org.reactivestreams.Subscription']]"
			[Register ("onSubscribe", "(Lorg/reactivestreams/Subscription;)V", "")]
			public unsafe void OnSubscribe (global::Org.Reactivestreams.ISubscription s)
			{
				if (id_onSubscribe_Lorg_reactivestreams_Subscription_ == IntPtr.Zero)
					id_onSubscribe_Lorg_reactivestreams_Subscription_ = JNIEnv.GetMethodID (class_ref, "onSubscribe", "(Lorg/reactivestreams/Subscription;)V");

				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (s);
				JNIEnv.CallVoidMethod (Handle, id_onSubscribe_Lorg_reactivestreams_Subscription_, __args);
			}

			// The signature "(J)V" means n crosses JNI as a 64-bit long, so the full request
			// amount reaches Java without narrowing.
			static IntPtr id_request_J;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableConcatMapEager.ConcatMapEagerDelayErrorSubscriber']/method[@name='request' and count(parameter)=1 and parameter[1][@type='long']]"
			[Register ("request", "(J)V", "")]
			public unsafe void Request (long n)
			{
				if (id_request_J == IntPtr.Zero)
					id_request_J = JNIEnv.GetMethodID (class_ref, "request", "(J)V");

				JValue* __args = stackalloc JValue [1];
				// JValue keeps n as a long, so the value crosses unchanged.
				__args [0] = new JValue (n);
				JNIEnv.CallVoidMethod (Handle, id_request_J, __args);
			}
		}
	}
}
