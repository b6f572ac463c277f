/*
 * Makes the abstract SinglePostCompleteSubscriber usable for a Java object whose concrete class
 * has no managed subclass, by implementing the three abstract callbacks as virtual JNI calls on
 * Handle. Method IDs come from the base's class_ref, and Java's virtual dispatch picks the
 * concrete class's implementation. Because ThresholdType reports this invoker type, the inherited
 * Cancel, OnDrop and OnSubscribe also take their virtual-call branch.
 */
using System;
using Android.Runtime;

namespace IO.Reactivex.Internal.Subscribers
{
	// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='SinglePostCompleteSubscriber']"
	[global::Android.Runtime.Register ("io/reactivex/internal/subscribers/SinglePostCompleteSubscriber", DoNotGenerateAcw=true)]
	internal partial class SinglePostCompleteSubscriberInvoker : global::IO.Reactivex.Internal.Subscribers.SinglePostCompleteSubscriber {

		/// <summary>
		/// These method-ID statics belong to the invoker, separate from the base class's callback
		/// delegates, and are resolved on first call.
		/// </summary>
		static IntPtr id_onComplete;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='SinglePostCompleteSubscriber']/method[@name='onComplete' and count(parameter)=0]"
		[Register ("onComplete", "()V", "GetOnCompleteHandler")]
		public override void OnComplete ()
		{
			if (id_onComplete == IntPtr.Zero)
				id_onComplete = JNIEnv.GetMethodID (class_ref, "onComplete", "()V");
			JNIEnv.CallVoidMethod  (Handle, id_onComplete);
		}

		static IntPtr id_onError_Ljava_lang_Throwable_;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='SinglePostCompleteSubscriber']/method[@name='onError' and count(parameter)=1 and parameter[1][@type='java.lang.Throwable']]"
		[Register ("onError", "(Ljava/lang/Throwable;)V", "GetOnError_Ljava_lang_Throwable_Handler")]
		public override unsafe void OnError (global::Java.Lang.Throwable p0)
		{
			if (id_onError_Ljava_lang_Throwable_ == IntPtr.Zero)
				id_onError_Ljava_lang_Throwable_ = JNIEnv.GetMethodID (class_ref, "onError", "(Ljava/lang/Throwable;)V");
			// One-element stack array holding p0's handle; it lives only for the call.
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod  (Handle, id_onError_Ljava_lang_Throwable_, __args);
		}

		static IntPtr id_onNext_Ljava_lang_Object_;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='SinglePostCompleteSubscriber']/method[@name='onNext' and count(parameter)=1 and parameter[1][@type='java.lang.Object']]"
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
		/// Built around an existing Java reference, with ownership following transfer.
		/// </summary>
		public SinglePostCompleteSubscriberInvoker (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (handle, transfer)
		{
		}

		/// <summary>
		/// Makes GetType() equal ThresholdType for this wrapper, which selects the virtual branch
		/// in the inherited base methods.
		/// </summary>
		protected override System.Type ThresholdType {
			get { return typeof (SinglePostCompleteSubscriberInvoker); }
		}
		#endregion
	}
}
