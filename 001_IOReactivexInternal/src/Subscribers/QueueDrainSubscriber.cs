/*
 * Binds an abstract Java subscriber whose four signals, onSubscribe, onNext, onError and
 * onComplete, are all implemented on the managed side. For each signal, the Register attribute
 * names a Get…Handler method. The runtime calls that method to get a cached delegate when it
 * registers native methods, and Java then calls the matching static n_ method. The n_ method wraps
 * the JNI handles as managed objects without taking ownership and calls the subclass override. The
 * class_ref declared here hides the one in the padded base classes, so these registrations and
 * lookups target this Java class.
 */
using System;
using Android.Runtime;

namespace IO.Reactivex.Internal.Subscribers
{
	// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='QueueDrainSubscriber']"
	// The end of the QueueDrainSubscriberPad0 -> Wip -> Pad2 -> Pad3 -> Pad4 chain. The subscriber
	// signals are abstract in Java; QueueDrainSubscriberInvoker binds them for Java instances.
	[global::Android.Runtime.Register ("io/reactivex/internal/subscribers/QueueDrainSubscriber", DoNotGenerateAcw=true)]
	[global::Java.Interop.JavaTypeParameters (new string [] {"T", "U", "V"})]
	public abstract partial class QueueDrainSubscriber : global::IO.Reactivex.Internal.Subscribers.QueueDrainSubscriberPad4, global::IO.Reactivex.IFlowableSubscriber {

		/// <summary>
		/// Own class handle, hidden from the base so lookups resolve this Java class rather than
		/// the parent. QueueDrainSubscriberInvoker reads it too.
		/// </summary>
		internal static new IntPtr java_class_handle;
		// The new modifier hides the base property, so code in this class resolves
		// QueueDrainSubscriber, not the padding class it inherits from.
		internal static new IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("io/reactivex/internal/subscribers/QueueDrainSubscriber", ref java_class_handle);
			}
		}

		// Report this class, not the padded base, as the bound Java class and managed type.
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (QueueDrainSubscriber); }
		}

		// Wraps an existing Java object. Subclasses pass the reference and the ownership mode
		// through to the padded base.
		protected QueueDrainSubscriber (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='QueueDrainSubscriber']/method[@name='onComplete' and count(parameter)=0]"
		[Register ("onComplete", "()V", "GetOnCompleteHandler")]
		public abstract void OnComplete ();

		// A static field keeps the onComplete callback alive while Java can still invoke it.
		static Delegate cb_onComplete;
#pragma warning disable 0169
		// The runtime calls this when it registers onComplete, and the delegate is built on the
		// first request only.
		static Delegate GetOnCompleteHandler ()
		{
			if (cb_onComplete == null)
				cb_onComplete = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnComplete);
			return cb_onComplete;
		}

		static void n_OnComplete (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer: the reference is owned by Java's calling frame, so the peer lookup
			// must not release it.
			global::IO.Reactivex.Internal.Subscribers.QueueDrainSubscriber __this = global::Java.Lang.Object.GetObject<global::IO.Reactivex.Internal.Subscribers.QueueDrainSubscriber> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The managed override handles completion. This class has no Java-side body for it to
			// call.
			__this.OnComplete ();
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='QueueDrainSubscriber']/method[@name='onError' and count(parameter)=1 and parameter[1][@type='java.lang.Throwable']]"
		[Register ("onError", "(Ljava/lang/Throwable;)V", "GetOnError_Ljava_lang_Throwable_Handler")]
		public abstract void OnError (global::Java.Lang.Throwable p0);

		// Cached onError callback, created on first use.
		static Delegate cb_onError_Ljava_lang_Throwable_;
#pragma warning disable 0169
		static Delegate GetOnError_Ljava_lang_Throwable_Handler ()
		{
			if (cb_onError_Ljava_lang_Throwable_ == null)
				cb_onError_Ljava_lang_Throwable_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnError_Ljava_lang_Throwable_);
			return cb_onError_Ljava_lang_Throwable_;
		}

		static void n_OnError_Ljava_lang_Throwable_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::IO.Reactivex.Internal.Subscribers.QueueDrainSubscriber __this = global::Java.Lang.Object.GetObject<global::IO.Reactivex.Internal.Subscribers.QueueDrainSubscriber> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Wrapped without taking ownership. A zero native_p0 becomes a null p0.
			global::Java.Lang.Throwable p0 = global::Java.Lang.Object.GetObject<global::Java.Lang.Throwable> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnError (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='QueueDrainSubscriber']/method[@name='onNext' and count(parameter)=1 and parameter[1][@type='T']]"
		[Register ("onNext", "(Ljava/lang/Object;)V", "GetOnNext_Ljava_lang_Object_Handler")]
		public abstract void OnNext (global::Java.Lang.Object p0);

		// The onNext callback is held statically so that it outlives every call Java makes through
		// it.
		static Delegate cb_onNext_Ljava_lang_Object_;
#pragma warning disable 0169
		static Delegate GetOnNext_Ljava_lang_Object_Handler ()
		{
			if (cb_onNext_Ljava_lang_Object_ == null)
				cb_onNext_Ljava_lang_Object_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnNext_Ljava_lang_Object_);
			return cb_onNext_Ljava_lang_Object_;
		}

		// Java calls this for each item, so each call wraps the item without copying or owning its
		// reference.
		static void n_OnNext_Ljava_lang_Object_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::IO.Reactivex.Internal.Subscribers.QueueDrainSubscriber __this = global::Java.Lang.Object.GetObject<global::IO.Reactivex.Internal.Subscribers.QueueDrainSubscriber> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Java.Lang.Object p0 = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_p0, JniHandleOwnership.DoNotTransfer);
			// The item goes to the subclass override, which decides what happens to it.
			__this.OnNext (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='QueueDrainSubscriber']/method[@name='onSubscribe' and count(parameter)=1 and parameter[1][@type='org.reactivestreams.Subscription']]"
		[Register ("onSubscribe", "(Lorg/reactivestreams/Subscription;)V", "GetOnSubscribe_Lorg_reactivestreams_Subscription_Handler")]
		public abstract void OnSubscribe (global::Org.Reactivestreams.ISubscription p0);

		// Cached onSubscribe callback, reused after its first creation.
		static Delegate cb_onSubscribe_Lorg_reactivestreams_Subscription_;
#pragma warning disable 0169
		static Delegate GetOnSubscribe_Lorg_reactivestreams_Subscription_Handler ()
		{
			if (cb_onSubscribe_Lorg_reactivestreams_Subscription_ == null)
				cb_onSubscribe_Lorg_reactivestreams_Subscription_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnSubscribe_Lorg_reactivestreams_Subscription_);
			return cb_onSubscribe_Lorg_reactivestreams_Subscription_;
		}

		static void n_OnSubscribe_Lorg_reactivestreams_Subscription_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::IO.Reactivex.Internal.Subscribers.QueueDrainSubscriber __this = global::Java.Lang.Object.GetObject<global::IO.Reactivex.Internal.Subscribers.QueueDrainSubscriber> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The subscription is wrapped through the ISubscription interface type without taking
			// ownership. A zero handle gives null.
			global::Org.Reactivestreams.ISubscription p0 = global::Java.Lang.Object.GetObject<global::Org.Reactivestreams.ISubscription> (native_p0, JniHandleOwnership.DoNotTransfer);
			// Hands the upstream subscription to the override. Any request for items has to come
			// from there.
			__this.OnSubscribe (p0);
		}
#pragma warning restore 0169
	}
}
