using System;
using Android.Runtime;

namespace IO.Reactivex.Internal.Subscriptions {

	// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.subscriptions']/class[@name='DeferredScalarSubscription']"
	[global::Android.Runtime.Register ("io/reactivex/internal/subscriptions/DeferredScalarSubscription", DoNotGenerateAcw=true)]
	[global::Java.Interop.JavaTypeParameters (new string [] {"T"})]
	public partial class DeferredScalarSubscription : global::IO.Reactivex.Internal.Subscriptions.BasicIntQueueSubscription {

		// Own class handle, separate from BasicIntQueueSubscription's.
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("io/reactivex/internal/subscriptions/DeferredScalarSubscription", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (DeferredScalarSubscription); }
		}

		// Wrapping constructor; the subscribers built on this class (CountSubscriber,
		// TakeLastOneSubscriber, ParallelReduceFullMainSubscriber) are created by Java.
		protected DeferredScalarSubscription (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Each method below is implemented by this Java class. A managed subclass takes the
		// nonvirtual path, so a call does not come back into its own override.

		static IntPtr id_isEmpty;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscriptions']/class[@name='DeferredScalarSubscription']/method[@name='isEmpty' and count(parameter)=0]"
		public override bool IsEmpty {
			[Register ("isEmpty", "()Z", "GetIsEmptyHandler")]
			get {
				if (id_isEmpty == IntPtr.Zero)
					id_isEmpty = JNIEnv.GetMethodID (class_ref, "isEmpty", "()Z");
				if (GetType () == ThresholdType)
					return JNIEnv.CallBooleanMethod  (Handle, id_isEmpty);
				else
					return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "isEmpty", "()Z"));
			}
		}

		static IntPtr id_cancel;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscriptions']/class[@name='DeferredScalarSubscription']/method[@name='cancel' and count(parameter)=0]"
		[Register ("cancel", "()V", "GetCancelHandler")]
		public override void Cancel ()
		{
			if (id_cancel == IntPtr.Zero)
				id_cancel = JNIEnv.GetMethodID (class_ref, "cancel", "()V");
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_cancel);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "cancel", "()V"));
		}

		static IntPtr id_clear;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscriptions']/class[@name='DeferredScalarSubscription']/method[@name='clear' and count(parameter)=0]"
		[Register ("clear", "()V", "GetClearHandler")]
		public override void Clear ()
		{
			if (id_clear == IntPtr.Zero)
				id_clear = JNIEnv.GetMethodID (class_ref, "clear", "()V");
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_clear);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "clear", "()V"));
		}

		static IntPtr id_poll;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscriptions']/class[@name='DeferredScalarSubscription']/method[@name='poll' and count(parameter)=0]"
		[Register ("poll", "()Ljava/lang/Object;", "GetPollHandler")]
		public override global::Java.Lang.Object Poll ()
		{
			if (id_poll == IntPtr.Zero)
				id_poll = JNIEnv.GetMethodID (class_ref, "poll", "()Ljava/lang/Object;");
			// The returned local reference is owned by the wrapper; a Java null gives null.
			if (GetType () == ThresholdType)
				return global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (JNIEnv.CallObjectMethod  (Handle, id_poll), JniHandleOwnership.TransferLocalRef);
			else
				return global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "poll", "()Ljava/lang/Object;")), JniHandleOwnership.TransferLocalRef);
		}

		static IntPtr id_request_J;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscriptions']/class[@name='DeferredScalarSubscription']/method[@name='request' and count(parameter)=1 and parameter[1][@type='long']]"
		[Register ("request", "(J)V", "GetRequest_JHandler")]
		public override unsafe void Request (long n)
		{
			if (id_request_J == IntPtr.Zero)
				id_request_J = JNIEnv.GetMethodID (class_ref, "request", "(J)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (n);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_request_J, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "request", "(J)V"), __args);
		}

		static IntPtr id_requestFusion_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscriptions']/class[@name='DeferredScalarSubscription']/method[@name='requestFusion' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("requestFusion", "(I)I", "GetRequestFusion_IHandler")]
		public override unsafe int RequestFusion (int mode)
		{
			if (id_requestFusion_I == IntPtr.Zero)
				id_requestFusion_I = JNIEnv.GetMethodID (class_ref, "requestFusion", "(I)I");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (mode);
			if (GetType () == ThresholdType)
				return JNIEnv.CallIntMethod  (Handle, id_requestFusion_I, __args);
			else
				return JNIEnv.CallNonvirtualIntMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "requestFusion", "(I)I"), __args);
		}
	}
}
