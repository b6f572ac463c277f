/*
 * Exposes the Java concatMap operator and its nested helper types to C#. Each managed call is
 * forwarded across JNI to the matching Java method, and Java calls on abstract members are routed
 * back into managed overrides. Each wrapper finds its Java class once through FindClass and keeps
 * the handle. It looks up each method ID on first use and stores it in a static field. The
 * operator is built from a source, a mapper, a prefetch count and an error mode, and
 * SubscribeActual hands a subscriber to the Java implementation. The subscriber types share the
 * BaseConcatMapSubscriber contract, and invoker classes wrap Java objects whose managed type is
 * not known.
 */
using System;
using Android.Runtime;

namespace IO.Reactivex.Internal.Operators.Flowable
{
	/// <summary>
	/// The Register attribute binds this type to the named Java class, and DoNotGenerateAcw means
	/// no Java wrapper class is produced for it, because the Java class already exists. The Java
	/// type parameters T and R are recorded but erased here. Values therefore cross as
	/// Java.Lang.Object, and the mapper crosses as an untyped IFunction.
	/// </summary>
	[Register("io/reactivex/internal/operators/flowable/FlowableConcatMap", DoNotGenerateAcw = true)]
	[global::Java.Interop.JavaTypeParameters (new string [] {"T","R",})]
	public sealed class FlowableConcatMap : global::IO.Reactivex.Internal.Operators.Flowable.AbstractFlowableWithUpstream
	{
		// Cached Java class handle that FindClass fills in on first access to class_ref. The new
		// modifier hides the field inherited from the base wrapper, so this type resolves its own
		// Java class rather than the parent's.
		internal new static IntPtr java_class_handle;
		internal new static IntPtr class_ref {
			get {
				// FindClass with a ref argument looks the class up only while java_class_handle is
				// still zero; after that it returns the cached handle.
				return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableConcatMap", ref java_class_handle);
			}
		}

