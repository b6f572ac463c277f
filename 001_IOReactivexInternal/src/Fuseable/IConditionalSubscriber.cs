using System;
using Android.Runtime;

namespace IO.Reactivex.Internal.Fuseable {

	// Metadata.xml XPath interface reference: path="/api/package[@name='io.reactivex.internal.fuseable']/interface[@name='ConditionalSubscriber']"
	// A subscriber that can tell its upstream whether it consumed an item (tryOnNext). The
	// subscriber signals come from FlowableSubscriber.
	[global::Android.Runtime.Register ("io/reactivex/internal/fuseable/ConditionalSubscriber", DoNotGenerateAcw=true)]
	[global::Java.Interop.JavaTypeParameters (new string [] {"T"})]
	public partial interface IConditionalSubscriber : global::IO.Reactivex.IFlowableSubscriber {

		// Metadata.xml XPath method reference: path="/api/package[@name='io.reactivex.internal.fuseable']/interface[@name='ConditionalSubscriber']/method[@name='tryOnNext' and count(parameter)=1 and parameter[1][@type='T']]"
		[Register ("tryOnNext", "(Ljava/lang/Object;)Z", "")]
		bool TryOnNext (global::Java.Lang.Object p0);
	}
}
