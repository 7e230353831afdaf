/*
 * Feeds XML text to the XmlTextParser base one character at a time, copying each character into
 * textBuffer, and uses element depth to cut the stream into pieces for the XmppClient. When the
 * opening stream element starts, the text collected so far goes to HandleStreamStart. Each
 * completed direct child of the stream goes to ProcessIncomingXml, and the text at the stream's
 * close goes to HandleStreamEnd. Without a client, no text is collected and element events are
 * ignored.
 */
namespace DataAccess
{
	internal sealed class StreamHandler : XmlTextParser
	{
		private XmppClient client;

		// depth of the currently open elements

		private int depth;
		private TextBuffer2 textBuffer;
		public StreamHandler(XmppClient client, object state) : base(null, state)
		{
			SetCacheContent(false);
			this.client = client;
			if (client != null)
			{
				textBuffer = new TextBuffer2();
			}
		}

		public override void AppendString(string text)
		{
			if (text == null || text.Length == 0)
			{
				return;
			}
			// Each character is added to textBuffer and then passed to the base parser on its own,
			// followed by J(), so textBuffer holds exactly the characters passed so far.
			for (int i = 0; i < text.Length; i++)
			{
				char ch = text[i];
				if (textBuffer != null)
				{
					textBuffer.Py(ch);
				}
				base.AppendString(StringUtil2.o(text, i, i + 1));
				((EmptyBytes)this).J();
			}
		}

		public override void FinishParsing()
		{
			// Resets depth and the collected text so that a new stream starts from depth 0.
			depth = 0;
			if (textBuffer != null)
			{
				textBuffer.g(0);
			}
			base.FinishParsing();
		}

		// retrieve the collected text and reset the collector
		private string TakeText()
		{
			string text = textBuffer.S();
			textBuffer.g(0);
			return text;
		}
		public override void OnStartElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			if (this.client != null)
			{
				// At depth 0, the element must be stream in the streams namespace; a mismatch is
				// passed to vQ as code 603 before HandleStreamStart is called.
				if (depth == 0)
				{
					if (!StringUtil2.Gd(localName, "stream") || !StringUtil2.Gd(namespaceUri, "http://etherx.jabber.org/streams"))
					{
						string message = "XML data is invalid: expected \"stream\" open tag but found \"" + localName + "\".";
						this.vQ(new EdiException(603, message));
					}
					this.client.HandleStreamStart(this.TakeText());
				}
				depth++;
			}
		}
		public override void OnEndElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			if (this.client != null)
			{
				// Depth is lowered first, so 0 means the stream element itself closed and 1 means
				// a direct child of the stream closed. For example, after the stream opens (depth
				// 1), a child opens (depth 2) and then closes, leaving depth 1, so its text goes
				// to ProcessIncomingXml.
				depth--;
				if (depth == 0)
				{
					if (!StringUtil2.Gd(localName, "stream") || !StringUtil2.Gd(namespaceUri, "http://etherx.jabber.org/streams"))
					{
						string message = "XML data is invalid: expected \"stream\" close tag but found \"" + localName + "\".";
						this.vQ(new EdiException(603, message));
						// With raw names, the local name can arrive as the prefixed stream:stream,
						// which fails the check above; vQ is then called again with null.
						if (useRawNames && StringUtil2.Gd(localName, "stream:stream"))
						{
							this.vQ(null);
						}
					}
					this.client.HandleStreamEnd(this.TakeText());
					return;
				}
				if (depth == 1)
				{
					this.client.ProcessIncomingXml(this.TakeText());
				}
			}
		}
	}
}
