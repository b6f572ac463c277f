/*
 * Wraps a Java ParallelFlowable object so C# code can read its parallelism and subscribe an array
 * of subscribers. Both overrides look up their Java method ID on first use, store it in a static
 * field, and then call that method on the wrapped handle.
 */
using System;
using Android.Runtime;
using IO.Reactivex.Functions;
using Org.Reactivestreams;

namespace IO.Reactivex.Parallel
{
	[global::Android.Runtime.RegisterAttribute("io/reactivex/parallel/ParallelFlowable", DoNotGenerateAcw=true)]
	internal class ParallelFlowableInvoker : global::IO.Reactivex.Parallel.ParallelFlowable {

		static IntPtr id_parallelism;
		static IntPtr id_subscribe_arrayLorg_reactivestreams_Subscriber_;

		public ParallelFlowableInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
		{
		}
		

		protected override Type ThresholdType {
			get {
				return typeof (ParallelFlowableInvoker);
			}
		}

		[global::Android.Runtime.RegisterAttribute ("parallelism", "()I", "GetParallelismHandler")]
		public override int Parallelism()
		{
			if (id_parallelism == IntPtr.Zero)
				id_parallelism = JNIEnv.GetMethodID (class_ref, "parallelism", "()I");
			return JNIEnv.CallIntMethod (Handle, id_parallelism);
		}

		[global::Android.Runtime.RegisterAttribute ("subscribe", "([Lorg/reactivestreams/Subscriber;)V", "GetSubscribe_arrayLorg_reactivestreams_Subscriber_Handler")]
		public override void Subscribe(global::Org.Reactivestreams.ISubscriber[] p0)
		{
			if (id_subscribe_arrayLorg_reactivestreams_Subscriber_ == IntPtr.Zero)
				id_subscribe_arrayLorg_reactivestreams_Subscriber_ = JNIEnv.GetMethodID (class_ref, "subscribe", "([Lorg/reactivestreams/Subscriber;)V");
			// The managed subscriber array is turned into a Java array so it can be passed as a
			// single JNI argument.
			IntPtr native_p0 = JNIEnv.NewArray (p0);
			try {
				JNIEnv.CallVoidMethod (Handle, id_subscribe_arrayLorg_reactivestreams_Subscriber_, new JValue (native_p0));
			} finally {
				// This runs even if the Java call throws. When an array was given, its elements
				// are copied back from the Java array into p0, and the local reference is then
				// released.
				if (p0 != null) {
					JNIEnv.CopyArray (native_p0, p0);
					JNIEnv.DeleteLocalRef (native_p0);
				}
			}
		}

	}
}
