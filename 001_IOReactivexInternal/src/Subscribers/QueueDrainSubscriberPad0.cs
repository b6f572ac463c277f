/*
 * Wraps the Java class QueueDrainSubscriberPad0, which extends Java's Object and is the base of
 * the Wip, Pad2, Pad3 and Pad4 chain in this folder.
 */
using System;
using Android.Runtime;

namespace IO.Reactivex.Internal.Subscribers
{
	// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='QueueDrainSubscriberPad0']"
	[global::Android.Runtime.Register ("io/reactivex/internal/subscribers/QueueDrainSubscriberPad0", DoNotGenerateAcw=true)]
	public partial class QueueDrainSubscriberPad0 : global::Java.Lang.Object {

		internal static new IntPtr java_class_handle;
		/// <summary>
		/// FindClass fills java_class_handle on first use and reuses it after that; new hides the
		/// inherited class_ref so this level names its own Java class.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("io/reactivex/internal/subscribers/QueueDrainSubscriberPad0", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (QueueDrainSubscriberPad0); }
		}

		protected QueueDrainSubscriberPad0 (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) 
		{
		}
	}
}
