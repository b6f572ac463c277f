// Stand-in for the public RxJava 2 binding (io.reactivex). There is no Java VM with RxJava here, so this
// interface only carries the binding's shape; no Java object ever implements it and nothing calls back into managed code.
// io.reactivex.functions.Consumer: 001 only passes consumers on to Java.
using Android.Runtime;

namespace IO.Reactivex.Functions
{
	public partial interface IConsumer : IJavaObject
	{
	}
}
