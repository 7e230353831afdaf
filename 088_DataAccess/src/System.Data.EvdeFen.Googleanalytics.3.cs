using System;
using System.IO;
using System.Data;
namespace DataAccess {
	internal sealed class As4ClientAdapter : EbmsEdiComponent {
		private IAs4ClientListener listener;
		private string postToFile;
		private string messageHeaders;
		private string responseFile;
		private string responseHeaders;
		private bool includeHeaders = true;

		public As4ClientAdapter(object owner, object context) : base("AS4Client", owner, context) {
			if (owner is IAs4ClientListener) {
				listener = (IAs4ClientListener)owner;
			}
		}

		protected internal override TextPair CreateReceiptData(XmlTextParser parser, EdiDocumentNode node, int start, int end) {
			ReceiptBody = base.CreateReceiptData(parser, node, start, end);
			return ReceiptBody;
		}

		private void ProcessResponse() {
			ReadMessage();
			ParseMessage();
			ThrowReceiveErrors(GetPullMessageId());
		}

		protected internal override string ConfigureProperty(SettingRequest request) {
			if (request.Matches("AuthScheme")) {
				if (request.IsGet()) {
					return string.Concat(GetAuthScheme());
				}
				SetAuthScheme(request.GetInt());
			} else if (request.Matches("User")) {
				if (request.IsGet()) {
					return GetUser() ?? "";
				}
				SetUser(request.GetString());
			} else if (request.Matches("Password")) {
				if (request.IsGet()) {
					return GetPassword() ?? "";
				}
				SetPassword(request.GetString());
			} else if (request.Matches("PostToFile")) {
				if (request.IsGet()) {
					return postToFile;
				}
				postToFile = request.GetString();
			} else if (request.Matches("IncludeHeaders")) {
				if (request.IsGet()) {
					return includeHeaders ? "True" : "False";
				}
				includeHeaders = request.GetBool();
			} else if (request.Matches("MessageHeaders") && request.IsGet()) {
				return messageHeaders;
			} else if (request.Matches("ResponseHeaders")) {
				if (request.IsGet()) {
					return responseHeaders;
				}
				responseHeaders = request.GetString();
			} else if (request.Matches("ResponseFile")) {
				if (request.IsGet()) {
					return responseFile;
				}
				DataStream stream = null;
				responseFile = request.GetString();
				try {
					stream = new FileReadStream2(responseFile);
					if (StringUtil2.IsNullOrEmpty(responseHeaders)) {
						responseHeaders = "";
						do {
							string line = EbmsEdiComponent.ReadLine(stream);
							if (line.Length <= 0) {
								break;
							}
							responseHeaders += line;
							responseHeaders += "\r\n";
						} while (stream.Available() > 0);
					}
					SetEdiData(responseHeaders);
					PayloadStream = stream;
					ProcessResponse();
				} catch (Exception ex) {
					throw new EdiException(ex);
				} finally {
					if (stream != null) {
						try {
							stream.Close();
						} catch (IOException) {
						}
					}
				}
			} else {
				return base.ConfigureProperty(request);
			}
			return "";
		}

		protected internal override void ClearReceiveState() {
			base.ClearReceiveState();
		}

		protected internal override void ResetState() {
			base.ResetState();
		}

		public override void WriteLog(string name, string text) {
			base.WriteLog(name, text);
			if (listener != null) {
				listener.OnLog(name, text);
			}
		}

		public override void OnSigningCertificateNeeded(string a, string b, string c, string d) {
			if (listener != null) {
				listener.OnSigningCertificateNeeded(a, b, c, d);
			}
			base.OnSigningCertificateNeeded(a, b, c, d);
		}

		public override void OnEncryptionCertificateNeeded(string a, string b, string c, byte[] data) {
			if (listener != null) {
				listener.OnEncryptionCertificateNeeded(a, b, c, data);
			}
			base.OnEncryptionCertificateNeeded(a, b, c, data);
		}

		public override void OnErrorRaised(int code, string message) {
			if (listener != null) {
				listener.OnError(code, message);
			}
		}

		public override void OnWarningRaised(int code, string message) {
			if (listener != null) {
				listener.OnWarning(code, message);
			}
		}

		public override void OnStepCompleted(int step) {
			if (listener != null) {
				listener.OnStepCompleted(step);
			}
		}

