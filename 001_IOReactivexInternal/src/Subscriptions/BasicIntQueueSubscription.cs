/*
 * Binds a Java class to .NET so that Java calls to its abstract queue and subscription methods
 * land in managed overrides. The class extends AtomicInteger and implements ISubscription. For
 * each member, the Register attribute names a Java method, its JNI signature and a static
 * Get…Handler. The runtime calls that handler by name to obtain a delegate for the n_… method.
 * Each n_… method finds the managed object behind the Java reference and calls the abstract
 * member, so a managed subclass only overrides the abstract members. The delegates and the class
 * handle are built once and then reused by every instance.
 */
using System;
using Android.Runtime;

namespace IO.Reactivex.Internal.Subscriptions {

	// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.subscriptions']/class[@name='BasicIntQueueSubscription']"
	[global::Android.Runtime.Register ("io/reactivex/internal/subscriptions/BasicIntQueueSubscription", DoNotGenerateAcw=true)]
	[global::Java.Interop.JavaTypeParameters (new string [] {"T"})]
	public abstract partial class BasicIntQueueSubscription : global::Java.Util.Concurrent.Atomic.AtomicInteger, global::Org.Reactivestreams.ISubscription {

		// Own class handle, separate from AtomicInteger's.
		internal static IntPtr java_class_handle;
		// FindClass fills java_class_handle through the ref on the first lookup and returns the
		// stored handle on later lookups.
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("io/reactivex/internal/subscriptions/BasicIntQueueSubscription", ref java_class_handle);
			}
		}

		// This and ThresholdType report this class's own Java class and managed type to the
		// binding runtime, so members declared here resolve against BasicIntQueueSubscription
		// rather than AtomicInteger.
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (BasicIntQueueSubscription); }
		}

		// The runtime uses this constructor to wrap a Java object that already exists; transfer
		// says whether the wrapper takes over the given reference.
		protected BasicIntQueueSubscription (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// The queue and subscription methods are abstract in Java; each subclass binds them to its
		// own Java class. The handlers below route Java calls into a managed override.

		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscriptions']/class[@name='BasicIntQueueSubscription']/method[@name='isEmpty' and count(parameter)=0]"
		public abstract bool IsEmpty {
			// "()Z" is the JNI signature for no arguments and a boolean result; GetIsEmptyHandler
			// must keep the name written here, because it is looked up by that string.
			[Register ("isEmpty", "()Z", "GetIsEmptyHandler")] get;
		}

		static Delegate cb_isEmpty;
#pragma warning disable 0169
		// The delegate is created on the first request and kept in cb_isEmpty, so every instance
		// shares one wrapper around n_IsEmpty.
		static Delegate GetIsEmptyHandler ()
		{
			if (cb_isEmpty == null)
				cb_isEmpty = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsEmpty);
			return cb_isEmpty;
		}

		// DoNotTransfer because native__this belongs to the JNI call, so the managed wrapper must
		// not release it.
		static bool n_IsEmpty (IntPtr jnienv, IntPtr native__this)
		{
			global::IO.Reactivex.Internal.Subscriptions.BasicIntQueueSubscription __this = global::Java.Lang.Object.GetObject<global::IO.Reactivex.Internal.Subscriptions.BasicIntQueueSubscription> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsEmpty;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscriptions']/class[@name='BasicIntQueueSubscription']/method[@name='cancel' and count(parameter)=0]"
		[Register ("cancel", "()V", "GetCancelHandler")]
		public abstract void Cancel ();

		static Delegate cb_cancel;
#pragma warning disable 0169
		// "()V" means no arguments and no result; the same create-once pattern as
		// GetIsEmptyHandler applies.
		static Delegate GetCancelHandler ()
		{
			if (cb_cancel == null)
				cb_cancel = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Cancel);
			return cb_cancel;
		}

		static void n_Cancel (IntPtr jnienv, IntPtr native__this)
		{
			global::IO.Reactivex.Internal.Subscriptions.BasicIntQueueSubscription __this = global::Java.Lang.Object.GetObject<global::IO.Reactivex.Internal.Subscriptions.BasicIntQueueSubscription> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Cancel ();
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscriptions']/class[@name='BasicIntQueueSubscription']/method[@name='clear' and count(parameter)=0]"
		[Register ("clear", "()V", "GetClearHandler")]
		public abstract void Clear ();

		static Delegate cb_clear;
#pragma warning disable 0169
		// Cached exactly like the other handlers; n_Clear only forwards to the managed Clear
		// override.
		static Delegate GetClearHandler ()
		{
			if (cb_clear == null)
				cb_clear = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Clear);
			return cb_clear;
		}

		static void n_Clear (IntPtr jnienv, IntPtr native__this)
		{
			global::IO.Reactivex.Internal.Subscriptions.BasicIntQueueSubscription __this = global::Java.Lang.Object.GetObject<global::IO.Reactivex.Internal.Subscriptions.BasicIntQueueSubscription> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Clear ();
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscriptions']/class[@name='BasicIntQueueSubscription']/method[@name='poll' and count(parameter)=0]"
		[Register ("poll", "()Ljava/lang/Object;", "GetPollHandler")]
		public abstract global::Java.Lang.Object Poll ();

		static Delegate cb_poll;
#pragma warning disable 0169
		// T exists only in JavaTypeParameters, and Java erases it, so poll's signature returns
		// java.lang.Object and the managed Poll returns Java.Lang.Object.
		static Delegate GetPollHandler ()
		{
			if (cb_poll == null)
				cb_poll = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_Poll);
			return cb_poll;
		}

		// The item goes back to Java as a new local reference, which Java then owns.
		static IntPtr n_Poll (IntPtr jnienv, IntPtr native__this)
		{
			global::IO.Reactivex.Internal.Subscriptions.BasicIntQueueSubscription __this = global::Java.Lang.Object.GetObject<global::IO.Reactivex.Internal.Subscriptions.BasicIntQueueSubscription> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.Poll ());
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscriptions']/class[@name='BasicIntQueueSubscription']/method[@name='request' and count(parameter)=1 and parameter[1][@type='long']]"
		[Register ("request", "(J)V", "GetRequest_JHandler")]
		public abstract void Request (long p0);

		static Delegate cb_request_J;
