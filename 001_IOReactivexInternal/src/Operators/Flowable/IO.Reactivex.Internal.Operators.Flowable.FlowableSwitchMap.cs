/*
 * Gives .NET code a wrapper around a Java switch-map operator on a Flowable and around its two
 * inner subscriber classes, and every member forwards its call to the Java object through JNI.
 * Each class caches its JNI class reference and its method IDs in static fields, so the first call
 * of a member looks the ID up and later calls reuse it. The public constructor builds the Java
 * object from a source, a mapper, a buffer size and a boolean flag, and binds the new handle to
 * this wrapper. SubscribeActual then passes a downstream subscriber to that Java object. The inner
 * classes have only handle constructors, so they only wrap Java objects that already exist.
 */
using System;
using Android.Runtime;

namespace IO.Reactivex.Internal.Operators.Flowable
{
	// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableSwitchMap']"
	[Register ("io/reactivex/internal/operators/flowable/FlowableSwitchMap", DoNotGenerateAcw=true)]
	[global::Java.Interop.JavaTypeParameters (new string [] {"T", "R", })]
	public sealed class FlowableSwitchMap : global::IO.Reactivex.Internal.Operators.Flowable.AbstractFlowableWithUpstream {
		// Holds the cached JNI class reference. It starts at zero, FindClass stores the looked-up
		// class into it through the ref argument, and later reads return the stored value.
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableSwitchMap", ref java_class_handle);
			}
		}

		// These two properties report the Java class and the managed type this wrapper stands for,
		// so the runtime can tell a plain wrapper from a managed subclass.
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (FlowableSwitchMap); }
		}

		// Wraps a Java object that already exists. javaReference is its JNI handle, and transfer
		// says whether this wrapper takes over that reference or leaves it with the caller.
		internal FlowableSwitchMap (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Holds the constructor method ID. It is looked up on the first direct creation and reused
		// by every later instance.
		static IntPtr id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Function_IZ;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableSwitchMap']/constructor[@name='FlowableSwitchMap' and count(parameter)=4 and parameter[1][@type='io.reactivex.Flowable&lt;T&gt;'] and parameter[2][@type='io.reactivex.functions.Function&lt;? super T, ? extends org.reactivestreams.Publisher&lt;? extends R&gt;&gt;'] and parameter[3][@type='int'] and parameter[4][@type='boolean']]"
		[Register (".ctor", "(Lio/reactivex/Flowable;Lio/reactivex/functions/Function;IZ)V", "")]
		public unsafe FlowableSwitchMap (global::IO.Reactivex.Flowable source, global::IO.Reactivex.Functions.IFunction mapper, int bufferSize, bool delayErrors) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle can already be set when the runtime is binding this wrapper to a Java
			// object it made itself. Returning here keeps that object instead of constructing a
			// second one.
			if (Handle != IntPtr.Zero)
				return;

			const string __id = "(Lio/reactivex/Flowable;Lio/reactivex/functions/Function;IZ)V";
			// The four arguments go into a stack array in the same order as the signature. The
			// array only has to live for this constructor, because the Java constructor has
			// finished by the time the method returns.
			JValue* __args = stackalloc JValue [4];
			__args [0] = new JValue (source);
			__args [1] = new JValue (mapper);
			__args [2] = new JValue (bufferSize);
			__args [3] = new JValue (delayErrors);
			if (((object) this).GetType () != typeof (FlowableSwitchMap)) {
				SetHandle (
						JNIEnv.StartCreateInstance (((object) this).GetType (), __id, __args),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, __id, __args);
				return;
			}

			// Looks up the constructor ID once, then creates the Java object in two steps:
			// StartCreateInstance allocates it and FinishCreateInstance runs the constructor.
			if (id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Function_IZ == IntPtr.Zero)
				id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Function_IZ = JNIEnv.GetMethodID (class_ref, "<init>", "(Lio/reactivex/Flowable;Lio/reactivex/functions/Function;IZ)V");
			// SetHandle receives the new local reference with TransferLocalRef, so from here on
			// this wrapper owns it and nothing else should delete it.
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Function_IZ, __args),
					JniHandleOwnership.TransferLocalRef);
			// Runs the Java constructor on the object that was just allocated, with the same
			// argument array. Handle has to be set first, because it names that object.
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Function_IZ, __args);
		}

		// Holds the cached ID of the Java subscribeActual. SubscribeActual fills it on first use
		// and then passes s as the only argument to that method on this instance. Nothing is
		// returned.
		static IntPtr id_subscribeActual_Lorg_reactivestreams_Subscriber_;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableSwitchMap']/method[@name='subscribeActual' and count(parameter)=1 and parameter[1][@type='org.reactivestreams.Subscriber&lt;? super R&gt;']]"
		[Register ("subscribeActual", "(Lorg/reactivestreams/Subscriber;)V", "")]
		public override unsafe void SubscribeActual (global::Org.Reactivestreams.ISubscriber s)
		{
			if (id_subscribeActual_Lorg_reactivestreams_Subscriber_ == IntPtr.Zero)
				id_subscribeActual_Lorg_reactivestreams_Subscriber_ = JNIEnv.GetMethodID (class_ref, "subscribeActual", "(Lorg/reactivestreams/Subscriber;)V");
			// The subscriber goes straight into a JValue. Unlike OnNext, no temporary local
			// reference is made, so there is nothing to free afterwards.
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (s);
			JNIEnv.CallVoidMethod  (Handle, id_subscribeActual_Lorg_reactivestreams_Subscriber_, __args);
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableSwitchMap.SwitchMapInnerSubscriber']"
		[Register ("io/reactivex/internal/operators/flowable/FlowableSwitchMap$SwitchMapInnerSubscriber", DoNotGenerateAcw=true)]
		[global::Java.Interop.JavaTypeParameters (new string [] {"T", "R", })]
		public sealed class SwitchMapInnerSubscriber : global::Java.Util.Concurrent.Atomic.AtomicReference, global::IO.Reactivex.IFlowableSubscriber, global::Org.Reactivestreams.ISubscriber {
			// SwitchMapInnerSubscriber wraps a Java object that is an AtomicReference and also a
			// Reactive Streams subscriber. Its only constructor takes a handle, so instances come
			// from existing Java objects, and each method below forwards unchanged to the Java
			// method of the same name.
			internal static IntPtr java_class_handle;
			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableSwitchMap$SwitchMapInnerSubscriber", ref java_class_handle);
				}
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (SwitchMapInnerSubscriber); }
			}

			internal SwitchMapInnerSubscriber (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			// Cancel and OnComplete take no arguments. Each looks up its ID on the first call and
			// then invokes the Java method on Handle.
			static IntPtr id_cancel;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableSwitchMap.SwitchMapInnerSubscriber']/method[@name='cancel' and count(parameter)=0]"
			[Register ("cancel", "()V", "")]
			public void Cancel ()
			{
				if (id_cancel == IntPtr.Zero)
					id_cancel = JNIEnv.GetMethodID (class_ref, "cancel", "()V");
				JNIEnv.CallVoidMethod  (Handle, id_cancel);
			}

			static IntPtr id_onComplete;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableSwitchMap.SwitchMapInnerSubscriber']/method[@name='onComplete' and count(parameter)=0]"
			[Register ("onComplete", "()V", "")]
			public void OnComplete ()
			{
				if (id_onComplete == IntPtr.Zero)
					id_onComplete = JNIEnv.GetMethodID (class_ref, "onComplete", "()V");
				JNIEnv.CallVoidMethod  (Handle, id_onComplete);
			}

			// The Throwable is passed as the single JValue argument without being converted first.
			static IntPtr id_onError_Ljava_lang_Throwable_;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableSwitchMap.SwitchMapInnerSubscriber']/method[@name='onError' and count(parameter)=1 and parameter[1][@type='java.lang.Throwable']]"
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
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableSwitchMap.SwitchMapInnerSubscriber']/method[@name='onNext' and count(parameter)=1 and parameter[1][@type='R']]"
			[Register ("onNext", "(Ljava/lang/Object;)V", "")]
			public unsafe void OnNext (global::Java.Lang.Object t)
			{
				if (id_onNext_Ljava_lang_Object_ == IntPtr.Zero)
					id_onNext_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "onNext", "(Ljava/lang/Object;)V");
				// t becomes a temporary local JNI reference so that it can be passed as the
				// argument. A null t is passed on as it is.
				IntPtr native_t = JNIEnv.ToLocalJniHandle (t);
				try {
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (native_t);
					JNIEnv.CallVoidMethod  (Handle, id_onNext_Ljava_lang_Object_, __args);
				} finally {
					// Deleting the reference in finally frees it even when the Java call fails.
					// Without this step, every OnNext would leave one more local reference alive
					// until control returns to Java.
					JNIEnv.DeleteLocalRef (native_t);
				}
			}

			// OnSubscribe hands over the subscription s as the only argument, following the same
			// cached-ID pattern as the other methods.
			static IntPtr id_onSubscribe_Lorg_reactivestreams_Subscription_;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableSwitchMap.SwitchMapInnerSubscriber']/method[@name='onSubscribe' and count(parameter)=1 and parameter[1][@type='org.reactivestreams.Subscription']]"
			[Register ("onSubscribe", "(Lorg/reactivestreams/Subscription;)V", "")]
			public unsafe void OnSubscribe (global::Org.Reactivestreams.ISubscription s)
			{
				if (id_onSubscribe_Lorg_reactivestreams_Subscription_ == IntPtr.Zero)
					id_onSubscribe_Lorg_reactivestreams_Subscription_ = JNIEnv.GetMethodID (class_ref, "onSubscribe", "(Lorg/reactivestreams/Subscription;)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (s);
				JNIEnv.CallVoidMethod  (Handle, id_onSubscribe_Lorg_reactivestreams_Subscription_, __args);
			}

		}

		// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableSwitchMap.SwitchMapSubscriber']"
		[Register ("io/reactivex/internal/operators/flowable/FlowableSwitchMap$SwitchMapSubscriber", DoNotGenerateAcw=true)]
		[global::Java.Interop.JavaTypeParameters (new string [] {"T", "R", })]
		public sealed class SwitchMapSubscriber : global::Java.Util.Concurrent.Atomic.AtomicInteger, global::IO.Reactivex.IFlowableSubscriber, global::Org.Reactivestreams.ISubscriber, global::Org.Reactivestreams.ISubscription {
			// SwitchMapSubscriber wraps a Java AtomicInteger that is both subscriber and
			// subscription. Managed code can therefore send it the On signals and also call
			// Request and Cancel on it. Like the inner subscriber, it is only reached through an
			// existing handle.
			internal static IntPtr java_class_handle;
			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableSwitchMap$SwitchMapSubscriber", ref java_class_handle);
				}
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (SwitchMapSubscriber); }
			}

			internal SwitchMapSubscriber (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			static IntPtr id_cancel;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableSwitchMap.SwitchMapSubscriber']/method[@name='cancel' and count(parameter)=0]"
			[Register ("cancel", "()V", "")]
			public void Cancel ()
			{
				if (id_cancel == IntPtr.Zero)
					id_cancel = JNIEnv.GetMethodID (class_ref, "cancel", "()V");
				JNIEnv.CallVoidMethod  (Handle, id_cancel);
			}

			static IntPtr id_onComplete;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableSwitchMap.SwitchMapSubscriber']/method[@name='onComplete' and count(parameter)=0]"
			[Register ("onComplete", "()V", "")]
			public void OnComplete ()
			{
				if (id_onComplete == IntPtr.Zero)
					id_onComplete = JNIEnv.GetMethodID (class_ref, "onComplete", "()V");
				JNIEnv.CallVoidMethod  (Handle, id_onComplete);
			}

			static IntPtr id_onError_Ljava_lang_Throwable_;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableSwitchMap.SwitchMapSubscriber']/method[@name='onError' and count(parameter)=1 and parameter[1][@type='java.lang.Throwable']]"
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
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableSwitchMap.SwitchMapSubscriber']/method[@name='onNext' and count(parameter)=1 and parameter[1][@type='T']]"
			[Register ("onNext", "(Ljava/lang/Object;)V", "")]
			public unsafe void OnNext (global::Java.Lang.Object t)
			{
				if (id_onNext_Ljava_lang_Object_ == IntPtr.Zero)
					id_onNext_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "onNext", "(Ljava/lang/Object;)V");
				// Creates a temporary local reference for the item, which the finally block below
				// releases on both the normal path and the failing path.
				IntPtr native_t = JNIEnv.ToLocalJniHandle (t);
				try {
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (native_t);
					JNIEnv.CallVoidMethod  (Handle, id_onNext_Ljava_lang_Object_, __args);
				} finally {
					JNIEnv.DeleteLocalRef (native_t);
				}
			}

			static IntPtr id_onSubscribe_Lorg_reactivestreams_Subscription_;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableSwitchMap.SwitchMapSubscriber']/method[@name='onSubscribe' and count(parameter)=1 and parameter[1][@type='org.reactivestreams.Subscription']]"
			[Register ("onSubscribe", "(Lorg/reactivestreams/Subscription;)V", "")]
			public unsafe void OnSubscribe (global::Org.Reactivestreams.ISubscription s)
			{
				if (id_onSubscribe_Lorg_reactivestreams_Subscription_ == IntPtr.Zero)
					id_onSubscribe_Lorg_reactivestreams_Subscription_ = JNIEnv.GetMethodID (class_ref, "onSubscribe", "(Lorg/reactivestreams/Subscription;)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (s);
				JNIEnv.CallVoidMethod  (Handle, id_onSubscribe_Lorg_reactivestreams_Subscription_, __args);
			}

			// Holds the cached ID for the Java request method, whose signature takes a single J
			// (Java long) argument.
			static IntPtr id_request_J;
			// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableSwitchMap.SwitchMapSubscriber']/method[@name='request' and count(parameter)=1 and parameter[1][@type='long']]"
			[Register ("request", "(J)V", "")]
			public unsafe void Request (long n)
			{
				if (id_request_J == IntPtr.Zero)
					id_request_J = JNIEnv.GetMethodID (class_ref, "request", "(J)V");
				JValue* __args = stackalloc JValue [1];
				// n is passed as a 64-bit Java long, so no narrowing happens. For example,
				// long.MaxValue arrives on the Java side unchanged.
				__args [0] = new JValue (n);
				JNIEnv.CallVoidMethod  (Handle, id_request_J, __args);
			}

		}

	}
}
