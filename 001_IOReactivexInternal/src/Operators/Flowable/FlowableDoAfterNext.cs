/*
 * Exposes Java operator classes to managed code through JNI, with no logic of its own on the
 * managed side. The outer operator builds its Java peer from a source Flowable and an IConsumer,
 * and SubscribeActual passes the subscriber straight to Java. The two nested subscriber wrappers
 * only wrap existing Java objects and forward OnNext, Poll, RequestFusion and, in the conditional
 * one, TryOnNext. Each type shares per-class static state: a cached class handle and method IDs
 * that are looked up on first use and then reused by every instance.
 */
using System;
using Android.Runtime;
using IO.Reactivex.Functions;
using IO.Reactivex.Internal.Fuseable;
using IO.Reactivex.Internal.Subscribers;
using Java.Interop;
using Java.Lang;
using Org.Reactivestreams;

namespace IO.Reactivex.Internal.Operators.Flowable
{
	[Register("io/reactivex/internal/operators/flowable/FlowableDoAfterNext", DoNotGenerateAcw = true)]
	[JavaTypeParameters(new string[] { "T" })]
	public sealed class FlowableDoAfterNext : AbstractFlowableWithUpstream
	{
		// Filled in by FindClass the first time class_ref is read. It stays zero until then, and
		// later reads return the cached reference without another lookup.
		internal static IntPtr java_class_handle;
		// Constructor and method IDs are resolved lazily. IntPtr.Zero means "not looked up yet",
		// and each ID is then kept for every later call on any instance.
		static IntPtr id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Consumer_;
		static IntPtr id_subscribeActual_Lorg_reactivestreams_Subscriber_;

		internal static IntPtr class_ref
		{
			get { return JNIEnv.FindClass("io/reactivex/internal/operators/flowable/FlowableDoAfterNext", ref java_class_handle); }
		}

		// Gives the base wrapper the Java class and the managed type that this binding stands for.
		protected override IntPtr ThresholdClass
		{
			get { return class_ref; }
		}

		protected override Type ThresholdType
		{
			get { return typeof(FlowableDoAfterNext); }
		}

