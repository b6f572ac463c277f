/*
 * Wraps a Java GroupedObservable object so its abstract subscribeActual can be called from C#,
 * passing the observer to the Java method through JNI.
 */
using System;
using Android.Runtime;
using IO.Reactivex.Functions;

namespace IO.Reactivex.Observables
{
	[global::Android.Runtime.RegisterAttribute("io/reactivex/observables/GroupedObservable", DoNotGenerateAcw=true)]
	internal class GroupedObservableInvoker : global::IO.Reactivex.Observables.GroupedObservable {

		static IntPtr id_subscribeActual_Lio_reactivex_Observer_;

		public GroupedObservableInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
		{
		}

		protected override Type ThresholdType {
			get {
				return typeof (GroupedObservableInvoker);
			}
		}

		[global::Android.Runtime.RegisterAttribute ("subscribeActual", "(Lio/reactivex/Observer;)V", "GetSubscribeActual_Lio_reactivex_Observer_Handler")]
		public override void SubscribeActual(global::IO.Reactivex.IObserver p0)
		{
			// The method ID is fetched from the class reference once and kept in the static field
			// for every later call on any instance.
			if (id_subscribeActual_Lio_reactivex_Observer_ == IntPtr.Zero)
				id_subscribeActual_Lio_reactivex_Observer_ = JNIEnv.GetMethodID (class_ref, "subscribeActual", "(Lio/reactivex/Observer;)V");
			JNIEnv.CallVoidMethod (Handle, id_subscribeActual_Lio_reactivex_Observer_, new JValue (p0));
		}

	}
}
