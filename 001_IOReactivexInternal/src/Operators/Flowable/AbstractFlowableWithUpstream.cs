using System;
using Android.Runtime;

namespace IO.Reactivex.Internal.Operators.Flowable {

	// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.operators.flowable']/class[@name='AbstractFlowableWithUpstream']"
	[global::Android.Runtime.Register ("io/reactivex/internal/operators/flowable/AbstractFlowableWithUpstream", DoNotGenerateAcw=true)]
	[global::Java.Interop.JavaTypeParameters (new string [] {"T", "R"})]
	public abstract partial class AbstractFlowableWithUpstream : global::IO.Reactivex.Flowable {

		// Own class handle, so lookups at this level resolve this Java class rather than Flowable.
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/AbstractFlowableWithUpstream", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (AbstractFlowableWithUpstream); }
		}

		// Every operator chains here: with the Java reference when it wraps an existing instance,
		// with IntPtr.Zero when its own constructor is about to create the Java object. The
		// abstract subscribeActual is inherited from Flowable.
		protected AbstractFlowableWithUpstream (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
