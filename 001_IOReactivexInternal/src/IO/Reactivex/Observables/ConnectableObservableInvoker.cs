/*
 * Wraps a Java ConnectableObservable object, held by its handle, so that the abstract connect and
 * subscribeActual methods can be called from C#. Each override looks up its Java method ID on
 * first use and caches it in a static field. It then calls that method on the wrapped object,
 * passing the argument as a JNI value.
 */
using System;
using Android.Runtime;
using IO.Reactivex.Functions;

namespace IO.Reactivex.Observables
{
	[global::Android.Runtime.RegisterAttribute("io/reactivex/observables/ConnectableObservable", DoNotGenerateAcw=true)]
	internal class ConnectableObservableInvoker : global::IO.Reactivex.Observables.ConnectableObservable {

		/// <summary>
		/// Cached JNI method IDs shared by all instances; IntPtr.Zero means the ID has not been
		/// looked up yet.
		/// </summary>
		static IntPtr id_connect_Lio_reactivex_functions_Consumer_;
		static IntPtr id_subscribeActual_Lio_reactivex_Observer_;

		public ConnectableObservableInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
		{
		}

		protected override Type ThresholdType {
			get {
				return typeof (ConnectableObservableInvoker);
			}
		}

		[global::Android.Runtime.RegisterAttribute ("connect", "(Lio/reactivex/functions/Consumer;)V", "GetConnect_Lio_reactivex_functions_Consumer_Handler")]
		public override void Connect(global::IO.Reactivex.Functions.IConsumer p0)
		{
			// The lookup by name and signature runs only while the cached ID is zero, so later
			// calls reuse it.
			if (id_connect_Lio_reactivex_functions_Consumer_ == IntPtr.Zero)
				id_connect_Lio_reactivex_functions_Consumer_ = JNIEnv.GetMethodID (class_ref, "connect", "(Lio/reactivex/functions/Consumer;)V");
			JNIEnv.CallVoidMethod (Handle, id_connect_Lio_reactivex_functions_Consumer_, new JValue (p0));
		}

		[global::Android.Runtime.RegisterAttribute ("subscribeActual", "(Lio/reactivex/Observer;)V", "GetSubscribeActual_Lio_reactivex_Observer_Handler")]
		public override void SubscribeActual(global::IO.Reactivex.IObserver p0)
		{
			if (id_subscribeActual_Lio_reactivex_Observer_ == IntPtr.Zero)
				id_subscribeActual_Lio_reactivex_Observer_ = JNIEnv.GetMethodID (class_ref, "subscribeActual", "(Lio/reactivex/Observer;)V");
			JNIEnv.CallVoidMethod (Handle, id_subscribeActual_Lio_reactivex_Observer_, new JValue (p0));
		}
	}
}