		public override void OnProgressReported(int progress, string message) {
			if (listener != null) {
				listener.OnProgress(progress, message);
			}
		}

		public override void OnInfoRaised(string name, string message) {
			if (listener != null) {
				listener.OnInfo(name, message);
			}
		}

		public override void OnMessageSent(string a, string b, string c, string d, string e, bool flag) {
			if (listener != null) {
				listener.OnMessageSent(a, b, c, d, e, flag);
			}
		}

		public override void OnCodeReceived(int code) {
			if (listener != null) {
				listener.OnCodeReceived(code);
			}
		}

		public override void OnChunkReceived(int direction, long total, int count, byte[] data) {
			if (listener != null) {
				listener.OnChunkReceived(direction, total, count, data);
			}
		}

		public override void OnTokenEvent(string name, string[] values, string text, bool[] flags) {
			if (listener != null) {
				listener.OnTokenEvent(name, values, text, flags);
			}
		}
	}

	internal sealed class As4ServerAdapter : EbmsEdiComponent {
		private bool responseToString;
		private bool updateOriginalSoapMessage;
		private IAs4ServerListener listener;
		private bool usePrintWriter = true;
		private string responseToFile = "";
		private string responseHeaders = "";
		private string responseBody = "";
		private string requestFile = "";

		public As4ServerAdapter(object owner, object context) : base("AS4Server", owner, context) {
			if (owner is IAs4ServerListener) {
				listener = (IAs4ServerListener)owner;
			}
		}

		protected internal override string ConfigureProperty(SettingRequest request) {
			if (request.Matches("UsePrintWriter")) {
				if (request.IsGet()) {
					return usePrintWriter.ToString();
				}
				usePrintWriter = request.GetBool();
			} else if (request.Matches("responseToFile")) {
				if (request.IsGet()) {
					return responseToFile ?? "";
				}
				responseToFile = request.GetString();
			} else if (request.Matches("responseToString")) {
				if (request.IsGet()) {
					return responseToString.ToString();
				}
				responseToString = request.GetBool();
				if (responseToString) {
					SetContentTransferEncoding(2);
				}
			} else if (request.Matches("responseHeaders")) {
				if (request.IsGet()) {
					return responseHeaders ?? "";
				}
				responseHeaders = request.GetString();
			} else if (request.Matches("responseBody")) {
				if (request.IsGet()) {
					return responseBody ?? "";
				}
				responseBody = request.GetString();
			} else if (request.Matches("RequestFile")) {
				if (request.IsGet()) {
					return requestFile ?? "";
				}
				requestFile = request.GetString();
			} else if (request.Matches("updateOriginalSoapMessage")) {
				if (request.IsGet()) {
					return updateOriginalSoapMessage.ToString();
				}
				updateOriginalSoapMessage = request.GetBool();
			} else {
				return base.ConfigureProperty(request);
			}
			return "";
		}

		protected internal override void ClearReceiveState() {
			base.ClearReceiveState();
			PullMessageId = "";
			PullMessageTimestamp = "";
		}

		public override void WriteLog(string name, string text) {
			base.WriteLog(name, text);
			if (listener != null) {
				listener.OnLog(name, text);
			}
		}

		public override void OnSigningCertificateNeeded(string a, string b, string c, string d) {
			if (listener != null) {
				listener.OnSigningCertificateNeeded(a, b, c, d);
			}
			base.OnSigningCertificateNeeded(a, b, c, d);
		}

		public override void OnEncryptionCertificateNeeded(string a, string b, string c, byte[] data) {
			if (listener != null) {
				listener.OnEncryptionCertificateNeeded(a, b, c, data);
			}
			base.OnEncryptionCertificateNeeded(a, b, c, data);
		}

		public override void OnProgressReported(int progress, string message) {
			if (listener != null) {
				listener.OnProgress(progress, message);
			}
		}

		public override void OnTokenEvent(string name, string[] values, string text, bool[] flags) {
			if (listener != null) {
				listener.OnTokenEvent(name, values, text, flags);
			}
		}

		public void SetPullAction(string value) {
			SetEdiData(value);
		}
	}

