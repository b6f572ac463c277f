/*
 * Lets .NET code drive a Java single-value operator and its two inner observer classes through
 * JNI. Each member looks up its Java method ID on first use, keeps it in a static field, and
 * forwards its arguments as a JValue array to the Java object behind Handle. The outer class hands
 * a source and a publisher to the Java constructor and forwards subscription through
 * SubscribeActual. The nested classes extend AtomicReference and only wrap existing Java
 * references, since their sole constructors take a handle. No operator logic runs in .NET; every
 * call is marshalled to Java.
 */
using System;
using Android.Runtime;
using Java.Interop;
using Org.Reactivestreams;

namespace IO.Reactivex.Internal.Operators.Single
{
	[Register("io/reactivex/internal/operators/single/SingleTakeUntil", DoNotGenerateAcw = true)]
	[JavaTypeParameters(new string[] { "T", "U" })]
	public sealed class SingleTakeUntil : global::IO.Reactivex.Single
	{
		// The same signature feeds the Register attribute and both constructor lookups, so they
		// cannot drift apart.
		const string CtorSignature = "(Lio/reactivex/SingleSource;Lorg/reactivestreams/Publisher;)V";

		// FindClass receives this field by ref, so the class handle found on first access is kept
		// here for later calls.
		internal static IntPtr java_class_handle;
		// Zero means the method ID has not been looked up yet; the first call pays for GetMethodID
		// and later calls reuse the value.
		static IntPtr id_ctor_SingleSource_Publisher;
		static IntPtr id_subscribeActual;

		internal static IntPtr class_ref
		{
			get { return JNIEnv.FindClass("io/reactivex/internal/operators/single/SingleTakeUntil", ref java_class_handle); }
		}

		protected override IntPtr ThresholdClass
		{
			get { return class_ref; }
		}

		protected override Type ThresholdType
		{
			get { return typeof(SingleTakeUntil); }
		}

