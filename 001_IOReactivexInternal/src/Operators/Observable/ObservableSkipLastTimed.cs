/*
 * Binds a Java time-based skip-last operator for managed callers. The public constructor builds
 * the Java object from a source, a duration with its TimeUnit, a Scheduler, a buffer size and a
 * delay-error flag. SubscribeActual then passes an observer to that object. Each call resolves its
 * JNI method ID once, caches it in a static field and invokes it on Handle, so all operator
 * behavior runs on the Java side. The nested SkipLastTimedObserver wraps an existing Java observer
 * that extends AtomicInteger and forwards onSubscribe, onNext, onError, onComplete, dispose and
 * isDisposed to it.
 */
using System;
using Android.Runtime;

namespace IO.Reactivex.Internal.Operators.Observable
{
    /// <summary>
    /// DoNotGenerateAcw means no Java callable wrapper is emitted for this type, so the Java class
    /// named in Register must already exist at run time.
    /// </summary>
    [Register("io/reactivex/internal/operators/observable/ObservableSkipLastTimed", DoNotGenerateAcw = true)]
    [Java.Interop.JavaTypeParameters(new string[] { "T" })]
    public sealed class ObservableSkipLastTimed : AbstractObservableWithUpstream
    {
        // Filled by FindClass on the first class_ref read and reused afterwards.
        internal static IntPtr java_class_handle;
        private static IntPtr id_ctor_Lio_reactivex_ObservableSource_JLjava_util_concurrent_TimeUnit_Lio_reactivex_Scheduler_IZ;
        private static IntPtr id_subscribeActual_Lio_reactivex_Observer_;

        internal static IntPtr class_ref
        {
            get { return JNIEnv.FindClass("io/reactivex/internal/operators/observable/ObservableSkipLastTimed", ref java_class_handle); }
        }

        // Reports the Java class and managed type this wrapper represents to the Java.Lang.Object
        // base.
        protected override IntPtr ThresholdClass => class_ref;

        protected override System.Type ThresholdType => typeof(ObservableSkipLastTimed);

        // Wraps an existing Java reference; transfer decides whether this wrapper becomes its
        // owner.
        internal ObservableSkipLastTimed(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        // The six JValue slots follow the signature: object, long (J), TimeUnit, Scheduler, int
        // (I), boolean (Z). JNI reads them by position, so a reordered parameter list would hand
        // the Java constructor values in the wrong slots.
        [Register(".ctor", "(Lio/reactivex/ObservableSource;JLjava/util/concurrent/TimeUnit;Lio/reactivex/Scheduler;IZ)V", "")]
        public unsafe ObservableSkipLastTimed(IObservableSource source, long time, Java.Util.Concurrent.TimeUnit unit, Scheduler scheduler, int bufferSize, bool delayError) : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // A Handle that is already set means a Java object is bound, and construction stops
            // here.
            if (Handle != IntPtr.Zero)
                return;

            const string signature = "(Lio/reactivex/ObservableSource;JLjava/util/concurrent/TimeUnit;Lio/reactivex/Scheduler;IZ)V";
            JValue* args = stackalloc JValue[6];
            args[0] = new JValue(source);
            args[1] = new JValue(time);
            args[2] = new JValue(unit);
            args[3] = new JValue(scheduler);
            args[4] = new JValue(bufferSize);
            args[5] = new JValue(delayError);

            // When the runtime type is not exactly this class, creation is keyed by the managed
            // type through StartCreateInstance(Type, ...) instead of class_ref and the cached
            // constructor ID.
            if (GetType() != typeof(ObservableSkipLastTimed))
            {
                SetHandle(JNIEnv.StartCreateInstance(GetType(), signature, args), JniHandleOwnership.TransferLocalRef);
                JNIEnv.FinishCreateInstance(Handle, signature, args);
                return;
            }

            // The first construction looks up the constructor ID; later ones reuse the static
            // field.
            if (id_ctor_Lio_reactivex_ObservableSource_JLjava_util_concurrent_TimeUnit_Lio_reactivex_Scheduler_IZ == IntPtr.Zero)
                id_ctor_Lio_reactivex_ObservableSource_JLjava_util_concurrent_TimeUnit_Lio_reactivex_Scheduler_IZ = JNIEnv.GetMethodID(class_ref, "<init>", signature);
            // SetHandle takes ownership of the local reference between the two creation steps, so
            // the wrapper is bound before FinishCreateInstance completes the Java object.
            SetHandle(JNIEnv.StartCreateInstance(class_ref, id_ctor_Lio_reactivex_ObservableSource_JLjava_util_concurrent_TimeUnit_Lio_reactivex_Scheduler_IZ, args), JniHandleOwnership.TransferLocalRef);
            JNIEnv.FinishCreateInstance(Handle, class_ref, id_ctor_Lio_reactivex_ObservableSource_JLjava_util_concurrent_TimeUnit_Lio_reactivex_Scheduler_IZ, args);
        }

