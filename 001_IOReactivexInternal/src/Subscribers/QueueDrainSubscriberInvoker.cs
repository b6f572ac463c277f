/*
 * Lets managed code call the four subscriber callbacks on a Java object of the abstract
 * QueueDrainSubscriber type when that object's concrete Java class has no managed counterpart.
 * Each override looks up its Java method ID once against the base's class_ref. It then makes a
 * virtual JNI call on Handle, so the wrapped object's own Java implementation runs. Instances wrap
 * an existing handle passed to the constructor.
 */
using System;
using Android.Runtime;

namespace IO.Reactivex.Internal.Subscribers
{
	// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='QueueDrainSubscriber']"
	[global::Android.Runtime.Register ("io/reactivex/internal/subscribers/QueueDrainSubscriber", DoNotGenerateAcw=true)]
	internal partial class QueueDrainSubscriberInvoker : global::IO.Reactivex.Internal.Subscribers.QueueDrainSubscriber {

		/// <summary>
		/// Method IDs are kept in statics because they stay valid while the Java class is loaded.
		/// Zero means not yet looked up, and a concurrent second lookup only repeats the work.
		/// </summary>
		static IntPtr id_onComplete;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='QueueDrainSubscriber']/method[@name='onComplete' and count(parameter)=0]"
		[Register ("onComplete", "()V", "GetOnCompleteHandler")]
		public override void OnComplete ()
		{
			if (id_onComplete == IntPtr.Zero)
				id_onComplete = JNIEnv.GetMethodID (class_ref, "onComplete", "()V");
			// CallVoidMethod dispatches virtually, so the concrete Java class's onComplete runs
			// rather than the abstract declaration.
			JNIEnv.CallVoidMethod  (Handle, id_onComplete);
		}

		static IntPtr id_onError_Ljava_lang_Throwable_;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='QueueDrainSubscriber']/method[@name='onError' and count(parameter)=1 and parameter[1][@type='java.lang.Throwable']]"
		[Register ("onError", "(Ljava/lang/Throwable;)V", "GetOnError_Ljava_lang_Throwable_Handler")]
		public override unsafe void OnError (global::Java.Lang.Throwable p0)
		{
			if (id_onError_Ljava_lang_Throwable_ == IntPtr.Zero)
				id_onError_Ljava_lang_Throwable_ = JNIEnv.GetMethodID (class_ref, "onError", "(Ljava/lang/Throwable;)V");
			// The one-element argument array lives on the stack only for this call, and JValue
			// carries p0's current JNI handle into it.
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod  (Handle, id_onError_Ljava_lang_Throwable_, __args);
		}

		static IntPtr id_onSubscribe_Lorg_reactivestreams_Subscription_;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='QueueDrainSubscriber']/method[@name='onSubscribe' and count(parameter)=1 and parameter[1][@type='org.reactivestreams.Subscription']]"
		[Register ("onSubscribe", "(Lorg/reactivestreams/Subscription;)V", "GetOnSubscribe_Lorg_reactivestreams_Subscription_Handler")]
		public override unsafe void OnSubscribe (global::Org.Reactivestreams.ISubscription s)
		{
			if (id_onSubscribe_Lorg_reactivestreams_Subscription_ == IntPtr.Zero)
				id_onSubscribe_Lorg_reactivestreams_Subscription_ = JNIEnv.GetMethodID (class_ref, "onSubscribe", "(Lorg/reactivestreams/Subscription;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (s);
			JNIEnv.CallVoidMethod  (Handle, id_onSubscribe_Lorg_reactivestreams_Subscription_, __args);
		}

		static IntPtr id_onNext_Ljava_lang_Object_;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='QueueDrainSubscriber']/method[@name='onNext' and count(parameter)=1 and parameter[1][@type='java.lang.Object']]"
		[Register ("onNext", "(Ljava/lang/Object;)V", "GetOnNext_Ljava_lang_Object_Handler")]
		public override unsafe void OnNext (global::Java.Lang.Object p0)
		{
			if (id_onNext_Ljava_lang_Object_ == IntPtr.Zero)
				id_onNext_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "onNext", "(Ljava/lang/Object;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod  (Handle, id_onNext_Ljava_lang_Object_, __args);
		}

		#region instance

		/// <summary>
		/// Wraps an existing Java reference; transfer decides whether this wrapper takes over and
		/// later releases that reference or leaves it with the caller.
		/// </summary>
		public QueueDrainSubscriberInvoker (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (handle, transfer)
		{
		}

		/// <summary>
		/// Reporting the invoker type here means base members that compare GetType() with
		/// ThresholdType treat this wrapper as the exact type and call Java virtually.
		/// </summary>
		protected override System.Type ThresholdType {
			get { return typeof (QueueDrainSubscriberInvoker); }
		}
		#endregion
	}
}
