/*
 * Exposes the Java class registered as FlowableTakePublisher to managed code. Unlike the two
 * operators above, it derives directly from Flowable and is built from any Publisher plus a long
 * limit rather than from a Flowable source. The constructor creates and binds the Java object, and
 * SubscribeActual forwards a subscriber to it through JNI.
 */
using System;
using Java.Interop;
using Android.Runtime;

namespace IO.Reactivex.Internal.Operators.Flowable {
	// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTakePublisher']"
	[global::Android.Runtime.Register ("io/reactivex/internal/operators/flowable/FlowableTakePublisher", DoNotGenerateAcw=true)]
	[global::Java.Interop.JavaTypeParameters (new string [] {"T"})]
	public sealed class FlowableTakePublisher : global::IO.Reactivex.Flowable {

		// FindClass fills this on the first read of class_ref and reuses it afterward; it hides
		// Flowable's field so this type resolves its own Java class.
		internal static new IntPtr java_class_handle;
		internal static new IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableTakePublisher", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (FlowableTakePublisher); }
		}

		// Wraps an existing Java object; transfer states whether this instance takes over the
		// reference.
		internal FlowableTakePublisher (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// "(Lorg/reactivestreams/Publisher;J)V" means one Publisher, one long and a void return,
		// so limit must stay a C# long to match.
		static IntPtr id_ctor_Lorg_reactivestreams_Publisher_J;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTakePublisher']/constructor[@name='FlowableTakePublisher' and count(parameter)=2 and parameter[1][@type='org.reactivestreams.Publisher&lt;T&gt;'] and parameter[2][@type='long']]"
		[Register (".ctor", "(Lorg/reactivestreams/Publisher;J)V", "")]
		public unsafe FlowableTakePublisher (global::Org.Reactivestreams.IPublisher source, long limit) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Construction stops if a Java object is already bound, so no second one is created.
			if (Handle != IntPtr.Zero)
				return;

			// Two slots in signature order: the Publisher's handle, then limit as a Java long.
			JValue *__args = stackalloc JValue [2];
			__args [0] = new JValue (source);
			__args [1] = new JValue (limit);
			if (GetType () != typeof (FlowableTakePublisher)) {
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "(Lorg/reactivestreams/Publisher;J)V", __args),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "(Lorg/reactivestreams/Publisher;J)V", __args);
				return;
			}

			if (id_ctor_Lorg_reactivestreams_Publisher_J == IntPtr.Zero)
				id_ctor_Lorg_reactivestreams_Publisher_J = JNIEnv.GetMethodID (class_ref, "<init>", "(Lorg/reactivestreams/Publisher;J)V");
			// The object is allocated, then bound here with ownership of its local reference, then
			// constructed, so this instance is bound before the Java constructor runs.
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor_Lorg_reactivestreams_Publisher_J, __args),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lorg_reactivestreams_Publisher_J, __args);
		}

		static IntPtr id_subscribeActual_Lorg_reactivestreams_Subscriber_;
		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='FlowableTakePublisher']/method[@name='subscribeActual' and count(parameter)=1 and parameter[1][@type='org.reactivestreams.Subscriber&lt;? super T&gt;']]"
		[Register ("subscribeActual", "(Lorg/reactivestreams/Subscriber;)V", "")]
		public override unsafe void SubscribeActual (global::Org.Reactivestreams.ISubscriber s)
		{
			// Looked up once; the call dispatches virtually to the Java subscribeActual.
			if (id_subscribeActual_Lorg_reactivestreams_Subscriber_ == IntPtr.Zero)
				id_subscribeActual_Lorg_reactivestreams_Subscriber_ = JNIEnv.GetMethodID (class_ref, "subscribeActual", "(Lorg/reactivestreams/Subscriber;)V");

			JValue *__args = stackalloc JValue [1];
			__args [0] = new JValue (s);
			JNIEnv.CallVoidMethod  (Handle, id_subscribeActual_Lorg_reactivestreams_Subscriber_, __args);
		}
	}
}
