// Stand-in for Android's ConnectivityManager and NetworkInfo: the device's networks. The stand-in
// device is on Wi-Fi unless the device says otherwise (SetConnected).

namespace Android.Net
{
	public enum ConnectivityType
	{
		Mobile = 0,
		Wifi = 1,
	}

	public class ConnectivityManager : Java.Lang.Object
	{
		static readonly object gate = new object ();
		static bool wifi = true, mobile = false;

		internal ConnectivityManager () { }

		/// <summary>Sets which networks the device is connected to.</summary>
		public static void SetConnected (bool wifiConnected, bool mobileConnected)
		{
			lock (gate) {
				wifi = wifiConnected;
				mobile = mobileConnected;
			}
		}

		public NetworkInfo GetNetworkInfo (ConnectivityType networkType)
		{
			lock (gate) {
				switch (networkType) {
				case ConnectivityType.Wifi: return new NetworkInfo (networkType, wifi);
				case ConnectivityType.Mobile: return new NetworkInfo (networkType, mobile);
				default: return null;
				}
			}
		}
	}

	public class NetworkInfo : Java.Lang.Object
	{
		readonly bool connected;

		internal NetworkInfo (ConnectivityType type, bool connected) { this.connected = connected; }
		public bool IsConnected => connected;
		public bool IsConnectedOrConnecting => connected;
		/// <summary>
		/// Only Connected or Disconnected is ever reported here; unlike on Android, a network is
		/// never seen as connecting.
		/// </summary>
		public State GetState () => connected ? State.Connected : State.Disconnected;

		public sealed class State : Java.Lang.Object
		{
			readonly string name;
			State (string name) { this.name = name; }
			public static readonly State Connecting = new State ("CONNECTING");
			public static readonly State Connected = new State ("CONNECTED");
			public static readonly State Disconnected = new State ("DISCONNECTED");
			public override string ToString () => name;
		}
	}
}
