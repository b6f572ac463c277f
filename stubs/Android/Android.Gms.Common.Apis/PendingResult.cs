// Stands in for Google Play Services' asynchronous results (com.google.android.gms.common.api:
// PendingResult, ResultCallback, Result, Status, BooleanResult, ApiException). A PendingResult
// holds the answer of a stand-in API call and hands it to its callback on the UI thread; it can
// also be awaited.
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.OS;
using Android.Runtime;

namespace Android.Gms.Common.Apis
{
	public interface IResultCallback : IJavaObject
	{
		void OnResult (Java.Lang.Object result);
	}

	/// <summary>com.google.android.gms.common.api.Status (named Statuses in the C# binding).</summary>
	public sealed class Statuses : Java.Lang.Object
	{
		public Statuses (int statusCode) : this (statusCode, null) { }
		public Statuses (int statusCode, string statusMessage)
		{
			StatusCode = statusCode;
			StatusMessage = statusMessage;
		}

		public int StatusCode { get; }
		public string StatusMessage { get; }
		public bool IsSuccess => StatusCode <= 0;

		public override string ToString () => "Status{statusCode=" + StatusCode + (StatusMessage != null ? " (" + StatusMessage + ")" : "") + ", resolution=null}";
	}

	public class BooleanResult : Java.Lang.Object
	{
		public BooleanResult (Statuses status, bool value)
		{
			Status = status;
			Value = value;
		}

		public Statuses Status { get; }
		public bool Value { get; }
	}

	public class ApiException : Java.Lang.Exception
	{
		public ApiException (Statuses status) : base (status.StatusCode + ": " + status.StatusMessage)
		{
			Status = status;
		}

		public Statuses Status { get; }
	}

	public abstract class PendingResult : Java.Lang.Object
	{
		public abstract void SetResultCallback (IResultCallback callback);
		public abstract Java.Lang.Object Await ();

		public TaskAwaiter<Java.Lang.Object> GetAwaiter () => Task.FromResult (Await ()).GetAwaiter ();

		/// <summary>A result that is already known; its callback still runs later, on the UI thread.</summary>
		internal static PendingResult Of (Java.Lang.Object result) => new Answer (result);

		internal static PendingResult Done (Statuses status) => new Answer (status);

		sealed class Answer : PendingResult
		{
			readonly Java.Lang.Object result;

			public Answer (Java.Lang.Object result)
			{
				this.result = result;
			}

			public override void SetResultCallback (IResultCallback callback)
			{
				if (callback != null)
					Looper.MainLooper.Enqueue (() => callback.OnResult (result), 0);
			}

			public override Java.Lang.Object Await () => result;
		}
	}
}
