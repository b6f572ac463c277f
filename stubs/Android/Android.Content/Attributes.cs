// Stand-in for Mono.Android's [ContentProvider] and [BroadcastReceiver] attributes, which declare the
// app's providers and receivers (the runtime reads them when the manifest doesn't list them).
using System;

namespace Android.Content
{
	[AttributeUsage (AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class ContentProviderAttribute : Attribute
	{
		public ContentProviderAttribute (string[] authorities) { Authorities = authorities; }
		public string[] Authorities { get; }
		public bool Exported { get; set; }
	}

	[AttributeUsage (AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class BroadcastReceiverAttribute : Attribute
	{
	}
}
