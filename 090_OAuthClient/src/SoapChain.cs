using System;
using System.IO;
using System.Text;
using System.Xml;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// The set-up and error steps that the SharePoint SOAP operations run around their client (held by no part, written
	/// from its callers). The operations name each step twice, short and readable (UpdateListItems.cs and its twin
	/// UpdateListItems2.cs, DownloadDocumentOperation.cs): j setLibProperties/ConfigureClient gives the client the script's
	/// context and the HTTP settings read from the context's input item, as SharePointSoapSession's constructor does for
	/// its own client, and a SharePoint client the site URL, user and password of those settings, as SharePointSoapStorage
	/// gives its client the connection's (SetServerUrl, SetUsername, SetMethodName: the client's calls put its own user and
	/// password back on the request before each call, and post to the site URL followed by the service's path; the
	/// authentication scheme stays the settings'; values the client already holds, set by its owner or by an earlier call of
	/// j, stay); Y checkRequiredInputParameter/RequireInput refuses an operation whose input is missing; V GetInputOrDefault an input or its default; a
	/// processWebServiceError/HandleError releases the client of a failed call (k is not reached then); o
	/// RaiseError/returnAffectedRows raises a SOAP error into the script with its code (UpdateListItems2 skips it for the
	/// per-item error 909 of a batch that goes on after errors); k releaseWebServiceObj/ReportResult releases the client
	/// once the call is done; the two-argument a raises an error of the request itself (SoapRequest.RunRequest).
	/// </summary>
	internal static partial class RequestDispatcher
	{
		public static void j(MIRORELContext context, SoapRequest client)
		{
			client.SetContext(context);
			HttpRequestSettings settings = client.CreateHttpSettings();
			client.SetHttpSettings(settings);
			SharePointOnlineClient sharePoint = client as SharePointOnlineClient;
			if (sharePoint != null)
			{
				if (sharePoint.ServerUrl.GetLength() == 0 && !StringUtil2.Tk(settings.GetUrl()))
				{
					sharePoint.SetServerUrl(settings.GetUrl());
				}
				if (sharePoint.Username.GetLength() == 0 && sharePoint.Password.GetLength() == 0)
				{
					sharePoint.SetUsername(settings.GetUser());
					sharePoint.SetMethodName(settings.GetPassword());
				}
			}
		}

		public static void setLibProperties(MIRORELContext context, SoapRequest client) { j(context, client); }

		public static void ConfigureClient(MIRORELContext context, SoapRequest client) { j(context, client); }

		public static void Y(string name, MIRORELContext context)
		{
			if (StringUtil2.Tk(context.GetInput(name)))
			{
				throw new MIRORELException("SharePointException", "The input " + name + " is required.");
			}
		}

		public static void checkRequiredInputParameter(string name, MIRORELContext context) { Y(name, context); }

		public static void RequireInput(string name, MIRORELContext context) { Y(name, context); }

		public static string V(string name, MIRORELContext context, string defaultValue) { return StringUtil2.kq(context.GetInput(name), defaultValue); }

		public static string GetInputOrDefault(string name, MIRORELContext context, string defaultValue) { return V(name, context, defaultValue); }

		/// <summary>
		/// An item value as a list operation sends it (UpdateListItems2 spells it out for a single item and calls
		/// processEscapeChar for a batch): XML-encoded, a datetime normalized, a boolean 1 or 0 (0 when it does not parse).
		/// </summary>
		public static string H(string value, string format)
		{
			string text = StringUtil2.Tk(value) ? "" : StringUtil2.xmlEncode(value);
			string type = StringUtil2.kq(format, "String").ToLower();
			if (type == "datetime" && text.Length > 0)
			{
				return normalizeDateTimeString(text);
			}
			return type == "boolean" ? (StringUtil2.getBooleanSafe(text, false) ? "1" : "0") : text;
		}

		public static string processEscapeChar(string value, string format) { return H(value, format); }

		/// <summary>SharePoint's list template types (SPListTemplateType), number=name.</summary>
		private static readonly string[] ListTemplates = ("100=GenericList,101=DocumentLibrary,102=Survey,103=Links,104=Announcements,105=Contacts,106=Events,107=Tasks,"
			+ "108=DiscussionBoard,109=PictureLibrary,110=DataSources,111=WebTemplateCatalog,112=UserInformation,113=WebPartCatalog,114=ListTemplateCatalog,"
			+ "115=XMLForm,116=MasterPageCatalog,117=NoCodeWorkflows,118=WorkflowProcess,119=WebPageLibrary,120=CustomGrid,121=SolutionCatalog,"
			+ "122=NoCodePublic,123=ThemeCatalog,130=DataConnectionLibrary,140=WorkflowHistory,150=GanttTasks,200=Meetings,201=Agenda,202=MeetingUser,"
			+ "204=Decision,207=MeetingObjective,210=TextBox,211=ThingsToBring,212=HomePageLibrary,301=Posts,302=Comments,303=Categories,402=Facility,"
			+ "403=Whereabouts,404=CallTrack,405=Circulation,420=Timecard,421=Holidays,499=IMEDic,600=ExternalList,1100=IssueTracking,1200=AdminTasks").Split(',');

		/// <summary>The name of a list's server template number (GetLists' BaseTemplate, matched against its listtype); null for an unknown number.</summary>
		public static string M(string serverTemplate)
		{
			foreach (string entry in ListTemplates)
			{
				if (entry.StartsWith(serverTemplate + "=", StringComparison.Ordinal))
				{
					return entry.Substring(serverTemplate.Length + 1);
				}
			}
			return null;
		}

		/// <summary>A date and time as SharePoint's ISO 8601 text (UTC, a value without zone taken as UTC); a text that does not parse stays.</summary>
		public static string normalizeDateTimeString(string value)
		{
			DateTime parsed;
			return DateTime.TryParse(value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal, out parsed) ? parsed.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", System.Globalization.CultureInfo.InvariantCulture) : value;
		}

		public static void a(MIRORELContext context, SoapRequest client, Exception error)
		{
			client.Dispose();
		}

		public static void processWebServiceError(MIRORELContext context, SoapRequest client, Exception error) { a(context, client, error); }

		public static void HandleError(MIRORELContext context, SoapRequest client, Exception error) { a(context, client, error); }

		public static void o(MIRORELContext context, Exception error)
		{
			if (error is MIRORELException)
			{
				throw (MIRORELException)error;
			}
			string code = error is SoapException ? ((SoapException)error).GetErrorCode().ToString() : "500";
			throw new MIRORELException(code, error.Message);
		}

		public static void returnAffectedRows(MIRORELContext context, Exception error) { o(context, error); }

		public static void RaiseError(MIRORELContext context, Exception error) { o(context, error); }

		public static void k(MIRORELContext context, SoapRequest client)
		{
			client.Dispose();
		}

		public static void releaseWebServiceObj(MIRORELContext context, SoapRequest client) { k(context, client); }

		public static void ReportResult(MIRORELContext context, SoapRequest client) { k(context, client); }

		public static void a(MIRORELContext context, MIRORELException error)
		{
			throw error;
		}
	}

	/// <summary>
	/// An error of an operation with its SQL state (GetRoleName, GetAttachments, GetViews: "07007" when an input that
	/// the operation needs is missing), like 089's QueryException (state, message, details): raised into the script
	/// as a MIRORELException with the message as its code and the details as its text.
	/// </summary>
	internal class QueryException : MIRORELException
	{
		private readonly string sqlState;

		public QueryException(string sqlState, string message, string details) : base(message, details)
		{
			this.sqlState = sqlState;
		}
	}

	/// <summary>
	/// The tokens of a text one by one, any of the delimiter characters separating them (a run of delimiters gives no
	/// empty token), like 088's StringTokenizer: HasMoreTokens and NextToken, the names SharePointClient and ListViewRequest
	/// give them; SharePointOnlineClient calls them E and j.
	/// </summary>
	internal class StringTokenizer
	{
		private readonly string text;
		private readonly string delimiters;
		private int position;

		public StringTokenizer(string text, string delimiters)
		{
			this.text = text ?? "";
			this.delimiters = delimiters;
		}

		public bool HasMoreTokens()
		{
			SkipDelimiters();
			return position < text.Length;
		}

		public string NextToken()
		{
			SkipDelimiters();
			if (position >= text.Length)
			{
				throw new InvalidOperationException("No more tokens.");
			}
			int start = position;
			while (position < text.Length && delimiters.IndexOf(text[position]) < 0)
			{
				position++;
			}
			return text.Substring(start, position - start);
		}

		public bool E() { return this.HasMoreTokens(); }

		public string j() { return this.NextToken(); }

		private void SkipDelimiters()
		{
			while (position < text.Length && delimiters.IndexOf(text[position]) >= 0)
			{
				position++;
			}
		}
	}

	/// <summary>
	/// The XML document reader that SharePointOnlineClient reads a security token service's answer with (held by no part),
	/// a StreamClient read as a document: SetHost gives the text, Execute reads it (SetEnabled
	/// keeps the document), HasValue tells whether an element stands at a path "/Envelope/Body/..." of local names, SetKey
	/// selects it and GetLastResponse gives the selected element as XML, which the caller puts into its next envelope.
	/// Lookup is SslConfigurator's configuration call: this reader has no configuration setting and refuses it.
	/// </summary>
	internal sealed class ProtocolClient : StreamClient
	{
		private bool enabled;
		private string text = "";

		public void SetEnabled(bool value) { enabled = value; }

		public void SetHost(string value) { text = value ?? ""; }

		public void Execute() { this.Clear(); this.Append(enabled ? text : ""); }

		public bool HasValue(string path) { return enabled && this.Contains(path); }

		public void SetKey(string path) { this.SetTitle(path); }

		public string GetLastResponse() { return this.GetNote(); }

		public string Lookup(string setting) { throw new NotSupportedException("Unknown configuration setting: " + setting); }
	}

	/// <summary>SoapRequest's names for the processor: kj the answer's content type (as QoF and BatchCopyFiles read it), kL closes it.</summary>
	internal partial class HttpRequestProcessor
	{
		public string kj() { return this.GetContentType(); }

		public void kL() { this.CloseResources(); }
	}

	/// <summary>The text helpers of the SOAP chain.</summary>
	public static partial class StringUtil2
	{
		/// <summary>
		/// Readies the platform's HTTP client for a context (called when V() holds, before the client is told
		/// UsePlatformHTTPClient=true; its readable names in the twins are useWebRequest and InitializePlatform): the engine of
		/// this build (HttpExchange) always runs over .NET's HttpClient, so there is nothing more to set up.
		/// </summary>
		internal static void Eh(MIRORELContext context, object settings)
		{
		}

		internal static void useWebRequest(MIRORELContext context, object settings) { Eh(context, settings); }

		internal static void InitializePlatform(MIRORELContext context, object settings) { Eh(context, settings); }

		/// <summary>The file name of a path or URL (after its last '/' or '\'), as SoapRequest names a download after its remote file.</summary>
		public static string c(string path)
		{
			if (path == null)
			{
				return null;
			}
			int at = Math.Max(path.LastIndexOf('/'), path.LastIndexOf('\\'));
			return at < 0 ? path : path.Substring(at + 1);
		}
	}

	/// <summary>ByteBuffer2's name for its text (q, in the buffer's encoding).</summary>
	internal static class ByteBufferNames
	{
		public static string q(this ByteBuffer2 buffer) { return buffer.ToEncodedString(); }
	}

	/// <summary>A download's bytes written to a local file (SoapRequest.SaveResponseToFile): the file is replaced; the mode, 2 from every caller, changes nothing, as for V.</summary>
	internal static partial class FileLoader
	{
		public static void D(MIRORELContext context, byte[] data, string path, int mode)
		{
			string full = Path.GetFullPath(path);
			string folder = Path.GetDirectoryName(full);
			if (!string.IsNullOrEmpty(folder))
			{
				Directory.CreateDirectory(folder);
			}
			File.WriteAllBytes(full, data ?? Array.Empty<byte>());
		}
	}
}
