/*
 * Exposes six RxJava completable operator classes and three nested observer classes to C# as thin
 * JNI wrappers. Each managed object holds a handle to a Java object, and every call crosses into
 * Java. Constructors marshal their arguments into a stack-allocated JValue array, create the Java
 * instance and attach its handle. SubscribeActual and the observer callbacks forward their single
 * argument, if any, to the Java method of the same name. Each type resolves its Java class on
 * first use and caches that class and each method or field id in static fields, so the lookups run
 * once per type rather than on every call. The class must be resolved before any id can be looked
 * up against it.
 */
using System;
using Android.Runtime;

namespace IO.Reactivex.Internal.Operators.Completable
{
    /// <summary>
    /// Binds this wrapper to the Java class named in the attribute. DoNotGenerateAcw means no Java
    /// callable wrapper is generated, so the existing Java class is used as it stands.
    /// </summary>
    [global::Android.Runtime.Register("io/reactivex/internal/operators/completable/CompletableLift", DoNotGenerateAcw = true)]
    public sealed class CompletableLift : global::IO.Reactivex.Completable
    {
        /// <summary>
        /// JNI signature of the two-argument constructor, which takes a CompletableSource and a
        /// CompletableOperator and returns void. It must match the Java class exactly, or the
        /// constructor id lookup fails.
        /// </summary>
        const string CtorSignature = "(Lio/reactivex/CompletableSource;Lio/reactivex/CompletableOperator;)V";

        /// <summary>
        /// Global class reference that JNIEnv.FindClass fills in on the first read of class_ref and
        /// reuses afterwards. It stays zero until that first read.
        /// </summary>
        internal static IntPtr java_class_handle;
        /// <summary>
        /// Cached JNI id of the Java constructor, shared by all instances. It stays zero until the
        /// first construction looks it up.
        /// </summary>
        static IntPtr id_ctor_Lio_reactivex_CompletableSource_Lio_reactivex_CompletableOperator_;
        /// <summary>
        /// Cached id of the Java subscribeActual method. It is looked up lazily on the first
        /// SubscribeActual call.
        /// </summary>
        static IntPtr id_subscribeActual_Lio_reactivex_CompletableObserver_;

        internal static IntPtr class_ref
        {
            // FindClass uses java_class_handle as its cache, so only the first read performs the
            // class lookup and later reads return the stored reference.
            get { return JNIEnv.FindClass("io/reactivex/internal/operators/completable/CompletableLift", ref java_class_handle); }
        }

        /// <summary>
        /// ThresholdClass and ThresholdType tell the Java.Lang.Object base which Java class and
        /// which managed type this binding stands for. Both point at this class itself.
        /// </summary>
        protected override IntPtr ThresholdClass
        {
            get { return class_ref; }
        }

        /// <summary>
        /// Pairs with ThresholdClass. Because the class is sealed, this is also the runtime type of
        /// every instance.
        /// </summary>
        protected override Type ThresholdType
        {
            get { return typeof(CompletableLift); }
        }

        /// <summary>
        /// Lets the runtime wrap a Java object that already exists. The transfer argument states
        /// whether this wrapper takes over the given reference or must leave it with the caller.
        /// </summary>
        internal CompletableLift(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Creates a new Java CompletableLift over source and onLift. The base call starts with no
        /// handle, and the body then allocates the Java object and attaches it, so Handle stays
        /// zero until construction gets that far.
        /// </summary>
        [global::Android.Runtime.Register(".ctor", "(Lio/reactivex/CompletableSource;Lio/reactivex/CompletableOperator;)V", "")]
        public unsafe CompletableLift(global::IO.Reactivex.ICompletableSource source, global::IO.Reactivex.ICompletableOperator onLift)
            : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // A non-zero handle means a Java object is already attached to this peer, and creating
            // a second one would leave two Java objects behind one wrapper.
            if (Handle != IntPtr.Zero)
                return;

            // The argument block lives on the stack only while this constructor runs. That is
            // enough, because both JNI calls that read it finish before the constructor returns.
            JValue* __args = stackalloc JValue[2];
            // Each JValue carries the Java reference that stands behind the managed argument, so
            // the Java constructor receives the Java objects themselves.
            __args[0] = new JValue(source);
            __args[1] = new JValue(onLift);

            if (GetType() != typeof(CompletableLift))
            {
                SetHandle(JNIEnv.StartCreateInstance(GetType(), CtorSignature, __args), JniHandleOwnership.TransferLocalRef);
                JNIEnv.FinishCreateInstance(Handle, CtorSignature, __args);
                return;
            }

            // The constructor id is looked up once and kept in the static field. A concurrent
            // first call would only repeat the same lookup.
            if (id_ctor_Lio_reactivex_CompletableSource_Lio_reactivex_CompletableOperator_ == IntPtr.Zero)
                id_ctor_Lio_reactivex_CompletableSource_Lio_reactivex_CompletableOperator_ = JNIEnv.GetMethodID(class_ref, "<init>", CtorSignature);
            // StartCreateInstance allocates the Java object and returns a local reference, which
            // TransferLocalRef hands to this wrapper to own. Allocating first lets the managed
            // peer be attached before the Java constructor code runs.
            SetHandle(JNIEnv.StartCreateInstance(class_ref, id_ctor_Lio_reactivex_CompletableSource_Lio_reactivex_CompletableOperator_, __args), JniHandleOwnership.TransferLocalRef);
            // FinishCreateInstance runs the Java constructor on the allocated object with the same
            // arguments. It reads Handle, so it must come after SetHandle.
            JNIEnv.FinishCreateInstance(Handle, class_ref, id_ctor_Lio_reactivex_CompletableSource_Lio_reactivex_CompletableOperator_, __args);
        }

