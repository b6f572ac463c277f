/*
 * Managed Android binding for a Java class: it looks up that class's JNI handle and reports it
 * through ThresholdClass and ThresholdType, and wraps existing Java objects.
 */
using Android.Runtime;
using System;

namespace IO.Reactivex.Internal.Disposables
{
	[Register("io/reactivex/internal/disposables/FullArbiterWip", DoNotGenerateAcw = true)]
	public class FullArbiterWip : FullArbiterPad0
	{
		internal new static IntPtr java_class_handle;
		internal new static IntPtr class_ref
		{
			get
			{
				// The handle field is passed by ref so FindClass can store the lookup and reuse
				// it.
				return JNIEnv.FindClass("io/reactivex/internal/disposables/FullArbiterWip", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass
		{
			get { return class_ref; }
		}

		protected override Type ThresholdType
		{
			get { return typeof(FullArbiterWip); }
		}


		/// <summary>
		/// The transfer argument sets how this wrapper treats ownership of the given JNI reference.
		/// </summary>
		protected FullArbiterWip(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

	}
}