	internal sealed class CertificateTrustEntry : BaseCommand {
		private int certStatus;
		private int storeType;
		private ByteBuffer2 issuerName = new ByteBuffer2();
		private ByteBuffer2 serialNumber = new ByteBuffer2();
		private byte[] certData = new byte[0];
		private ByteBuffer2 contentId = new ByteBuffer2();
		private ByteBuffer2 respondByDate = new ByteBuffer2();
		private ByteBuffer2 responseUrl = new ByteBuffer2();
		private int certUsage = 15;
		private ByteBuffer2 rejectionReason = new ByteBuffer2();
		private byte[] storeBytes = StringUtil2.ToBytes("MY");
		private string storePassword = "";
		private string subject = "";

		public CertificateTrustEntry() : this(true) {
		}

		public CertificateTrustEntry(bool newContentId) {
			if (newContentId) {
				contentId.SetText(CertificateExchangeMessage.NewMessageId() + ".p7b");
			}
		}

		public string GetIssuerName() {
			return issuerName.GetText();
		}

		public string GetSerialNumber() {
			return serialNumber.GetText();
		}

		public byte[] GetCertData() {
			return certData;
		}

		public string GetContentId() {
			return contentId.GetText();
		}

		public void LoadFromP7b(byte[] data, string outputPath) {
			certData = data;
			subject = "*";
			storeBytes = certData;
			storeType = 12;
			storePassword = "";
			CertificateHandle handle = new CertificateHandle(storeType, storeBytes, storePassword, subject);
			CertificateHandle[] chain = handle.GetStoreChain();
			bool found = false;
			string listing = "";
			for (int index = 0; index < chain.Length; index++) {
				string serial = HexToDecimal(chain[index].GetSignatureAlgorithm());
				string issuer = chain[index].GetSubjectName();
				listing = string.Concat(new object[] { listing, " Cert ", index, " (Serial=\"", serial, "\" Issuer=\"", issuer, "\")." });
				if (SerialNumbersMatch(serial, GetSerialNumber()) && IssuersMatch(issuer, GetIssuerName())) {
					found = true;
					subject = chain[index].GetIssuerName();
					handle = new CertificateHandle(storeType, storeBytes, storePassword, subject);
					if (!WriteFile(outputPath, handle.GetRawCertificate())) {
						break;
					}
					storeType = 8;
					storeBytes = StringUtil2.ToBytes(outputPath);
					subject = "*";
					break;
				}
			}
			if (!found) {
				string message = "CEM Error: Cannot find the certificate (Serial=\"" + GetSerialNumber() + "\" Issuer=\"" + GetIssuerName() + "\") in P7B file. P7B contains certificates: " + listing;
				throw new EdiException(508, message);
			}
		}

		public string BuildTrustRequestXml(bool normalizeIssuer) {
			LoadCertificateInfo(normalizeIssuer);
			TextBuffer2 text = new TextBuffer2();
			text.Append("  <TrustRequest>\r\n");
			text.Append(BuildCertUsageXml());
			text.Append("    <RespondByDate>" + respondByDate.GetText() + "</RespondByDate>\r\n");
			text.Append("    <ResponseURL>" + responseUrl.GetText() + "</ResponseURL>\r\n");
			text.Append("    <EndEntity>\r\n");
			text.Append("      <CertificateIdentifier>\r\n");
			text.Append("        <ds:X509IssuerName>" + issuerName.GetText() + "</ds:X509IssuerName>\r\n");
			text.Append("        <ds:X509SerialNumber>" + serialNumber.GetText() + "</ds:X509SerialNumber>\r\n");
			text.Append("      </CertificateIdentifier>\r\n");
			text.Append("      <CertificateContentID>\r\n");
			text.Append("        " + contentId.GetText() + "\r\n");
			text.Append("      </CertificateContentID>\r\n");
			text.Append("    </EndEntity>\r\n");
			text.Append("  </TrustRequest>\r\n");
			return text.GetText();
		}

		public string BuildTrustResponseXml(bool normalizeIssuer) {
			TextBuffer2 text = new TextBuffer2();
			FillMissingCertificateInfo(normalizeIssuer);
			text.Append("  <TrustResponse>\r\n");
			text.Append(BuildCertStatusXml());
			text.Append("    <CertificateReference>\r\n");
			text.Append("      <ds:X509IssuerName>" + issuerName.GetText() + "</ds:X509IssuerName>\r\n");
			text.Append("      <ds:X509SerialNumber>" + serialNumber.GetText() + "</ds:X509SerialNumber>\r\n");
			text.Append("    </CertificateReference>\r\n");
			text.Append("  </TrustResponse>\r\n");
			return text.GetText();
		}

