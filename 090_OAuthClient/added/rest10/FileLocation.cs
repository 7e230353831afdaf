using System;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// A document's place as the SharePoint document operations name it (AddDocument, CheckOutDocument, CopyDocument,
	/// DeleteDocument, DiscardCheckOut, DownloadDocumentOperation, UploadFile; held by no part, written from its callers):
	/// name the site URL, value the library (o, folder and library: the callers' names for it), kind the file's path in
	/// the library. A path given as a full URL names its own site: it is cut at the library's name (CopyDocument asks for
	/// the library when the new name is a URL of another site), the site before it, the path after it.
	/// </summary>
	internal static partial class RequestDispatcher
	{
		public static XmlAttributeInfo o(string siteUrl, string library, string path)
		{
			string site = siteUrl;
			if (!StringUtil2.Tk(path) && !StringUtil2.Tk(library) && path.StartsWith("http", StringComparison.OrdinalIgnoreCase))
			{
				string marker = "/" + library.Trim('/') + "/";
				int at = path.IndexOf(marker, StringComparison.OrdinalIgnoreCase);
				if (at > 0)
				{
					site = path.Substring(0, at + 1);
					path = path.Substring(at + marker.Length);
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

namespace OAuthClient
{
	internal static partial class RequestDispatcher
	{
		/// <summary>
		/// A calculated column's result type (GetList's ResultType, a SharePoint field type name) in the words of FieldTypeNames,
		/// as GetListFields, GetListColumns' twin, writes the result type of its calculated fields: "Number" gives "number"; a
		/// name it does not hold gives "text", as FieldTypeNames does for a type it does not hold; none stays none.
		/// </summary>
		public static string k(string resultType)
		{
			if (StringUtil2.Tk(resultType))
			{
				return "";
			}
			for (int i = 0; i <= 33; i++)
			{
				if (StringUtil2.kC(FieldTypeNames.GetFieldTypeName(i), resultType))
				{
					return FieldTypeNames.GetFieldTypeName(i);
				}
			}
			return "text";
		}
	}
}