        /// <summary>
        /// Subscribes observer s by calling subscribeActual on the Java object. All operator work
        /// happens in Java, and the wrapper adds nothing beyond the call itself.
        /// </summary>
        [global::Android.Runtime.Register("subscribeActual", "(Lio/reactivex/CompletableObserver;)V", "")]
        public override unsafe void SubscribeActual(global::IO.Reactivex.ICompletableObserver s)
        {
            // The method id is resolved against class_ref on the first call and reused by every
            // later call on any instance.
            if (id_subscribeActual_Lio_reactivex_CompletableObserver_ == IntPtr.Zero)
                id_subscribeActual_Lio_reactivex_CompletableObserver_ = JNIEnv.GetMethodID(class_ref, "subscribeActual", "(Lio/reactivex/CompletableObserver;)V");
            JValue* __args = stackalloc JValue[1];
            __args[0] = new JValue(s);
            // CallVoidMethod dispatches virtually on the Java object behind Handle. A Java
            // exception raised there comes back to the caller as a managed exception.
            JNIEnv.CallVoidMethod(Handle, id_subscribeActual_Lio_reactivex_CompletableObserver_, __args);
        }
    }

    /// <summary>
    /// Wraps the Java operator that is built from an array of CompletableSource values. The managed
    /// array is marshalled into a Java array for construction.
    /// </summary>
    [global::Android.Runtime.Register("io/reactivex/internal/operators/completable/CompletableMergeArray", DoNotGenerateAcw = true)]
    public sealed class CompletableMergeArray : global::IO.Reactivex.Completable
    {
        /// <summary>
        /// JNI signature taking a single CompletableSource array. The leading bracket marks the
        /// parameter as an array type.
        /// </summary>
        const string CtorSignature = "([Lio/reactivex/CompletableSource;)V";

        internal static IntPtr java_class_handle;
        /// <summary>
        /// Constructor id cache for the array signature. It stays zero until the first construction
        /// of this type looks it up.
        /// </summary>
        static IntPtr id_ctor_arrayLio_reactivex_CompletableSource_;
        static IntPtr id_subscribeActual_Lio_reactivex_CompletableObserver_;

        internal static IntPtr class_ref
        {
            // Resolves and caches the Java class on first read, the same way CompletableLift does.
            get { return JNIEnv.FindClass("io/reactivex/internal/operators/completable/CompletableMergeArray", ref java_class_handle); }
        }

        protected override IntPtr ThresholdClass
        {
            get { return class_ref; }
        }

        protected override Type ThresholdType
        {
            get { return typeof(CompletableMergeArray); }
        }

