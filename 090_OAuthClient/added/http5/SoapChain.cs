using System;
using System.IO;
using System.Text;
using System.Xml;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// The set-up and error steps that the SharePoint SOAP operations run around their client (held by no part, written
	/// from its callers; the operations name each step twice, short and readable: UpdateListItems.cs and its twin
	/// UpdateListItems2.cs call j as setLibProperties). j gives the client the script's context and the HTTP settings read
	/// from the context's input item, as SharePointSoapSession's constructor does for its own client; a raises an error
	/// of the request into the script. Only the steps that built code calls are written.
	/// </summary>
	internal static class RequestDispatcher
	{
		public static void j(MIRORELContext context, SoapRequest client)
		{
			client.SetContext(context);
			client.SetHttpSettings(client.CreateHttpSettings());
		}

		public static void a(MIRORELContext context, MIRORELException error)
		{
			throw error;
		}
	}

	/// <summary>
	/// The tokens of a text one by one, any of the delimiter characters separating them (a run of delimiters gives no
	/// empty token), after 088's StringTokenizer: HasMoreTokens and NextToken, the names SharePointClient and ListViewRequest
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
	/// The XML document reader that SharePointOnlineClient reads a security token service's answer with (held by no part,
	/// written from that caller): SetHost gives the text, Execute reads it (SetEnabled keeps the document), HasValue tells
	/// whether an element stands at a path "/Envelope/Body/..." of local names (the prefixes of the answer are ignored),
	/// SetKey selects it and GetLastResponse gives the selected element as XML, which the caller puts into its next
	/// envelope. Lookup is SslConfigurator's configuration call: this reader has no configuration setting and refuses it.
	/// </summary>
	internal sealed class ProtocolClient
	{
		private bool enabled;
		private string text = "";
		private XmlDocument document;
		private XmlNode selected;

		public void SetEnabled(bool value) { enabled = value; }

		public void SetHost(string value) { text = value ?? ""; }

		public void Execute()
		{
			XmlDocument read = new XmlDocument();
			read.LoadXml(text);
			document = enabled ? read : null;
			selected = null;
		}

		public bool HasValue(string path) { return this.Find(path) != null; }

		public void SetKey(string path)
		{
			selected = this.Find(path);
			if (selected == null)
			{
				throw new MIRORELException("XPath", "The path " + path + " was not found.");
			}
		}

		public string GetLastResponse() { return selected == null ? "" : selected.OuterXml; }

		public string Lookup(string setting) { throw new NotSupportedException("Unknown configuration setting: " + setting); }

		private XmlNode Find(string path)
		{
			if (document == null || StringUtil2.Tk(path))
			{
				return null;
			}
			StringBuilder xpath = new StringBuilder();
			foreach (string step in path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
			{
				xpath.Append("/*[local-name()='").Append(step.Replace("'", "")).Append("']");
			}
			return xpath.Length == 0 ? document.DocumentElement : document.SelectSingleNode(xpath.ToString());
		}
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
