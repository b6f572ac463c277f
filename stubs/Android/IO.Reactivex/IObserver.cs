// Stand-in for the public RxJava 2 binding (io.reactivex). There is no Java VM with RxJava here, so this
// interface only carries the binding's shape; no Java object ever implements it and nothing calls back into managed code.
// io.reactivex.Observer: the consumer of an Observable.
using Android.Runtime;

namespace IO.Reactivex
{
	public partial interface IObserver : IJavaObject
	{
	}
}