        /// <summary>
        /// Runtime entry point for wrapping an existing Java CompletableMergeArray without running
        /// any Java constructor.
        /// </summary>
        internal CompletableMergeArray(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Copies sources into a new Java array and passes that array to the Java constructor. On
        /// every exit path it then copies the array back and releases it.
        /// </summary>
        [global::Android.Runtime.Register(".ctor", "([Lio/reactivex/CompletableSource;)V", "")]
        public unsafe CompletableMergeArray(global::IO.Reactivex.ICompletableSource[] sources)
            : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            if (Handle != IntPtr.Zero)
                return;

            // NewArray builds a Java array that holds the Java reference of each element of
            // sources. The result is a local reference that must be released, and the finally
            // block does that.
            IntPtr native_sources = JNIEnv.NewArray<global::IO.Reactivex.ICompletableSource>(sources);
            // The try ensures the Java array is handled in the finally block even when
            // construction throws or leaves early.
            try
            {
                JValue* __args = stackalloc JValue[1];
                // The Java constructor receives the Java array, not the managed one. Later changes
                // to sources therefore do not reach the Java object through this argument.
                __args[0] = new JValue(native_sources);

                if (GetType() != typeof(CompletableMergeArray))
                {
                    SetHandle(JNIEnv.StartCreateInstance(GetType(), CtorSignature, __args), JniHandleOwnership.TransferLocalRef);
                    JNIEnv.FinishCreateInstance(Handle, CtorSignature, __args);
                    return;
                }

                if (id_ctor_arrayLio_reactivex_CompletableSource_ == IntPtr.Zero)
                    id_ctor_arrayLio_reactivex_CompletableSource_ = JNIEnv.GetMethodID(class_ref, "<init>", CtorSignature);
                // Allocates the Java object and transfers the local reference to this wrapper, as
                // in the other constructors.
                SetHandle(JNIEnv.StartCreateInstance(class_ref, id_ctor_arrayLio_reactivex_CompletableSource_, __args), JniHandleOwnership.TransferLocalRef);
                JNIEnv.FinishCreateInstance(Handle, class_ref, id_ctor_arrayLio_reactivex_CompletableSource_, __args);
            }
            finally
            {
                // When sources is null, neither the copy-back nor the release runs.
                if (sources != null)
                {
                    // CopyArray writes the Java array's elements back into sources, so any element
                    // the Java constructor replaced in the array is mirrored in the managed array.
                    JNIEnv.CopyArray<global::IO.Reactivex.ICompletableSource>(native_sources, sources);
                    // Deleting the local reference frees its slot in the JNI local reference
                    // table. The Java constructor has already run by this point.
                    JNIEnv.DeleteLocalRef(native_sources);
                }
            }
        }

        [global::Android.Runtime.Register("subscribeActual", "(Lio/reactivex/CompletableObserver;)V", "")]
        public override unsafe void SubscribeActual(global::IO.Reactivex.ICompletableObserver s)
        {
            if (id_subscribeActual_Lio_reactivex_CompletableObserver_ == IntPtr.Zero)
                id_subscribeActual_Lio_reactivex_CompletableObserver_ = JNIEnv.GetMethodID(class_ref, "subscribeActual", "(Lio/reactivex/CompletableObserver;)V");
            JValue* __args = stackalloc JValue[1];
            __args[0] = new JValue(s);
            JNIEnv.CallVoidMethod(Handle, id_subscribeActual_Lio_reactivex_CompletableObserver_, __args);
        }

        /// <summary>
        /// Wrapper for the nested Java observer class. On the Java side it is an AtomicInteger, so
        /// it also exposes AtomicInteger's bound members, and it implements ICompletableObserver by
        /// forwarding each callback into Java.
        /// </summary>
        [global::Android.Runtime.Register("io/reactivex/internal/operators/completable/CompletableMergeArray$InnerCompletableObserver", DoNotGenerateAcw = true)]
        public sealed class InnerCompletableObserver : global::Java.Util.Concurrent.Atomic.AtomicInteger, global::IO.Reactivex.ICompletableObserver
        {
            internal static IntPtr java_class_handle;
            /// <summary>
            /// Each callback has its own cached method id, resolved on the first call of that
            /// callback.
            /// </summary>
            static IntPtr id_onComplete;
            static IntPtr id_onError_Ljava_lang_Throwable_;
            static IntPtr id_onSubscribe_Lio_reactivex_disposables_Disposable_;

            internal static IntPtr class_ref
            {
                // JNI names a nested class with a dollar sign between the outer and inner names,
                // and both parts must match the Java class.
                get { return JNIEnv.FindClass("io/reactivex/internal/operators/completable/CompletableMergeArray$InnerCompletableObserver", ref java_class_handle); }
            }

            protected override IntPtr ThresholdClass
            {
                get { return class_ref; }
            }

            protected override Type ThresholdType
            {
                get { return typeof(InnerCompletableObserver); }
            }