#pragma warning disable 0169
		// In "(J)V", J is the JNI code for a Java long, which matches the C# long parameter.
		static Delegate GetRequest_JHandler ()
		{
			if (cb_request_J == null)
				cb_request_J = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, long>) n_Request_J);
			return cb_request_J;
		}

		// p0 goes to the override unchanged, with no range check on this side.
		static void n_Request_J (IntPtr jnienv, IntPtr native__this, long p0)
		{
			global::IO.Reactivex.Internal.Subscriptions.BasicIntQueueSubscription __this = global::Java.Lang.Object.GetObject<global::IO.Reactivex.Internal.Subscriptions.BasicIntQueueSubscription> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Request (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscriptions']/class[@name='BasicIntQueueSubscription']/method[@name='requestFusion' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("requestFusion", "(I)I", "GetRequestFusion_IHandler")]
		public abstract int RequestFusion (int p0);

		static Delegate cb_requestFusion_I;
#pragma warning disable 0169
		// "(I)I" takes an int and returns an int; n_RequestFusion_I hands the override's result
		// straight back to Java.
		static Delegate GetRequestFusion_IHandler ()
		{
			if (cb_requestFusion_I == null)
				cb_requestFusion_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, int>) n_RequestFusion_I);
			return cb_requestFusion_I;
		}

		static int n_RequestFusion_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::IO.Reactivex.Internal.Subscriptions.BasicIntQueueSubscription __this = global::Java.Lang.Object.GetObject<global::IO.Reactivex.Internal.Subscriptions.BasicIntQueueSubscription> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.RequestFusion (p0);
		}
#pragma warning restore 0169
	}
}
