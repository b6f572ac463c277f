using System;
using Android.Runtime;

namespace IO.Reactivex.Internal.Subscriptions {

	// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.subscriptions']/class[@name='SubscriptionArbiter']"
	[global::Android.Runtime.Register ("io/reactivex/internal/subscriptions/SubscriptionArbiter", DoNotGenerateAcw=true)]
	public partial class SubscriptionArbiter : global::Java.Util.Concurrent.Atomic.AtomicInteger, global::Org.Reactivestreams.ISubscription {

		// Own class handle, separate from AtomicInteger's.
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("io/reactivex/internal/subscriptions/SubscriptionArbiter", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (SubscriptionArbiter); }
		}

		// Wrapping constructor; the arbiters 001 binds (ConcatMapInner, WhenSourceSubscriber) are
		// created by Java and only wrapped here.
		protected SubscriptionArbiter (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		static IntPtr id_cancel;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscriptions']/class[@name='SubscriptionArbiter']/method[@name='cancel' and count(parameter)=0]"
		[Register ("cancel", "()V", "GetCancelHandler")]
		public virtual void Cancel ()
		{
			if (id_cancel == IntPtr.Zero)
				id_cancel = JNIEnv.GetMethodID (class_ref, "cancel", "()V");
			// A managed subclass takes the nonvirtual path, so the call does not come back into its
			// own override.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_cancel);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "cancel", "()V"));
		}

		static Delegate cb_cancel;
#pragma warning disable 0169
		static Delegate GetCancelHandler ()
		{
			if (cb_cancel == null)
				cb_cancel = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Cancel);
			return cb_cancel;
		}

		static void n_Cancel (IntPtr jnienv, IntPtr native__this)
		{
			global::IO.Reactivex.Internal.Subscriptions.SubscriptionArbiter __this = global::Java.Lang.Object.GetObject<global::IO.Reactivex.Internal.Subscriptions.SubscriptionArbiter> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Cancel ();
		}
#pragma warning restore 0169

		static IntPtr id_request_J;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscriptions']/class[@name='SubscriptionArbiter']/method[@name='request' and count(parameter)=1 and parameter[1][@type='long']]"
		[Register ("request", "(J)V", "")]
		public unsafe void Request (long n)
		{
			if (id_request_J == IntPtr.Zero)
				id_request_J = JNIEnv.GetMethodID (class_ref, "request", "(J)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (n);
			JNIEnv.CallVoidMethod  (Handle, id_request_J, __args);
		}
	}
}
