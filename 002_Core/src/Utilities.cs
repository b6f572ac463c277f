/*
 * Collects the static helpers used across the app's core: JavaScript evaluation of node
 * properties, colour and text conversion, AES, hashing and RSA helpers, ticket activation and
 * expiry, watermark and barcode generation, bitmap transforms, content-URI path lookup,
 * connectivity checks and third-party SDK calls. The JavaScript helpers share one engine,
 * app.jsEngine: EvaluateNodeJavascript first defines globals such as buckets, wallet, orderable
 * and voucher, and ProcessExecutableProperties later runs "javascript:" values against them.
 * Ticket activation runs in stages. ActivateVoucherCheck builds the confirmation text from
 * GenerateDateTimeMaskString, PreviousCarnetItemAvailable and CalculateExpiryDateTimeUTC.
 * ActivateClientTicket or AutoActivateVouchers then stamps Expiry and Activated on the node, saves
 * the node store, queues the request in app.ActivatedTickets until the server answers "OK", and
 * starts CascadeTimeoutsFromParentActivation for a first carnet instance.
 */
using Android.App;
using Android.OS;
using Android.Content;
using Android.Graphics;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Webkit;
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Support.V4.Hardware.Display;
using Android.Hardware.Display;
using System.Xml;
using Android.Util;
using System.Globalization;
using Android.Gms.Common;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;
using Android.Content.PM;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Text;
using Com.Appsflyer;
using Jint;
using Android.Provider;
using Android.Preferences;
using Android.Text.Format;
using Java.Net;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.IO;

using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using System.Xml.Linq;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Utilities.Encoders;
using ZXing.PDF417;
using Android.Net;
using Android.Database;
using ZXing.Aztec;
using ZXing.OneD;
using System.Net.Http;
using Card.IO;
using ZXing.Datamatrix;
using Org.W3c.Dom;

namespace Core
{
    internal class Utilities
    {
      
        
        /// <summary>
        /// Wraps a managed value in a Java.Lang.Object so it can be stored where Android expects a
        /// Java object, such as View.Tag. FindViewWithStringTagRecursively reads such tags back by
        /// casting to JavaLangObjectWrapper&lt;string&gt;, so string tags must be stored through
        /// this wrapper to be found there.
        /// </summary>
        internal class JavaLangObjectWrapper<T> : Java.Lang.Object
        {
            internal readonly T Value;

            internal JavaLangObjectWrapper(T value)
            {
                Value = value;
            }
        }

        /// <summary>
        /// Input that is null, whitespace or lacks the "javascript:" prefix is returned unchanged.
        /// Otherwise the rest of the text is run in app.jsEngine and its completion value is
        /// returned as a string, so "javascript:1+2" yields "3". A script error does not throw: the
        /// exception's text becomes the returned value, and so ends up in whatever property the
        /// caller assigns it to.
        /// </summary>
        internal static string ProcessExecutableProperties(CoreApplication app, string input)
        {
            if (string.IsNullOrWhiteSpace(input) || !input.StartsWith("javascript:")) return input;

            string output = string.Empty;

            //We must process the javascript to evaluate the expression !

            try
            {
                // 11 is the length of "javascript:". Because the engine instance is shared, the
                // script can read any global defined by earlier Execute calls, such as those set
                // by EvaluateNodeJavascript.
                output = app.jsEngine.Execute(input.Substring(11))
                       .GetCompletionValue().ToString();
            }
            catch (Exception ex)
            {
                output = ex.ToString();
            }

            return output;
        }
        /// <summary>
        /// Works on the object returned by JSONCopy, and all evaluated values are written to that
        /// copy, while Name and Subtitle are read from iteratorChild. The cast to Node throws
        /// InvalidCastException if the copy is of another INode type. Afterwards every public
        /// string property and every tag value of the copy has been passed through
        /// ProcessExecutableProperties.
        /// </summary>
        internal static INode CopyWithExecutableProperties(CoreApplication app, INode iteratorChild)
        {
            Node nodeCopy = (Node)iteratorChild.JSONCopy();
            nodeCopy.Name = ProcessExecutableProperties(app, iteratorChild.Name);
            nodeCopy.Subtitle = ProcessExecutableProperties(app, iteratorChild.Subtitle);
            // This pass also revisits Name and Subtitle, but their values were evaluated above, so
            // they pass through unchanged unless a script's result itself begins with
            // "javascript:".
            UpdateAllExecutableProperties(app, nodeCopy);
            // Each tag value is evaluated separately and written back under the same key, so a tag
            // holding "javascript:..." ends up holding the script's result or its error text.
            nodeCopy.GetAllTags().ForEach(d =>
            {
                nodeCopy.Tags[d.Key] = ProcessExecutableProperties(app, d.Value);
            });
            return nodeCopy;
        }

        /// <summary>
        /// Uses reflection to visit every public property of the node's runtime type, and rewrites
        /// each one whose current value is a string. Properties that cannot be read or written this
        /// way, such as indexers (which need an index argument) or read-only properties, throw
        /// inside the lambda. The empty catch skips them one property at a time, so one failure
        /// does not stop the rest.
        /// </summary>
        internal static void UpdateAllExecutableProperties(CoreApplication app, INode node)
        {
            PropertyInfo[] properties = node.GetType().GetProperties();
            properties.ForEach(p =>
            {
                try
                {
                    var k = p.GetValue(node);
                    // Only values whose runtime type is string are touched; null values fail the
                    // is-check and are left alone.
                    if (k is String) p.SetValue(node, ProcessExecutableProperties(app, (string)k));
                }
                catch { }
            });
        }
        /// <summary>
        /// Builds one script that declares globals describing the app's state, runs it in the
        /// shared engine, then returns an evaluated copy of node rather than changing node itself.
        /// With one bucket whose ID is "b1", total 12.5, three items and name "Main", the first
        /// part reads: var buckets = { "b1" : { total : parseFloat("12.50"), itemcount : 3, name :
        /// "Main" } };. The engine keeps globals between Execute calls, so orderable or voucher not
        /// redefined here keep whatever value an earlier call gave them.
        /// </summary>
        public static INode EvaluateNodeJavascript(CoreApplication app, INode node, INode parentNode = null, int orderableToAddCount = 0)
        {
            string strJSON = "var buckets = { ";
            if (app.Buckets.Count > 0)
            {
                app.Buckets.ForEach(bucket =>
                {
                    // JsonConvert.ToString emits a quoted, escaped string literal, so IDs and
                    // names containing quotes or backslashes cannot break the script.
                    strJSON += JsonConvert.ToString(bucket.ID) + " : { ";
                    // "F2" with InvariantCulture always uses '.' as the decimal separator. Under a
                    // comma-decimal culture the text "12,50" would be parsed by parseFloat as 12.
                    strJSON += "total : parseFloat(\"" + bucket.TotalValue().ToString("F2", CultureInfo.InvariantCulture) + "\"), ";
                    strJSON += "itemcount : " + bucket.Items.Count.ToString() + ", ";
                    strJSON += "name : " + JsonConvert.ToString(bucket.Name) + " },";
                });
                // Removes the comma left after the last bucket. This only runs when there is at
                // least one bucket, so with no buckets the result is the empty object "var buckets
                // = {  };".
                strJSON = strJSON.Substring(0, strJSON.Length - 1);
            }
            strJSON += " };";

            // The three counts are the sizes of the app's active, available and expired voucher
            // lists at the moment of the call.
            strJSON += "var wallet = { countActive : " + app.ListActiveVouchers.Count + ", ";
            strJSON += "countAvailable : " + app.ListAvailableVouchers.Count + ", ";
            strJSON += "countExpired : " + app.ListExpiredVouchers.Count + "}; ";

            // The checks use the parent node's type. A null parentNode matches neither check, so
            // neither orderable nor voucher is redeclared in that case.
            if (parentNode is Node.Orderable)
            {
                double price = 0;
                // Price stays 0 for an orderable that is not Purchaseable, and is formatted below
                // with two invariant decimals, such as "0.00".
                if (parentNode is Node.Orderable.Purchaseable) price = ((Node.Orderable.Purchaseable)parentNode).Price;
                strJSON += "var orderable = { ";
                strJSON += "node : " + ((Node.Orderable)parentNode).ToSafeJSONObject().ToString(Newtonsoft.Json.Formatting.None) + ", ";
                strJSON += "Price : parseFloat(\"" + price.ToString("F2", CultureInfo.InvariantCulture) + "\"), ";
                // itemcount is the caller's orderableToAddCount, which defaults to 0.
                strJSON += "itemcount : " + orderableToAddCount;
                strJSON += " };";
            }
            if (parentNode is Node.Voucher)
            {
                string state = "Custom"; //always default to custm.

                Node.Voucher voucher = ((Node.Voucher)parentNode);
                // Each time is converted to local time and then measured from a 1970-01-01 value
                // of unspecified kind. The milliseconds passed to new Date therefore follow the
                // device's local wall clock: in a UTC+1 zone, an expiry at 12:00 UTC becomes a
                // Date whose UTC fields read 13:00.
                DateTime dtExpiry = voucher.Expiry.ToLocalTime();
                DateTime dtActivate = voucher.Activated.ToLocalTime();
                DateTime dtPurchased = voucher.TimeStamp.ToLocalTime();

                strJSON += "var voucher = { ";
                strJSON += "node : " + voucher.ToSafeJSONObject().ToString(Newtonsoft.Json.Formatting.None) + ", ";
                strJSON += "name : " + JsonConvert.ToString(voucher.Name) + ", ";
                strJSON += "id : " + JsonConvert.ToString(voucher.ID) + ", ";
                strJSON += "state : \"" + state + "\", ";
                strJSON += "expiry : new Date(" + dtExpiry.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds + "), ";
                strJSON += "activated : new Date(" + dtActivate.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds + "), ";
                strJSON += "purchased : new Date(" + dtPurchased.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds + "), ";
                // lifetime is the voucher's raw Lifetime number, with no unit attached; the unit
                // lives in LifetimeUnits, which the script does not see.
                strJSON += "lifetime : " + voucher.Lifetime;
                strJSON += " }";
            }

            // This must run before CopyWithExecutableProperties so that property scripts can refer
            // to buckets, wallet, orderable and voucher. Unlike ProcessExecutableProperties,
            // errors from this Execute call are not caught and reach the caller.
            app.jsEngine.Execute(strJSON);
            node = CopyWithExecutableProperties(app, node);
            return node;
        }


        /// <summary>
        /// Parses "#RRGGBB" or "#AARRGGBB" after trimming whitespace and a leading '#'. Exactly
        /// eight digits are read as alpha first; any other length is read as RGB from the first six
        /// characters, with alpha 255. For example, "#80FF0000" gives alpha 128 and red 255, green
        /// 0, blue 0. Input that is too short, non-hex or null throws inside the try and yields
        /// Color.Black, so "#FFF" returns black.
        /// </summary>
        internal static Color GetColorFromHexString(string hexColour)
        {
            try
            {
                hexColour = hexColour.Trim().TrimStart('#');
                int index = 0;
                bool hasAlpha = hexColour.Length == 8;

                byte alpha = 255;
                if (hasAlpha)
                {
                    alpha = Convert.ToByte(hexColour.Substring(0, 2), 16);
                    index += 2; //skip over
                }

                byte red = Convert.ToByte(hexColour.Substring(index, 2), 16);
                index += 2;

                byte green = Convert.ToByte(hexColour.Substring(index, 2), 16);
                index += 2;

                byte blue = Convert.ToByte(hexColour.Substring(index, 2), 16);

                return Android.Graphics.Color.Argb(alpha, red, green, blue);
            }
            catch (Exception ex)
            {
                return Color.Black;
            }
        }

