/*
 * Wraps a Java Flowable class and its three nested classes so managed code can construct,
 * subscribe to and signal them through JNI, with the real work done on the Java side. Each class
 * looks up its Java class once and keeps that reference in a static field, and each wrapped method
 * looks up and keeps its method ID the first time it is called. Arguments are packed into
 * stack-allocated JValue arrays and passed to JNIEnv call helpers on the instance Handle. The
 * public constructor passes a ParallelFlowable and a BiFunction to the Java constructor, and
 * SubscribeActual hands a subscriber to the Java method.
 */
using System;
using Android.Runtime;

namespace IO.Reactivex.Internal.Operators.Parallel
{
	// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.operators.parallel']/class[@name='ParallelReduceFull']"
	[global::Android.Runtime.Register ("io/reactivex/internal/operators/parallel/ParallelReduceFull", DoNotGenerateAcw=true)]
	[global::Java.Interop.JavaTypeParameters (new string [] {"T"})]
	public sealed class ParallelReduceFull : global::IO.Reactivex.Flowable {

		// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.operators.parallel']/class[@name='ParallelReduceFull.ParallelReduceFullInnerSubscriber']"
		[global::Android.Runtime.Register ("io/reactivex/internal/operators/parallel/ParallelReduceFull$ParallelReduceFullInnerSubscriber", DoNotGenerateAcw=true)]
		[global::Java.Interop.JavaTypeParameters (new string [] {"T"})]
		public sealed class ParallelReduceFullInnerSubscriber : global::Java.Util.Concurrent.Atomic.AtomicReference, global::IO.Reactivex.IFlowableSubscriber {

			// Holds the global class reference that FindClass fills in on first use, so later
			// reads of class_ref skip the lookup.
			internal static IntPtr java_class_handle;
			// FindClass takes the handle by ref and fills it when it is still zero, so this getter
			// can be read repeatedly without repeating the class lookup.
			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("io/reactivex/internal/operators/parallel/ParallelReduceFull$ParallelReduceFullInnerSubscriber", ref java_class_handle);
				}
			}

			// Gives the binding runtime the Java class this wrapper stands for, so method dispatch
			// is resolved against that class.
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			// Pairs the managed type with ThresholdClass so the runtime can tell whether the
			// instance is this exact type or a managed subclass.
			protected override global::System.Type ThresholdType {
				get { return typeof (ParallelReduceFullInnerSubscriber); }
			}

