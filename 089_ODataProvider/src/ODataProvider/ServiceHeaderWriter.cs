/*
 * Builds and parses the ServiceHeader XML document, whose ProcessControl content has two layouts
 * chosen by comparing X() with Version11 (1) and Version20 (0). Values live in ByteBuffer2 fields
 * plus several flags and two lists. Initialize and the setters fill them before BuildXml writes
 * them through WriteVersion11 or WriteVersion20. ParseXml fills the same fields from an incoming
 * document through ReadVersion11 or ReadVersion20. Attachments read in the 1.1 layout are matched
 * by content id against those from payloadSource when it is set. writtenAttachmentCount ties
 * writing and parsing to MarkDirtyOnAttachmentChange.
 */
using System;
using System.Xml.Serialization;
namespace ODataProvider {
    // Formats process control and attachments for a request or a reply.
    internal sealed class ServiceHeaderWriter : ServiceHeaderBase {
        /// <summary>
        /// Compared with X() to pick the layout; for any other value BuildXml writes no DOCTYPE and
        /// an empty ProcessControl, and ParseXml reads nothing.
        /// </summary>
        private const int Version20 = 0;
        private const int Version11 = 1;
        private bool isResponse = false;
        /// <summary>
        /// Number of attachments at the last WriteVersion11 call or ReadVersion11 parse;
        /// MarkDirtyOnAttachmentChange compares the current list size against it.
        /// </summary>
        private int writtenAttachmentCount = 0;
        private bool includeXmlDeclaration = true;
        private bool isAction = false;
        private bool isSignal = false;
        /// <summary>
        /// Written as Test for 0 and Production for 1; any other value writes no GlobalUsageCode
        /// element. ReadVersion11 only ever stores 0 or 1 here.
        /// </summary>
        private int usageCode;
        /// <summary>
        /// When set, ReadVersion11 takes attachment objects from payloadSource.YO() instead of
        /// creating new ones.
        /// </summary>
        private PayloadSource payloadSource;
        /// <summary>
        /// First index of the payload attachment list that the content id search looks at.
        /// </summary>
        private int attachmentStart = 0;
        private ByteBuffer2 actionInstanceId = new ByteBuffer2();
        private ByteBuffer2 activityId = new ByteBuffer2();
        private ByteBuffer2 freeFormText = new ByteBuffer2();
        private ByteBuffer2 fromRoleCode = new ByteBuffer2();
        private ByteBuffer2 fromServiceCode = new ByteBuffer2();
        private ByteBuffer2 responseActionCode = new ByteBuffer2();
        private ByteBuffer2 requestMessageStandard = new ByteBuffer2();
        private ByteBuffer2 responseVersion = new ByteBuffer2();
        private ByteBuffer2 responseInstanceId = new ByteBuffer2();
        private ByteBuffer2 toRoleCode = new ByteBuffer2();
        private ByteBuffer2 toServiceCode = new ByteBuffer2();
        private ObjectList2 attachments = new ObjectList2();
        private ByteBuffer2 actionCode = new ByteBuffer2();
        private ByteBuffer2 contentMessageStandard = new ByteBuffer2();
        private ByteBuffer2 actionVersion = new ByteBuffer2();
        private ByteBuffer2 signalCode = new ByteBuffer2();
        private ByteBuffer2 signalVersion = new ByteBuffer2();
        private ByteBuffer2 payloadBindingId = new ByteBuffer2();
        private ByteBuffer2 processIndicatorCode = new ByteBuffer2();
        private ByteBuffer2 pipInstanceId = new ByteBuffer2();
        private ByteBuffer2 pipVersion = new ByteBuffer2();
        private ByteBuffer2 processCode = new ByteBuffer2();
        private ObjectList2 qualityElements = new ObjectList2();
        private ByteBuffer2 partnerDomain = new ByteBuffer2();
        private ByteBuffer2 initiatingPartnerId = new ByteBuffer2();
        private ByteBuffer2 locationId = new ByteBuffer2();
        /// <summary>
        /// Chooses between KnownInitiatingPartner and UnknownInitiatingPartner in the 1.1 layout;
        /// only the unknown form carries partnerUrl.
        /// </summary>
        private bool knownPartner = true;
        /// <summary>
        /// Passed to m() on each payload attachment matched during ReadVersion11.
        /// </summary>
        private string followingMessage = "";
        private ByteBuffer2 partnerUrl = new ByteBuffer2();
        private ByteBuffer2 fromPartnerId = new ByteBuffer2();
        private ByteBuffer2 fromPartnerClassification = new ByteBuffer2();
        private ByteBuffer2 toPartnerId = new ByteBuffer2();
        private ByteBuffer2 toPartnerClassification = new ByteBuffer2();
        private ByteBuffer2 transactionCode = new ByteBuffer2();
        private ByteBuffer2 transactionInstanceId = new ByteBuffer2();
        private ByteBuffer2 acknowledgeAcceptanceDuration = new ByteBuffer2();
        private ByteBuffer2 acknowledgeReceiptDuration = new ByteBuffer2();
        private ByteBuffer2 performDuration = new ByteBuffer2();
        /// <summary>
        /// Passes "Service" to the base and then runs Initialize so every field starts at its
        /// default.
        /// </summary>
        public ServiceHeaderWriter(object owner)
            : base(owner, "Service") {
            Initialize();
        }
        /// <summary>
        /// Resets the values through the public setters. A ProtocolException from any setter
        /// silently skips the remaining resets, and Yq() runs either way. SetActionFlag(false) is
        /// followed by SetSignalFlag(false), which sets isAction true and isSignal false, so a
        /// fresh header writes ActionControl. The partner domain starts as "DUNS", the same value
        /// ReadVersion11 falls back to.
        /// </summary>
        protected internal void Initialize() {
            try {
                SetActivityId("");
                SetFromRoleCode("");
                SetFromServiceCode("");
                SetResponse(false);
                SetResponseActionCode("");
                SetRequestMessageStandard("");
                SetResponseVersion("");
                SetResponseInstanceId("");
                SetToRoleCode("");
                SetToServiceCode("");
                attachments.Clear();
                SetActionFlag(false);
                SetActionCode("");
                SetContentMessageStandard("");
                SetActionVersion("");
                SetSignalFlag(false);
                SetSignalCode("");
                SetSignalVersion("");
                SetProcessCode("");
                SetUsageCode(0);
                SetPayloadBindingId("");
                SetProcessIndicatorCode("");
                SetPipInstanceId("");
                SetPipVersion("");
                qualityElements.Clear();
                // By default use DUNS as partner identifier.
                SetPartnerDomain("DUNS");
                SetInitiatingPartnerId("");
                SetLocationId("");
                SetPartnerUrl("");
                SetKnownPartner(true);
                SetActionInstanceId("");
                SetFromPartnerId("");
                SetFromPartnerClassification("");
                SetToPartnerId("");
                SetToPartnerClassification("");
                SetTransactionInstanceId("");
                SetTransactionCode("");
            }
            catch (ProtocolException) {
            }
            finally {
                Yq();
            }
        }
        protected internal override void MarkDirtyOnAttachmentChange() {
            if (attachments.Count != writtenAttachmentCount) {
                I = true;
            }
        }
        /// <summary>
        /// The declaration and DOCTYPE are optional prefixes. The body puts ServiceHeader at depth
        /// 0 and ProcessControl at depth 1, so both layout writers start their content at depth 2.
        /// The result is the buffer's N() value.
        /// </summary>
        protected internal override String BuildXml() {
            ByteBuffer2 xml = new ByteBuffer2();
            if (includeXmlDeclaration) {
                xml.N("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\r\n");
                if (X() == Version11) {
                    xml.N("<!DOCTYPE ServiceHeader SYSTEM \"ServiceHeader_MS_V02_00.dtd\">\r\n");
                } else if (X() == Version20) {
                    xml.N("<!DOCTYPE ServiceHeader SYSTEM \"ServiceHeaderPartMessageGuideline.dtd\">\r\n");
                }
            }
            // Begin ServiceHeader
            m(xml, "ServiceHeader", 0, true);
            m(xml, "ProcessControl", 1, true);
            if (X() == Version11) {
                WriteVersion11(xml);
            }
            else if (X() == Version20) {
                WriteVersion20(xml);
            }
            X(xml, "ProcessControl", 1);
            X(xml, "ServiceHeader", 0);
            return xml.N();
        }
        /// <summary>
        /// level tracks nesting depth. Each m call uses the current level and then increments it,
        /// and each X call first decrements it, so the opening and closing calls for an element get
        /// equal depths. The method ends back at 2.
        /// </summary>
        private void WriteVersion20(ByteBuffer2 xml) {
            int level = 2;
            m(xml, "ProcessIdentity", level++, true);
            g(xml, "GlobalProcessCode", processCode, level);
            g(xml, "GlobalProcessIndicatorCode", processIndicatorCode, level);
            y(xml, "initiatingPartner", "GlobalBusinessIdentifier", initiatingPartnerId, level);
            g(xml, "InstanceIdentifier", pipInstanceId, level);
            g(xml, "VersionIdentifier", pipVersion, level);
            X(xml, "ProcessIdentity", level = level - 1);
            m(xml, "ServiceRoute", level++, true);
            m(xml, "fromService", level++, true);
            y(xml, "BusinessServiceDescription", "GlobalBusinessServiceCode", fromServiceCode, level);
            X(xml, "fromService", level = level - 1);
            m(xml, "toService", level++, true);
            y(xml, "BusinessServiceDescription", "GlobalBusinessServiceCode", toServiceCode, level);
            X(xml, "toService", level = level - 1);
            X(xml, "ServiceRoute", level = level - 1);
            // TransactionControl stays open until the end of the method, so the action or signal
            // control, inResponseTo, PartnerRoute and PerformanceControlRequest written below all
            // sit inside it.
            m(xml, "TransactionControl", level++, true);
            // The attempt count is the fixed text "1"; no field feeds it.
            o(xml, "AttemptCount", "1", level);
            m(xml, "PartnerRoleRoute", level++, true);
            m(xml, "fromRole", level++, true);
            y(xml, "PartnerRoleDescription", "GlobalPartnerRoleClassificationCode", fromRoleCode, level);
            X(xml, "fromRole", level = level - 1);
            m(xml, "toRole", level++, true);
            y(xml, "PartnerRoleDescription", "GlobalPartnerRoleClassificationCode", toRoleCode, level);
            X(xml, "toRole", level = level - 1);
            X(xml, "PartnerRoleRoute", level = level - 1);
            m(xml, "TransactionIdentity", level++, true);
            g(xml, "GlobalTransactionCode", transactionCode, level);
            g(xml, "InstanceIdentifier", transactionInstanceId, level);
            X(xml, "TransactionIdentity", level = level - 1);
            // ActionControl or SignalControl is opened here but closed only after PartnerRoute and
            // PerformanceControlRequest, so inResponseTo and those elements nest inside it. When
            // neither flag is set they sit directly under TransactionControl, and if both are set
            // isAction wins.
            if (isAction) {
                m(xml, "ActionControl", level++, true);
                m(xml, "ActionIdentity", level++, true);
                g(xml, "GlobalBusinessActionCode", actionCode, level);
                g(xml, "InstanceIdentifier", actionInstanceId, level);
                // The version is optional and is written only when f() on actionVersion is
                // positive.
                if (actionVersion.f() > 0) {
                    g(xml, "VersionIdentifier", actionVersion, level);
                }
                X(xml, "ActionIdentity", level = level - 1);
                o(xml, "GlobalDocumentFunctionCode", isResponse ? "Response" : "Request", level);
            } else if (isSignal) {
                m(xml, "SignalControl", level++, true);
            }
            // Written for both actions and signals whenever isResponse is set, from the response
            // fields rather than the action fields.
            if (isResponse) {
                m(xml, "inResponseTo", level++, true);
                m(xml, "ActionIdentity", level++, true);
                g(xml, "GlobalBusinessActionCode", responseActionCode, level);
                g(xml, "InstanceIdentifier", responseInstanceId, level);
                if (responseVersion.f() > 0) {
                    g(xml, "VersionIdentifier", responseVersion, level);
                }
                X(xml, "ActionIdentity", level = level - 1);
                X(xml, "inResponseTo", level = level - 1);
            }
            // A signal's own instance id follows inResponseTo and reuses actionInstanceId;
            // ReadVersion20 reads it back into that same field.
            if (isSignal) {
                g(xml, "InstanceIdentifier", actionInstanceId, level);
            }
            // PartnerRoute.
            m(xml, "PartnerRoute", level++, true);
            m(xml, "fromPartner", level++, true);
            m(xml, "PartnerDescription", level++, true);
            y(xml, "BusinessDescription", "GlobalBusinessIdentifier", fromPartnerId, level);
            g(xml, "GlobalPartnerClassificationCode", fromPartnerClassification, level);
            X(xml, "PartnerDescription", level = level - 1);
            X(xml, "fromPartner", level = level - 1);
            m(xml, "toPartner", level++, true);
            m(xml, "PartnerDescription", level++, true);
            y(xml, "BusinessDescription", "GlobalBusinessIdentifier", toPartnerId, level);
            g(xml, "GlobalPartnerClassificationCode", toPartnerClassification, level);
            X(xml, "PartnerDescription", level = level - 1);
            X(xml, "toPartner", level = level - 1);
            X(xml, "PartnerRoute", level = level - 1);
            // PerformanceControlRequest
            if (acknowledgeAcceptanceDuration.f() > 0 || acknowledgeReceiptDuration.f() > 0 || performDuration.f() > 0) {
                m(xml, "PerformanceControlRequest", level++, true);
                if (acknowledgeAcceptanceDuration.f() > 0) {
                    y(xml, "timeToAcknowledgeAcceptance", "TimeDuration", acknowledgeAcceptanceDuration, level);
                }
                if (acknowledgeReceiptDuration.f() > 0) {
                    y(xml, "timeToAcknowledgeReceipt", "TimeDuration", acknowledgeReceiptDuration, level);
                }
                if (performDuration.f() > 0) {
                    y(xml, "timeToPerform", "TimeDuration", performDuration, level);
                }
                X(xml, "PerformanceControlRequest", level = level - 1);
            }
            // End PerformanceControlRequest
            if (isAction) {
                X(xml, "ActionControl", level = level - 1);
            } else if (isSignal) {
                m(xml, "SignalIdentity", level++, true);
                g(xml, "GlobalBusinessSignalCode", signalCode, level);
                g(xml, "VersionIdentifier", signalVersion, level);
                X(xml, "SignalIdentity", level = level - 1);
                X(xml, "SignalControl", level = level - 1);
            }
            X(xml, "TransactionControl", level = level - 1);
        }
        /// <summary>
        /// Uses fixed depths instead of a counter. ActivityControl holds MessageControl, which
        /// holds the sender, an optional inReplyTo, the Manifest and the receiver. The usage code,
        /// PIP identifiers, quality of service and initiating partner then follow at depth 2.
        /// </summary>
        private void WriteVersion11(ByteBuffer2 xml) {
            // One scratch buffer is reused for every attachment field and for the attachment
            // count.
            ByteBuffer2 temp = new ByteBuffer2();
            // Begin ActivityControl
            m(xml, "ActivityControl", 2, true);
            g(xml, "BusinessActivityIdentifier", activityId, 3);
            // Begin MessageControl
            m(xml, "MessageControl", 3, true);
            y(xml, "fromRole", "GlobalPartnerRoleClassificationCode", fromRoleCode, 4);
            y(xml, "fromService", "GlobalBusinessServiceCode", fromServiceCode, 4);
            // Begin InReplyTo
            if (isResponse) {
                // Written from responseActionCode, requestMessageStandard, responseVersion and
                // responseInstanceId, the same fields ReadVersion11 fills from an incoming
                // inReplyTo.
                m(xml, "inReplyTo", 4, true);
                // Begin ActionControl;
                m(xml, "ActionControl", 5, true);
                m(xml, "ActionIdentity", 6, true);
                g(xml, "GlobalBusinessActionCode", responseActionCode, 7);
                if (requestMessageStandard.f() > 0) {
                    // freeFormText.N() is passed along as the extra argument for the message
                    // standard, as it is for every FreeFormText wrapper in this layout.
                    m(xml, "messageStandard", "FreeFormText", freeFormText.N(), requestMessageStandard, 7);
                }
                if (responseVersion.f() > 0) {
                    y(xml, "standardVersion", "VersionIdentifier", responseVersion, 7);
                }
                X(xml, "ActionIdentity", 6);
                y(xml, "messageTrackingID", "InstanceIdentifier", responseInstanceId, 6);
                X(xml, "ActionControl", 5);
                X(xml, "inReplyTo", 4);
            }
            m(xml, "Manifest", 4, true);
            for (int i = 0; i < attachments.Count; i++) {
                Attachment attachment = (Attachment) attachments[i];
                m(xml, "Attachment", 5, true);
                temp.H(attachment.C());
                if (temp.f() > 0) {
                    // The description is written only when the attachment's C() text gives a
                    // buffer with positive f().
                    m(xml, "description", "FreeFormText", freeFormText.N(), temp, 6);
                }
                temp.H(attachment.H());
                g(xml, "GlobalMimeTypeQualifierCode", temp, 6);
                temp.H(attachment.d());
                // An identifier for which TA("cid:") is false is rebuilt as "cid:" followed by
                // attachment.d(). ReadVersion11 cuts four characters from the front of each URI it
                // reads, the length of that prefix.
                if (!temp.TA("cid:")) {
                    temp.H("cid:");
                    temp.N(attachment.d());
                }
                g(xml, "UniversalResourceIdentifier", temp, 6);
                X(xml, "Attachment", 5);
            }
            // Recorded before the count element is written, so MarkDirtyOnAttachmentChange reports
            // no change until the list is altered again.
            writtenAttachmentCount = attachments.Count;
            temp.H("");
            temp.d(writtenAttachmentCount);
            // The count follows the attachment loop at depth 5 inside Manifest.
            y(xml, "numberOfAttachments", "CountableAmount", temp, 5);
            // Action/Signal
            m(xml, "ServiceContentControl", 5, true);
            if (isAction) {
                m(xml, "ActionIdentity", 6, true);
                g(xml, "GlobalBusinessActionCode", actionCode, 7);
                if (contentMessageStandard.f() > 0) {
                    m(xml, "messageStandard", "FreeFormText", freeFormText.N(), contentMessageStandard, 7);
                }
                if (actionVersion.f() > 0) {
                    y(xml, "standardVersion", "VersionIdentifier", actionVersion, 7);
                }
                X(xml, "ActionIdentity", 6);
            } else if (isSignal) {
                m(xml, "SignalIdentity", 6, true);
                g(xml, "GlobalBusinessSignalCode", signalCode, 7);
                g(xml, "VersionIdentifier", signalVersion, 7);
                X(xml, "SignalIdentity", 6);
            }
            X(xml, "ServiceContentControl", 5);
            X(xml, "Manifest", 4);
            y(xml, "toRole", "GlobalPartnerRoleClassificationCode", toRoleCode, 4);
            y(xml, "toService", "GlobalBusinessServiceCode", toServiceCode, 4);
            X(xml, "MessageControl", 3);
            X(xml, "ActivityControl", 2);
            // Current UsageCode.
            switch (usageCode) {
                case 0: {
                        o(xml, "GlobalUsageCode", "Test", 2);
                        break;
                    }

                case 1: {
                        o(xml, "GlobalUsageCode", "Production", 2);
                        break;
                    }
            }
            // The payload binding id is optional and is skipped when its buffer's f() is not
            // positive.
            if (payloadBindingId.f() > 0) {
                y(xml, "partnerDefinedPIPPayloadBindingId", "ProprietaryReferenceIdentifier", payloadBindingId, 2);
            }
            y(xml, "pipCode", "GlobalProcessIndicatorCode", processIndicatorCode, 2);
            y(xml, "pipInstanceId", "InstanceIdentifier", pipInstanceId, 2);
            y(xml, "pipVersion", "VersionIdentifier", pipVersion, 2);
            // Written only for a non-empty list; each element's i() and t() become the
            // classification code and the value.
            if (qualityElements.Count > 0) {
                m(xml, "QualityOfServiceSpecification", 2, true);
                for (int j = 0; j < qualityElements.Count; j++) {
                    QualityElement element = (QualityElement) qualityElements[j];
                    m(xml, "QualityOfServiceElement", 3, true);
                    o(xml, "QualityOfServiceClassificationCode", element.i(), 4);
                    o(xml, "Value", element.t(), 4);
                    X(xml, "QualityOfServiceElement", 3);
                }
                X(xml, "QualityOfServiceSpecification", 2);
            }
            // The same knownPartner test picks both the opening and closing names, so the pair
            // always matches.
            m(xml, knownPartner ? "KnownInitiatingPartner" : "UnknownInitiatingPartner", 2, true);
            m(xml, "PartnerIdentification", 3, true);
            // A domain is written only when partnerDomain's f() is positive, even for unknown
            // partners.
            if (partnerDomain.f() > 0) {
                m(xml, "domain", "FreeFormText", freeFormText.N(), partnerDomain, 4);
            }
            g(xml, "GlobalBusinessIdentifier", initiatingPartnerId, 4);
            // Optional.
            if (locationId.f() > 0) {
                y(xml, "locationID", "Value", locationId, 4);
            }
            // Optional.
            if (!knownPartner) {
                g(xml, "UniformResourceLocator", partnerUrl, 4);
            }
            X(xml, "PartnerIdentification", 3);
            X(xml, knownPartner ? "KnownInitiatingPartner" : "UnknownInitiatingPartner", 2);
        }
        /// <summary>
        /// Dispatches on X() like BuildXml; for any other value no field changes.
        /// </summary>
        protected internal override void ParseXml() {
            if (X() == Version11) {
                ReadVersion11();
            } else if (X() == Version20) {
                ReadVersion20();
            }
        }
        /// <summary>
        /// Walks the document with d(), whose boolean result drives the optional branches, and W(),
        /// which reads a path into a buffer. This layout does not touch usageCode, attachments,
        /// quality elements, the partner domain or the partner URL.
        /// </summary>
        private void ReadVersion20() {
            d("/ServiceHeader/ProcessControl/ProcessIdentity", true);
            W(processCode, "GlobalProcessCode", "..", true);
            W(processIndicatorCode, "GlobalProcessIndicatorCode", "..", true);
            W(pipInstanceId, "InstanceIdentifier", "..", true);
            W(pipVersion, "VersionIdentifier", "..", true);
            W(initiatingPartnerId, "initiatingPartner/GlobalBusinessIdentifier", "../..", true);
            d("../ServiceRoute", true);
            W(fromServiceCode, "fromService/BusinessServiceDescription/GlobalBusinessServiceCode", "../../..", true);
            W(toServiceCode, "toService/BusinessServiceDescription/GlobalBusinessServiceCode", "../../..", true);
            d("../TransactionControl/PartnerRoleRoute", true);
            W(fromRoleCode, "fromRole/PartnerRoleDescription/GlobalPartnerRoleClassificationCode", "../../..", true);
            W(toRoleCode, "toRole/PartnerRoleDescription/GlobalPartnerRoleClassificationCode", "../../..", true);
            d("../TransactionIdentity", true);
            W(transactionCode, "GlobalTransactionCode", "..", true);
            W(transactionInstanceId, "InstanceIdentifier", "..", true);
            d("..", true);
            // The assignment inside the condition records in isAction whether ActionControl
            // exists. Its VersionIdentifier is optional and read only when mn() finds it.
            if (isAction = d("ActionControl", false)) {
                d("ActionIdentity", true);
                W(actionCode, "GlobalBusinessActionCode", "..", true);
                W(actionInstanceId, "InstanceIdentifier", "..", true);
                if (mn("VersionIdentifier")) {
                    W(actionVersion, "VersionIdentifier", "..", false);
                }
                d("../..", true);
            }
            // The second argument is !isAction, so SignalControl is looked up with true only when
            // no ActionControl was found, and with false otherwise.
            if (isSignal = d("SignalControl", !isAction)) {
                d("SignalIdentity", true);
                W(signalCode, "GlobalBusinessSignalCode", "..", true);
                W(signalVersion, "VersionIdentifier", "..", true);
                // A signal's InstanceIdentifier sits in SignalControl beside SignalIdentity, hence
                // the "../" prefix. It is stored in actionInstanceId, the field WriteVersion20
                // writes for signals.
                W(actionInstanceId, "../InstanceIdentifier", "..", true);
                d("..", true);
            }
            // A header that has both an action block and a signal block is rejected with code
            // 3008.
            if (isAction && isSignal) {
                throw new ProtocolException(3008, "Cannot specify both a signal and an action.");
            }
            // Re-enters the chosen control element because PartnerRoute and inResponseTo are
            // nested inside it, as WriteVersion20 lays them out.
            if (isAction) {
                d("ActionControl", true);
            } else if (isSignal) {
                d("SignalControl", true);
            }
            d("PartnerRoute", true);
            W(fromPartnerId, "fromPartner/PartnerDescription/BusinessDescription/GlobalBusinessIdentifier", "../../../..", true);
            W(fromPartnerClassification, "fromPartner/PartnerDescription/GlobalPartnerClassificationCode", "../../..", true);
            W(toPartnerId, "toPartner/PartnerDescription/BusinessDescription/GlobalBusinessIdentifier", "../../../..", true);
            W(toPartnerClassification, "toPartner/PartnerDescription/GlobalPartnerClassificationCode", "../../..", true);
            // isResponse comes from whether inResponseTo/ActionIdentity is found. The lookup gets
            // isSignal as its second argument, true for signals and false for actions.
            if (isResponse = d("../inResponseTo/ActionIdentity", isSignal)) {
                W(responseActionCode, "GlobalBusinessActionCode", "..", true);
                W(responseInstanceId, "InstanceIdentifier", "..", true);
            }
        }
        /// <summary>
        /// Unlike ReadVersion20, this layout also fills attachments, usageCode, quality elements
        /// and partner fields. It rejects an attachment count mismatch, action plus signal, an
        /// unknown usage value and known plus unknown partner with code 3008. Fields read before an
        /// exception are already changed when it is thrown.
        /// </summary>
        private void ReadVersion11() {
            // This will set values needed to create a response.
            d("/ServiceHeader/ProcessControl/ActivityControl", true);
            W(activityId, "BusinessActivityIdentifier", "..", true);
            d("MessageControl", true);
            W(fromRoleCode, "fromRole/GlobalPartnerRoleClassificationCode", "../..", true);
            W(fromServiceCode, "fromService/GlobalBusinessServiceCode", "../..", true);
            // isResponse is set from whether inReplyTo/ActionControl exists. Inside it,
            // ActionIdentity, messageStandard and standardVersion are optional, while
            // messageTrackingID is read whenever inReplyTo exists.
            if (isResponse = d("inReplyTo/ActionControl", false)) {
                if (d("ActionIdentity", false)) {
                    W(responseActionCode, "GlobalBusinessActionCode", "..", true);
                    if (d("messageStandard", false)) {
                        W(requestMessageStandard, "FreeFormText", "../..", true);
                    }
                    if (d("standardVersion", false)) {
                        W(responseVersion, "VersionIdentifier", "../..", true);
                    }
                    mY("..");
                }
                W(responseInstanceId, "messageTrackingID/InstanceIdentifier", "../../../..", true);
            }
            d("Manifest", true);
            // Create attachment array.
            while (d("Attachment[" + (attachments.Count + 1) + "]", false)) {
                ByteBuffer2 description = new ByteBuffer2();
                ByteBuffer2 mimeType = new ByteBuffer2();
                ByteBuffer2 uri = new ByteBuffer2();
                if (d("description", false)) {
                    W(description, "FreeFormText", "../..", true);
                }
                W(mimeType, "GlobalMimeTypeQualifierCode", "..", true);
                W(uri, "UniversalResourceIdentifier", "../..", true);
                // Remove the cid part.
                uri.TC(4);
                Attachment attachment = null;
                // Each header entry must match a payload attachment whose content id, with a
                // leading "<" and trailing ">" removed (so "<a1>" becomes "a1"), satisfies uri.Td.
                // The search starts at attachmentStart and stops at the first match. No match,
                // including an empty payload list, throws 3006. A matched object keeps its own
                // MIME type, and only a newly created Attachment takes mimeType from the header.
                if (payloadSource != null) {
                    ObjectList2 payloadAttachments = payloadSource.YO();
                    bool found = false;
                    for (int index = attachmentStart; index < payloadAttachments.Count && !found; index++) {
                        // Find the associated passed in attachment based on the Content-Id.
                        attachment = (Attachment) payloadAttachments[index];
                        String contentId = attachment.o();
                        // Remove the bracket.
                        if (contentId.StartsWith("<", StringComparison.Ordinal)) {
                            contentId = StringHelper.Sy(contentId, 1);
                        }
                        if (contentId.EndsWith(">", StringComparison.Ordinal)) {
                            contentId = StringHelper.Mc(contentId, 0, contentId.Length - 1);
                        }
                        found = uri.Td(contentId);
                    }
                    if (!found) {
                        String message = "Cannot find attachment with matching content id.";
                        throw new ProtocolException(3006, message);
                    }
                    attachment.m(followingMessage);
                } else {
                    attachment = new Attachment();
                    attachment.R(mimeType.N());
                }
                attachment.S(uri.N());
                attachment.A(description.N());
                attachments.Add(attachment);
            }
            ByteBuffer2 countText = new ByteBuffer2();
            W(countText, "numberOfAttachments/CountableAmount", "../..", true);
            // The value from countText.E() must equal the number of Attachment elements read; a
            // stated count of 3 with two elements throws 3008.
            int count = countText.E();
            if (count != attachments.Count) {
                throw new ProtocolException(3008, "Invalid number of attachments.");
            }
            // Matching the parsed count keeps MarkDirtyOnAttachmentChange quiet for a freshly
            // parsed header.
            writtenAttachmentCount = count;
            // Action/SignalControl.
            d("ServiceContentControl", true);
            // Same rule as ReadVersion20: SignalIdentity is looked up with true only when
            // ActionIdentity is absent, and having both is an error.
            if (isAction = d("ActionIdentity", false)) {
                W(actionCode, "GlobalBusinessActionCode", "..", true);
                if (d("messageStandard", false)) {
                    W(contentMessageStandard, "FreeFormText", "../..", true);
                }
                if (d("standardVersion", false)) {
                    W(actionVersion, "VersionIdentifier", "../..", true);
                }
                d("..", true);
            }
            if (isSignal = d("SignalIdentity", !isAction)) {
                W(signalCode, "GlobalBusinessSignalCode", "..", true);
                W(signalVersion, "VersionIdentifier", "../..", true);
            }
            if (isAction && isSignal) {
                throw new ProtocolException(3008, "Cannot specify both a signal and an action.");
            }
            W(toRoleCode, "../../toRole/GlobalPartnerRoleClassificationCode", "../..", true);
            W(toServiceCode, "toService/GlobalBusinessServiceCode", "../..", true);
            ByteBuffer2 usage = new ByteBuffer2();
            W(usage, "../../GlobalUsageCode", "..", true);
            // Only inputs accepted by Tf("test") or Tf("production") map to usage codes 0 and 1;
            // any other value throws 3008.
            if (usage.Tf("test")) {
                usageCode = 0;
            } else if (usage.Tf("production")) {
                usageCode = 1;
            } else {
                throw new ProtocolException(3008, "Unknown value for GlobalUsageCode.");
            }
            // Optional element.
            if (d("partnerDefinedPIPPayloadBindingId", false)) {
                W(payloadBindingId, "ProprietaryReferenceIdentifier", "../..", true);
            }
            o(processIndicatorCode, "pipCode/GlobalProcessIndicatorCode", true);
            o(pipInstanceId, "../../pipInstanceId/InstanceIdentifier", true);
            W(pipVersion, "../../pipVersion/VersionIdentifier", "../..", true);
            // qualityElements is cleared only when QualityOfServiceSpecification exists, so
            // without that element earlier entries stay in the list. The inner loop uses the same
            // 1-based indexing as the attachment loop.
            if (d("QualityOfServiceSpecification", false)) {
                qualityElements.Clear();
                while (d("QualityOfServiceElement[" + (qualityElements.Count + 1) + "]", false)) {
                    ByteBuffer2 classification = new ByteBuffer2();
                    ByteBuffer2 qualityValue = new ByteBuffer2();
                    o(classification, "QualityOfServiceClassificationCode", true);
                    W(qualityValue, "../Value", "../..", true);
                    qualityElements.Add(new QualityElement(classification.N(), qualityValue.N()));
                }
                d("..", true);
            }
            // A missing KnownInitiatingPartner makes UnknownInitiatingPartner required (second
            // argument true). A known partner that also has an unknown sibling throws 3008.
            knownPartner = d("KnownInitiatingPartner", false);
            if (!knownPartner) {
                d("UnknownInitiatingPartner", true);
            } else if (d("../UnknownInitiatingPartner", false)) {
                String error = "Cannot specify both known and unkwnon partner.";
                throw new ProtocolException(3008, error);
            }
            d("PartnerIdentification", true);
            if (knownPartner) {
                // Known partners fall back to "DUNS" when there is no domain element, and
                // locationID is read only when present. The URL is read only for unknown partners.
                if (d("domain", false)) {
                    W(partnerDomain, "FreeFormText/", "../..", true);
                } else {
                    partnerDomain.H("DUNS");
                }
                W(initiatingPartnerId, "GlobalBusinessIdentifier", "..", true);
                // Optional.
                if (d("locationID", false)) {
                    W(locationId, "Value/", "../..", true);
                }
            } else {
                o(partnerUrl, "UniformResourceLocator", true);
            }
            d("..", true);
        }
        // Accessor for other classes.
        public String GetFreeFormText() {
            return freeFormText.N();
        }
        public String GetProcessCode() {
            return processCode.N();
        }
        /// <summary>
        /// Returns the list itself, so callers' additions or removals change what WriteVersion11
        /// writes and what MarkDirtyOnAttachmentChange compares.
        /// </summary>
        public ObjectList2 GetAttachments() {
            return attachments;
        }
        public String GetFromPartnerClassification() {
            return fromPartnerClassification.N();
        }
        public String GetToPartnerClassification() {
            return toPartnerClassification.N();
        }
        public String GetTransactionCode() {
            return transactionCode.N();
        }
        public String GetTransactionInstanceId() {
            return transactionInstanceId.N();
        }
        public String GetAcknowledgeAcceptanceDuration() {
            return acknowledgeAcceptanceDuration.N();
        }
        public String GetAcknowledgeReceiptDuration() {
            return acknowledgeReceiptDuration.N();
        }
        public String GetPerformDuration() {
            return performDuration.N();
        }
        /// <summary>
        /// Each string setter hands its buffer and the new value to X().
        /// </summary>
        public void SetActionInstanceId(String value) {
            X(actionInstanceId, value);
        }
        public void SetActivityId(String value) {
            X(activityId, value);
        }
        public void SetFreeFormText(String value) {
            X(freeFormText, value);
        }
        public void SetFromRoleCode(String value) {
            X(fromRoleCode, value);
        }
        public void SetFromServiceCode(String value) {
            X(fromServiceCode, value);
        }
        public void SetResponse(bool value) {
            isResponse = value;
        }
        public void SetResponseActionCode(String value) {
            X(responseActionCode, value);
        }
        public void SetRequestMessageStandard(String value) {
            X(requestMessageStandard, value);
        }
        public void SetResponseVersion(String value) {
            X(responseVersion, value);
        }
        public void SetResponseInstanceId(String value) {
            X(responseInstanceId, value);
        }
        public void SetToRoleCode(String value) {
            X(toRoleCode, value);
        }
        public void SetToServiceCode(String value) {
            X(toServiceCode, value);
        }
        public void SetIncludeXmlDeclaration(bool value) {
            includeXmlDeclaration = value;
        }
        /// <summary>
        /// Sets isAction to value and isSignal to its negation, so the two flags always differ
        /// after this call; SetActionFlag(false) leaves isAction false and isSignal true.
        /// </summary>
        public void SetActionFlag(bool value) {
            isAction = !(isSignal = !value);
        }
        public void SetActionCode(String value) {
            X(actionCode, value);
        }
        public void SetContentMessageStandard(String value) {
            X(contentMessageStandard, value);
        }
        public void SetActionVersion(String value) {
            X(actionVersion, value);
        }
        /// <summary>
        /// Mirror of SetActionFlag: SetSignalFlag(false) leaves isAction true and isSignal false,
        /// so whichever of the two setters runs last decides the pair.
        /// </summary>
        public void SetSignalFlag(bool value) {
            isSignal = !(isAction = !value);
        }
        public void SetSignalCode(String value) {
            X(signalCode, value);
        }
        public void SetSignalVersion(String value) {
            X(signalVersion, value);
        }
        public void SetUsageCode(int value) {
            usageCode = value;
            I = true;
        }
        public void SetPayloadBindingId(String value) {
            X(payloadBindingId, value);
        }
        public void SetProcessIndicatorCode(String value) {
            X(processIndicatorCode, value);
        }
        public void SetPipInstanceId(String value) {
            X(pipInstanceId, value);
        }
        public void SetPipVersion(String value) {
            X(pipVersion, value);
        }
        public void SetProcessCode(String value) {
            X(processCode, value);
        }
        public void SetKnownPartner(bool value) {
            knownPartner = value;
        }
        public void SetPartnerDomain(String value) {
            X(partnerDomain, value);
        }
        public void SetInitiatingPartnerId(String value) {
            X(initiatingPartnerId, value);
        }
        public void SetLocationId(String value) {
            X(locationId, value);
        }
        public void SetPartnerUrl(String value) {
            X(partnerUrl, value);
        }
        public void SetFromPartnerId(String value) {
            X(fromPartnerId, value);
        }
        public void SetFromPartnerClassification(String value) {
            X(fromPartnerClassification, value);
        }
        public void SetToPartnerId(String value) {
            X(toPartnerId, value);
        }
        public void SetToPartnerClassification(String value) {
            X(toPartnerClassification, value);
        }
        public void SetTransactionCode(String value) {
            X(transactionCode, value);
        }
        public void SetTransactionInstanceId(String value) {
            X(transactionInstanceId, value);
        }
        public void SetAcknowledgeAcceptanceDuration(String value) {
            X(acknowledgeAcceptanceDuration, value);
        }
        public void SetAcknowledgeReceiptDuration(String value) {
            X(acknowledgeReceiptDuration, value);
        }
        public void SetPerformDuration(String value) {
            X(performDuration, value);
        }
    }
}
