/*
 * Binds a Java skip-until operator that takes two observable sources, source and other, and
 * exposes its constructor and SubscribeActual to managed code. The constructor packs both sources
 * into JValue arguments and creates the Java object. SubscribeActual hands a child observer to the
 * Java side, and both method IDs are fetched once and kept in static fields. The nested
 * SkipUntilObserver wraps an existing Java observer and forwards its four signals; it binds no
 * dispose() or isDisposed() methods.
 */
using System;
using Android.Runtime;

namespace IO.Reactivex.Internal.Operators.Observable
{
    /// <summary>
    /// Skips elements from the source Observable until the other ObservableSource signals an element.
    /// </summary>
    [Register("io/reactivex/internal/operators/observable/ObservableSkipUntil", DoNotGenerateAcw = true)]
    [Java.Interop.JavaTypeParameters(new string[] { "T", "U" })]
    public sealed class ObservableSkipUntil : AbstractObservableWithUpstream
    {
        // Filled on the first class_ref read by FindClass and reused afterwards.
        internal static IntPtr java_class_handle;
        private static IntPtr id_ctor_Lio_reactivex_ObservableSource_Lio_reactivex_ObservableSource_;
        private static IntPtr id_subscribeActual_Lio_reactivex_Observer_;

        internal static IntPtr class_ref
        {
            get { return JNIEnv.FindClass("io/reactivex/internal/operators/observable/ObservableSkipUntil", ref java_class_handle); }
        }

        // Identifies the Java class and managed type of this wrapper to the Java.Lang.Object base.
        protected override IntPtr ThresholdClass => class_ref;

        protected override System.Type ThresholdType => typeof(ObservableSkipUntil);

        // Wraps a Java object that already exists; transfer says who owns the reference.
        internal ObservableSkipUntil(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        // source fills slot 0 and other fills slot 1, matching the two ObservableSource entries of
        // the signature. Both have the same type, so a swapped pair would still compile and match
        // the signature.
        [Register(".ctor", "(Lio/reactivex/ObservableSource;Lio/reactivex/ObservableSource;)V", "")]
        public unsafe ObservableSkipUntil(IObservableSource source, IObservableSource other) : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // Stops here if a Java object is already bound to this instance.
            if (Handle != IntPtr.Zero)
                return;

            const string signature = "(Lio/reactivex/ObservableSource;Lio/reactivex/ObservableSource;)V";
            JValue* args = stackalloc JValue[2];
            args[0] = new JValue(source);
            args[1] = new JValue(other);

            if (GetType() != typeof(ObservableSkipUntil))
            {
                SetHandle(JNIEnv.StartCreateInstance(GetType(), signature, args), JniHandleOwnership.TransferLocalRef);
                JNIEnv.FinishCreateInstance(Handle, signature, args);
                return;
            }

            // The constructor ID is looked up once and shared by later instances.
            if (id_ctor_Lio_reactivex_ObservableSource_Lio_reactivex_ObservableSource_ == IntPtr.Zero)
                id_ctor_Lio_reactivex_ObservableSource_Lio_reactivex_ObservableSource_ = JNIEnv.GetMethodID(class_ref, "<init>", signature);
            // SetHandle takes over the local reference from StartCreateInstance before
            // FinishCreateInstance completes construction with the same two arguments.
            SetHandle(JNIEnv.StartCreateInstance(class_ref, id_ctor_Lio_reactivex_ObservableSource_Lio_reactivex_ObservableSource_, args), JniHandleOwnership.TransferLocalRef);
            JNIEnv.FinishCreateInstance(Handle, class_ref, id_ctor_Lio_reactivex_ObservableSource_Lio_reactivex_ObservableSource_, args);
        }

        // The child observer is passed to the Java subscribeActual unchanged; subscribing to both
        // sources is left to the Java code.
        [Register("subscribeActual", "(Lio/reactivex/Observer;)V", "")]
        public override unsafe void SubscribeActual(IObserver child)
        {
            if (id_subscribeActual_Lio_reactivex_Observer_ == IntPtr.Zero)
                id_subscribeActual_Lio_reactivex_Observer_ = JNIEnv.GetMethodID(class_ref, "subscribeActual", "(Lio/reactivex/Observer;)V");
            JValue* args = stackalloc JValue[1];
            args[0] = new JValue(child);
            JNIEnv.CallVoidMethod(Handle, id_subscribeActual_Lio_reactivex_Observer_, args);
        }

