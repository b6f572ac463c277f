// Stand-in for the public RxJava 2 binding (io.reactivex). There is no Java VM with RxJava here, so this
// interface only carries the binding's shape; no Java object ever implements it and nothing calls back into managed code.
// io.reactivex.FlowableSubscriber: the Reactive Streams subscriber that RxJava's Flowable operators use.

namespace IO.Reactivex
{
	public partial interface IFlowableSubscriber : global::Org.Reactivestreams.ISubscriber
	{
	}
}
