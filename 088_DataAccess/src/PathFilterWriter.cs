/*
 * Follows a stream of XML events and collects the text of elements whose path passes a configured
 * filter. PathBuffer holds the open element names as "/a/b/c". StartElement extends that path and
 * turns on Captured when a filter in paths matches. Escaped and raw text then collect in
 * ContentBuffer, and the next EndElement stores them under the current path in values. Start and
 * end calls must pair with the same names, because the path is trimmed by length.
 */
using System;

namespace DataAccess
{
	internal partial class PathFilterWriter : IXmlHandler
	{
		public virtual void StartElement(string uri, string text, string qualifiedName, bool isEmpty)
		{
			text = this.StripPrefix(text);
			this.PathBuffer.Append("/").Append(text);
			string path = this.PathBuffer.ToString();
			// The loop stops at the first matching filter; if none matches, Captured keeps its
			// earlier value.
			foreach (object filter in this.paths)
			{
				if (StringSlicer.o((string)filter, path))
				{
					this.Captured = true;
					return;
				}
			}
		}

		public virtual void EndElement(string uri, string localName, string qualifiedName, bool isEmpty)
		{
			localName = this.StripPrefix(localName);
			if (this.Captured)
			{
				try
				{
					string text = this.PathBuffer.ToString();
					// Repeated captures at one path share one list, so two captured /a/b elements
					// give a list of two strings.
					if (this.values.ContainsKey(text))
					{
						this.values.J(text).Add(this.ContentBuffer.ToString());
					}
					else
					{
						ItemList<string> list = new ItemList<string>();
						list.Add(this.ContentBuffer.ToString());
						this.values.x(text, list);
					}
				}
				finally
				{
					// Capture turns off and a fresh buffer starts even if storing the value
					// throws.
					this.Captured = false;
					this.ContentBuffer = new TextBuffer();
				}
			}
			// Removes "/" plus the name from the end, so closing b on "/a/b" leaves "/a".
			int length = this.PathBuffer.GetLength() - (localName.Length + 1);
			this.PathBuffer.SetLength(length);
		}

		public void WriteEscapedText(string value)
		{
			if (this.Captured)
			{
				try
				{
					this.ContentBuffer.Append(StringUtil.aU(value));
				}
				catch (Exception ex)
				{
					// A failed conversion is recorded in ErrorText and does not stop the stream.
					this.ErrorText.Append(StringUtil.sw(ex));
				}
			}
		}

		public void WriteComment(string text)
		{
		}

		public void WriteCData(string text)
		{
		}

		public void WriteCharEntity(int i, string value)
		{
		}

		public void WriteDocType(string text, string[] values)
		{
		}

		public void WriteProcessingInstruction(string text)
		{
		}

		public void WriteWhitespace(string text)
		{
		}

		public void WriteEntityReference(string text)
		{
		}

		public void WriteRawValue(string text, string text2)
		{
			if (this.Captured)
			{
				this.ContentBuffer.Append(text2);
			}
		}

		public void WriteAttributeValue(string text, string text2)
		{
		}

		public PathFilterWriter()
		{
		}

		protected internal string StripPrefix(string name)
		{
			int position = name.IndexOf(':');
			if (position > -1)
			{
				return StringSlicer.T(name, position + 1);
			}
			return name;
		}

		protected internal TextBuffer PathBuffer = new TextBuffer();

		protected internal TextBuffer ContentBuffer = new TextBuffer();

		protected internal TextBuffer ErrorText = new TextBuffer();

		private ItemList<string> paths = new ItemList<string>();

		private KeyValueMap<string, ItemList<string>> values = new KeyValueMap<string, ItemList<string>>();

		private string encoding = "utf-8";

		protected internal bool Captured;
	}
}
