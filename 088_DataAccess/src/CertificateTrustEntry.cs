using System;
using System.IO;
using System.Data;
namespace DataAccess {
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
					bytes[index] = (byte)builder.ByteAt(builder.Length() - index);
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
}
