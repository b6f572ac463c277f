/*
 * Wraps the Java class FlowableCount and its nested CountSubscriber, an operator built over a
 * Flowable source. FlowableCount's constructor creates the Java object through JNI, and
 * SubscribeActual passes subscribers on to Java. The CountSubscriber members forward the Reactive
 * Streams signals onSubscribe, onNext, onError and onComplete to the Java subscriber. Each member
 * looks up its method ID on first use, caches it in a static field, and calls through JNIEnv on
 * Handle.
 */
using System;
using Android.Runtime;
using Java.Interop;


namespace IO.Reactivex.Internal.Operators.Flowable {
	// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableCount']"
	[global::Android.Runtime.Register ("io/reactivex/internal/operators/flowable/FlowableCount", DoNotGenerateAcw=true)]
	[global::Java.Interop.JavaTypeParameters (new string [] {"T"})]
	public sealed partial class FlowableCount : global::IO.Reactivex.Internal.Operators.Flowable.AbstractFlowableWithUpstream {
		// Caches the JNI reference for FlowableCount, filled by FindClass on first access.
		internal static IntPtr java_class_handle;

		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableCount", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (FlowableCount); }
		}

		// Wraps a Java instance that already exists, such as one returned from Java code.
		internal FlowableCount (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Caches the ID of the single-argument constructor, which takes a Flowable.
		static IntPtr id_ctor_Lio_reactivex_Flowable_;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableCount']/constructor[@name='FlowableCount' and count(parameter)=1 and parameter[1][@type='io.reactivex.Flowable']]"
		[Register (".ctor", "(Lio/reactivex/Flowable;)V", "")]
		public unsafe FlowableCount (global::IO.Reactivex.Flowable source) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero Handle means the Java object exists, so creating another must be skipped.
			if (Handle != IntPtr.Zero)
				return;

			// A single slot holds the source Flowable, matching "(Lio/reactivex/Flowable;)V".
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (source);
			// For a runtime type other than FlowableCount, the Java instance is created from that
			// type and the signature string.
			if (GetType () != typeof (FlowableCount)) {
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "(Lio/reactivex/Flowable;)V", __args),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "(Lio/reactivex/Flowable;)V", __args);
				return;
			}

			// "<init>" is the JNI name for constructors, and the ID is resolved once for this
			// signature.
			if (id_ctor_Lio_reactivex_Flowable_ == IntPtr.Zero)
				id_ctor_Lio_reactivex_Flowable_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Lio/reactivex/Flowable;)V");
			// Allocation binds the handle first; FinishCreateInstance then runs the Java
			// constructor on it, so the two calls must stay in this order.
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor_Lio_reactivex_Flowable_, __args),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lio_reactivex_Flowable_, __args);
		}

		static IntPtr id_subscribeActual_Lorg_reactivestreams_Subscriber_;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableCount']/method[@name='subscribeActual' and count(parameter)=1 and parameter[1][@type='org.reactivestreams.Subscriber']]"
		[Register ("subscribeActual", "(Lorg/reactivestreams/Subscriber;)V", "")]
		public override unsafe void SubscribeActual (global::Org.Reactivestreams.ISubscriber s)
		{
			// The subscribeActual ID is resolved against FlowableCount's own class reference.
			if (id_subscribeActual_Lorg_reactivestreams_Subscriber_ == IntPtr.Zero)
				id_subscribeActual_Lorg_reactivestreams_Subscriber_ = JNIEnv.GetMethodID (class_ref, "subscribeActual", "(Lorg/reactivestreams/Subscriber;)V");

			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (s);

				// The subscriber goes to Java unchanged; all the operator's logic runs there.
				JNIEnv.CallVoidMethod (Handle, id_subscribeActual_Lorg_reactivestreams_Subscriber_, __args);
		}
		
		// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableCount.CountSubscriber']"
		[global::Android.Runtime.Register ("io/reactivex/internal/operators/flowable/FlowableCount$CountSubscriber", DoNotGenerateAcw=true)]
		public sealed partial class CountSubscriber : global::IO.Reactivex.Internal.Subscriptions.DeferredScalarSubscription, global::IO.Reactivex.IFlowableSubscriber {

			/// <summary>
			/// A separate handle for the nested class, whose JNI name joins it to the outer class
			/// with '$'.
			/// </summary>
			internal static IntPtr java_class_handle;

			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableCount$CountSubscriber", ref java_class_handle);
				}
			}

			/// <summary>
			/// Reports CountSubscriber's own Java class so calls dispatch against it.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (CountSubscriber); }
			}

			/// <summary>
			/// No public constructor exists, so instances only wrap Java-created subscribers.
			/// </summary>
			internal CountSubscriber (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// onComplete takes no arguments, so only its method ID is cached.
			/// </summary>
			static IntPtr id_onComplete;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableCount.CountSubscriber']/method[@name='onComplete' and count(parameter)=0]"
			[Register ("onComplete", "()V", "")]
			public void OnComplete ()
			{
				if (id_onComplete == IntPtr.Zero)
					id_onComplete = JNIEnv.GetMethodID (class_ref, "onComplete", "()V");

					JNIEnv.CallVoidMethod (Handle, id_onComplete);
			}

			static IntPtr id_onError_Ljava_lang_Throwable_;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableCount.CountSubscriber']/method[@name='onError' and count(parameter)=1 and parameter[1][@type='java.lang.Throwable']]"
			[Register ("onError", "(Ljava/lang/Throwable;)V", "")]
			public unsafe void OnError (global::Java.Lang.Throwable t)
			{
				// The method ID is resolved with a Throwable parameter, as the Register attribute
				// declares.
				if (id_onError_Ljava_lang_Throwable_ == IntPtr.Zero)
					id_onError_Ljava_lang_Throwable_ = JNIEnv.GetMethodID (class_ref, "onError", "(Ljava/lang/Throwable;)V");

				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (t);
				JNIEnv.CallVoidMethod (Handle, id_onError_Ljava_lang_Throwable_, __args);
			}

			/// <summary>
			/// T is erased to java.lang.Object in the JNI signature, so onNext takes Object.
			/// </summary>
			static IntPtr id_onNext_Ljava_lang_Object_;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableCount.CountSubscriber']/method[@name='onNext' and count(parameter)=1 and parameter[1][@type='T']]"
			[Register ("onNext", "(Ljava/lang/Object;)V", "")]
			public unsafe void OnNext (global::Java.Lang.Object t)
			{
				if (id_onNext_Ljava_lang_Object_ == IntPtr.Zero)
					id_onNext_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "onNext", "(Ljava/lang/Object;)V");

				// The item is put into the JValue directly, without the separate local handle and
				// finally block that ConcatMapEagerDelayErrorSubscriber's OnNext uses.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (t);
				JNIEnv.CallVoidMethod (Handle, id_onNext_Ljava_lang_Object_, __args);
			}

			/// <summary>
			/// onSubscribe receives the upstream Subscription; its ID is cached after the first
			/// call.
			/// </summary>
			static IntPtr id_onSubscribe_Lorg_reactivestreams_Subscription_;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableCount.CountSubscriber']/method[@name='onSubscribe' and count(parameter)=1 and parameter[1][@type='org.reactivestreams.Subscription']]"
			[Register ("onSubscribe", "(Lorg/reactivestreams/Subscription;)V", "")]
			public unsafe void OnSubscribe (global::Org.Reactivestreams.ISubscription s)
			{
				if (id_onSubscribe_Lorg_reactivestreams_Subscription_ == IntPtr.Zero)
					id_onSubscribe_Lorg_reactivestreams_Subscription_ = JNIEnv.GetMethodID (class_ref, "onSubscribe", "(Lorg/reactivestreams/Subscription;)V");

				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (s);
				// Passes the subscription on to the Java subscriber, which keeps it.
				JNIEnv.CallVoidMethod (Handle, id_onSubscribe_Lorg_reactivestreams_Subscription_, __args);
			}

		}
	}
}
