// The XML reader of the stream readers, called by XmlStream and XmlPathBase (DOMSearch's XPathReader,
// CredentialRequestBase, AmazonAdoUtilsV2 and FeedConfigReader name more of it): the XML twin of the
// JSON reader (FormattedFileParser). It is fed text (Append) or characters (WriteChars); once the parts make a whole
// document it reads it and tells its host (IParserHost; without one, the reader itself when it is one) of each element's start (with its attributes but the namespace
// declarations, read by GetHeaderCount and by index GetHeaderName (local name), GetHeaderValue (prefix) and GetHeaderData
// (value) while the start is told) and end, of its text, and of the end of the
// document; Clear forgets what was fed. Resolve takes the settings "name=value": PreserveWhitespace (whitespace-only
// text is told only with it), the others (CacheContent, Charset, StringProcessingOptions, DisableEvalEntityEvent) as
// they stand: the text is read as characters and given decoded.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace OAuthClient
{
	/// <summary>The events of an XML document read by a StreamClient, under XmlStream's names.</summary>
	internal interface IParserHost
	{
		void OnStartElement(string namespaceUri, string qualifiedName, string elementName, bool isEmpty);

		void OnEndElement(string namespaceUri, string qualifiedName, string elementName, bool isEmpty);

		void OnCharacters(string text);

		void OnEndDocument(string text);
	}

	internal partial class StreamClient
	{
		private IParserHost host;
		private readonly StringBuilder pending = new StringBuilder();
		private readonly List<string[]> attributes = new List<string[]>();
		private bool preserveWhitespace;
		private bool blocking;
		private bool compression;

		public StreamClient(IParserHost host)
		{
			this.host = host;
		}

		/// <summary>Whether the reader waits for its input (kept for the callers; the input is always what was fed).</summary>
		public void SetBlocking(bool value) { this.blocking = value; }

		/// <summary>Whether the input is compressed (kept for the callers; the fed text is read as it stands).</summary>
		public void SetCompression(bool value) { this.compression = value; }

		/// <summary>A setting "name=value" of the reader; "" when taken.</summary>
		public string Resolve(string setting)
		{
			SettingReader reader = new SettingReader(setting);
			if (reader.a("XContents") && reader.P())
			{
				return this.selected == null ? "" : this.selected.InnerXml;
			}
			if (reader.a("PreserveWhitespace"))
			{
				if (reader.P())
				{
					return this.preserveWhitespace ? "True" : "False";
				}
				this.preserveWhitespace = reader.l();
			}
			return "";
		}

		/// <summary>Forgets what was fed.</summary>
		public void Clear()
		{
			this.pending.Clear();
			this.attributes.Clear();
		}

		public void WriteChars(char[] buffer, int offset, int count)
		{
			this.pending.Append(buffer, offset, count);
			this.ReadIfWhole();
		}

		public void Append(string text)
		{
			this.pending.Append(text);
			this.ReadIfWhole();
		}

		/// <summary>The number of attributes of the element whose start is being told.</summary>
		public int GetHeaderCount() { return this.attributes.Count; }

		/// <summary>An attribute's local name.</summary>
		public string GetHeaderName(int index) { return this.attributes[index][0]; }

		/// <summary>An attribute's namespace prefix ("" without one).</summary>
		public string GetHeaderValue(int index) { return this.attributes[index][1]; }

		/// <summary>An attribute's value.</summary>
		public string GetHeaderData(int index) { return this.attributes[index][2]; }

		/// <summary>Frees what the reader holds (what was fed).</summary>
		public void Dispose() { this.Clear(); }

		/// <summary>Reads the fed text when it makes a whole document (the gathering then starts again); a part waits for the rest.</summary>
		private void ReadIfWhole()
		{
			string text = this.pending.ToString();
			try
			{
				using (XmlReader probe = XmlReader.Create(new StringReader(text), this.Settings()))
				{
					while (probe.Read())
					{
					}
				}
			}
			catch (XmlException ex)
			{
				if (ex.Message.Contains("end of file") || ex.Message.Contains("Root element is missing"))
				{
					return;
				}
				this.pending.Clear();
				throw new MelmeTro.MIRORELException("XmlParser", "Invalid XML: " + ex.Message);
			}
			this.pending.Clear();
			this.whole = text;
			this.host = this.host ?? this as IParserHost;
			if (this.host != null)
			{
				this.Tell(text);
			}
		}

		private XmlReaderSettings Settings()
		{
			return new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, IgnoreWhitespace = !this.preserveWhitespace, IgnoreComments = true, IgnoreProcessingInstructions = true };
		}

		private void Tell(string text)
		{
			using (XmlReader reader = XmlReader.Create(new StringReader(text), this.Settings()))
			{
				while (reader.Read())
				{
					switch (reader.NodeType)
					{
					case XmlNodeType.Element:
						string uri = reader.NamespaceURI;
						string qualified = reader.Name;
						string local = reader.LocalName;
						bool empty = reader.IsEmptyElement;
						this.attributes.Clear();
						if (reader.MoveToFirstAttribute())
						{
							do
							{
								if (reader.Prefix != "xmlns" && reader.Name != "xmlns")
								{
									this.attributes.Add(new[] { reader.LocalName, reader.Prefix, reader.Value });
								}
							}
							while (reader.MoveToNextAttribute());
							reader.MoveToElement();
						}
						this.host.OnStartElement(uri, qualified, local, empty);
						this.attributes.Clear();
						if (empty)
						{
							this.host.OnEndElement(uri, qualified, local, true);
						}
						break;
					case XmlNodeType.EndElement:
						this.host.OnEndElement(reader.NamespaceURI, reader.Name, reader.LocalName, false);
						break;
					case XmlNodeType.Text:
					case XmlNodeType.CDATA:
					case XmlNodeType.SignificantWhitespace:
					case XmlNodeType.Whitespace:
						this.host.OnCharacters(reader.Value);
						break;
					}
				}
			}
			this.host.OnEndDocument("");
		}
	}
}
