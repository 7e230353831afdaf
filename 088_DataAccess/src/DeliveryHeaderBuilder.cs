using System;
using System.IO;
using System.Data;
namespace DataAccess {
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
				base.FinishParsing();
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
