/*
 * Exposes the Java classes registered as FlowableTakeLastOne and its nested TakeLastOneSubscriber
 * to managed code, and no member does its own work in C#: each one forwards through JNI to the
 * Java object held in Handle. Each type keeps its Java class reference in a static field. Each
 * method looks up its Java method ID once and stores it in a static field of its own, then packs
 * its arguments into a stack-allocated JValue array and invokes the Java method. The public
 * constructor creates the Java object and binds it to this instance, so the forwarding methods
 * need a bound handle before they are called.
 */
using System;
using Java.Interop;
using Android.Runtime;

namespace IO.Reactivex.Internal.Operators.Flowable {
	// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTakeLastOne']"
	[global::Android.Runtime.Register ("io/reactivex/internal/operators/flowable/FlowableTakeLastOne", DoNotGenerateAcw=true)]
	[global::Java.Interop.JavaTypeParameters (new string [] {"T"})]
	public sealed class FlowableTakeLastOne : global::IO.Reactivex.Internal.Operators.Flowable.AbstractFlowableWithUpstream {

		// FindClass fills this on the first read of class_ref and reuses it afterward; new hides
		// the base wrapper's field of the same name, so this type keeps its own Java class rather
		// than that of AbstractFlowableWithUpstream.
		internal static new IntPtr java_class_handle;
		internal static new IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableTakeLastOne", ref java_class_handle);
			}
		}

		// These overrides give the base binding code this wrapper's own Java class and managed
		// type in place of those of its base class.
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (FlowableTakeLastOne); }
		}

		// Wraps a Java object that already exists; transfer decides whether this instance takes
		// over the given reference or only copies it.
		internal FlowableTakeLastOne (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Stays zero until the first construction looks up "(Lio/reactivex/Flowable;)V", which is
		// one Flowable parameter and a void return.
		static IntPtr id_ctor_Lio_reactivex_Flowable_;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTakeLastOne']/constructor[@name='FlowableTakeLastOne' and count(parameter)=1 and parameter[1][@type='io.reactivex.Flowable']]"
		[Register (".ctor", "(Lio/reactivex/Flowable;)V", "")]
		public unsafe FlowableTakeLastOne (global::IO.Reactivex.Flowable source) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero handle means a Java object is already bound to this instance, so
			// construction stops here instead of creating a second one.
			if (Handle != IntPtr.Zero)
				return;

			// One JValue slot per Java parameter, in signature order; source goes in as its
			// existing handle, so no extra local reference is made that would need deleting.
			JValue *__args = stackalloc JValue [1];
			__args [0] = new JValue (source);
			if (GetType () != typeof (FlowableTakeLastOne)) {
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "(Lio/reactivex/Flowable;)V", __args),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "(Lio/reactivex/Flowable;)V", __args);
				return;
			}

			// The lookup runs only while the cached ID is zero, so later instances skip
			// GetMethodID.
			if (id_ctor_Lio_reactivex_Flowable_ == IntPtr.Zero)
				id_ctor_Lio_reactivex_Flowable_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Lio/reactivex/Flowable;)V");
			// StartCreateInstance only allocates the Java object; SetHandle binds it here and
			// takes ownership of the returned local reference; FinishCreateInstance then runs the
			// Java constructor, so this instance is already bound if that constructor calls back
			// into managed code.
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor_Lio_reactivex_Flowable_, __args),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lio_reactivex_Flowable_, __args);
		}

		// Cached ID for subscribeActual; CallVoidMethod dispatches virtually, so the override in
		// the object's actual Java class is the one that runs.
		static IntPtr id_subscribeActual_Lorg_reactivestreams_Subscriber_;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTakeLastOne']/method[@name='subscribeActual' and count(parameter)=1 and parameter[1][@type='org.reactivestreams.Subscriber&lt;? super T&gt;']]"
		[Register ("subscribeActual", "(Lorg/reactivestreams/Subscriber;)V", "")]
		public override unsafe void SubscribeActual (global::Org.Reactivestreams.ISubscriber s)
		{
			if (id_subscribeActual_Lorg_reactivestreams_Subscriber_ == IntPtr.Zero)
				id_subscribeActual_Lorg_reactivestreams_Subscriber_ = JNIEnv.GetMethodID (class_ref, "subscribeActual", "(Lorg/reactivestreams/Subscriber;)V");

			JValue *__args = stackalloc JValue [1];
			// The subscriber reaches Java as its own handle; the Java method receives the same
			// object reference.
			__args [0] = new JValue (s);
			JNIEnv.CallVoidMethod  (Handle, id_subscribeActual_Lorg_reactivestreams_Subscriber_, __args);
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTakeLastOne.TakeLastOneSubscriber']"
		[global::Android.Runtime.Register ("io/reactivex/internal/operators/flowable/FlowableTakeLastOne$TakeLastOneSubscriber", DoNotGenerateAcw=true)]
		[global::Java.Interop.JavaTypeParameters (new string [] {"T"})]
		public sealed class TakeLastOneSubscriber : global::IO.Reactivex.Internal.Subscriptions.DeferredScalarSubscription, global::IO.Reactivex.IFlowableSubscriber {

			// The nested Java class is named with $ as JNI requires, and gets its own cached class
			// handle apart from the outer class.
			internal static new IntPtr java_class_handle;
			internal static new IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableTakeLastOne$TakeLastOneSubscriber", ref java_class_handle);
				}
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (TakeLastOneSubscriber); }
			}

			// Only this handle-taking constructor exists for the subscriber, so managed code
			// obtains one only by wrapping an instance the Java side already created.
			internal TakeLastOneSubscriber (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			// onComplete takes no parameters, so no JValue array is built and the argument-free
			// CallVoidMethod overload is used.
			static IntPtr id_onComplete;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTakeLastOne.TakeLastOneSubscriber']/method[@name='onComplete' and count(parameter)=0]"
			[Register ("onComplete", "()V", "")]
			public void OnComplete ()
			{
				if (id_onComplete == IntPtr.Zero)
					id_onComplete = JNIEnv.GetMethodID (class_ref, "onComplete", "()V");
					JNIEnv.CallVoidMethod  (Handle, id_onComplete);
			}

			static IntPtr id_onError_Ljava_lang_Throwable_;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTakeLastOne.TakeLastOneSubscriber']/method[@name='onError' and count(parameter)=1 and parameter[1][@type='java.lang.Throwable']]"
			[Register ("onError", "(Ljava/lang/Throwable;)V", "")]
			public unsafe void OnError (global::Java.Lang.Throwable t)
			{
				if (id_onError_Ljava_lang_Throwable_ == IntPtr.Zero)
					id_onError_Ljava_lang_Throwable_ = JNIEnv.GetMethodID (class_ref, "onError", "(Ljava/lang/Throwable;)V");

				// The Throwable is passed by its existing handle, like the other object arguments.
				JValue *__args = stackalloc JValue [1];
				__args [0] = new JValue (t);
				JNIEnv.CallVoidMethod  (Handle, id_onError_Ljava_lang_Throwable_, __args);
			}

			static IntPtr id_onNext_Ljava_lang_Object_;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTakeLastOne.TakeLastOneSubscriber']/method[@name='onNext' and count(parameter)=1 and parameter[1][@type='T']]"
			[Register ("onNext", "(Ljava/lang/Object;)V", "")]
			public unsafe void OnNext (global::Java.Lang.Object t)
			{
				if (id_onNext_Ljava_lang_Object_ == IntPtr.Zero)
					id_onNext_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "onNext", "(Ljava/lang/Object;)V");
				// Unlike the other callbacks, the item is converted with ToLocalJniHandle into a
				// new local reference. The finally block deletes it even when the Java call
				// throws, so a long stream of onNext calls does not pile up local references.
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
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTakeLastOne.TakeLastOneSubscriber']/method[@name='onSubscribe' and count(parameter)=1 and parameter[1][@type='org.reactivestreams.Subscription']]"
			[Register ("onSubscribe", "(Lorg/reactivestreams/Subscription;)V", "")]
			public unsafe void OnSubscribe (global::Org.Reactivestreams.ISubscription s)
			{
				// The subscription is handed over by its own handle, and the lookup is cached like
				// the other method IDs.
				if (id_onSubscribe_Lorg_reactivestreams_Subscription_ == IntPtr.Zero)
					id_onSubscribe_Lorg_reactivestreams_Subscription_ = JNIEnv.GetMethodID (class_ref, "onSubscribe", "(Lorg/reactivestreams/Subscription;)V");

				JValue *__args = stackalloc JValue [1];
				__args [0] = new JValue (s);
				JNIEnv.CallVoidMethod  (Handle, id_onSubscribe_Lorg_reactivestreams_Subscription_, __args);
			}

		}

	}
}
