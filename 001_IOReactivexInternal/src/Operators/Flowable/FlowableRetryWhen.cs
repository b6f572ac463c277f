/*
 * Exposes the Java RxJava retryWhen operator, built from a source Flowable and a handler function,
 * together with its RetryWhenSubscriber, to managed code over JNI. Construction creates the Java
 * object and binds it to Handle, and SubscribeActual then passes a subscriber to that object.
 * RetryWhenSubscriber derives from the FlowableRepeatWhen.WhenSourceSubscriber wrapper and
 * overrides only completion and error. Those two calls go to the Java instance's own onComplete
 * and onError. Class references and method IDs are cached in static fields on first use.
 */
using System;
using Android.Runtime;

namespace IO.Reactivex.Internal.Operators.Flowable {

	// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableRetryWhen']"
	[global::Android.Runtime.RegisterAttribute ("io/reactivex/internal/operators/flowable/FlowableRetryWhen", DoNotGenerateAcw=true)]
	[global::Java.Interop.JavaTypeParameters (new string [] {"T"})]
	public sealed class FlowableRetryWhen : global::IO.Reactivex.Internal.Operators.Flowable.AbstractFlowableWithUpstream {
		// Filled by FindClass on the first read of class_ref and reused afterwards.
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableRetryWhen", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass { get { return class_ref; } }

		protected override global::System.Type ThresholdType { get { return typeof (FlowableRetryWhen); } }

		internal FlowableRetryWhen (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Function_;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableRetryWhen']/constructor[@name='FlowableRetryWhen' and count(parameter)=2 and parameter[1][@type='io.reactivex.Flowable'] and parameter[2][@type='io.reactivex.functions.Function']]"
		[Register (".ctor", "(Lio/reactivex/Flowable;Lio/reactivex/functions/Function;)V", "")]
		public unsafe FlowableRetryWhen (global::IO.Reactivex.Flowable source, global::IO.Reactivex.Functions.IFunction handler) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A Handle already set before this point means a Java object is bound, so no second
			// one is created.
			if (Handle != IntPtr.Zero)
				return;

			const string __id = "(Lio/reactivex/Flowable;Lio/reactivex/functions/Function;)V";
			JValue* __args = stackalloc JValue [2];
			// A null source becomes a null Java reference; the handler is passed through its own
			// handle by the JValue constructor.
			__args [0] = new JValue (source == null ? IntPtr.Zero : ((global::Java.Lang.Object) source).Handle);
			__args [1] = new JValue (handler);
			if (GetType () != typeof (FlowableRetryWhen)) {
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), __id, __args),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, __id, __args);
				return;
			}

			// The two-argument constructor ID is resolved once and shared by all later instances.
			if (id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Function_ == IntPtr.Zero)
				id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Function_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Lio/reactivex/Flowable;Lio/reactivex/functions/Function;)V");
			// The new object's local reference is handed to the wrapper with TransferLocalRef
			// before FinishCreateInstance completes construction with the same source and handler.
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Function_, __args),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Function_, __args);
		}

		static IntPtr id_subscribeActual_Lorg_reactivestreams_Subscriber_;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableRetryWhen']/method[@name='subscribeActual' and count(parameter)=1 and parameter[1][@type='org.reactivestreams.Subscriber']]"
		[Register ("subscribeActual", "(Lorg/reactivestreams/Subscriber;)V", "")]
		public override unsafe void SubscribeActual (global::Org.Reactivestreams.ISubscriber s)
		{
			if (id_subscribeActual_Lorg_reactivestreams_Subscriber_ == IntPtr.Zero)
				id_subscribeActual_Lorg_reactivestreams_Subscriber_ = JNIEnv.GetMethodID (class_ref, "subscribeActual", "(Lorg/reactivestreams/Subscriber;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (s);
			// subscribeActual runs on the Java instance behind Handle, so this needs a wrapper
			// that already holds a live object.
			JNIEnv.CallVoidMethod (Handle, id_subscribeActual_Lorg_reactivestreams_Subscriber_, __args);
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableRetryWhen.RetryWhenSubscriber']"
		[global::Android.Runtime.RegisterAttribute ("io/reactivex/internal/operators/flowable/FlowableRetryWhen$RetryWhenSubscriber", DoNotGenerateAcw=true)]
		[global::Java.Interop.JavaTypeParameters (new string [] {"T"})]
		public sealed class RetryWhenSubscriber : global::IO.Reactivex.Internal.Operators.Flowable.FlowableRepeatWhen.WhenSourceSubscriber {
			// A separate cache from the outer class, since the nested Java class is a different
			// class reference.
			internal static IntPtr java_class_handle;
			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableRetryWhen$RetryWhenSubscriber", ref java_class_handle);
				}
			}

			// Reporting the nested class here, rather than the WhenSourceSubscriber base, ties
			// this wrapper to RetryWhenSubscriber's own Java class.
			protected override IntPtr ThresholdClass { get { return class_ref; } }

			protected override global::System.Type ThresholdType { get { return typeof (RetryWhenSubscriber); } }

			internal RetryWhenSubscriber (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			static IntPtr id_onComplete;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableRetryWhen.RetryWhenSubscriber']/method[@name='onComplete' and count(parameter)=0]"
			[Register ("onComplete", "()V", "")]
			public override void OnComplete ()
			{
				// The ID is resolved against the nested class_ref and called through Handle, so
				// the Java object's own onComplete runs.
				if (id_onComplete == IntPtr.Zero)
					id_onComplete = JNIEnv.GetMethodID (class_ref, "onComplete", "()V");
				JNIEnv.CallVoidMethod (Handle, id_onComplete);
			}

			static IntPtr id_onError_Ljava_lang_Throwable_;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableRetryWhen.RetryWhenSubscriber']/method[@name='onError' and count(parameter)=1 and parameter[1][@type='java.lang.Throwable']]"
			[Register ("onError", "(Ljava/lang/Throwable;)V", "")]
			public override unsafe void OnError (global::Java.Lang.Throwable t)
			{
				if (id_onError_Ljava_lang_Throwable_ == IntPtr.Zero)
					id_onError_Ljava_lang_Throwable_ = JNIEnv.GetMethodID (class_ref, "onError", "(Ljava/lang/Throwable;)V");
				// t is passed as its existing handle; no local reference is created, so none has
				// to be freed.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (t);
				JNIEnv.CallVoidMethod (Handle, id_onError_Ljava_lang_Throwable_, __args);
			}

		}
	}
}
