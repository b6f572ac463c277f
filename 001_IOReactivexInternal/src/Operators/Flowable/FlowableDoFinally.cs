/*
 * Binds a Java operator and its two subscriber classes so that managed code can build the operator
 * and call into its subscribers; every member forwards to the Java peer through JNI. The operator
 * is constructed from a source Flowable and an IAction, and SubscribeActual hands the subscriber
 * to Java. Each nested type derives from a queue subscription and also implements the flowable
 * subscriber interface. One object therefore takes signals from upstream (OnSubscribe, OnNext,
 * OnError, OnComplete) and serves downstream (Request, Cancel, Poll, Clear, IsEmpty,
 * RequestFusion). The conditional variant adds TryOnNext. Class handles and method IDs are static
 * per type, resolved on first call and then shared by all instances.
 */
using System;
using Android.Runtime;
using IO.Reactivex.Functions;
using IO.Reactivex.Internal.Fuseable;
using IO.Reactivex.Internal.Subscriptions;
using Java.Interop;
using Java.Lang;
using Org.Reactivestreams;

namespace IO.Reactivex.Internal.Operators.Flowable
{
	[Register("io/reactivex/internal/operators/flowable/FlowableDoFinally", DoNotGenerateAcw = true)]
	[JavaTypeParameters(new string[] { "T" })]
	public sealed class FlowableDoFinally : AbstractFlowableWithUpstream
	{
		// Cached reference used by class_ref. It is zero until the first lookup, then reused by
		// every later call.
		internal static IntPtr java_class_handle;
		// Zero until the first constructor call resolves it. After that it is shared by every new
		// instance.
		static IntPtr id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Action_;
		static IntPtr id_subscribeActual_Lorg_reactivestreams_Subscriber_;

		internal static IntPtr class_ref
		{
			get { return JNIEnv.FindClass("io/reactivex/internal/operators/flowable/FlowableDoFinally", ref java_class_handle); }
		}

		protected override IntPtr ThresholdClass
		{
			get { return class_ref; }
		}

		protected override Type ThresholdType
		{
			get { return typeof(FlowableDoFinally); }
		}

