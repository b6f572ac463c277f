// Stand-in for the Reactive Streams binding (org.reactivestreams) that the RxJava 2 binding builds on.
// There is no Java VM with RxJava here, so this interface only carries the binding's shape;
// no Java object ever implements it and nothing calls back.
// org.reactivestreams.Subscriber: the four signals every subscriber wrapper in 001 implements.
using Android.Runtime;

namespace Org.Reactivestreams
{
	public partial interface ISubscriber : IJavaObject
	{
	}
}
