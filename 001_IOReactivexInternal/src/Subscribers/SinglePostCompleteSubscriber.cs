/*
 * Exposes to managed code the Java SinglePostCompleteSubscriber, an abstract AtomicLong that is
 * both a subscriber and a subscription. Its protected properties read and write the Java fields
 * actual, produced, s and value directly through JNI. Outgoing calls such as Cancel, Request,
 * Complete and OnDrop use a cached method ID to invoke Java. The static n_ functions are the entry
 * points Java uses to call back into managed overrides. Managed subclasses must supply OnComplete,
 * OnError and OnNext, while SinglePostCompleteSubscriberInvoker supplies them by calling back into
 * Java.
 */
using System;
using Android.Runtime;

namespace IO.Reactivex.Internal.Subscribers
{
	// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='SinglePostCompleteSubscriber']"
	[global::Android.Runtime.Register ("io/reactivex/internal/subscribers/SinglePostCompleteSubscriber", DoNotGenerateAcw=true)]
	[global::Java.Interop.JavaTypeParameters (new string [] {"T", "R"})]
	public abstract partial class SinglePostCompleteSubscriber : global::Java.Util.Concurrent.Atomic.AtomicLong, global::IO.Reactivex.IFlowableSubscriber, global::Org.Reactivestreams.ISubscriber, global::Org.Reactivestreams.ISubscription {

