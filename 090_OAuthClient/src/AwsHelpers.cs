using System;
using System.Net;
using System.Text;
using System.Xml;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// StreamClient read as a document (CredentialRequestBase, AmazonAdoUtilsV2, PingFederateAuthenticator): made
	/// without a host, fed (Append) a whole document, which it keeps; Contains tells whether a path exists, SetTitle
	/// selects it (through the cursor: "/" and "//" the document, a relative path from the element selected), GetHint gives the selected element's text, GetNote its XML, GetAttributeCount the number of its child elements,
	/// and GetHeaderCount/GetHeaderName/GetHeaderData its attributes. A path is "/step/step..." from the document:
	/// a step with a prefix ("samlp:Response") matches the element's qualified name, one without its local name;
	/// "[n]" is the n-th child element (from 1), "name[n]" the n-th child of that name.
	/// </summary>
	internal partial class StreamClient
	{
		private string whole;
		private XmlDocument document;
		private string documentText;

		public StreamClient() : this(null)
		{
		}

		public bool Contains(string path) { return this.Find(path) != null; }

		public void SetTitle(string path)
		{
			string resolved = this.ResolveCursorPath(path);
			if (resolved == "/")
			{
				this.CursorSelect(resolved);
				return;
			}
			XmlElement element = this.Find(resolved);
			if (element == null)
			{
				throw new MIRORELException("XPath", "The XPath " + path + " was not found.");
			}
			this.cursorPath = resolved;
			this.selected = element;
			this.attributes.Clear();
			foreach (XmlAttribute attribute in element.Attributes)
			{
				if (attribute.Prefix != "xmlns" && attribute.Name != "xmlns")
				{
					this.attributes.Add(new[] { attribute.LocalName, attribute.Prefix, attribute.Value });
				}
			}
		}

		private XmlElement selected;

		public string GetHint() { return this.selected == null ? "" : this.selected.InnerText; }

		public string GetNote() { return this.selected == null ? "" : this.selected.OuterXml; }

		public int GetAttributeCount()
		{
			return this.ChildElements().Count;
		}

		private XmlElement Find(string path)
		{
			if (this.whole == null)
			{
				return null;
			}
			if (!object.ReferenceEquals(this.documentText, this.whole))
			{
				this.document = new XmlDocument();
				this.document.LoadXml(this.whole);
				this.documentText = this.whole;
			}
			XmlNode current = this.document;
			foreach (string step in path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string name = step;
				int position = 0;
				int bracket = step.IndexOf('[');
				if (bracket >= 0 && step.EndsWith("]"))
				{
					int.TryParse(step.Substring(bracket + 1, step.Length - bracket - 2), out position);
					name = step.Substring(0, bracket);
				}
				XmlElement next = null;
				int seen = 0;
				foreach (XmlNode child in current.ChildNodes)
				{
					XmlElement element = child as XmlElement;
					if (element == null || name.Length > 0 && !(name.IndexOf(':') >= 0 ? element.Name == name : element.LocalName == name))
					{
						continue;
					}
					seen++;
					if (position == 0 || seen == position)
					{
						next = element;
						break;
					}
				}
				if (next == null)
				{
					return null;
				}
				current = next;
			}
			return current as XmlElement;
		}
	}

	/// <summary>The short names that the AWS request builders (AssumeRoleProvider, GetSessionTokenProvider) use for the request settings, one line each.</summary>
	internal partial class HttpRequestSettings
	{
		public string qI() { return this.GetUrl(); }

		public void Tl(string url) { this.SetUrl(url); }

		public HeaderCollection Vq() { return this.GetHeaders(); }

		public void rj(string authorization) { this.SetAuthorization(authorization); }

		public void a(string name, string value) { this.SetHeader(name, value); }
	}

	/// <summary>The short names that the AWS and sign-in clients use for the JSON document and the HTTP request.</summary>
	internal partial class FormattedFileParser
	{
		/// <summary>Selects a path if it exists; whether it does.</summary>
		public bool t(string path)
		{
			if (!this.OT(path))
			{
				return false;
			}
			this.OU(path);
			return true;
		}

		/// <summary>Forgets the document.</summary>
		public void Dispose()
		{
			this.E(null);
			this.P();
		}
	}

	internal partial class HttpRequestProcessor
	{
		public void k() { this.Get(); }
	}

	/// <summary>The AWS and sign-in clients' text helpers.</summary>
	public static partial class StringUtil2
	{
		/// <summary>Base64 text decoded to UTF-8 text.</summary>
		public static string Es(string text) { return Encoding.UTF8.GetString(Convert.FromBase64String((text ?? "").Trim())); }

		/// <summary>HTML entities decoded.</summary>
		public static string Eh(string text) { return WebUtility.HtmlDecode(text); }

		/// <summary>Whether a value names an existing file.</summary>
		public static bool cG(string value) { return !Tk(value) && System.IO.File.Exists(value); }

		/// <summary>A token without its surrounding whitespace.</summary>
		public static string ET(string token) { return token == null ? null : token.Trim(); }

		/// <summary>Puts the error message and code paths on a request item (read by HttpRequestSettings.ConfigureRetry).</summary>
		public static void EB(MIRORELItem item, string[] messagePaths, string[] codePaths)
		{
			t(item, messagePaths, codePaths, new string[0], new string[0], null);
		}

		/// <summary>Puts the error message, code and retry paths, the retry values and the retry match on a request item.</summary>
		public static void t(MIRORELItem item, string[] messagePaths, string[] codePaths, string[] retryPaths, string[] retryValues, string match)
		{
			foreach (string path in messagePaths)
			{
				item.SetAttr("errormessagepath#", path);
			}
			foreach (string path in codePaths)
			{
				item.SetAttr("errorcodepath#", path);
			}
			foreach (string path in retryPaths)
			{
				item.SetAttr("errorretrypath#", path);
			}
			foreach (string value in retryValues)
			{
				item.SetAttr("errorretryvalue#", value);
			}
			if (!Tk(match))
			{
				item.SetAttr("retrymatch", match);
			}
		}

		/// <summary>A format with its values.</summary>
		public static string ut(string format, params object[] values) { return string.Format(System.Globalization.CultureInfo.InvariantCulture, format, values); }
	}
}

