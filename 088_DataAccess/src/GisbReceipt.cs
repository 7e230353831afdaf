/*
 * Parses a received GISB receipt from its header text and body bytes, and can decompress the body
 * first. The body is parsed as a MIME message. A multipart/signed receipt records its protocol
 * parameter and is narrowed to its first part. The first text part and the
 * disposition-notification part are then extracted, and the MIC and original message ID are read
 * from the disposition text.
 */
using System;
using System.Data;
using System.Text;

namespace DataAccess {
  internal sealed class GisbReceipt : BaseCommand
{
	private bool isSigned;

	private string dispositionText = "";

	private string textContent = "";

	private string receivedMic = "";

	private string originalMessageId = "";

	private string headers = "";

	private byte[] content = ByteConstants.f;

	private string signatureLabel = "";

	private string protocol = "";

	private ObjectList3 headerList = new ObjectList3();

	public GisbReceipt() : base()
	{
	}

	/// <summary>
	/// When uncompress is set and a Content-Encoding header is present, the body is decompressed
	/// first. On success the Content-Encoding header is removed, Content-Length is rewritten to the
	/// new byte count and the header text is rebuilt. A failed decompression leaves the headers and
	/// bytes unchanged.
	/// </summary>
	internal GisbReceipt(string val, byte[] ab, bool uncompress) : base()
	{
		if (uncompress && !StringUtil2.TQ(val))
		{
			ObjectList3 headerItems = new ObjectList3();
			HeaderParser2.Y(headerItems, val);
			CommandLine2 header = HeaderParser2.U(headerItems, "Content-Encoding");
			if (header != null)
			{
				MemoryOutputStream output = new MemoryOutputStream();
				if (As2Sender.DecompressPayload(ab, header.GetText(), output))
				{
					ab = output.T();
					headerItems.re(header);
					header = HeaderParser2.U(headerItems, "Content-Length");
					if (header != null)
					{
						header.SetText(ab.Length + "");
					}
					val = HeaderParser2.M(headerItems);
				}
			}
		}
		headers = val;
		content = ab;
		MultipartMessage message = new MultipartMessage(null, new object());
		message.SetContentDescription(headers);
		message.SetBodyBytes(content);
		message.ProcessBytesSource();
		// From here on, headers holds the parsed message's content type, not the full header text
		// that was passed in.
		headers = message.GetContentType();
		headerList.Clear();
		headerList.AddRange(message.GetHeaders());
		isSigned = headers.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("multipart/signed", System.StringComparison.Ordinal) != -1;
		if (isSigned)
		{
			protocol = "";
			ObjectList3 signedHeaders = new ObjectList3();
			HeaderParser2.Y(signedHeaders, headers);
			string typeValue = CmsMessage.S(signedHeaders, "Content-Type");
			// When the Content-Type value has no ';', IndexOf gives -1, so the whole value is
			// parsed as parameters. If several protocol parameters appear, the last one found
			// wins.
			ObjectList3 parameters = OptionPair.ParseParameters(StringUtil2.GO(typeValue, typeValue.IndexOf(";", System.StringComparison.Ordinal) + 1));
			for (int i = 0; i < parameters.Count; i++)
			{
				OptionPair parameter = (OptionPair) parameters[i];
				if (parameter.MatchesKey("protocol"))
				{
					protocol = parameter.GetValue();
				}
			}
			// The signed body is re-parsed in place: part 0 of the multipart/signed message
			// becomes the message whose parts are searched below.
			MimeEntity signedPart = message.GetPart(0);
			message.SetContentDescription(signedPart.GetHeaderText());
			message.SetBodyBytes(signedPart.GetData());
			message.ProcessBytesSource();
		}
		for (int i = 0; i < message.GetParts().Count; i++)
		{
			message.GetPartData(i);
		}
		for (int i = 0; i < message.GetParts().Count; i++)
		{
			if (message.GetPart(i).GetContentType().ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("text/", System.StringComparison.Ordinal))
			{
				textContent = StringUtil2.xh(message.GetPart(i).GetData());
				break;
			}
		}
		for (int i = 0; i < message.GetParts().Count; i++)
		{
			if (message.GetPart(i).GetContentType().ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("message/disposition-notification"))
			{
				dispositionText = StringUtil2.xh(message.GetPart(i).GetData());
				break;
			}
		}
		// Received-Content-MIC and Original-Message-ID are read as header fields of the
		// disposition text.
		ObjectList3 dispositionHeaders = new ObjectList3();
		HeaderParser2.Y(dispositionHeaders, dispositionText);
		receivedMic = CmsMessage.S(dispositionHeaders, "Received-Content-MIC");
		string messageId = CmsMessage.S(dispositionHeaders, "Original-Message-ID");
		int start = 0;
		int end = messageId.Length;
		if (messageId.StartsWith("<", System.StringComparison.Ordinal))
		{
			start++;
		}
		if (messageId.StartsWith("<", System.StringComparison.Ordinal))
		{
			end--;
		}
		originalMessageId = StringUtil2.o(messageId, start, end);
	}

	/// <summary>
	/// Builds a receipt from pieces that were already extracted, without parsing a MIME body. Only
	/// the header text is split into headerList; protocol, isSigned and originalMessageId keep
	/// their defaults.
	/// </summary>
	public GisbReceipt(string val, byte[] ab, string bodyTx, string textValue, string micValue) : base()
	{
		headers = val;
		content = ab;
		dispositionText = bodyTx;
		textContent = textValue;
		receivedMic = micValue;
		LoadHeaderList();
	}

	public string GetHeaders()
	{
		return headers;
	}

	public byte[] GetContent()
	{
		return content;
	}

	public string GetDispositionText()
	{
		return dispositionText;
	}

	public string GetOriginalMessageId()
	{
		return originalMessageId;
	}

	public bool IsSignedMessage()
	{
		return isSigned;
	}

	public string GetProtocol()
	{
		return protocol;
	}

	public void SetSignatureLabel(string val)
	{
		signatureLabel = val;
	}

	public string GetSignatureLabel()
	{
		return signatureLabel;
	}

	private void LoadHeaderList()
	{
		this.headerList.Clear();
		if (StringUtil2.TQ(headers))
		{
			return;
		}
		HeaderParser2.Y(this.headerList, headers);
	}

}
}