		// Field IDs, like the method IDs below, are looked up once on first use and kept in
		// statics; IntPtr.Zero marks one not yet resolved.
		static IntPtr actual_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='SinglePostCompleteSubscriber']/field[@name='actual']"
		[Register ("actual")]
		protected global::Org.Reactivestreams.ISubscriber Actual {
			get {
				if (actual_jfieldId == IntPtr.Zero)
					actual_jfieldId = JNIEnv.GetFieldID (class_ref, "actual", "Lorg/reactivestreams/Subscriber;");
				// GetObjectField returns a new local reference. TransferLocalRef hands it to the
				// returned wrapper, which releases it, and a null Java field comes back as null.
				IntPtr native_actual = JNIEnv.GetObjectField (Handle, actual_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Org.Reactivestreams.ISubscriber> (native_actual, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (actual_jfieldId == IntPtr.Zero)
					actual_jfieldId = JNIEnv.GetFieldID (class_ref, "actual", "Lorg/reactivestreams/Subscriber;");
				// ToLocalJniHandle makes a fresh local reference, which is zero for a null value
				// and so stores a Java null. The finally deletes it even when SetField throws, so
				// repeated sets do not pile up local references.
				IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
				try {
					JNIEnv.SetField (Handle, actual_jfieldId, native_value);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		static IntPtr produced_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='SinglePostCompleteSubscriber']/field[@name='produced']"
		[Register ("produced")]
		protected long Produced {
			get {
				if (produced_jfieldId == IntPtr.Zero)
					produced_jfieldId = JNIEnv.GetFieldID (class_ref, "produced", "J");
				// produced is a primitive Java long (signature J), so it is read and written by
				// value with no references to manage.
				return JNIEnv.GetLongField (Handle, produced_jfieldId);
			}
			set {
				if (produced_jfieldId == IntPtr.Zero)
					produced_jfieldId = JNIEnv.GetFieldID (class_ref, "produced", "J");
				JNIEnv.SetField (Handle, produced_jfieldId, value);
			}
		}

		static IntPtr s_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='SinglePostCompleteSubscriber']/field[@name='s']"
		[Register ("s")]
		protected global::Org.Reactivestreams.ISubscription S {
			get {
				if (s_jfieldId == IntPtr.Zero)
					s_jfieldId = JNIEnv.GetFieldID (class_ref, "s", "Lorg/reactivestreams/Subscription;");
				IntPtr native_s = JNIEnv.GetObjectField (Handle, s_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Org.Reactivestreams.ISubscription> (native_s, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (s_jfieldId == IntPtr.Zero)
					s_jfieldId = JNIEnv.GetFieldID (class_ref, "s", "Lorg/reactivestreams/Subscription;");
				IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
				try {
					JNIEnv.SetField (Handle, s_jfieldId, native_value);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		static IntPtr value_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='SinglePostCompleteSubscriber']/field[@name='value']"
		[Register ("value")]
		protected global::Java.Lang.Object Value {
			get {
				if (value_jfieldId == IntPtr.Zero)
					value_jfieldId = JNIEnv.GetFieldID (class_ref, "value", "Ljava/lang/Object;");
				IntPtr native_value = JNIEnv.GetObjectField (Handle, value_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_value, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (value_jfieldId == IntPtr.Zero)
					value_jfieldId = JNIEnv.GetFieldID (class_ref, "value", "Ljava/lang/Object;");
				IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
				try {
					JNIEnv.SetField (Handle, value_jfieldId, native_value);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='SinglePostCompleteSubscriber']/method[@name='onComplete' and count(parameter)=0]"
		[Register ("onComplete", "()V", "GetOnCompleteHandler")]
		public abstract void OnComplete ();

		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='SinglePostCompleteSubscriber']/method[@name='onError' and count(parameter)=1 and parameter[1][@type='java.lang.Throwable']]"
		[Register ("onError", "(Ljava/lang/Throwable;)V", "GetOnError_Ljava_lang_Throwable_Handler")]
		public abstract void OnError (global::Java.Lang.Throwable p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='SinglePostCompleteSubscriber']/method[@name='onNext' and count(parameter)=1 and parameter[1][@type='java.lang.Object']]"
		[Register ("onNext", "(Ljava/lang/Object;)V", "GetOnNext_Ljava_lang_Object_Handler")]
		public abstract void OnNext (global::Java.Lang.Object p0);


		internal static new IntPtr java_class_handle;
		// Resolved once through FindClass, which caches it in java_class_handle. The new modifier
		// hides AtomicLong's class_ref so that field and method IDs here come from
		// SinglePostCompleteSubscriber itself.
		internal static new IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("io/reactivex/internal/subscribers/SinglePostCompleteSubscriber", ref java_class_handle);
			}
		}

		// Together with ThresholdType this names the Java class that the virtual wrappers below
		// call nonvirtually when a managed subclass is involved.
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (SinglePostCompleteSubscriber); }
		}

		// Used when a Java object already exists, for example by the invoker; transfer decides
		// whether this wrapper owns the reference.
		protected SinglePostCompleteSubscriber (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) 
		{
		}
		static IntPtr id_cancel;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='SinglePostCompleteSubscriber']/method[@name='cancel' and count(parameter)=0]"
		[Register ("cancel", "()V", "GetCancelHandler")]
		public virtual void Cancel ()
		{
			if (id_cancel == IntPtr.Zero)
				id_cancel = JNIEnv.GetMethodID (class_ref, "cancel", "()V");
			// Because this class is abstract, GetType() equals ThresholdType only for a wrapper
			// that reports its own type there, such as the invoker, and then the call dispatches
			// virtually to the Java object's cancel. A managed subclass, say one whose Cancel
			// override calls base.Cancel(), instead reaches the Java implementation nonvirtually.
			// A virtual call would hit the subclass's Java override, come back through n_Cancel
			// into the managed override and recurse.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_cancel);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "cancel", "()V"));
		}

		// Created once and held in a static field so the delegate is not garbage collected while
		// Java holds the native callback built from it.
		static System.Delegate cb_cancel;
		// Named as the connector in Cancel's Register attribute. CreateDelegate wraps n_Cancel so
		// exceptions thrown by a managed override are handled at the boundary rather than
		// unwinding through native frames.
		static System.Delegate GetCancelHandler ()
		{
			if (cb_cancel == null)
				cb_cancel = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr> (n_Cancel));
			return cb_cancel;
		}

		// Runs when Java calls cancel on an object backed by a managed subclass. It finds the
		// managed peer without taking the caller's reference (DoNotTransfer), then calls the
		// virtual Cancel so the override runs.
		static void n_Cancel (IntPtr jnienv, IntPtr native__this)
		{
			global::IO.Reactivex.Internal.Subscribers.SinglePostCompleteSubscriber __this = global::Java.Lang.Object.GetObject<global::IO.Reactivex.Internal.Subscribers.SinglePostCompleteSubscriber> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Cancel ();
		}

		static IntPtr id_ctor_Lorg_reactivestreams_Subscriber_;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='SinglePostCompleteSubscriber']/constructor[@name='SinglePostCompleteSubscriber' and count(parameter)=1 and parameter[1][@type='org.reactivestreams.Subscriber']]"
		[Register (".ctor", "(Lorg/reactivestreams/Subscriber;)V", "")]
		public unsafe SinglePostCompleteSubscriber (global::Org.Reactivestreams.ISubscriber actual)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Handle is already set only if a Java peer was bound during base construction;
			// returning then keeps a second Java object from being created.
			if (Handle != IntPtr.Zero)
				return;

			// actual is the single constructor argument, held in a stack array that lives only for
			// this constructor call.
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (actual);
			// A subclass instance takes this branch. The Java object is created from the
			// subclass's own registered Java type with the same (Subscriber) signature, so Java
			// calls to its overridden methods reach managed code.
			if (GetType () != typeof (SinglePostCompleteSubscriber)) {
				SetHandle (
						global::Android.Runtime.JNIEnv.StartCreateInstance (GetType (), "(Lorg/reactivestreams/Subscriber;)V", __args),
						JniHandleOwnership.TransferLocalRef);
				// Creation is split in two so that SetHandle ties the managed object to the new
				// Java object before the Java constructor runs, and a callback made from that
				// constructor can find its peer.
				global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "(Lorg/reactivestreams/Subscriber;)V", __args);
				return;
			}

			// Otherwise the constructor ID on this class is cached and the Java object is created
			// directly with it.
			if (id_ctor_Lorg_reactivestreams_Subscriber_ == IntPtr.Zero)
				id_ctor_Lorg_reactivestreams_Subscriber_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Lorg/reactivestreams/Subscriber;)V");
			SetHandle (
					global::Android.Runtime.JNIEnv.StartCreateInstance (class_ref, id_ctor_Lorg_reactivestreams_Subscriber_, __args),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lorg_reactivestreams_Subscriber_, __args);
		}

		static IntPtr id_complete_Ljava_lang_Object_;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='SinglePostCompleteSubscriber']/method[@name='complete' and count(parameter)=1 and parameter[1][@type='java.lang.Object']]"
		[Register ("complete", "(Ljava/lang/Object;)V", "")]
		protected unsafe void Complete (global::Java.Lang.Object n)
		{
			if (id_complete_Ljava_lang_Object_ == IntPtr.Zero)
				id_complete_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "complete", "(Ljava/lang/Object;)V");
			// n gets its own local reference, which the finally deletes even if the Java complete
			// throws; a null n is passed as a Java null.
			IntPtr native_n = JNIEnv.ToLocalJniHandle (n);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_n);
				// complete has no connector and no type check, so it always dispatches virtually
				// on the Java object. As a non-virtual protected method, it cannot be overridden
				// from C#.
				JNIEnv.CallVoidMethod  (Handle, id_complete_Ljava_lang_Object_, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_n);
			}
		}

		static IntPtr id_onDrop_Ljava_lang_Object_;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='SinglePostCompleteSubscriber']/method[@name='onDrop' and count(parameter)=1 and parameter[1][@type='java.lang.Object']]"
		[Register ("onDrop", "(Ljava/lang/Object;)V", "GetOnDrop_Ljava_lang_Object_Handler")]
		protected virtual unsafe void OnDrop (global::Java.Lang.Object n)
		{
			if (id_onDrop_Ljava_lang_Object_ == IntPtr.Zero)
				id_onDrop_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "onDrop", "(Ljava/lang/Object;)V");
			IntPtr native_n = JNIEnv.ToLocalJniHandle (n);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_n);
				// Same rule as Cancel: the invoker dispatches virtually, while a managed subclass
				// calls the Java onDrop nonvirtually so a base.OnDrop call from its override does
				// not loop back through n_OnDrop_Ljava_lang_Object_.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_onDrop_Ljava_lang_Object_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onDrop", "(Ljava/lang/Object;)V"), __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_n);
			}
		}

		static System.Delegate cb_onDrop_Ljava_lang_Object_;
		static System.Delegate GetOnDrop_Ljava_lang_Object_Handler ()
		{
			if (cb_onDrop_Ljava_lang_Object_ == null)
				cb_onDrop_Ljava_lang_Object_ = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, IntPtr> (n_OnDrop_Ljava_lang_Object_));
			return cb_onDrop_Ljava_lang_Object_;
		}

		// Java-to-managed entry for onDrop; both the object and the dropped item are wrapped
		// without taking over the caller's local references.
		static void n_OnDrop_Ljava_lang_Object_ (IntPtr jnienv, IntPtr native__this, IntPtr native_n)
		{
			global::IO.Reactivex.Internal.Subscribers.SinglePostCompleteSubscriber __this = global::Java.Lang.Object.GetObject<global::IO.Reactivex.Internal.Subscribers.SinglePostCompleteSubscriber> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Java.Lang.Object n = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_n, JniHandleOwnership.DoNotTransfer);
			__this.OnDrop (n);
		}

		static IntPtr id_onSubscribe_Lorg_reactivestreams_Subscription_;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='SinglePostCompleteSubscriber']/method[@name='onSubscribe' and count(parameter)=1 and parameter[1][@type='org.reactivestreams.Subscription']]"
		[Register ("onSubscribe", "(Lorg/reactivestreams/Subscription;)V", "GetOnSubscribe_Lorg_reactivestreams_Subscription_Handler")]
		public virtual unsafe void OnSubscribe (global::Org.Reactivestreams.ISubscription s)
		{
			if (id_onSubscribe_Lorg_reactivestreams_Subscription_ == IntPtr.Zero)
				id_onSubscribe_Lorg_reactivestreams_Subscription_ = JNIEnv.GetMethodID (class_ref, "onSubscribe", "(Lorg/reactivestreams/Subscription;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (s);
			// Same dispatch choice as Cancel and OnDrop; s is passed straight through JValue using
			// its current handle.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_onSubscribe_Lorg_reactivestreams_Subscription_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onSubscribe", "(Lorg/reactivestreams/Subscription;)V"), __args);
		}

		static System.Delegate cb_onSubscribe_Lorg_reactivestreams_Subscription_;
		static System.Delegate GetOnSubscribe_Lorg_reactivestreams_Subscription_Handler ()
		{
			if (cb_onSubscribe_Lorg_reactivestreams_Subscription_ == null)
				cb_onSubscribe_Lorg_reactivestreams_Subscription_ = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, IntPtr> (n_OnSubscribe_Lorg_reactivestreams_Subscription_));
			return cb_onSubscribe_Lorg_reactivestreams_Subscription_;
		}

		// Java-to-managed entry for onSubscribe, calling the possibly overridden managed
		// OnSubscribe with the wrapped subscription.
		static void n_OnSubscribe_Lorg_reactivestreams_Subscription_ (IntPtr jnienv, IntPtr native__this, IntPtr native_s)
		{
			global::IO.Reactivex.Internal.Subscribers.SinglePostCompleteSubscriber __this = global::Java.Lang.Object.GetObject<global::IO.Reactivex.Internal.Subscribers.SinglePostCompleteSubscriber> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Org.Reactivestreams.ISubscription s = global::Java.Lang.Object.GetObject<global::Org.Reactivestreams.ISubscription> (native_s, JniHandleOwnership.DoNotTransfer);
			__this.OnSubscribe (s);
		}

		static IntPtr id_request_J;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='SinglePostCompleteSubscriber']/method[@name='request' and count(parameter)=1 and parameter[1][@type='long']]"
		[Register ("request", "(J)V", "")]
		public unsafe void Request (long n)
		{
			if (id_request_J == IntPtr.Zero)
				id_request_J = JNIEnv.GetMethodID (class_ref, "request", "(J)V");
			// request has no connector and is not virtual here, so managed code cannot override
			// it. n goes by value as a Java long, and the call always dispatches virtually.
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (n);
			JNIEnv.CallVoidMethod  (Handle, id_request_J, __args);
		}

		// OnComplete, OnError and OnNext are abstract in managed code. Their Register attributes
		// name these handler getters, which let Java reach the subclass implementations.
		static System.Delegate cb_onComplete;
		static System.Delegate GetOnCompleteHandler ()
		{
			if (cb_onComplete == null)
				cb_onComplete = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr> (n_OnComplete));
			return cb_onComplete;
		}

		// Resolves the managed peer and calls its abstract OnComplete, so the subclass's
		// implementation runs.
		static void n_OnComplete (IntPtr jnienv, IntPtr native__this)
		{
			global::IO.Reactivex.Internal.Subscribers.SinglePostCompleteSubscriber __this = global::Java.Lang.Object.GetObject<global::IO.Reactivex.Internal.Subscribers.SinglePostCompleteSubscriber> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.OnComplete ();
		}

		static System.Delegate cb_onError_Ljava_lang_Throwable_;
		static System.Delegate GetOnError_Ljava_lang_Throwable_Handler ()
		{
			if (cb_onError_Ljava_lang_Throwable_ == null)
				cb_onError_Ljava_lang_Throwable_ = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, IntPtr> (n_OnError_Ljava_lang_Throwable_));
			return cb_onError_Ljava_lang_Throwable_;
		}

		// Wraps the Throwable without taking ownership of the caller's reference before handing it
		// to OnError.
		static void n_OnError_Ljava_lang_Throwable_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::IO.Reactivex.Internal.Subscribers.SinglePostCompleteSubscriber __this = global::Java.Lang.Object.GetObject<global::IO.Reactivex.Internal.Subscribers.SinglePostCompleteSubscriber> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Java.Lang.Throwable p0 = global::Java.Lang.Object.GetObject<global::Java.Lang.Throwable> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnError (p0);
		}

		static System.Delegate cb_onNext_Ljava_lang_Object_;
		static System.Delegate GetOnNext_Ljava_lang_Object_Handler ()
		{
			if (cb_onNext_Ljava_lang_Object_ == null)
				cb_onNext_Ljava_lang_Object_ = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, IntPtr> (n_OnNext_Ljava_lang_Object_));
			return cb_onNext_Ljava_lang_Object_;
		}

		// Same path for onNext: the item is wrapped as a Java.Lang.Object and passed to the
		// subclass's OnNext.
		static void n_OnNext_Ljava_lang_Object_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::IO.Reactivex.Internal.Subscribers.SinglePostCompleteSubscriber __this = global::Java.Lang.Object.GetObject<global::IO.Reactivex.Internal.Subscribers.SinglePostCompleteSubscriber> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Java.Lang.Object p0 = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnNext (p0);
		}

	}
}
