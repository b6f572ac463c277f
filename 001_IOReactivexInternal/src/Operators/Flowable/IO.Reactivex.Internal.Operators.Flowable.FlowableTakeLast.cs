/*
 * Wraps a Java takeLast operator on a Flowable and its TakeLastSubscriber for .NET, and each
 * member forwards its call through JNI to the matching Java method. The public constructor sends
 * the source and an int count to the Java constructor and binds the new object to this wrapper.
 * SubscribeActual then gives that object a downstream subscriber. Class references and method IDs
 * are resolved on first use and kept in static fields. TakeLastSubscriber is a Java ArrayDeque
 * that is also a subscriber and a subscription, and it can only wrap Java objects that already
 * exist.
 */
using System;
using Android.Runtime;

namespace IO.Reactivex.Internal.Operators.Flowable
{
	// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTakeLast']"
	[Register ("io/reactivex/internal/operators/flowable/FlowableTakeLast", DoNotGenerateAcw=true)]
	[global::Java.Interop.JavaTypeParameters (new string [] {"T", })]
	public sealed class FlowableTakeLast : global::IO.Reactivex.Internal.Operators.Flowable.AbstractFlowableWithUpstream {
		// Holds the cached JNI class reference. FindClass fills it through the ref argument on
		// first access and returns the stored value after that.
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableTakeLast", ref java_class_handle);
			}
		}

		// ThresholdClass and ThresholdType report the Java class and the managed type this wrapper
		// belongs to, which lets the runtime tell it apart from a managed subclass.
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (FlowableTakeLast); }
		}

		// Adopts a Java object that already exists. transfer says whether the JNI reference now
		// belongs to this wrapper.
		internal FlowableTakeLast (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Holds the ID of the Java constructor that takes a Flowable and an int. It is resolved
		// once and reused for every instance created directly.
		static IntPtr id_ctor_Lio_reactivex_Flowable_I;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTakeLast']/constructor[@name='FlowableTakeLast' and count(parameter)=2 and parameter[1][@type='io.reactivex.Flowable&lt;T&gt;'] and parameter[2][@type='int']]"
		[Register (".ctor", "(Lio/reactivex/Flowable;I)V", "")]
		public unsafe FlowableTakeLast (global::IO.Reactivex.Flowable source, int count) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// If a handle is already present, the runtime is binding this wrapper to an existing
			// Java object, so nothing new is constructed.
			if (Handle != IntPtr.Zero)
				return;

			// Here count is I, a 32-bit Java int, unlike the long limit of FlowableTake. Any C#
			// int, for example 3, maps directly with no range change.
			const string __id = "(Lio/reactivex/Flowable;I)V";
			// The source and the count are stored in signature order in a stack array that is
			// needed only for this constructor.
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (source);
			__args [1] = new JValue (count);
			if (((object) this).GetType () != typeof (FlowableTakeLast)) {
				SetHandle (
						JNIEnv.StartCreateInstance (((object) this).GetType (), __id, __args),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, __id, __args);
				return;
			}

			// Resolves the constructor ID on the first call, then allocates the Java object and
			// runs its constructor as two separate steps.
			if (id_ctor_Lio_reactivex_Flowable_I == IntPtr.Zero)
				id_ctor_Lio_reactivex_Flowable_I = JNIEnv.GetMethodID (class_ref, "<init>", "(Lio/reactivex/Flowable;I)V");
			// Ownership of the new local reference passes to this wrapper through
			// TransferLocalRef.
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor_Lio_reactivex_Flowable_I, __args),
					JniHandleOwnership.TransferLocalRef);
			// Constructs the object now stored in Handle, so SetHandle must run before this line.
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lio_reactivex_Flowable_I, __args);
		}

		// Holds the cached ID for subscribeActual. SubscribeActual passes the subscriber s as the
		// single argument to the Java method on this instance.
		static IntPtr id_subscribeActual_Lorg_reactivestreams_Subscriber_;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTakeLast']/method[@name='subscribeActual' and count(parameter)=1 and parameter[1][@type='org.reactivestreams.Subscriber&lt;? super T&gt;']]"
		[Register ("subscribeActual", "(Lorg/reactivestreams/Subscriber;)V", "")]
		public override unsafe void SubscribeActual (global::Org.Reactivestreams.ISubscriber s)
		{
			if (id_subscribeActual_Lorg_reactivestreams_Subscriber_ == IntPtr.Zero)
				id_subscribeActual_Lorg_reactivestreams_Subscriber_ = JNIEnv.GetMethodID (class_ref, "subscribeActual", "(Lorg/reactivestreams/Subscriber;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (s);
			JNIEnv.CallVoidMethod  (Handle, id_subscribeActual_Lorg_reactivestreams_Subscriber_, __args);
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTakeLast.TakeLastSubscriber']"
		[Register ("io/reactivex/internal/operators/flowable/FlowableTakeLast$TakeLastSubscriber", DoNotGenerateAcw=true)]
		[global::Java.Interop.JavaTypeParameters (new string [] {"T", })]
		public sealed class TakeLastSubscriber : global::Java.Util.ArrayDeque, global::IO.Reactivex.IFlowableSubscriber, global::Org.Reactivestreams.ISubscriber, global::Org.Reactivestreams.ISubscription {
			// TakeLastSubscriber wraps a Java ArrayDeque that is also a subscriber and a
			// subscription, so it exposes the On signals and also Request and Cancel. Its only
			// constructor takes a handle, so instances come from existing Java objects.
			internal static IntPtr java_class_handle;
			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableTakeLast$TakeLastSubscriber", ref java_class_handle);
				}
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (TakeLastSubscriber); }
			}

			internal TakeLastSubscriber (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			// Cancel and OnComplete each fetch their ID once and then make an argument-less void
			// call on Handle.
			static IntPtr id_cancel;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTakeLast.TakeLastSubscriber']/method[@name='cancel' and count(parameter)=0]"
			[Register ("cancel", "()V", "")]
			public void Cancel ()
			{
				if (id_cancel == IntPtr.Zero)
					id_cancel = JNIEnv.GetMethodID (class_ref, "cancel", "()V");
				JNIEnv.CallVoidMethod  (Handle, id_cancel);
			}

			static IntPtr id_onComplete;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTakeLast.TakeLastSubscriber']/method[@name='onComplete' and count(parameter)=0]"
			[Register ("onComplete", "()V", "")]
			public void OnComplete ()
			{
				if (id_onComplete == IntPtr.Zero)
					id_onComplete = JNIEnv.GetMethodID (class_ref, "onComplete", "()V");
				JNIEnv.CallVoidMethod  (Handle, id_onComplete);
			}

			// The Throwable is placed directly in the single argument slot and passed to the Java
			// onError.
			static IntPtr id_onError_Ljava_lang_Throwable_;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTakeLast.TakeLastSubscriber']/method[@name='onError' and count(parameter)=1 and parameter[1][@type='java.lang.Throwable']]"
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
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTakeLast.TakeLastSubscriber']/method[@name='onNext' and count(parameter)=1 and parameter[1][@type='T']]"
			[Register ("onNext", "(Ljava/lang/Object;)V", "")]
			public unsafe void OnNext (global::Java.Lang.Object t)
			{
				if (id_onNext_Ljava_lang_Object_ == IntPtr.Zero)
					id_onNext_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "onNext", "(Ljava/lang/Object;)V");
				// The item becomes a local JNI reference so it can be passed, and the finally
				// block frees it whether or not the Java call throws.
				IntPtr native_t = JNIEnv.ToLocalJniHandle (t);
				try {
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (native_t);
					JNIEnv.CallVoidMethod  (Handle, id_onNext_Ljava_lang_Object_, __args);
				} finally {
					// Without this delete, every forwarded item would leave a local reference
					// alive until control returns to Java.
					JNIEnv.DeleteLocalRef (native_t);
				}
			}

			static IntPtr id_onSubscribe_Lorg_reactivestreams_Subscription_;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTakeLast.TakeLastSubscriber']/method[@name='onSubscribe' and count(parameter)=1 and parameter[1][@type='org.reactivestreams.Subscription']]"
			[Register ("onSubscribe", "(Lorg/reactivestreams/Subscription;)V", "")]
			public unsafe void OnSubscribe (global::Org.Reactivestreams.ISubscription s)
			{
				if (id_onSubscribe_Lorg_reactivestreams_Subscription_ == IntPtr.Zero)
					id_onSubscribe_Lorg_reactivestreams_Subscription_ = JNIEnv.GetMethodID (class_ref, "onSubscribe", "(Lorg/reactivestreams/Subscription;)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (s);
				JNIEnv.CallVoidMethod  (Handle, id_onSubscribe_Lorg_reactivestreams_Subscription_, __args);
			}

			// Holds the cached ID for request. The demand n is passed as a Java long (J), so
			// values up to long.MaxValue arrive unchanged.
			static IntPtr id_request_J;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTakeLast.TakeLastSubscriber']/method[@name='request' and count(parameter)=1 and parameter[1][@type='long']]"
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
