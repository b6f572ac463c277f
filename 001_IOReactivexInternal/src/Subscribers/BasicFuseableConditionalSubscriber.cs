/*
 * Binds a Java base subscriber that both receives items from upstream and acts as the Subscription
 * for its downstream. It can report through TryOnNext whether it accepted an item, and it exposes
 * Poll and RequestFusion. The concrete signals cancel, onComplete, onError, onSubscribe and
 * request are plain calls into the Java implementation through method IDs that are resolved once
 * and cached. The abstract members onNext, poll, requestFusion and tryOnNext work the other way:
 * Java calls a static n_ handler, which finds the managed peer and calls its override, converting
 * handles and values at the boundary.
 */
using System;
using Android.Runtime;

namespace IO.Reactivex.Internal.Subscribers {

	// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='BasicFuseableConditionalSubscriber']"
	[global::Android.Runtime.Register ("io/reactivex/internal/subscribers/BasicFuseableConditionalSubscriber", DoNotGenerateAcw=true)]
	[global::Java.Interop.JavaTypeParameters (new string [] {"T", "R"})]
	public abstract partial class BasicFuseableConditionalSubscriber : global::Java.Lang.Object, global::IO.Reactivex.Internal.Fuseable.IConditionalSubscriber, global::Org.Reactivestreams.ISubscription {

		// This class keeps its own class handle so that the lookups below resolve this Java class
		// rather than java.lang.Object.
		internal static IntPtr java_class_handle;
		// FindClass fills java_class_handle on the first read, and later reads return the stored
		// handle.
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("io/reactivex/internal/subscribers/BasicFuseableConditionalSubscriber", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (BasicFuseableConditionalSubscriber); }
		}

		// Wrapping constructor; the subclasses 001 binds (DoAfterConditionalSubscriber) are created by Java.
		protected BasicFuseableConditionalSubscriber (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Holds the cancel method ID once it has been resolved, and zero until then.
		static IntPtr id_cancel;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='BasicFuseableConditionalSubscriber']/method[@name='cancel' and count(parameter)=0]"
		[Register ("cancel", "()V", "")]
		public void Cancel ()
		{
			// Lazy lookup: the first call resolves the ID and later calls skip straight to the
			// invocation.
			if (id_cancel == IntPtr.Zero)
				id_cancel = JNIEnv.GetMethodID (class_ref, "cancel", "()V");
			// cancel takes no arguments, so no argument array is built. The call is virtual, so a
			// Java subclass's cancel runs if it overrides it.
			JNIEnv.CallVoidMethod  (Handle, id_cancel);
		}

		static IntPtr id_onComplete;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='BasicFuseableConditionalSubscriber']/method[@name='onComplete' and count(parameter)=0]"
		[Register ("onComplete", "()V", "")]
		public void OnComplete ()
		{
			if (id_onComplete == IntPtr.Zero)
				id_onComplete = JNIEnv.GetMethodID (class_ref, "onComplete", "()V");
			// The call dispatches virtually, so a Java subclass's onComplete override runs.
			JNIEnv.CallVoidMethod  (Handle, id_onComplete);
		}

		static IntPtr id_onError_Ljava_lang_Throwable_;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='BasicFuseableConditionalSubscriber']/method[@name='onError' and count(parameter)=1 and parameter[1][@type='java.lang.Throwable']]"
		[Register ("onError", "(Ljava/lang/Throwable;)V", "")]
		public unsafe void OnError (global::Java.Lang.Throwable t)
		{
			if (id_onError_Ljava_lang_Throwable_ == IntPtr.Zero)
				id_onError_Ljava_lang_Throwable_ = JNIEnv.GetMethodID (class_ref, "onError", "(Ljava/lang/Throwable;)V");
			JValue* __args = stackalloc JValue [1];
			// The Throwable's own handle goes into the slot. No local reference is created, so
			// nothing needs freeing.
			__args [0] = new JValue (t);
			JNIEnv.CallVoidMethod  (Handle, id_onError_Ljava_lang_Throwable_, __args);
		}

		static IntPtr id_onSubscribe_Lorg_reactivestreams_Subscription_;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='BasicFuseableConditionalSubscriber']/method[@name='onSubscribe' and count(parameter)=1 and parameter[1][@type='org.reactivestreams.Subscription']]"
		[Register ("onSubscribe", "(Lorg/reactivestreams/Subscription;)V", "")]
		public unsafe void OnSubscribe (global::Org.Reactivestreams.ISubscription s)
		{
			if (id_onSubscribe_Lorg_reactivestreams_Subscription_ == IntPtr.Zero)
				id_onSubscribe_Lorg_reactivestreams_Subscription_ = JNIEnv.GetMethodID (class_ref, "onSubscribe", "(Lorg/reactivestreams/Subscription;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (s);
			JNIEnv.CallVoidMethod  (Handle, id_onSubscribe_Lorg_reactivestreams_Subscription_, __args);
		}

		// Method ID for request(long), cached after the first call.
		static IntPtr id_request_J;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='BasicFuseableConditionalSubscriber']/method[@name='request' and count(parameter)=1 and parameter[1][@type='long']]"
		[Register ("request", "(J)V", "")]
		public unsafe void Request (long n)
		{
			if (id_request_J == IntPtr.Zero)
				id_request_J = JNIEnv.GetMethodID (class_ref, "request", "(J)V");
			JValue* __args = stackalloc JValue [1];
			// JValue carries the full 64-bit value to the Java long parameter without narrowing.
			__args [0] = new JValue (n);
			JNIEnv.CallVoidMethod  (Handle, id_request_J, __args);
		}

		// The methods below are abstract in Java: each subclass binds them to its own Java class.
		// The handlers route Java calls into a managed override.

		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='BasicFuseableConditionalSubscriber']/method[@name='onNext' and count(parameter)=1 and parameter[1][@type='T']]"
		[Register ("onNext", "(Ljava/lang/Object;)V", "GetOnNext_Ljava_lang_Object_Handler")]
		public abstract void OnNext (global::Java.Lang.Object p0);

		// Kept in a static field so the delegate stays reachable for as long as Java may call it.
		static Delegate cb_onNext_Ljava_lang_Object_;