		// Together with ThresholdType, tells the Java.Lang.Object base which Java class and
		// managed type this wrapper is bound to.
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (FlowableConcatMap); }
		}

		// Wraps an already existing Java instance. The transfer value decides whether this wrapper
		// takes ownership of the given reference or leaves it with the caller.
		internal FlowableConcatMap (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Constructor method ID, resolved on the first direct construction and reused by every
		// later one.
		static IntPtr id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Function_ILio_reactivex_internal_util_ErrorMode_;
		[Register (".ctor", "(Lio/reactivex/Flowable;Lio/reactivex/functions/Function;ILio/reactivex/internal/util/ErrorMode;)V", "")]
		public unsafe FlowableConcatMap (global::IO.Reactivex.Flowable source, global::IO.Reactivex.Functions.IFunction mapper, int prefetch, global::IO.Reactivex.Internal.Util.ErrorMode errorMode) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero handle means the Java peer already exists, for instance when the runtime
			// activates this wrapper for an object created on the Java side. In that case no
			// second Java object is built.
			if (Handle != IntPtr.Zero)
				return;

			// The four constructor arguments are packed into a stack array of JValues in the Java
			// parameter order: source, mapper, prefetch as a Java int, then the error mode.
			JValue* __args = stackalloc JValue [4];
			__args [0] = new JValue (source);
			__args [1] = new JValue (mapper);
			__args [2] = new JValue (prefetch);
			__args [3] = new JValue (errorMode);
			if (GetType () != typeof (FlowableConcatMap)) {
				SetHandle (
						global::Android.Runtime.JNIEnv.StartCreateInstance (GetType (), "(Lio/reactivex/Flowable;Lio/reactivex/functions/Function;ILio/reactivex/internal/util/ErrorMode;)V", __args),
						JniHandleOwnership.TransferLocalRef);
				global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "(Lio/reactivex/Flowable;Lio/reactivex/functions/Function;ILio/reactivex/internal/util/ErrorMode;)V", __args);
				return;
			}

			// The <init> method ID is looked up once against class_ref; the zero check makes later
			// constructions reuse the cached value.
			if (id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Function_ILio_reactivex_internal_util_ErrorMode_ == IntPtr.Zero)
				id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Function_ILio_reactivex_internal_util_ErrorMode_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Lio/reactivex/Flowable;Lio/reactivex/functions/Function;ILio/reactivex/internal/util/ErrorMode;)V");
			// StartCreateInstance allocates the Java object, and SetHandle with TransferLocalRef
			// binds it to this wrapper by taking over the returned local reference. Only after
			// that does FinishCreateInstance run the Java constructor with the packed arguments.
			// Because of this order, a callback made during construction already finds this
			// managed instance.
			SetHandle (
					global::Android.Runtime.JNIEnv.StartCreateInstance (class_ref, id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Function_ILio_reactivex_internal_util_ErrorMode_, __args),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Function_ILio_reactivex_internal_util_ErrorMode_, __args);
		}

		// Method ID for the Java static subscribe helper, cached after the first GetStaticMethodID
		// lookup against FlowableConcatMap's class.
		static IntPtr id_subscribe_Lorg_reactivestreams_Subscriber_Lio_reactivex_functions_Function_ILio_reactivex_internal_util_ErrorMode_;
		[Register ("subscribe", "(Lorg/reactivestreams/Subscriber;Lio/reactivex/functions/Function;ILio/reactivex/internal/util/ErrorMode;)Lorg/reactivestreams/Subscriber;", "")]
		[global::Java.Interop.JavaTypeParameters (new string [] {"T","R",})]
		public static unsafe global::Org.Reactivestreams.ISubscriber Subscribe (global::Org.Reactivestreams.ISubscriber s, global::IO.Reactivex.Functions.IFunction mapper, int prefetch, global::IO.Reactivex.Internal.Util.ErrorMode errorMode)
		{
			// No instance handle is involved here. The call goes to the class itself, with the
			// subscriber, mapper, prefetch and error mode packed in Java order.
			if (id_subscribe_Lorg_reactivestreams_Subscriber_Lio_reactivex_functions_Function_ILio_reactivex_internal_util_ErrorMode_ == IntPtr.Zero)
				id_subscribe_Lorg_reactivestreams_Subscriber_Lio_reactivex_functions_Function_ILio_reactivex_internal_util_ErrorMode_ = JNIEnv.GetStaticMethodID (class_ref, "subscribe", "(Lorg/reactivestreams/Subscriber;Lio/reactivex/functions/Function;ILio/reactivex/internal/util/ErrorMode;)Lorg/reactivestreams/Subscriber;");
			JValue* __args = stackalloc JValue [4];
			__args [0] = new JValue (s);
			__args [1] = new JValue (mapper);
			__args [2] = new JValue (prefetch);
			__args [3] = new JValue (errorMode);
			 // The Java method returns a Subscriber as a local reference. GetObject with
			 // TransferLocalRef takes over that reference and gives back the managed wrapper typed
			 // as ISubscriber.
			 var __ret = global::Java.Lang.Object.GetObject<global::Org.Reactivestreams.ISubscriber>(JNIEnv.CallStaticObjectMethod  (class_ref, id_subscribe_Lorg_reactivestreams_Subscriber_Lio_reactivex_functions_Function_ILio_reactivex_internal_util_ErrorMode_, __args), JniHandleOwnership.TransferLocalRef);
			return __ret;
		}

		// Method ID for the instance method subscribeActual, resolved on FlowableConcatMap's class
		// and then cached.
		static IntPtr id_subscribeActual_Lorg_reactivestreams_Subscriber_;
		[Register ("subscribeActual", "(Lorg/reactivestreams/Subscriber;)V", "")]
		public override unsafe void SubscribeActual (global::Org.Reactivestreams.ISubscriber s)
		{
			if (id_subscribeActual_Lorg_reactivestreams_Subscriber_ == IntPtr.Zero)
				id_subscribeActual_Lorg_reactivestreams_Subscriber_ = JNIEnv.GetMethodID (class_ref, "subscribeActual", "(Lorg/reactivestreams/Subscriber;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (s);
			// CallVoidMethod dispatches virtually on the Java object, so the Java implementation
			// of subscribeActual decides what happens with the subscriber; none of that logic runs
			// in managed code.
			JNIEnv.CallVoidMethod  (Handle, id_subscribeActual_Lorg_reactivestreams_Subscriber_, __args);
		}
		/// <summary>
		/// <para>Base support class for the concatMap operator.</para>
		/// </summary>
		/// <remarks>
		/// <para>Base support class for the concatMap operator.</para>
		/// 
		/// </remarks>
		[global::Java.Interop.JavaTypeParameters (new string [] {"T","R",})]
		[Register ("io/reactivex/internal/operators/flowable/FlowableConcatMap$BaseConcatMapSubscriber", DoNotGenerateAcw=true)]
		public abstract class BaseConcatMapSubscriber : global::Java.Util.Concurrent.Atomic.AtomicInteger, global::IO.Reactivex.IFlowableSubscriber, global::Org.Reactivestreams.ISubscriber, global::Android.Runtime.IJavaObject, global::System.IDisposable, global::IO.Reactivex.Internal.Operators.Flowable.FlowableConcatMap.IConcatMapSupport, global::Org.Reactivestreams.ISubscription
		{
			// Class handle for the nested Java class. It hides the handle inherited from the
			// AtomicInteger wrapper, so member lookups target this class rather than
			// AtomicInteger.
			internal new static IntPtr java_class_handle;
			internal new static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableConcatMap$BaseConcatMapSubscriber", ref java_class_handle);
				}
			}

			// Returns the nested class handle, not AtomicInteger's, so the base machinery treats
			// this wrapper as bound to the subscriber class.
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (BaseConcatMapSubscriber); }
			}

			// Protected, because the type is abstract: managed code only gets instances through
			// the invoker or through the two sealed subclasses.
			protected BaseConcatMapSubscriber (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			// Delegate cache for the innerNext callback. It is built once and handed to the
			// runtime when the Java native method is bound to managed code.
			static Delegate cb_innerNext_Ljava_lang_Object_;
			#pragma warning disable 0169
			// Connector named in the Register attribute on InnerNext, which the runtime calls by
			// name. JNINativeWrapper.CreateDelegate wraps n_InnerNext so exceptions are handled at
			// the JNI boundary before control returns to Java.
			static Delegate GetInnerNext_Ljava_lang_Object_Handler ()
			{
				if (cb_innerNext_Ljava_lang_Object_ == null)
					cb_innerNext_Ljava_lang_Object_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_InnerNext_Ljava_lang_Object_);
				return cb_innerNext_Ljava_lang_Object_;
			}

			// Entry point for Java calls to innerNext. It fetches the managed wrappers for the
			// Java this and for the argument without taking ownership, since both references still
			// belong to the Java caller. It then dispatches to the managed override.
			static void n_InnerNext_Ljava_lang_Object_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				BaseConcatMapSubscriber __this = global::Java.Lang.Object.GetObject<BaseConcatMapSubscriber> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::Java.Lang.Object p0 = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.InnerNext (p0);
			}
			#pragma warning restore 0169

			// Same lazy caching as the innerNext delegate. The remaining callbacks differ only in
			// signature and in which member they call.
			static Delegate cb_onError_Ljava_lang_Throwable_;
			#pragma warning disable 0169
			static Delegate GetOnError_Ljava_lang_Throwable_Handler ()
			{
				if (cb_onError_Ljava_lang_Throwable_ == null)
					cb_onError_Ljava_lang_Throwable_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnError_Ljava_lang_Throwable_);
				return cb_onError_Ljava_lang_Throwable_;
			}

			// Converts the Java Throwable reference to its managed wrapper, leaving ownership with
			// Java, and forwards it to the OnError override.
			static void n_OnError_Ljava_lang_Throwable_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				BaseConcatMapSubscriber __this = global::Java.Lang.Object.GetObject<BaseConcatMapSubscriber> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::Java.Lang.Throwable p0 = global::Java.Lang.Object.GetObject<global::Java.Lang.Throwable> (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.OnError (p0);
			}
			#pragma warning restore 0169

			static Delegate cb_innerError_Ljava_lang_Throwable_;
			#pragma warning disable 0169
			static Delegate GetInnerError_Ljava_lang_Throwable_Handler ()
			{
				if (cb_innerError_Ljava_lang_Throwable_ == null)
					cb_innerError_Ljava_lang_Throwable_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_InnerError_Ljava_lang_Throwable_);
				return cb_innerError_Ljava_lang_Throwable_;
			}

			// Mirrors n_OnError but dispatches to InnerError, so a subclass can handle the two
			// error signals separately.
			static void n_InnerError_Ljava_lang_Throwable_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				BaseConcatMapSubscriber __this = global::Java.Lang.Object.GetObject<BaseConcatMapSubscriber> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::Java.Lang.Throwable p0 = global::Java.Lang.Object.GetObject<global::Java.Lang.Throwable> (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.InnerError (p0);
			}
			#pragma warning restore 0169

			static Delegate cb_cancel;
			#pragma warning disable 0169
			// cancel takes no argument, so its delegate carries only the JNI environment and the
			// Java this.
			static Delegate GetCancelHandler ()
			{
				if (cb_cancel == null)
					cb_cancel = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Cancel);
				return cb_cancel;
			}

			static void n_Cancel (IntPtr jnienv, IntPtr native__this)
			{
				BaseConcatMapSubscriber __this = global::Java.Lang.Object.GetObject<BaseConcatMapSubscriber> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.Cancel ();
			}
			#pragma warning restore 0169

			static Delegate cb_request_J;
			#pragma warning disable 0169
			static Delegate GetRequest_JHandler ()
			{
				if (cb_request_J == null)
					cb_request_J = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, long>) n_Request_J);
				return cb_request_J;
			}

			// The request amount arrives as a primitive Java long passed by value, so unlike the
			// object callbacks it needs no wrapper lookup or reference handling.
			static void n_Request_J (IntPtr jnienv, IntPtr native__this, long p0)
			{
				BaseConcatMapSubscriber __this = global::Java.Lang.Object.GetObject<BaseConcatMapSubscriber> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.Request (p0);
			}
			#pragma warning restore 0169

			static IntPtr id_innerComplete;
			// Registered without a connector, so this member cannot be overridden in managed code;
			// the call always goes straight to the Java implementation.
			[Register ("innerComplete", "()V", "")]
			public void InnerComplete ()
			{
				if (id_innerComplete == IntPtr.Zero)
					id_innerComplete = JNIEnv.GetMethodID (class_ref, "innerComplete", "()V");
				JNIEnv.CallVoidMethod  (Handle, id_innerComplete);
			}

			static IntPtr id_onComplete;
			// Also registered without a connector. Completion of the upstream is therefore handled
			// entirely by the Java onComplete.
			[Register ("onComplete", "()V", "")]
			public void OnComplete ()
			{
				if (id_onComplete == IntPtr.Zero)
					id_onComplete = JNIEnv.GetMethodID (class_ref, "onComplete", "()V");
				JNIEnv.CallVoidMethod  (Handle, id_onComplete);
			}

			static IntPtr id_onNext_Ljava_lang_Object_;
			[Register ("onNext", "(Ljava/lang/Object;)V", "")]
			public unsafe void OnNext (global::Java.Lang.Object t)
			{
				if (id_onNext_Ljava_lang_Object_ == IntPtr.Zero)
					id_onNext_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "onNext", "(Ljava/lang/Object;)V");
				// ToLocalJniHandle creates a new local reference for the value, and the finally
				// block deletes it even if the Java call throws. Without this, repeated calls
				// would fill the JNI local reference table.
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
			[Register ("onSubscribe", "(Lorg/reactivestreams/Subscription;)V", "")]
			public unsafe void OnSubscribe (global::Org.Reactivestreams.ISubscription s)
			{
				if (id_onSubscribe_Lorg_reactivestreams_Subscription_ == IntPtr.Zero)
					id_onSubscribe_Lorg_reactivestreams_Subscription_ = JNIEnv.GetMethodID (class_ref, "onSubscribe", "(Lorg/reactivestreams/Subscription;)V");
				// The subscription is passed through its existing handle, so no extra reference is
				// created here and none has to be freed.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (s);
				JNIEnv.CallVoidMethod  (Handle, id_onSubscribe_Lorg_reactivestreams_Subscription_, __args);
			}

			// Abstract. A Java call to innerNext reaches the managed subclass through the handler
			// method named in this attribute.
			[Register ("innerNext", "(Ljava/lang/Object;)V", "GetInnerNext_Ljava_lang_Object_Handler")]
			public abstract void InnerNext (global::Java.Lang.Object p0);

			[Register ("onError", "(Ljava/lang/Throwable;)V", "GetOnError_Ljava_lang_Throwable_Handler")]
			public abstract void OnError (global::Java.Lang.Throwable p0);

			// innerError has its own connector apart from onError, so each error path can be
			// overridden independently.
			[Register ("innerError", "(Ljava/lang/Throwable;)V", "GetInnerError_Ljava_lang_Throwable_Handler")]
			public abstract void InnerError (global::Java.Lang.Throwable p0);

			[Register ("cancel", "()V", "GetCancelHandler")]
			public abstract void Cancel ();

			// Request and Cancel come from the Subscription side of this type. Java reaches their
			// managed overrides through GetRequest_JHandler and GetCancelHandler.
			[Register ("request", "(J)V", "GetRequest_JHandler")]
			public abstract void Request (long p0);
		}

		// Concrete wrapper the runtime builds when a Java BaseConcatMapSubscriber enters managed
		// code without a more specific managed type. It is registered under the same Java class
		// name as the abstract type.
		[global::Android.Runtime.Register ("io/reactivex/internal/operators/flowable/FlowableConcatMap$BaseConcatMapSubscriber", DoNotGenerateAcw=true)]
		internal class BaseConcatMapSubscriberInvoker : global::IO.Reactivex.Internal.Operators.Flowable.FlowableConcatMap.BaseConcatMapSubscriber, global::IO.Reactivex.IFlowableSubscriber, global::Org.Reactivestreams.ISubscriber, global::Android.Runtime.IJavaObject, global::System.IDisposable, global::IO.Reactivex.Internal.Operators.Flowable.FlowableConcatMap.IConcatMapSupport {

			public BaseConcatMapSubscriberInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
			{
			}

			/// <summary>
			/// Reports the invoker as the managed type while keeping the inherited ThresholdClass,
			/// so the bound Java class stays BaseConcatMapSubscriber.
			/// </summary>
			protected override global::System.Type ThresholdType {
				get { return typeof (BaseConcatMapSubscriberInvoker); }
			}

			static IntPtr id_innerNext_Ljava_lang_Object_;
			[Register ("innerNext", "(Ljava/lang/Object;)V", "GetInnerNext_Ljava_lang_Object_Handler")]
			public override unsafe void InnerNext (global::Java.Lang.Object p0)
			{
				// The method ID comes from BaseConcatMapSubscriber.class_ref. Because
				// CallVoidMethod dispatches virtually, the concrete Java subclass's innerNext
				// still runs.
				if (id_innerNext_Ljava_lang_Object_ == IntPtr.Zero)
					id_innerNext_Ljava_lang_Object_ = JNIEnv.GetMethodID (BaseConcatMapSubscriber.class_ref, "innerNext", "(Ljava/lang/Object;)V");
				IntPtr native_p0 = JNIEnv.ToLocalJniHandle (p0);
				try {
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (native_p0);
					JNIEnv.CallVoidMethod  (Handle, id_innerNext_Ljava_lang_Object_, __args);
				} finally {
					// Frees the local reference made for the value whether or not the Java call
					// succeeded.
					JNIEnv.DeleteLocalRef (native_p0);
				}
			}

			static IntPtr id_onError_Ljava_lang_Throwable_;
			[Register ("onError", "(Ljava/lang/Throwable;)V", "GetOnError_Ljava_lang_Throwable_Handler")]
			public override unsafe void OnError (global::Java.Lang.Throwable p0)
			{
				// The Throwable is passed by its existing handle, so no local reference needs to
				// be created or deleted.
				if (id_onError_Ljava_lang_Throwable_ == IntPtr.Zero)
					id_onError_Ljava_lang_Throwable_ = JNIEnv.GetMethodID (BaseConcatMapSubscriber.class_ref, "onError", "(Ljava/lang/Throwable;)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);
				JNIEnv.CallVoidMethod  (Handle, id_onError_Ljava_lang_Throwable_, __args);
			}

			static IntPtr id_innerError_Ljava_lang_Throwable_;
			[Register ("innerError", "(Ljava/lang/Throwable;)V", "GetInnerError_Ljava_lang_Throwable_Handler")]
			public override unsafe void InnerError (global::Java.Lang.Throwable p0)
			{
				if (id_innerError_Ljava_lang_Throwable_ == IntPtr.Zero)
					id_innerError_Ljava_lang_Throwable_ = JNIEnv.GetMethodID (BaseConcatMapSubscriber.class_ref, "innerError", "(Ljava/lang/Throwable;)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);
				JNIEnv.CallVoidMethod  (Handle, id_innerError_Ljava_lang_Throwable_, __args);
			}

			static IntPtr id_cancel;
			[Register ("cancel", "()V", "GetCancelHandler")]
			public override void Cancel ()
			{
				// Looked up on the base class like the other invoker methods, and dispatched
				// virtually to the Java object's own cancel.
				if (id_cancel == IntPtr.Zero)
					id_cancel = JNIEnv.GetMethodID (BaseConcatMapSubscriber.class_ref, "cancel", "()V");
				JNIEnv.CallVoidMethod  (Handle, id_cancel);
			}

			static IntPtr id_request_J;
			[Register ("request", "(J)V", "GetRequest_JHandler")]
			public override unsafe void Request (long p0)
			{
				// The long is passed unchanged; how the value is checked is left to the Java
				// implementation.
				if (id_request_J == IntPtr.Zero)
					id_request_J = JNIEnv.GetMethodID (BaseConcatMapSubscriber.class_ref, "request", "(J)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);
				JNIEnv.CallVoidMethod  (Handle, id_request_J, __args);
			}

		}

		/// <summary>
		/// <para>ConcatMap subscriber that delays error until all sources terminate.</para>
		/// </summary>
		/// <remarks>
		/// <para>ConcatMap subscriber that delays error until all sources terminate.</para>
		/// 
		/// </remarks>
		[global::Java.Interop.JavaTypeParameters (new string [] {"T","R",})]
		[Register ("io/reactivex/internal/operators/flowable/FlowableConcatMap$ConcatMapDelayed", DoNotGenerateAcw=true)]
		public sealed class ConcatMapDelayed : global::IO.Reactivex.Internal.Operators.Flowable.FlowableConcatMap.BaseConcatMapSubscriber
		{
			// Class handle for the delayed-error subscriber. It is separate from the base class's
			// handle, so this type's method IDs are resolved on its own Java class.
			internal new static IntPtr java_class_handle;
			internal new static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableConcatMap$ConcatMapDelayed", ref java_class_handle);
				}
			}

			// Overrides the base class's ThresholdClass so the runtime treats this wrapper as
			// bound to ConcatMapDelayed rather than the abstract base.
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (ConcatMapDelayed); }
			}

			// The only constructor wraps an existing handle and is internal, so instances come
			// from Java and are never built from managed code.
			internal ConcatMapDelayed (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			// Each override keeps its own static method ID instead of sharing the invoker's,
			// because it looks the method up on this subclass.
			static IntPtr id_cancel;
			[Register ("cancel", "()V", "")]
			public override void Cancel ()
			{
				if (id_cancel == IntPtr.Zero)
					id_cancel = JNIEnv.GetMethodID (class_ref, "cancel", "()V");
				JNIEnv.CallVoidMethod  (Handle, id_cancel);
			}

			static IntPtr id_innerError_Ljava_lang_Throwable_;
			[Register ("innerError", "(Ljava/lang/Throwable;)V", "")]
			public override unsafe void InnerError (global::Java.Lang.Throwable e)
			{
				if (id_innerError_Ljava_lang_Throwable_ == IntPtr.Zero)
					id_innerError_Ljava_lang_Throwable_ = JNIEnv.GetMethodID (class_ref, "innerError", "(Ljava/lang/Throwable;)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (e);
				JNIEnv.CallVoidMethod  (Handle, id_innerError_Ljava_lang_Throwable_, __args);
			}

			static IntPtr id_innerNext_Ljava_lang_Object_;
			[Register ("innerNext", "(Ljava/lang/Object;)V", "")]
			public override unsafe void InnerNext (global::Java.Lang.Object value)
			{
				if (id_innerNext_Ljava_lang_Object_ == IntPtr.Zero)
					id_innerNext_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "innerNext", "(Ljava/lang/Object;)V");
				// A local reference is made for the value and released in the finally block,
				// keeping the JNI local table from growing across many calls.
				IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
				try {
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (native_value);
					JNIEnv.CallVoidMethod  (Handle, id_innerNext_Ljava_lang_Object_, __args);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}

			static IntPtr id_onError_Ljava_lang_Throwable_;
			[Register ("onError", "(Ljava/lang/Throwable;)V", "")]
			public override unsafe void OnError (global::Java.Lang.Throwable t)
			{
				if (id_onError_Ljava_lang_Throwable_ == IntPtr.Zero)
					id_onError_Ljava_lang_Throwable_ = JNIEnv.GetMethodID (class_ref, "onError", "(Ljava/lang/Throwable;)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (t);
				JNIEnv.CallVoidMethod  (Handle, id_onError_Ljava_lang_Throwable_, __args);
			}

			static IntPtr id_request_J;
			[Register ("request", "(J)V", "")]
			public override unsafe void Request (long n)
			{
				// The request amount goes to Java as a long; the Java implementation decides how
				// it is accounted.
				if (id_request_J == IntPtr.Zero)
					id_request_J = JNIEnv.GetMethodID (class_ref, "request", "(J)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (n);
				JNIEnv.CallVoidMethod  (Handle, id_request_J, __args);
			}

		}

		/// <summary>
		/// <para>ConcatMap immediate subscriber that signals an error as soon as it arrives.</para>
		/// </summary>
		/// <remarks>
		/// <para>ConcatMap immediate subscriber that signals an error as soon as it arrives.</para>
		/// 
		/// </remarks>
		[global::Java.Interop.JavaTypeParameters (new string [] {"T","R",})]
		[Register ("io/reactivex/internal/operators/flowable/FlowableConcatMap$ConcatMapImmediate", DoNotGenerateAcw=true)]
		public sealed class ConcatMapImmediate : global::IO.Reactivex.Internal.Operators.Flowable.FlowableConcatMap.BaseConcatMapSubscriber
		{
			// Class handle for the immediate-error subscriber, resolved once and used for all of
			// this type's method lookups.
			internal new static IntPtr java_class_handle;
			internal new static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableConcatMap$ConcatMapImmediate", ref java_class_handle);
				}
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (ConcatMapImmediate); }
			}

			// Internal wrapping constructor only, so instances of this type come from the Java
			// side.
			internal ConcatMapImmediate (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			// Cancellation is forwarded unchanged to the Java object of this class.
			static IntPtr id_cancel;
			[Register ("cancel", "()V", "")]
			public override void Cancel ()
			{
				if (id_cancel == IntPtr.Zero)
					id_cancel = JNIEnv.GetMethodID (class_ref, "cancel", "()V");
				JNIEnv.CallVoidMethod  (Handle, id_cancel);
			}

			static IntPtr id_innerError_Ljava_lang_Throwable_;
			[Register ("innerError", "(Ljava/lang/Throwable;)V", "")]
			public override unsafe void InnerError (global::Java.Lang.Throwable e)
			{
				// Method ID looked up on ConcatMapImmediate's class, so the Java override of
				// innerError on this class is what runs.
				if (id_innerError_Ljava_lang_Throwable_ == IntPtr.Zero)
					id_innerError_Ljava_lang_Throwable_ = JNIEnv.GetMethodID (class_ref, "innerError", "(Ljava/lang/Throwable;)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (e);
				JNIEnv.CallVoidMethod  (Handle, id_innerError_Ljava_lang_Throwable_, __args);
			}

			static IntPtr id_innerNext_Ljava_lang_Object_;
			[Register ("innerNext", "(Ljava/lang/Object;)V", "")]
			public override unsafe void InnerNext (global::Java.Lang.Object value)
			{
				if (id_innerNext_Ljava_lang_Object_ == IntPtr.Zero)
					id_innerNext_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "innerNext", "(Ljava/lang/Object;)V");
				// The value gets a temporary local reference, which the finally block deletes
				// after the call.
				IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
				try {
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (native_value);
					JNIEnv.CallVoidMethod  (Handle, id_innerNext_Ljava_lang_Object_, __args);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}

			static IntPtr id_onError_Ljava_lang_Throwable_;
			[Register ("onError", "(Ljava/lang/Throwable;)V", "")]
			public override unsafe void OnError (global::Java.Lang.Throwable t)
			{
				// Forwards the upstream error to Java. Whether it is signalled downstream at once
				// is decided by the Java onError.
				if (id_onError_Ljava_lang_Throwable_ == IntPtr.Zero)
					id_onError_Ljava_lang_Throwable_ = JNIEnv.GetMethodID (class_ref, "onError", "(Ljava/lang/Throwable;)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (t);
				JNIEnv.CallVoidMethod  (Handle, id_onError_Ljava_lang_Throwable_, __args);
			}

			static IntPtr id_request_J;
			[Register ("request", "(J)V", "")]
			public override unsafe void Request (long n)
			{
				// Same request forwarding as the delayed variant, resolved on this class.
				if (id_request_J == IntPtr.Zero)
					id_request_J = JNIEnv.GetMethodID (class_ref, "request", "(J)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (n);
				JNIEnv.CallVoidMethod  (Handle, id_request_J, __args);
			}

		}

		// Managed view of the Java inner subscriber, typed on R alone. It derives from
		// SubscriptionArbiter and implements the subscriber interfaces, with every signal
		// forwarded to Java unchanged.
		[global::Java.Interop.JavaTypeParameters (new string [] {"R",})]
		[Register ("io/reactivex/internal/operators/flowable/FlowableConcatMap$ConcatMapInner", DoNotGenerateAcw=true)]
		public sealed class ConcatMapInner : global::IO.Reactivex.Internal.Subscriptions.SubscriptionArbiter, global::IO.Reactivex.IFlowableSubscriber, global::Org.Reactivestreams.ISubscriber, global::Android.Runtime.IJavaObject, global::System.IDisposable
		{
			// Class handle for the inner subscriber. It hides the one inherited from the
			// SubscriptionArbiter wrapper.
			internal new static IntPtr java_class_handle;
			internal new static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableConcatMap$ConcatMapInner", ref java_class_handle);
				}
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (ConcatMapInner); }
			}

			// Internal wrapping constructor only, so managed code never creates an inner
			// subscriber directly.
			internal ConcatMapInner (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			static IntPtr id_onComplete;
			[Register ("onComplete", "()V", "")]
			public void OnComplete ()
			{
				// onComplete is registered without a connector, so the Java implementation always
				// handles it.
				if (id_onComplete == IntPtr.Zero)
					id_onComplete = JNIEnv.GetMethodID (class_ref, "onComplete", "()V");
				JNIEnv.CallVoidMethod  (Handle, id_onComplete);
			}

			static IntPtr id_onError_Ljava_lang_Throwable_;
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
			[Register ("onNext", "(Ljava/lang/Object;)V", "")]
			public unsafe void OnNext (global::Java.Lang.Object t)
			{
				if (id_onNext_Ljava_lang_Object_ == IntPtr.Zero)
					id_onNext_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "onNext", "(Ljava/lang/Object;)V");
				// The emitted value gets a local reference for the call, and the finally block
				// deletes it even if Java throws.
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
			[Register ("onSubscribe", "(Lorg/reactivestreams/Subscription;)V", "")]
			public unsafe void OnSubscribe (global::Org.Reactivestreams.ISubscription s)
			{
				// The subscription is passed by its existing handle, so nothing is allocated or
				// freed here.
				if (id_onSubscribe_Lorg_reactivestreams_Subscription_ == IntPtr.Zero)
					id_onSubscribe_Lorg_reactivestreams_Subscription_ = JNIEnv.GetMethodID (class_ref, "onSubscribe", "(Lorg/reactivestreams/Subscription;)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (s);
				JNIEnv.CallVoidMethod  (Handle, id_onSubscribe_Lorg_reactivestreams_Subscription_, __args);
			}

		}
		// Wraps any Java object implementing ConcatMapSupport whose managed type is not known. The
		// interface's Register attribute names this class as its invoker.
		[global::Android.Runtime.Register ("io/reactivex/internal/operators/flowable/FlowableConcatMap$ConcatMapSupport", DoNotGenerateAcw=true)]
		internal class IConcatMapSupportInvoker : global::Java.Lang.Object, global::IO.Reactivex.Internal.Operators.Flowable.FlowableConcatMap.IConcatMapSupport {
			/// <summary>
			/// Global reference to the wrapped object's own runtime class rather than the
			/// interface, so method IDs are found on the class that implements them. Each instance
			/// owns this reference and frees it in Dispose.
			/// </summary>
			private IntPtr class_ref;

			/// <summary>
			/// Delegate cache for the innerComplete callback. The connector named in the
			/// interface's attribute builds it once.
			/// </summary>
			static Delegate cb_innerComplete;
			#pragma warning disable 0169
			static Delegate GetInnerCompleteHandler ()
			{
				if (cb_innerComplete == null)
					cb_innerComplete = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_InnerComplete);
				return cb_innerComplete;
			}

			/// <summary>
			/// Java calls this for innerComplete. It looks up the managed implementer without
			/// taking ownership of the reference and calls its InnerComplete.
			/// </summary>
			static void n_InnerComplete (IntPtr jnienv, IntPtr native__this)
			{
				global::IO.Reactivex.Internal.Operators.Flowable.FlowableConcatMap.IConcatMapSupport __this = global::Java.Lang.Object.GetObject<global::IO.Reactivex.Internal.Operators.Flowable.FlowableConcatMap.IConcatMapSupport> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.InnerComplete ();
			}
			#pragma warning restore 0169

			/// <summary>
			/// An instance field rather than a static one, because the ID is resolved against this
			/// object's class_ref, which can differ between wrapped objects.
			/// </summary>
			IntPtr id_innerComplete;
			public void InnerComplete ()
			{
				if (id_innerComplete == IntPtr.Zero)
					id_innerComplete = JNIEnv.GetMethodID (class_ref, "innerComplete", "()V");
				// Calls innerComplete virtually on the wrapped Java object.
				JNIEnv.CallVoidMethod  (Handle, id_innerComplete);
			}

			static Delegate cb_innerError_Ljava_lang_Throwable_;
			#pragma warning disable 0169
			static Delegate GetInnerError_Ljava_lang_Throwable_Handler ()
			{
				if (cb_innerError_Ljava_lang_Throwable_ == null)
					cb_innerError_Ljava_lang_Throwable_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_InnerError_Ljava_lang_Throwable_);
				return cb_innerError_Ljava_lang_Throwable_;
			}

			/// <summary>
			/// Wraps both the implementer and the Throwable without taking ownership, then forwards
			/// to InnerError.
			/// </summary>
			static void n_InnerError_Ljava_lang_Throwable_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::IO.Reactivex.Internal.Operators.Flowable.FlowableConcatMap.IConcatMapSupport __this = global::Java.Lang.Object.GetObject<global::IO.Reactivex.Internal.Operators.Flowable.FlowableConcatMap.IConcatMapSupport> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::Java.Lang.Throwable p0 = global::Java.Lang.Object.GetObject<global::Java.Lang.Throwable> (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.InnerError (p0);
			}
			#pragma warning restore 0169

			/// <summary>
			/// Per-instance method ID, for the same reason as id_innerComplete.
			/// </summary>
			IntPtr id_innerError_Ljava_lang_Throwable_;
			public unsafe void InnerError (global::Java.Lang.Throwable p0)
			{
				if (id_innerError_Ljava_lang_Throwable_ == IntPtr.Zero)
					id_innerError_Ljava_lang_Throwable_ = JNIEnv.GetMethodID (class_ref, "innerError", "(Ljava/lang/Throwable;)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);
				JNIEnv.CallVoidMethod  (Handle, id_innerError_Ljava_lang_Throwable_, __args);
			}

			static Delegate cb_innerNext_Ljava_lang_Object_;
			#pragma warning disable 0169
			static Delegate GetInnerNext_Ljava_lang_Object_Handler ()
			{
				if (cb_innerNext_Ljava_lang_Object_ == null)
					cb_innerNext_Ljava_lang_Object_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_InnerNext_Ljava_lang_Object_);
				return cb_innerNext_Ljava_lang_Object_;
			}

			/// <summary>
			/// Same path as n_InnerError, but the argument is an arbitrary Java object, wrapped as
			/// Java.Lang.Object.
			/// </summary>
			static void n_InnerNext_Ljava_lang_Object_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::IO.Reactivex.Internal.Operators.Flowable.FlowableConcatMap.IConcatMapSupport __this = global::Java.Lang.Object.GetObject<global::IO.Reactivex.Internal.Operators.Flowable.FlowableConcatMap.IConcatMapSupport> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::Java.Lang.Object p0 = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.InnerNext (p0);
			}
			#pragma warning restore 0169

			IntPtr id_innerNext_Ljava_lang_Object_;
			public unsafe void InnerNext (global::Java.Lang.Object p0)
			{
				if (id_innerNext_Ljava_lang_Object_ == IntPtr.Zero)
					id_innerNext_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "innerNext", "(Ljava/lang/Object;)V");
				// The local reference made for the value is deleted once the Java call has
				// returned.
				IntPtr native_p0 = JNIEnv.ToLocalJniHandle (p0);
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				JNIEnv.CallVoidMethod  (Handle, id_innerNext_Ljava_lang_Object_, __args);
				JNIEnv.DeleteLocalRef (native_p0);
			}

			/// <summary>
			/// Handle to the interface class, resolved when the type is first initialized and used
			/// only by Validate.
			/// </summary>
			static IntPtr java_class_ref = JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableConcatMap$ConcatMapSupport");

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (IConcatMapSupportInvoker); }
			}

			/// <summary>
			/// Hides the base GetObject so the wrapper for a handle comes back typed as
			/// IConcatMapSupport.
			/// </summary>
			public static new global::IO.Reactivex.Internal.Operators.Flowable.FlowableConcatMap.IConcatMapSupport GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<global::IO.Reactivex.Internal.Operators.Flowable.FlowableConcatMap.IConcatMapSupport> (handle, transfer);
			}

			/// <summary>
			/// Checks the handle before the base constructor takes it. A handle of the wrong Java
			/// type fails with an InvalidCastException naming both classes, instead of yielding a
			/// wrapper whose later calls would fail.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "io.reactivex.internal.operators.flowable.FlowableConcatMap.ConcatMapSupport"));
				return handle;
			}

			/// <summary>
			/// Deletes the class reference only while it is non-zero and then zeros it, so a
			/// repeated Dispose does not free it twice. The base then releases the object handle.
			/// </summary>
			protected override void Dispose (bool disposing)
			{
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			/// <summary>
			/// Validate runs as the argument to the base constructor, so a wrong type is rejected
			/// before any field of this wrapper is set.
			/// </summary>
			public IConcatMapSupportInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				// GetObjectClass returns a local reference. Promoting it to a global one lets
				// class_ref outlive the current JNI frame, and the local reference is deleted
				// right away.
				IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}

		}

		/// <summary>
		/// <para>A Subscription that emits a scalar value only once to its Subscriber.</para>
		/// </summary>
		/// <remarks>
		/// <para>A Subscription that emits a scalar value only once to its Subscriber.</para>
		/// 
		/// </remarks>
		[global::Java.Interop.JavaTypeParameters (new string [] {"T",})]
		[Register ("io/reactivex/internal/operators/flowable/FlowableConcatMap$WeakScalarSubscription", DoNotGenerateAcw=true)]
		public sealed class WeakScalarSubscription : global::Java.Lang.Object, global::Org.Reactivestreams.ISubscription
		{
			// Class handle for the scalar subscription. It is cached separately from
			// Java.Lang.Object's handle.
			internal new static IntPtr java_class_handle;
			internal new static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableConcatMap$WeakScalarSubscription", ref java_class_handle);
				}
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (WeakScalarSubscription); }
			}

			// Internal wrapping constructor, so these subscriptions come from Java and are only
			// wrapped here.
			internal WeakScalarSubscription (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			static IntPtr id_cancel;
			[Register ("cancel", "()V", "")]
			public void Cancel ()
			{
				if (id_cancel == IntPtr.Zero)
					id_cancel = JNIEnv.GetMethodID (class_ref, "cancel", "()V");
				// Forwards cancellation directly to the Java object.
				JNIEnv.CallVoidMethod  (Handle, id_cancel);
			}

			static IntPtr id_request_J;
			[Register ("request", "(J)V", "")]
			public unsafe void Request (long n)
			{
				if (id_request_J == IntPtr.Zero)
					id_request_J = JNIEnv.GetMethodID (class_ref, "request", "(J)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (n);
				// Passes the demand as a Java long and leaves the single-emission logic to the
				// Java request method.
				JNIEnv.CallVoidMethod  (Handle, id_request_J, __args);
			}

		}

		// Implemented by BaseConcatMapSubscriber. The attribute names IConcatMapSupportInvoker, so
		// the runtime can wrap a Java implementer that has no managed type.
		[global::Java.Interop.JavaTypeParameters (new string [] {"T",})]
		[global::Android.Runtime.Register ("io/reactivex/internal/operators/flowable/FlowableConcatMap$ConcatMapSupport", "", "IO.Reactivex.Internal.Operators.Flowable.FlowableConcatMap/IConcatMapSupportInvoker")]
		public interface IConcatMapSupport : global::Android.Runtime.IJavaObject, global::System.IDisposable {
			
			// Each member's Register attribute names its connector on IConcatMapSupportInvoker,
			// qualified by assembly. The runtime uses it to route Java calls into a managed
			// implementation.
			[global::Android.Runtime.Register ("innerComplete", "()V", "GetInnerCompleteHandler:IO.Reactivex.Internal.Operators.Flowable.FlowableConcatMap/IConcatMapSupportInvoker, Naxam.RxJava2.Droid")]
			void InnerComplete ();

			[global::Android.Runtime.Register ("innerError", "(Ljava/lang/Throwable;)V", "GetInnerError_Ljava_lang_Throwable_Handler:IO.Reactivex.Internal.Operators.Flowable.FlowableConcatMap/IConcatMapSupportInvoker, Naxam.RxJava2.Droid")]
			void InnerError (global::Java.Lang.Throwable p0);

			// The value arrives untyped as Java.Lang.Object, because the interface's type
			// parameter T is erased on the managed side.
			[global::Android.Runtime.Register ("innerNext", "(Ljava/lang/Object;)V", "GetInnerNext_Ljava_lang_Object_Handler:IO.Reactivex.Internal.Operators.Flowable.FlowableConcatMap/IConcatMapSupportInvoker, Naxam.RxJava2.Droid")]
			void InnerNext (global::Java.Lang.Object p0);

		}
	}
}