        /// <summary>
        /// This is the inverse of GetColorFromHexString. The alpha pair is omitted only when the
        /// colour is fully opaque, so opaque red gives "#FF0000" and half-transparent red gives
        /// "#80FF0000", with alpha first in both the input and the output forms.
        /// </summary>
        internal static string GetHexStringFromColor(Color color)
        {
            if (color.A == 255)
            {
                return string.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
            }
            else
                return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Computes perceived brightness (luma) with the 0.299/0.587/0.114 weights, scaled to 0–1,
        /// and subtracts it from 1. The result is "dark" when the colour is bright (luma above 0.5)
        /// and "light" otherwise. White gives 0 and returns "dark", black gives 1 and returns
        /// "light", and grey 128 gives 0.498 and returns "dark".
        /// </summary>
        internal static string ContrastColour(Color color)
        {
            double adjustedG = 1 - ((0.299 * color.R + 0.587 * color.G + 0.114 * color.B) / 255);
            if (adjustedG < 0.5) return "dark"; else return "light";
       }


        internal static string RandomHexString()
        {
            Random rnd = new Random();
            // Next(0x1000000) returns 0 to 0xFFFFFF, a full 24-bit RGB range, and X6 left-pads
            // with zeros, so 255 becomes "#0000FF". No alpha is included.
            string color = string.Format("#{0:X6}", rnd.Next(0x1000000));
            return color.ToString();
        }

        /// <summary>
        /// These ASCII bytes are the PBKDF2 salt used by all four AES helpers in this class.
        /// Changing them changes every derived key and IV, so data encrypted earlier can no longer
        /// be decrypted.
        /// </summary>
        internal static byte[] _salt = Encoding.ASCII.GetBytes("REPLACE_WITH_SALT");

        //Returns the index/position of the nth occurance of a character within a string.
       // ie GetNthCharIndex("/apples/fruit/12121/12", '/', 3) returns 13
       public static int GetNthCharIndex(string s, char t, int n)
        {
            // n counts from 1. Returns -1 when the string has fewer than n occurrences of t, and
            // also for n of 0 or less, since count is at least 1 each time it is compared.
            int count = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == t)
                {
                    count++;
                    if (count == n)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }
        // Converted from: http://stackoverflow.com/questions/288473/stripping-html-tags-with-java-class
        internal static string StripTagsCharArray(string source)
        {
            // Makes one pass and drops everything from a '<' up to and including the next '>'. For
            // example, "a<b>c" becomes "ac". A '>' outside a tag is also dropped, and a '<' with
            // no closing '>' drops the rest of the string. The buffer is as long as the input, and
            // output can only be shorter, so it cannot overflow.
            char[] array = new char[source.Length];
            int arrayIndex = 0;
            bool inside = false;
            for (int i = 0; i < source.Length; i++)
            {
                char let = source[i];
                if (let == '<') inside = true;
                else if (let == '>')
                {
                    inside = false;
                    continue;
                }
                if (!inside)
                {
                    array[arrayIndex] = let;
                    arrayIndex++;
                }
            }
            return new string(array, 0, arrayIndex);
        }

        /// <summary>
        /// Runs the replacements in order, so text produced by one can be matched by a later one:
        /// "&amp;amp;lt;" first becomes "&amp;lt;" and then "&lt;". Some entities map to plain
        /// ASCII (quotes become "'", &amp;mdash; becomes "-"), while &amp;hellip;, "%20" and "Â"
        /// are removed rather than translated.
        /// </summary>
        internal static string CleanText(string source)
        {
            source = source.Replace("&pound;", "£");
            // From this point on the text contains no backslashes at all, including any that were
            // part of escape-looking sequences.
            source = source.Replace("\\", string.Empty);
            source = source.Replace("&amp;", "&");
            source = source.Replace("&lt;", "<");
            source = source.Replace("&gt;", ">");
            source = source.Replace("&quot;", "\"");
            source = source.Replace("&apos;", "'");
            source = source.Replace("&#39;", "'");
            source = source.Replace("&nbsp;", " ");
            source = source.Replace("&lsquo;", "'");
            source = source.Replace("&rsquo;", "'");
            source = source.Replace("&mdash;", "-");
            source = source.Replace("&euro;", "€");
            source = source.Replace("&bull;", "•");
            source = source.Replace("&eacute;", "é");
            source = source.Replace("\\t", string.Empty);
            source = source.Replace("&hellip;", string.Empty);
            source = source.Replace("%20", string.Empty);
            source = source.Replace("Â", string.Empty);
            source = source.Replace("&pound;", "£");

            //Replace any remaining numeric character references
            MatchCollection matches = Regex.Matches(source, "&#[^;]*;");
            // The matches were taken before this loop changes anything, and each Replace changes
            // every copy of the matched text. For example, "&#8364;" is trimmed to "8364" and
            // becomes '€' wherever it occurs. Hexadecimal references such as "&#x20AC;" fail
            // int.TryParse and are left as they are.
            foreach (Match match in matches)
            {
                foreach (Capture capture in match.Captures)
                {
                    string strCode = capture.Value.TrimEnd(';').TrimStart('&', '#');
                    int charCode = 0;
                    if (int.TryParse(strCode, out charCode))
                    {
                        source = source.Replace(capture.Value, ((char)charCode).ToString());
                    }
                }
            }
            return source;
        }

        /// <summary>
        /// Opens a file from the application's packaged assets and returns its whole content as
        /// text, using StreamReader's default UTF-8 decoding. Nothing is caught, so a missing asset
        /// throws to the caller. GenerateWatermark relies on this to load its word lists.
        /// </summary>
        internal static string ReadTextAsset(Context context, string assetName)
        {
            string text = string.Empty;
            using (Stream stream = context.Assets.Open(assetName))
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    text = reader.ReadToEnd();
                }
            }
            return text;
        }

        /// <summary>
        /// Uses the TimeSpan's component fields, not its totals. Days, hours and minutes each
        /// appear only when above zero, with a plural "s" when above one. For 1 day, 2 hours, 0
        /// minutes and 5 seconds with showSeconds set, the result is "1 day, 2 hours 5 secs": the
        /// seconds part uses ", " only when minutes were shown. All zeros without seconds return an
        /// empty string, and seconds alone come out with a leading space, such as " 3 secs".
        /// </summary>
        internal static string GetVoucherTimeRemaining(TimeSpan tsDiff, bool showSeconds)
        {
            string strRemaining = string.Empty;
            int days = tsDiff.Days;
            int hours = tsDiff.Hours;
            int minutes = tsDiff.Minutes;
            int seconds = tsDiff.Seconds;

            if (days > 0)
            {
                strRemaining += days.ToString() + " day";
                if (days > 1) strRemaining += "s";
            }
            if (hours > 0)
            {
                if (days > 0) strRemaining += ", ";
                strRemaining += hours.ToString() + " hour";
                if (hours > 1) strRemaining += "s";
            }
            if (minutes > 0)
            {
                if (days > 0 || hours > 0) strRemaining += ", ";
                strRemaining += minutes.ToString() + " min";
                if (minutes > 1) strRemaining += "s";
            }
            if (showSeconds)
            {
                strRemaining += (minutes > 0) ? ", " : " ";
                strRemaining += seconds.ToString() + " sec";
                if (seconds > 1) strRemaining += "s";
            }
            return strRemaining;
        }

        internal static int? ToNullableInt32(string s)
        {
            int i;
            // Parses with int.TryParse's current-culture rules. Null, empty, non-numeric or
            // out-of-range text returns null rather than 0.
            if (int.TryParse(s, out i)) return i;
            return null;
        }

        internal static byte[] GetBytesFromString(string str)
        {
            // Copies the raw UTF-16 code units into bytes, two per character, in the machine's
            // byte order and with no encoding marker. "abc" becomes 6 bytes. GetStringFromBytes
            // reverses this exactly.
            byte[] bytes = new byte[str.Length * 2];
            System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }

        internal static string GetStringFromBytes(byte[] bytes)
        {
            // The char buffer holds bytes.Length / 2 characters, rounded down, but BlockCopy
            // copies all of bytes.Length. An odd-length array therefore makes BlockCopy throw,
            // since the buffer is one byte too small.
            char[] chars = new char[bytes.Length / 2];
            System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
            return new string(chars);
        }

        internal static bool IsNullOrEmpty(IEnumerable<INode> enumerable)
        {
            // Treats a null sequence the same as an empty one. Any() stops at the first element,
            // so the sequence is not enumerated in full.
            return enumerable == null || !enumerable.Any();
        }

        internal static string InstallerPackageName(Context context)
        {
            string installer = context.PackageManager.GetInstallerPackageName(context.PackageName);
            // Returns "sideloaded" when the package manager reports no installer, which is what
            // happens when the app was installed outside a store.
            return !string.IsNullOrEmpty(installer) ? installer : "sideloaded";
        }