            /// <summary>
            /// Only this internal constructor is bound, so code outside this assembly gets
            /// instances only by wrapping existing Java references.
            /// </summary>
            internal InnerCompletableObserver(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            /// <summary>
            /// Forwards the completion signal to the Java observer. It takes no arguments, so no
            /// JValue block is built.
            /// </summary>
            [global::Android.Runtime.Register("onComplete", "()V", "")]
            public void OnComplete()
            {
                if (id_onComplete == IntPtr.Zero)
                    id_onComplete = JNIEnv.GetMethodID(class_ref, "onComplete", "()V");
                JNIEnv.CallVoidMethod(Handle, id_onComplete);
            }

            [global::Android.Runtime.Register("onError", "(Ljava/lang/Throwable;)V", "")]
            public unsafe void OnError(global::Java.Lang.Throwable e)
            {
                if (id_onError_Ljava_lang_Throwable_ == IntPtr.Zero)
                    id_onError_Ljava_lang_Throwable_ = JNIEnv.GetMethodID(class_ref, "onError", "(Ljava/lang/Throwable;)V");
                JValue* __args = stackalloc JValue[1];
                __args[0] = new JValue(e);
                JNIEnv.CallVoidMethod(Handle, id_onError_Ljava_lang_Throwable_, __args);
            }

            [global::Android.Runtime.Register("onSubscribe", "(Lio/reactivex/disposables/Disposable;)V", "")]
            public unsafe void OnSubscribe(global::IO.Reactivex.Disposables.IDisposable d)
            {
                if (id_onSubscribe_Lio_reactivex_disposables_Disposable_ == IntPtr.Zero)
                    id_onSubscribe_Lio_reactivex_disposables_Disposable_ = JNIEnv.GetMethodID(class_ref, "onSubscribe", "(Lio/reactivex/disposables/Disposable;)V");
                JValue* __args = stackalloc JValue[1];
                __args[0] = new JValue(d);
                JNIEnv.CallVoidMethod(Handle, id_onSubscribe_Lio_reactivex_disposables_Disposable_, __args);
            }
        }
    }

    /// <summary>
    /// Built the same array-based way as CompletableMergeArray, but bound to a different Java
    /// operator class with its own cached ids.
    /// </summary>
    [global::Android.Runtime.Register("io/reactivex/internal/operators/completable/CompletableMergeDelayErrorArray", DoNotGenerateAcw = true)]
    public sealed class CompletableMergeDelayErrorArray : global::IO.Reactivex.Completable
    {
        /// <summary>
        /// Same array signature as the CompletableMergeArray constructor. The id is cached
        /// separately, because ids belong to their class.
        /// </summary>
        const string CtorSignature = "([Lio/reactivex/CompletableSource;)V";

        internal static IntPtr java_class_handle;
        static IntPtr id_ctor_arrayLio_reactivex_CompletableSource_;
        static IntPtr id_subscribeActual_Lio_reactivex_CompletableObserver_;

        internal static IntPtr class_ref
        {
            get { return JNIEnv.FindClass("io/reactivex/internal/operators/completable/CompletableMergeDelayErrorArray", ref java_class_handle); }
        }

        protected override IntPtr ThresholdClass
        {
            get { return class_ref; }
        }

        protected override Type ThresholdType
        {
            get { return typeof(CompletableMergeDelayErrorArray); }
        }

        internal CompletableMergeDelayErrorArray(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        [global::Android.Runtime.Register(".ctor", "([Lio/reactivex/CompletableSource;)V", "")]
        public unsafe CompletableMergeDelayErrorArray(global::IO.Reactivex.ICompletableSource[] sources)
            : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // A handle already attached means the Java object exists, so nothing more is created.
            if (Handle != IntPtr.Zero)
                return;

            // As in CompletableMergeArray, this constructor owns the Java array's local reference
            // until the finally block deletes it.
            IntPtr native_sources = JNIEnv.NewArray<global::IO.Reactivex.ICompletableSource>(sources);
            try
            {
                JValue* __args = stackalloc JValue[1];
                __args[0] = new JValue(native_sources);

                if (GetType() != typeof(CompletableMergeDelayErrorArray))
                {
                    SetHandle(JNIEnv.StartCreateInstance(GetType(), CtorSignature, __args), JniHandleOwnership.TransferLocalRef);
                    JNIEnv.FinishCreateInstance(Handle, CtorSignature, __args);
                    return;
                }

                if (id_ctor_arrayLio_reactivex_CompletableSource_ == IntPtr.Zero)
                    id_ctor_arrayLio_reactivex_CompletableSource_ = JNIEnv.GetMethodID(class_ref, "<init>", CtorSignature);
                // Allocation and constructor run are split exactly as in the other wrappers, so
                // Handle is set before the Java constructor executes.
                SetHandle(JNIEnv.StartCreateInstance(class_ref, id_ctor_arrayLio_reactivex_CompletableSource_, __args), JniHandleOwnership.TransferLocalRef);
                JNIEnv.FinishCreateInstance(Handle, class_ref, id_ctor_arrayLio_reactivex_CompletableSource_, __args);
            }
            finally
            {
                // With a null sources argument, the copy-back and the deletion are both skipped.
                if (sources != null)
                {
                    // Copies the Java array's contents back into the caller's managed array before
                    // the reference is released.
                    JNIEnv.CopyArray<global::IO.Reactivex.ICompletableSource>(native_sources, sources);
                    JNIEnv.DeleteLocalRef(native_sources);
                }
            }
        }