#pragma warning disable 0169
		// The Register attribute on OnNext names this method, and the runtime asks it for the
		// callback. The delegate is created on the first request and reused after that.
		static Delegate GetOnNext_Ljava_lang_Object_Handler ()
		{
			if (cb_onNext_Ljava_lang_Object_ == null)
				cb_onNext_Ljava_lang_Object_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnNext_Ljava_lang_Object_);
			return cb_onNext_Ljava_lang_Object_;
		}

		// Java's entry point for onNext on a managed subclass.
		static void n_OnNext_Ljava_lang_Object_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			// DoNotTransfer: the JNI reference belongs to Java's frame, so wrapping it here must
			// not release it.
			global::IO.Reactivex.Internal.Subscribers.BasicFuseableConditionalSubscriber __this = global::Java.Lang.Object.GetObject<global::IO.Reactivex.Internal.Subscribers.BasicFuseableConditionalSubscriber> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The item is wrapped without taking ownership. A zero handle arrives as a null p0.
			global::Java.Lang.Object p0 = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnNext (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='BasicFuseableConditionalSubscriber']/method[@name='poll' and count(parameter)=0]"
		[Register ("poll", "()Ljava/lang/Object;", "GetPollHandler")]
		public abstract global::Java.Lang.Object Poll ();

		// Cached callback for poll. A Func is used because poll returns an object handle.
		static Delegate cb_poll;
#pragma warning disable 0169
		static Delegate GetPollHandler ()
		{
			if (cb_poll == null)
				cb_poll = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_Poll);
			return cb_poll;
		}

		// The item goes back to Java as a new local reference, which Java then owns.
		static IntPtr n_Poll (IntPtr jnienv, IntPtr native__this)
		{
			// Finds the managed peer of the Java object that poll was called on.
			global::IO.Reactivex.Internal.Subscribers.BasicFuseableConditionalSubscriber __this = global::Java.Lang.Object.GetObject<global::IO.Reactivex.Internal.Subscribers.BasicFuseableConditionalSubscriber> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// A null from Poll turns into a zero handle, which Java receives as null.
			return JNIEnv.ToLocalJniHandle (__this.Poll ());
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='BasicFuseableConditionalSubscriber']/method[@name='requestFusion' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("requestFusion", "(I)I", "GetRequestFusion_IHandler")]
		public abstract int RequestFusion (int p0);

		// The callback signature takes and returns a plain int, so the value needs no wrapping in
		// either direction.
		static Delegate cb_requestFusion_I;
#pragma warning disable 0169
		static Delegate GetRequestFusion_IHandler ()
		{
			if (cb_requestFusion_I == null)
				cb_requestFusion_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, int>) n_RequestFusion_I);
			return cb_requestFusion_I;
		}

		static int n_RequestFusion_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::IO.Reactivex.Internal.Subscribers.BasicFuseableConditionalSubscriber __this = global::Java.Lang.Object.GetObject<global::IO.Reactivex.Internal.Subscribers.BasicFuseableConditionalSubscriber> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The int argument and the int result pass between Java and the override unchanged.
			return __this.RequestFusion (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='BasicFuseableConditionalSubscriber']/method[@name='tryOnNext' and count(parameter)=1 and parameter[1][@type='T']]"
		[Register ("tryOnNext", "(Ljava/lang/Object;)Z", "GetTryOnNext_Ljava_lang_Object_Handler")]
		public abstract bool TryOnNext (global::Java.Lang.Object p0);

		// Cached callback for tryOnNext. It returns bool because the override reports a result
		// back to Java.
		static Delegate cb_tryOnNext_Ljava_lang_Object_;
#pragma warning disable 0169
		static Delegate GetTryOnNext_Ljava_lang_Object_Handler ()
		{
			if (cb_tryOnNext_Ljava_lang_Object_ == null)
				cb_tryOnNext_Ljava_lang_Object_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, bool>) n_TryOnNext_Ljava_lang_Object_);
			return cb_tryOnNext_Ljava_lang_Object_;
		}

		static bool n_TryOnNext_Ljava_lang_Object_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::IO.Reactivex.Internal.Subscribers.BasicFuseableConditionalSubscriber __this = global::Java.Lang.Object.GetObject<global::IO.Reactivex.Internal.Subscribers.BasicFuseableConditionalSubscriber> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The item is wrapped without taking ownership, in the same way as in the onNext
			// handler.
			global::Java.Lang.Object p0 = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_p0, JniHandleOwnership.DoNotTransfer);
			// The override's bool is marshalled back as the Java boolean that tryOnNext returns.
			return __this.TryOnNext (p0);
		}
#pragma warning restore 0169
	}
}