		// Attaches to an existing Java object. transfer says whether this wrapper now owns
		// javaReference.
		internal FlowableDoFinally(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		// Starts with no handle and creates the Java object itself from source and onFinally, both
		// passed by their current handles.
		[Register(".ctor", "(Lio/reactivex/Flowable;Lio/reactivex/functions/Action;)V", "")]
		public unsafe FlowableDoFinally(IO.Reactivex.Flowable source, IAction onFinally) : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Skips creation when a peer was already attached while the base constructor ran, so
			// one managed object never gets two Java objects.
			if (Handle != IntPtr.Zero)
				return;

			JValue* args = stackalloc JValue[2];
			args[0] = new JValue(source);
			args[1] = new JValue(onFinally);
			if (GetType() != typeof(FlowableDoFinally))
			{
				SetHandle(JNIEnv.StartCreateInstance(GetType(), "(Lio/reactivex/Flowable;Lio/reactivex/functions/Action;)V", args), JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance(Handle, "(Lio/reactivex/Flowable;Lio/reactivex/functions/Action;)V", args);
				return;
			}

			if (id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Action_ == IntPtr.Zero)
				id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Action_ = JNIEnv.GetMethodID(class_ref, "<init>", "(Lio/reactivex/Flowable;Lio/reactivex/functions/Action;)V");
			// Allocation and <init> are split so the handle is stored before the Java constructor
			// runs. FinishCreateInstance must come after SetHandle.
			SetHandle(JNIEnv.StartCreateInstance(class_ref, id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Action_, args), JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance(Handle, class_ref, id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Action_, args);
		}

		// The subscriber is handed to Java unchanged. Whatever wrapping happens is done there, not
		// here.
		[Register("subscribeActual", "(Lorg/reactivestreams/Subscriber;)V", "")]
		public override unsafe void SubscribeActual(ISubscriber s)
		{
			if (id_subscribeActual_Lorg_reactivestreams_Subscriber_ == IntPtr.Zero)
				id_subscribeActual_Lorg_reactivestreams_Subscriber_ = JNIEnv.GetMethodID(class_ref, "subscribeActual", "(Lorg/reactivestreams/Subscriber;)V");
			JValue* args = stackalloc JValue[1];
			args[0] = new JValue(s);
			JNIEnv.CallVoidMethod(Handle, id_subscribeActual_Lorg_reactivestreams_Subscriber_, args);
		}

		// Only the handle constructor exists, so instances are obtained from Java, never built in
		// managed code. Its signal methods implement interfaces rather than overriding, because
		// the base type is a subscription.
		[Register("io/reactivex/internal/operators/flowable/FlowableDoFinally$DoFinallyConditionalSubscriber", DoNotGenerateAcw = true)]
		[JavaTypeParameters(new string[] { "T" })]
		public sealed class DoFinallyConditionalSubscriber : BasicIntQueueSubscription, IConditionalSubscriber, IFlowableSubscriber
		{
			internal static IntPtr java_class_handle;
			// One lazily resolved ID per forwarded Java method. Each stays zero until that method
			// is first called.
			static IntPtr id_isEmpty;
			static IntPtr id_cancel;
			static IntPtr id_clear;
			static IntPtr id_onComplete;
			static IntPtr id_onError_Ljava_lang_Throwable_;
			static IntPtr id_onNext_Ljava_lang_Object_;
			static IntPtr id_onSubscribe_Lorg_reactivestreams_Subscription_;
			static IntPtr id_poll;
			static IntPtr id_request_J;
			static IntPtr id_requestFusion_I;
			static IntPtr id_tryOnNext_Ljava_lang_Object_;

			internal static IntPtr class_ref
			{
				get { return JNIEnv.FindClass("io/reactivex/internal/operators/flowable/FlowableDoFinally$DoFinallyConditionalSubscriber", ref java_class_handle); }
			}

			protected override IntPtr ThresholdClass
			{
				get { return class_ref; }
			}

			protected override Type ThresholdType
			{
				get { return typeof(DoFinallyConditionalSubscriber); }
			}

			// Wraps a Java object of this nested class; ownership of javaReference follows
			// transfer.
			internal DoFinallyConditionalSubscriber(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
			{
			}

			public override bool IsEmpty
			{
				[Register("isEmpty", "()Z", "GetIsEmptyHandler")]
				get
				{
					// Asked from Java on every read and never cached, so two reads can differ as
					// items are queued or polled.
					if (id_isEmpty == IntPtr.Zero)
						id_isEmpty = JNIEnv.GetMethodID(class_ref, "isEmpty", "()Z");
					return JNIEnv.CallBooleanMethod(Handle, id_isEmpty);
				}
			}

			// Forwards straight to Java. The wrapper keeps no state of its own, so there is
			// nothing to reset on the managed side.
			[Register("cancel", "()V", "")]
			public override void Cancel()
			{
				if (id_cancel == IntPtr.Zero)
					id_cancel = JNIEnv.GetMethodID(class_ref, "cancel", "()V");
				JNIEnv.CallVoidMethod(Handle, id_cancel);
			}

			// Forwards to Java clear. Any queued content lives only in the Java object.
			[Register("clear", "()V", "")]
			public override void Clear()
			{
				if (id_clear == IntPtr.Zero)
					id_clear = JNIEnv.GetMethodID(class_ref, "clear", "()V");
				JNIEnv.CallVoidMethod(Handle, id_clear);
			}

			// Takes no arguments, so no argument block is needed.
			[Register("onComplete", "()V", "")]
			public void OnComplete()
			{
				if (id_onComplete == IntPtr.Zero)
					id_onComplete = JNIEnv.GetMethodID(class_ref, "onComplete", "()V");
				JNIEnv.CallVoidMethod(Handle, id_onComplete);
			}

			[Register("onError", "(Ljava/lang/Throwable;)V", "")]
			public unsafe void OnError(Throwable t)
			{
				if (id_onError_Ljava_lang_Throwable_ == IntPtr.Zero)
					id_onError_Ljava_lang_Throwable_ = JNIEnv.GetMethodID(class_ref, "onError", "(Ljava/lang/Throwable;)V");
				JValue* args = stackalloc JValue[1];
				// t is passed by its existing handle, so no local reference is created here and
				// none needs deleting, unlike OnNext.
				args[0] = new JValue(t);
				JNIEnv.CallVoidMethod(Handle, id_onError_Ljava_lang_Throwable_, args);
			}

			[Register("onNext", "(Ljava/lang/Object;)V", "")]
			public unsafe void OnNext(Java.Lang.Object t)
			{
				if (id_onNext_Ljava_lang_Object_ == IntPtr.Zero)
					id_onNext_Ljava_lang_Object_ = JNIEnv.GetMethodID(class_ref, "onNext", "(Ljava/lang/Object;)V");
				// A fresh local reference is made for t. The finally releases it even if the Java
				// call throws, keeping the JNI local reference table from growing.
				IntPtr native_t = JNIEnv.ToLocalJniHandle(t);
				try
				{
					JValue* args = stackalloc JValue[1];
					args[0] = new JValue(native_t);
					JNIEnv.CallVoidMethod(Handle, id_onNext_Ljava_lang_Object_, args);
				}
				finally
				{
					JNIEnv.DeleteLocalRef(native_t);
				}
			}

			[Register("onSubscribe", "(Lorg/reactivestreams/Subscription;)V", "")]
			public unsafe void OnSubscribe(ISubscription s)
			{
				if (id_onSubscribe_Lorg_reactivestreams_Subscription_ == IntPtr.Zero)
					id_onSubscribe_Lorg_reactivestreams_Subscription_ = JNIEnv.GetMethodID(class_ref, "onSubscribe", "(Lorg/reactivestreams/Subscription;)V");
				// s is passed by its wrapper's handle and is not stored on the managed side.
				JValue* args = stackalloc JValue[1];
				args[0] = new JValue(s);
				JNIEnv.CallVoidMethod(Handle, id_onSubscribe_Lorg_reactivestreams_Subscription_, args);
			}

			[Register("poll", "()Ljava/lang/Object;", "")]
			public override Java.Lang.Object Poll()
			{
				if (id_poll == IntPtr.Zero)
					id_poll = JNIEnv.GetMethodID(class_ref, "poll", "()Ljava/lang/Object;");
				// GetObject takes ownership of the returned local reference and releases it. A
				// null Java result yields null.
				return Java.Lang.Object.GetObject<Java.Lang.Object>(JNIEnv.CallObjectMethod(Handle, id_poll), JniHandleOwnership.TransferLocalRef);
			}

			[Register("request", "(J)V", "")]
			public override unsafe void Request(long n)
			{
				if (id_request_J == IntPtr.Zero)
					id_request_J = JNIEnv.GetMethodID(class_ref, "request", "(J)V");
				JValue* args = stackalloc JValue[1];
				// n goes over as a 64-bit value, matching J in the signature. No range check is
				// made here, so any handling of zero or negative counts is left to Java.
				args[0] = new JValue(n);
				JNIEnv.CallVoidMethod(Handle, id_request_J, args);
			}

			[Register("requestFusion", "(I)I", "")]
			public override unsafe int RequestFusion(int mode)
			{
				// mode and the returned value are passed through untouched. Their meaning is
				// decided by Java.
				if (id_requestFusion_I == IntPtr.Zero)
					id_requestFusion_I = JNIEnv.GetMethodID(class_ref, "requestFusion", "(I)I");
				JValue* args = stackalloc JValue[1];
				args[0] = new JValue(mode);
				return JNIEnv.CallIntMethod(Handle, id_requestFusion_I, args);
			}

			[Register("tryOnNext", "(Ljava/lang/Object;)Z", "")]
			public unsafe bool TryOnNext(Java.Lang.Object t)
			{
				if (id_tryOnNext_Ljava_lang_Object_ == IntPtr.Zero)
					id_tryOnNext_Ljava_lang_Object_ = JNIEnv.GetMethodID(class_ref, "tryOnNext", "(Ljava/lang/Object;)Z");
				// Uses the same local reference handling as OnNext. The Java boolean is returned
				// from inside the try, and the reference is still released afterwards.
				IntPtr native_t = JNIEnv.ToLocalJniHandle(t);
				try
				{
					JValue* args = stackalloc JValue[1];
					args[0] = new JValue(native_t);
					return JNIEnv.CallBooleanMethod(Handle, id_tryOnNext_Ljava_lang_Object_, args);
				}
				finally
				{
					JNIEnv.DeleteLocalRef(native_t);
				}
			}
		}

		// Same forwarding as the conditional type without TryOnNext. It also exists only as a
		// wrapper of an existing Java object.
		[Register("io/reactivex/internal/operators/flowable/FlowableDoFinally$DoFinallySubscriber", DoNotGenerateAcw = true)]
		[JavaTypeParameters(new string[] { "T" })]
		public sealed class DoFinallySubscriber : BasicIntQueueSubscription, IFlowableSubscriber
		{
			internal static IntPtr java_class_handle;
			static IntPtr id_isEmpty;
			static IntPtr id_cancel;
			static IntPtr id_clear;
			static IntPtr id_onComplete;
			static IntPtr id_onError_Ljava_lang_Throwable_;
			static IntPtr id_onNext_Ljava_lang_Object_;
			static IntPtr id_onSubscribe_Lorg_reactivestreams_Subscription_;
			static IntPtr id_poll;
			static IntPtr id_request_J;
			static IntPtr id_requestFusion_I;

			internal static IntPtr class_ref
			{
				get { return JNIEnv.FindClass("io/reactivex/internal/operators/flowable/FlowableDoFinally$DoFinallySubscriber", ref java_class_handle); }
			}

			protected override IntPtr ThresholdClass
			{
				get { return class_ref; }
			}

			protected override Type ThresholdType
			{
				get { return typeof(DoFinallySubscriber); }
			}

			internal DoFinallySubscriber(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
			{
			}

			public override bool IsEmpty
			{
				[Register("isEmpty", "()Z", "GetIsEmptyHandler")]
				get
				{
					// The ID is shared by all instances, and the answer comes fresh from Java on
					// each read.
					if (id_isEmpty == IntPtr.Zero)
						id_isEmpty = JNIEnv.GetMethodID(class_ref, "isEmpty", "()Z");
					return JNIEnv.CallBooleanMethod(Handle, id_isEmpty);
				}
			}

			[Register("cancel", "()V", "")]
			public override void Cancel()
			{
				if (id_cancel == IntPtr.Zero)
					id_cancel = JNIEnv.GetMethodID(class_ref, "cancel", "()V");
				// Cancellation is carried out entirely by the Java object behind Handle.
				JNIEnv.CallVoidMethod(Handle, id_cancel);
			}

			[Register("clear", "()V", "")]
			public override void Clear()
			{
				if (id_clear == IntPtr.Zero)
					id_clear = JNIEnv.GetMethodID(class_ref, "clear", "()V");
				JNIEnv.CallVoidMethod(Handle, id_clear);
			}

			[Register("onComplete", "()V", "")]
			public void OnComplete()
			{
				if (id_onComplete == IntPtr.Zero)
					id_onComplete = JNIEnv.GetMethodID(class_ref, "onComplete", "()V");
				// Forwards completion to Java with no arguments.
				JNIEnv.CallVoidMethod(Handle, id_onComplete);
			}

			[Register("onError", "(Ljava/lang/Throwable;)V", "")]
			public unsafe void OnError(Throwable t)
			{
				if (id_onError_Ljava_lang_Throwable_ == IntPtr.Zero)
					id_onError_Ljava_lang_Throwable_ = JNIEnv.GetMethodID(class_ref, "onError", "(Ljava/lang/Throwable;)V");
				JValue* args = stackalloc JValue[1];
				// t's existing handle is used directly, so there is no local reference to clean
				// up.
				args[0] = new JValue(t);
				JNIEnv.CallVoidMethod(Handle, id_onError_Ljava_lang_Throwable_, args);
			}

			[Register("onNext", "(Ljava/lang/Object;)V", "")]
			public unsafe void OnNext(Java.Lang.Object t)
			{
				if (id_onNext_Ljava_lang_Object_ == IntPtr.Zero)
					id_onNext_Ljava_lang_Object_ = JNIEnv.GetMethodID(class_ref, "onNext", "(Ljava/lang/Object;)V");
				// The local reference for t is released in the finally whether the call returns or
				// throws.
				IntPtr native_t = JNIEnv.ToLocalJniHandle(t);
				try
				{
					JValue* args = stackalloc JValue[1];
					args[0] = new JValue(native_t);
					JNIEnv.CallVoidMethod(Handle, id_onNext_Ljava_lang_Object_, args);
				}
				finally
				{
					JNIEnv.DeleteLocalRef(native_t);
				}
			}

			[Register("onSubscribe", "(Lorg/reactivestreams/Subscription;)V", "")]
			public unsafe void OnSubscribe(ISubscription s)
			{
				if (id_onSubscribe_Lorg_reactivestreams_Subscription_ == IntPtr.Zero)
					id_onSubscribe_Lorg_reactivestreams_Subscription_ = JNIEnv.GetMethodID(class_ref, "onSubscribe", "(Lorg/reactivestreams/Subscription;)V");
				JValue* args = stackalloc JValue[1];
				args[0] = new JValue(s);
				// The subscription's handle is passed as is, and this wrapper keeps no copy of s.
				JNIEnv.CallVoidMethod(Handle, id_onSubscribe_Lorg_reactivestreams_Subscription_, args);
			}

			[Register("poll", "()Ljava/lang/Object;", "")]
			public override Java.Lang.Object Poll()
			{
				if (id_poll == IntPtr.Zero)
					id_poll = JNIEnv.GetMethodID(class_ref, "poll", "()Ljava/lang/Object;");
				// Ownership of the returned local reference passes to GetObject, and a null result
				// maps to null.
				return Java.Lang.Object.GetObject<Java.Lang.Object>(JNIEnv.CallObjectMethod(Handle, id_poll), JniHandleOwnership.TransferLocalRef);
			}

			[Register("request", "(J)V", "")]
			public override unsafe void Request(long n)
			{
				if (id_request_J == IntPtr.Zero)
					id_request_J = JNIEnv.GetMethodID(class_ref, "request", "(J)V");
				JValue* args = stackalloc JValue[1];
				args[0] = new JValue(n);
				// The long is sent unchanged, so values are neither clamped nor validated here.
				JNIEnv.CallVoidMethod(Handle, id_request_J, args);
			}

			[Register("requestFusion", "(I)I", "")]
			public override unsafe int RequestFusion(int mode)
			{
				if (id_requestFusion_I == IntPtr.Zero)
					id_requestFusion_I = JNIEnv.GetMethodID(class_ref, "requestFusion", "(I)I");
				JValue* args = stackalloc JValue[1];
				args[0] = new JValue(mode);
				// The returned int is whatever Java reports, and callers must read it with the
				// same meaning Java gives it.
				return JNIEnv.CallIntMethod(Handle, id_requestFusion_I, args);
			}
		}
	}
}