        /// <summary>
        /// Derives both key and IV from the shared secret with PBKDF2 (Rfc2898DeriveBytes, default
        /// 1000 iterations, the class salt). RijndaelManaged defaults to a 256-bit key, 128-bit
        /// block, CBC mode and PKCS7 padding. The text is written as UTF-8 and the result returned
        /// as Base64. Because the IV comes from the secret rather than from random data, the same
        /// text and secret give the same output each time. Null or empty arguments throw
        /// ArgumentNullException.
        /// </summary>
        internal static string EncryptStringAES(string plainText, string sharedSecret)
        {
            if (string.IsNullOrEmpty(plainText)) throw new ArgumentNullException("plainText");
            if (string.IsNullOrEmpty(sharedSecret)) throw new ArgumentNullException("sharedSecret");

            string outStr = null;
            RijndaelManaged aesAlg = null;
            try
            {
                Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(sharedSecret, _salt);
                aesAlg = new RijndaelManaged();
                // The first 32 derived bytes become the key and the next 16 the IV. All four AES
                // helpers take them in this same order; swapping the two calls on one side would
                // make encryption and decryption disagree.
                aesAlg.Key = key.GetBytes(aesAlg.KeySize / 8);
                aesAlg.IV = key.GetBytes(aesAlg.BlockSize / 8);
                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            swEncrypt.Write(plainText);
                        }
                    }
                    // ToArray is called only after the CryptoStream has been disposed, because
                    // disposing it writes the final padded block. Reading the MemoryStream inside
                    // the inner using would return truncated ciphertext.
                    outStr = Convert.ToBase64String(msEncrypt.ToArray());
                }
            }
            finally
            {
                // Clear releases the key material held by the algorithm object, even when
                // encryption throws.
                if (aesAlg != null) aesAlg.Clear();
            }
            return outStr;
        }

        /// <summary>
        /// Reverses EncryptStringAES using the same derivation. Nothing is caught: input that is
        /// not Base64 throws FormatException, and a wrong secret usually throws
        /// CryptographicException when the padding is checked.
        /// </summary>
        internal static string DecryptStringAES(string cipherText, string sharedSecret)
        {
            if (string.IsNullOrEmpty(cipherText)) throw new ArgumentNullException("cipherText");
            if (string.IsNullOrEmpty(sharedSecret)) throw new ArgumentNullException("sharedSecret");

            RijndaelManaged aesAlg = null;
            string plaintext = null;
            try
            {
                Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(sharedSecret, _salt);
                aesAlg = new RijndaelManaged();
                aesAlg.Key = key.GetBytes(aesAlg.KeySize / 8);
                aesAlg.IV = key.GetBytes(aesAlg.BlockSize / 8);
                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);
                byte[] bytes = Convert.FromBase64String(cipherText);
                using (MemoryStream msDecrypt = new MemoryStream(bytes))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }
            finally
            {
                if (aesAlg != null) aesAlg.Clear();
            }
            return plaintext;
        }

        /// <summary>
        /// Same key and IV derivation as EncryptStringAES, but works on raw bytes and returns raw
        /// ciphertext with no Base64 step. Only null input is rejected; an empty array encrypts to
        /// one 16-byte block of padding.
        /// </summary>
        internal static byte[] EncryptAES(byte[] dataIn, string sharedSecret)
        {
            if (dataIn == null) throw new ArgumentNullException("dataIn");
            if (string.IsNullOrEmpty(sharedSecret)) throw new ArgumentNullException("sharedSecret");

            byte[] dataOut = null;
            RijndaelManaged aesAlg = null;
            try
            {
                Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(sharedSecret, _salt);
                aesAlg = new RijndaelManaged();
                aesAlg.Key = key.GetBytes(aesAlg.KeySize / 8);
                aesAlg.IV = key.GetBytes(aesAlg.BlockSize / 8);
                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        csEncrypt.Write(dataIn, 0, dataIn.Length);
                    }
                    dataOut = msEncrypt.ToArray();
                }
            }
            finally
            {
                if (aesAlg != null) aesAlg.Clear();
            }
            return dataOut;
        }

        /// <summary>
        /// Decrypts bytes produced by EncryptAES with the same secret. The plaintext is read one
        /// byte at a time until ReadByte returns -1, so padding is removed by the CryptoStream
        /// before the data is collected.
        /// </summary>
        internal static byte[] DecryptAES(byte[] dataIn, string sharedSecret)
        {
            if (dataIn == null) throw new ArgumentNullException("dataIn");
            if (string.IsNullOrEmpty(sharedSecret)) throw new ArgumentNullException("sharedSecret");

            RijndaelManaged aesAlg = null;
            byte[] dataOut = null;
            try
            {
                Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(sharedSecret, _salt);
                aesAlg = new RijndaelManaged();
                aesAlg.Key = key.GetBytes(aesAlg.KeySize / 8);
                aesAlg.IV = key.GetBytes(aesAlg.BlockSize / 8);
                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);
                using (MemoryStream msDecrypt = new MemoryStream(dataIn))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        List<byte> output = new List<byte>();
                        int nextByte;
                        while ((nextByte = csDecrypt.ReadByte()) != -1)
                        {
                            output.Add((byte)nextByte);
                        }
                        dataOut = output.ToArray();
                    }
                }
            }
            finally
            {
                if (aesAlg != null) aesAlg.Clear();
            }
            return dataOut;
        }

        //Assumes Jpg format for bitmap
        internal static string EncodeBitmapToBase64Jpg(Bitmap croppedImage, int jpgQuality)
        {
            // quality is passed straight to Bitmap.Compress, which expects 0–100.
            // Base64Flags.Default inserts line breaks into long output. Any failure returns null
            // instead of throwing.
            try
            {
                MemoryStream byteArrayOutputStream = new MemoryStream();
                croppedImage.Compress(Bitmap.CompressFormat.Jpeg, jpgQuality, byteArrayOutputStream);
                byte[] byteArray = byteArrayOutputStream.ToArray();
                string onlyEncoded = Android.Util.Base64.EncodeToString(byteArray, Base64Flags.Default);
                return onlyEncoded;
            }
            catch (Exception ex)
            {

            }

            return null;
        }

        internal static Bitmap DecodeBase64JpgToBitmap(string encodedImage)
        {
            try
            {
                // BitmapFactory decodes any image format it supports, not only JPEG. Malformed
                // Base64 throws and returns null through the catch, and bytes that are not a
                // decodable image also come back as null from DecodeByteArray.
                byte[] decodedString = Android.Util.Base64.Decode(encodedImage, Base64Flags.Default);
                Bitmap decodedByte = BitmapFactory.DecodeByteArray(decodedString, 0, decodedString.Length);
                 return decodedByte;
            }

            catch (Exception ex)
            {
            }
            return null;
        }

        /// <summary>
        /// Scales the image to the target width, keeps its aspect ratio, and centres it vertically
        /// on a new transparent bitmap. A 200x100 image into 100x100 gets scale 0.5, a drawn height
        /// of 50 and yTranslation (100 - 50) / 2 = 25, leaving transparent bands above and below. A
        /// taller image gives a negative yTranslation, cropping equal amounts from top and bottom.
        /// Failures return null.
        /// </summary>
        internal static Bitmap ResizeBitmapWithAspect(Bitmap originalBitmap, float width, float height)
        {
            try
            {
                Bitmap background = Bitmap.CreateBitmap((int)width, (int)height, Bitmap.Config.Argb8888);
                float originalWidth = originalBitmap.Width;
                float originalHeight = originalBitmap.Height;
                Canvas canvas = new Canvas(background);
                float scale = width / originalWidth;
                float xTranslation = 0.0f;
                float yTranslation = (height - originalHeight * scale) / 2.0f;
                Matrix transformation = new Matrix();
                transformation.PostTranslate(xTranslation, yTranslation);
                // PreScale on a matrix that already translates means points are scaled first and
                // then translated, so the translation is in target pixels rather than scaled
                // units.
                transformation.PreScale(scale, scale);
                Paint paint = new Paint();
                paint.FilterBitmap = true;
                canvas.DrawBitmap(originalBitmap, transformation, paint);
                return background;
            }
            catch (Exception)
            {
            }
            return null;
        }

        internal static Bitmap CreatePaddedBitmap(Bitmap sourceBitmap, int padX, int padY)
        {
            try
            {
                // padX and padY are the total extra width and height. The source is drawn at half
                // of each on a white background, so an odd pad puts the extra pixel on the right
                // or bottom. For example, 100x50 with padX 10 and padY 5 gives 110x55, drawn at
                // (5, 2), with 3 rows below.
                Bitmap paddedBitmap = Bitmap.CreateBitmap(sourceBitmap.Width + padX, sourceBitmap.Height + padY, Bitmap.Config.Argb8888);
                Canvas canvas = new Canvas(paddedBitmap);
                canvas.DrawARGB(255, 255, 255, 255);
                canvas.DrawBitmap(sourceBitmap, padX / 2, padY / 2, null);
                return paddedBitmap;
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// GenerateWatermark indexes arrayColors with 0–7 and arrayPairs with 0–3, so both arrays
        /// must keep at least these lengths and this order for existing watermarks to stay stable.
        /// </summary>
        internal static string[] arrayColors = { "FF0000", "008000", "0000FF", "FFFF00", "FFA500", "800080", "A52A2A", "808080" };
        internal static string[] arrayPairs = { "redgray", "yellowpurple", "orangegreen", "brownblue" };
        internal static string arb_string = "00000000-0000-0000-0000-000000000000";
        internal class Security
        {
            /// <summary>
            /// Produces "&lt;40 uppercase hex digits&gt;|&lt;strID&gt;": the SHA-1 of strID
            /// followed directly by strAuthToken, then a pipe and strID in clear text.
            /// </summary>
            internal static string GenerateAuthHeader(string strID, string strAuthToken)
            {
                //This function returns the authorization string to be included in request headers

                string toHash = strID + strAuthToken;
                toHash = GenerateSHA1(toHash);
                toHash = toHash + "|" + strID;
                return toHash;
            }
            internal static string GenerateSHA1(string value)
            {
                // Encoding.ASCII turns every non-ASCII character into '?' before hashing, so two
                // inputs that differ only in such characters hash the same. The result is 40
                // uppercase hex digits.
                byte[] bytes = System.Text.Encoding.ASCII.GetBytes(value);
                string result = string.Empty;
                using (System.Security.Cryptography.SHA1Managed sha1 = new SHA1Managed())
                {
                    var hash = sha1.ComputeHash(bytes);
                    result = string.Concat(
                      hash.Select(x => x.ToString("X2")));
                }
                return result;
            }

            internal static string GenerateMD5(string value)
            {
                // Uses Encoding.Default, unlike GetMd5Hash, which uses UTF-8; the two can differ
                // for non-ASCII input. The manual zero padding gives the same 32 lowercase hex
                // digits as the "x2" format. GenerateWatermark depends on this exact output, so
                // changing the encoding or case would change every watermark.
                byte[] bytes = System.Text.Encoding.Default.GetBytes(value);

                try
                {
                    MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                    byte[] hash = md5.ComputeHash(bytes);

                    string _hash = "";

                    foreach (byte b in hash)
                    {
                        if (b < 16)
                            _hash += "0" + b.ToString("x");
                        else
                            _hash += b.ToString("x");
                    }

                    return _hash;

                }
                catch
                {
                    // Rethrows the same exception unchanged, so this catch has no effect on
                    // behaviour.
                    throw;
                }
            }


            internal static string GetMd5Hash(string input)
            {

                // Returns the MD5 of the UTF-8 bytes as 32 lowercase hex digits.
                MD5 md5Hash = MD5.Create();

                // Convert the input string to a byte array and compute the hash.
                byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

                // Create a new Stringbuilder to collect the bytes
                // and create a string.
                StringBuilder sBuilder = new StringBuilder();

                // Loop through each byte of the hashed data 
                // and format each one as a hexadecimal string.
                for (int i = 0; i < data.Length; i++)
                {
                    sBuilder.Append(data[i].ToString("x2"));
                }

                // Return the hexadecimal string.
                return sBuilder.ToString();
            }

            /// <summary>
            /// This prefix is joined with dataIV to derive the AES key in AesEncrypt. Changing it
            /// changes every value that method produces.
            /// </summary>
            internal static readonly string Salt = "REPLACE_WITH_AES_SALT";

            public static byte[] AesEncrypt(CoreApplication app, string data, string dataIV)
            {
               byte[] sha256_AesCipherKey = null;
               byte[] sha256_AesCipherIV = null;
                    
               // The key is SHA-256(Salt + dataIV), 32 bytes for AES-256. The IV is the first 16
               // bytes of SHA-256(dataIV), so the key and IV are fully determined by dataIV.
               sha256_AesCipherKey = GenerateSHA256Data(Salt + dataIV, System.Text.Encoding.UTF8);
               sha256_AesCipherIV = GenerateSHA256Data(dataIV , System.Text.Encoding.UTF8).Take(16).ToArray();

               // Encrypts the 20-byte SHA-1 digest of data rather than data itself. The output is
               // always 32 bytes, since PKCS7 pads 20 bytes to two 16-byte blocks, and decrypting
               // it gives back the digest, not the original string.
               byte[] dataToEn = GenerateSHA1Data(data);
               return AesEncrypt(dataToEn, sha256_AesCipherKey, sha256_AesCipherIV);
            }

            //returns sha256 hash of value, using the given encoding
            internal static byte[] GenerateSHA256Data(string value, Encoding encoding)
            {
                byte[] bytes = encoding.GetBytes(value);
                using (System.Security.Cryptography.SHA256Managed sha1 = new SHA256Managed())
                {
                    return sha1.ComputeHash(bytes);
                }
            }

            internal static byte[] GenerateSHA1Data(string Input)
            {
                HashAlgorithm algorithm = new SHA1Managed();
                byte[] inputBytes = Encoding.UTF8.GetBytes(Input);
                return algorithm.ComputeHash(inputBytes);
            }

            /// <summary>
            /// Encrypts with the CBC/PKCS7 settings from GetCryptoAlgorithm. keyBytes must be a
            /// valid AES key length and ivBytes 16 bytes, or CreateEncryptor throws. The
            /// MemoryStream is read only after the CryptoStream's using has ended, so the final
            /// padded block is included.
            /// </summary>
            internal static byte[] AesEncrypt(byte[] inputBytes, byte[] keyBytes, byte[] ivBytes)
            {
                byte[] encrypted = null;
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(msEncrypt, GetCryptoAlgorithm().CreateEncryptor(keyBytes, ivBytes), CryptoStreamMode.Write))
                        cryptoStream.Write(inputBytes, 0, inputBytes.Length);

                    encrypted = msEncrypt.ToArray();
                }
                return encrypted;
            }
            internal static AesManaged GetCryptoAlgorithm()
            {
                // A new algorithm object is built on each call with CBC mode, PKCS7 padding, a
                // 256-bit key size and a 128-bit block, matching the key and IV lengths AesEncrypt
                // derives.
                AesManaged algorithm = new AesManaged();
                algorithm.Padding = PaddingMode.PKCS7;
                algorithm.Mode = CipherMode.CBC;
                algorithm.KeySize = 256;
                algorithm.BlockSize = 128;

                return algorithm;
            }

            internal static class Crypto
            {
                /// <summary>
                /// Reads a PEM private key with the BouncyCastle PemReader, converts it to .NET
                /// RSAParameters, and signs the SHA-1 hash of dataIn. The SHA1 algorithm OID is
                /// passed to SignHash, which gives a PKCS#1 v1.5 signature. A PEM that decodes to
                /// anything other than an AsymmetricCipherKeyPair with CRT private parameters makes
                /// a cast throw InvalidCastException.
                /// </summary>
                internal static byte[] SignWithRSAAndSHA1(byte[] dataIn, string privateRSAKey_PEM)
                {
                    AsymmetricCipherKeyPair keyPair;
                    using (var reader = new StringReader(privateRSAKey_PEM))
                    {
                        var pemReader = new PemReader(reader);
                        keyPair = (AsymmetricCipherKeyPair)pemReader.ReadObject();
                    }
                    var rsaKey = new RSACryptoServiceProvider();
                    var privateKeyParam = (Org.BouncyCastle.Crypto.Parameters.RsaPrivateCrtKeyParameters)keyPair.Private;
                    var rsaParameters = DotNetUtilities.ToRSAParameters(privateKeyParam);
                    rsaKey.ImportParameters(rsaParameters);

                    var sha1 = new SHA1CryptoServiceProvider();
                    var hashResultData = sha1.ComputeHash(dataIn);
                    var signature = rsaKey.SignHash(hashResultData, CryptoConfig.MapNameToOID("SHA1"));
                    return signature;
                }

                /// <summary>
                /// Counterpart of SignWithRSAAndSHA1: the PEM must decode to a BouncyCastle
                /// RsaKeyParameters public key. The method hashes dataIn with SHA-1 and returns
                /// false, rather than throwing, when dataSig does not match.
                /// </summary>
                internal static bool VerifySignatureWithRSAAndSHA1(byte[] dataIn, byte[] dataSig, string publicRSAKey_PEM)
                {
                    Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters pemPublicKey;
                    using (var reader = new StringReader(publicRSAKey_PEM))
                    {
                        var pemReader = new PemReader(reader);
                        pemPublicKey = (Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters)pemReader.ReadObject();
                    }
                    var rsaKey = new RSACryptoServiceProvider();
                    var rsaParameters = DotNetUtilities.ToRSAParameters(pemPublicKey);
                    rsaKey.ImportParameters(rsaParameters);

                    var sha1 = new SHA1CryptoServiceProvider();
                    var hashResultData = sha1.ComputeHash(dataIn);
                    var signatureOK = rsaKey.VerifyHash(hashResultData, CryptoConfig.MapNameToOID("SHA1"), dataSig);
                    return signatureOK;
                }
            }
        }

        public static void UpdateRuntimeAuthToken(CoreApplication app, string strAuth)
        {
            try
            {
                // The in-memory header is set before the repository write, so if persisting fails
                // the app keeps the new value for this session and the catch hides the error.
                app.RuntimeAuthHeader = strAuth;

                SQLiteAccess.AppStateRepository r = new SQLiteAccess.AppStateRepository(app);
                // An empty token is stored as the text "no auth token", while RuntimeAuthHeader in
                // memory holds the empty string.
                string strAuth_ = (strAuth == string.Empty) ? "no auth token" : strAuth;
                r.UpdateAuthToken(strAuth_);
            }
            catch { }
        }

        internal static Tuple<string, string> GenerateWatermark(ABS_Browser_Activity _activity, DateTime dt, int UpdateResolutionHours, string Seed, FlashType flashType)
        {
            string strWatermark = string.Empty;
            string strWatermarkColorPair = string.Empty;

            

            // Returns (watermark text, colour or pair name); flash types not handled below return
            // two empty strings. For the hash-based types, the period number is the number of
            // whole UpdateResolutionHours blocks since 1970, and MD5("period|resolution|Seed")
            // picks the colour and the word, so every moment within the same period gives the same
            // result. UpdateResolutionHours must be above zero.
            if (flashType == FlashType.Basic || flashType == FlashType.TwoTone || flashType == FlashType.TwoTone_Gen2)
            {
                //Obtain the time in hours since epoch
                TimeSpan tsDiff = dt.Subtract(new DateTime(1970, 1, 1));
                // dt is used as given; a local rather than UTC time shifts the period boundaries
                // by the UTC offset. For example, 1970-01-02 05:00 is 29 hours after the epoch,
                // and with a 6-hour resolution that gives period 4 and the string "4|6|" followed
                // by Seed.
                int TimeDiffHours = (int)Math.Floor(tsDiff.TotalHours);

                //Divide by update resolution and obtain whole number only.
                int UpdateID = (int)Math.Floor((float)TimeDiffHours / (float)UpdateResolutionHours);

                //Create string to MD5
                string toHash = "{0}|{1}|{2}";
                // The resolution is part of the hashed string as well as the divisor, so the same
                // period number under a different resolution gives an unrelated result.
                toHash = string.Format(toHash, UpdateID, UpdateResolutionHours, Seed);
                string toHashHash = Core.Utilities.Security.GenerateMD5(toHash);
                string colourPos = toHashHash.Substring(0, 1);
                // The first hex digit of the hash (0–15) is folded to 0–7 by subtracting 8; for
                // example 'c' = 12 becomes 4. Two-tone types fold again to 0–3, so 4 becomes 0 and
                // selects arrayPairs[0].
                int _colourPos = Int32.Parse(colourPos, System.Globalization.NumberStyles.HexNumber);
                if (_colourPos > 7)
                    _colourPos -= 8;
                strWatermarkColorPair = arrayColors[_colourPos];
                if (flashType == FlashType.TwoTone || flashType == FlashType.TwoTone_Gen2)
                {
                    if (_colourPos > 3)
                        _colourPos -= 4;
                    strWatermarkColorPair = arrayPairs[_colourPos];
                }

                //Generate Ticket watermark
                string numPos = toHashHash.Substring(1, 2);

                //Fancy way to convert Hex to Base10
                int _numPos = Int32.Parse(numPos, System.Globalization.NumberStyles.HexNumber);


                //Grab the file from the assets, read into an array with the delimitor of \n
                string strResourceName = "ticketwords.txt";
                // Hex digits 2 and 3 of the hash give a line number from 0 to 255, so each word
                // list asset must have at least 256 lines split on '\n', or the index throws. The
                // Gen2 type reads its own list.
                if (flashType == FlashType.TwoTone_Gen2)
                    strResourceName = "ticketwords_gen2.txt";
                string text = Core.Utilities.ReadTextAsset(_activity, strResourceName);
                strWatermark = text.ToString().Split('\n')[_numPos].ToUpper();

            }

            else if (flashType == FlashType.MidelixNumeric  || flashType == FlashType.TwoTone_Numeric)
            {
                // The numeric types do not use the MD5 path. The count of days since 1990-01-01,
                // plus one, is squared, divided by Seed as an integer, and rounded to four
                // decimals. The watermark is the text after the decimal point. Example: 1990-01-10
                // gives 9 + 1 = 10, squared 100; with Seed 7 that is 14.2857, watermark "2857".
                int jLockSum = 0;
                if (!int.TryParse(Seed, out jLockSum))
                {
                    strWatermark = string.Empty;
                }

                DateTime dtBase = new DateTime(1990, 1, 1);
                TimeSpan span = dt.Subtract(dtBase);
                int days = span.Days + 1;
                days *= days;

                double result = days / (double)jLockSum;

                result = Math.Round(result, 4);

                string fp = result.ToString("G", CultureInfo.InvariantCulture);

                // When the quotient has no fractional part, IndexOf returns -1 and the whole
                // number is kept: 100 / 4 gives "25". Trailing zeros are not kept, so 14.25 gives
                // "25" rather than four digits.
                strWatermark = fp.Substring(fp.IndexOf('.') + 1); //this is the number after the decimal point.

                if (flashType == FlashType.TwoTone_Numeric)
                {
                    // The integer part of the quotient modulo 4 picks the pair: 14.2857 gives 14 %
                    // 4 = 2, so arrayPairs[2].
                    int colourPos = (int)Math.Abs(result) % 4;
                    strWatermarkColorPair = arrayPairs[colourPos];
                }
            }

                return new Tuple<string, string>(strWatermark, strWatermarkColorPair);
        }

        /// <summary>
        /// Runs the voucher's Ticket.DayTimeMask script in the shared engine. Callers treat a null
        /// or whitespace result as "may be used now", and any other text as a message explaining
        /// why not. A missing tag, a blank tag or a script that throws all return null, which
        /// callers read as a pass.
        /// </summary>
        internal static string GenerateDateTimeMaskString(CoreApplication app, Node.Voucher _voucherNode)
        {
            string DateTime = null; ;

            if ((_voucherNode != null) && (_voucherNode.HasTag("Ticket.DayTimeMask")) && (!string.IsNullOrWhiteSpace(_voucherNode.Tags["Ticket.DayTimeMask"])))
            {
                string jsDate = _voucherNode.Tags["Ticket.DayTimeMask"];

                // Generate a date based on day and time mask

                try
                {
                    DateTime = app.jsEngine.Execute(jsDate)
                        .GetCompletionValue().ToString();
                }
                catch (Exception ex)
                {
                    return null;
                }


            }
            return DateTime;
        }

        /// <summary>
        /// Returns (title, message, round-down time, allowed). The checks run in order: date/time
        /// mask, similar active ticket, carnet order. Each failure sets result to false and
        /// overwrites the title and message, so the last failing check decides what is shown. Only
        /// when everything passes is the confirmation text built, with the expiry predicted as if
        /// activation happened now.
        /// </summary>
        internal static Tuple<string, string, string, bool> ActivateVoucherCheck(ABS_Browser_Activity _activity, Node.Voucher _voucherNode)
        {
            CoreApplication app = (CoreApplication)_activity.Application;

            string title = string.Empty, msg = string.Empty, RoundDownToExpiryTime = string.Empty;
            bool result = true;

            //Check day/time for ticket generation, must work only from current date.
            string strDateTimeMask = Utilities.GenerateDateTimeMaskString(app, _voucherNode);
            if (!string.IsNullOrWhiteSpace(strDateTimeMask))
            {
                title = app.Localisation.GetStringWithKey("TicketNotAvailable");
                msg = strDateTimeMask;

                result = false;
            }

            bool similarTicket = false;

            // A ticket counts as similar when its Expiry is set and still in the future and its
            // ComparisonHash equals this voucher's. A ticket without an expiry or without a hash
            // is never a match.
            var ticketNodes = ((CoreApplication)_activity.Application).NodeStore.Tickets();
            if (ticketNodes != null)
            {
                foreach (Node node in ticketNodes)
                {
                    string strExpiry = string.Empty;
                    if (node["Expiry"] != null && node["Expiry"] != string.Empty)
                    {
                        strExpiry = node["Expiry"];
                    }
                    if (!string.IsNullOrWhiteSpace(strExpiry))
                    {
                        DateTime dtExpiry = strExpiry.ToUTCDateTime().ToUniversalTime();
                        if (dtExpiry > DateTime.UtcNow) //Is Active
                        {
                            if (node["ComparisonHash"] != null && node["ComparisonHash"] != string.Empty)
                            {
                                string hash = node["ComparisonHash"];

                                if (hash == _voucherNode.ComparisonHash) //these must match.
                                {
                                    similarTicket = true;
                                }
                            }
                        }
                    }
                }
            }

            // A similar ticket only blocks activation when the app setting
            // VoucherDisableSimilarActivations is on. Otherwise it just adds a notice to the
            // confirmation message below.
            if (similarTicket && app.VoucherDisableSimilarActivations)
            {
                title = app.Localisation.GetStringWithKey("Sorry");
                msg = app.Localisation.GetStringWithKey("YouAlreadyHaveSimilarActiveTickets") + " " + app.Localisation.GetStringWithKey("PleaseWaitActiveItemToExpire");
                result = false;
            }

            //Check carnet enforce order implementation

            try
            {
                // The order rule applies only when the tag holds exactly "1". Any exception here,
                // such as a bad Ticket.Instance number, is swallowed and leaves result as it was,
                // so the ticket is not blocked by the error.
                if (_voucherNode.HasTag("Ticket.Instance.EnforceActivationOrder") && _voucherNode.Tags["Ticket.Instance.EnforceActivationOrder"] == "1")
                {
                    Node.Voucher carnetInstancePrior = PreviousCarnetItemAvailable(_activity, _voucherNode);
                    if (carnetInstancePrior != null)
                    {
                        //Error as must activate previous carnet instance.
                        title = app.Localisation.GetStringWithKey("Sorry");
                        msg = app.Localisation.GetStringWithKey("YouMustActivateTheFollowingTicket") + "\n\n" + carnetInstancePrior.Name;
                        result = false;
                    }
                }
            }
            catch { } //Never Crash from this code

            

            //Build main warning message if all is valid
            if (result)
            {
                string similarNotice = (similarTicket) ? app.Localisation.GetStringWithKey("YouAlreadyHaveSimilarActiveTickets") + " " : "";

                //Construct the message to display to the user before activation.
                bool boolRoundDownToPreviousDay = false;
                if (_voucherNode.Tags != null)
                {
                    if (_voucherNode.Tags.ContainsKey("Ticket.RoundExpiryDownToTime")) RoundDownToExpiryTime = _voucherNode.Tags["Ticket.RoundExpiryDownToTime"];
                    if (_voucherNode.Tags.ContainsKey("Ticket.RoundDownToPreviousDay")) boolRoundDownToPreviousDay = true;
                }
                // No activation time or timeout is passed, so the preview counts from now and
                // skips the VoucherTimeoutCapsExpiry cap that CalculateExpiryDateTimeUTC applies
                // only when a timeout is given.
                DateTime dtExpiresUTC = CalculateExpiryDateTimeUTC(app, _voucherNode.Lifetime, RoundDownToExpiryTime, _voucherNode.LifetimeUnits, boolRoundDownToPreviousDay);
                DateTime dtLocalTime = TimeZoneInfo.ConvertTimeFromUtc(dtExpiresUTC, TimeZoneInfo.Local);
                string strDayType = DateTime.UtcNow.FriendlyRelativeDate(dtExpiresUTC, app);
                string strTime = string.Empty;
                if (app.LanguageSupport)
                {
                    try
                    {

                        // Builds a culture such as "en-GB" from the current language and locale,
                        // and sets it on the current thread, where it stays after this method
                        // returns. An unknown culture throws and the invariant culture is used
                        // instead. "HH:mm tt" shows a 24-hour clock followed by the AM/PM
                        // designator.
                        CultureInfo localCulture = new CultureInfo(app.Localisation.CurrentLanguage + "-" + app.Localisation.CurrentLocale, false);
                        Thread.CurrentThread.CurrentCulture = localCulture;
                        strTime = dtLocalTime.ToString("HH:mm tt", CultureInfo.CurrentCulture); 
                    }
                    catch
                    {
                        CultureInfo localCulture = CultureInfo.InvariantCulture;
                        Thread.CurrentThread.CurrentCulture = localCulture;
                        strTime = dtLocalTime.ToString("HH:mm tt"); 
                    }
                }
                else
                {
                    strTime = dtLocalTime.ToString("HH:mm tt");
                }
                
                // The message reads as the localised "if you activate this", then the relative day
                // from FriendlyRelativeDate, then "at" and the local time.
                strDayType = app.Localisation.GetStringWithKey("IfYouActivateThis") + " " + strDayType + " " + app.Localisation.GetStringWithKey("At")
                    + " " + strTime;

                title = app.Localisation.GetStringWithKey("AreYouSure");
                msg = similarNotice + strDayType;
            }
            return new Tuple<string, string, string, bool>(title, msg, RoundDownToExpiryTime, result);
        }

        internal static Node.Voucher PreviousCarnetItemAvailable(ABS_Browser_Activity _activity, Node.Voucher _voucherNode)
        {
            // Returns the lowest carnet instance numbered ticket node that has Expiry blank, but is numbered lower than the current node.

            if (_voucherNode.HasTag("Ticket.Instance") && _voucherNode.HasTag("Ticket.InstanceParent"))
            {
                // Instance "1" is the first of the carnet, so nothing can precede it. Example:
                // with instance 1 activated and instances 2 and 3 unactivated, checking 3 returns
                // instance 2; checking 2 returns null, because the first unactivated instance
                // other than itself, 3, has a higher number.
                if (_voucherNode.GetTag("Ticket.Instance") == "1") return null; //Must be first instance.

                int intThisNumber = Int32.Parse(_voucherNode.Tags["Ticket.Instance"]);
                // Siblings are tickets whose Ticket.InstanceParent equals this voucher's. Each
                // must have a numeric Ticket.Instance tag, or the ordering below throws.
                List<INode> allSameCarnetInstances = _activity.NodeStore.Tickets().Where(n => n.Tags.ContainsKey("Ticket.InstanceParent") && n.Tags["Ticket.InstanceParent"] == _voucherNode.GetTag("Ticket.InstanceParent")).ToList();
                INode parentNode = _activity.NodeStore.NodeWithID(_voucherNode.Tags["Ticket.InstanceParent"]);
                // The parent is found by ID, not by an InstanceParent tag, and is added so it
                // takes part in the ordering. It therefore also needs a numeric Ticket.Instance
                // tag.
                allSameCarnetInstances.Add(parentNode); //to avoid searching over and over again too.
                Utilities.ConsoleLog(allSameCarnetInstances.Count().ToString());
                List<INode> orderedListOfCarnetInstances= allSameCarnetInstances.OrderBy(n => Int32.Parse(n.Tags["Ticket.Instance"])).ToList();
                foreach (Node.Voucher node in orderedListOfCarnetInstances)
                {
                    // An Expiry of DateTime.MinValue marks an unactivated ticket. Only the
                    // lowest-numbered unactivated ticket is checked; the loop returns on it
                    // whether it is lower or higher than this one.
                    if (node.ID != _voucherNode.ID && node.Expiry == DateTime.MinValue)
                    {
                        //potential result
                        int intCheckNumber = Int32.Parse(node.Tags["Ticket.Instance"]);
                        if (intCheckNumber < intThisNumber) return node;
                        return null; //Ticket found but no need to activate this one too.
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// async void, so callers cannot await this method or observe errors thrown after the first
        /// await. It sets the expiry (or now, when forceExpire is set), saves the node store,
        /// queues the server request in app.ActivatedTickets, persists that queue, and sends it.
        /// The caller's dictionary is modified: the three keys added below make Add throw if any is
        /// already present.
        /// </summary>
        internal static async void ActivateClientTicket(Activity activity, Node.Voucher voucherNode, Dictionary<string, string> ActivatedTicketParams, bool forceExpire = false)
        {

            CoreApplication app = (CoreApplication)activity.Application;


            //Post ticket ID and expiry date to core for server updating.

            string strTicketRoundDownToExpiryTime = string.Empty;
            bool roundDownToPreviousDay = false;
            if (voucherNode.Tags != null)
            {
                if (voucherNode.Tags.ContainsKey("Ticket.RoundExpiryDownToTime")) strTicketRoundDownToExpiryTime = voucherNode.Tags["Ticket.RoundExpiryDownToTime"];
                if (voucherNode.Tags.ContainsKey("Ticket.RoundDownToPreviousDay")) roundDownToPreviousDay = true;
            }

            DateTime dtExpiresUTC;
            if (!forceExpire)
            {
                dtExpiresUTC = Core.Utilities.CalculateExpiryDateTimeUTC(app, voucherNode.Lifetime, strTicketRoundDownToExpiryTime, voucherNode.LifetimeUnits, roundDownToPreviousDay);
            }
            else
            {
                dtExpiresUTC = DateTime.UtcNow; //Force instant expiration.
            }

            // The "u" format appends 'Z' without converting the value, so it is only correct
            // because dtExpiresUTC is already UTC. Example: "2000-01-01 12:00:00Z" in form,
            // year-month-day then 24-hour time.
            string strExpiresUTC = dtExpiresUTC.ToString("u");
            voucherNode["Expiry"] = strExpiresUTC;
            voucherNode["Activated"] = DateTime.UtcNow.ToString("u");
            ((CoreApplication)activity.Application).NodeStore.Update(voucherNode);
            // The node's new Expiry and Activated values are written to the cache before the
            // server is told, so the activation survives a restart even if the request never
            // completes.
            await app.NodeStore.SaveToCache();

            ActivatedTicketParams.Add("ticketid", voucherNode.ID);
            ActivatedTicketParams.Add("todt", strExpiresUTC);
            ActivatedTicketParams.Add("activateddt", DateTime.UtcNow.ToString("u"));
            // The request stays in app.ActivatedTickets and in persisted settings until the server
            // replies "OK". Persisting before sending means a pending activation is kept if the
            // app stops mid-request.
            app.ActivatedTickets[voucherNode.ID] = ActivatedTicketParams;
            Settings.SerializeActivatedTickets(activity, app.ActivatedTickets);



            NodeFactory.ActivateServerTicket(activity, ActivatedTicketParams, (nodes) =>
            {

                INode node = nodes.FirstOrDefault();
                // Only a first returned node named "OK" clears the entry. The queue is
                // re-serialised after every reply, so the stored copy matches memory either way.
                if (node.Name == "OK")
                {
                    app.ActivatedTickets.Remove(voucherNode.ID);
                }
                Settings.SerializeActivatedTickets(activity, app.ActivatedTickets);


            });

            //if a ticket is activated, we must cascade changes to timeouts on other ticket instances...
            if (voucherNode.Tags.ContainsKey("Ticket.Instance") && voucherNode.Tags["Ticket.Instance"] == "1")
            {
                // Runs after the server request is issued, without waiting for its reply, and only
                // when this ticket is carnet instance "1".
                CascadeTimeoutsFromParentActivation(app, voucherNode);
            }

        }


        /// <summary>
        /// async void. Candidates are tickets that carry Ticket.Instance,
        /// Ticket.Instance.TimeoutAfterParent and Ticket.InstanceParent; of these, only non-first
        /// instances whose parent is voucherNode are changed. Each gets a Ticket.Timeout tag equal
        /// to the parent's earliest activation time plus N days, optionally rounded down, and the
        /// timeout is queued in app.TicketTimeouts and sent to the server, being removed on "OK".
        /// </summary>
        internal static async void CascadeTimeoutsFromParentActivation(CoreApplication app, Node.Voucher voucherNode)
        {
           // This function uses tags on the ticket instances (or parent ticket) to cascade timeouts on other instances of the ticket.

            List<Node.Voucher> listVouchersToTimeout = app.NodeStore.Tickets().Select(n => n as Node.Voucher).Where(v => v.Tags.ContainsKey("Ticket.Instance") && v.Tags.ContainsKey("Ticket.Instance.TimeoutAfterParent") && v.Tags.ContainsKey("Ticket.InstanceParent")).ToList();
            if (listVouchersToTimeout.Count > 0)
            {
                listVouchersToTimeout.ForEach(voucher =>
                {
                    if (voucher.Tags["Ticket.Instance"] != "1" &&  voucher.Tags["Ticket.InstanceParent"] == voucherNode.ID)
                    {

                        int intAfterDays = 0;
                        string strDays = voucher.Tags["Ticket.Instance.TimeoutAfterParent"];
                        // A TimeoutAfterParent value that is not an integer leaves intAfterDays at
                        // 0, so the timeout equals the parent's activation time.
                        if (Int32.TryParse(strDays, out intAfterDays)) { }
                        DateTime dtMinActivationTime = voucherNode.Activated;

                        //check for closest ticket to this
                        if (voucherNode.HasTag("Ticket.AutoActivate"))
                        {
                            DateTime autoActivation = voucherNode.GetTag("Ticket.AutoActivate").ToUTCDateTime();
                            // When the parent has an auto-activation time earlier than its
                            // Activated time, the earlier one is used. For example, a parent
                            // activated at 10:00 but scheduled for 09:00, with "3" days, times out
                            // at 09:00 three days later.
                            if (autoActivation < dtMinActivationTime) dtMinActivationTime = autoActivation; //use whichever is closest... this should work..
                        }
                        DateTime dtTimeout = dtMinActivationTime.AddDays(intAfterDays); //+ intAfterDays is days...
                        if (voucher.HasTag("Ticket.RoundExpiryDownToTime"))
                        {
                            // true treats the timeout as belonging to the same day, so
                            // ApplyExpiryRoundDownRule moves its base round-down time back one day
                            // unless that day is today.
                            dtTimeout = ApplyExpiryRoundDownRule(dtTimeout, voucher.GetTag("Ticket.RoundExpiryDownToTime"), true);
                        }
                        string strTimeout = dtTimeout.ToString("u");
                        voucher.SetTag("Ticket.Timeout", strTimeout);

                        Dictionary<string, string> ActivatedTicketParams = new Dictionary<string, string>();
                        ActivatedTicketParams.Add("ticketid", voucher.ID);
                        ActivatedTicketParams.Add("todt", strTimeout);
                        ActivatedTicketParams.Add("atdt", DateTime.UtcNow.ToString("u"));
                        app.TicketTimeouts[voucher.ID] = ActivatedTicketParams;

                        NodeFactory.FlagSetTicketTimeout(app.CurrentActivity, ActivatedTicketParams, (nodes) =>
                        {

                            INode node = nodes.FirstOrDefault();
                            if (node.Name == "OK")
                            {
                                app.TicketTimeouts.Remove(voucher.ID);
                            }
                            Settings.SerializeTicketTimeouts(app.CurrentActivity, app.TicketTimeouts);

                        });
                    }
                }); //foreach 
                // Serialising once more after the loop stores every queued timeout, including
                // those whose server reply has not yet come back, before the node cache is saved.
                Settings.SerializeTicketTimeouts(app.CurrentActivity, app.TicketTimeouts);
                await app.NodeStore.SaveToCache();
            }
        }

        /// <summary>
        /// Returns true when at least one voucher was auto-activated. A voucher qualifies when it
        /// has no Expiry, has a Ticket.AutoActivate time already in the past, and passes its
        /// date/time mask. Expiry is counted from the scheduled time, not from now: a 120-minute
        /// ticket scheduled for 09:00 and processed at 10:30 expires at 11:00. Any exception is
        /// swallowed and the current result returned.
        /// </summary>
        internal static bool AutoActivateVouchers(CoreApplication app)
        {

            bool result = false;
            try
            {
                List<Node.Voucher> listVouchersToCheck = AvailableAutoActivateVouchers(app);
                List<Node.Voucher> listVouchersToActivate = new List<Node.Voucher>();

                if (listVouchersToCheck != null)
                {
                    listVouchersToCheck.ForEach(voucherNode =>
                    {
                        string strDateTimeMask = Utilities.GenerateDateTimeMaskString(app, voucherNode);
                        if (string.IsNullOrWhiteSpace(strDateTimeMask))
                        {
                            //Passed Date and Time mask check.
                            DateTime dtAutoActivate = voucherNode.Tags["Ticket.AutoActivate"].ToUTCDateTime().ToUniversalTime();
                            DateTime dt = DateTime.UtcNow;
                            // No other limits are checked here; per the existing note, the server
                            // is relied on to reject excess activations.
                            if (dtAutoActivate < dt)
                            {
                                //yes? auto activate. No need for further checks, server will tell us if user has bought too many tickets.
                                listVouchersToActivate.Add(voucherNode);

                            }
                        }
                    });

                    if (listVouchersToActivate.Count > 0)
                    {
                        // result is set before the per-voucher work, so an exception later in this
                        // block still makes the method return true.
                        result = true;
                        string msg = string.Empty;

                        int countTickets = listVouchersToActivate.Count;
                        if (countTickets == 1)
                        {
                            msg = app.Localisation.GetStringWithKey("Your") + " " +
                                          listVouchersToActivate[0].Name + " " + app.Localisation.GetStringWithKey("TicketHasBeenAutomaticallyActivated");
                        }
                        else
                            msg = countTickets.ToString() + " " + app.Localisation.GetStringWithKey("TicketsHaveBeenAutomaticallyActivated");
                                


                        listVouchersToActivate.ForEach(voucherNode =>
                        {
                    
                            string strTicketRoundDownToExpiryTime = string.Empty;
                            bool roundDownToPreviousDay = false;
                            if (voucherNode.Tags != null)
                            {
                                if (voucherNode.Tags.ContainsKey("Ticket.RoundExpiryDownToTime")) strTicketRoundDownToExpiryTime = voucherNode.Tags["Ticket.RoundExpiryDownToTime"];
                                if (voucherNode.Tags.ContainsKey("Ticket.RoundDownToPreviousDay")) roundDownToPreviousDay = true;
                            }
                            // Passing the Ticket.AutoActivate value as ActivationDateTime makes
                            // both the lifetime and the round-down-to-previous-day rule measure
                            // from the scheduled time rather than from now.
                            DateTime dtExpiresUTC = Core.Utilities.CalculateExpiryDateTimeUTC(app, voucherNode.Lifetime, strTicketRoundDownToExpiryTime, voucherNode.LifetimeUnits, roundDownToPreviousDay, voucherNode.Tags["Ticket.AutoActivate"]);

                            string strExpiresUTC = dtExpiresUTC.ToString("u");
                            voucherNode["Expiry"] = strExpiresUTC;
                            voucherNode["Activated"] = DateTime.UtcNow.ToString("u");
                            voucherNode.LastDisplayed = DateTime.UtcNow;
                            // Marking the ticket as displayed now, and recording it in
                            // TicketsLastDisplayed, which is persisted after the loop.
                            app.TicketsLastDisplayed[voucherNode.ID] = voucherNode.LastDisplayed.ToString("u");
                            voucherNode.SetTag("Ticket.ExpiryReason", "Auto activation");

                            app.NodeStore.Update(voucherNode);

                            ////We must inform the server.
                            Dictionary<string, string> ActivatedTicketParams = new Dictionary<string, string>();
                            ActivatedTicketParams.Add("ticketid", voucherNode.ID);
                            ActivatedTicketParams.Add("todt", strExpiresUTC);
                            ActivatedTicketParams.Add("activateddt", DateTime.UtcNow.ToString("u"));
                            ActivatedTicketParams.Add("Ticket_ExpiryReason", "Auto activation");
                            app.ActivatedTickets[voucherNode.ID] = ActivatedTicketParams;

                            // Unlike ActivateClientTicket, this callback removes the entry only
                            // from memory and does not re-serialise app.ActivatedTickets; the
                            // stored copy is the one written after the loop.
                            NodeFactory.ActivateServerTicket(app.ApplicationContext, ActivatedTicketParams, (nodes) =>
                            {

                                INode node = nodes.FirstOrDefault();
                                if (node.Name == "OK")
                                {
                                    app.ActivatedTickets.Remove(voucherNode.ID);
                                }
                            });


                            //if a ticket is activated, we must cascade changes to timeouts on other ticket instances...
                            if (voucherNode.Tags.ContainsKey("Ticket.Instance") && voucherNode.Tags["Ticket.Instance"] == "1")
                            {
                                // The same cascade as in manual activation, started only for
                                // carnet instance "1".
                                CascadeTimeoutsFromParentActivation(app, voucherNode);
                            }


                        }); //foreach
                        Settings.SerializeTicketsLastDisplayed(app.CurrentActivity, app.TicketsLastDisplayed);
                        Settings.SerializeActivatedTickets(app.ApplicationContext, app.ActivatedTickets);

                        // The cache save runs on the thread pool and is not awaited, so this
                        // method returns before the save finishes.
                        Task.Run(async () =>
                        {
                            await app.NodeStore.SaveToCache();
                        });


                        // The toast is posted to the UI thread because this method may run on a
                        // background thread. If CurrentActivity is null, the exception is
                        // swallowed after the vouchers have already been updated.
                        app.CurrentActivity.RunOnUiThread(() =>
                        {
                            Toast.MakeText(app.ApplicationContext, msg, ToastLength.Long).Show();
                        });
                    }
                }

                return result;
            }
            catch
            {
                return result;
            }
        }

        internal static List<Node.Voucher> AvailableAutoActivateVouchers(CoreApplication app)
        {
            

            // Returns null rather than an empty list when nothing matches, so callers must check
            // for null. Only an Expiry that equals the empty string counts as unredeemed.
            List<Node.Voucher> listTicketsWithAutoActivateTag = app.NodeStore.Tickets().Select(n => n as Node.Voucher).Where(v =>
            v["Expiry"] == string.Empty  //has not already been redeemed.
            && v.Tags.ContainsKey("Ticket.AutoActivate")).ToList();

            if (listTicketsWithAutoActivateTag.Count > 0) return listTicketsWithAutoActivateTag;

            return null;

        }


            
        /// <summary>
        /// Chooses a ZXing writer and size from CodeType. Linear codes use the full width and 30%
        /// of it as height, PDF417 43%, QR a full-width square, and DataMatrix and Aztec a square
        /// 70% as wide. With 500 available, Code128 is 500x150, PDF417 500x215 and DataMatrix
        /// 350x350. "Text" and unknown types leave real null, which throws at real.Width and
        /// returns null via the catch.
        /// </summary>
        internal static Bitmap GenerateBarCodeBitmap(Node.Voucher.BarCode _voucherNode, string _code, int _availWidth)
        {
            try
            {

                BitMatrix real = null;
                int barcodeWidth = 0, barcodeHeight = 0;

                switch (_voucherNode.CodeType)
                {
                    case "Text":
                        break;
                    case "UPCA": //Only numeric
                        barcodeWidth = _availWidth;
                        barcodeHeight = (int)Math.Round(_availWidth * 0.3);
                        real = new UPCAWriter().encode(_code, BarcodeFormat.UPC_A, barcodeWidth, barcodeHeight, null);
                        break;
                    case "EAN8": //Only numeric
                        barcodeWidth = _availWidth;
                        barcodeHeight = (int)Math.Round(_availWidth * 0.3);
                        real = new EAN8Writer().encode(_code, BarcodeFormat.EAN_8, barcodeWidth, barcodeHeight, null);
                        break;
                    case "EAN13": //Only numeric
                        barcodeWidth = _availWidth;
                        barcodeHeight = (int)Math.Round(_availWidth * 0.3);
                        real = new EAN13Writer().encode(_code, BarcodeFormat.EAN_13, barcodeWidth, barcodeHeight, null);
                        break;
                    case "Code39":
                        barcodeWidth = _availWidth;
                        barcodeHeight = (int)Math.Round(_availWidth * 0.3);
                        real = new Code39Writer().encode(_code, BarcodeFormat.CODE_39, barcodeWidth, barcodeHeight, null);
                        break;
                    case "Code128":
                        barcodeWidth = _availWidth;
                        barcodeHeight = (int)Math.Round(_availWidth * 0.3);
                        real = new Code128Writer().encode(_code, BarcodeFormat.CODE_128, barcodeWidth, barcodeHeight, null);
                        break;
                    case "ITF": //Only Numeric
                        barcodeWidth = _availWidth;
                        barcodeHeight = (int)Math.Round(_availWidth * 0.3);
                        real = new ITFWriter().encode(_code, BarcodeFormat.ITF, barcodeWidth, barcodeHeight, null);
                        break;
                    case "PDF417":
                        barcodeWidth = _availWidth;
                        barcodeHeight = (int)Math.Round(_availWidth * 0.43);
                        real = new PDF417Writer().encode(_code, BarcodeFormat.PDF_417, barcodeWidth, barcodeHeight);
                        break;
                    case "QR":
                        barcodeWidth = _availWidth;
                        barcodeHeight = barcodeWidth;
                        real = new QRCodeWriter().encode(_code, BarcodeFormat.QR_CODE, barcodeWidth, barcodeHeight, null);
                        break;
                    case "DataMatrix":
                        barcodeWidth = (int)Math.Round(_availWidth * 0.7);
                        barcodeHeight = barcodeWidth;
                        real = new DataMatrixWriter().encode(_code, BarcodeFormat.DATA_MATRIX, barcodeWidth, barcodeHeight, null);
                        break;

                    case "Aztec":
                        barcodeWidth = (int)Math.Round(_availWidth * 0.7);
                        barcodeHeight = barcodeWidth;

                        if (_voucherNode.HasTags() && _voucherNode.Tags.ContainsKey("Aztec.BinaryEncoding") && _voucherNode.Tags["Aztec.BinaryEncoding"] == "Base64")
                        {
                            //Assume that when Base64 encoding is in use, our AennotationMessage will have been converted to ISO-8859-1 for us.
                            //We must convert the base64 string to a byte array, and the re-convert to a string using ISO-8859-1 encoding...!

                            byte[] decodedBytes = Convert.FromBase64String(_code);
                            // ISO-8859-1 maps each byte value 0–255 to exactly one character, so
                            // the text passed to the writer holds the Base64-decoded bytes one for
                            // one.
                            Encoding iso = Encoding.GetEncoding("ISO-8859-1");
                            string text = iso.GetString(decodedBytes);
                            real = new AztecWriter().encode(text, BarcodeFormat.AZTEC, barcodeWidth, barcodeHeight, null);

                        }
                        else
                        {
                            real = new AztecWriter().encode(_code, BarcodeFormat.AZTEC, barcodeWidth, barcodeHeight, null);
                        }
                        break;
                }

                // Converts the module matrix to pixels row by row: a set module becomes opaque
                // black and an unset one opaque white.
                int[] pixels = new int[real.Width * real.Height];

                for (int y = 0; y < real.Height; y++)
                {
                    int offset = y * real.Width;
                    for (int x = 0; x < real.Width; x++)
                    {
                        pixels[offset + x] = (real[x, y]) ? (int)Color.Black : (int)Color.White;
                    }
                }
                Bitmap resultBitmap = Bitmap.CreateBitmap(real.Width, real.Height, Bitmap.Config.Argb8888);
                resultBitmap.SetPixels(pixels, 0, real.Width, 0, 0, real.Width, real.Height);

                //Crops barcode to remove unnecessary white space margins, when available..
                if (_voucherNode.CodeType != "QR")
                {
                    // getEnclosingRectangle returns left, top, width and height of the non-white
                    // area. Cropping from 5 pixels before its left and top edges, with 10 extra in
                    // each dimension, leaves a 5-pixel margin all round. QR codes keep their full
                    // size, and so does a code whose content starts within 5 pixels of the left or
                    // top edge.
                    int[] rect = real.getEnclosingRectangle();
                    if (rect[0] - 5 >= 0 && (rect[1] - 5) >= 0)
                        resultBitmap = Bitmap.CreateBitmap(resultBitmap, rect[0] - 5, rect[1] - 5, rect[2] + 10, rect[3] + 10);
                }

                return resultBitmap;

            }
            catch (Exception e)
            {
                // ConsoleLog has an empty body, so a failure here is silent and shows only as a
                // null bitmap.
                ConsoleLog(e);
                return null;
            }

        }



        internal static DateTime ApplyExpiryRoundDownRule(DateTime dtExpiresUTC, string strTicketRoundDownToExpiryTime, bool boolTreatAsSameDay)
        {

            // Caps an expiry at a local "round-down" time of day. The rule text's first two
            // characters are the hour and its last two the minute, so "02:00" and "0200" both mean
            // 02:00. A null or empty rule returns the input unchanged.
            if (!string.IsNullOrEmpty(strTicketRoundDownToExpiryTime))
            {
                //server time to device time
                DateTime dtExpiresLocalTime = dtExpiresUTC.AddMinutes(TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMinutes);
                // Example in a UTC+0 zone: at 22:00 on day D, an expiry of 05:00 on D+1 with rule
                // "02:00" gives a base of 02:00 on D+1. One day earlier is already past, so the
                // base is kept and the expiry is capped to 02:00 on D+1. At 01:00 on D, the same
                // rule makes 02:00 on D the cap.
                int intHoursSeconds = Int32.Parse(strTicketRoundDownToExpiryTime.Substring(0, 2));
                int intHoursHalves = Int32.Parse(strTicketRoundDownToExpiryTime.Substring(strTicketRoundDownToExpiryTime.Length - 2));
                DateTime dtExpiryBase = new DateTime(dtExpiresLocalTime.Year, dtExpiresLocalTime.Month, dtExpiresLocalTime.Day, intHoursSeconds, intHoursHalves, 0);
                DateTime dtExpiryMinus1 = dtExpiryBase.AddDays(-1);
                // DateTime.Now is local, matching dtExpiryMinus1. The earlier day is used only
                // when it falls today and has not yet passed.
                if (dtExpiryMinus1.Date == DateTime.Now.Date)
                {
                    if (dtExpiryMinus1 >= DateTime.Now)
                        dtExpiryBase = dtExpiryMinus1;
                    //if dtExpiryMinus1 < now then just use base...
                }
                else if (boolTreatAsSameDay)
                {
                    // Callers that pass true, such as the cascade of timeouts, always step the
                    // base back a day when it is not today.
                    dtExpiryBase = dtExpiryBase.AddDays(-1);
                }
                if (dtExpiresLocalTime > dtExpiryBase)
                {
                    dtExpiresLocalTime = dtExpiryBase;
                }

                //local time to server time
                TimeZoneInfo tz = TimeZoneInfo.Local;
                // Converts back with the UTC offset at the expiry itself, while the forward step
                // used the offset for the current moment. Across a daylight-saving change the two
                // offsets differ.
                TimeSpan offset = tz.GetUtcOffset(dtExpiresLocalTime);
                dtExpiresUTC = dtExpiresLocalTime.AddMinutes(offset.TotalMinutes * -1);
            }

            return dtExpiresUTC;
        }

       

        /// <summary>
        /// Starts from now, or from ActivationDateTime when it is given. ticketTTL is added as
        /// minutes when LifetimeUnits is empty or "minutes", or as calendar months for
        /// "calendarmonths", in any letter case. Any other unit adds nothing, so the expiry equals
        /// the start. The daily round-down rule is applied next, then the optional previous-day
        /// rule, then the optional timeout cap.
        /// </summary>
        internal static DateTime CalculateExpiryDateTimeUTC(CoreApplication app, int ticketTTL, string strTicketRoundDownToExpiryTime, string strLifetimeUnits, bool roundDownToPreviousDay,
            string ActivationDateTime = "", string TicketTimeout = "")
        {
            
            DateTime dtExpiresUTC = new DateTime();
            
            if (string.IsNullOrEmpty(ActivationDateTime))
            {
                dtExpiresUTC = DateTime.UtcNow;
            }
            else
            {
                dtExpiresUTC = ActivationDateTime.ToUTCDateTime().ToUniversalTime();
            }


            if (string.IsNullOrEmpty(strLifetimeUnits))
            {
                dtExpiresUTC = dtExpiresUTC.AddMinutes(ticketTTL); //legacy logic, assume minutes.
            }
            else
            {
                switch (strLifetimeUnits.ToLowerInvariant()) //forces safety (if CAP characters are used...)
                {
                    case "minutes":
                        dtExpiresUTC = dtExpiresUTC.AddMinutes(ticketTTL);
                        break;
                    case "calendarmonths":
                        // AddMonths clamps to the last day of shorter months, so the 31st plus one
                        // month lands on the 28th, 29th or 30th.
                        dtExpiresUTC = dtExpiresUTC.AddMonths(ticketTTL);
                        break;
                }
            }

            // false here means the base round-down time steps back a day only when that earlier
            // day is today and still ahead.
            dtExpiresUTC = ApplyExpiryRoundDownRule(dtExpiresUTC, strTicketRoundDownToExpiryTime, false);

            //Priority is given to the next round-down-previous-day expiry if the ticket was activated after this time of the current day...
            //(e.g. Activated at 22:00 will mean the ticket will be expired at 02:00 (next day)
            if (roundDownToPreviousDay && !string.IsNullOrEmpty(strTicketRoundDownToExpiryTime))
            {
                // The round-down time is placed on the expiry's local date. If the activation's
                // time of day is no later than that time, the expiry becomes the same time one day
                // earlier, following the existing 22:00/02:00 example.
                DateTime dtExpiresLocalTime = dtExpiresUTC.AddMinutes(TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMinutes);
                int intHoursSeconds = Int32.Parse(strTicketRoundDownToExpiryTime.Substring(0, 2));
                int intHoursHalves = Int32.Parse(strTicketRoundDownToExpiryTime.Substring(strTicketRoundDownToExpiryTime.Length - 2));
                //Get time in current day based on round down time
                DateTime dtCurrentDayRoundDown = new DateTime(dtExpiresLocalTime.Year, dtExpiresLocalTime.Month, dtExpiresLocalTime.Day, intHoursSeconds, intHoursHalves, 0);
                DateTime dtActivationTime = DateTime.UtcNow;
                if (!string.IsNullOrEmpty(ActivationDateTime))
                {
                    dtActivationTime = ActivationDateTime.ToUTCDateTime().ToUniversalTime();
                }
                // Compares the activation's UTC time of day with the round-down time of day, not
                // full dates.
                if (dtActivationTime.TimeOfDay <= dtCurrentDayRoundDown.TimeOfDay)
                    dtExpiresUTC = dtCurrentDayRoundDown.AddDays(-1);
            }

            // If capped config is present and there is a timeout, we must cap 
            // the calculated expiry to the timeout date...
            if (app.VoucherTimeoutCapsExpiry && !string.IsNullOrEmpty(TicketTimeout))
            {
                // The cap applies only when the app setting VoucherTimeoutCapsExpiry is on and a
                // timeout string is given, and only moves the expiry earlier, never later.
                DateTime dtTimeout = TicketTimeout.ToUTCDateTime().ToUniversalTime();
                if (dtTimeout < dtExpiresUTC)
                {
                    dtExpiresUTC = dtTimeout;
                }
            }

            return dtExpiresUTC;
        }


        internal enum DeviceConnectionStatus
        {
            Connected,
            Connecting,
            Disconnected
        }


        /// <summary>
        /// Reports Connected if either mobile or Wi-Fi is connected, otherwise Connecting if either
        /// is connecting, otherwise Disconnected. &amp;&amp; binds tighter than ||, so each null
        /// check guards only its own network type. Other transports, such as Ethernet, are not
        /// checked and report Disconnected.
        /// </summary>
        internal static DeviceConnectionStatus DeviceIsConnected(Context _context)
        {
            ConnectivityManager cm =
            (ConnectivityManager)_context.GetSystemService(Context.ConnectivityService);

            if (cm.GetNetworkInfo(ConnectivityType.Mobile) != null &&
                 cm.GetNetworkInfo(ConnectivityType.Mobile).GetState() ==NetworkInfo.State.Connected ||
              cm.GetNetworkInfo(ConnectivityType.Wifi) != null &&
                 cm.GetNetworkInfo(ConnectivityType.Wifi).GetState() == NetworkInfo.State.Connected)
            {
                return DeviceConnectionStatus.Connected;
            }
            else if (cm.GetNetworkInfo(ConnectivityType.Mobile) != null &&
                 cm.GetNetworkInfo(ConnectivityType.Mobile).GetState() == NetworkInfo.State.Connecting ||
              cm.GetNetworkInfo(ConnectivityType.Wifi) != null &&
                 cm.GetNetworkInfo(ConnectivityType.Wifi).GetState() == NetworkInfo.State.Connecting)
            {
                return DeviceConnectionStatus.Connecting;
            }
            else
            {
                return DeviceConnectionStatus.Disconnected;
            }
        }

        internal string GetNetStateDescription(ABS_Browser_Activity _activity, bool mobile)
        {
            var connectivityManager = (ConnectivityManager)_activity.GetSystemService(Context.ConnectivityService);
            // This is an instance method, unlike the static helpers, so it needs a Utilities
            // object. IsConnected is tested before IsConnectedOrConnecting, so "Connecting" is
            // returned only while not yet connected.
            var info = connectivityManager.GetNetworkInfo(mobile ? ConnectivityType.Mobile : ConnectivityType.Wifi);

            // A device without that kind of network has no info for it.
            if (info != null && info.IsConnected)
                return "Connected";
            else if (info != null && info.IsConnectedOrConnecting)
                return "Connecting";
            else
            {
                return "Disconnected";
            }
        }

        public static bool IsAirplaneModeOn(Android.Content.Context context)
        {
            // Settings.Global.GetInt without a default throws when the setting is missing; any
            // non-zero value counts as airplane mode on.
            int val = global::Android.Provider.Settings.Global.GetInt(context.ContentResolver, global::Android.Provider.Settings.Global.AirplaneModeOn);
            return val != 0;
        }

        internal static List<Android.Views.View> FindViewWithStringTagRecursively(Android.Views.ViewGroup root, string _tag)
        {
            List<Android.Views.View> _listViews = new List<Android.Views.View>();

            // Searches depth-first in child order, and returns only leaf views whose tag is a
            // JavaLangObjectWrapper<string> starting with _tag. ViewGroups are searched but never
            // added themselves. The child count is read once at loop start.
            for (int childId = root.ChildCount, cpt = 0; cpt < childId; cpt++)
            {
                Android.Views.View view = root.GetChildAt(cpt);
                if (view is Android.Views.ViewGroup)
                {
                    _listViews.AddRange(FindViewWithStringTagRecursively((Android.Views.ViewGroup)view, _tag)); 
                }
                else
                {
                    //objects dont have the .StartsWith function...

                    var lpo = view.Tag;
                    if (lpo != null)
                    {
                        try
                        {
                            // Tags of any other type make the cast throw, and the empty catch
                            // skips that view. StartsWith here uses culture-sensitive comparison.
                            string s = ((JavaLangObjectWrapper<string>)view.Tag).Value;
                            if (s.StartsWith(_tag))
                            {
                                _listViews.Add(view);
                            }
                        }
                        catch (Exception e)
                        {
                        }
                    }
                }
            }
            return _listViews;
        }

        internal static void CheckGoogleServicesAvailable(Activity context)
        {
            // Any non-zero result from the Play Services check shows the library's own error
            // dialog with request code 1. If the check itself throws, a localised dialog offers to
            // open the Play Store page for the Google Play Services package, or dismiss.
            CoreApplication app = (CoreApplication)Application.Context;

            try
            {
                int isMissing = GooglePlayServicesUtil.IsGooglePlayServicesAvailable(context);
                if (isMissing != 0)
                {
                    GooglePlayServicesUtil.GetErrorDialog(isMissing, context, 1 /* PlayServicesRequestCode */).Show();

                }
            }
            catch (Exception ex)
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(context);
                builder.SetTitle(app.Localisation.GetStringWithKey("Information"));
                builder.SetMessage(app.Localisation.GetStringWithKey("UpdateGooglePlayServicesBody"));

                builder.SetPositiveButton(app.Localisation.GetStringWithKey("UpdateGooglePlayServices"), (sender, e) =>
                {
                    var uri = Android.Net.Uri.Parse(string.Format("market://details?id={0}", "com.google.android.gms"));
                    Intent intent = new Intent(Intent.ActionView, uri);
                    context.StartActivity(intent);


                });
                builder.SetNegativeButton(app.Localisation.GetStringWithKey("NoThanks"), (sender, e) =>
                {
                    ((Dialog)sender).Dismiss();
                });
                builder.Show();
            }
        }
        internal static bool IsGooglePlayServicesInstalled(Context context)
        {
            // Returns true only for ConnectionResult.Success. Recoverable problems are logged with
            // their error text, but the method still returns false for them.
            int queryResult = GooglePlayServicesUtil.IsGooglePlayServicesAvailable(context);
            if (queryResult == ConnectionResult.Success)
            {
                Log
                    .Info("GooglePlayServices", "Google Play Services is installed on this device.");
                return true;
            }

            if (GooglePlayServicesUtil.IsUserRecoverableError(queryResult))
            {
                // Google Play Services is not installed, but we can get it from the Play Store.
                var errorString = GooglePlayServicesUtil.GetErrorString(queryResult);
                Log
                    .Error("GooglePlayServices", "There is a problem with Google Play Services on this device: {0} - {1}", queryResult, errorString);
            }

            return false;
        }

        internal static void SetViewGroupEnabled(Android.Views.ViewGroup view, bool enabled)
        {
            try
            {
                // Recurses into every nested ViewGroup before setting each child, then sets the
                // root last. An exception stops the walk where it happened, leaving the tree
                // partly updated, and the empty catch hides it.
                for (int childId = view.ChildCount, cpt = 0; cpt < childId; cpt++)
                {
                    Android.Views.View childview = view.GetChildAt(cpt);
                    if (childview is Android.Views.ViewGroup)
                    {
                        SetViewGroupEnabled((Android.Views.ViewGroup)childview, enabled); //Recursive iteration...
                    }
                    childview.Enabled = enabled;

                }
                view.Enabled = enabled;
            }
            catch
            {
            }
        }

        internal static bool hasJellyBeanAndAbove()
        {
            // True on API level 16 (Jelly Bean) or later.
            return (int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.JellyBean;
        }

        internal static Bitmap RotateImage(Bitmap b, int degrees)
        {
            // Rotates about the bitmap's centre; the new bitmap is sized to the rotated bounds.
            // When a new bitmap is created, the input is recycled, so the caller must use only the
            // returned bitmap. Zero degrees or a null bitmap is returned as is, and an
            // OutOfMemoryError returns the original unrotated.
            if (degrees != 0 && b != null)
            {
                Matrix m = new Matrix();
                m.SetRotate(degrees, (float)b.Width / 2, (float)b.Height / 2);
                try
                {
                    Bitmap b2 = Bitmap.CreateBitmap(b, 0, 0, b.Width, b.Height, m, true);
                    if (b != b2)
                    {
                        b.Recycle();
                        b = b2;
                    }
                }
                catch (Java.Lang.OutOfMemoryError)
                {

                }
            }
            return b;
        }



        internal static Bitmap TransformBitmap(
            Matrix scaler, Bitmap source, int targetWidth, int targetHeight, bool scaleUp)
        {
            // Produces a bitmap of exactly the target size. When scaling up is not allowed and the
            // source is smaller in either dimension, its centre is copied unscaled onto a new
            // bitmap. The uncovered area keeps the new bitmap's zeroed, transparent black pixels.
            // Example: a 50x200 source into 100x100 copies rows 50–150 into x 25–75.
            int deltaX = source.Width - targetWidth;
            int deltaY = source.Height - targetHeight;
            if ((!scaleUp) && ((deltaX < 0) || (deltaY < 0)))
            {
                /*
                * In this case the bitmap is smaller, at least in one dimension,
                * than the target.  Transform it by placing as much of the image
                * as possible into the target and leaving the top/bottom or
                * left/right (or both) black.
                */
                Bitmap b2 = Bitmap.CreateBitmap(targetWidth, targetHeight,
                    Bitmap.Config.Argb8888);
                Canvas c = new Canvas(b2);

                int deltaXHalf = Math.Max(0, deltaX / 2);
                int deltaYHalf = Math.Max(0, deltaY / 2);
                Rect src = new Rect(
                    deltaXHalf,
                    deltaYHalf,
                    deltaXHalf + Math.Min(targetWidth, source.Width),
                    deltaYHalf + Math.Min(targetHeight, source.Height));
                int dstX = (targetWidth - src.Width()) / 2;
                int dstY = (targetHeight - src.Height()) / 2;
                Rect dst = new Rect(
                    dstX,
                    dstY,
                    targetWidth - dstX,
                    targetHeight - dstY);
                c.DrawBitmap(source, src, dst, null);
                return b2;
            }
            float bitmapWidthF = source.Width;
            float bitmapHeightF = source.Height;

            float bitmapAspect = bitmapWidthF / bitmapHeightF;
            float viewAspect = (float)targetWidth / targetHeight;

            // Picks the scale that makes the image cover the target in both dimensions. A 400x200
            // source into 100x100 is wider than the target, so it is scaled by height to 0.5,
            // giving 200x100, and cropped from x 50. Scales between 0.9 and 1 are skipped, so
            // 105x105 into 100x100 is cropped from (2, 2) without resampling.
            if (bitmapAspect > viewAspect)
            {
                float scale = targetHeight / bitmapHeightF;
                if (scale < .9F || scale > 1F)
                {
                    // SetScale changes the Matrix the caller passed in; when scaling is skipped,
                    // the local reference is dropped but the caller's matrix is left as it was.
                    scaler.SetScale(scale, scale);
                }
                else
                {
                    scaler = null;
                }
            }
            else
            {
                float scale = targetWidth / bitmapWidthF;
                if (scale < .9F || scale > 1F)
                {
                    scaler.SetScale(scale, scale);
                }
                else
                {
                    scaler = null;
                }
            }

            Bitmap b1;

            if (scaler != null)
            {
                b1 = Bitmap.CreateBitmap(source, 0, 0,
                    source.Width, source.Height, scaler, true);
            }
            else
            {
                b1 = source;
            }

            // The crop starts halfway into the overflow in each dimension, centring the target
            // window on the scaled image.
            int dx1 = Math.Max(0, b1.Width - targetWidth);
            int dy1 = Math.Max(0, b1.Height - targetHeight);

            Bitmap b = Bitmap.CreateBitmap(
                b1,
                dx1 / 2,
                dy1 / 2,
                targetWidth,
                targetHeight);

            // The intermediate scaled bitmap is recycled; the source always stays with the caller.
            if (source != b1)
            {
                b1.Recycle();
            }
            return b;
        }


        //Methods for obtaining the absolute path of a content uri
        internal static string GetPath(Context context, global::Android.Net.Uri uri)
        {
            // Turns a content or file URI into a filesystem path, or returns null when it cannot.
            // On API 19 and later, document URIs are handled per provider: external storage
            // (primary volume only), downloads, and media images, video or audio. Other content
            // URIs are read through the "_data" column, and file URIs give their path directly.
            bool isKitKat = Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat;

            // DocumentProvider
            if (isKitKat && DocumentsContract.IsDocumentUri(context, uri))
            {
                // ExternalStorageProvider
                if (IsExternalStorageDocument(uri))
                {
                    // Document IDs have the form "volume:relative/path". Only the "primary" volume
                    // is mapped, onto the external storage directory; other volumes fall through
                    // to null.
                    string docId = DocumentsContract.GetDocumentId(uri);
                    string[] split = docId.Split(':');
                    string type = split[0];

                    if ("primary" == type.ToLowerInvariant())
                    {
                        return Android.OS.Environment.ExternalStorageDirectory + "/" + split[1];
                    }
                }
                // DownloadsProvider
                else
                {
                    if (IsDownloadsDocument(uri))
                    {
                        string id = DocumentsContract.GetDocumentId(uri);
                        // Newer downloads providers name the file itself: "raw:" and its path.
                        if (id.StartsWith("raw:"))
                            return id.Substring(4);
                        // A downloads ID that is neither "raw:" nor numeric makes long.Parse throw
                        // to the caller.
                        global::Android.Net.Uri contentUri = ContentUris.WithAppendedId(global::Android.Net.Uri.Parse("content://downloads/public_downloads"), long.Parse(id));
                        return GetDataColumn(context, contentUri, null, null);
                    }
                    // MediaProvider
                    else
                    {
                        if (IsMediaDocument(uri))
                        {
                            string docId = DocumentsContract.GetDocumentId(uri);
                            string[] split = docId.Split(':');
                            string type = split[0];

                            global::Android.Net.Uri contentUri = null;
                            if ("image" == type)
                            {
                                contentUri = MediaStore.Images.Media.ExternalContentUri;
                            }
                            else if ("video" == type)
                            {
                                contentUri = MediaStore.Video.Media.ExternalContentUri;
                            }
                            else if ("audio" == type)
                            {
                                contentUri = MediaStore.Audio.Media.ExternalContentUri;
                            }

                            string selection = "_id=?";
                            // The part after ':' in a media document ID is the row's _id in the
                            // matching MediaStore table.
                            string[] selectionArgs = { split[1] };

                            return GetDataColumn(context, contentUri, selection, selectionArgs);
                        }
                    }
                }
            }
            else
            {
                // MediaStore (and general)
                if (uri.Scheme.ToLowerInvariant() == "content")
                {
                    //getting the path of a google photo from the content uri
                    if (IsGooglePhotosUri(uri))
                    {
                        // For photos-app URIs, the last path segment is returned as is, without
                        // any database lookup.
                        return uri.PathSegments.Last();
                    }
                    return GetDataColumn(context, uri, null, null);
                }

                // File
                else if (uri.Scheme.ToLowerInvariant() == "file")
                {
                    return uri.Path;
                }
            }
            return null;
        }

        internal static string GetDataColumn(Context context, global::Android.Net.Uri uri, string selection, string[] selectionArgs)
        {
            ICursor cursor = null;
            string column = "_data";
            string[] projection = { column };

            try
            {
                // Queries only the "_data" column and returns the first row's value, or null when
                // there are no rows. The cursor is closed in finally, even when the column is
                // missing and GetColumnIndexOrThrow throws.
                cursor = context.ContentResolver.Query(uri, projection, selection, selectionArgs, null);
                if (cursor != null && cursor.MoveToFirst())
                {
                    int column_index = cursor.GetColumnIndexOrThrow(column);
                    return cursor.GetString(column_index);
                }

            }
            finally
            {
                if (cursor != null)
                    cursor.Close();
            }

            return null;
        }

        internal static bool IsExternalStorageDocument(global::Android.Net.Uri uri)
        {
            return "com.android.externalstorage.documents".Equals(uri.Authority);
        }

        internal static bool IsDownloadsDocument(global::Android.Net.Uri uri)
        {
            return "com.android.providers.downloads.documents".Equals(uri.Authority);
        }

        internal static bool IsMediaDocument(global::Android.Net.Uri uri)
        {
            return "com.android.providers.media.documents".Equals(uri.Authority);
        }

        internal static bool IsGooglePhotosUri(global::Android.Net.Uri uri)
        {
            return "com.google.android.apps.photos.content".Equals(uri.Authority);
        }

        internal static Bitmap GetBitmap(Context context, string path)
        {
            // Decodes in two passes on two opened streams. The first reads only the size, since
            // InJustDecodeBounds allocates no pixels; the stream is then reopened because that
            // pass consumed it. Images over 1024 pixels on their longest side are sampled down by
            // a power of two.
            global::Android.Net.Uri uri = GetImageUri(path);
            System.IO.Stream input = null;
            try
            {
                const int IMAGE_MAX_SIZE = 1024;
                input = context.ContentResolver.OpenInputStream(uri);

                //obtain the size of the image.
                BitmapFactory.Options onlyBoundsOptions = new BitmapFactory.Options();
                onlyBoundsOptions.InJustDecodeBounds = true;
                BitmapFactory.DecodeStream(input, null, onlyBoundsOptions);
                input.Close();

                //check if image needs to be resized
                int scale = 1;
                if (onlyBoundsOptions.OutHeight > IMAGE_MAX_SIZE ||
                    onlyBoundsOptions.OutWidth > IMAGE_MAX_SIZE)
                {
                    // This is 2 to the power round(log2(longest side / 1024)). 3000x2000 gives
                    // log2(2.93) of about 1.55, rounded to 2, so a scale of 4 and a roughly
                    // 750x500 decode; 1500 gives 0.55, rounded to 1, so a scale of 2.
                    scale = (int)Math.Pow(2, (int)Math.Round(Math.Log(IMAGE_MAX_SIZE /
                       (double)Math.Max(onlyBoundsOptions.OutHeight, onlyBoundsOptions.OutWidth)) / Math.Log(0.5)));
                }

                //Resize the image and decode it.
                BitmapFactory.Options resampledBitmapOptions = new BitmapFactory.Options();
                resampledBitmapOptions.InSampleSize = scale;
                input = context.ContentResolver.OpenInputStream(uri);
                Bitmap resampledBitmap = BitmapFactory.DecodeStream(input, null, resampledBitmapOptions);
                input.Close();
                return resampledBitmap;
            }
            catch (Exception e)
            {
                // Errors are logged under the context's type name and result in null; a stream
                // left open by a failure is not closed here.
                Android.Util.Log.Error(context.GetType().Name, e.Message);
            }

            return null;
        }

        internal static global::Android.Net.Uri GetImageUri(string path)
        {
            return global::Android.Net.Uri.FromFile(new Java.IO.File(path));
        }


        /// <summary>
        /// A conversion listener that only writes each callback's data to the console.
        /// GetAppsFlyerID registers a new instance of it.
        /// </summary>
        public class AppsFlyerConversionDelegate : Java.Lang.Object, IAppsFlyerConversionListener
        {
            public AppsFlyerConversionDelegate()
            {
                System.Console.WriteLine("AppsFlyerConversionDelegate called" );
            }
            // Gets a dictionary at the first install. Containes parameters from your AppsFlyer dashboard and the AppsFlyer SDK
            public void OnInstallConversionDataLoaded(IDictionary<string, string> conversionData)
            {
                foreach (KeyValuePair<string, string> item in conversionData)
                {
                    System.Console.WriteLine(item.Key + " = " + item.Value);
                }
            }

            public void OnAppOpenAttribution(IDictionary<string, string> attributionData)
            {
                System.Console.WriteLine("OnAppOpenAttribution = " + attributionData.ToString());
            }

            public void OnAttributionFailure(string error)
            {
                System.Console.WriteLine("OnAttributionFailure = " + error);
            }
            public void OnInstallConversionFailure(string conversion)
            {
                System.Console.WriteLine("OnInstallConversionFailure = " + conversion);
            }
        }

        #region debug
        /// <summary>
        /// Every ConsoleLog overload has an empty body, so calls such as the count in
        /// PreviousCarnetItemAvailable and the exception in GenerateBarCodeBitmap produce no
        /// output.
        /// </summary>
        internal static void ConsoleLog()
        {
        }
        internal static void ConsoleLog(Exception ex)
        {
        }

        internal static void ConsoleLog(int intValue)
        {
        }
        internal static void ConsoleLog(object objValue)
        {
        }
        internal static void ConsoleLog(string FormatString, params object[] Values)
        {
        }
        internal static void ConsoleLog(string Message)
        {
        }
        #endregion

        internal static void DeleteFirebaseInstance(Context context)
        {
            try
            {
                CoreApplication app = (CoreApplication)context.ApplicationContext;
                // The instance ID is deleted only when the app setting UseAppBoy is on. The call
                // runs on a thread-pool task, so it does not block the calling thread, and
                // exceptions inside that task are not caught by this try.
                if (app.UseAppBoy)
                {
                    Task.Run(() =>
                    {
                        Firebase.Iid.FirebaseInstanceId.Instance.DeleteInstanceId();
                    });
                }
            }
            catch { }
        }
        internal static string GetAndroidAdvertisingID(Context context)
        {
            Android.Gms.Ads.Identifier.AdvertisingIdClient.Info googleInfo = null;
            try
            {
                // GetAdvertisingIdInfo blocks and throws when called on the main thread; any
                // exception returns an empty string.
                googleInfo = Android.Gms.Ads.Identifier.AdvertisingIdClient.GetAdvertisingIdInfo(context);
            }
            catch
            {
                return string.Empty;
            }
            return googleInfo.Id;
        }
        internal static string GetAppsFlyerID(Context context, string appsFlyerKey)
        {
            CoreApplication app = (CoreApplication)context.ApplicationContext;
            if (app.CurrentActivity != null)
            {
                // Start-up and listener registration are posted to the UI thread, while the UID is
                // read right away on the calling thread. When called off the UI thread, the read
                // can run before the posted work. Without a current activity, nothing starts and
                // an empty string is returned.
                app.CurrentActivity.RunOnUiThread(() =>
                {
                    AppsFlyerLib.Instance.StartTracking(app.CurrentActivity.Application, appsFlyerKey);
                    AppsFlyerLib.Instance.RegisterConversionListener(context, new AppsFlyerConversionDelegate());
                });
                try
                {
                    return AppsFlyerLib.Instance.GetAppsFlyerUID(context);
                }
                catch
                {
                    return string.Empty;
                }
            }
            return string.Empty;
        }

        

        public static void GetFileWithDownloadService(CoreApplication app, Android.Content.Context context, string uri, string downloadPath, string fileName)
        {
            try
            {
                // Hands the download to the system DownloadManager, saving into
                // downloadPath/fileName under public external storage, with media scanning and a
                // visible notification. The method returns as soon as the request is queued, and
                // errors while building or queuing it are silently ignored.
                Android.Net.Uri downloadUri = global::Android.Net.Uri.Parse(uri);
                DownloadManager.Request downloadRequest = new DownloadManager.Request(downloadUri);
                downloadRequest.SetDestinationInExternalPublicDir(downloadPath, fileName);
                downloadRequest.AllowScanningByMediaScanner();
                downloadRequest.SetNotificationVisibility(DownloadVisibility.Visible);
                DownloadManager d;
                d = (DownloadManager)context.GetSystemService(Context.DownloadService);
                d.Enqueue(downloadRequest);
            }

            
            catch
            {
            }

          
        }
    }
}
