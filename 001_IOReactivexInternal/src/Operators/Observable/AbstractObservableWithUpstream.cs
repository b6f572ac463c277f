using System;
using Android.Runtime;

namespace IO.Reactivex.Internal.Operators.Observable {

	// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.operators.observable']/class[@name='AbstractObservableWithUpstream']"
	[global::Android.Runtime.Register ("io/reactivex/internal/operators/observable/AbstractObservableWithUpstream", DoNotGenerateAcw=true)]
	[global::Java.Interop.JavaTypeParameters (new string [] {"T", "U"})]
	public abstract partial class AbstractObservableWithUpstream : global::IO.Reactivex.Observable {

		// Own class handle, so lookups at this level resolve this Java class rather than Observable.
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("io/reactivex/internal/operators/observable/AbstractObservableWithUpstream", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (AbstractObservableWithUpstream); }
		}

		// The Observable operators chain here; the abstract subscribeActual is inherited from
		// Observable.
		protected AbstractObservableWithUpstream (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
