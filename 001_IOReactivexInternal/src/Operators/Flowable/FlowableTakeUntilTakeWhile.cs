/*
 * Binds three Java flowable operator classes and their nested subscriber classes to .NET, so C#
 * code can create them and call their methods. No operator logic runs here: each public
 * constructor creates the Java object, and each method passes its arguments across JNI to the Java
 * method with the same signature. Every wrapper looks up its Java class handle and method IDs on
 * first use and keeps them in static fields, so later calls skip the lookup. The nested
 * subscribers have only the handle constructor, so they can only wrap Java objects that already
 * exist.
 */
using System;
using Android.Runtime;
using Java.Interop;
using Org.Reactivestreams;
using Java.Util.Concurrent;

namespace IO.Reactivex.Internal.Operators.Flowable
{
	[Register ("io/reactivex/internal/operators/flowable/FlowableTakeUntil", DoNotGenerateAcw=true)]
	[JavaTypeParameters (new string [] {"T", "U"})]
	public sealed class FlowableTakeUntil : AbstractFlowableWithUpstream
	{
		// Holds the JNI class reference once class_ref has looked it up, and stays zero until the
		// first access.
		internal static IntPtr java_class_handle;
		// Cached ID of the Java constructor, filled the first time the public constructor needs
		// it.
		static IntPtr id_ctor_Lio_reactivex_Flowable_Lorg_reactivestreams_Publisher_;
		static IntPtr id_subscribeActual_Lorg_reactivestreams_Subscriber_;

		// FindClass fills java_class_handle on the first call and returns the stored handle after
		// that, so every member of this class shares one class lookup.
		internal static IntPtr class_ref {
			get { return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableTakeUntil", ref java_class_handle); }
		}

		// Together with ThresholdType, tells the binding runtime which Java class and which .NET
		// type this wrapper stands for.
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override Type ThresholdType {
			get { return typeof (FlowableTakeUntil); }
		}

		// Wraps an existing Java object; transfer says whether this wrapper takes over the given
		// reference or leaves it with the caller.
		internal FlowableTakeUntil (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// The base call starts the wrapper with no Java object, and the body then creates one from
		// source and other. The JValue array is allocated on the stack, so it lives only for this
		// call, which is why both creation steps run inside this constructor.
		[Register (".ctor", "(Lio/reactivex/Flowable;Lorg/reactivestreams/Publisher;)V", "")]
		public unsafe FlowableTakeUntil (global::IO.Reactivex.Flowable source, IPublisher other)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// If the runtime has already bound a Java object to this wrapper, the constructor
			// keeps it and creates no new one.
			if (Handle != IntPtr.Zero)
				return;

			// The order of the slots must match the signature string, with the Flowable first and
			// the Publisher second.
			JValue* args = stackalloc JValue [2];
			args [0] = new JValue ((IJavaObject) source);
			args [1] = new JValue ((IJavaObject) other);
			if (GetType () != typeof (FlowableTakeUntil)) {
				SetHandle (
					JNIEnv.StartCreateInstance (GetType (), "(Lio/reactivex/Flowable;Lorg/reactivestreams/Publisher;)V", args),
					JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "(Lio/reactivex/Flowable;Lorg/reactivestreams/Publisher;)V", args);
				return;
			}

			// The ID is looked up only while the field is still zero. Two threads that reach this
			// point at the same time may both look it up, but both store the same ID.
			if (id_ctor_Lio_reactivex_Flowable_Lorg_reactivestreams_Publisher_ == IntPtr.Zero)
				id_ctor_Lio_reactivex_Flowable_Lorg_reactivestreams_Publisher_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Lio/reactivex/Flowable;Lorg/reactivestreams/Publisher;)V");
			// StartCreateInstance allocates the Java object and returns a local reference, and
			// TransferLocalRef gives ownership of that reference to the wrapper.
			// FinishCreateInstance then runs the Java constructor on that object with the same
			// arguments.
			SetHandle (
				JNIEnv.StartCreateInstance (class_ref, id_ctor_Lio_reactivex_Flowable_Lorg_reactivestreams_Publisher_, args),
				JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lio_reactivex_Flowable_Lorg_reactivestreams_Publisher_, args);
		}

