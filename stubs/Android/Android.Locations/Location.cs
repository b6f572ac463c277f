// Stand-in for Android's location framework (Android.Locations): Location, LocationManager, Criteria and
// ILocationListener. The device gives fixes with LocationManager.SetLocation; listeners registered with
// RequestLocationUpdates get them on the UI thread.
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Runtime;

namespace Android.Locations
{
	public enum Availability
	{
	}

	public enum Accuracy
	{
		NoRequirement = 0,
	}

	public enum Power
	{
		NoRequirement = 0,
	}

	public class Location : Java.Lang.Object, IParcelable
	{
		/// <summary>
		/// The time starts as the current clock here, while on Android a new Location's time is 0
		/// until it is set.
		/// </summary>
		public Location (string provider) { Provider = provider; Time = Java.Lang.JavaSystem.CurrentTimeMillis (); }
		public Location (Location l)
		{
			Provider = l.Provider;
			Latitude = l.Latitude;
			Longitude = l.Longitude;
			Altitude = l.Altitude;
			Accuracy = l.Accuracy;
			Speed = l.Speed;
			Bearing = l.Bearing;
			Time = l.Time;
		}

		public string Provider { get; set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public double Altitude { get; set; }
		public float Accuracy { get; set; }
		public float Speed { get; set; }
		public float Bearing { get; set; }
		public long Time { get; set; }

		public override string ToString () => "Location[" + Provider + " " + Latitude.ToString (System.Globalization.CultureInfo.InvariantCulture) + "," + Longitude.ToString (System.Globalization.CultureInfo.InvariantCulture) + "]";
	}

	public interface ILocationListener : IJavaObject
	{
		void OnLocationChanged (Location location);
	}

	public class Criteria : Java.Lang.Object
	{
		public Accuracy Accuracy { get; set; }
		public Power PowerRequirement { get; set; }
		public bool CostAllowed { get; set; }
	}

	public class LocationManager : Java.Lang.Object
	{
		public const string GpsProvider = "gps";
		public const string NetworkProvider = "network";
		public const string PassiveProvider = "passive";

		static readonly object gate = new object ();
		static Location last;
		static bool enabled = true;
		static readonly List<(string provider, ILocationListener listener)> listeners = new List<(string, ILocationListener)> ();

		internal LocationManager () { }

		/// <summary>The device's position changes: the last known location is set and the listeners are told.</summary>
		public static void SetLocation (double latitude, double longitude, float accuracy = 10f)
		{
			(string provider, ILocationListener listener)[] ls;
			lock (gate) {
				last = new Location (GpsProvider) { Latitude = latitude, Longitude = longitude, Accuracy = accuracy };
				ls = listeners.ToArray ();
			}
			foreach (var (provider, listener) in ls) {
				var fix = new Location (last) { Provider = provider };
				// Fixes always go to the main looper here, while Android, given no looper,
				// delivers them on the looper of the thread that registered the listener.
				Looper.MainLooper.Enqueue (() => listener.OnLocationChanged (fix), 0);
			}
		}

		public IList<string> AllProviders => new List<string> { GpsProvider, NetworkProvider, PassiveProvider };

		public IList<string> GetProviders (bool enabledOnly)
		{
			lock (gate)
				return enabledOnly && !enabled ? new List<string> { PassiveProvider } : AllProviders;
		}

		public IList<string> GetProviders (Criteria criteria, bool enabledOnly) => GetProviders (enabledOnly).Where (p => p != PassiveProvider).ToList ();

		public string GetBestProvider (Criteria criteria, bool enabledOnly)
		{
			lock (gate)
				return enabledOnly && !enabled ? null : GpsProvider;
		}

		public Location GetLastKnownLocation (string provider)
		{
			lock (gate)
				return last == null ? null : new Location (last) { Provider = provider };
		}

		/// <summary>
		/// minTime and minDistance are ignored, so every SetLocation reaches every listener, while
		/// Android throttles updates by them.
		/// </summary>
		public void RequestLocationUpdates (string provider, long minTime, float minDistance, ILocationListener listener)
		{
			if (listener == null)
				throw new Java.Lang.IllegalArgumentException ("invalid listener: null");
			lock (gate)
				if (!listeners.Contains ((provider, listener)))
					listeners.Add ((provider, listener));
		}

		public void RemoveUpdates (ILocationListener listener)
		{
			lock (gate)
				listeners.RemoveAll (l => l.listener == listener);
		}
	}
}