        [global::Android.Runtime.Register("subscribeActual", "(Lio/reactivex/CompletableObserver;)V", "")]
        public override unsafe void SubscribeActual(global::IO.Reactivex.ICompletableObserver s)
        {
            if (id_subscribeActual_Lio_reactivex_CompletableObserver_ == IntPtr.Zero)
                id_subscribeActual_Lio_reactivex_CompletableObserver_ = JNIEnv.GetMethodID(class_ref, "subscribeActual", "(Lio/reactivex/CompletableObserver;)V");
            JValue* __args = stackalloc JValue[1];
            __args[0] = new JValue(s);
            JNIEnv.CallVoidMethod(Handle, id_subscribeActual_Lio_reactivex_CompletableObserver_, __args);
        }

        /// <summary>
        /// Observer wrapper whose Java class derives directly from Object, unlike the
        /// AtomicInteger-based observer in CompletableMergeArray. Its callbacks forward into Java
        /// the same way.
        /// </summary>
        [global::Android.Runtime.Register("io/reactivex/internal/operators/completable/CompletableMergeDelayErrorArray$MergeInnerCompletableObserver", DoNotGenerateAcw = true)]
        public sealed class MergeInnerCompletableObserver : global::Java.Lang.Object, global::IO.Reactivex.ICompletableObserver
        {
            internal static IntPtr java_class_handle;
            static IntPtr id_onComplete;
            static IntPtr id_onError_Ljava_lang_Throwable_;
            static IntPtr id_onSubscribe_Lio_reactivex_disposables_Disposable_;

            internal static IntPtr class_ref
            {
                get { return JNIEnv.FindClass("io/reactivex/internal/operators/completable/CompletableMergeDelayErrorArray$MergeInnerCompletableObserver", ref java_class_handle); }
            }

            protected override IntPtr ThresholdClass
            {
                get { return class_ref; }
            }

            protected override Type ThresholdType
            {
                get { return typeof(MergeInnerCompletableObserver); }
            }

            /// <summary>
            /// Wraps an existing Java reference. No public constructor is bound for this class.
            /// </summary>
            internal MergeInnerCompletableObserver(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            [global::Android.Runtime.Register("onComplete", "()V", "")]
            public void OnComplete()
            {
                if (id_onComplete == IntPtr.Zero)
                    id_onComplete = JNIEnv.GetMethodID(class_ref, "onComplete", "()V");
                JNIEnv.CallVoidMethod(Handle, id_onComplete);
            }

            [global::Android.Runtime.Register("onError", "(Ljava/lang/Throwable;)V", "")]
            public unsafe void OnError(global::Java.Lang.Throwable e)
            {
                if (id_onError_Ljava_lang_Throwable_ == IntPtr.Zero)
                    id_onError_Ljava_lang_Throwable_ = JNIEnv.GetMethodID(class_ref, "onError", "(Ljava/lang/Throwable;)V");
                JValue* __args = stackalloc JValue[1];
                __args[0] = new JValue(e);
                JNIEnv.CallVoidMethod(Handle, id_onError_Ljava_lang_Throwable_, __args);
            }

            [global::Android.Runtime.Register("onSubscribe", "(Lio/reactivex/disposables/Disposable;)V", "")]
            public unsafe void OnSubscribe(global::IO.Reactivex.Disposables.IDisposable d)
            {
                if (id_onSubscribe_Lio_reactivex_disposables_Disposable_ == IntPtr.Zero)
                    id_onSubscribe_Lio_reactivex_disposables_Disposable_ = JNIEnv.GetMethodID(class_ref, "onSubscribe", "(Lio/reactivex/disposables/Disposable;)V");
                JValue* __args = stackalloc JValue[1];
                __args[0] = new JValue(d);
                JNIEnv.CallVoidMethod(Handle, id_onSubscribe_Lio_reactivex_disposables_Disposable_, __args);
            }
        }
    }

