/*
 * Wraps the Java class FlowableConcatMapPublisher, a Flowable over a Publisher source with a
 * mapping Function, a prefetch amount and an ErrorMode. Its constructor creates the Java object
 * through JNI in two steps, and SubscribeActual hands subscribers to the Java implementation.
 * Method IDs are looked up once and then cached in static fields.
 */
using System;
using Android.Runtime;
using Java.Interop;


namespace IO.Reactivex.Internal.Operators.Flowable {
	// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableConcatMapPublisher']"
	[global::Android.Runtime.Register ("io/reactivex/internal/operators/flowable/FlowableConcatMapPublisher", DoNotGenerateAcw=true)]
	[global::Java.Interop.JavaTypeParameters (new string [] {"T","R"})]
	public sealed partial class FlowableConcatMapPublisher : global::IO.Reactivex.Flowable {
		// Hides the base Flowable's handle with new, so this class's JNI reference is cached apart
		// from it.
		internal new static IntPtr java_class_handle;

		internal new static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableConcatMapPublisher", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (FlowableConcatMapPublisher); }
		}

		// Used when Java hands back an existing instance, so no new Java object is created.
		internal FlowableConcatMapPublisher (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// The signature has one int, "I", because this operator takes only prefetch and no
		// concurrency limit.
		static IntPtr id_ctor_Lorg_reactivestreams_Publisher_Lio_reactivex_functions_Function_ILio_reactivex_internal_util_ErrorMode_;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableConcatMapPublisher']/constructor[@name='FlowableConcatMapPublisher' and count(parameter)=4 and parameter[1][@type='org.reactivestreams.Publisher'] and parameter[2][@type='io.reactivex.functions.Function'] and parameter[3][@type='int'] and parameter[4][@type='io.reactivex.internal.util.ErrorMode']]"
		[Register (".ctor", "(Lorg/reactivestreams/Publisher;Lio/reactivex/functions/Function;ILio/reactivex/internal/util/ErrorMode;)V", "")]
		public unsafe FlowableConcatMapPublisher (global::Org.Reactivestreams.IPublisher source, global::IO.Reactivex.Functions.IFunction mapper, int prefetch, global::IO.Reactivex.Internal.Util.ErrorMode errorMode) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle already set means the Java peer exists, so construction stops here.
			if (Handle != IntPtr.Zero)
				return;

			// Four slots in signature order: Publisher, Function, prefetch, ErrorMode.
			JValue* __args = stackalloc JValue [4];
			__args [0] = new JValue (source);
			__args [1] = new JValue (mapper);
			__args [2] = new JValue (prefetch);
			__args [3] = new JValue (errorMode);
			// For a runtime type other than this class, the Java instance is created from that
			// type and the signature string.
			if (GetType () != typeof (FlowableConcatMapPublisher)) {
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "(Lorg/reactivestreams/Publisher;Lio/reactivex/functions/Function;ILio/reactivex/internal/util/ErrorMode;)V", __args),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "(Lorg/reactivestreams/Publisher;Lio/reactivex/functions/Function;ILio/reactivex/internal/util/ErrorMode;)V", __args);
				return;
			}

			// The constructor ID is looked up on first use and then reused by later constructions.
			if (id_ctor_Lorg_reactivestreams_Publisher_Lio_reactivex_functions_Function_ILio_reactivex_internal_util_ErrorMode_ == IntPtr.Zero)
				id_ctor_Lorg_reactivestreams_Publisher_Lio_reactivex_functions_Function_ILio_reactivex_internal_util_ErrorMode_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Lorg/reactivestreams/Publisher;Lio/reactivex/functions/Function;ILio/reactivex/internal/util/ErrorMode;)V");
			// TransferLocalRef passes the new local reference into the wrapper;
			// FinishCreateInstance then runs the constructor on that handle.
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor_Lorg_reactivestreams_Publisher_Lio_reactivex_functions_Function_ILio_reactivex_internal_util_ErrorMode_, __args),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lorg_reactivestreams_Publisher_Lio_reactivex_functions_Function_ILio_reactivex_internal_util_ErrorMode_, __args);
		}

		static IntPtr id_subscribeActual_Lorg_reactivestreams_Subscriber_;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableConcatMapPublisher']/method[@name='subscribeActual' and count(parameter)=1 and parameter[1][@type='org.reactivestreams.Subscriber']]"
		[Register ("subscribeActual", "(Lorg/reactivestreams/Subscriber;)V", "")]
		public override unsafe void SubscribeActual (global::Org.Reactivestreams.ISubscriber s)
		{
			// subscribeActual is resolved on first use against this class's reference.
			if (id_subscribeActual_Lorg_reactivestreams_Subscriber_ == IntPtr.Zero)
				id_subscribeActual_Lorg_reactivestreams_Subscriber_ = JNIEnv.GetMethodID (class_ref, "subscribeActual", "(Lorg/reactivestreams/Subscriber;)V");

			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (s);

				JNIEnv.CallVoidMethod (Handle, id_subscribeActual_Lorg_reactivestreams_Subscriber_, __args);
		}

	}
}