		public void ParseTrustRequest(string xml) {
			XmlTextParser parser = new XmlTextParser(null, new object());
			parser.SetBuildDom(true);
			parser.FeedString(xml);
			ReadCertUsage(parser);
			parser.CopyNodeValue("/TrustRequest/RespondByDate", respondByDate);
			parser.CopyNodeValue("/TrustRequest/ResponseURL", responseUrl);
			parser.CopyNodeValue("/TrustRequest/EndEntity/CertificateIdentifier/X509IssuerName", issuerName);
			parser.CopyNodeValue("/TrustRequest/EndEntity/CertificateIdentifier/X509SerialNumber", serialNumber);
			parser.CopyNodeValue("/TrustRequest/EndEntity/CertificateContentID", contentId);
		}

		public void ParseTrustResponse(string xml) {
			XmlTextParser parser = new XmlTextParser(null, new object());
			parser.SetBuildDom(true);
			parser.FeedString(xml);
			ReadCertStatus(parser);
			parser.CopyNodeValue("/TrustResponse/CertificateReference/X509IssuerName", issuerName);
			parser.CopyNodeValue("/TrustResponse/CertificateReference/X509SerialNumber", serialNumber);
			parser.CopyNodeValue("/TrustResponse/ReasonForRejection", rejectionReason);
		}

		private string BuildCertUsageXml() {
			TextBuffer2 text = new TextBuffer2();
			if ((certUsage & 1) == 1) {
				text.Append("    <CertUsage>tlsClient</CertUsage>\r\n");
			}
			if ((certUsage & 2) == 2) {
				text.Append("    <CertUsage>tlsServer</CertUsage>\r\n");
			}
			if ((certUsage & 4) == 4) {
				text.Append("    <CertUsage>keyEncipherment</CertUsage>\r\n");
			}
			if ((certUsage & 8) == 8) {
				text.Append("    <CertUsage>digitalSignature</CertUsage>\r\n");
			}
			return text.GetText();
		}

		private string BuildCertStatusXml() {
			TextBuffer2 text = new TextBuffer2();
			if (certStatus == 0) {
				text.Append("    <CertStatus></CertStatus>\r\n");
			}
			if (certStatus == 1) {
				text.Append("    <CertStatus>Accepted</CertStatus>\r\n");
			}
			if (certStatus == 2) {
				text.Append("    <CertStatus>Rejected</CertStatus>\r\n");
				if (rejectionReason.GetLength() > 0) {
					text.Append("    <ReasonForRejection>" + rejectionReason.GetText() + "</ReasonForRejection>\r\n");
				}
			}
			return text.GetText();
		}

		private void ReadCertUsage(XmlTextParser parser) {
			string path = "/TrustRequest";
			certUsage = 0;
			if (parser.HasPath(path)) {
				parser.ValidatePath(path);
				for (int count = parser.GetDomDepth(), index = 0; index < count; index++) {
					EdiDocumentNode node = (EdiDocumentNode)parser.GetSelectedNodes()[index];
					if (StringUtil2.EqualsIgnoreCase(node.GetName(), "CertUsage")) {
						string usage = node.GetText();
						if (StringUtil2.EqualsIgnoreCase(usage, "tlsClient")) {
							certUsage |= 1;
						} else if (StringUtil2.EqualsIgnoreCase(usage, "tlsServer")) {
							certUsage |= 2;
						} else if (StringUtil2.EqualsIgnoreCase(usage, "keyEncipherment")) {
							certUsage |= 4;
						} else if (StringUtil2.EqualsIgnoreCase(usage, "digitalSignature")) {
							certUsage |= 8;
						}
					}
				}
			}
		}

		private void ReadCertStatus(XmlTextParser parser) {
			ByteBuffer2 status = new ByteBuffer2();
			parser.CopyNodeValue("/TrustResponse/CertStatus", status);
			certStatus = 0;
			if (status.EqualsText("Accepted")) {
				certStatus = 1;
				return;
			}
			if (status.EqualsText("Rejected")) {
				certStatus = 2;
			}
		}

