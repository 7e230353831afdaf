namespace OAuthClient
{
	/// <summary>
	/// SharePointConnection's names for the HTTP listener's events (src/SharePointConnection.cs got the word partial), one
	/// line each: its handlers stand in the order of ResponseCollector's, each of the form of its event (connected, connection
	/// status, disconnected, end of a body, error, header, log, redirect, the server certificate, the SSL status, a cookie,
	/// start of a body, status line, data); only the data (OnChunkReceived) is read, the others do nothing.
	/// </summary>
	internal partial class SharePointConnection
	{
		public void AT(int code, string text) { this.OnStatusReceived(code, text); }

		public void Uw(string name, int code, string text) { this.OnCookieReceived(name, code, text); }

		public void AK(int code, string text) { this.OnRedirected(code, text); }

		public void dL(int direction) { this.OnStatusCode(direction); }

		public void Am(int code, string text) { this.OnContentTypeReceived(code, text); }

		public void Ab(string name, string value) { this.OnHeaderAdded(name, value); }

		public void Ub(int level, string message, string type) { this.OnPartReceived(level, message, type); }

		public void AR(string location, bool[] accept) { this.OnFlagsReceived(location, accept); }

		public void mp(byte[] certificate, string subject, string issuer, string status, bool[] accept) { this.OnBodyReceived(certificate, subject, issuer, status, accept); }

		public void dT(string message) { this.OnMessageReceived(message); }

		public void ne(string name, string value, string expires, string domain, string path, bool secure) { this.OnCertificateReceived(name, value, expires, domain, path, secure); }

		public void dK(int direction) { this.OnErrorCode(direction); }

		public void UJ(string version, int code, string text) { this.OnAuthenticationChallenge(version, code, text); }

		public void wv(int direction, long bytesTransferred, int percentDone, byte[] data) { this.OnChunkReceived(direction, bytesTransferred, percentDone, data); }
	}

	/// <summary>
	/// ODataParser's reading of the JSON reader's events (src/ODataParser.cs: `partial` on the class and its listener). Its
	/// states expect the document as elements: the root "json", each member by its name, each item of an array as an element
	/// of its own (d, results, an entry, its members). The reader tells that form with FireEventsOnBrackets (Feed sets it),
	/// where each object and array also comes as an element "{" or "[": the map drops those, except an object that is an
	/// item of an array, which it passes on as the item's element; a plain value in an array (told as its value and an
	/// end without a name) is passed on as an element of its own. A malformed text goes to its (int, text) handler.
	/// </summary>
	internal partial class ODataParser
	{
		private sealed partial class ParserListener
		{
			private readonly System.Collections.Generic.List<string> raw = new System.Collections.Generic.List<string>();

			private bool InArray() { return raw.Count > 0 && raw[raw.Count - 1] == "["; }

			void IJsonHandler2.StartDocument() { raw.Clear(); this.OnStartDocument(); }

			void IJsonHandler2.EndDocument() { this.OnEndDocument(); }

			void IJsonHandler2.StartElement(string name)
			{
				bool item = name == "{" && InArray();
				raw.Add(item ? "{item" : name);
				if (item || (name != "{" && name != "["))
				{
					this.OnElementStart(name);
				}
			}

			void IJsonHandler2.EndElement(string name)
			{
				if (string.IsNullOrEmpty(name))
				{
					if (InArray())
					{
						this.OnElementStart("");
						this.OnElementEnd("");
					}
					return;
				}
				string start = raw.Count > 0 ? raw[raw.Count - 1] : null;
				if (raw.Count > 0)
				{
					raw.RemoveAt(raw.Count - 1);
				}
				if (start == "{item" || (start != "{" && start != "["))
				{
					this.OnElementEnd(name);
				}
			}

			void IJsonHandler2.Characters(string text) { this.AppendText(text); }

			void IJsonHandler2.Error(int position, string message) { this.OnAttribute(position, message); }
		}
	}

	/// <summary>
	/// The JSON reader fed by parts (ODataParser.ParseXml, as SharePointConnection receives the answer): Feed reads in the
	/// element form (FireEventsOnBrackets), gathers a part and reads the document once the parts make a whole one
	/// (JsonParser.c); Finish ends a part, after which nothing more is to be done (a document still incomplete waits for the
	/// next part).
	/// </summary>
	internal static class JsonParserParts
	{
		public static void Feed(this JsonParser parser, string text)
		{
			string part = text ?? "";
			parser.Config("FireEventsOnBrackets=true");
			parser.c(part.ToCharArray(), 0, part.Length);
		}

		public static void Finish(this JsonParser parser)
		{
		}
	}

	/// <summary>ItemList2's names in the SharePoint REST operations: Count (its number of items) and Set with the index first.</summary>
	internal static class ItemList2Names
	{
		public static int Count(this ItemList2 list) { return list.D(); }

		public static void Set(this ItemList2 list, int index, object item) { list[index] = item; }
	}

	/// <summary>The SharePoint REST helpers.</summary>
	public static partial class StringUtil2
	{
		/// <summary>An answer's value with its XML entities decoded (EU).</summary>
		internal static string decodeXml(string text, bool all) { return EU(text); }
	}

	/// <summary>
	/// The cookies of a site from the system's browser store ("cookies=*" of a SharePoint connection): this build reads no
	/// browser store, so such a connection is refused.
	/// </summary>
	internal static class CookieFormatter
	{
		public static string a(string url)
		{
			throw new MelmeTro.MIRORELException("SharePoint Exception", "The cookies of " + url + " cannot be read from a browser store here; give the cookie text itself.");
		}
	}
}
