// Stands in for Creditcall's CardEaseXML client SDK (com.creditcall: Client, Request, Response,
// RequestType, ResultCode, ExtendedProperty and the CardEaseXML exceptions). There is no CardEase
// gateway: every request is declined (nothing is paid) unless a test sets
// Client.ResultCodeAnswer to ResultCode.Approved; an approved request gets a card reference and
// card hash (the card's token hashed with the terminal's key), and a query for the Android Pay
// public key gets a test key.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Com.Creditcall
{
	/// <summary>
	/// Imitates the CardEaseXML client with no network. ProcessRequest checks the request, then
	/// builds its Response locally, where the real client exchanges XML with the added server URLs.
	/// It therefore never throws CardEaseXMLCommunicationException or CardEaseXMLResponseException.
	/// </summary>
	public sealed class RequestType : Java.Lang.Object
	{
		readonly string name;
		RequestType (string name) { this.name = name; }

		public static RequestType PreAuth { get; } = new RequestType ("PreAuth");
		public static RequestType Conf { get; } = new RequestType ("Conf");
		public static RequestType Query { get; } = new RequestType ("Query");

		public override string ToString () => name;
	}

	public sealed class ResultCode : Java.Lang.Object
	{
		readonly string name;
		ResultCode (string name) { this.name = name; }

		public static ResultCode Approved { get; } = new ResultCode ("Approved");
		public static ResultCode Declined { get; } = new ResultCode ("Declined");

		public override string ToString () => name;
	}

	public class ExtendedProperty : Java.Lang.Object
	{
		public ExtendedProperty (string name, string value)
		{
			Name = name;
			Value = value;
		}

		public string Name { get; set; }
		public string Value { get; set; }

		public override string ToString () => Name + "=" + Value;
	}

	public class Request : Java.Lang.Object
	{
		public string SoftwareName { get; set; }
		public string SoftwareVersion { get; set; }
		public string TerminalID { get; set; }
		public string TransactionKey { get; set; }
		public RequestType RequestType { get; set; }
		public string SubType { get; set; }
		public string Amount { get; set; }
		public string CardEaseReference { get; set; }
		public IList<ExtendedProperty> ExtendedProperties { get; set; } = new List<ExtendedProperty> ();

		public override string ToString ()
		{
			var s = new StringBuilder ("Request:\n");
			s.Append ("  SoftwareName: ").Append (SoftwareName).Append ('\n');
			s.Append ("  SoftwareVersion: ").Append (SoftwareVersion).Append ('\n');
			s.Append ("  TerminalID: ").Append (TerminalID).Append ('\n');
			s.Append ("  RequestType: ").Append (RequestType).Append ('\n');
			if (SubType != null)
				s.Append ("  SubType: ").Append (SubType).Append ('\n');
			if (Amount != null)
				s.Append ("  Amount: ").Append (Amount).Append ('\n');
			if (CardEaseReference != null)
				s.Append ("  CardEaseReference: ").Append (CardEaseReference).Append ('\n');
			foreach (var p in ExtendedProperties ?? new List<ExtendedProperty> ())
				s.Append ("  ExtendedProperty: ").Append (p.Name).Append ('\n');
			return s.ToString ();
		}
	}

	public class Response : Java.Lang.Object
	{
		internal Response () { }

		public ResultCode ResultCode { get; internal set; }
		public string CardEaseReference { get; internal set; }
		public string CardReference { get; internal set; }
		public string CardHash { get; internal set; }
		public string ErrorMessage { get; internal set; }
		public IList<ExtendedProperty> ExtendedProperties { get; internal set; } = new List<ExtendedProperty> ();

		public override string ToString ()
		{
			var s = new StringBuilder ("Response:\n");
			s.Append ("  ResultCode: ").Append (ResultCode).Append ('\n');
			if (CardEaseReference != null)
				s.Append ("  CardEaseReference: ").Append (CardEaseReference).Append ('\n');
			if (CardReference != null)
				s.Append ("  CardReference: ").Append (CardReference).Append ('\n');
			if (CardHash != null)
				s.Append ("  CardHash: ").Append (CardHash).Append ('\n');
			if (ErrorMessage != null)
				s.Append ("  ErrorMessage: ").Append (ErrorMessage).Append ('\n');
			foreach (var p in ExtendedProperties)
				s.Append ("  ExtendedProperty: ").Append (p).Append ('\n');
			return s.ToString ();
		}
	}

	public class CardEaseXMLCommunicationException : Java.Lang.Exception
	{
	}

	public class CardEaseXMLRequestException : Java.Lang.Exception
	{
		public CardEaseXMLRequestException (string message) : base (message) { }
	}

	public class CardEaseXMLResponseException : Java.Lang.Exception
	{
	}

	public class Client : Java.Lang.Object
	{
		/// <summary>How the gateway answers; Declined (nothing paid) unless a test sets it.</summary>
		public static ResultCode ResultCodeAnswer { get; set; } = ResultCode.Declined;

		/// <summary>The Android Pay public key an approved "androidpay-public-key" query returns.</summary>
		const string PublicKey = "test-androidpay-public-key";

		/// <summary>
		/// URLs and timeouts are only stored and counted; no server is contacted, and the timeout
		/// has no effect.
		/// </summary>
		readonly List<(string url, int timeout)> servers = new List<(string, int)> ();

		public Request Request { get; set; }
		public Response Response { get; private set; }

		public void AddServerURL (string url, int timeoutMillis)
		{
			if (string.IsNullOrEmpty (url))
				throw new CardEaseXMLRequestException ("Server URL is required");
			servers.Add ((url, timeoutMillis));
		}

		public void ProcessRequest ()
		{
			var request = Request ?? throw new CardEaseXMLRequestException ("Request is required");
			if (servers.Count == 0)
				throw new CardEaseXMLRequestException ("No server URL has been added");
			if (string.IsNullOrEmpty (request.TerminalID) || string.IsNullOrEmpty (request.TransactionKey))
				throw new CardEaseXMLRequestException ("TerminalID and TransactionKey are required");
			if (request.RequestType == null)
				throw new CardEaseXMLRequestException ("RequestType is required");
			// amounts go to the gateway in minor units (pence, cents): digits only
			if (request.Amount != null && (request.Amount.Length == 0 || !request.Amount.All (char.IsAsciiDigit)))
				throw new CardEaseXMLRequestException ("Amount must be a whole number of minor units: " + request.Amount);

			var response = new Response { ResultCode = ResultCodeAnswer };
			if (ResultCodeAnswer == ResultCode.Approved) {
				// A fresh random reference stands in for one the gateway would assign, unless the
				// request already carries one.
				response.CardEaseReference = request.CardEaseReference ?? Guid.NewGuid ().ToString ().ToUpperInvariant ();
				if (request.RequestType == RequestType.Query && request.SubType == "androidpay-public-key") {
					// A fixed key replaces the one the real gateway returns for this query.
					response.ExtendedProperties.Add (new ExtendedProperty ("androidpay-publickey", PublicKey));
				} else {
					response.CardReference = Guid.NewGuid ().ToString ().ToUpperInvariant ();
					// the card (here its wallet token) hashed with the terminal's key: the same card gives the same hash
					var card = request.ExtendedProperties?.FirstOrDefault (p => p.Name == "androidpay-token")?.Value ?? response.CardReference;
					// Without a wallet token, the hash comes from the fresh random card reference,
					// so two such requests never share a hash.
					response.CardHash = Convert.ToBase64String (System.Security.Cryptography.HMACSHA256.HashData (Encoding.UTF8.GetBytes (request.TransactionKey), Encoding.UTF8.GetBytes (card)));
				}
			} else {
				response.ErrorMessage = "Declined";
			}
			Response = response;
		}
	}
}