namespace OAuthClient
{
	/// <summary>The host that a StreamClient tells of the document it reads (SamlResponseScraper sets itself).</summary>
	internal partial class StreamClient
	{
		public void SetListener(IParserHost value) { this.host = value; }
	}

	/// <summary>
	/// SamlResponseScraper's names for the reader's events, one line each: an element's start is HandleInputTag
	/// (prefix, local name, namespace, empty), its end OnEndTag, text OnText. The scraper has no notice for the end
	/// of the document: it reads the SAMLResponse input as the element starts, so there is nothing to do there.
	/// </summary>
	internal sealed partial class SamlResponseScraper
	{
		public void OnStartElement(string namespaceUri, string qualifiedName, string elementName, bool isEmpty) { this.HandleInputTag(qualifiedName.IndexOf(':') > 0 ? qualifiedName.Substring(0, qualifiedName.IndexOf(':')) : "", elementName, namespaceUri, isEmpty); }

		public void OnEndElement(string namespaceUri, string qualifiedName, string elementName, bool isEmpty) { this.OnEndTag(elementName); }

		public void OnCharacters(string text) { this.OnText(text); }

		public void OnEndDocument(string text) { }
	}
}

namespace OAuthClient
{
	public static partial class StringUtil2
	{
		/// <summary>The values given, as a list.</summary>
		public static ItemList<string> Uq(params string[] values)
		{
			ItemList<string> list = new ItemList<string>();
			list.AddRange(values);
			return list;
		}
	}
}
