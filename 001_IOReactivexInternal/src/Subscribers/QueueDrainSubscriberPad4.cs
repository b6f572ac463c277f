/*
 * Wraps the Java class QueueDrainSubscriberPad4, the subclass of Pad3, and declares its class
 * lookup, threshold members and a wrapping constructor.
 */
using System;
using Android.Runtime;

namespace IO.Reactivex.Internal.Subscribers
{
	// Metadata.xml XPath class reference: path="/api/package[@name='io.reactivex.internal.subscribers']/class[@name='QueueDrainSubscriberPad4']"
	[global::Android.Runtime.Register ("io/reactivex/internal/subscribers/QueueDrainSubscriberPad4", DoNotGenerateAcw=true)]
	public partial class QueueDrainSubscriberPad4 : global::IO.Reactivex.Internal.Subscribers.QueueDrainSubscriberPad3 {

		internal static new IntPtr java_class_handle;
		/// <summary>
		/// The first call looks the class up and stores it in java_class_handle, and later calls
		/// reuse it. Hiding with new keeps Pad3's lookup from being used here.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("io/reactivex/internal/subscribers/QueueDrainSubscriberPad4", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (QueueDrainSubscriberPad4); }
		}

		/// <summary>
		/// Takes a Java reference that already exists; transfer states whether this wrapper now
		/// owns it.
		/// </summary>
		protected QueueDrainSubscriberPad4 (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) 
		{
		}
	}
}
