using System;
using System.IO;
using System.Text;

namespace DataAccess
{
	internal abstract partial class EbmsEdiComponent
	{
		// IEbmsEngine under this component's names, matched by shape: the processor's decrypting key is asked with
		// OnSigningCertificateNeeded (it sets the processor's EncryptionCert), the signer's key told with
		// OnEncryptionCertificateNeeded (it sets SignerCert), a UsernameToken checked with OnTokenEvent, a log line WriteLog
		void IEbmsEngine.NZ(string issuer, string serial, string keyId, string algorithm) { OnSigningCertificateNeeded(issuer, serial, keyId, algorithm); }

		void IEbmsEngine.yO(string issuer, string serial, string keyId, byte[] certificate) { OnEncryptionCertificateNeeded(issuer, serial, keyId, certificate); }

		void IEbmsEngine.yX(string user, string[] passwords, string passwordType, bool[] results) { OnTokenEvent(user, passwords, passwordType, results); }

		void IEbmsEngine.Qd(string level, string text) { WriteLog(level, text); }

		// AS2Sender's constructor sets SetHttpVersion("1.1") and SetUserAgent("IPWorks EDI AS2Sender Component - ...") where
		// this one sets SetVersion("1.1") and SetAbout("IPWorks EDI <name> Component - ...")
		public void SetVersion(string value) { SetHttpVersion(value); }

		public void SetAbout(string value) { SetUserAgent(value); }
	}

	internal sealed partial class SoapSecurityProcessor
	{
		// A "Name=value" setting of the processor (EbmsEdiComponent hands its debug settings on), as CmsMessage.Config
		public string Config(string setting) { return Qj(new SettingRequest(setting)); }
	}

	internal static partial class EbmsHelper
	{
		// BuildReceipt's and ParsePullRequest's names
		public static string GetAttribute(EdiDocumentNode node, string name) { return q(node, name); }

		public static string Canonicalize(string xml, string selector, string algorithm, string prefixes) { return D(xml, selector, algorithm, prefixes); }

		// SoapSecurityProcessor's x with its ancestors' namespaces (inherit); the last flag is not read: no caller or twin tells it
		public static string CanonicalizeReference(string xml, string selector, string algorithm, string prefixes, bool inherit, bool unused)
		{
			return x(xml, selector, algorithm, prefixes, inherit);
		}

		// The local part of a Message-ID (As2Sender's NewUniqueId)
		public static string NewUniqueId() { return StringUtil2.NewUniqueId(); }
	}

	internal partial class ObjectList2
	{
		// The list cut or padded with nulls to count entries (SetWsseHeaderPayloadNodesCount, then SetAt by index)
		public void Resize(int count)
		{
			if (count < Count)
			{
				RemoveRange(count, Count - count);
			}
			while (Count < count)
			{
				Add(null);
			}
		}
	}

	internal static partial class HeaderParser2
	{
		// AS2Receiver's Get/SetRequestHeaders over its header list: FormatHeaders, and ParseHeaders into the emptied list
		public static string GetText(ObjectList2 headers) { return FormatHeaders(headers); }

		public static void SetText(ObjectList2 headers, string text)
		{
			headers.Clear();
			ParseHeaders(headers, text);
		}
	}

	internal partial class DigestNameResolver
	{
		// MapDigestName: a hash name as its DigestMethod URI (the ConcatKDF digest given by name)
		public void Resolve(string name, ByteBuffer2 result) { MapDigestName(name, result); }
	}

	internal sealed partial class ByteBuffer2
	{
		public string GetString() { return f(); }
	}

	internal partial class TempFile
	{
		// The payload folder's path checked before files are written under it (GetFullPath throws for an invalid one)
		public void ValidateAccess()
		{
			try
			{
				Pw();
			}
			catch (Exception e) when (e is ArgumentException || e is NotSupportedException || e is PathTooLongException)
			{
				throw new EdiException(1204, "Invalid path: " + e.Message);
			}
		}

		// Ph: the file created, false when it exists or cannot be
		public bool CreateNew() { return Ph(); }

		// Ps: the folder's entries
		public TempFile[] ListFiles() { return Ps(); }
	}

	internal sealed partial class GzipDecompressStream
	{
		// The entry's file name before a header is read (ReadHeader sets the one the header holds)
		public void SetFileName(string value) { fileName = value ?? ""; }
	}

	/// <summary>
	/// XmlEmitter as BuildReceipt writes the receipt with it: StartElement (a name with its prefix and the namespace it
	/// declares), WriteRaw (text kept as is), EndElement, Finish (the open elements closed), GetOutput (UTF-8); n/f
	/// (SetLineBreak/SetIndent) put a line break and the indentation per level before each tag.
	/// </summary>
	internal sealed partial class XmlEmitter
	{
		private readonly StringBuilder output = new StringBuilder();
		private readonly System.Collections.Generic.Stack<string> open = new System.Collections.Generic.Stack<string>();

		public void SetIndent(string value) { f(value); }

		public void SetLineBreak(string value) { n(value); }

		private void NewLine()
		{
			if (output.Length > 0)
			{
				output.Append(lineBreak);
			}
			for (int i = 0; i < open.Count; i++)
			{
				output.Append(indentation);
			}
		}

		public void StartElement(string name, string ns)
		{
			NewLine();
			int colon = name.IndexOf(':');
			string declaration = colon < 0 ? "xmlns" : "xmlns:" + name.Substring(0, colon);
			output.Append('<').Append(name);
			if (!string.IsNullOrEmpty(ns))
			{
				output.Append(' ').Append(declaration).Append("=\"").Append(System.Security.SecurityElement.Escape(ns)).Append('"');
			}
			output.Append('>');
			open.Push(name);
		}

		public void WriteRaw(string text) { output.Append(text); }

		public void EndElement()
		{
			string name = open.Pop();
			output.Append("</").Append(name).Append('>');
		}

		public void Finish()
		{
			while (open.Count > 0)
			{
				EndElement();
			}
		}

		public byte[] GetOutput() { return Encoding.UTF8.GetBytes(output.ToString()); }
	}

	internal static partial class StringUtil2
	{
		// EbmsEdiComponent's receipt body: bytes as UTF-8 text, as xE
		public static string FromUtf8(byte[] data) { return xE(data); }
	}

	internal static class HtmlAttributeHasName
	{
		// ReadAttribute's name test (R: the name or its local name)
		public static bool HasName(this HtmlAttribute attribute, string name) { return attribute.R(name); }
	}
}