        // Wraps a Java observer with the single type parameter T, while the outer operator has T
        // and U. It derives straight from Java.Lang.Object and declares no Dispose, so
        // System.IDisposable.Dispose here is the inherited wrapper method, not a forward to a Java
        // dispose().
        [Register("io/reactivex/internal/operators/observable/ObservableSkipUntil$SkipUntilObserver", DoNotGenerateAcw = true)]
        [Java.Interop.JavaTypeParameters(new string[] { "T" })]
        public sealed class SkipUntilObserver : Java.Lang.Object, IObserver, IJavaObject, System.IDisposable
        {
            // Declared new so this nested type caches its own Java class rather than sharing the
            // inherited slot.
            internal static new IntPtr java_class_handle;
            private static IntPtr id_onComplete;
            private static IntPtr id_onError_Ljava_lang_Throwable_;
            private static IntPtr id_onNext_Ljava_lang_Object_;
            private static IntPtr id_onSubscribe_Lio_reactivex_disposables_Disposable_;

            internal static new IntPtr class_ref
            {
                get { return JNIEnv.FindClass("io/reactivex/internal/operators/observable/ObservableSkipUntil$SkipUntilObserver", ref java_class_handle); }
            }

            protected override IntPtr ThresholdClass => class_ref;

            protected override System.Type ThresholdType => typeof(ObservableSkipUntil.SkipUntilObserver);

            internal SkipUntilObserver(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            // Completion carries no arguments, so the call needs no JValue array.
            [Register("onComplete", "()V", "")]
            public void OnComplete()
            {
                if (id_onComplete == IntPtr.Zero)
                    id_onComplete = JNIEnv.GetMethodID(class_ref, "onComplete", "()V");
                JNIEnv.CallVoidMethod(Handle, id_onComplete);
            }

            // The throwable is wrapped directly in a JValue, with no separate local reference to
            // free.
            [Register("onError", "(Ljava/lang/Throwable;)V", "")]
            public unsafe void OnError(Java.Lang.Throwable t)
            {
                if (id_onError_Ljava_lang_Throwable_ == IntPtr.Zero)
                    id_onError_Ljava_lang_Throwable_ = JNIEnv.GetMethodID(class_ref, "onError", "(Ljava/lang/Throwable;)V");
                JValue* args = stackalloc JValue[1];
                args[0] = new JValue(t);
                JNIEnv.CallVoidMethod(Handle, id_onError_Ljava_lang_Throwable_, args);
            }

            [Register("onNext", "(Ljava/lang/Object;)V", "")]
            public unsafe void OnNext(Java.Lang.Object t)
            {
                if (id_onNext_Ljava_lang_Object_ == IntPtr.Zero)
                    id_onNext_Ljava_lang_Object_ = JNIEnv.GetMethodID(class_ref, "onNext", "(Ljava/lang/Object;)V");
                // The item gets its own local JNI reference, which the finally block deletes even
                // if the Java call throws.
                IntPtr itemHandle = JNIEnv.ToLocalJniHandle(t);
                try
                {
                    JValue* args = stackalloc JValue[1];
                    args[0] = new JValue(itemHandle);
                    JNIEnv.CallVoidMethod(Handle, id_onNext_Ljava_lang_Object_, args);
                }
                finally
                {
                    JNIEnv.DeleteLocalRef(itemHandle);
                }
            }

            // The disposable s reaches the Java onSubscribe unchanged through its JValue.
            [Register("onSubscribe", "(Lio/reactivex/disposables/Disposable;)V", "")]
            public unsafe void OnSubscribe(IO.Reactivex.Disposables.IDisposable s)
            {
                if (id_onSubscribe_Lio_reactivex_disposables_Disposable_ == IntPtr.Zero)
                    id_onSubscribe_Lio_reactivex_disposables_Disposable_ = JNIEnv.GetMethodID(class_ref, "onSubscribe", "(Lio/reactivex/disposables/Disposable;)V");
                JValue* args = stackalloc JValue[1];
                args[0] = new JValue(s);
                JNIEnv.CallVoidMethod(Handle, id_onSubscribe_Lio_reactivex_disposables_Disposable_, args);
            }
        }
    }
}
