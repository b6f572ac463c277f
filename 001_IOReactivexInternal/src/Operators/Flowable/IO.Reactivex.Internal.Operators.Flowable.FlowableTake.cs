/*
 * Wraps a Java take operator on a Flowable and its TakeSubscriber for .NET, and each member
 * forwards its call to the Java object through JNI. The public constructor passes the source and a
 * long limit to the Java constructor and binds the result to this wrapper. SubscribeActual then
 * hands a downstream subscriber to that object. Class references and method IDs are looked up once
 * and cached in static fields. TakeSubscriber is an AtomicBoolean that is also a subscriber and a
 * subscription; it has only a handle constructor, so it only wraps Java objects that already
 * exist.
 */
using System;
using Android.Runtime;

namespace IO.Reactivex.Internal.Operators.Flowable
{
	// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTake']"
	[Register ("io/reactivex/internal/operators/flowable/FlowableTake", DoNotGenerateAcw=true)]
	[global::Java.Interop.JavaTypeParameters (new string [] {"T", })]
	public sealed class FlowableTake : global::IO.Reactivex.Internal.Operators.Flowable.AbstractFlowableWithUpstream {
		// Holds the cached JNI class reference. The first FindClass call writes it through the ref
		// argument, and every later read returns the stored value.
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableTake", ref java_class_handle);
			}
		}

		// Together with ThresholdType, tells the runtime which Java class and managed type this
		// wrapper represents.
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (FlowableTake); }
		}

		// Wraps a Java object that already exists. transfer decides whether this wrapper takes
		// ownership of javaReference.
		internal FlowableTake (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Holds the ID of the Java constructor that takes a Flowable and a long. It is set on the
		// first direct creation and shared by every later instance.
		static IntPtr id_ctor_Lio_reactivex_Flowable_J;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTake']/constructor[@name='FlowableTake' and count(parameter)=2 and parameter[1][@type='io.reactivex.Flowable&lt;T&gt;'] and parameter[2][@type='long']]"
		[Register (".ctor", "(Lio/reactivex/Flowable;J)V", "")]
		public unsafe FlowableTake (global::IO.Reactivex.Flowable source, long limit) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// If the runtime has already attached a Java object to this wrapper, construction
			// stops here, so a second Java object is not created.
			if (Handle != IntPtr.Zero)
				return;

			// In the signature, J marks the limit as a 64-bit Java long. A C# long therefore
			// passes through without conversion; for example, a limit of 5 arrives as 5L.
			const string __id = "(Lio/reactivex/Flowable;J)V";
			// Two arguments are placed in signature order in a stack array that is only needed
			// during the constructor call.
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (source);
			__args [1] = new JValue (limit);
			if (((object) this).GetType () != typeof (FlowableTake)) {
				SetHandle (
						JNIEnv.StartCreateInstance (((object) this).GetType (), __id, __args),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, __id, __args);
				return;
			}

			// The constructor ID is fetched once. The object is then allocated, bound to this
			// wrapper, and only after that constructed.
			if (id_ctor_Lio_reactivex_Flowable_J == IntPtr.Zero)
				id_ctor_Lio_reactivex_Flowable_J = JNIEnv.GetMethodID (class_ref, "<init>", "(Lio/reactivex/Flowable;J)V");
			// With TransferLocalRef, this wrapper takes over the local reference returned by the
			// allocation.
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor_Lio_reactivex_Flowable_J, __args),
					JniHandleOwnership.TransferLocalRef);
			// The constructor runs on the allocated object named by Handle, which is why SetHandle
			// has to come first.
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lio_reactivex_Flowable_J, __args);
		}

		// Holds the cached ID for subscribeActual. SubscribeActual looks it up on first use and
		// then passes s as the only argument to the Java method on this instance.
		static IntPtr id_subscribeActual_Lorg_reactivestreams_Subscriber_;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTake']/method[@name='subscribeActual' and count(parameter)=1 and parameter[1][@type='org.reactivestreams.Subscriber&lt;? super T&gt;']]"
		[Register ("subscribeActual", "(Lorg/reactivestreams/Subscriber;)V", "")]
		public override unsafe void SubscribeActual (global::Org.Reactivestreams.ISubscriber s)
		{
			if (id_subscribeActual_Lorg_reactivestreams_Subscriber_ == IntPtr.Zero)
				id_subscribeActual_Lorg_reactivestreams_Subscriber_ = JNIEnv.GetMethodID (class_ref, "subscribeActual", "(Lorg/reactivestreams/Subscriber;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (s);
			JNIEnv.CallVoidMethod  (Handle, id_subscribeActual_Lorg_reactivestreams_Subscriber_, __args);
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTake.TakeSubscriber']"
		[Register ("io/reactivex/internal/operators/flowable/FlowableTake$TakeSubscriber", DoNotGenerateAcw=true)]
		[global::Java.Interop.JavaTypeParameters (new string [] {"T", })]
		public sealed class TakeSubscriber : global::Java.Util.Concurrent.Atomic.AtomicBoolean, global::IO.Reactivex.IFlowableSubscriber, global::Org.Reactivestreams.ISubscriber, global::Org.Reactivestreams.ISubscription {
			// TakeSubscriber wraps a Java AtomicBoolean that is also a subscriber and a
			// subscription, so it offers the On signals together with Request and Cancel. It has
			// no public constructor and only wraps existing Java objects.
			internal static IntPtr java_class_handle;
			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableTake$TakeSubscriber", ref java_class_handle);
				}
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (TakeSubscriber); }
			}

			internal TakeSubscriber (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			// Each method below resolves its own method ID lazily and then calls the Java method
			// of the same name on Handle.
			static IntPtr id_cancel;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTake.TakeSubscriber']/method[@name='cancel' and count(parameter)=0]"
			[Register ("cancel", "()V", "")]
			public void Cancel ()
			{
				if (id_cancel == IntPtr.Zero)
					id_cancel = JNIEnv.GetMethodID (class_ref, "cancel", "()V");
				JNIEnv.CallVoidMethod  (Handle, id_cancel);
			}

			static IntPtr id_onComplete;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTake.TakeSubscriber']/method[@name='onComplete' and count(parameter)=0]"
			[Register ("onComplete", "()V", "")]
			public void OnComplete ()
			{
				if (id_onComplete == IntPtr.Zero)
					id_onComplete = JNIEnv.GetMethodID (class_ref, "onComplete", "()V");
				JNIEnv.CallVoidMethod  (Handle, id_onComplete);
			}

			// OnError puts the Throwable directly into the argument array, with no temporary
			// reference to release.
			static IntPtr id_onError_Ljava_lang_Throwable_;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTake.TakeSubscriber']/method[@name='onError' and count(parameter)=1 and parameter[1][@type='java.lang.Throwable']]"
			[Register ("onError", "(Ljava/lang/Throwable;)V", "")]
			public unsafe void OnError (global::Java.Lang.Throwable t)
			{
				if (id_onError_Ljava_lang_Throwable_ == IntPtr.Zero)
					id_onError_Ljava_lang_Throwable_ = JNIEnv.GetMethodID (class_ref, "onError", "(Ljava/lang/Throwable;)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (t);
				JNIEnv.CallVoidMethod  (Handle, id_onError_Ljava_lang_Throwable_, __args);
			}

			static IntPtr id_onNext_Ljava_lang_Object_;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTake.TakeSubscriber']/method[@name='onNext' and count(parameter)=1 and parameter[1][@type='T']]"
			[Register ("onNext", "(Ljava/lang/Object;)V", "")]
			public unsafe void OnNext (global::Java.Lang.Object t)
			{
				if (id_onNext_Ljava_lang_Object_ == IntPtr.Zero)
					id_onNext_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "onNext", "(Ljava/lang/Object;)V");
				// Converts the item into a local JNI reference for the duration of the call.
				IntPtr native_t = JNIEnv.ToLocalJniHandle (t);
				try {
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (native_t);
					JNIEnv.CallVoidMethod  (Handle, id_onNext_Ljava_lang_Object_, __args);
				} finally {
					// Releasing the reference in finally keeps local references from building up
					// across many OnNext calls, and it does so even when the call fails.
					JNIEnv.DeleteLocalRef (native_t);
				}
			}

			static IntPtr id_onSubscribe_Lorg_reactivestreams_Subscription_;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTake.TakeSubscriber']/method[@name='onSubscribe' and count(parameter)=1 and parameter[1][@type='org.reactivestreams.Subscription']]"
			[Register ("onSubscribe", "(Lorg/reactivestreams/Subscription;)V", "")]
			public unsafe void OnSubscribe (global::Org.Reactivestreams.ISubscription s)
			{
				if (id_onSubscribe_Lorg_reactivestreams_Subscription_ == IntPtr.Zero)
					id_onSubscribe_Lorg_reactivestreams_Subscription_ = JNIEnv.GetMethodID (class_ref, "onSubscribe", "(Lorg/reactivestreams/Subscription;)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (s);
				JNIEnv.CallVoidMethod  (Handle, id_onSubscribe_Lorg_reactivestreams_Subscription_, __args);
			}

			// Holds the cached ID for request. Request passes n as a Java long, so the full 64-bit
			// range reaches Java as it is.
			static IntPtr id_request_J;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTake.TakeSubscriber']/method[@name='request' and count(parameter)=1 and parameter[1][@type='long']]"
			[Register ("request", "(J)V", "")]
			public unsafe void Request (long n)
			{
				if (id_request_J == IntPtr.Zero)
					id_request_J = JNIEnv.GetMethodID (class_ref, "request", "(J)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (n);
				JNIEnv.CallVoidMethod  (Handle, id_request_J, __args);
			}

		}

	}
}