		private void LoadCertificateInfo(bool normalizeIssuer) {
			try {
				CertificateHandle handle = new CertificateHandle(storeType, storeBytes, storePassword, subject);
				certData = handle.GetPkcs7Bundle();
				issuerName.SetText(normalizeIssuer ? NormalizeIssuer(handle.GetSubjectName()) : handle.GetSubjectName());
				serialNumber.SetText(HexToDecimal(handle.GetSignatureAlgorithm()));
			} catch (Exception ex) {
				throw new EdiException(508, "Failed to initialize certificate information: " + EdiException.GetMessage(ex));
			}
			if (contentId.GetLength() == 0) {
				contentId.SetText(CertificateExchangeMessage.NewMessageId());
			}
		}

		private void FillMissingCertificateInfo(bool normalizeIssuer) {
			try {
				CertificateHandle handle = null;
				if (issuerName.GetLength() == 0) {
					handle = new CertificateHandle(storeType, storeBytes, storePassword, subject);
					issuerName.SetText(normalizeIssuer ? NormalizeIssuer(handle.GetSubjectName()) : handle.GetSubjectName());
				}
				if (serialNumber.GetLength() == 0) {
					if (handle == null) {
						handle = new CertificateHandle(storeType, storeBytes, storePassword, subject);
					}
					serialNumber.SetText(HexToDecimal(handle.GetSignatureAlgorithm()));
				}
			} catch (Exception ex) {
				throw new EdiException(508, "Failed to initialize certificate information: " + EdiException.GetMessage(ex));
			}
			if (contentId.GetLength() == 0) {
				contentId.SetText(CertificateExchangeMessage.NewMessageId());
			}
		}

		private string NormalizeIssuer(string issuer) {
			string[] parts = StringUtil2.Split(issuer, ",", true, false);
			TextBuffer2 text = new TextBuffer2();
			for (int index = 0; index < parts.Length; index++) {
				if (index > 0) {
					text.Append(",");
				}
				string[] pair = StringUtil2.Split(parts[index], "=", true, false);
				if (pair.Length == 2) {
					string key = pair[0].Trim().ToUpper(System.Globalization.CultureInfo.InvariantCulture);
					if (key.Equals("E")) {
						text.Append("EMAIL");
					} else if (key.Equals("S")) {
						text.Append("ST");
					} else if (key.Equals("T")) {
						text.Append("TITLE");
					} else {
						text.Append(pair[0]);
					}
					text.Append("=");
					text.Append(pair[1]);
				}
			}
			return text.GetText();
		}

		public static string HexToDecimal(string hex) {
			try {
				if (hex.Length < 16) {
					return string.Concat((object)StringUtil2.HexToLong(hex));
				}
				if (hex.Length % 2 != 0) {
					hex = "0" + hex;
				}
				ByteBuilder builder = new ByteBuilder();
				byte[] bytes = new byte[1];
				while (hex.Length > 0) {
					string last = StringUtil2.SubstringFrom(hex, hex.Length - 2);
					hex = StringUtil2.Substring(hex, 0, hex.Length - 2);
					bytes[0] = (byte)StringUtil2.HexToInt(last);
					builder.Append(bytes);
				}
				bytes = new byte[builder.Length() + 1];
				bytes[0] = 0;
				for (int index = 1; index < bytes.Length; index++) {
					bytes[index] = builder.ByteAt(builder.Length() - index);
				}
				return new BigNumber(bytes).ToString();
			} catch (Exception) {
				throw new EdiException(508, "Failed to convert hex string to decimal string (hex=" + hex + ").");
			}
		}

		private bool SerialNumbersMatch(string first, string second) {
			first = first.Trim();
			second = second.Trim();
			while (first.Length < second.Length) {
				first = "0" + first;
			}
			while (second.Length < first.Length) {
				second = "0" + second;
			}
			return StringUtil2.EqualsIgnoreCase(first, second);
		}

