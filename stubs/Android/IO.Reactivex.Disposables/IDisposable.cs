// Stand-in for the public RxJava 2 binding (io.reactivex). There is no Java VM with RxJava here, so this
// interface only carries the binding's shape; no Java object ever implements it and nothing calls back into managed code.
// io.reactivex.disposables.Disposable; its members are not declared here.
using Android.Runtime;

namespace IO.Reactivex.Disposables
{
	public partial interface IDisposable : IJavaObject
	{
	}
}
