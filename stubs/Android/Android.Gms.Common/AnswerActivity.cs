// Stands in for the screens that the vendor SDKs open over the app and that answer through
// OnActivityResult: the Google Pay / Android Pay sheets, the Google sign-in page, the Braintree
// drop-in, the card.io scanner, the Adyen and Xamarin.Auth pages. Such a screen opens as an
// activity of its own, gives the answer its SDK stand-in decided when it opened (cancelled,
// unless a test set another answer) and closes, so the caller's OnActivityResult receives it.
using System;
using System.Collections.Concurrent;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Gms.Common
{
	internal sealed class AnswerActivity : Activity
	{
		const string ExtraAnswer = "com.google.android.gms.common.api.EXTRA_ANSWER";
		static readonly ConcurrentDictionary<string, Func<(Result code, Intent data)>> answers = new ConcurrentDictionary<string, Func<(Result, Intent)>> ();

		public AnswerActivity () { }

		/// <summary>An Intent that opens the screen; when it closes it answers with what
		/// <paramref name="answer"/> gives at the moment it opens.</summary>
		internal static Intent IntentFor (Context context, Func<(Result code, Intent data)> answer)
		{
			string key = Guid.NewGuid ().ToString ("N");
			answers[key] = answer;
			var intent = new Intent (context, typeof (AnswerActivity));
			intent.PutExtra (ExtraAnswer, key);
			return intent;
		}

		/// <summary>Opens the screen over <paramref name="activity"/> (from the UI thread's queue),
		/// so that its answer reaches the activity's OnActivityResult with <paramref name="requestCode"/>.</summary>
		internal static void Start (Activity activity, int requestCode, Func<(Result code, Intent data)> answer)
		{
			var intent = IntentFor (activity, answer);
			Looper.MainLooper.Enqueue (() => activity.StartActivityForResult (intent, requestCode), 0);
		}

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			string key = Intent?.GetStringExtra (ExtraAnswer);
			if (key != null && answers.TryRemove (key, out var answer)) {
				var (code, data) = answer ();
				SetResult (code, data);
			} else {
				SetResult (Result.Canceled);
			}
		}

		protected override void OnResume ()
		{
			base.OnResume ();
			Looper.MainLooper.Enqueue (() => { if (!IsFinishing) Finish (); }, 0);
		}
	}
}