		private bool IssuersMatch(string first, string second) {
			string[] firstParts = StringUtil2.Split(first, ",", true, false);
			string[] secondParts = StringUtil2.Split(second, ",", true, false);
			if (firstParts.Length != secondParts.Length) {
				return false;
			}
			string[] firstKeys = new string[firstParts.Length];
			string[] firstValues = new string[firstParts.Length];
			string[] secondKeys = new string[secondParts.Length];
			string[] secondValues = new string[secondParts.Length];
			for (int index = 0; index < firstParts.Length; index++) {
				string[] pair = StringUtil2.Split(firstParts[index], "=", true, false);
				firstKeys[index] = pair[0];
				firstValues[index] = pair[1];
			}
			for (int index = 0; index < secondParts.Length; index++) {
				string[] pair = StringUtil2.Split(secondParts[index], "=", true, false);
				secondKeys[index] = pair[0];
				secondValues[index] = pair[1];
			}
			for (int index = 0; index < firstParts.Length; index++) {
				bool matched = false;
				for (int other = 0; other < secondParts.Length; other++) {
					if (firstValues[index].Equals(secondValues[other]) && AttributeNamesMatch(firstKeys[index], secondKeys[other])) {
						matched = true;
						break;
					}
				}
				if (!matched) {
					return false;
				}
			}
			return true;
		}

		private static bool AttributeNamesMatch(string first, string second) {
			first = first.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			second = second.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			if (first.Equals(second)) {
				return true;
			}
			if (first.Equals("EMAIL") && second.Equals("E")) {
				return true;
			}
			if (first.Equals("E") && second.Equals("EMAIL")) {
				return true;
			}
			if (first.Equals("S") && second.Equals("ST")) {
				return true;
			}
			if (first.Equals("ST") && second.Equals("S")) {
				return true;
			}
			if (first.Equals("T") && second.Equals("TITLE")) {
				return true;
			}
			if (first.Equals("TITLE") && second.Equals("T")) {
				return true;
			}
			return false;
		}

		private bool WriteFile(string path, byte[] data) {
			FileByteStream stream = null;
			try {
				stream = new FileByteStream(path);
				stream.Write(data);
				stream.Flush();
				stream.Close();
				stream = null;
				return true;
			} catch (Exception) {
				if (stream != null) {
					try {
						stream.Close();
						stream = null;
					} catch (Exception) {
					}
				}
			}
			return false;
		}

		public override object Clone() {
			try {
				CertificateTrustEntry copy = new CertificateTrustEntry();
				copy.issuerName.SetText(issuerName.GetText());
				copy.serialNumber.SetText(serialNumber.GetText());
				copy.contentId.SetText(contentId.GetText());
				copy.respondByDate.SetText(respondByDate.GetText());
				copy.responseUrl.SetText(responseUrl.GetText());
				copy.rejectionReason.SetText(rejectionReason.GetText());
				copy.certUsage = certUsage;
				copy.certStatus = certStatus;
				copy.storeType = storeType;
				copy.storeBytes = StringUtil2.CopyBytes(storeBytes);
				copy.storePassword = storePassword;
				copy.subject = subject;
				return copy;
			} catch (Exception) {
			}
			return base.Clone();
		}
	}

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

	internal sealed class DeliveryHeaderBuilder : RnifDocumentBase {
		private ByteBuffer2 messageIdentifier = new ByteBuffer2();
		private ByteBuffer2 secureTransportRequired = new ByteBuffer2();
		private ByteBuffer2 messageDateTime = new ByteBuffer2();
		private ByteBuffer2 receiverDomain = new ByteBuffer2();
		private ByteBuffer2 receiverIdentifier = new ByteBuffer2();
		private ByteBuffer2 receiverLocation = new ByteBuffer2();
		private ByteBuffer2 senderDomain = new ByteBuffer2();
		private ByteBuffer2 senderIdentifier = new ByteBuffer2();
		private ByteBuffer2 senderLocation = new ByteBuffer2();
		private ByteBuffer2 trackingId = new ByteBuffer2();
		private bool includeXmlDeclaration = true;

		public DeliveryHeaderBuilder(object owner) : base(owner, "Delivery") {
			ResetFields();
		}

		protected internal void ResetFields() {
			try {
				SetSecureTransportRequired(true);
				AddNamespace("");
				SetReceiverDomain("DUNS");
				SetReceiverIdentifier("");
				SetReceiverLocation("");
				SetSenderDomain("DUNS");
				SetSenderIdentifier("");
				SetSenderLocation("");
				SetTrackingId("");
			} catch (EdiException) {
			} finally {
				base.FinishInit();
			}
		}