			// Wraps an existing Java object reference, and transfer decides whether the wrapper
			// takes ownership of that reference.
			internal ParallelReduceFullInnerSubscriber (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			// Holds the method ID for onComplete, which stays zero until the first call looks it
			// up.
			static IntPtr id_onComplete;
			// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.operators.parallel']/class[@name='ParallelReduceFull.ParallelReduceFullInnerSubscriber']/method[@name='onComplete' and count(parameter)=0]"
			[Register ("onComplete", "()V", "")]
			public void OnComplete ()
			{
				// The lookup runs only while the cached ID is zero, so every later call reuses the
				// same ID.
				if (id_onComplete == IntPtr.Zero)
					id_onComplete = JNIEnv.GetMethodID (class_ref, "onComplete", "()V");
				JNIEnv.CallVoidMethod  (Handle, id_onComplete);
			}

			static IntPtr id_onError_Ljava_lang_Throwable_;
			// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.operators.parallel']/class[@name='ParallelReduceFull.ParallelReduceFullInnerSubscriber']/method[@name='onError' and count(parameter)=1 and parameter[1][@type='java.lang.Throwable']]"
			[Register ("onError", "(Ljava/lang/Throwable;)V", "")]
			public unsafe void OnError (global::Java.Lang.Throwable t)
			{
				// Same lazy lookup as onComplete, keyed by the one-Throwable signature, so an ID
				// for a different overload is never reused here.
				if (id_onError_Ljava_lang_Throwable_ == IntPtr.Zero)
					id_onError_Ljava_lang_Throwable_ = JNIEnv.GetMethodID (class_ref, "onError", "(Ljava/lang/Throwable;)V");
				// One slot matches the single Throwable parameter in the JNI signature, and
				// stackalloc keeps the array alive only for this call.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (t);
				JNIEnv.CallVoidMethod  (Handle, id_onError_Ljava_lang_Throwable_, __args);
			}

			static IntPtr id_onNext_Ljava_lang_Object_;
			// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.operators.parallel']/class[@name='ParallelReduceFull.ParallelReduceFullInnerSubscriber']/method[@name='onNext' and count(parameter)=1 and parameter[1][@type='java.lang.Object']]"
			[Register ("onNext", "(Ljava/lang/Object;)V", "")]
			public unsafe void OnNext (global::Java.Lang.Object t)
			{
				if (id_onNext_Ljava_lang_Object_ == IntPtr.Zero)
					id_onNext_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "onNext", "(Ljava/lang/Object;)V");
				// The object is converted to a local JNI reference before the call, because JValue
				// needs a raw handle for the Java side to receive.
				IntPtr native_t = global::Android.Runtime.JNIEnv.ToLocalJniHandle (t);
				try {
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (native_t);
					JNIEnv.CallVoidMethod (Handle, id_onNext_Ljava_lang_Object_, __args);
				} finally {
					// The local reference is deleted even when the Java call throws, so repeated
					// onNext calls do not use up the local reference table.
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_t);
				}
			}

			// Holds the method ID for the onSubscribe overload that takes a Subscription.
			static IntPtr id_onSubscribe_Lorg_reactivestreams_Subscription_;
			// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.operators.parallel']/class[@name='ParallelReduceFull.ParallelReduceFullInnerSubscriber']/method[@name='onSubscribe' and count(parameter)=1 and parameter[1][@type='org.reactivestreams.Subscription']]"
			[Register ("onSubscribe", "(Lorg/reactivestreams/Subscription;)V", "")]
			public unsafe void OnSubscribe (global::Org.Reactivestreams.ISubscription s)
			{
				if (id_onSubscribe_Lorg_reactivestreams_Subscription_ == IntPtr.Zero)
					id_onSubscribe_Lorg_reactivestreams_Subscription_ = JNIEnv.GetMethodID (class_ref, "onSubscribe", "(Lorg/reactivestreams/Subscription;)V");
				// The subscription is wrapped directly into the JValue, unlike OnNext, so no local
				// reference is created here and none needs deleting.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (s);
				JNIEnv.CallVoidMethod  (Handle, id_onSubscribe_Lorg_reactivestreams_Subscription_, __args);
			}
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.operators.parallel']/class[@name='ParallelReduceFull.ParallelReduceFullMainSubscriber']"
		[global::Android.Runtime.Register ("io/reactivex/internal/operators/parallel/ParallelReduceFull$ParallelReduceFullMainSubscriber", DoNotGenerateAcw=true)]
		[global::Java.Interop.JavaTypeParameters (new string [] {"T"})]
		public sealed class ParallelReduceFullMainSubscriber : global::IO.Reactivex.Internal.Subscriptions.DeferredScalarSubscription {

			// Each nested class keeps its own class handle, because the Java names differ by the
			// $-suffixed inner class name.
			internal static IntPtr java_class_handle;
			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("io/reactivex/internal/operators/parallel/ParallelReduceFull$ParallelReduceFullMainSubscriber", ref java_class_handle);
				}
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (ParallelReduceFullMainSubscriber); }
			}

			// Only this wrapping constructor is exposed, so managed code gets instances of this
			// class from Java references and never builds one fresh.
			internal ParallelReduceFullMainSubscriber (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.operators.parallel']/class[@name='ParallelReduceFull.SlotPair']"
		[global::Android.Runtime.Register ("io/reactivex/internal/operators/parallel/ParallelReduceFull$SlotPair", DoNotGenerateAcw=true)]
		[global::Java.Interop.JavaTypeParameters (new string [] {"T"})]
		public sealed class SlotPair : global::Java.Util.Concurrent.Atomic.AtomicInteger {

			// Kept separately from the outer class handle, so a lookup for SlotPair never returns
			// the outer Java class.
			internal static IntPtr java_class_handle;
			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("io/reactivex/internal/operators/parallel/ParallelReduceFull$SlotPair", ref java_class_handle);
				}
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (SlotPair); }
			}

			// As with the other nested classes, instances come only from wrapping an existing Java
			// reference.
			internal SlotPair (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		}

		// Class handle for the outer Java class, used by the constructor and by SubscribeActual.
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("io/reactivex/internal/operators/parallel/ParallelReduceFull", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (ParallelReduceFull); }
		}

		// Used when Java hands an existing object to managed code, and skips the Java constructor
		// entirely.
		internal ParallelReduceFull (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Caches the two-argument constructor ID, which is needed only when the exact type, not a
		// subclass, is being built.
		static IntPtr id_ctor_Lio_reactivex_parallel_ParallelFlowable_Lio_reactivex_functions_BiFunction_;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.parallel']/class[@name='ParallelReduceFull']/constructor[@name='ParallelReduceFull' and count(parameter)=2 and parameter[1][@type='io.reactivex.parallel.ParallelFlowable'] and parameter[2][@type='io.reactivex.functions.BiFunction']]"
		[Register (".ctor", "(Lio/reactivex/parallel/ParallelFlowable;Lio/reactivex/functions/BiFunction;)V", "")]
		public unsafe ParallelReduceFull (global::IO.Reactivex.Parallel.ParallelFlowable source, global::IO.Reactivex.Functions.IBiFunction reducer) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A nonzero Handle means the Java object already exists, for example when construction
			// started on the Java side, so creating a second one is skipped.
			if (Handle != IntPtr.Zero)
				return;

			// The two slots follow the signature order: source first, then reducer.
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (source);
			__args [1] = new JValue (reducer);
			// A managed subclass needs a Java peer of its own class, so creation goes by runtime
			// type and signature string instead of the cached constructor ID.
			if (GetType () != typeof (ParallelReduceFull)) {
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "(Lio/reactivex/parallel/ParallelFlowable;Lio/reactivex/functions/BiFunction;)V", __args),
						JniHandleOwnership.TransferLocalRef);
				// FinishCreateInstance runs the Java constructor on the object StartCreateInstance
				// allocated, completing the two-step creation.
				JNIEnv.FinishCreateInstance (Handle, "(Lio/reactivex/parallel/ParallelFlowable;Lio/reactivex/functions/BiFunction;)V", __args);
				return;
			}

			// For the exact type, the <init> method ID is looked up once against class_ref and
			// then reused.
			if (id_ctor_Lio_reactivex_parallel_ParallelFlowable_Lio_reactivex_functions_BiFunction_ == IntPtr.Zero)
				id_ctor_Lio_reactivex_parallel_ParallelFlowable_Lio_reactivex_functions_BiFunction_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Lio/reactivex/parallel/ParallelFlowable;Lio/reactivex/functions/BiFunction;)V");
			// TransferLocalRef lets the wrapper take over the local reference returned by
			// StartCreateInstance.
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor_Lio_reactivex_parallel_ParallelFlowable_Lio_reactivex_functions_BiFunction_, __args),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lio_reactivex_parallel_ParallelFlowable_Lio_reactivex_functions_BiFunction_, __args);
		}

		static IntPtr id_subscribeActual_Lorg_reactivestreams_Subscriber_;
		// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.operators.parallel']/class[@name='ParallelReduceFull']/method[@name='subscribeActual' and count(parameter)=1 and parameter[1][@type='org.reactivestreams.Subscriber']]"
		[Register ("subscribeActual", "(Lorg/reactivestreams/Subscriber;)V", "")]
		public override unsafe void SubscribeActual (global::Org.Reactivestreams.ISubscriber s)
		{
			// Caches the subscribeActual ID the first time a subscriber arrives.
			if (id_subscribeActual_Lorg_reactivestreams_Subscriber_ == IntPtr.Zero)
				id_subscribeActual_Lorg_reactivestreams_Subscriber_ = JNIEnv.GetMethodID (class_ref, "subscribeActual", "(Lorg/reactivestreams/Subscriber;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (s);
			// The subscriber goes to the Java implementation, which carries out the subscription.
			JNIEnv.CallVoidMethod  (Handle, id_subscribeActual_Lorg_reactivestreams_Subscriber_, __args);
		}
	}
}
