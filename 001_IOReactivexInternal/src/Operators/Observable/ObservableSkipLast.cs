/*
 * Gives managed code a handle to a Java skip-last operator object. The public constructor creates
 * that object from a source and a skip count, and SubscribeActual passes an observer to it. Every
 * member gets its Java class from class_ref and its method from a static method ID that is looked
 * up on first use and then reused. Each member then makes one JNI call on Handle. The nested
 * SkipLastObserver wraps an existing Java observer object the same way, forwarding each signal and
 * the dispose calls, so the managed side keeps no operator state beyond the handle.
 */
using System;
using Android.Runtime;

namespace IO.Reactivex.Internal.Operators.Observable
{
    /// <summary>
    /// Skips the last count elements in the sequence of elements.
    /// </summary>
    [Register("io/reactivex/internal/operators/observable/ObservableSkipLast", DoNotGenerateAcw = true)]
    [Java.Interop.JavaTypeParameters(new string[] { "T" })]
    public sealed class ObservableSkipLast : AbstractObservableWithUpstream
    {
        // Cache slot for the JNI class reference; FindClass fills it on the first class_ref read
        // and reuses it after that.
        internal static IntPtr java_class_handle;
        private static IntPtr id_ctor_Lio_reactivex_ObservableSource_I;
        private static IntPtr id_subscribeActual_Lio_reactivex_Observer_;

        internal static IntPtr class_ref
        {
            get { return JNIEnv.FindClass("io/reactivex/internal/operators/observable/ObservableSkipLast", ref java_class_handle); }
        }

        // ThresholdClass and ThresholdType tell the Java.Lang.Object base which Java class and
        // managed type this wrapper stands for.
        protected override IntPtr ThresholdClass => class_ref;

        protected override System.Type ThresholdType => typeof(ObservableSkipLast);

        // Wraps a Java object that already exists; transfer says whether this wrapper takes over
        // that reference or leaves it with the caller.
        internal ObservableSkipLast(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        // The two JValue slots must follow the order of the signature string, object then int,
        // because JNI reads constructor arguments by position.
        [Register(".ctor", "(Lio/reactivex/ObservableSource;I)V", "")]
        public unsafe ObservableSkipLast(IObservableSource source, int skip) : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // A nonzero Handle means a Java object is already bound to this instance, so no second
            // one is created.
            if (Handle != IntPtr.Zero)
                return;

            const string signature = "(Lio/reactivex/ObservableSource;I)V";
            JValue* args = stackalloc JValue[2];
            args[0] = new JValue(source);
            args[1] = new JValue(skip);

            if (GetType() != typeof(ObservableSkipLast))
            {
                SetHandle(JNIEnv.StartCreateInstance(GetType(), signature, args), JniHandleOwnership.TransferLocalRef);
                JNIEnv.FinishCreateInstance(Handle, signature, args);
                return;
            }

            if (id_ctor_Lio_reactivex_ObservableSource_I == IntPtr.Zero)
                id_ctor_Lio_reactivex_ObservableSource_I = JNIEnv.GetMethodID(class_ref, "<init>", signature);
            // Creation is split into StartCreateInstance and FinishCreateInstance; SetHandle in
            // between binds the returned local reference to this wrapper and takes ownership of
            // it, so the wrapper already holds the object when construction is finished with the
            // same args.
            SetHandle(JNIEnv.StartCreateInstance(class_ref, id_ctor_Lio_reactivex_ObservableSource_I, args), JniHandleOwnership.TransferLocalRef);
            JNIEnv.FinishCreateInstance(Handle, class_ref, id_ctor_Lio_reactivex_ObservableSource_I, args);
        }

        [Register("subscribeActual", "(Lio/reactivex/Observer;)V", "")]
        public override unsafe void SubscribeActual(IObserver s)
        {
            // The method ID is fetched once per process and reused; the observer s is passed as
            // its Java reference through JValue.
            if (id_subscribeActual_Lio_reactivex_Observer_ == IntPtr.Zero)
                id_subscribeActual_Lio_reactivex_Observer_ = JNIEnv.GetMethodID(class_ref, "subscribeActual", "(Lio/reactivex/Observer;)V");
            JValue* args = stackalloc JValue[1];
            args[0] = new JValue(s);
            JNIEnv.CallVoidMethod(Handle, id_subscribeActual_Lio_reactivex_Observer_, args);
        }

        // Wraps a Java observer that is also a Java ArrayDeque, so one instance exposes the
        // inherited deque members next to the observer and dispose calls. There is no public
        // constructor; instances only come from wrapping an existing Java reference.
        [Register("io/reactivex/internal/operators/observable/ObservableSkipLast$SkipLastObserver", DoNotGenerateAcw = true)]
        [Java.Interop.JavaTypeParameters(new string[] { "T" })]
        public sealed class SkipLastObserver : Java.Util.ArrayDeque, IObserver, IJavaObject, System.IDisposable, IO.Reactivex.Disposables.IDisposable
        {
            // Declared new to hide the ArrayDeque member of the same name, so this type looks up
            // and caches its own nested Java class.
            internal static new IntPtr java_class_handle;
            private static IntPtr id_isDisposed;
            private static IntPtr id_dispose;
            private static IntPtr id_onComplete;
            private static IntPtr id_onError_Ljava_lang_Throwable_;
            private static IntPtr id_onNext_Ljava_lang_Object_;
            private static IntPtr id_onSubscribe_Lio_reactivex_disposables_Disposable_;

            internal static new IntPtr class_ref
            {
                get { return JNIEnv.FindClass("io/reactivex/internal/operators/observable/ObservableSkipLast$SkipLastObserver", ref java_class_handle); }
            }

            protected override IntPtr ThresholdClass => class_ref;

            protected override System.Type ThresholdType => typeof(ObservableSkipLast.SkipLastObserver);

            internal SkipLastObserver(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            // Asks the Java object on every read; no disposed flag is kept on the managed side.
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

            // Declared new, so it forwards to the Java dispose(). Because the class lists
            // System.IDisposable again, calls through that interface, such as a using block, also
            // map to this method rather than to the base wrapper's Dispose.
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

            // The throwable goes straight into a JValue, with no separate local reference made and
            // freed as OnNext does.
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
                // The item becomes a fresh local JNI reference for this call; the finally block
                // deletes it even if CallVoidMethod throws, so repeated OnNext calls do not build
                // up local references.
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
