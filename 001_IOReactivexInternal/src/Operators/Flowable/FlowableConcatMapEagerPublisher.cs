/*
 * Wraps the Java class FlowableConcatMapEagerPublisher, a Flowable built from a Publisher source,
 * a mapping Function, two int limits and an ErrorMode. The constructor allocates the Java object
 * through JNI unless a handle already exists, and SubscribeActual forwards each subscriber to the
 * Java implementation. Both members look up their method IDs lazily and cache them in static
 * fields.
 */
using System;
using Android.Runtime;
using Java.Interop;


namespace IO.Reactivex.Internal.Operators.Flowable {
	// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableConcatMapEagerPublisher']"
	[global::Android.Runtime.Register ("io/reactivex/internal/operators/flowable/FlowableConcatMapEagerPublisher", DoNotGenerateAcw=true)]
	[global::Java.Interop.JavaTypeParameters (new string [] {"T","R"})]
	public sealed partial class FlowableConcatMapEagerPublisher : global::IO.Reactivex.Flowable {
		// Declared new to hide the base Flowable's class handle; this field caches only this
		// class's reference.
		internal new static IntPtr java_class_handle;

		internal new static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableConcatMapEagerPublisher", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (FlowableConcatMapEagerPublisher); }
		}

		// Wraps an existing Java instance; transfer states whether the wrapper takes over the
		// reference.
		internal FlowableConcatMapEagerPublisher (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_ctor_Lorg_reactivestreams_Publisher_Lio_reactivex_functions_Function_IILio_reactivex_internal_util_ErrorMode_;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableConcatMapEagerPublisher']/constructor[@name='FlowableConcatMapEagerPublisher' and count(parameter)=5 and parameter[1][@type='org.reactivestreams.Publisher'] and parameter[2][@type='io.reactivex.functions.Function'] and parameter[3][@type='int'] and parameter[4][@type='int'] and parameter[5][@type='io.reactivex.internal.util.ErrorMode']]"
		[Register (".ctor", "(Lorg/reactivestreams/Publisher;Lio/reactivex/functions/Function;IILio/reactivex/internal/util/ErrorMode;)V", "")]
		public unsafe FlowableConcatMapEagerPublisher (global::Org.Reactivestreams.IPublisher source, global::IO.Reactivex.Functions.IFunction mapper, int maxConcurrency, int prefetch, global::IO.Reactivex.Internal.Util.ErrorMode errorMode) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// The Java object already exists when Handle is set, so nothing more is constructed.
			if (Handle != IntPtr.Zero)
				return;

			// Slot order follows the signature: Publisher, Function, maxConcurrency, prefetch,
			// ErrorMode.
			JValue* __args = stackalloc JValue [5];
			__args [0] = new JValue (source);
			__args [1] = new JValue (mapper);
			__args [2] = new JValue (maxConcurrency);
			__args [3] = new JValue (prefetch);
			__args [4] = new JValue (errorMode);
			// For a runtime type other than this class, the instance is created from that type and
			// the signature string instead of the cached ID.
			if (GetType () != typeof (FlowableConcatMapEagerPublisher)) {
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "(Lorg/reactivestreams/Publisher;Lio/reactivex/functions/Function;IILio/reactivex/internal/util/ErrorMode;)V", __args),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "(Lorg/reactivestreams/Publisher;Lio/reactivex/functions/Function;IILio/reactivex/internal/util/ErrorMode;)V", __args);
				return;
			}

			// The constructor is found under "<init>" with a Publisher as the first parameter,
			// unlike the Flowable-sourced operator.
			if (id_ctor_Lorg_reactivestreams_Publisher_Lio_reactivex_functions_Function_IILio_reactivex_internal_util_ErrorMode_ == IntPtr.Zero)
				id_ctor_Lorg_reactivestreams_Publisher_Lio_reactivex_functions_Function_IILio_reactivex_internal_util_ErrorMode_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Lorg/reactivestreams/Publisher;Lio/reactivex/functions/Function;IILio/reactivex/internal/util/ErrorMode;)V");
			// Start allocates and binds the handle; Finish then runs the Java constructor on it,
			// so this order has to stay.
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor_Lorg_reactivestreams_Publisher_Lio_reactivex_functions_Function_IILio_reactivex_internal_util_ErrorMode_, __args),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lorg_reactivestreams_Publisher_Lio_reactivex_functions_Function_IILio_reactivex_internal_util_ErrorMode_, __args);
		}

		static IntPtr id_subscribeActual_Lorg_reactivestreams_Subscriber_;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableConcatMapEagerPublisher']/method[@name='subscribeActual' and count(parameter)=1 and parameter[1][@type='org.reactivestreams.Subscriber']]"
		[Register ("subscribeActual", "(Lorg/reactivestreams/Subscriber;)V", "")]
		public override unsafe void SubscribeActual (global::Org.Reactivestreams.ISubscriber s)
		{
			// The ID is cached after the first subscription and reused for later ones.
			if (id_subscribeActual_Lorg_reactivestreams_Subscriber_ == IntPtr.Zero)
				id_subscribeActual_Lorg_reactivestreams_Subscriber_ = JNIEnv.GetMethodID (class_ref, "subscribeActual", "(Lorg/reactivestreams/Subscriber;)V");

			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (s);

				// All subscription logic runs in Java; the managed side only passes the subscriber
				// through.
				JNIEnv.CallVoidMethod (Handle, id_subscribeActual_Lorg_reactivestreams_Subscriber_, __args);
		}

	}
}
