/*
 * Sends most client calls to the server through one synchronous POST routine, PerformRequest. It
 * picks the test address or the configured host, adds device, auth, capability, region,
 * form-value, bucket and location data as headers or form fields, deflate-compresses the body and
 * reads the reply. Two PerformRequestAsync overloads wrap it and turn an empty reply or an HTML
 * doctype page into a failure. Unless the URL asks for format=raw and a caller is given, the reply
 * is parsed into nodes and fed back into the app: client config and actions, saved user settings
 * and auth token after a login, or a fetch of the login form when the server demands
 * authentication. A static tuple keeps the request that authentication interrupted, so a later
 * workflow call that returns a user can replay it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Web;
using System.IO;
using System.IO.Compression;

using Android.Content;
using Android.App;
using Android.Content.PM;
using Android.Locations;
using Newtonsoft.Json.Linq;
using Android.Support.V4.App;
using Firebase.Iid;
using Naxam.BraintreeDropIn.Droid;
using Com.Braintreepayments.Api.Interfaces;
using Xamarin.Auth;
using Com.Braintreepayments.Api.Dropin;
using Android.Graphics;
using System.Net.Cache;
using Android.Util;
using Android.Provider;
using Android.Support.V7.App;

using Firebase.Messaging;
using Gcm.Client;
using Android.Accounts;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using Android.Animation;
using System.Threading.Tasks;
using System.Threading;
using Android.Runtime;
using System.Xml.Linq;
using Android.Widget;
using Com.Braintreepayments.Api.Models;
using Android.Views.Animations;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using ZXing;
using ZXing.Common;
using Android.Support.Design.Widget;
using static Android.Gms.Common.Apis.GoogleApiClient;
using Android.Gms.Common.Apis;
using Android.Gms.Location;

namespace Core
{
	internal static class Communications
    {
        /// <summary>
        /// Relative endpoint paths below are appended to the result of CoreApplication.HostOr for
        /// this root, unless the resolved app has a TestServerAddress, in which case that address
        /// is used instead.
        /// </summary>
        public const string cstrHostRoot = "https://ce-a13.server.example/";

        /// <summary>
        /// Endpoint paths are relative to the host. Those with {n} placeholders are filled through
        /// string.Format, and each inserted value is URL-encoded first.
        /// </summary>
        private const string cstrLoginUri = "Galnora/Authentication/AuthenticateUser";
        private const string cstrRegisterUri = "ep/galnora/register-user?phonenumber={0}&pin={1}&name={2}&email={3}";
        private const string cstrSanitisePhoneUri = "Galnora/Authentication/SanitisePhoneNumber?Country=United+Kingdom&Number={0}";
        private const string cstrQueryWithNode = "Galnora/ClientSupport/GetNodesWithNode";
        private const string cstrSearchServices = "ep/galnora/search-for-services";
		private const string cstrPing = "ping";
        private const string cstrGetWalletAdditionForm = "ep/galnora/get-wallet-addition-form";
        private const string cstrHandleControlClickEvent = "Workflows/HandleEvent";
        private const string cstrHandleControlClickEventWithNode = "Workflows/HandleEventWithNode";
        private const string cstrGetAccountEditor = "Galnora/Accounts/GetAccountEditor";
        private const string cstrAddBookmark = "ep/galnora/add-service-bookmark";
        private const string cstrRemoveBookmark = "ep/galnora/remove-service-bookmark";
        private const string cstrSubmitAppLinkString = "Galnora/ClientSupport/HandleScannedBarcode";
        private const string cstrUpdatePushToken = "Galnora/ClientSupport/UpdatePushToken";
        private const string cstrCheckIn = "Galnora/ClientSupport/CheckIn";
        private const string cstrGetBrandContent = "Galnora/ClientSupport/GetBrandContent";
		/// <summary>
		/// A URL containing "format=raw" makes PerformRequest send the header format: raw and
		/// return the reply text without parsing it into nodes.
		/// </summary>
		private const string cstrGetAvailableLanguages = "Galnora/ClientSupport/GetAvailableLanguages?brand={0}&format=raw";
		private const string cstrGetLocalisedResources = "Galnora/ClientSupport/GetLocalisedResources?format=raw";        
        private const string cstrRequestVoucherUnlock = "Galnora/ClientSupport/RequestVoucherUnlock";
        private const string cstrGetRegionsForMonitoring = "Galnora/ClientSupport/GetRegionsForMonitoring";
        public const string cstrRegisterRegionEvent = "Galnora/ClientSupport/RegisterRegionEvent";
        public const string cstrGetWidgetContent = "Galnora/ClientSupport/GetWidgetContent";
        private const string cstrSendAndroidAdvertisingID = "Galnora/ClientSupport/StoreDeviceIDFA?IDFA={0}";  
		
		/// <summary>
		/// Built once on the first PerformRequest and then reused for every later request in the
		/// process.
		/// </summary>
		private static string strUserAgent = null;
		/// <summary>
		/// Holds the caller, URL and parameter dictionary of a request whose reply was an
		/// AuthenticationRequiredError. The workflow submit methods replay it after a reply whose
		/// first node is a User, then set it back to null. It is a single static slot, so a newer
		/// interrupted request overwrites an older one.
		/// </summary>
		private static Tuple<object, string, IDictionary<string, string>> postCallBackPerformRequest;

        /// <summary>
        /// Runs PerformRequest synchronously on the calling thread and returns a task that has
        /// already completed, so awaiting it does not move the network work off the current thread.
        /// PerformRequest returns an empty string on any exception, so an empty reply is reported
        /// as a failed connection.
        /// </summary>
        public static Task<string> PerformRequestAsync(object Caller, string URL, IDictionary<string, string> Parameters)
        {
            var taskCompletionSource = new TaskCompletionSource<string>();

            try
            {
                var str = PerformRequest(Caller, URL, Parameters);
                if (string.IsNullOrWhiteSpace(str))
                {
                    throw new Exception("Unable to connect to server");
                }

                // The length test keeps Substring from throwing on short replies such as "OK". A
                // reply starting "<!DOCTYPE html>" matches case-insensitively and faults the task,
                // because an HTML page is not a node reply.
                if (str.Length >= 9 && str.Substring(0, 9).Equals("<!doctype", StringComparison.OrdinalIgnoreCase))
                {
                    throw new Exception("There was a problem getting content from the server - please check your network connection");
                }
                else
                {
                    taskCompletionSource.SetResult(str);
                }
            }
            catch (Exception ex)
            {
                taskCompletionSource.SetException(ex);
            }
            return taskCompletionSource.Task;
        }
        /// <summary>
        /// Runs the request on a thread-pool task, so both callbacks run off the UI thread and any
        /// UI work in them must be marshalled back. OnCompletion is called inside the same try
        /// block. An exception it throws therefore lands in the catch, and OnFailure then runs with
        /// the generic server-error message after the success handler has already started.
        /// </summary>
        public static void PerformRequestAsync(object Caller, string URL, IDictionary<string, string> Parameters, Action<string> OnCompletion, Action<Exception> OnFailure)
        {
            try
            {
                var task = new Task(() =>
                {
                    string str = null;
                    try
                    {
                        str = PerformRequest(Caller, URL, Parameters);
                        if (string.IsNullOrWhiteSpace(str))
                        {
                            OnFailure(new Exception("Unable to connect to server"));
                        }
                        else
                        {
                            if (str.Length >= 9 && str.Substring(0, 9).Equals("<!doctype", StringComparison.OrdinalIgnoreCase))
                            {
                                OnFailure(new Exception("There was a problem getting content from the server - please check your network connection"));
                            }
                            else
                            {
                                OnCompletion(str);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Utilities.ConsoleLog(ex);
                        OnFailure(new Exception("The server returned an error. Please try again shortly"));
                    }
                });
                // The outer catch only covers creating and starting the task. Errors during the
                // request are reported through OnFailure.
                task.Start();
            }
            catch { }
        }
        /// <summary>
        /// Returns the reply body, or string.Empty when anything in the method throws. A null
        /// Caller sends the request with none of the device, auth or app fields, and the reply
        /// comes back as unparsed text. A non-null Caller also lets the reply drive client actions,
        /// login handling and the authentication-form fetch.
        /// </summary>
        public static string PerformRequest(object Caller, string URL, IDictionary<string, string> Parameters)
        {
            try
            {
				#region Set up app context

				CoreApplication app = null;
				if (Caller != null)
				{
					// Resolves the application from the caller's type. The result can be null for
					// unmatched types, and the blocks below then fall back to persisted settings
					// for device ID, auth and capabilities.
					app = GetAppInstanceFromCaller(Caller);
				}
                #endregion

                #region Create user-agent (basic browser info) string

                // For example, version code 42 on model M1 running Android 9 in package a.b.c
                // gives "Core/42 (Android; M1; Android 9; a.b.c)".
                if (strUserAgent == null)
				{
					var Context = Application.Context;
					var strPackageName = Context.PackageName;
					var packageInfo = Context.PackageManager.GetPackageInfo(strPackageName, PackageInfoFlags.MetaData);

					var strOSInfo = "Android " + Android.OS.Build.VERSION.Release;
					var strModel = Android.OS.Build.Model;
					// VersionCode is the integer build number, not the display version name.
					var strVersion = packageInfo.VersionCode;
					strUserAgent = "Core/" + strVersion + " (Android; " + strModel + "; " + strOSInfo + "; " + strPackageName + ")";
				}
                #endregion

                #region Create a SSL tunnel to the server

                // Only the part before '?' is logged, so query values, such as those in the
                // registration URL, stay out of the log.
                if (!string.IsNullOrEmpty(URL))
                    Utilities.ConsoleLog("PerformRequest: Building request to " + URL.Split('?')[0]);
				// This is a process-wide ServicePointManager setting, so it affects every
				// HttpWebRequest in the app. The body is sent at once instead of waiting for a
				// 100-Continue reply.
				ServicePointManager.Expect100Continue = false;
				HttpWebRequest oWReq;
                // The URL is joined to the chosen address by plain concatenation, so the address
                // must end with '/' for the paths here to resolve.
                if (app != null && !string.IsNullOrEmpty(app.TestServerAddress))
                {
                    oWReq = (HttpWebRequest)HttpWebRequest.Create(app.TestServerAddress + URL);
                }
                else
                {
                    oWReq = (HttpWebRequest)HttpWebRequest.Create(CoreApplication.HostOr(cstrHostRoot) + URL);
                } 
                // With keep-alive off, each call opens and closes its own connection.
                oWReq.KeepAlive = false;
				oWReq.UserAgent = strUserAgent ?? "Core";
				oWReq.ContentType = "application/x-www-form-urlencoded";
				oWReq.Method = "POST";
				// The timeout is 70000 ms, which is 70 seconds.
				oWReq.Timeout = 70000;
                // AutomaticDecompression inflates a gzip reply before it is read, so the
                // StreamReader below always sees plain text.
                oWReq.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip");
                oWReq.AutomaticDecompression = DecompressionMethods.GZip;

                // The test matches "format=raw" anywhere in the URL. Every other URL asks for
                // flatjson, the form NodeFactory.FromJson parses later.
                if (URL.Contains("format=raw"))
                {
                    oWReq.Headers["format"] = "raw";
                }
                else
                {
                    oWReq.Headers["format"] = "flatjson";
                }
                #endregion

                #region Create a connection request

                // When the caller passes a dictionary, it is changed in place with the c3- fields
                // below. A saved postCallBackPerformRequest therefore holds those fields too, and
                // they are overwritten again when it is replayed.
                if (Parameters == null)
					Parameters = new Dictionary<string, string>();

				// This is seconds since the Unix epoch as a double, formatted with the current
				// culture. For example, 1500.5 seconds gives "1500.5", or "1500,5" under a culture
				// that uses a decimal comma.
				Parameters["c3-clienttime"] = ((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds).ToString();

				// Device, auth, capability, region, diagnostics, language, form-value and bucket
				// data are added only when a caller is given.
				if (Caller != null)
				{
                    #region Add header params to the request

                    if (app != null)
					{
						// The device ID goes in the form body, not in a header, and comes from the
						// runtime app value or the persisted DeviceGUID setting.
						if (!string.IsNullOrEmpty(app.RuntimeDeviceGUID))
						{
							Parameters["c3-deviceid"] = app.RuntimeDeviceGUID;
						}

					}
					else
					{
						if (!string.IsNullOrEmpty(Settings.GetSetting(Application.Context, "DeviceGUID")))
						{
							Parameters["c3-deviceid"] = Settings.GetSetting(Application.Context, "DeviceGUID");
						}
					}

					// The auth value comes from the running app when one was resolved, and
					// otherwise from the persisted AuthHeader setting.
					if (app != null)
					{
						if (!string.IsNullOrEmpty(app.RuntimeAuthHeader))
						{
							oWReq.Headers["c3-userauth"] = app.RuntimeAuthHeader;
						}
					}
					else
					{
						if (!string.IsNullOrEmpty(Settings.GetSetting(Application.Context, "AuthHeader")))
						{
							oWReq.Headers["c3-userauth"] = Settings.GetSetting(Application.Context, "AuthHeader");
						}
					}

					if (app != null)
					{
						if (!string.IsNullOrEmpty(app.SupportedCapabilities))
						{
							oWReq.Headers["c3-capabilities"] = app.SupportedCapabilities;
						}
					}
					else if (!string.IsNullOrEmpty(Settings.GetSetting(Application.Context, "Capabilities")))
					{
						oWReq.Headers["c3-capabilities"] = Settings.GetSetting(Application.Context, "Capabilities");
					}
                    
					if (app != null)
					{
						// The app builds the region header value; an empty result adds no header.
						var strRegionData = app.GenerateC3InRegionsHTTPHeader();
						if (!string.IsNullOrEmpty(strRegionData))
						{
							oWReq.Headers["c3-inregions"] = strRegionData;
						}
					}

					if (app != null)
					{
						// This sends a JSON summary of the local node store with every app
						// request. For example, 12 nodes totalling 3400 bytes gives
						// {"nodestore":{"count":"12","bytelength":"3400"}}.
						var strNodeStoreDiagnostics = "{\"nodestore\":{\"count\":\"" + app.NodeStore.Count().ToString() + "\",\"bytelength\":\"" + app.NodeStore.NodeStoreByteLength.ToString() + "\"}}";
						oWReq.Headers["c3-diagnostics"] = strNodeStoreDiagnostics;
					}

					if (app != null && !string.IsNullOrEmpty(app.Localisation.GetCurrentLanguage()))
					{
						oWReq.Headers["c3-language"] = app.Localisation.GetCurrentLanguage();
					}

					// Values are read from a copied list because writing to app.FormValues while
					// enumerating it directly would throw. The '&' replacement is written back
					// into the app's own dictionary, so it lasts: "Fish & Chips" becomes "Fish and
					// Chips". The query string is then URL-encoded a second time by the outer
					// ToQueryString.
					if (app != null && app.FormValues.Count > 0)
					{
						var dict = new List<KeyValuePair<string, string>>(app.FormValues);
						foreach (var item in dict)
						{
							if (item.Value.Contains("&"))
							{
								string strNewValue = item.Value.Replace("&", "and");
								app.FormValues[item.Key] = strNewValue;
							}
						}


						string strFormValues = app.FormValues.ToQueryString();
						Parameters["c3-controlvals"] = strFormValues;
					}

					// The header is sent only for intervals that are non-zero and below 12000;
					// larger values send nothing.
					if (app != null && app.HTTPLatencyDiagnosticInterval != 0)
					{
						if (app.HTTPLatencyDiagnosticInterval < 12000)
							oWReq.Headers["c3-httplatencydiagnostic"] = app.HTTPLatencyDiagnosticInterval.ToString();
					}

					#endregion

					#region Add buckets

					// Only buckets that hold items are sent. Buckets 3 and 7 give c3-bucketids
					// "3,7" plus the fields c3-bucket-3 and c3-bucket-7, each holding that
					// bucket's XML. The Where query is lazy and is evaluated again on each use.
					if (app != null && app.Buckets.Count > 0)
					{
						var buckets = app.Buckets.Where((bucket) => bucket.Items.Count > 0);
						if (buckets.Count() > 0)
						{
							Parameters["c3-bucketids"] = string.Join(",", buckets.Select((b) => b.ID));

							// now send each bucket
							buckets.ForEach((bucket) =>
							{
								var xml = bucket.ToXml();
								Parameters["c3-bucket-" + bucket.ID] = xml;
							});
						}

					}

					#endregion
				}

                #region Geo-positioning
                Console.WriteLine(URL.Split('?')[0]);
                if (app != null)
                {
                    // The app's stored coordinates take precedence. A value of exactly 0 on either
                    // axis counts as unknown and falls back to the listener's last known location.
                    // Errors in that fallback are ignored, and the request is sent without
                    // location fields.
                    if (app.EnableLocationServices)
                    {
                        if (app.LocationLatitude != 0 && app.LocationLongitude != 0)
                        {
                            Parameters["c3-userlat"] = app.LocationLatitude.ToString();
                            Parameters["c3-userlong"] = app.LocationLongitude.ToString();
                        }
                        else
                        {
                            // We only need to do this if the new way fails above
                            try
                            {
                                if (Core.GeoLocation.GeoLocationListener.Initialised)
                                {
                                    var loc = Core.GeoLocation.GeoLocationListener.GetLastKnownLocation();
                                    if (loc != null)

                                    {
                                        Parameters["c3-userlat"] = loc.Latitude.ToString();
                                        Parameters["c3-userlong"] = loc.Longitude.ToString();
                                    }
                                }
                            }
                            catch { }
                        }
                    }
                }
                #endregion

                #endregion

                #region Compress and transmit

                // The header is added only after compression succeeds. If compression throws, the
                // plain bytes are sent with no Content-Encoding, so body and header always match.
                var arrParams = Encoding.UTF8.GetBytes(Parameters.ToQueryString());

				try
				{
					arrParams = DeflateCompress(new MemoryStream(arrParams));
                    oWReq.Headers.Add("Content-Encoding", "deflate");
				}
				catch
				{
                    Utilities.ConsoleLog("PerformRequest: deflate compression failed");
                }

                // ContentLength must equal the number of bytes written to the request stream, and
                // it must be set before the stream is opened.
                oWReq.ContentType = "application/x-www-form-urlencoded";
                oWReq.ContentLength = arrParams.Length;
                var oWork = oWReq.GetRequestStream();
                oWork.Write(arrParams, 0, arrParams.Length);
				
				// Closing the request stream completes the body before GetResponse waits for the
				// reply.
				oWork.Close();

                // By default GetResponse throws a WebException for 4xx and 5xx statuses. The outer
                // catch turns that into an empty string.
                HttpWebResponse oWResp = (HttpWebResponse)oWReq.GetResponse();

				var stream = oWResp.GetResponseStream();

				if (oWResp.StatusCode == HttpStatusCode.Forbidden)
				{
					try
					{
						((CoreApplication)Application.Context).CurrentActivity.RunOnUiThread(() =>
						{
							((CoreApplication)Application.Context).ClientActions.ResetToLoginScreen = true;
							((CoreApplication)Application.Context).CurrentActivity.Finish();                            
							Toast.MakeText(Application.Context, app.Localisation.GetStringWithKey("Message403"), ToastLength.Long);
						});
					}
					catch (Exception ex)
					{
						Log.Error("ERR:", ex.Message);
                        Utilities.ConsoleLog("PerformRequest: response is 403 with exception " + ex.Message);
					}
				}

				// A format=raw reply is returned exactly as read; every other reply is parsed only
				// when a caller was given.
				using (var oReader = new StreamReader(stream))
				{
					var str = oReader.ReadToEnd();
					if (URL.Contains("format=raw"))
					{
						return str;
					}
					else
					{

						if (Caller != null)
						{
							var nodes = NodeFactory.FromJson(str);

							// The first node carries the reply's control data. Its tags feed the
							// client config, and it also drives the client actions and system
							// alerts.
							if (app != null && nodes.First().Tags != null)
							{
								app.HandleClientConfig(nodes.First());
							}

							if (app != null)
							{
								app.New_HandleClientActions(nodes.First());
								app.ProcessSystemAlerts(nodes.First(), String.Empty);
							}

							// A User node means this reply completed a login. The code saves the
							// user settings, sets the runtime auth header from the user ID and
							// AuthToken, and enables screen capture only when the tag value is
							// exactly "1". It then registers the push token through a further
							// background request and clears the form values. It finishes the
							// current activity unless ServerLaunchLogin is set, and runs any
							// pending post-login action.
							if (nodes.First() is Node.Internal.User)
							{
								Settings.SaveUserSettings((Caller as Context) ?? Application.Context, nodes);

								if (app != null)
								{
									Utilities.UpdateRuntimeAuthToken(app, Utilities.Security.GenerateAuthHeader(nodes.First().ID, nodes.First()["AuthToken"]));
								}

								if (nodes.First().HasTags() && nodes.First().Tags.ContainsKey("ClientConfig.AllowScreengrabs") && nodes.First().Tags["ClientConfig.AllowScreengrabs"] == "1")
								{
									app.AllowScreenCapture = true;
								}
								else
								{
									app.AllowScreenCapture = false;
								}

								try
								{
									RegisterFirebaseToken((CoreApplication)Application.Context, FirebaseInstanceId.Instance.Token);
								}
								catch { }

								if (app != null)
									app.FormValues.Clear();

                                if (app.UseAppBoy)
                                {
                                    try
                                    {
                                        Node.Internal.User user = (Node.Internal.User)nodes.FirstOrDefault();
                                        Com.Appboy.Appboy.GetInstance(app).ChangeUser(user.Email);
                                    }
                                    catch { }
                                }

                                if (!app.ServerLaunchLogin)
                                {
                                    ((CoreApplication)Application.Context).CurrentActivity.Finish();
                                }

                                // The pending post-login action is skipped when the reply already
                                // navigates back, but it is cleared in both cases so it can run at
                                // most once.
                                if (!string.IsNullOrEmpty(app.PostLoginInternalAction))
                                {
                                    if (!nodes.First().Tags.ContainsKey("ClientAction.Navigate.Back.ToID"))
                                    {
                                        app.ProcessPostLoginInternalAction(app.PostLoginInternalAction);
                                    }
                                    app.PostLoginInternalAction = string.Empty;
                                }
							}
							else if (nodes.First() is Node.Internal.AuthenticationRequiredError)
							{
								// Make the login request
								app.HandleClientActions(nodes.First(), false, false);

								// perform the request - but be careful here
								// we dont want to loop around forever
								// if the show in context param is set, just perform this request once and show the login as a seperate dialog
								if (!URL.Contains("showincontextview=true"))
								{
									// The interrupted request is remembered only outside
									// in-context views. A workflow call that later returns a User
									// can then replay it.
									postCallBackPerformRequest = new Tuple<object, string, IDictionary<string, string>>(Caller, URL, Parameters);
								}

								// The brand is identified by the app's package name.
								var credentialsRequestURL = "Galnora/ClientSupport/GetAuthenticationForm?AppBrand=" + Application.Context.PackageName;

								// The login form's reply replaces the original reply, so the
								// caller receives the form. Passing null gives the form request
								// its own fresh parameter dictionary and leaves the saved tuple's
								// dictionary alone.
								str = PerformRequest(Caller, credentialsRequestURL, null);


							}
						}

						return str;
					}
				}
				#endregion
			}
			catch
			{
				// Any exception, network or parsing, comes back as an empty string. Both async
				// wrappers map that to "Unable to connect to server".
				return string.Empty;
			}
		}

		/// <summary>
		/// Produces raw deflate data with no zlib header, which matches the "deflate"
		/// Content-Encoding set by the caller.
		/// </summary>
		private static byte[] DeflateCompress(Stream input)
		{
			using (MemoryStream output = new MemoryStream())
			{
				using (DeflateStream dstream =
					new DeflateStream(output, CompressionMode.Compress))
				{
					input.CopyTo(dstream);
					// Closing the DeflateStream flushes the final compressed block, and without it
					// the returned bytes would be cut short. Closing also closes the MemoryStream,
					// but ToArray still works on a closed MemoryStream.
					dstream.Close();
					return output.ToArray();
				}
			}
		}

		/// <summary>
		/// Fetches an absolute URL with a plain request: no host prefix, no c3 fields, and the
		/// cache is bypassed. Exceptions are not caught and reach the caller.
		/// </summary>
		public static byte[] DownloadFile(string URL)
		{
			byte[] buffer = new byte[4096];
			HttpWebRequest oWReq = (HttpWebRequest)HttpWebRequest.Create(URL);
			oWReq.KeepAlive = false;
			oWReq.CachePolicy = new RequestCachePolicy(RequestCacheLevel.BypassCache);

			using (WebResponse oWResp = oWReq.GetResponse())
			{
				using (var inputStream = oWResp.GetResponseStream())
				{
					using (var outputStream = new MemoryStream())
					{
						int size = 0;
						// The loop reads 4096-byte chunks until Read returns 0. The last pass
						// writes zero bytes, which leaves the output unchanged.
						do
						{
							size = inputStream.Read(buffer, 0, buffer.Length);
							outputStream.Write(buffer, 0, size);
						} while (size != 0);

						return outputStream.ToArray();
					}
				}
			}
		}

        #region Cloud Interface methods

        /// <summary>
        /// Each key and value is URL-encoded and the pairs are joined with '&amp;'. For example,
        /// {"k":"a b","x":"1&amp;2"} gives "k=a+b&amp;x=1%262". HttpUtility.UrlEncode returns null
        /// for a null value, so such a key is sent as "key=".
        /// </summary>
        public static string ToQueryString(this IDictionary<string, string> Parameters)
		{
			return string.Join("&", Parameters.Keys.Select(key => string.Format("{0}={1}", HttpUtility.UrlEncode(key), HttpUtility.UrlEncode(Parameters[key]))).ToArray());
		}

		/// <summary>
		/// Sends no caller, so the reply comes back as unparsed JSON and is read here. The country
		/// is fixed in the URL. The first node's Name is either the normalised number or, for an
		/// Error node, the message passed to OnFailure.
		/// </summary>
		public static void SanitisePhoneNumber(Context context, string Number, Action<string> OnSuccess, Action<string> OnFailure)
		{
			var strUri = string.Format(cstrSanitisePhoneUri, HttpUtility.UrlEncode(Number));
			PerformRequestAsync(null, strUri, null,
			(str) =>
			{
				var nodes = NodeFactory.FromJson(str);
				if (nodes.First() is Node.Internal.Error)
				{
					OnFailure(nodes.First().Name);
				}
				else
				{
					OnSuccess(nodes.First().Name);
				}
			},
			(ex) =>
			{
				OnFailure(ex.Message);
			});
		}

		#region Convert Object Caller to CoreApplicationContext
		/// <summary>
		/// The match is on the caller's immediate base type, or on the exact type for NodeStore, so
		/// a class two levels below Activity matches nothing and gives null. The branches are
		/// tested in order, so Base_ActionBarActivity and Base_Activity are found before the
		/// general Android types. A null Caller throws at GetType, which is why PerformRequest
		/// checks for null before calling this.
		/// </summary>
		public static CoreApplication GetAppInstanceFromCaller(object Caller)
        {
            CoreApplication app = null;
			if (Caller.GetType().BaseType == typeof(Base_ActionBarActivity))
            {
				app = (CoreApplication)((Base_ActionBarActivity)Caller).Application;
            }
			else if (Caller.GetType().BaseType == typeof(Base_Activity))
			{
				app = (CoreApplication)((Base_Activity)Caller).Application;
			}
			else if (Caller.GetType() == typeof(NodeStore))
			{
				app = (CoreApplication)Application.Context;             
			}
			else if (Caller.GetType().BaseType == typeof(AppCompatActivity))
            {
                app = (CoreApplication)((AppCompatActivity)Caller).Application;
            }
            else if (Caller.GetType().BaseType == typeof(Activity))
            {
                app = (CoreApplication)((Activity)Caller).Application;
            }
            else if (Caller.GetType().BaseType == typeof(Android.Support.V4.App.Fragment))
            {
                // Fragments reach the application through their hosting activity.
                app = (CoreApplication)((Android.Support.V4.App.Fragment)Caller).Activity.Application;
            }
            else if (Caller.GetType().BaseType == typeof(Android.App.Fragment))
            {
                app = (CoreApplication)((Android.App.Fragment)Caller).Activity.Application;
            }
            else if (Caller.GetType().BaseType == typeof(Android.App.Service))
            {
                app = (CoreApplication)((Android.App.Service)Caller).Application;
            }
            else if (Caller.GetType().BaseType == typeof(AppCompatActivity))
            {
                app = (CoreApplication)((AppCompatActivity)Caller).Application;
            }
            else if (Caller.GetType().BaseType == typeof(Android.App.Application))
            {
                app = (CoreApplication)Caller;
            }
            return app;
        }
        #endregion

        /// <summary>
        /// Credentials go in the form body with AuthType PhoneNumber. The caller is null, so
        /// PerformRequest does no login handling and this callback saves the settings, sets the
        /// auth header and registers the push token itself. A reply whose first node is neither
        /// Error nor User calls neither callback.
        /// </summary>
        public static void Login(Context context, string Username, string Password, Action OnSuccess, Action<string> OnFailure)
		{
			var parameters = new Dictionary<string, string>()
			{
				{ "Username", Username },
				{ "Password",Password },
                { "AuthType", "PhoneNumber" }
            };
			PerformRequestAsync(null, cstrLoginUri, parameters,
			(str) =>
			{
				var nodes = NodeFactory.FromJson(str);

				if (nodes.First() is Node.Internal.Error)
				{
					OnFailure(nodes.First().Name);
				}
				else if (nodes.First() is Node.Internal.User)
				{
					Settings.SaveUserSettings(context, nodes);

					var app = (CoreApplication)context.ApplicationContext;
					if (app != null)
					{
						Utilities.UpdateRuntimeAuthToken(app, Utilities.Security.GenerateAuthHeader(nodes.First().ID, nodes.First()["AuthToken"]));
					}

					try
					{
						RegisterFirebaseToken((CoreApplication)Application.Context, FirebaseInstanceId.Instance.Token);
					}
					catch { }
					OnSuccess();
				}
			},
			(ex) =>
			{
				Utilities.ConsoleLog("ERROR LOGGING IN: " + ex);

				// The exception detail is logged, and the user sees only a fixed connection
				// message.
				OnFailure("Please check your connection and try again.");
			});
		}

		/// <summary>
		/// Registration values travel URL-encoded in the query string, and the body holds only the
		/// standard fields. Success requires the first node's Name to be exactly "User created OK";
		/// any other non-error reply calls neither callback.
		/// </summary>
		public static void Register(Context context, string Username, string Password, string Name, string Email, Action OnSuccess, Action<string> OnFailure)
		{
			var strUri = string.Format(cstrRegisterUri, HttpUtility.UrlEncode(Username), HttpUtility.UrlEncode(Password), HttpUtility.UrlEncode(Name), HttpUtility.UrlEncode(Email));
			PerformRequestAsync(null, strUri, new Dictionary<string, string>(),
			(str) =>
			{
				var nodes = NodeFactory.FromJson(str);

				if (nodes.First() is Node.Internal.Error)
				{
					OnFailure(nodes.First().Name);
				}
				else if (nodes.First().Name == "User created OK")
				{
					OnSuccess();
				}
			},
			(ex) =>
			{
				OnFailure(ex.Message);
			});
		}

		/// <summary>
		/// Success requires a non-error first node whose Name is exactly "OK". Any other reply, or
		/// a failure, calls OnFailure.
		/// </summary>
		public static void Ping(object Caller, Action OnSuccess, Action OnFailure)
		{
			PerformRequestAsync(Caller, cstrPing, new Dictionary<string, string>(),
			(str) =>
			{
				var nodes = NodeFactory.FromJson(str);

				if (nodes.First() is Node.Internal.Error || nodes.First().Name != "OK")
				{
					OnFailure();
				}
				else
				{
					OnSuccess();
				}
			},
			(ex) =>
			{
				OnFailure();
			});
		}

		#region Sending / receiving device ID
		/// <summary>
		/// Each identifier is sent only when it is non-empty. The app's aAIDSent flag is set only
		/// for an "OK" reply, and error replies and failures are otherwise ignored.
		/// </summary>
		public static void SendAndroidAdvertisingID(Context context)
		{
   			CoreApplication app = (CoreApplication)context.ApplicationContext;

			string strAdveritingID = Utilities.GetAndroidAdvertisingID(context);
            string strAppsFlyerDeviceID = string.Empty;

            if (!string.IsNullOrEmpty(app.AppsFlyerKey))
            {
                strAppsFlyerDeviceID = Utilities.GetAppsFlyerID(context, app.AppsFlyerKey);
            }

			Dictionary<string, string> dict = new Dictionary<string, string>();
			if (!string.IsNullOrEmpty(strAdveritingID))
				dict.Add("IDFA", strAdveritingID);

            if (!string.IsNullOrEmpty(strAppsFlyerDeviceID))
                dict.Add("AppsFlyerDeviceID", strAppsFlyerDeviceID);

            string strEndpoint = cstrSendAndroidAdvertisingID;

			PerformRequestAsync(context, strEndpoint, dict,
			(str) =>
			{
				var nodes = NodeFactory.FromJson(str);

				if (nodes.First() is Node.Internal.Error || nodes.First().Name != "OK")
				{
				}
				else
				{
					var appInstance = (CoreApplication)context.ApplicationContext;
					if (context.ApplicationContext != null)
					{
						appInstance.aAIDSent = true;
					}
				}
			}, 
			(ex) =>
			{
			});
		}
		#endregion

		/// <summary>
		/// Does nothing when Caller is null. A successful check-in resets the failure counters and
		/// block flags, stores the time in "u" format and hides any blocking dialog. A failure can
		/// raise a warning or block the session from the age of the last success and, on launch
		/// checks, from the count of failed launches.
		/// </summary>
		public static void CheckInAsync(object Caller, bool launchCheck = false, bool backgroundCheck = false)
		{
            CoreApplication app = null;
            if (Caller != null)
            {
                app = GetAppInstanceFromCaller(Caller);
                PerformRequestAsync(Caller, cstrCheckIn, new Dictionary<string, string>(),
                 (str) =>
                 {
                     // The failure counter is stored as a string and parsed again on the next
                     // failure.
                     app.OfflineFailedCheckInCount = "0";
                     app.CheckInLastSuccessfulTimestamp = DateTime.UtcNow.ToString("u");
                     app.CheckIn_BlockSession = false;
                     app.CheckIn_ShowWarning = false;
                     app.AppCheckInCounter = 0;

                     try
                     {
                         var a = app.CurrentActivity as ICoreActivity;
                         a.HideBlockingDialog();
                     }
                     catch (Exception)
                     {
                     }

                     var nodes = NodeFactory.FromJson(str);
                     if (app != null)
                     {
                         app.HandleClientActions(nodes.First(), false, false);
                     }
                 },
                 (ex) =>
                 {
                     // The timestamp was written with format "u" on success. It must keep parsing
                     // through ToUTCDateTime, or the time-based block is skipped, as it is before any success.
                     DateTime lastUpdate = app.CheckInLastSuccessfulTimestamp.ToUTCDateTime().ToUniversalTime();
                     // Before any successful check-in the time parses to MinValue, which is
                     // treated as now, so age alone cannot block a new install.
                     if (lastUpdate == DateTime.MinValue) lastUpdate = DateTime.UtcNow;

                     // The age limits are 5 days to block and 3 days to warn. A last success 4
                     // days ago warns; one 6 days ago blocks.
                     if (lastUpdate < DateTime.UtcNow.AddDays(-5))
                     {
                         app.CheckIn_BlockSession = true;
                     }
                     else if (lastUpdate < DateTime.UtcNow.AddDays(-3))
                     {
                         app.CheckIn_ShowWarning = true;
                     }

                     if (launchCheck)
                     {
                        // only count launch failures
                        int count = 0;
						 // An unparseable count is treated as 9, so that first failure becomes 10
						 // and already shows the warning. Otherwise, "12" becomes 13 and warns,
						 // and "14" becomes 15 and blocks.
						 bool status = Int32.TryParse(app.OfflineFailedCheckInCount, out count);
						 if (!status)
							 count = 9;
                         count++;

                         app.OfflineFailedCheckInCount = count.ToString();

                        if (count > 9 && count < 15)
                         {
                             // going over the edge, lets warn them
                             app.CheckIn_ShowWarning = true;
                         }
                         else if (count >= 15)
                         {
                             app.CheckIn_BlockSession = true;
                         }
                     }

                     // Background checks skip the toast; the toast is posted to the UI thread
                     // because this callback runs on a worker thread.
                     if (!backgroundCheck)
                     {
                         app.CurrentActivity.RunOnUiThread(() =>
                         {
                             Toast.MakeText(Application.Context, app.Localisation.GetStringWithKey("UnableToContactServer"), ToastLength.Long).Show();
                         });
                     }


                     if (app.CheckIn_ShowWarning)
                     {
                         var a = app.CurrentActivity as ICoreActivity;
                         a.ShowBlockWarningDialog(app.Localisation.GetStringWithKey("FailedCheckInWarning"));
                     }

                     if (app.CheckIn_BlockSession)
                     {
                         var a = app.CurrentActivity as ICoreActivity;
                         a.ShowBlockingDialog(app.Localisation.GetStringWithKey("FailedCheckInBlocking"));
                     }
                 });
			}
		}

		/// <summary>
		/// Asks for the brand's language list in raw form. Each top-level JSON property is one
		/// language, and its object supplies iso, active and locale, with names matched
		/// case-insensitively. For example, {"English":{"iso":"en","active":"1","locale":"en-GB"}}
		/// gives one language named English. The list is cleared first, so each call replaces it. A
		/// parse error is only logged, and then neither callback runs.
		/// </summary>
		public static void GetAvailableLanguages(object Caller, Action<int> OnCompletion, Action<string> OnFailure)
		{
			var strUri = string.Format(cstrGetAvailableLanguages, Application.Context.PackageName);
			PerformRequestAsync(Caller, strUri, new Dictionary<string, string>(),
			(str) =>
			{
				var iCount = 0;
				try
				{

					CoreApplication app = null;
					if (Caller != null)
					{
						app = GetAppInstanceFromCaller(Caller);
						if (app != null)
						{
							JObject json = JObject.Parse(str);
							app.Localisation.AvailableLanguages.Clear();
							foreach (JProperty prop in json.Properties())
							{
								LocalisationService.Language newLanguage = new LocalisationService.Language();
								newLanguage.Name = prop.Name;

								foreach (JObject item in prop.Children<JObject>())
								{
									foreach (JProperty itemProp in item.Properties())
									{
										Utilities.ConsoleLog(itemProp.Name + ": " + itemProp.Value);
										if (itemProp.Name.Equals("iso", StringComparison.OrdinalIgnoreCase))
											newLanguage.ISO = itemProp.Value.ToString();
										if (itemProp.Name.Equals("active", StringComparison.OrdinalIgnoreCase))
											newLanguage.Active = itemProp.Value.ToString();
										if (itemProp.Name.Equals("locale", StringComparison.OrdinalIgnoreCase))
											newLanguage.Locale = itemProp.Value.ToString();
									}
								}

								app.Localisation.AvailableLanguages.Add(newLanguage);
							}
						}
					}

					iCount = app.Localisation.AvailableLanguages.Count;
					OnCompletion(iCount);
				}
				catch (Exception ex)
				{
					Utilities.ConsoleLog(ex.ToString());
				}
			},
			(ex) =>
			{
				OnFailure("");
			});
		}

		/// <summary>
		/// Sends the English strings JSON as a form field and receives the translated file in raw
		/// form. The current language is set before the reply is written to
		/// Strings_&lt;ISO&gt;.json in the app data folder, replacing any earlier file.
		/// OnCompletion runs only when the caller resolves to an app.
		/// </summary>
		public static void GetLocalisedResources(object Caller, string strEnglishJson, string ISO, Action<string> OnCompletion, Action<string> OnFailure)
		{
			var strUri = cstrGetLocalisedResources;

			var dict = new Dictionary<string, string>();
			dict.Add("languageFile", strEnglishJson);
			
			PerformRequestAsync(Caller, strUri, dict,
			(str) =>
			{
				CoreApplication app = null;
				if (Caller != null)
				{
					app = GetAppInstanceFromCaller(Caller);
					if (app != null)
					{
						app.Localisation.SetCurrentLanguage(ISO);

						var rootfolder = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
						var filename = System.IO.Path.Combine(rootfolder, "Strings_" + ISO + ".json");

						using (StreamWriter oWrite = new StreamWriter(filename, false))
						{
							oWrite.WriteLine(str);
						}

						OnCompletion(ISO);
					}
				}
			},
			(ex) =>
			{
				CoreApplication app = null;
				if (Caller != null)
				{
					app = GetAppInstanceFromCaller(Caller);
					if (app != null)
					{
						OnFailure(app.Localisation.GetStringWithKey("ProblemChangingLanguage"));
					}
				}				
			});
		}

		/// <summary>
		/// The request is made with the application as caller, so it carries the device and auth
		/// fields whatever context is passed in. The reply is only logged.
		/// </summary>
		public static void RegisterFirebaseToken(Context context, string token)
		{
			Utilities.ConsoleLog(token);

			var dict = new Dictionary<string, string>();
			dict.Add("Platform", "Android");
            dict.Add("Package", Application.Context.PackageName);
            dict.Add("Token", token);

            var Caller = (CoreApplication)Application.Context;
			PerformRequestAsync(Caller, cstrUpdatePushToken, dict,
			(str) =>
			{
				var nodes = NodeFactory.FromJson(str);

				if (nodes.First() is Node.Internal.Error)
				{
					Utilities.ConsoleLog("Token not registered with CE: " + nodes.First().Name);
					Utilities.ConsoleLog();
				}
				else
				{
					Utilities.ConsoleLog("Token registered with CE");
				}
			},
			(ex) =>
			{
			});
		}

		/// <summary>
		/// The lambda is async, and an Action&lt;string&gt; makes it fire-and-forget, so OnSuccess
		/// runs only after the nodes are added to the store and the cache is saved. Success needs a
		/// non-error first node whose IsRootContent tag is exactly "1". Image prefetching starts on
		/// a separate thread after OnSuccess, so a slow prefetch does not delay it.
		/// </summary>
		public static void GetBrandContent(Action OnSuccess, Action OnFailure, string packageName, CoreApplication app, Activity activity)
		{
			var strUri = cstrGetBrandContent;
			PerformRequestAsync(activity, strUri, new Dictionary<string, string>(),
			async (str) =>
			{
				var nodes = NodeFactory.FromJson(str);
				if (nodes.First().Type != "Node.Internal.Error")
				{
					if (nodes.First().HasTag("IsRootContent"))
					{
						if (nodes.First().Tags["IsRootContent"] == "1")
						{
							Settings.SaveSetting(Application.Context, "BrandContent", nodes.First().ID);
							app.BrandContent = nodes.First().ID;

							await app.NodeStore.Add(nodes, false, false, false, true);
							await app.NodeStore.SaveToCache();
							OnSuccess();

							try
							{								
								// Thread to Pre-cache first set of images while we navigate away						
								System.Threading.Thread t = new System.Threading.Thread(() =>
								{
                                    BrowserViewHelper.AddUriToAppImagePrefetchUriHashSet(nodes, activity);
                                    activity.StartService(new Intent(activity, typeof(ImagePrefetchService)));
                                });
								t.Start();
							}
							catch
							{
							}
						}
						else
						{
							OnFailure();
						}
					}
					else
					{
						OnFailure();
					}
				}
				else
				{
					OnFailure();
				}
			},
			(ex) =>
			{
				OnFailure();
			});
		}

		/// <summary>
		/// Success here means the server answered with an AuthenticationRequiredError, so the brand
		/// needs a server login. The null caller keeps PerformRequest from replacing that reply
		/// with the login form.
		/// </summary>
		public static void GetBrandContentWithServerLogin(Action OnSuccess, Action OnFailure, string packageName)
		{
			var strUri = cstrGetBrandContent;
			PerformRequestAsync(null, strUri, new Dictionary<string, string>(),
			(str) =>
			{
				var nodes = NodeFactory.FromJson(str);
				if (nodes.First() is Node.Internal.AuthenticationRequiredError)
				{
					OnSuccess();
				}
				else
				{
					OnFailure();
				}
			},
			(ex) =>
			{
				OnFailure();
			});
		}

		/// <summary>
		/// Synchronous; the URL is used as given relative to the host, and the whole reply is
		/// parsed into nodes.
		/// </summary>
		public static IEnumerable<INode> GetServerLaunchLogin(object Caller, string url)
		{
			var parameters = new Dictionary<string, string>();
			var result = PerformRequest(Caller, url, parameters);
			return NodeFactory.FromJson(result);
		}

		/// <summary>
		/// Synchronous fetch of the brand content, returning the parsed nodes without storing them.
		/// </summary>
		public static IEnumerable<INode> GetBrandContentNodes(object Caller, string packageName, CoreApplication app)
		{
			var parameters = new Dictionary<string, string>();
			var strUri = cstrGetBrandContent;
			var result = PerformRequest(Caller, strUri, parameters);
			return NodeFactory.FromJson(result);

		}

		#region Tag Cloud methods
		/// <summary>
		/// The search keywords go in the form field "k".
		/// </summary>
		public static IEnumerable<INode> SearchServices(object Caller, string Keywords)
		{
			var parameters = new Dictionary<string, string>();
			parameters["k"] = Keywords;

			var result = PerformRequest(Caller, cstrSearchServices, parameters);
			return NodeFactory.FromJson(result);
		}
		#endregion

		#region Query methods
		/// <summary>
		/// Sends the node serialised as XML in the "Node" field and returns the parsed reply.
		/// </summary>
		public static IEnumerable<INode> QueryWithNode(object Caller, INode node)
		{
			var strNode = node.ToXml();
			var parameters = new Dictionary<string, string>();
			parameters["Node"] = strNode;

			var result = PerformRequest(Caller, cstrQueryWithNode, parameters);
			return NodeFactory.FromJson(result);
		}
		#endregion

		#region Wallet methods

		/// <summary>
		/// The picker item type goes in the "type" field.
		/// </summary>
		public static IEnumerable<INode> GetWalletAdditionForm(object Caller, string _secureWalletPickerItemType)
		{
			var parameters = new Dictionary<string, string>();
			parameters["type"] = _secureWalletPickerItemType;

			var result = PerformRequest(Caller, cstrGetWalletAdditionForm, parameters);
			return NodeFactory.FromJson(result);
		}

		#endregion

		#region Workflow methods

		/// <summary>
		/// Returns null for a null node. The node is posted as a Click event. A reply whose first
		/// node is a User means a login form was just submitted, so form values are cleared and any
		/// request that authentication interrupted is replayed, unless the reply navigates back.
		/// The tuple is cleared either way. The method returns the replay's reply when one ran, and
		/// otherwise the original reply.
		/// </summary>
		public static IEnumerable<INode> HandleControlClickEvent(object Caller, INode node)
		{
			if (node != null)
			{
				var parameters = new Dictionary<string, string>();
				parameters["Node"] = node.ToXml();
				parameters["Event"] = "Click";

				var result = PerformRequest(Caller, cstrHandleControlClickEventWithNode, parameters);


				var results = NodeFactory.FromJson(result);
				if (results.Count() > 0)
				{
					CoreApplication app = null;					
					app = GetAppInstanceFromCaller(Caller);

					if (Caller != null)
					{
						app.HandleClientActions(results.First(), false, false);

						if (results.First() is Node.Internal.User)
						{							
							app.FormValues.Clear();

							if (postCallBackPerformRequest != null)
							{
								if (!results.First().Tags.ContainsKey("ClientAction.Navigate.Back.ToID"))
								{
									// The replay reuses the original caller, URL and dictionary,
									// and PerformRequest refreshes the c3 fields inside that
									// dictionary.
									result = PerformRequest(postCallBackPerformRequest.Item1, postCallBackPerformRequest.Item2, postCallBackPerformRequest.Item3);
									// The replayed request's answer carries client actions of its own.
									INode replayed = NodeFactory.FromJson(result).FirstOrDefault();
									if (replayed != null) app.HandleClientActions(replayed, false, false);

								}

								postCallBackPerformRequest = null;                                
							}
						}
					}
				}

				return NodeFactory.FromJson(result);

			}
			else {
				return null;
			}
		}

		/// <summary>
		/// Posts a Checkout event for the bucket ID on the endpoint that takes no node. After a
		/// User reply it replays any saved request, but it does not handle the replay's client
		/// actions the way HandleControlClickEvent does.
		/// </summary>
		public static IEnumerable<INode> SubmitBucket(object Caller, string _bucketID)
		{
			var parameters = new Dictionary<string, string>();
			parameters["ControlNodeID"] = _bucketID;
			parameters["Event"] = "Checkout";

			var result = PerformRequest(Caller, cstrHandleControlClickEvent, parameters);

			var results = NodeFactory.FromJson(result);
			if (results.Count() > 0)
			{
				if (results.First() is Node.Internal.User)
				{
					CoreApplication app = null;
					if (Caller != null)
					{
						app = GetAppInstanceFromCaller(Caller);
						app.HandleClientActions(results.First(), false, false);
						app.FormValues.Clear();
					}

					if (postCallBackPerformRequest != null)
					{
						result = PerformRequest(postCallBackPerformRequest.Item1, postCallBackPerformRequest.Item2, postCallBackPerformRequest.Item3);
						postCallBackPerformRequest = null;
					}
				}
			}
			return NodeFactory.FromJson(result);
		}
		#endregion

		#region Account methods

		public static IEnumerable<INode> GetAccountEditor(object Caller)
		{
			var result = PerformRequest(Caller, cstrGetAccountEditor, null);
			return NodeFactory.FromJson(result);
		}

		#endregion

		#region Bookmarks methods

		public static void AddBookmark(object Caller, INode node, Action<INode> OnSuccess, Action OnFailure)
		{
			var strUri = string.Format(cstrAddBookmark);

			var parameters = new Dictionary<string, string>();
			parameters["node"] = node.ToXml();
			PerformRequestAsync(Caller, strUri, parameters,
			 (str) =>
			{
				var nodes = NodeFactory.FromJson(str);

				if (nodes.First().Type != "Node.Internal.Error")
				{
					OnSuccess(nodes.First());
				}
				else
				{
					OnFailure();
				}
			},
			(ex) =>
			{
				OnFailure();
			});
		}

		public static void RemoveBookmark(object Caller, INode node, Action<INode> OnSuccess, Action OnFailure)
		{
			var strUri = string.Format(cstrRemoveBookmark);

			var parameters = new Dictionary<string, string>();
			parameters["node"] = node.ToXml();
			PerformRequestAsync(Caller, strUri, parameters,
			 (str) =>
			 {
				 var nodes = NodeFactory.FromJson(str);

				 if (nodes.First().Type != "Node.Internal.Error")
				 {
					 OnSuccess(node);
				 }
				 else
				 {
					 OnFailure();
				 }
			 },
			(ex) =>
			{
				OnFailure();
			});
		}

		#endregion

		#region Barcode-friendly methods

		public static IEnumerable<INode> SubmitAppLinkString(object Caller, string strAppLinkString, string strContextNodeXML)
		{
			if (strAppLinkString.Contains("://Part."))
			{
				int i = Utilities.GetNthCharIndex(strAppLinkString, '/', 3);

				string partUri = "part://" + strAppLinkString.Substring(i + 1);
				string strResult = string.Empty;
				if (partUri.Contains("?"))
				{
					string[] uriParts = partUri.Split('?');
					string host = uriParts[0];
					string hostresult = host.Substring(7, host.Length - 7).Replace('.', '/');
					strResult = hostresult + "?" + uriParts[1];
				}
				else {
					strResult = partUri.Substring(7, partUri.Length - 7).Replace('.', '/');
				}

                var result1 = PerformRequest(Caller, strResult, null);
                return NodeFactory.FromJson(result1);
            }
            else {
				var parameters = new Dictionary<string, string>();
				parameters["value"] = strAppLinkString;
				parameters["contextnode"] = strContextNodeXML;

				var result = PerformRequest(Caller, cstrSubmitAppLinkString, parameters);
				return NodeFactory.FromJson(result);
			}
		}

		/// <summary>
		/// Follows the same login-and-replay pattern as SubmitBucket, but posts the picker node as
		/// a Click event.
		/// </summary>
		public static IEnumerable<INode> SubmitBarcodePickerResult(object Caller, INode Node)
		{
			var parameters = new Dictionary<string, string>();
			parameters["Node"] = Node.ToXml();
			parameters["Event"] = "Click";

			var result = PerformRequest(Caller, cstrHandleControlClickEventWithNode, parameters);


			var results = NodeFactory.FromJson(result);
			if (results.Count() > 0)
			{
				if (results.First() is Node.Internal.User)
				{
					CoreApplication app = null;
					if (Caller != null)
					{
						app = GetAppInstanceFromCaller(Caller);
						app.HandleClientActions(results.First(), false, false);
						app.FormValues.Clear();
					}

					if (postCallBackPerformRequest != null)
					{
						result = PerformRequest(postCallBackPerformRequest.Item1, postCallBackPerformRequest.Item2, postCallBackPerformRequest.Item3);
						postCallBackPerformRequest = null;
					}
				}
			}
			return NodeFactory.FromJson(result);
		}

		/// <summary>
		/// Same flow as SubmitBarcodePickerResult, for the payment card picker's node.
		/// </summary>
		public static IEnumerable<INode> SubmitPaymentCardPickerResult(object Caller, INode Node)
		{
			var parameters = new Dictionary<string, string>();
			parameters["Node"] = Node.ToXml();
			parameters["Event"] = "Click";

			var result = PerformRequest(Caller, cstrHandleControlClickEventWithNode, parameters);


			var results = NodeFactory.FromJson(result);
			if (results.Count() > 0)
			{
				if (results.First() is Node.Internal.User)
				{
					CoreApplication app = null;
					if (Caller != null)
					{
						app = GetAppInstanceFromCaller(Caller);
						app.HandleClientActions(results.First(), false, false);
						app.FormValues.Clear();
					}

					if (postCallBackPerformRequest != null)
					{
						result = PerformRequest(postCallBackPerformRequest.Item1, postCallBackPerformRequest.Item2, postCallBackPerformRequest.Item3);
						postCallBackPerformRequest = null;
					}
				}
			}
			return NodeFactory.FromJson(result);
		}
		#endregion

		#region Loyalty methods

		/// <summary>
		/// Posts an empty form and returns the parsed reply.
		/// </summary>
		public static IEnumerable<INode> RequestVoucherUnlock(object Caller)
		{
			var parameters = new Dictionary<string, string>();

			var result = PerformRequest(Caller, cstrRequestVoucherUnlock, parameters);
			var results = NodeFactory.FromJson(result);

			return NodeFactory.FromJson(result);
		}
		#endregion

		#region AutoComplete methods

		/// <summary>
		/// Posts an empty form with no caller, so no device or auth fields are sent. The first
		/// returned node goes to OnSuccess unless it is an error.
		/// </summary>
		public static void GetAutoCompleteResults(object Caller,INode node, Action<INode> OnSuccess, Action OnFailure)
		{
			var strUri = string.Format(cstrAddBookmark);

			var parameters = new Dictionary<string, string>();
			PerformRequestAsync(null, strUri, parameters,
			 (str) =>
			 {
				 var nodes = NodeFactory.FromJson(str);

				 if (nodes.First().Type != "Node.Internal.Error")
				 {
					 OnSuccess(nodes.First());
				 }
				 else
				 {
					 OnFailure();
				 }
			 },
			(ex) =>
			{
				OnFailure();
			});
		}
		#endregion

		#region Context-agnostic method

		/// <summary>
		/// The URL is used as given, relative to the host, and the reply is parsed into nodes.
		/// </summary>
		public static IEnumerable<INode> GetEndPointUrl(object Caller, string strUrl)
		{
			var parameters = new Dictionary<string, string>();

			var result = PerformRequest(Caller, strUrl, parameters);
			return NodeFactory.FromJson(result);
		}

		/// <summary>
		/// Same request as GetEndPointUrl; the login-related handling comes from PerformRequest
		/// when the caller resolves to an app.
		/// </summary>
		public static IEnumerable<INode> ServerLogin(object Caller, string strUrl)
		{
			var parameters = new Dictionary<string, string>();

			var result = PerformRequest(Caller, strUrl, parameters);
			return NodeFactory.FromJson(result);
		}


		#endregion

		#region Beacon Methods

		public static void GetRegionChangedGeoTags(object Caller, string partUri, double latitude, double longitude, float radius, Action<IEnumerable<INode>> OnSuccess, Action OnFailure)
		{
			var host = partUri.Substring(7, partUri.Length - 7).Replace('.', '/');

			var parameters = new Dictionary<string, string>();
			parameters["c3-mapregion-latitude"] = latitude.ToString();
			parameters["c3-mapregion-longitude"] = longitude.ToString();
			parameters["c3-mapregion-radius"] = radius.ToString("n3");
			PerformRequestAsync(Caller, host, parameters,
			 (str) =>
			 {
				 var nodes = NodeFactory.FromJson(str);

				 if (nodes.First().Type != "Node.Internal.Error")
				 {
					 OnSuccess(nodes);
				 }
				 else
				 {
					 OnFailure();
				 }
			 },
			(ex) =>
			{
				OnFailure();
			});
		}

		/// <summary>
		/// The caller is not passed on, so the request carries no device or auth fields. The region
		/// data arrives as the first node's Name string.
		/// </summary>
		public static void GetRegionsForMonitoring(object Caller, Action<string> OnSuccess, Action OnFailure)
		{
			var strUri = string.Format(cstrGetRegionsForMonitoring);
			PerformRequestAsync(null, strUri, null,
			 (str) =>
			 {
				 var nodes = NodeFactory.FromJson(str);

				 if (nodes.First().Type != "Node.Internal.Error")
				 {
					 OnSuccess(nodes.First().Name);
				 }
				 else
				 {
					 OnFailure();
				 }
			 },
			(ex) =>
			{
				OnFailure();
			});
		}

		/// <summary>
		/// An error reply is dropped without a callback. A failed request is serialised to JSON,
		/// stored under a new GUID in the app's cached events and persisted on a background task,
		/// so it can be sent again later. When Caller is null nothing is cached.
		/// </summary>
		public static void RegisterRegionEvent(object Caller, Action <IEnumerable<INode>> OnSuccess, string strEventType, string strAt, string strMonitorRegionID, string strBeaconUUID, string strBeaconMajor, string strBeaconMinor, string strType)
		{
			var strUri = string.Format(cstrRegisterRegionEvent);
			var dictParams = new Dictionary<string, string>();
			dictParams["eventtype"] = strEventType;
			dictParams["at"] = strAt;
			dictParams["id"] = strMonitorRegionID;
			dictParams["uuid"] = strBeaconUUID;
			dictParams["major"] = strBeaconMajor;
			dictParams["minor"] =strBeaconMinor;
			dictParams["type"] = strType;
			
			PerformRequestAsync(Caller, strUri, dictParams,
			 (str) =>
			 {
				 var nodes = NodeFactory.FromJson(str);

				 if (nodes.First().Type != "Node.Internal.Error")
				 {
					 OnSuccess(nodes);
				 }
			 },
			(ex) => {
				// cache failed region event requests for attempt later
				var json = Newtonsoft.Json.JsonConvert.SerializeObject(dictParams);

				if (Caller != null)
				{
					CoreApplication app = GetAppInstanceFromCaller(Caller);
					app.CachedRegisterRegionEvents.Add(System.Guid.NewGuid().ToString(), json);

					System.Threading.Tasks.Task.Run(() => Settings.SerializeCachedRegisteredRegionEvents(app, app.CachedRegisterRegionEvents));
				}
			});
        }

        /// <summary>
        /// Sent with no caller, so the request carries no device or auth fields. Non-error replies
        /// go to OnSuccess as the full node list.
        /// </summary>
        public static void GetWidgetContent(object Caller, Action<IEnumerable<INode>> OnSuccess, Action OnFailure)
        {
            var dict = new Dictionary<string, string>();
			PerformRequestAsync(null, cstrGetWidgetContent, dict,
			 (str) =>
			 {
				 var nodes = NodeFactory.FromJson(str);

				 if (nodes.First().Type != "Node.Internal.Error")
				 {
					 OnSuccess(nodes);
				 }
				 else {
					 OnFailure();
				 }
			 },
			(ex) => {
				OnFailure();
			});
        }

        #endregion Beacon Methods

        #region Static file service

        /// <summary>
        /// Makes a plain request to an absolute URL and writes the reply to the console. Neither
        /// OnSuccess nor OnFailure is called, and exceptions reach the caller.
        /// </summary>
        public static void GetConfigUpdateTimestamp(object Caller, Action<string> OnSuccess, Action OnFailure, string strURL)
        {
			HttpWebRequest oWReq = (HttpWebRequest)HttpWebRequest.Create(strURL);
			WebResponse oWResp = oWReq.GetResponse();
			var stream = oWResp.GetResponseStream();
			using (var oReader = new StreamReader(stream))
			{
				string str = oReader.ReadToEnd();
				Console.WriteLine(str.ToString());
			}
			Console.WriteLine(oWResp.ToString());
        }

		#endregion Static file service

		#region Offline / online Event Tracking

		public static void AlertTriggered(object Caller, Action<string> OnSuccess, Action OnFailure, string strURL)
		{
			var dictParameters = new Dictionary<string, string>();
			CoreApplication app = GetAppInstanceFromCaller(Caller);
			
            var pingURL = strURL.Remove(0, 7);
            PerformRequestAsync(Caller, pingURL, dictParameters,
			 (str) =>
			 {
				 var nodes = NodeFactory.FromJson(str);

				 if (nodes.First() is Node.Internal.Error || nodes.First().Name != "OK")
				 {
				 }
				 else
				 {
				 }
			 },
			(ex) =>
			{
			});
		}
		#endregion

		#endregion
	}
}
