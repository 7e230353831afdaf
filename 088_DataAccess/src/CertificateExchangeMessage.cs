using System;
using System.IO;
using System.Data;
namespace DataAccess {
	internal sealed class CertificateExchangeMessage {
		private ByteBuffer2 requestId = new ByteBuffer2();
		private ByteBuffer2 tradingPartnerName = new ByteBuffer2();
		private ByteBuffer2 messageOriginated = new ByteBuffer2();
		private ObjectList3 certificates = new ObjectList3();
		private bool trustEnabled = true;

		public CertificateExchangeMessage() {
		}

		public string GetRequestId() {
			if (requestId.GetLength() == 0) {
				requestId.SetText(NewMessageId());
			}
			return requestId.GetText();
		}

		public ObjectList3 GetCertificates() {
			return certificates;
		}

		public bool IsTrustEnabled() {
			return trustEnabled;
		}

		public void SetTradingPartnerName(string name) {
			tradingPartnerName.SetText(name);
		}

		public void SetTrustEnabled(bool enabled) {
			trustEnabled = enabled;
		}

		public string BuildRequestXml() {
			TextBuffer2 text = new TextBuffer2();
			text.Append("<?xml version=\"1.0\" standalone=\"yes\"?>\r\n");
			text.Append("<EDIINTCertificateExchangeRequest\r\n");
			text.Append("   xmlns=\"urn:ietf:params:xml:ns:ediintcertificateexchange\"\r\n");
			text.Append("");
			text.Append("   xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"\r\n");
			text.Append("   requestId=\"" + GetRequestId() + "\">\r\n");
			text.Append("  <TradingPartnerInfo>\r\n");
			text.Append("    <Name qualifier=\"AS2\">" + tradingPartnerName.GetText() + "</Name>\r\n");
			text.Append("    <MessageOriginated>\r\n");
			text.Append("      " + GetMessageOriginated() + "\r\n");
			text.Append("    </MessageOriginated>\r\n");
			text.Append("  </TradingPartnerInfo>\r\n");
			for (int index = 0; index < certificates.Count; index++) {
				text.Append(((CertificateTrustEntry)certificates[index]).BuildTrustRequestXml(trustEnabled));
			}
			text.Append("</EDIINTCertificateExchangeRequest>");
			return text.GetText();
		}

		public string BuildResponseXml() {
			TextBuffer2 text = new TextBuffer2();
			text.Append("<?xml version=\"1.0\"?>\r\n");
			text.Append("<EDIINTCertificateExchangeResponse\r\n");
			text.Append("   xmlns=\"urn:ietf:params:xml:ns:ediintcertificateexchange\"\r\n");
			text.Append("");
			text.Append("   xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"\r\n");
			text.Append("   requestId=\"" + GetRequestId() + "\">\r\n");
			text.Append("  <TradingPartnerInfo>\r\n");
			text.Append("    <Name qualifier=\"AS2\">" + tradingPartnerName.GetText() + "</Name>\r\n");
			text.Append("    <MessageOriginated>\r\n");
			text.Append("      " + GetMessageOriginated() + "\r\n");
			text.Append("    </MessageOriginated>\r\n");
			text.Append("  </TradingPartnerInfo>\r\n");
			for (int index = 0; index < certificates.Count; index++) {
				text.Append(((CertificateTrustEntry)certificates[index]).BuildTrustResponseXml(trustEnabled));
			}
			text.Append("</EDIINTCertificateExchangeResponse>\r\n");
			return text.GetText();
		}

		public int ParseMessage(string xml) {
			XmlTextParser parser = new XmlTextParser(null, new object());
			parser.SetBuildDom(true);
			parser.FeedString(xml);
			if (parser.HasPath("/EDIINTCertificateExchangeRequest")) {
				ReadRequest(parser);
				return 1;
			}
			if (parser.HasPath("/EDIINTCertificateExchangeResponse")) {
				ReadResponse(parser);
				return 2;
			}
			return 0;
		}

		public void SetCertificateContent(string id, byte[] data, string outputPath) {
			if (id.StartsWith("<", StringComparison.Ordinal)) {
				id = StringUtil2.SubstringFrom(id, 1);
			}
			if (id.EndsWith(">", StringComparison.Ordinal)) {
				id = StringUtil2.Substring(id, 0, id.Length - 1);
			}
			for (int index = 0; index < certificates.Count; index++) {
				CertificateTrustEntry entry = (CertificateTrustEntry)certificates[index];
				if (StringUtil2.EqualsIgnoreCase(id, entry.GetContentId())) {
					entry.LoadFromP7b(data, outputPath);
					return;
				}
			}
			throw new EdiException(508, "CEM Error: The certificate's ContentId cannot be found in the CEM XML. ContentId=" + id);
		}

		private void ReadRequest(XmlTextParser parser) {
			parser.CopyAttributeValue("/EDIINTCertificateExchangeRequest", "requestId", requestId);
			parser.CopyNodeValue("/EDIINTCertificateExchangeRequest/TradingPartnerInfo/Name", tradingPartnerName);
			parser.CopyNodeValue("/EDIINTCertificateExchangeRequest/TradingPartnerInfo/MessageOriginated", messageOriginated);
			string path = "/EDIINTCertificateExchangeRequest";
			if (parser.HasPath(path)) {
				parser.ValidatePath(path);
				for (int count = parser.GetDomDepth(), index = 0; index < count; index++) {
					EdiDocumentNode node = (EdiDocumentNode)parser.GetSelectedNodes()[index];
					if (StringUtil2.EqualsIgnoreCase(node.GetName(), "TrustRequest")) {
						string fragment = parser.GetBufferRange(node.StartOffset, node.EndOffset);
						certificates.Add(new CertificateTrustEntry(false));
						((CertificateTrustEntry)certificates[certificates.Count - 1]).ParseTrustRequest(fragment);
					}
				}
			}
		}

		private void ReadResponse(XmlTextParser parser) {
			parser.CopyAttributeValue("/EDIINTCertificateExchangeResponse", "requestId", requestId);
			parser.CopyNodeValue("/EDIINTCertificateExchangeResponse/TradingPartnerInfo/Name", tradingPartnerName);
			parser.CopyNodeValue("/EDIINTCertificateExchangeResponse/TradingPartnerInfo/MessageOriginated", messageOriginated);
			string path = "/EDIINTCertificateExchangeResponse";
			if (parser.HasPath(path)) {
				parser.ValidatePath(path);
				for (int count = parser.GetDomDepth(), index = 0; index < count; index++) {
					EdiDocumentNode node = (EdiDocumentNode)parser.GetSelectedNodes()[index];
					if (StringUtil2.EqualsIgnoreCase(node.GetName(), "TrustResponse")) {
						string fragment = parser.GetBufferRange(node.StartOffset, node.EndOffset);
						certificates.Add(new CertificateTrustEntry(false));
						((CertificateTrustEntry)certificates[certificates.Count - 1]).ParseTrustResponse(fragment);
					}
				}
			}
		}

		private string GetMessageOriginated() {
			if (messageOriginated.GetLength() == 0) {
				DateFormatter formatter = new DateFormatter();
				string value = formatter.Format("") + formatter.GetZoneSuffix();
				messageOriginated.SetText(value);
			}
			return messageOriginated.GetText();
		}

		public static string NewMessageId() {
			return StringUtil2.NewUniqueId();
		}
	}
}
