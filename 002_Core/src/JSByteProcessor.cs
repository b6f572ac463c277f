/*
 * Byte buffer with helpers to load and export Base64, UTF-8, big-endian integers and raw arrays,
 * plus RSA-SHA1 signing with a client certificate asset chosen by index. Each Load method clears
 * the buffer first, so loading replaces the contents rather than appending; Push appends one byte.
 * Sign replaces the buffer with the signature, while VerifyBase64Signature leaves it unchanged.
 */
using System;
using System.Security.Cryptography;
using Android.Util;
using System.Text;
using System.Collections.Generic;
using Org.BouncyCastle.Crypto.Tls;
using Android.Content;



namespace Core
{
	public class JSByteProcessor
	{
		private List<byte>listData = null;
		private Context context = null;

		public JSByteProcessor (Context _context)
		{
			listData = new List<byte> ();
			context = _context;
		}

		public bool Clear()
		{
			listData.Clear ();
			return true;
		}

		public bool Push(byte value)
		{
			listData.Add (value);
			return true;
		}

		public int Length()
		{
			return listData.Count;
		}
			
		/// <summary>
		/// Returns the byte widened to int (0 to 255); an index outside 0..Length()-1 throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public int ValueAtIndex(int index)
		{
			return listData [index];
		}

		public byte[] AsData()
		{
			return listData.ToArray ();
		}

		public bool LoadBase64(string base64)
		{
			listData.Clear ();
			// The buffer is cleared before decoding, so invalid Base64 throws FormatException and
			// leaves the buffer empty.
			listData.AddRange (Convert.FromBase64String (base64));
			return true;
		}

		public bool LoadUInt(int value,int size)
		{
			listData.Clear ();

			byte[] data = null;

			// Width follows the value: 300 gives the 2 bytes 01 2C and 70000 gives the 4 bytes 00
			// 01 11 70. A negative value such as -1 also takes this branch and becomes FF FF.
			if (value <= ushort.MaxValue) {
				data = BitConverter.GetBytes ((ushort)value);
			} else {
				data = BitConverter.GetBytes ((uint)value);
			}

			// Reversed on little-endian hosts so the stored bytes are always big-endian.
			if (BitConverter.IsLittleEndian)
				Array.Reverse (data);

			listData.AddRange (data);

			return true;
		}

		public bool LoadUTF8(string input)
		{
			listData.Clear ();


			byte[] data= System.Text.Encoding.UTF8.GetBytes (input);

			listData.AddRange (data);


			return true;
		}

		public string AsBase64()
		{
			return Convert.ToBase64String (listData.ToArray ());
		}

		public bool LoadData(byte[] data)
		{
			listData.Clear ();
			listData.AddRange (data);
			return true;
		}

		public byte[] Sign(int certificateIndex)
		{

			// The certificate index selects the asset, e.g. 2 gives "clientcertificate_2.pem".
			string pemFile = "clientcertificate_"+certificateIndex+".pem";
			string cert = Utilities.ReadTextAsset (context, pemFile);

			byte[] data = this.AsData ();
			data = (Utilities.Security.Crypto.SignWithRSAAndSHA1 (data, cert));

			// The buffer now holds the signature, so AsBase64 afterwards returns the signature
			// rather than the signed data.
			this.LoadData (data);

			return data;
		}

		public bool VerifyBase64Signature(int certificateIndex,string base64Hash)
		{

			string pemFile = "clientcertificate_"+certificateIndex+".pem";
			string cert = Utilities.ReadTextAsset (context, pemFile);

			byte[] data = this.AsData ();
			byte[] hash = Convert.FromBase64String (base64Hash);
			// The current buffer contents are checked against the decoded signature bytes.
			var result = (Utilities.Security.Crypto.VerifySignatureWithRSAAndSHA1 (data, hash, cert));

			return result;
		}
	}
}
