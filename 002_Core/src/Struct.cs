/*
 * Plain value types for shared client-action flags and request data. Being structs, each copy is
 * independent, so changes reach the shared state only through the stored field.
 */
using System;
using Android.Text.Method;

namespace Core
{
	/// <summary>
	/// CoreApplication keeps one of these in a field, so assigning a property through that field
	/// updates it in place.
	/// </summary>
	public struct ClientActions
	{
		public DateTime LastTicketDownloadTimeStamp { get; set; } 
		public string SessionDisplayMsg { get; set; }
		public bool ResetAllVouchers { get; set; }
		public bool ResetAndRollIfRequired { get; set; }
		public bool ResetNoRoll { get; set; }
		public bool ReplaceRoot { get; set; }
		public bool ReturnToRootAndRefresh { get; set; }
		public bool ResetToLoginScreen { get; set; }
	}

	public struct Device
	{
		public string DeviceType { get; set; }
		public string Language { get; set; }
		public string OS { get; set; }
	}

	public struct Location
	{	
		public double Latitude { get; set; }
		public double Longitude { get; set; }
	}

	public struct Request
	{
		public int AppID { get; set; }

		public object Body { get; set; }

		public Device Device { get; set; }

		public string GUI { get; set; }
	}

}