		protected internal override string BuildDocument() {
			ByteBuffer2 buffer = new ByteBuffer2();
			AppendValue(receiverDomain, "DUNS");
			AppendValue(senderDomain, "DUNS");
			if (includeXmlDeclaration) {
				buffer.AppendText("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\r\n");
				buffer.AppendText("<!DOCTYPE DeliveryHeader SYSTEM \"DeliveryHeader_MS_V02_00.dtd\">\r\n");
			}
			AppendOpenTag(buffer, "DeliveryHeader", 0, true);
			AppendNamedElement(buffer, "isSecureTransportRequired", "AffirmationIndicator", secureTransportRequired, 2);
			AppendNamedElement(buffer, "messageDateTime", "DateTimeStamp", messageDateTime, 1);
			AppendPartner("messageReceiverIdentification", buffer, receiverDomain, receiverIdentifier, receiverLocation);
			AppendPartner("messageSenderIdentification", buffer, senderDomain, senderIdentifier, senderLocation);
			AppendNamedElement(buffer, "messageTrackingID", "InstanceIdentifier", trackingId, 1);
			AppendCloseTag(buffer, "DeliveryHeader", 0);
			return buffer.GetText();
		}

		private void AppendPartner(string element, ByteBuffer2 buffer, ByteBuffer2 domain, ByteBuffer2 identifier, ByteBuffer2 location) {
			AppendOpenTag(buffer, element, 1, true);
			AppendOpenTag(buffer, "PartnerIdentification", 2, true);
			if (domain.GetLength() > 0) {
				AppendNestedElement(buffer, "domain", "FreeFormText", messageIdentifier.GetText(), domain, 3);
			}
			AppendElement(buffer, "GlobalBusinessIdentifier", identifier, 3);
			if (location.GetLength() > 0) {
				AppendNamedElement(buffer, "locationID", "Value", location, 3);
			}
			AppendCloseTag(buffer, "PartnerIdentification", 2);
			AppendCloseTag(buffer, element, 1);
		}

		protected internal override void ParseDocument() {
			AppendHeaderValue(secureTransportRequired, "/DeliveryHeader/isSecureTransportRequired/AffirmationIndicator", true);
			AppendHeaderWithValue(messageDateTime, "/DeliveryHeader/messageDateTime/DateTimeStamp", "../..", true);
			ReadPartner("messageReceiverIdentification", receiverDomain, receiverIdentifier, receiverLocation);
			if (!receiverDomain.EqualsText("DUNS")) {
				throw new EdiException(3008, "Unknown value for message receiver domain.");
			}
			ReadPartner("messageSenderIdentification", senderDomain, senderIdentifier, senderLocation);
			if (!senderDomain.EqualsText("DUNS")) {
				throw new EdiException(3008, "Unknown value for message sender domain.");
			}
			AppendHeaderValue(trackingId, "/DeliveryHeader/messageTrackingID/InstanceIdentifier", true);
		}

		private void ReadPartner(string element, ByteBuffer2 domain, ByteBuffer2 identifier, ByteBuffer2 location) {
			TryReadHeader(element + "/PartnerIdentification", true);
			if (TryReadHeader("domain", false)) {
				AppendHeaderWithValue(domain, "FreeFormText/", "../..", true);
			} else {
				domain.SetText("DUNS");
			}
			AppendHeaderWithValue(identifier, "GlobalBusinessIdentifier", "..", true);
			if (TryReadHeader("locationID", false)) {
				AppendHeaderWithValue(location, "Value/", "../..", true);
			}
			TryReadHeader("../..", true);
		}

		public void SetMessageIdentifier(string value) {
			AppendValue(messageIdentifier, value);
		}

		public void SetIncludeXmlDeclaration(bool value) {
			includeXmlDeclaration = value;
		}

		public void AddNamespace(string value) {
			AppendValue(messageDateTime, value);
		}

		public void SetReceiverIdentifier(string value) {
			AppendValue(receiverIdentifier, value);
		}

		public void SetReceiverDomain(string value) {
			AppendValue(receiverDomain, value);
		}

		public void SetReceiverLocation(string value) {
			AppendValue(receiverLocation, value);
		}

		public void SetSenderIdentifier(string value) {
			AppendValue(senderIdentifier, value);
		}

		public void SetSenderDomain(string value) {
			AppendValue(senderDomain, value);
		}

		public void SetSenderLocation(string value) {
			AppendValue(senderLocation, value);
		}

		public void SetTrackingId(string value) {
			AppendValue(trackingId, value);
		}

		public void SetSecureTransportRequired(bool value) {
			AppendYesNo(secureTransportRequired, value);
		}
	}
}
