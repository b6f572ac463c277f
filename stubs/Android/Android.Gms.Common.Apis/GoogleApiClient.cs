// Stands in for Google Play Services' client (com.google.android.gms.common.api.GoogleApiClient
// and its Builder, Api, callbacks). There is no Play Services process: Connect() reports the
// connection to the registered callbacks on the UI thread, and the APIs added to the client
// (LocationServices, Wallet, Auth) answer through their own stand-ins.
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Gms.Common.Apis
{
	public sealed class Api : Java.Lang.Object
	{
		internal Api (string name) { Name = name; }

		internal string Name { get; }

		public override string ToString () => Name;

		public interface IApiOptionsHasOptions : IJavaObject { }
	}

	public abstract class GoogleApiClient : Java.Lang.Object
	{
		public interface IConnectionCallbacks : IJavaObject
		{
			void OnConnected (Bundle connectionHint);
		}

		public interface IOnConnectionFailedListener : IJavaObject
		{
		}

		protected GoogleApiClient () { }

		public abstract bool IsConnected { get; }
		public abstract void Connect ();
		public abstract void Disconnect ();
		public abstract Context Context { get; }
		internal abstract Api.IApiOptionsHasOptions OptionsOf (Api api);

		public sealed class Builder : Java.Lang.Object
		{
			readonly Context context;
			readonly Dictionary<Api, Api.IApiOptionsHasOptions> apis = new Dictionary<Api, Api.IApiOptionsHasOptions> ();
			readonly List<IConnectionCallbacks> callbacks = new List<IConnectionCallbacks> ();
			bool autoManage;

			public Builder (Context context)
			{
				this.context = context;
			}

			public Builder AddApi (Api api)
			{
				apis[api] = null;
				return this;
			}

			public Builder AddApi (Api api, Api.IApiOptionsHasOptions options)
			{
				apis[api] = options;
				return this;
			}

			public Builder AddConnectionCallbacks (IConnectionCallbacks listener)
			{
				if (listener != null)
					callbacks.Add (listener);
				return this;
			}

			// Connecting never fails here, so the failure listeners are not kept.
			public Builder AddOnConnectionFailedListener (IOnConnectionFailedListener listener) => this;

			/// <summary>The client connects by itself (as Play Services does when the activity starts).</summary>
			public Builder EnableAutoManage (Android.Support.V4.App.FragmentActivity fragmentActivity, IOnConnectionFailedListener unresolvedConnectionFailedListener)
			{
				autoManage = true;
				return this;
			}

			public GoogleApiClient Build ()
			{
				var client = new Client (context, new Dictionary<Api, Api.IApiOptionsHasOptions> (apis), callbacks.ToArray ());
				if (autoManage)
					client.Connect ();
				return client;
			}
		}

		sealed class Client : GoogleApiClient
		{
			readonly Context context;
			readonly Dictionary<Api, Api.IApiOptionsHasOptions> apis;
			readonly IConnectionCallbacks[] callbacks;
			volatile bool connected, connecting;

			public Client (Context context, Dictionary<Api, Api.IApiOptionsHasOptions> apis, IConnectionCallbacks[] callbacks)
			{
				this.context = context;
				this.apis = apis;
				this.callbacks = callbacks;
			}

			public override bool IsConnected => connected;
			public override Context Context => context;
			internal override Api.IApiOptionsHasOptions OptionsOf (Api api) => apis.TryGetValue (api, out var o) ? o : null;

			public override void Connect ()
			{
				if (connected || connecting)
					return;
				connecting = true;
				Looper.MainLooper.Enqueue (() => {
					if (!connecting)
						return;
					connecting = false;
					// Play Services are always there: connecting succeeds.
					connected = true;
					foreach (var c in callbacks)
						c.OnConnected (null);
				}, 0);
			}

			public override void Disconnect ()
			{
				connecting = false;
				connected = false;
			}
		}
	}
}
