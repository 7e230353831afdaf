using System.IO;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// The Dropbox and cloud-storage requests' names (src/OAuthClient.Dropbox.cs, src/QoF.cs) for what RequestBase holds: k the
	/// response text of a request of the method (GetText, UTF-8), E the kept response body as text (GetResponseText, the
	/// error check's), nQy the client made with its body (InitializeClient, the second step of ConfigureRequest, H).
	/// </summary>
	partial class RequestBase
	{
		public string k(string method) { return this.GetText(method); }

		public string E() { return this.GetResponseText(); }

		public void nQy(string body) { this.InitializeClient(body); }
	}

	/// <summary>The JSON reader of the transport (DropboxRequestHandler sets its expected root and value map).</summary>
	partial class HttpTransport
	{
		public JsonItemParser A { get { return this.recordWriter; } }
	}

	/// <summary>The JSON stream of the handler (CloudStorageRequestHandler sets its next-page path through it).</summary>
	partial class JsonStreamHandler
	{
		public new JsonStream H { get { return this.resultBuilder; } }
	}

	/// <summary>The JSON stream's names: D the next-page marker path (SetPageMarker), k a text read at a path (ParseWithPath).</summary>
	internal partial class JsonStream
	{
		public void D(string path) { this.SetPageMarker(path); }

		public void k(string text, string path) { this.ParseWithPath(text, path); }
	}

	/// <summary>The XML stream's names: E the separator of flattened paths (AppendChar), rK the next-page value path (SetValuePath).</summary>
	internal static class XmlStreamNames
	{
		public static void E(this XmlStream stream, char separator) { stream.AppendChar(separator); }

		public static void rK(this XmlStream stream, string path) { stream.SetValuePath(path); }
	}

	/// <summary>The operation's context under the name the Google sign-in operations give it (a).</summary>
	partial class CertificateValidator
	{
		protected internal MIRORELContext a { get { return this.context; } set { this.context = value; } }
	}

	/// <summary>The rows of a query of the connection as items (QueryItems).</summary>
	partial class PipelineHelpers
	{
		public static MIRORELItem[] q(string query, IConnection connection) { return QueryItems(query, connection); }
	}

	/// <summary>
	/// A local file's bytes (k: the upload's content) and a local file opened to be written (F: a download's target,
	/// replaced, its folder made when missing). The mode, 2 from every caller, changes nothing, as for V and D.
	/// </summary>
	internal static partial class FileLoader
	{
		public static byte[] k(MIRORELContext context, string path, int mode)
		{
			return File.ReadAllBytes(Path.GetFullPath(path));
		}

		public static Stream F(MIRORELContext context, string path, int mode)
		{
			D(context, null, path, mode);
			return File.Create(Path.GetFullPath(path));
		}
	}
}