        // Nothing is checked on the managed side; the observer t goes to the Java subscribeActual
        // as is, and any argument handling happens there.
        [Register("subscribeActual", "(Lio/reactivex/Observer;)V", "")]
        public override unsafe void SubscribeActual(IObserver t)
        {
            if (id_subscribeActual_Lio_reactivex_Observer_ == IntPtr.Zero)
                id_subscribeActual_Lio_reactivex_Observer_ = JNIEnv.GetMethodID(class_ref, "subscribeActual", "(Lio/reactivex/Observer;)V");
            JValue* args = stackalloc JValue[1];
            args[0] = new JValue(t);
            JNIEnv.CallVoidMethod(Handle, id_subscribeActual_Lio_reactivex_Observer_, args);
        }

        // Wraps an existing Java observer that extends AtomicInteger, so the inherited counter
        // methods act on the same Java object as the observer and dispose calls. It has no public
        // constructor.
        [Register("io/reactivex/internal/operators/observable/ObservableSkipLastTimed$SkipLastTimedObserver", DoNotGenerateAcw = true)]
        [Java.Interop.JavaTypeParameters(new string[] { "T" })]
        public sealed class SkipLastTimedObserver : Java.Util.Concurrent.Atomic.AtomicInteger, IObserver, IJavaObject, System.IDisposable, IO.Reactivex.Disposables.IDisposable
        {
            // Declared new so this nested type keeps its own cached class instead of the
            // AtomicInteger one.
            internal static new IntPtr java_class_handle;
            private static IntPtr id_isDisposed;
            private static IntPtr id_dispose;
            private static IntPtr id_onComplete;
            private static IntPtr id_onError_Ljava_lang_Throwable_;
            private static IntPtr id_onNext_Ljava_lang_Object_;
            private static IntPtr id_onSubscribe_Lio_reactivex_disposables_Disposable_;

            internal static new IntPtr class_ref
            {
                get { return JNIEnv.FindClass("io/reactivex/internal/operators/observable/ObservableSkipLastTimed$SkipLastTimedObserver", ref java_class_handle); }
            }

            protected override IntPtr ThresholdClass => class_ref;

            protected override System.Type ThresholdType => typeof(ObservableSkipLastTimed.SkipLastTimedObserver);

            internal SkipLastTimedObserver(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            // Each read makes a JNI call; the managed wrapper caches no disposed state.
            public bool IsDisposed
            {
                [Register("isDisposed", "()Z", "GetIsDisposedHandler")]
                get
                {
                    if (id_isDisposed == IntPtr.Zero)
                        id_isDisposed = JNIEnv.GetMethodID(class_ref, "isDisposed", "()Z");
                    return JNIEnv.CallBooleanMethod(Handle, id_isDisposed);
                }
            }

            // Forwards to the Java dispose(). Because System.IDisposable is listed again on this
            // class, disposing through that interface also reaches this method.
            [Register("dispose", "()V", "")]
            public new void Dispose()
            {
                if (id_dispose == IntPtr.Zero)
                    id_dispose = JNIEnv.GetMethodID(class_ref, "dispose", "()V");
                JNIEnv.CallVoidMethod(Handle, id_dispose);
            }

            [Register("onComplete", "()V", "")]
            public void OnComplete()
            {
                if (id_onComplete == IntPtr.Zero)
                    id_onComplete = JNIEnv.GetMethodID(class_ref, "onComplete", "()V");
                JNIEnv.CallVoidMethod(Handle, id_onComplete);
            }

            // The throwable is wrapped directly in a JValue; no extra local reference is created.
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
                // A local reference to the item is made for the call and released in finally,
                // whether or not the Java onNext throws.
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

            // The disposable s is passed through JValue as is; the subscription handshake itself
            // happens in Java.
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
