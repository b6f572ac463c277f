// Stand-in for the public RxJava 2 binding (io.reactivex). There is no Java VM with RxJava here, so this
// interface only carries the binding's shape; no Java object ever implements it and nothing calls back into managed code.
// io.reactivex.disposables.Disposable: dispose() and isDisposed(). Its Dispose hides System.IDisposable's,
// as in the binding, so on a peer that implements both, one public Dispose serves both.
using Android.Runtime;

namespace IO.Reactivex.Disposables
{
	public partial interface IDisposable : IJavaObject
	{
	}
}