    /// <summary>
    /// Wraps the operator built from a Java Iterable of sources rather than an array, so no array
    /// is created, copied back or released.
    /// </summary>
    [global::Android.Runtime.Register("io/reactivex/internal/operators/completable/CompletableMergeDelayErrorIterable", DoNotGenerateAcw = true)]
    public sealed class CompletableMergeDelayErrorIterable : global::IO.Reactivex.Completable
    {
        /// <summary>
        /// JNI signature of the constructor, which takes a java.lang.Iterable.
        /// </summary>
        const string CtorSignature = "(Ljava/lang/Iterable;)V";

        internal static IntPtr java_class_handle;
        static IntPtr id_ctor_Ljava_lang_Iterable_;
        static IntPtr id_subscribeActual_Lio_reactivex_CompletableObserver_;

        internal static IntPtr class_ref
        {
            get { return JNIEnv.FindClass("io/reactivex/internal/operators/completable/CompletableMergeDelayErrorIterable", ref java_class_handle); }
        }

        protected override IntPtr ThresholdClass
        {
            get { return class_ref; }
        }

        protected override Type ThresholdType
        {
            get { return typeof(CompletableMergeDelayErrorIterable); }
        }

        internal CompletableMergeDelayErrorIterable(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Passes the Iterable as its existing Java reference. Unlike the array constructors,
        /// nothing needs releasing afterwards.
        /// </summary>
        [global::Android.Runtime.Register(".ctor", "(Ljava/lang/Iterable;)V", "")]
        public unsafe CompletableMergeDelayErrorIterable(global::Java.Lang.IIterable sources)
            : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            if (Handle != IntPtr.Zero)
                return;

            JValue* __args = stackalloc JValue[1];
            // The JValue holds the Iterable's Java reference, so the Java constructor sees the
            // same Java object the caller passed in.
            __args[0] = new JValue(sources);

            if (GetType() != typeof(CompletableMergeDelayErrorIterable))
            {
                SetHandle(JNIEnv.StartCreateInstance(GetType(), CtorSignature, __args), JniHandleOwnership.TransferLocalRef);
                JNIEnv.FinishCreateInstance(Handle, CtorSignature, __args);
                return;
            }

            if (id_ctor_Ljava_lang_Iterable_ == IntPtr.Zero)
                id_ctor_Ljava_lang_Iterable_ = JNIEnv.GetMethodID(class_ref, "<init>", CtorSignature);
            // Allocates the Java object, attaches the local reference to this wrapper, and then
            // runs the cached constructor.
            SetHandle(JNIEnv.StartCreateInstance(class_ref, id_ctor_Ljava_lang_Iterable_, __args), JniHandleOwnership.TransferLocalRef);
            JNIEnv.FinishCreateInstance(Handle, class_ref, id_ctor_Ljava_lang_Iterable_, __args);
        }

        [global::Android.Runtime.Register("subscribeActual", "(Lio/reactivex/CompletableObserver;)V", "")]
        public override unsafe void SubscribeActual(global::IO.Reactivex.ICompletableObserver s)
        {
            if (id_subscribeActual_Lio_reactivex_CompletableObserver_ == IntPtr.Zero)
                id_subscribeActual_Lio_reactivex_CompletableObserver_ = JNIEnv.GetMethodID(class_ref, "subscribeActual", "(Lio/reactivex/CompletableObserver;)V");
            JValue* __args = stackalloc JValue[1];
            __args[0] = new JValue(s);
            JNIEnv.CallVoidMethod(Handle, id_subscribeActual_Lio_reactivex_CompletableObserver_, __args);
        }
    }

    /// <summary>
    /// Iterable-based counterpart of CompletableMergeArray. Its construction matches
    /// CompletableMergeDelayErrorIterable, apart from the bound Java class.
    /// </summary>
    [global::Android.Runtime.Register("io/reactivex/internal/operators/completable/CompletableMergeIterable", DoNotGenerateAcw = true)]
    public sealed class CompletableMergeIterable : global::IO.Reactivex.Completable
    {
        /// <summary>
        /// Same Iterable signature as CompletableMergeDelayErrorIterable, with its constructor id
        /// cached separately for this class.
        /// </summary>
        const string CtorSignature = "(Ljava/lang/Iterable;)V";

