using System;
using Android.Runtime;

namespace IO.Reactivex.Internal.Subscribers {

	// Metadata.xml XPath interface reference: path="/api/package[@name='io.reactivex.internal.subscribers']/interface[@name='InnerQueuedSubscriberSupport']"
	// The parent an InnerQueuedSubscriber reports to (FlowableConcatMapEager's main subscriber).
	[global::Android.Runtime.Register ("io/reactivex/internal/subscribers/InnerQueuedSubscriberSupport", DoNotGenerateAcw=true)]
	[global::Java.Interop.JavaTypeParameters (new string [] {"T"})]
	public partial interface IInnerQueuedSubscriberSupport : global::Android.Runtime.IJavaObject, global::System.IDisposable {

		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/interface[@name='InnerQueuedSubscriberSupport']/method[@name='drain' and count(parameter)=0]"
		[Register ("drain", "()V", "")]
		void Drain ();

		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/interface[@name='InnerQueuedSubscriberSupport']/method[@name='innerComplete' and count(parameter)=1 and parameter[1][@type='io.reactivex.internal.subscribers.InnerQueuedSubscriber&lt;T&gt;']]"
		[Register ("innerComplete", "(Lio/reactivex/internal/subscribers/InnerQueuedSubscriber;)V", "")]
		void InnerComplete (global::IO.Reactivex.Internal.Subscribers.InnerQueuedSubscriber p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/interface[@name='InnerQueuedSubscriberSupport']/method[@name='innerError' and count(parameter)=2 and parameter[1][@type='io.reactivex.internal.subscribers.InnerQueuedSubscriber&lt;T&gt;'] and parameter[2][@type='java.lang.Throwable']]"
		[Register ("innerError", "(Lio/reactivex/internal/subscribers/InnerQueuedSubscriber;Ljava/lang/Throwable;)V", "")]
		void InnerError (global::IO.Reactivex.Internal.Subscribers.InnerQueuedSubscriber p0, global::Java.Lang.Throwable p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.subscribers']/interface[@name='InnerQueuedSubscriberSupport']/method[@name='innerNext' and count(parameter)=2 and parameter[1][@type='io.reactivex.internal.subscribers.InnerQueuedSubscriber&lt;T&gt;'] and parameter[2][@type='T']]"
		[Register ("innerNext", "(Lio/reactivex/internal/subscribers/InnerQueuedSubscriber;Ljava/lang/Object;)V", "")]
		void InnerNext (global::IO.Reactivex.Internal.Subscribers.InnerQueuedSubscriber p0, global::Java.Lang.Object p1);
	}
}
