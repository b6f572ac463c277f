/*
 * Declares managed wrappers that let .NET code reference two Java classes through JNI. Each
 * wrapper resolves its Java class lazily on first use and reports that class and its own .NET type
 * to the Java.Lang.Object base. It can only be created from an existing JNI handle.
 */
using System;
using Android.Runtime;

namespace IO.Reactivex.Internal.Disposables
{
    #region Pads

    /// <summary>
    /// RxJava2 pads
    /// </summary>
    [global::Android.Runtime.Register ("io/reactivex/internal/disposables/FullArbiterPad0", DoNotGenerateAcw = true)]
    public unsafe class FullArbiterPad0 : global::Java.Lang.Object
    {
        /// <summary>
        /// Cached JNI class handle, filled by FindClass on the first read of class_ref and reused
        /// after that.
        /// </summary>
        internal static new IntPtr java_class_handle;
        internal static new IntPtr class_ref {
            get {
                return JNIEnv.FindClass ("io/reactivex/internal/disposables/FullArbiterPad0", ref java_class_handle);
            }
        }

        /// <summary>
        /// Gives the base binding the Java class this wrapper represents, so its JNI calls resolve
        /// against FullArbiterPad0.
        /// </summary>
        protected override IntPtr ThresholdClass {
            get {
                return IO.Reactivex.Internal.Disposables.FullArbiterPad0.class_ref;
            }
        }

        protected override global::System.Type ThresholdType {
            get {
                return typeof (FullArbiterPad0);
            }
        }

        /// <summary>
        /// Wraps an existing Java object, and transfer says what happens to the JNI reference
        /// passed in.
        /// </summary>
        protected FullArbiterPad0 (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
        {
        }
    }

    /// <summary>
    /// RxJava2 pads
    /// </summary>
    [global::Android.Runtime.Register ("io/reactivex/internal/disposables/FullArbiterPad1", DoNotGenerateAcw = true)]
    public unsafe class FullArbiterPad1 : global::IO.Reactivex.Internal.Disposables.FullArbiterWip
    {
        /// <summary>
        /// The new modifier hides the inherited static, so this class caches its own lookup
        /// separately from its base.
        /// </summary>
        internal static new IntPtr java_class_handle;
        internal static new IntPtr class_ref {
            get {
                return JNIEnv.FindClass ("io/reactivex/internal/disposables/FullArbiterPad1", ref java_class_handle);
            }
        }

        protected override IntPtr ThresholdClass {
            get {
                return IO.Reactivex.Internal.Disposables.FullArbiterPad1.class_ref;
            }
        }

        protected override global::System.Type ThresholdType {
            get {
                return typeof (FullArbiterPad1);
            }
        }

        protected FullArbiterPad1 (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
        {
        }
    }

    #endregion
}