        internal static IntPtr java_class_handle;
        static IntPtr id_ctor_Ljava_lang_Iterable_;
        static IntPtr id_subscribeActual_Lio_reactivex_CompletableObserver_;

        internal static IntPtr class_ref
        {
            get { return JNIEnv.FindClass("io/reactivex/internal/operators/completable/CompletableMergeIterable", ref java_class_handle); }
        }

        protected override IntPtr ThresholdClass
        {
            get { return class_ref; }
        }

        protected override Type ThresholdType
        {
            get { return typeof(CompletableMergeIterable); }
        }

        internal CompletableMergeIterable(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Builds the Java operator from the Iterable's Java reference, with no marshalling step in
        /// between.
        /// </summary>
        [global::Android.Runtime.Register(".ctor", "(Ljava/lang/Iterable;)V", "")]
        public unsafe CompletableMergeIterable(global::Java.Lang.IIterable sources)
            : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            if (Handle != IntPtr.Zero)
                return;

            JValue* __args = stackalloc JValue[1];
            __args[0] = new JValue(sources);

            if (GetType() != typeof(CompletableMergeIterable))
            {
                SetHandle(JNIEnv.StartCreateInstance(GetType(), CtorSignature, __args), JniHandleOwnership.TransferLocalRef);
                JNIEnv.FinishCreateInstance(Handle, CtorSignature, __args);
                return;
            }

            if (id_ctor_Ljava_lang_Iterable_ == IntPtr.Zero)
                id_ctor_Ljava_lang_Iterable_ = JNIEnv.GetMethodID(class_ref, "<init>", CtorSignature);
            // The Java object is allocated first and its constructor is run only after Handle is
            // set.
            SetHandle(JNIEnv.StartCreateInstance(class_ref, id_ctor_Ljava_lang_Iterable_, __args), JniHandleOwnership.TransferLocalRef);
            JNIEnv.FinishCreateInstance(Handle, class_ref, id_ctor_Ljava_lang_Iterable_, __args);
        }

        [global::Android.Runtime.Register("subscribeActual", "(Lio/reactivex/CompletableObserver;)V", "")]
        public override unsafe void SubscribeActual(global::IO.Reactivex.ICompletableObserver s)
        {
            if (id_subscribeActual_Lio_reactivex_CompletableObserver_ == IntPtr.Zero)
                id_subscribeActual_Lio_reactivex_CompletableObserver_ = JNIEnv.GetMethodID(class_ref, "subscribeActual", "(Lio/reactivex/CompletableObserver;)V");
            JValue* __args = stackalloc JValue[1];
            __args[0] = new JValue(s);
            JNIEnv.CallVoidMethod(Handle, id_subscribeActual_Lio_reactivex_CompletableObserver_, __args);
        }

        /// <summary>
        /// The Java side extends AtomicBoolean, so this wrapper inherits AtomicBoolean's bound
        /// members alongside the three observer callbacks.
        /// </summary>
        [global::Android.Runtime.Register("io/reactivex/internal/operators/completable/CompletableMergeIterable$MergeCompletableObserver", DoNotGenerateAcw = true)]
        public sealed class MergeCompletableObserver : global::Java.Util.Concurrent.Atomic.AtomicBoolean, global::IO.Reactivex.ICompletableObserver
        {
            internal static IntPtr java_class_handle;
            static IntPtr id_onComplete;
            static IntPtr id_onError_Ljava_lang_Throwable_;
            static IntPtr id_onSubscribe_Lio_reactivex_disposables_Disposable_;

            internal static IntPtr class_ref
            {
                get { return JNIEnv.FindClass("io/reactivex/internal/operators/completable/CompletableMergeIterable$MergeCompletableObserver", ref java_class_handle); }
            }

            protected override IntPtr ThresholdClass
            {
                get { return class_ref; }
            }

            protected override Type ThresholdType
            {
                get { return typeof(MergeCompletableObserver); }
            }

