using System;
using Android.Runtime;

namespace IO.Reactivex.Internal.Util {

	// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.util']/class[@name='ErrorMode']"
	// A Java enum: when the concatMap operators deliver errors. 001 only passes its constants on
	// to Java, so the constants themselves are not bound here.
	[global::Android.Runtime.Register ("io/reactivex/internal/util/ErrorMode", DoNotGenerateAcw=true)]
	public sealed partial class ErrorMode : global::Java.Lang.Object {

		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("io/reactivex/internal/util/ErrorMode", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (ErrorMode); }
		}

		// Enum constants are created by Java and only wrapped here.
		internal ErrorMode (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