		// Wraps an already existing Java object. transfer decides whether the wrapper takes over
		// javaReference or leaves it with the caller.
		internal FlowableDoAfterNext(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		// The base is given IntPtr.Zero, so no Java object exists yet. The body then creates one
		// by running the Java constructor with source and onAfterNext.
		[Register(".ctor", "(Lio/reactivex/Flowable;Lio/reactivex/functions/Consumer;)V", "")]
		public unsafe FlowableDoAfterNext(IO.Reactivex.Flowable source, IConsumer onAfterNext) : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle that is already set means a peer was attached during base construction.
			// Returning here avoids creating a second Java object.
			if (Handle != IntPtr.Zero)
				return;

			// The argument block lives on this stack frame only. The JValues carry the existing
			// handles of source and onAfterNext, so no extra references are made.
			JValue* args = stackalloc JValue[2];
			args[0] = new JValue(source);
			args[1] = new JValue(onAfterNext);
			if (GetType() != typeof(FlowableDoAfterNext))
			{
				SetHandle(JNIEnv.StartCreateInstance(GetType(), "(Lio/reactivex/Flowable;Lio/reactivex/functions/Consumer;)V", args), JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance(Handle, "(Lio/reactivex/Flowable;Lio/reactivex/functions/Consumer;)V", args);
				return;
			}

			if (id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Consumer_ == IntPtr.Zero)
				id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Consumer_ = JNIEnv.GetMethodID(class_ref, "<init>", "(Lio/reactivex/Flowable;Lio/reactivex/functions/Consumer;)V");
			// StartCreateInstance allocates the Java object, and SetHandle takes over the returned
			// local reference. Only then does FinishCreateInstance run <init>, so the handle is
			// set before the Java constructor body executes.
			SetHandle(JNIEnv.StartCreateInstance(class_ref, id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Consumer_, args), JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance(Handle, class_ref, id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Consumer_, args);
		}

		// Forwards s to subscribeActual on this object's Java handle. Nothing is checked or stored
		// on the managed side.
		[Register("subscribeActual", "(Lorg/reactivestreams/Subscriber;)V", "")]
		public override unsafe void SubscribeActual(ISubscriber s)
		{
			if (id_subscribeActual_Lorg_reactivestreams_Subscriber_ == IntPtr.Zero)
				id_subscribeActual_Lorg_reactivestreams_Subscriber_ = JNIEnv.GetMethodID(class_ref, "subscribeActual", "(Lorg/reactivestreams/Subscriber;)V");
			JValue* args = stackalloc JValue[1];
			args[0] = new JValue(s);
			JNIEnv.CallVoidMethod(Handle, id_subscribeActual_Lorg_reactivestreams_Subscriber_, args);
		}

		// Has only the handle constructor, so managed code never creates it. Instances exist only
		// as wrappers around Java objects.
		[Register("io/reactivex/internal/operators/flowable/FlowableDoAfterNext$DoAfterConditionalSubscriber", DoNotGenerateAcw = true)]
		[JavaTypeParameters(new string[] { "T" })]
		public sealed class DoAfterConditionalSubscriber : BasicFuseableConditionalSubscriber
		{
			internal static IntPtr java_class_handle;
			static IntPtr id_onNext_Ljava_lang_Object_;
			static IntPtr id_poll;
			static IntPtr id_requestFusion_I;
			static IntPtr id_tryOnNext_Ljava_lang_Object_;

			internal static IntPtr class_ref
			{
				get { return JNIEnv.FindClass("io/reactivex/internal/operators/flowable/FlowableDoAfterNext$DoAfterConditionalSubscriber", ref java_class_handle); }
			}

			protected override IntPtr ThresholdClass
			{
				get { return class_ref; }
			}

			protected override Type ThresholdType
			{
				get { return typeof(DoAfterConditionalSubscriber); }
			}

			internal DoAfterConditionalSubscriber(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
			{
			}

			[Register("onNext", "(Ljava/lang/Object;)V", "")]
			public override unsafe void OnNext(Java.Lang.Object t)
			{
				if (id_onNext_Ljava_lang_Object_ == IntPtr.Zero)
					id_onNext_Ljava_lang_Object_ = JNIEnv.GetMethodID(class_ref, "onNext", "(Ljava/lang/Object;)V");
				// t becomes a new local reference that must be released. The finally deletes it
				// even when the Java call throws, so frequent calls do not fill the JNI local
				// reference table.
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

			[Register("poll", "()Ljava/lang/Object;", "")]
			public override Java.Lang.Object Poll()
			{
				if (id_poll == IntPtr.Zero)
					id_poll = JNIEnv.GetMethodID(class_ref, "poll", "()Ljava/lang/Object;");
				// CallObjectMethod returns a local reference. TransferLocalRef lets GetObject take
				// ownership and release it, and a null Java result comes back as null.
				return Java.Lang.Object.GetObject<Java.Lang.Object>(JNIEnv.CallObjectMethod(Handle, id_poll), JniHandleOwnership.TransferLocalRef);
			}

			// mode is passed through unchanged, and the Java answer is returned as is. Neither
			// value is interpreted here.
			[Register("requestFusion", "(I)I", "")]
			public override unsafe int RequestFusion(int mode)
			{
				if (id_requestFusion_I == IntPtr.Zero)
					id_requestFusion_I = JNIEnv.GetMethodID(class_ref, "requestFusion", "(I)I");
				JValue* args = stackalloc JValue[1];
				args[0] = new JValue(mode);
				return JNIEnv.CallIntMethod(Handle, id_requestFusion_I, args);
			}

			// Handles the local reference the same way OnNext does, but returns the Java boolean
			// to the caller.
			[Register("tryOnNext", "(Ljava/lang/Object;)Z", "")]
			public override unsafe bool TryOnNext(Java.Lang.Object t)
			{
				if (id_tryOnNext_Ljava_lang_Object_ == IntPtr.Zero)
					id_tryOnNext_Ljava_lang_Object_ = JNIEnv.GetMethodID(class_ref, "tryOnNext", "(Ljava/lang/Object;)Z");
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

		// Same forwarding as the conditional variant, minus TryOnNext. It also exists only as a
		// wrapper around an existing Java handle.
		[Register("io/reactivex/internal/operators/flowable/FlowableDoAfterNext$DoAfterSubscriber", DoNotGenerateAcw = true)]
		[JavaTypeParameters(new string[] { "T" })]
		public sealed class DoAfterSubscriber : BasicFuseableSubscriber
		{
			internal static IntPtr java_class_handle;
			static IntPtr id_onNext_Ljava_lang_Object_;
			static IntPtr id_poll;
			static IntPtr id_requestFusion_I;

			internal static IntPtr class_ref
			{
				get { return JNIEnv.FindClass("io/reactivex/internal/operators/flowable/FlowableDoAfterNext$DoAfterSubscriber", ref java_class_handle); }
			}

			protected override IntPtr ThresholdClass
			{
				get { return class_ref; }
			}

			protected override Type ThresholdType
			{
				get { return typeof(DoAfterSubscriber); }
			}

			internal DoAfterSubscriber(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
			{
			}

			[Register("onNext", "(Ljava/lang/Object;)V", "")]
			public override unsafe void OnNext(Java.Lang.Object t)
			{
				if (id_onNext_Ljava_lang_Object_ == IntPtr.Zero)
					id_onNext_Ljava_lang_Object_ = JNIEnv.GetMethodID(class_ref, "onNext", "(Ljava/lang/Object;)V");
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

			[Register("poll", "()Ljava/lang/Object;", "")]
			public override Java.Lang.Object Poll()
			{
				if (id_poll == IntPtr.Zero)
					id_poll = JNIEnv.GetMethodID(class_ref, "poll", "()Ljava/lang/Object;");
				// The result follows the same ownership rule as the conditional Poll: the local
				// reference is handed over and released by GetObject.
				return Java.Lang.Object.GetObject<Java.Lang.Object>(JNIEnv.CallObjectMethod(Handle, id_poll), JniHandleOwnership.TransferLocalRef);
			}

			[Register("requestFusion", "(I)I", "")]
			public override unsafe int RequestFusion(int mode)
			{
				if (id_requestFusion_I == IntPtr.Zero)
					id_requestFusion_I = JNIEnv.GetMethodID(class_ref, "requestFusion", "(I)I");
				JValue* args = stackalloc JValue[1];
				args[0] = new JValue(mode);
				return JNIEnv.CallIntMethod(Handle, id_requestFusion_I, args);
			}
		}
	}
}
