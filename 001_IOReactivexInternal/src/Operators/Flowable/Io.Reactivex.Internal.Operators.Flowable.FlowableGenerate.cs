/*
 * Exposes the Java FlowableGenerate operator and its nested GeneratorSubscription to C# by
 * forwarding each call over JNI. Each wrapper finds its Java class by name and caches the handle
 * in a static field. Each method looks up its Java method ID on first use, stores it in a static
 * field, and then invokes it on the wrapped object's Handle. The constructor builds the Java
 * object from a state supplier, a generator and a dispose-state consumer. SubscribeActual and the
 * subscription's Request, Cancel, OnNext, OnError and OnComplete pass their arguments straight
 * through, so the C# side keeps no state beyond the handle and the cached IDs.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace IO.Reactivex.Internal.Operators.Flowable {
	// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableGenerate']"
	[global::Android.Runtime.Register ("io/reactivex/internal/operators/flowable/FlowableGenerate", DoNotGenerateAcw=true)]
	[global::Java.Interop.JavaTypeParameters (new string [] {"T","S"})]
	public sealed class FlowableGenerate : global::IO.Reactivex.Flowable {

		// Class reference shared by every FlowableGenerate wrapper; zero until class_ref is first
		// read.
		internal static IntPtr java_class_handle;

		internal static IntPtr class_ref {
			get {
				// The ref argument lets FindClass store the handle in java_class_handle, so later
				// reads can reuse it instead of looking the class up again.
				return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableGenerate", ref java_class_handle);
			}
		}

		// Together with ThresholdType, reports the Java class and .NET type this wrapper maps, for
		// the binding runtime's use.
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (FlowableGenerate); }
		}

		// Wraps an existing Java object; transfer tells the base class how to treat ownership of
		// the incoming JNI reference.
		internal FlowableGenerate (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		// Constructor method ID, filled in lazily below and reused by later constructions of the
		// exact type.
		static IntPtr id_ctor_Ljava_util_concurrent_Callable_Lio_reactivex_functions_BiFunction_Lio_reactivex_functions_Consumer_;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableGenerate']/constructor[@name='FlowableGenerate' and count(parameter)=3 and parameter[1][@type='java.util.concurrent.Callable&lt;S&gt;'] and parameter[2][@type='io.reactivex.functions.BiFunction&lt;S, io.reactivex.FlowableEmitter&lt;T&gt;, S&gt;'] and parameter[3][@type='io.reactivex.functions.Consumer&lt;? super S&gt;']]"
		[Register (".ctor", "(Ljava/util/concurrent/Callable;Lio/reactivex/functions/BiFunction;Lio/reactivex/functions/Consumer;)V", "")]
		public unsafe FlowableGenerate (global::Java.Util.Concurrent.ICallable stateSupplier, global::IO.Reactivex.Functions.IBiFunction generator, global::IO.Reactivex.Functions.IConsumer disposeState)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero handle means the Java object already exists, so no second instance is
			// created.
			if (Handle != IntPtr.Zero)
				return;

			const string __id = "(Ljava/util/concurrent/Callable;Lio/reactivex/functions/BiFunction;Lio/reactivex/functions/Consumer;)V";
			// The three JNI arguments live on the stack only for this call, in the order the
			// signature lists them: Callable, BiFunction, Consumer.
			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (stateSupplier);
			__args [1] = new JValue (generator);
			__args [2] = new JValue (disposeState);
			// For a C# subclass, the Java instance is created from the runtime type rather than
			// from the cached FlowableGenerate constructor ID.
			if (GetType () != typeof (FlowableGenerate)) {
				SetHandle (
					JNIEnv.StartCreateInstance (GetType (), "(Ljava/util/concurrent/Callable;Lio/reactivex/functions/BiFunction;Lio/reactivex/functions/Consumer;)V", __args),
					JniHandleOwnership.TransferLocalRef);
				// FinishCreateInstance works on Handle, so SetHandle must run first.
				JNIEnv.FinishCreateInstance (Handle, "(Ljava/util/concurrent/Callable;Lio/reactivex/functions/BiFunction;Lio/reactivex/functions/Consumer;)V", __args);
				return;
			}

			// Exact-type path: the constructor ID is resolved once against class_ref and kept in
			// the static field.
			if (id_ctor_Ljava_util_concurrent_Callable_Lio_reactivex_functions_BiFunction_Lio_reactivex_functions_Consumer_ == IntPtr.Zero)
				id_ctor_Ljava_util_concurrent_Callable_Lio_reactivex_functions_BiFunction_Lio_reactivex_functions_Consumer_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Ljava/util/concurrent/Callable;Lio/reactivex/functions/BiFunction;Lio/reactivex/functions/Consumer;)V");
			// TransferLocalRef hands the new local reference to this wrapper.
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor_Ljava_util_concurrent_Callable_Lio_reactivex_functions_BiFunction_Lio_reactivex_functions_Consumer_, __args),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Ljava_util_concurrent_Callable_Lio_reactivex_functions_BiFunction_Lio_reactivex_functions_Consumer_, __args);

		}

		// Cached ID for subscribeActual, resolved on the first call.
		static IntPtr id_subscribeActual_Lorg_reactivestreams_Subscriber_;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableGenerate']/method[@name='subscribeActual' and count(parameter)=1 and parameter[1][@type='org.reactivestreams.Subscriber&lt;? super T&gt;']]"
		[Register ("subscribeActual", "(Lorg/reactivestreams/Subscriber;)V", "")]
		public unsafe override void SubscribeActual (global::Org.Reactivestreams.ISubscriber s)
		{
			const string __id = "subscribeActual.(Lorg/reactivestreams/Subscriber;)V";

			if (id_subscribeActual_Lorg_reactivestreams_Subscriber_ == IntPtr.Zero)
				id_subscribeActual_Lorg_reactivestreams_Subscriber_ = JNIEnv.GetMethodID (class_ref, "subscribeActual", "(Lorg/reactivestreams/Subscriber;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (s);
			// Passes the subscriber to the Java operator, which does the actual subscription work.
			JNIEnv.CallVoidMethod  (Handle, id_subscribeActual_Lorg_reactivestreams_Subscriber_, __args);
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableGenerate.GeneratorSubscription']"
		[global::Android.Runtime.Register ("io/reactivex/internal/operators/flowable/FlowableGenerate$GeneratorSubscription", DoNotGenerateAcw=true)]
		[global::Java.Interop.JavaTypeParameters (new string [] {"T","S"})]
		public sealed class GeneratorSubscription : global::Java.Util.Concurrent.Atomic.AtomicLong, IEmitter, global::Android.Runtime.IJavaObject, global::System.IDisposable, global::Org.Reactivestreams.ISubscription {

			// Separate class handle for the nested Java class, independent of the outer class's
			// cache.
			internal static IntPtr java_class_handle;

			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableGenerate$GeneratorSubscription", ref java_class_handle);
				}
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (GeneratorSubscription); }
			}

			// Wraps a Java GeneratorSubscription that already exists.
			internal GeneratorSubscription (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			// Each method ID below follows the same pattern: zero until first use, then cached for
			// every instance.
			static IntPtr id_cancel;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableGenerate.GeneratorSubscription']/method[@name='cancel' and count(parameter)=0]"
			[Register ("cancel", "()V", "")]
			public void Cancel ()
			{
				const string __id = "cancel.()V";

				if (id_cancel == IntPtr.Zero)
					id_cancel = JNIEnv.GetMethodID (class_ref, "cancel", "()V");
				// No arguments, so the call is made without an argument array.
				JNIEnv.CallVoidMethod  (Handle, id_cancel);
			}

			static IntPtr id_onComplete;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableGenerate.GeneratorSubscription']/method[@name='onComplete' and count(parameter)=0]"
			[Register ("onComplete", "()V", "")]
			public void OnComplete ()
			{
				const string __id = "onComplete.()V";

				if (id_onComplete == IntPtr.Zero)
					id_onComplete = JNIEnv.GetMethodID (class_ref, "onComplete", "()V");
				// Completion is forwarded unchanged to the Java object.
				JNIEnv.CallVoidMethod  (Handle, id_onComplete);
			}

			static IntPtr id_onError_Ljava_lang_Throwable_;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableGenerate.GeneratorSubscription']/method[@name='onError' and count(parameter)=1 and parameter[1][@type='java.lang.Throwable']]"
			[Register ("onError", "(Ljava/lang/Throwable;)V", "")]
			public unsafe void OnError (global::Java.Lang.Throwable t)
			{
				const string __id = "onError.(Ljava/lang/Throwable;)V";

				if (id_onError_Ljava_lang_Throwable_ == IntPtr.Zero)
					id_onError_Ljava_lang_Throwable_ = JNIEnv.GetMethodID (class_ref, "onError", "(Ljava/lang/Throwable;)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (t);
				// The throwable is passed directly as a JValue; no extra local reference is made
				// here.
				JNIEnv.CallVoidMethod  (Handle, id_onError_Ljava_lang_Throwable_, __args);
			}

			static IntPtr id_onNext_Ljava_lang_Object_;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableGenerate.GeneratorSubscription']/method[@name='onNext' and count(parameter)=1 and parameter[1][@type='T']]"
			[Register ("onNext", "(Ljava/lang/Object;)V", "")]
			public unsafe void OnNext (global::Java.Lang.Object t)
			{
				const string __id = "onNext.(Ljava/lang/Object;)V";

				if (id_onNext_Ljava_lang_Object_ == IntPtr.Zero)
					id_onNext_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "onNext", "(Ljava/lang/Object;)V");
				// The object becomes a new local JNI reference for the duration of the call.
				IntPtr native_t = JNIEnv.ToLocalJniHandle (t);
				try {
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (native_t);
					JNIEnv.CallVoidMethod  (Handle, id_onNext_Ljava_lang_Object_, __args);
				} finally {
					// The finally deletes the local reference even if the Java call throws, so
					// repeated OnNext calls do not accumulate references.
					JNIEnv.DeleteLocalRef (native_t);
				}
			}

			// Cached ID for request(long).
			static IntPtr id_request_J;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableGenerate.GeneratorSubscription']/method[@name='request' and count(parameter)=1 and parameter[1][@type='long']]"
			[Register ("request", "(J)V", "")]
			public unsafe void Request (long n)
			{
				const string __id = "request.(J)V";

				if (id_request_J == IntPtr.Zero)
					id_request_J = JNIEnv.GetMethodID (class_ref, "request", "(J)V");
				JValue* __args = stackalloc JValue [1];
				// n goes across as a Java long, matching the J in the signature.
				__args [0] = new JValue (n);
				JNIEnv.CallVoidMethod  (Handle, id_request_J, __args);
			}
		}
	}
}