		// Wraps a Java object that already exists; transfer decides whether this wrapper takes
		// over the given reference.
		internal SingleTakeUntil(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		[Register(".ctor", CtorSignature, "")]
		public unsafe SingleTakeUntil(ISingleSource source, IPublisher other)
			: base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Returns early when a Java peer is already attached, so no second Java instance is
			// created for this object.
			if (Handle != IntPtr.Zero)
				return;

			// The stack buffer lives only until the constructor returns and holds the arguments in
			// Java parameter order: source first, then other.
			JValue* args = stackalloc JValue[2];
			args[0] = new JValue((IJavaObject)source);
			args[1] = new JValue((IJavaObject)other);

			if (GetType() != typeof(SingleTakeUntil))
			{
				SetHandle(JNIEnv.StartCreateInstance(GetType(), CtorSignature, args), JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance(Handle, CtorSignature, args);
				return;
			}

			if (id_ctor_SingleSource_Publisher == IntPtr.Zero)
				id_ctor_SingleSource_Publisher = JNIEnv.GetMethodID(class_ref, "<init>", CtorSignature);

			// Allocation and the Java constructor call are split, so Handle is set and owns the
			// new local reference before the Java constructor runs.
			SetHandle(JNIEnv.StartCreateInstance(class_ref, id_ctor_SingleSource_Publisher, args), JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance(Handle, class_ref, id_ctor_SingleSource_Publisher, args);
		}

		[Register("subscribeActual", "(Lio/reactivex/SingleObserver;)V", "")]
		protected override unsafe void SubscribeActual(ISingleObserver observer)
		{
			if (id_subscribeActual == IntPtr.Zero)
				id_subscribeActual = JNIEnv.GetMethodID(class_ref, "subscribeActual", "(Lio/reactivex/SingleObserver;)V");

			JValue* args = stackalloc JValue[1];
			args[0] = new JValue((IJavaObject)observer);
			// Runs the Java subscribeActual on this object, passing the observer as its Java peer.
			JNIEnv.CallVoidMethod(Handle, id_subscribeActual, args);
		}

		[Register("io/reactivex/internal/operators/single/SingleTakeUntil$TakeUntilMainObserver", DoNotGenerateAcw = true)]
		[JavaTypeParameters(new string[] { "T" })]
		public sealed class TakeUntilMainObserver : Java.Util.Concurrent.Atomic.AtomicReference, ISingleObserver, IJavaObject, System.IDisposable, global::IO.Reactivex.Disposables.IDisposable
		{
			// These fields hide the outer class's fields of the same name, so each nested class
			// caches its own class handle.
			internal static new IntPtr java_class_handle;
			static IntPtr id_isDisposed;
			static IntPtr id_dispose;
			static IntPtr id_onError;
			static IntPtr id_onSubscribe;
			static IntPtr id_onSuccess;

			internal static new IntPtr class_ref
			{
				get { return JNIEnv.FindClass("io/reactivex/internal/operators/single/SingleTakeUntil$TakeUntilMainObserver", ref java_class_handle); }
			}

			protected override IntPtr ThresholdClass
			{
				get { return class_ref; }
			}

			protected override Type ThresholdType
			{
				get { return typeof(SingleTakeUntil.TakeUntilMainObserver); }
			}

			internal TakeUntilMainObserver(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
			{
			}

			// Holds no managed state; each read asks the Java object again.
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

			// The new Dispose hides the base method, and because the class lists
			// System.IDisposable again, that interface and the Rx Disposable both map here. A
			// using block therefore calls the Java dispose().
			[Register("dispose", "()V", "")]
			public new void Dispose()
			{
				if (id_dispose == IntPtr.Zero)
					id_dispose = JNIEnv.GetMethodID(class_ref, "dispose", "()V");
				JNIEnv.CallVoidMethod(Handle, id_dispose);
			}

			[Register("onError", "(Ljava/lang/Throwable;)V", "")]
			public unsafe void OnError(Java.Lang.Throwable e)
			{
				if (id_onError == IntPtr.Zero)
					id_onError = JNIEnv.GetMethodID(class_ref, "onError", "(Ljava/lang/Throwable;)V");

				JValue* args = stackalloc JValue[1];
				args[0] = new JValue((IJavaObject)e);
				JNIEnv.CallVoidMethod(Handle, id_onError, args);
			}

			[Register("onSubscribe", "(Lio/reactivex/disposables/Disposable;)V", "")]
			public unsafe void OnSubscribe(global::IO.Reactivex.Disposables.IDisposable d)
			{
				if (id_onSubscribe == IntPtr.Zero)
					id_onSubscribe = JNIEnv.GetMethodID(class_ref, "onSubscribe", "(Lio/reactivex/disposables/Disposable;)V");

				JValue* args = stackalloc JValue[1];
				args[0] = new JValue((IJavaObject)d);
				JNIEnv.CallVoidMethod(Handle, id_onSubscribe, args);
			}

			[Register("onSuccess", "(Ljava/lang/Object;)V", "")]
			public unsafe void OnSuccess(Java.Lang.Object value)
			{
				if (id_onSuccess == IntPtr.Zero)
					id_onSuccess = JNIEnv.GetMethodID(class_ref, "onSuccess", "(Ljava/lang/Object;)V");

				// Unlike the other methods, the value is turned into a fresh local JNI reference.
				// The finally deletes it even when the Java call throws.
				IntPtr native_value = JNIEnv.ToLocalJniHandle((IJavaObject)value);
				try
				{
					JValue* args = stackalloc JValue[1];
					args[0] = new JValue(native_value);
					JNIEnv.CallVoidMethod(Handle, id_onSuccess, args);
				}
				finally
				{
					JNIEnv.DeleteLocalRef(native_value);
				}
			}
		}

		// Wraps the subscriber that listens to the other publisher. It does not implement the Rx
		// Disposable, so its Dispose is reached through System.IDisposable or by a direct call.
		[Register("io/reactivex/internal/operators/single/SingleTakeUntil$TakeUntilOtherSubscriber", DoNotGenerateAcw = true)]
		public sealed class TakeUntilOtherSubscriber : Java.Util.Concurrent.Atomic.AtomicReference, IFlowableSubscriber, ISubscriber, IJavaObject, System.IDisposable
		{
			internal static new IntPtr java_class_handle;
			static IntPtr id_dispose;
			static IntPtr id_onComplete;
			static IntPtr id_onError;
			static IntPtr id_onNext;
			static IntPtr id_onSubscribe;

			internal static new IntPtr class_ref
			{
				get { return JNIEnv.FindClass("io/reactivex/internal/operators/single/SingleTakeUntil$TakeUntilOtherSubscriber", ref java_class_handle); }
			}

			protected override IntPtr ThresholdClass
			{
				get { return class_ref; }
			}

			protected override Type ThresholdType
			{
				get { return typeof(SingleTakeUntil.TakeUntilOtherSubscriber); }
			}

			internal TakeUntilOtherSubscriber(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
			{
			}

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
				// Takes no arguments, so no JValue buffer is built.
				JNIEnv.CallVoidMethod(Handle, id_onComplete);
			}

			[Register("onError", "(Ljava/lang/Throwable;)V", "")]
			public unsafe void OnError(Java.Lang.Throwable t)
			{
				if (id_onError == IntPtr.Zero)
					id_onError = JNIEnv.GetMethodID(class_ref, "onError", "(Ljava/lang/Throwable;)V");

				JValue* args = stackalloc JValue[1];
				args[0] = new JValue((IJavaObject)t);
				JNIEnv.CallVoidMethod(Handle, id_onError, args);
			}

			[Register("onNext", "(Ljava/lang/Object;)V", "")]
			public unsafe void OnNext(Java.Lang.Object t)
			{
				if (id_onNext == IntPtr.Zero)
					id_onNext = JNIEnv.GetMethodID(class_ref, "onNext", "(Ljava/lang/Object;)V");

				JValue* args = stackalloc JValue[1];
				args[0] = new JValue((IJavaObject)t);
				// Passes the item's existing handle, with no temporary local reference to delete
				// afterwards.
				JNIEnv.CallVoidMethod(Handle, id_onNext, args);
			}

			[Register("onSubscribe", "(Lorg/reactivestreams/Subscription;)V", "")]
			public unsafe void OnSubscribe(ISubscription s)
			{
				if (id_onSubscribe == IntPtr.Zero)
					id_onSubscribe = JNIEnv.GetMethodID(class_ref, "onSubscribe", "(Lorg/reactivestreams/Subscription;)V");

				JValue* args = stackalloc JValue[1];
				args[0] = new JValue((IJavaObject)s);
				JNIEnv.CallVoidMethod(Handle, id_onSubscribe, args);
			}
		}
	}
}
