using System;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// A document's place as the SharePoint document operations name it (AddDocument, CheckOutDocument, CopyDocument,
	/// DeleteDocument, DiscardCheckOut, DownloadDocumentOperation, UploadFile; held by no part):
	/// name the site URL, value the library (o, folder and library: the callers' names for it), kind the file's path in
	/// the library. A path given as a full URL names its own site: it is cut at the library's name (CopyDocument asks for
	/// the library when the new name is a URL of another site), the site before it, the path after it; an escaped URL
	/// ("Shared%20Documents") is cut once unescaped. A library whose title is not its URL name (the default "Documents" at
	/// "Shared Documents") is not found in a URL by its title: the path then stays the full URL.
	/// </summary>
	internal static partial class RequestDispatcher
	{
		public static XmlAttributeInfo o(string siteUrl, string library, string path)
		{
			string site = siteUrl;
			if (!StringUtil2.Tk(path) && !StringUtil2.Tk(library) && path.StartsWith("http", StringComparison.OrdinalIgnoreCase))
			{
				string marker = "/" + library.Trim('/') + "/";
				string url = path.IndexOf(marker, StringComparison.OrdinalIgnoreCase) > 0 ? path : Uri.UnescapeDataString(path);
				int at = url.IndexOf(marker, StringComparison.OrdinalIgnoreCase);
				if (at > 0)
				{
					site = url.Substring(0, at + 1);
					path = url.Substring(at + marker.Length);
				}
			}
			return new XmlAttributeInfo(site, library, path);
		}

		public static XmlAttributeInfo ParseFileLocation(string siteUrl, string library, string path) { return o(siteUrl, library, path); }

		public static XmlAttributeInfo loadAttachmentSettings(string siteUrl, string library, string path) { return o(siteUrl, library, path); }
	}

	internal partial class XmlAttributeInfo
	{
		public string o { get { return this.value; } }

		public string folder { get { return this.value; } }

		public string library { get { return this.value; } }
	}

	internal abstract partial class IConnection
	{
		public void RecordOperation(string kind, string operation) { this.D(kind, operation); }
	}

	public static partial class StringUtil2
	{
		/// <summary>The file service of a script's context ("file.service"), as FileReadOperation takes it.</summary>
		public static MIRORELFileService getFileProvider(MIRORELContext context) { return (MIRORELFileService)context.GetService("file.service"); }
	}
}
