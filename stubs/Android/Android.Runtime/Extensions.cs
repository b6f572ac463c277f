// Stand-in for Mono.Android's Android.Runtime helpers that the app calls: JavaCast<T> (with no Java VM a
// peer is the .NET object itself, so the cast is an ordinary type check) and ResourceIdManager (the
// resource ids are compiled in, so there is nothing to update at run time).
using System;

namespace Android.Runtime
{
	public static class Extensions
	{
		public static TResult JavaCast<TResult> (this IJavaObject instance) where TResult : class, IJavaObject
		{
			if (instance == null)
				return null;
			if (instance is TResult result)
				return result;
			throw new InvalidCastException ($"Unable to convert instance of type '{instance.GetType ().FullName}' to type '{typeof (TResult).FullName}'.");
		}
	}

	public static class ResourceIdManager
	{
		public static void UpdateIdValues () { }
	}
}