		// Passes child to the Java subscribeActual and returns when that call returns. Any wiring
		// of child to the sources happens on the Java side.
		[Register ("subscribeActual", "(Lorg/reactivestreams/Subscriber;)V", "")]
		public override unsafe void SubscribeActual (ISubscriber child)
		{
			if (id_subscribeActual_Lorg_reactivestreams_Subscriber_ == IntPtr.Zero)
				id_subscribeActual_Lorg_reactivestreams_Subscriber_ = JNIEnv.GetMethodID (class_ref, "subscribeActual", "(Lorg/reactivestreams/Subscriber;)V");
			JValue* args = stackalloc JValue [1];
			// The cast needs child to be a Java-backed object. An ISubscriber that does not
			// implement IJavaObject makes the cast throw InvalidCastException before any JNI call
			// is made.
			args [0] = new JValue ((IJavaObject) child);
			JNIEnv.CallVoidMethod (Handle, id_subscribeActual_Lorg_reactivestreams_Subscriber_, args);
		}

		// Wraps a Java subscriber that is also an AtomicInteger. It exposes onSubscribe, onNext,
		// onError, onComplete, request and cancel, and each of these is a direct JNI call with no
		// .NET-side state.
		[Register ("io/reactivex/internal/operators/flowable/FlowableTakeUntil$TakeUntilMainSubscriber", DoNotGenerateAcw=true)]
		[JavaTypeParameters (new string [] {"T"})]
		public sealed class TakeUntilMainSubscriber : Java.Util.Concurrent.Atomic.AtomicInteger, IFlowableSubscriber, ISubscriber, ISubscription
		{
			internal static IntPtr java_class_handle;
			// One cached ID per Java method this wrapper calls. Each field is filled lazily by the
			// method that uses it and then shared by every instance.
			static IntPtr id_cancel;
			static IntPtr id_onComplete;
			static IntPtr id_onError_Ljava_lang_Throwable_;
			static IntPtr id_onNext_Ljava_lang_Object_;
			static IntPtr id_onSubscribe_Lorg_reactivestreams_Subscription_;
			static IntPtr id_request_J;

