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
