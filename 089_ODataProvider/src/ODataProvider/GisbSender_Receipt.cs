/*
 * Holds small configuration subclasses and ReceiptMessage, which breaks a returned receipt into
 * its parts. The internal constructor can first undo a Content-Encoding, then parses the MIME
 * message. A multipart/signed envelope is replaced by its first part, and its protocol parameter
 * is recorded. The first text/ part and the first message/disposition-notification part are then
 * kept as text. The notification text is parsed as headers to read Received-Content-MIC and
 * Original-Message-ID. The five-argument constructor instead takes values that are already split
 * and only parses the header list.
 */
namespace ODataProvider
{
	using System;
	
	internal sealed class ReceiverSettings : EdiInterchangeWriter
	{
		public ReceiverSettings(object owner, object context) : base(owner, context)
		{
			this.na(5);
		}
	}
	
	internal sealed class LoopSegment : ElementSpec
	{
		public LoopSegment() : base()
		{
			this.N(3);
			this.C("*");
		}
		
		/// <summary>
		/// The name comes from the first TC entry when Tf(0) holds, otherwise from the first y
		/// entry when C() is positive. It is "" when neither is available, and ToString and
		/// BuildLoopNode build on this result.
		/// </summary>
		public override string GetElementName()
		{
			if (this.Tf(0))
			{
				return this.TC(0).GetElementName();
			}
			if (this.C() > 0)
			{
				return this.y(0).GetElementName();
			}
			return "";
		}
		
		public override string ToString()
		{
			return "{ " + this.GetElementName() + "[" + this.K() + "," + this.g() + "] }";
		}
		
		/// <summary>
		/// Emits a loop element whose name, minOccurs and maxOccurs attributes come from u(), K()
		/// and g(), and passes it to TP before returning it.
		/// </summary>
		public override XmlNode BuildLoopNode()
		{
			ObjectList2 attributes = new ObjectList2();
			attributes.Add(XmlFactory.A("name", this.u()));
			attributes.Add(XmlFactory.W("minOccurs", this.K()));
			attributes.Add(XmlFactory.W("maxOccurs", this.g()));
			XmlNode node;
			node = XmlFactory.K("loop", attributes, "");
			this.TP(node);
			return node;
		}
	}
	
	internal sealed class ReceiptMessage : AmqpObject
	{
		private bool isSigned;
		private string receiptText = "";
		private string textPart = "";
		private string receivedMic = "";
		private string originalMessageId = "";
		private string mimeHeaders = "";
		private byte[] body = EmptyBytes.I;
		private string partContentType = "";
		private string signatureProtocol = "";
		private ObjectList2 headerItems = new ObjectList2();
		
		public ReceiptMessage()
		{
		}
		
