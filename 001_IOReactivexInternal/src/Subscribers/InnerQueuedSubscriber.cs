/*
 * Lets managed code call the Java inner subscriber's signal methods (cancel, request, onSubscribe,
 * onNext, onError, onComplete) on an existing Java instance. Each method resolves its Java method
 * ID on first use, caches it in a static field and makes a virtual call on Handle, so the Java
 * implementation handles every signal. The only resource this code manages is the temporary local
 * reference OnNext creates for each item. The object is also an AtomicReference, so the atomic
 * members of that library class act on the same Java object.
 */
using System;
using Android.Runtime;

namespace IO.Reactivex.Internal.Subscribers {

	// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='InnerQueuedSubscriber']"
	// The inner subscriber that FlowableConcatMapEager hands to its IInnerQueuedSubscriberSupport
	// parent. Only wrapped: Java creates it.
	[global::Android.Runtime.Register ("io/reactivex/internal/subscribers/InnerQueuedSubscriber", DoNotGenerateAcw=true)]
	[global::Java.Interop.JavaTypeParameters (new string [] {"T"})]
	public sealed partial class InnerQueuedSubscriber : global::Java.Util.Concurrent.Atomic.AtomicReference, global::IO.Reactivex.IFlowableSubscriber, global::Org.Reactivestreams.ISubscription {

		// Own class handle, separate from AtomicReference's.
		internal static IntPtr java_class_handle;
		// Resolved on the first read and reused after that. Every method-ID lookup in this class
		// starts from it.
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("io/reactivex/internal/subscribers/InnerQueuedSubscriber", ref java_class_handle);
			}
		}

		// Report this subclass, not AtomicReference, as the bound Java class and managed type.
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (InnerQueuedSubscriber); }
		}

		// Internal: it wraps a Java reference handed over from the JNI side, and transfer decides
		// whether the wrapper owns it.
		internal InnerQueuedSubscriber (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Zero until Cancel first runs.
		static IntPtr id_cancel;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='InnerQueuedSubscriber']/method[@name='cancel' and count(parameter)=0]"
		[Register ("cancel", "()V", "")]
		public void Cancel ()
		{
			if (id_cancel == IntPtr.Zero)
				id_cancel = JNIEnv.GetMethodID (class_ref, "cancel", "()V");
			// No arguments; this is a virtual call into the Java cancel.
			JNIEnv.CallVoidMethod  (Handle, id_cancel);
		}

		static IntPtr id_onComplete;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='InnerQueuedSubscriber']/method[@name='onComplete' and count(parameter)=0]"
		[Register ("onComplete", "()V", "")]
		public void OnComplete ()
		{
			if (id_onComplete == IntPtr.Zero)
				id_onComplete = JNIEnv.GetMethodID (class_ref, "onComplete", "()V");
			// Forwards completion to the Java object. Nothing on the managed side changes.
			JNIEnv.CallVoidMethod  (Handle, id_onComplete);
		}

		static IntPtr id_onError_Ljava_lang_Throwable_;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='InnerQueuedSubscriber']/method[@name='onError' and count(parameter)=1 and parameter[1][@type='java.lang.Throwable']]"
		[Register ("onError", "(Ljava/lang/Throwable;)V", "")]
		public unsafe void OnError (global::Java.Lang.Throwable t)
		{
			if (id_onError_Ljava_lang_Throwable_ == IntPtr.Zero)
				id_onError_Ljava_lang_Throwable_ = JNIEnv.GetMethodID (class_ref, "onError", "(Ljava/lang/Throwable;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (t);
			// The Throwable goes over by its existing handle, so nothing is freed afterwards.
			JNIEnv.CallVoidMethod  (Handle, id_onError_Ljava_lang_Throwable_, __args);
		}

		// The onNext method ID, cached after the first item.
		static IntPtr id_onNext_Ljava_lang_Object_;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='InnerQueuedSubscriber']/method[@name='onNext' and count(parameter)=1 and parameter[1][@type='T']]"
		[Register ("onNext", "(Ljava/lang/Object;)V", "")]
		public unsafe void OnNext (global::Java.Lang.Object t)
		{
			if (id_onNext_Ljava_lang_Object_ == IntPtr.Zero)
				id_onNext_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "onNext", "(Ljava/lang/Object;)V");
			// The local reference is freed after the call, also when the call throws.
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
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='InnerQueuedSubscriber']/method[@name='onSubscribe' and count(parameter)=1 and parameter[1][@type='org.reactivestreams.Subscription']]"
		[Register ("onSubscribe", "(Lorg/reactivestreams/Subscription;)V", "")]
		public unsafe void OnSubscribe (global::Org.Reactivestreams.ISubscription s)
		{
			if (id_onSubscribe_Lorg_reactivestreams_Subscription_ == IntPtr.Zero)
				id_onSubscribe_Lorg_reactivestreams_Subscription_ = JNIEnv.GetMethodID (class_ref, "onSubscribe", "(Lorg/reactivestreams/Subscription;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (s);
			// Passes the subscription's existing handle directly; no temporary reference is made.
			JNIEnv.CallVoidMethod  (Handle, id_onSubscribe_Lorg_reactivestreams_Subscription_, __args);
		}

		static IntPtr id_request_J;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='InnerQueuedSubscriber']/method[@name='request' and count(parameter)=1 and parameter[1][@type='long']]"
		[Register ("request", "(J)V", "")]
		public unsafe void Request (long n)
		{
			if (id_request_J == IntPtr.Zero)
				id_request_J = JNIEnv.GetMethodID (class_ref, "request", "(J)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (n);
			// The demand n reaches the Java request(long) as a full 64-bit value.
			JNIEnv.CallVoidMethod  (Handle, id_request_J, __args);
		}
	}
}
