// Stand-in for the public RxJava 2 binding (io.reactivex). There is no Java VM with RxJava here, so this
// interface only carries the binding's shape; no Java object ever implements it and nothing calls back into managed code.
// io.reactivex.functions.Function: 001 only passes functions on to Java constructors.
using Android.Runtime;

namespace IO.Reactivex.Functions
{
	public partial interface IFunction : IJavaObject
	{
	}
}