            /// <summary>
            /// Wraps an existing Java observer reference under the given ownership rule.
            /// </summary>
            internal MergeCompletableObserver(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            [global::Android.Runtime.Register("onComplete", "()V", "")]
            public void OnComplete()
            {
                if (id_onComplete == IntPtr.Zero)
                    id_onComplete = JNIEnv.GetMethodID(class_ref, "onComplete", "()V");
                JNIEnv.CallVoidMethod(Handle, id_onComplete);
            }

            [global::Android.Runtime.Register("onError", "(Ljava/lang/Throwable;)V", "")]
            public unsafe void OnError(global::Java.Lang.Throwable e)
            {
                if (id_onError_Ljava_lang_Throwable_ == IntPtr.Zero)
                    id_onError_Ljava_lang_Throwable_ = JNIEnv.GetMethodID(class_ref, "onError", "(Ljava/lang/Throwable;)V");
                JValue* __args = stackalloc JValue[1];
                __args[0] = new JValue(e);
                JNIEnv.CallVoidMethod(Handle, id_onError_Ljava_lang_Throwable_, __args);
            }

            [global::Android.Runtime.Register("onSubscribe", "(Lio/reactivex/disposables/Disposable;)V", "")]
            public unsafe void OnSubscribe(global::IO.Reactivex.Disposables.IDisposable d)
            {
                if (id_onSubscribe_Lio_reactivex_disposables_Disposable_ == IntPtr.Zero)
                    id_onSubscribe_Lio_reactivex_disposables_Disposable_ = JNIEnv.GetMethodID(class_ref, "onSubscribe", "(Lio/reactivex/disposables/Disposable;)V");
                JValue* __args = stackalloc JValue[1];
                __args[0] = new JValue(d);
                JNIEnv.CallVoidMethod(Handle, id_onSubscribe_Lio_reactivex_disposables_Disposable_, __args);
            }
        }
    }

    /// <summary>
    /// Has no public constructor. The way shown to obtain one is the Instance property, which reads
    /// the Java static field INSTANCE.
    /// </summary>
    [global::Android.Runtime.Register("io/reactivex/internal/operators/completable/CompletableNever", DoNotGenerateAcw = true)]
    public sealed class CompletableNever : global::IO.Reactivex.Completable
    {
        /// <summary>
        /// Cached id of the static INSTANCE field, resolved on the first read of Instance.
        /// </summary>
        static IntPtr INSTANCE_jfieldId;
        internal static IntPtr java_class_handle;
        static IntPtr id_subscribeActual_Lio_reactivex_CompletableObserver_;

        [global::Android.Runtime.Register("INSTANCE")]
        public static global::IO.Reactivex.Completable Instance
        {
            get
            {
                if (INSTANCE_jfieldId == IntPtr.Zero)
                    INSTANCE_jfieldId = JNIEnv.GetStaticFieldID(class_ref, "INSTANCE", "Lio/reactivex/Completable;");
                // GetStaticObjectField returns a new local reference to the Java object stored in
                // the field.
                IntPtr instance = JNIEnv.GetStaticObjectField(class_ref, INSTANCE_jfieldId);
                // GetObject wraps that reference as a Completable, and TransferLocalRef hands the
                // local reference over to it, so this getter does not release the reference
                // itself.
                return global::Java.Lang.Object.GetObject<global::IO.Reactivex.Completable>(instance, JniHandleOwnership.TransferLocalRef);
            }
        }

        internal static IntPtr class_ref
        {
            get { return JNIEnv.FindClass("io/reactivex/internal/operators/completable/CompletableNever", ref java_class_handle); }
        }

        protected override IntPtr ThresholdClass
        {
            get { return class_ref; }
        }

        protected override Type ThresholdType
        {
            get { return typeof(CompletableNever); }
        }

        /// <summary>
        /// Runtime entry point for wrapping the Java singleton or any other existing Java
        /// reference.
        /// </summary>
        internal CompletableNever(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        [global::Android.Runtime.Register("subscribeActual", "(Lio/reactivex/CompletableObserver;)V", "")]
        public override unsafe void SubscribeActual(global::IO.Reactivex.ICompletableObserver s)
        {
            if (id_subscribeActual_Lio_reactivex_CompletableObserver_ == IntPtr.Zero)
                id_subscribeActual_Lio_reactivex_CompletableObserver_ = JNIEnv.GetMethodID(class_ref, "subscribeActual", "(Lio/reactivex/CompletableObserver;)V");
            JValue* __args = stackalloc JValue[1];
            __args[0] = new JValue(s);
            JNIEnv.CallVoidMethod(Handle, id_subscribeActual_Lio_reactivex_CompletableObserver_, __args);
        }
    }
}