			internal static IntPtr class_ref {
				get { return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableTakeUntil$TakeUntilMainSubscriber", ref java_class_handle); }
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override Type ThresholdType {
				get { return typeof (FlowableTakeUntil.TakeUntilMainSubscriber); }
			}

			internal TakeUntilMainSubscriber (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			// Cancel takes no arguments, so it needs no JValue array and calls the Java method
			// with the handle alone.
			[Register ("cancel", "()V", "")]
			public void Cancel ()
			{
				if (id_cancel == IntPtr.Zero)
					id_cancel = JNIEnv.GetMethodID (class_ref, "cancel", "()V");
				JNIEnv.CallVoidMethod (Handle, id_cancel);
			}

			[Register ("onComplete", "()V", "")]
			public void OnComplete ()
			{
				if (id_onComplete == IntPtr.Zero)
					id_onComplete = JNIEnv.GetMethodID (class_ref, "onComplete", "()V");
				JNIEnv.CallVoidMethod (Handle, id_onComplete);
			}

			// t is passed by the handle it already has. No new local reference is made, so nothing
			// has to be released afterwards.
			[Register ("onError", "(Ljava/lang/Throwable;)V", "")]
			public unsafe void OnError (Java.Lang.Throwable t)
			{
				if (id_onError_Ljava_lang_Throwable_ == IntPtr.Zero)
					id_onError_Ljava_lang_Throwable_ = JNIEnv.GetMethodID (class_ref, "onError", "(Ljava/lang/Throwable;)V");
				JValue* args = stackalloc JValue [1];
				args [0] = new JValue ((IJavaObject) t);
				JNIEnv.CallVoidMethod (Handle, id_onError_Ljava_lang_Throwable_, args);
			}

			// Unlike OnError, this method turns t into a new local JNI reference before making the
			// call.
			[Register ("onNext", "(Ljava/lang/Object;)V", "")]
			public unsafe void OnNext (Java.Lang.Object t)
			{
				if (id_onNext_Ljava_lang_Object_ == IntPtr.Zero)
					id_onNext_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "onNext", "(Ljava/lang/Object;)V");
				// ToLocalJniHandle creates a local reference that this method owns. If it were not
				// deleted, it would stay in the thread's local reference table until the native
				// frame ends.
				IntPtr native_t = JNIEnv.ToLocalJniHandle ((IJavaObject) t);
				try {
					JValue* args = stackalloc JValue [1];
					args [0] = new JValue (native_t);
					JNIEnv.CallVoidMethod (Handle, id_onNext_Ljava_lang_Object_, args);
				} finally {
					// The delete runs in finally, so the local reference is released even when the
					// Java onNext throws. Without it, many onNext calls on one native frame would
					// pile up references.
					JNIEnv.DeleteLocalRef (native_t);
				}
			}

			// The subscription s must be Java-backed for the cast to succeed. The Java object then
			// receives it directly.
			[Register ("onSubscribe", "(Lorg/reactivestreams/Subscription;)V", "")]
			public unsafe void OnSubscribe (ISubscription s)
			{
				if (id_onSubscribe_Lorg_reactivestreams_Subscription_ == IntPtr.Zero)
					id_onSubscribe_Lorg_reactivestreams_Subscription_ = JNIEnv.GetMethodID (class_ref, "onSubscribe", "(Lorg/reactivestreams/Subscription;)V");
				JValue* args = stackalloc JValue [1];
				args [0] = new JValue ((IJavaObject) s);
				JNIEnv.CallVoidMethod (Handle, id_onSubscribe_Lorg_reactivestreams_Subscription_, args);
			}

			// n is sent to Java unchanged as a jlong. Any check on its value, such as zero or a
			// negative count, is left to the Java method.
			[Register ("request", "(J)V", "")]
			public unsafe void Request (long n)
			{
				if (id_request_J == IntPtr.Zero)
					id_request_J = JNIEnv.GetMethodID (class_ref, "request", "(J)V");
				JValue* args = stackalloc JValue [1];
				args [0] = new JValue (n);
				JNIEnv.CallVoidMethod (Handle, id_request_J, args);
			}

			// Wraps a Java subscriber nested in TakeUntilMainSubscriber that extends
			// AtomicReference. It exposes only the four subscriber callbacks; unlike its outer
			// class, it has no request or cancel.
			[Register ("io/reactivex/internal/operators/flowable/FlowableTakeUntil$TakeUntilMainSubscriber$OtherSubscriber", DoNotGenerateAcw=true)]
			public sealed class OtherSubscriber : Java.Util.Concurrent.Atomic.AtomicReference, IFlowableSubscriber, ISubscriber
			{
				/// <summary>
				/// This class keeps its own class handle and method IDs, separate from the outer
				/// class, because the IDs belong to a different Java class.
				/// </summary>
				internal static IntPtr java_class_handle;
				static IntPtr id_onComplete;
				static IntPtr id_onError_Ljava_lang_Throwable_;
				static IntPtr id_onNext_Ljava_lang_Object_;
				static IntPtr id_onSubscribe_Lorg_reactivestreams_Subscription_;

				internal static IntPtr class_ref {
					get { return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableTakeUntil$TakeUntilMainSubscriber$OtherSubscriber", ref java_class_handle); }
				}

				protected override IntPtr ThresholdClass {
					get { return class_ref; }
				}

				protected override Type ThresholdType {
					get { return typeof (FlowableTakeUntil.TakeUntilMainSubscriber.OtherSubscriber); }
				}

				/// <summary>
				/// This is the only constructor, so an OtherSubscriber always wraps a Java object
				/// that was created elsewhere.
				/// </summary>
				internal OtherSubscriber (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
				{
				}

				[Register ("onComplete", "()V", "")]
				public void OnComplete ()
				{
					if (id_onComplete == IntPtr.Zero)
						id_onComplete = JNIEnv.GetMethodID (class_ref, "onComplete", "()V");
					JNIEnv.CallVoidMethod (Handle, id_onComplete);
				}

				[Register ("onError", "(Ljava/lang/Throwable;)V", "")]
				public unsafe void OnError (Java.Lang.Throwable t)
				{
					if (id_onError_Ljava_lang_Throwable_ == IntPtr.Zero)
						id_onError_Ljava_lang_Throwable_ = JNIEnv.GetMethodID (class_ref, "onError", "(Ljava/lang/Throwable;)V");
					JValue* args = stackalloc JValue [1];
					args [0] = new JValue ((IJavaObject) t);
					JNIEnv.CallVoidMethod (Handle, id_onError_Ljava_lang_Throwable_, args);
				}

				/// <summary>
				/// Here t is passed by its existing handle, as OnError does. No local reference is
				/// created, so there is no try/finally.
				/// </summary>
				[Register ("onNext", "(Ljava/lang/Object;)V", "")]
				public unsafe void OnNext (Java.Lang.Object t)
				{
					if (id_onNext_Ljava_lang_Object_ == IntPtr.Zero)
						id_onNext_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "onNext", "(Ljava/lang/Object;)V");
					JValue* args = stackalloc JValue [1];
					args [0] = new JValue ((IJavaObject) t);
					JNIEnv.CallVoidMethod (Handle, id_onNext_Ljava_lang_Object_, args);
				}

				[Register ("onSubscribe", "(Lorg/reactivestreams/Subscription;)V", "")]
				public unsafe void OnSubscribe (ISubscription s)
				{
					if (id_onSubscribe_Lorg_reactivestreams_Subscription_ == IntPtr.Zero)
						id_onSubscribe_Lorg_reactivestreams_Subscription_ = JNIEnv.GetMethodID (class_ref, "onSubscribe", "(Lorg/reactivestreams/Subscription;)V");
					JValue* args = stackalloc JValue [1];
					args [0] = new JValue ((IJavaObject) s);
					JNIEnv.CallVoidMethod (Handle, id_onSubscribe_Lorg_reactivestreams_Subscription_, args);
				}
			}
		}
	}

	/// <summary>
	/// Uses the same construction and forwarding pattern as FlowableTakeUntil, but with an
	/// IPredicate in place of the second publisher.
	/// </summary>
	[Register ("io/reactivex/internal/operators/flowable/FlowableTakeUntilPredicate", DoNotGenerateAcw=true)]
	[JavaTypeParameters (new string [] {"T"})]
	public sealed class FlowableTakeUntilPredicate : AbstractFlowableWithUpstream
	{
		internal static IntPtr java_class_handle;
		static IntPtr id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Predicate_;
		static IntPtr id_subscribeActual_Lorg_reactivestreams_Subscriber_;

		internal static IntPtr class_ref {
			get { return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableTakeUntilPredicate", ref java_class_handle); }
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override Type ThresholdType {
			get { return typeof (FlowableTakeUntilPredicate); }
		}

		internal FlowableTakeUntilPredicate (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// The two arguments are packed in signature order, with the Flowable first and then the
		// predicate. Both must be Java-backed objects for the casts to succeed.
		[Register (".ctor", "(Lio/reactivex/Flowable;Lio/reactivex/functions/Predicate;)V", "")]
		public unsafe FlowableTakeUntilPredicate (global::IO.Reactivex.Flowable source, global::IO.Reactivex.Functions.IPredicate predicate)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Skips creation when a Java object is already bound, as in FlowableTakeUntil.
			if (Handle != IntPtr.Zero)
				return;

			JValue* args = stackalloc JValue [2];
			args [0] = new JValue ((IJavaObject) source);
			args [1] = new JValue ((IJavaObject) predicate);
			if (GetType () != typeof (FlowableTakeUntilPredicate)) {
				SetHandle (
					JNIEnv.StartCreateInstance (GetType (), "(Lio/reactivex/Flowable;Lio/reactivex/functions/Predicate;)V", args),
					JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "(Lio/reactivex/Flowable;Lio/reactivex/functions/Predicate;)V", args);
				return;
			}

			// Looked up once and kept in this class's own field. IDs from FlowableTakeUntil cannot
			// be reused, because they belong to a different Java class.
			if (id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Predicate_ == IntPtr.Zero)
				id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Predicate_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Lio/reactivex/Flowable;Lio/reactivex/functions/Predicate;)V");
			// The local reference from StartCreateInstance goes to this wrapper.
			// FinishCreateInstance then runs the Java constructor with the same two arguments.
			SetHandle (
				JNIEnv.StartCreateInstance (class_ref, id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Predicate_, args),
				JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Predicate_, args);
		}

		[Register ("subscribeActual", "(Lorg/reactivestreams/Subscriber;)V", "")]
		public override unsafe void SubscribeActual (ISubscriber s)
		{
			if (id_subscribeActual_Lorg_reactivestreams_Subscriber_ == IntPtr.Zero)
				id_subscribeActual_Lorg_reactivestreams_Subscriber_ = JNIEnv.GetMethodID (class_ref, "subscribeActual", "(Lorg/reactivestreams/Subscriber;)V");
			JValue* args = stackalloc JValue [1];
			args [0] = new JValue ((IJavaObject) s);
			JNIEnv.CallVoidMethod (Handle, id_subscribeActual_Lorg_reactivestreams_Subscriber_, args);
		}

		// Derives from plain Java.Lang.Object rather than an atomic class. Otherwise it calls the
		// same six methods as TakeUntilMainSubscriber, using its own cached IDs.
		[Register ("io/reactivex/internal/operators/flowable/FlowableTakeUntilPredicate$InnerSubscriber", DoNotGenerateAcw=true)]
		[JavaTypeParameters (new string [] {"T"})]
		public sealed class InnerSubscriber : Java.Lang.Object, IFlowableSubscriber, ISubscriber, ISubscription
		{
			internal static IntPtr java_class_handle;
			static IntPtr id_cancel;
			static IntPtr id_onComplete;
			static IntPtr id_onError_Ljava_lang_Throwable_;
			static IntPtr id_onNext_Ljava_lang_Object_;
			static IntPtr id_onSubscribe_Lorg_reactivestreams_Subscription_;
			static IntPtr id_request_J;

			internal static IntPtr class_ref {
				get { return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableTakeUntilPredicate$InnerSubscriber", ref java_class_handle); }
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override Type ThresholdType {
				get { return typeof (FlowableTakeUntilPredicate.InnerSubscriber); }
			}

			// Wraps a Java object that already exists; C# code has no public way to create one.
			internal InnerSubscriber (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			[Register ("cancel", "()V", "")]
			public void Cancel ()
			{
				if (id_cancel == IntPtr.Zero)
					id_cancel = JNIEnv.GetMethodID (class_ref, "cancel", "()V");
				JNIEnv.CallVoidMethod (Handle, id_cancel);
			}

			[Register ("onComplete", "()V", "")]
			public void OnComplete ()
			{
				if (id_onComplete == IntPtr.Zero)
					id_onComplete = JNIEnv.GetMethodID (class_ref, "onComplete", "()V");
				JNIEnv.CallVoidMethod (Handle, id_onComplete);
			}

			[Register ("onError", "(Ljava/lang/Throwable;)V", "")]
			public unsafe void OnError (Java.Lang.Throwable t)
			{
				if (id_onError_Ljava_lang_Throwable_ == IntPtr.Zero)
					id_onError_Ljava_lang_Throwable_ = JNIEnv.GetMethodID (class_ref, "onError", "(Ljava/lang/Throwable;)V");
				JValue* args = stackalloc JValue [1];
				args [0] = new JValue ((IJavaObject) t);
				JNIEnv.CallVoidMethod (Handle, id_onError_Ljava_lang_Throwable_, args);
			}

			[Register ("onNext", "(Ljava/lang/Object;)V", "")]
			public unsafe void OnNext (Java.Lang.Object t)
			{
				if (id_onNext_Ljava_lang_Object_ == IntPtr.Zero)
					id_onNext_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "onNext", "(Ljava/lang/Object;)V");
				// Creates a local reference owned by this call, which the finally block below must
				// release.
				IntPtr native_t = JNIEnv.ToLocalJniHandle ((IJavaObject) t);
				try {
					JValue* args = stackalloc JValue [1];
					args [0] = new JValue (native_t);
					JNIEnv.CallVoidMethod (Handle, id_onNext_Ljava_lang_Object_, args);
				} finally {
					// Runs even when the Java call throws, so each onNext call leaves no extra
					// local reference behind.
					JNIEnv.DeleteLocalRef (native_t);
				}
			}

			[Register ("onSubscribe", "(Lorg/reactivestreams/Subscription;)V", "")]
			public unsafe void OnSubscribe (ISubscription s)
			{
				if (id_onSubscribe_Lorg_reactivestreams_Subscription_ == IntPtr.Zero)
					id_onSubscribe_Lorg_reactivestreams_Subscription_ = JNIEnv.GetMethodID (class_ref, "onSubscribe", "(Lorg/reactivestreams/Subscription;)V");
				JValue* args = stackalloc JValue [1];
				args [0] = new JValue ((IJavaObject) s);
				JNIEnv.CallVoidMethod (Handle, id_onSubscribe_Lorg_reactivestreams_Subscription_, args);
			}

			// The count goes across as a jlong exactly as given. Any rule about its range is
			// applied on the Java side.
			[Register ("request", "(J)V", "")]
			public unsafe void Request (long n)
			{
				if (id_request_J == IntPtr.Zero)
					id_request_J = JNIEnv.GetMethodID (class_ref, "request", "(J)V");
				JValue* args = stackalloc JValue [1];
				args [0] = new JValue (n);
				JNIEnv.CallVoidMethod (Handle, id_request_J, args);
			}
		}
	}

	/// <summary>
	/// Has the same constructor signature as FlowableTakeUntilPredicate but binds a different Java
	/// class. From C#, the two differ only in the class that their handles and method IDs point at.
	/// </summary>
	[Register ("io/reactivex/internal/operators/flowable/FlowableTakeWhile", DoNotGenerateAcw=true)]
	[JavaTypeParameters (new string [] {"T"})]
	public sealed class FlowableTakeWhile : AbstractFlowableWithUpstream
	{
		internal static IntPtr java_class_handle;
		static IntPtr id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Predicate_;
		static IntPtr id_subscribeActual_Lorg_reactivestreams_Subscriber_;

		internal static IntPtr class_ref {
			get { return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableTakeWhile", ref java_class_handle); }
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override Type ThresholdType {
			get { return typeof (FlowableTakeWhile); }
		}

		internal FlowableTakeWhile (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Creates the Java object in two steps, allocation and then constructor, as the other
		// operators here do. The arguments go in signature order.
		[Register (".ctor", "(Lio/reactivex/Flowable;Lio/reactivex/functions/Predicate;)V", "")]
		public unsafe FlowableTakeWhile (global::IO.Reactivex.Flowable source, global::IO.Reactivex.Functions.IPredicate predicate)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// If a Java object is already bound to this wrapper, it is kept and no new one is
			// created.
			if (Handle != IntPtr.Zero)
				return;

			JValue* args = stackalloc JValue [2];
			args [0] = new JValue ((IJavaObject) source);
			args [1] = new JValue ((IJavaObject) predicate);
			if (GetType () != typeof (FlowableTakeWhile)) {
				SetHandle (
					JNIEnv.StartCreateInstance (GetType (), "(Lio/reactivex/Flowable;Lio/reactivex/functions/Predicate;)V", args),
					JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "(Lio/reactivex/Flowable;Lio/reactivex/functions/Predicate;)V", args);
				return;
			}

			// The ID is cached per class, so this lookup runs at most once per racing thread and
			// is skipped after that.
			if (id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Predicate_ == IntPtr.Zero)
				id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Predicate_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Lio/reactivex/Flowable;Lio/reactivex/functions/Predicate;)V");
			SetHandle (
				JNIEnv.StartCreateInstance (class_ref, id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Predicate_, args),
				JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lio_reactivex_Flowable_Lio_reactivex_functions_Predicate_, args);
		}

		[Register ("subscribeActual", "(Lorg/reactivestreams/Subscriber;)V", "")]
		public override unsafe void SubscribeActual (ISubscriber s)
		{
			if (id_subscribeActual_Lorg_reactivestreams_Subscriber_ == IntPtr.Zero)
				id_subscribeActual_Lorg_reactivestreams_Subscriber_ = JNIEnv.GetMethodID (class_ref, "subscribeActual", "(Lorg/reactivestreams/Subscriber;)V");
			JValue* args = stackalloc JValue [1];
			args [0] = new JValue ((IJavaObject) s);
			JNIEnv.CallVoidMethod (Handle, id_subscribeActual_Lorg_reactivestreams_Subscriber_, args);
		}

		// Has the same shape as FlowableTakeUntilPredicate.InnerSubscriber: it derives from
		// Java.Lang.Object and calls the six subscriber and subscription methods, each with its
		// own cached ID.
		[Register ("io/reactivex/internal/operators/flowable/FlowableTakeWhile$TakeWhileSubscriber", DoNotGenerateAcw=true)]
		[JavaTypeParameters (new string [] {"T"})]
		public sealed class TakeWhileSubscriber : Java.Lang.Object, IFlowableSubscriber, ISubscriber, ISubscription
		{
			internal static IntPtr java_class_handle;
			static IntPtr id_cancel;
			static IntPtr id_onComplete;
			static IntPtr id_onError_Ljava_lang_Throwable_;
			static IntPtr id_onNext_Ljava_lang_Object_;
			static IntPtr id_onSubscribe_Lorg_reactivestreams_Subscription_;
			static IntPtr id_request_J;

			internal static IntPtr class_ref {
				get { return JNIEnv.FindClass ("io/reactivex/internal/operators/flowable/FlowableTakeWhile$TakeWhileSubscriber", ref java_class_handle); }
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override Type ThresholdType {
				get { return typeof (FlowableTakeWhile.TakeWhileSubscriber); }
			}

			internal TakeWhileSubscriber (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			// Calls the Java cancel with no arguments and keeps no state of its own, so repeated
			// calls all reach the Java method.
			[Register ("cancel", "()V", "")]
			public void Cancel ()
			{
				if (id_cancel == IntPtr.Zero)
					id_cancel = JNIEnv.GetMethodID (class_ref, "cancel", "()V");
				JNIEnv.CallVoidMethod (Handle, id_cancel);
			}

			[Register ("onComplete", "()V", "")]
			public void OnComplete ()
			{
				if (id_onComplete == IntPtr.Zero)
					id_onComplete = JNIEnv.GetMethodID (class_ref, "onComplete", "()V");
				JNIEnv.CallVoidMethod (Handle, id_onComplete);
			}

			// The throwable is passed by its existing handle, so there is no local reference to
			// delete.
			[Register ("onError", "(Ljava/lang/Throwable;)V", "")]
			public unsafe void OnError (Java.Lang.Throwable t)
			{
				if (id_onError_Ljava_lang_Throwable_ == IntPtr.Zero)
					id_onError_Ljava_lang_Throwable_ = JNIEnv.GetMethodID (class_ref, "onError", "(Ljava/lang/Throwable;)V");
				JValue* args = stackalloc JValue [1];
				args [0] = new JValue ((IJavaObject) t);
				JNIEnv.CallVoidMethod (Handle, id_onError_Ljava_lang_Throwable_, args);
			}

			[Register ("onNext", "(Ljava/lang/Object;)V", "")]
			public unsafe void OnNext (Java.Lang.Object t)
			{
				if (id_onNext_Ljava_lang_Object_ == IntPtr.Zero)
					id_onNext_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "onNext", "(Ljava/lang/Object;)V");
				// Creates a local reference that must be released. The try/finally below ties its
				// lifetime to this one call.
				IntPtr native_t = JNIEnv.ToLocalJniHandle ((IJavaObject) t);
				try {
					JValue* args = stackalloc JValue [1];
					args [0] = new JValue (native_t);
					JNIEnv.CallVoidMethod (Handle, id_onNext_Ljava_lang_Object_, args);
				} finally {
					// Deleting the reference in finally keeps the local reference table from
					// growing when the Java onNext fails.
					JNIEnv.DeleteLocalRef (native_t);
				}
			}

			[Register ("onSubscribe", "(Lorg/reactivestreams/Subscription;)V", "")]
			public unsafe void OnSubscribe (ISubscription s)
			{
				if (id_onSubscribe_Lorg_reactivestreams_Subscription_ == IntPtr.Zero)
					id_onSubscribe_Lorg_reactivestreams_Subscription_ = JNIEnv.GetMethodID (class_ref, "onSubscribe", "(Lorg/reactivestreams/Subscription;)V");
				JValue* args = stackalloc JValue [1];
				args [0] = new JValue ((IJavaObject) s);
				JNIEnv.CallVoidMethod (Handle, id_onSubscribe_Lorg_reactivestreams_Subscription_, args);
			}

			// Passes n unchanged; the wrapper adds no clamping or checking of the requested
			// amount.
			[Register ("request", "(J)V", "")]
			public unsafe void Request (long n)
			{
				if (id_request_J == IntPtr.Zero)
					id_request_J = JNIEnv.GetMethodID (class_ref, "request", "(J)V");
				JValue* args = stackalloc JValue [1];
				args [0] = new JValue (n);
				JNIEnv.CallVoidMethod (Handle, id_request_J, args);
			}
		}
	}
}