		/// <summary>
		/// Content-Encoding is undone only when decode is set and the header text passes the ia
		/// check. On success the encoding header is dropped and Content-Length is rewritten to the
		/// decoded size. For example, 1200 encoded bytes that decode to 4800 make Content-Length
		/// 4800.
		/// </summary>
		internal ReceiptMessage(string headers, byte[] bodyBytes, bool decode)
		{
			if (decode && !StringHelper.ia(headers))
			{
				ObjectList2 headerList;
				headerList = new ObjectList2();
				HttpHeaders.N(headerList, headers);
				HttpHeader header = HttpHeaders.d(headerList, "Content-Encoding");
				if (header != null)
				{
					MemoryOutputStream decoded = new MemoryOutputStream();
					if (Uri.C(bodyBytes, header.C(), decoded))
					{
						bodyBytes = decoded.i();
						headerList.JM(header);
						header = HttpHeaders.d(headerList, "Content-Length");
						if (header != null)
						{
							header.N("" + bodyBytes.Length);
						}
						
						headers = HttpHeaders.m(headerList);
					}
				}
			}
			
			this.mimeHeaders = headers;
			this.body = bodyBytes;
			MimeMessage message = new MimeMessage(null, new object());
			message.Bj(this.mimeHeaders);
			message.Z(this.body);
			message.IY();
			this.mimeHeaders = message.ID();
			this.headerItems.Clear();
			this.headerItems.AddRange(message.Ip());
			string lowerHeaders = this.mimeHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			// Signing is detected by a substring test on the lower-cased headers, so any mention
			// of multipart/signed counts.
			this.isSigned = lowerHeaders.IndexOf("multipart/signed", StringComparison.Ordinal) != - 1;
			if (this.isSigned)
			{
				this.signatureProtocol = "";
				ObjectList2 signedHeaders = new ObjectList2();
				HttpHeaders.N(signedHeaders, this.mimeHeaders);
				string contentTypeValue;
				contentTypeValue = CmsEnvelope.K(signedHeaders, "Content-Type");
				string parameterText;
				// Parameters are read from after the first ";" of Content-Type. If several of them
				// name protocol, the last one wins.
				parameterText = StringHelper.Sy(contentTypeValue, contentTypeValue.IndexOf(";", StringComparison.Ordinal) + 1);
				ObjectList2 parameters = HeaderParameter.N(parameterText);
				for (int index = 0; index < parameters.Count; index++)
				{
					HeaderParameter parameter = (HeaderParameter) parameters[index];
					if (parameter.A("protocol"))
					{
						this.signatureProtocol = parameter.m();
					}
				}
				
				// The message is reparsed from its first part, so the later part searches look
				// inside the signed content and not at the signature.
				Adapter signedPart = message.Bx(0);
				message.Bj(signedPart.Z());
				message.Z(signedPart.QQ());
				message.IY();
			}
			
			int partIndex = 0;
			for (; partIndex < message.YO().Count; partIndex++)
			{
				message.R(partIndex);
			}
			
			// Only the first matching part of each type is kept. When none matches, the field
			// keeps its default "".
			int textIndex = 0;
			for (; textIndex < message.YO().Count; textIndex++)
			{
				if (message.Bx(textIndex).B().ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("text/", StringComparison.Ordinal))
				{
					this.textPart = StringHelper.WN(message.Bx(textIndex).QQ());
					break;
				}
			}
			
			for (int notificationIndex = 0; notificationIndex < message.YO().Count; notificationIndex++)
			{
				if (message.Bx(notificationIndex).B().ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("message/disposition-notification"))
				{
					this.receiptText = StringHelper.WN(message.Bx(notificationIndex).QQ());
					break;
				}
			}
			
			ObjectList2 receiptFields = new ObjectList2();
			HttpHeaders.N(receiptFields, this.receiptText);
			this.receivedMic = CmsEnvelope.K(receiptFields, "Received-Content-MIC");
			string messageId;
			messageId = CmsEnvelope.K(receiptFields, "Original-Message-ID");
			int start = 0;
			int end = messageId.Length;
			if (messageId.StartsWith("<", StringComparison.Ordinal))
			{
				start++;
			}
			
			if (messageId.StartsWith("<", StringComparison.Ordinal))
			{
				end--;
			}
			
			this.originalMessageId = StringHelper.Mc(messageId, start, end);
		}
		
		/// <summary>
		/// Skips MIME parsing, so isSigned, signatureProtocol and originalMessageId keep their
		/// defaults.
		/// </summary>
		public ReceiptMessage(string headers, byte[] bodyBytes, string receipt, string text, string mic)
		{
			this.mimeHeaders = headers;
			this.body = bodyBytes;
			this.receiptText = receipt;
			this.textPart = text;
			this.receivedMic = mic;
			this.ParseHeaders();
		}
		
		public string GetMimeHeaders()
		{
			return this.mimeHeaders;
		}
		
		public byte[] GetBodyBytes()
		{
			return this.body;
		}
		
		public string GetReceiptText()
		{
			return this.receiptText;
		}
		
		public string GetOriginalMessageId()
		{
			return this.originalMessageId;
		}
		
		public bool IsSigned()
		{
			return this.isSigned;
		}
		
		public string GetSignatureProtocol()
		{
			return this.signatureProtocol;
		}
		
		public void SetPartContentType(string value)
		{
			this.partContentType = value;
		}
		
		public string GetPartContentType()
		{
			return this.partContentType;
		}
		
		/// <summary>
		/// headerItems is cleared first so that repeated calls do not pile up entries, and it stays
		/// empty when the ia check rejects the header text.
		/// </summary>
		private void ParseHeaders()
		{
			this.headerItems.Clear();
			if (StringHelper.ia(this.mimeHeaders))
			{
				return;
			}
			
			HttpHeaders.N(this.headerItems, this.mimeHeaders);
		}
	}
}
