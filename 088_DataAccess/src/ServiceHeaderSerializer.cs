/*
 * Builds and parses the XML service header of an RNIF message, keeping each header field in its
 * own ByteBuffer2. BuildDocument writes the XML declaration and the ServiceHeader and
 * ProcessControl wrappers. It then writes the body through BuildRnif11Header when the base class's
 * GetRnifVersion is 1, or BuildRnif20Header when it is 0. ParseDocument uses the same switch to
 * read a received header back into the fields. The parsers move through the tree with relative
 * paths, so each read depends on where the previous one left off. Initialize sets most fields to
 * defaults.
 */
namespace DataAccess {
    internal sealed class ServiceHeaderSerializer : RnifDocumentBase {
        /// <summary>
        /// True when the header answers an earlier action. Both builders then write the
        /// inResponseTo or inReplyTo block, and both parsers set this flag from whether that block
        /// is found.
        /// </summary>
        private bool isResponse;
        /// <summary>
        /// Number of attachments written by the last BuildRnif11Header or read by the last
        /// ParseRnif11Header. OnReset compares it with the live list to notice additions or
        /// removals.
        /// </summary>
        private int attachmentCount;
        /// <summary>
        /// SetUsesAction and SetUsesSignal keep usesAction and usesSignal opposite. The parsers
        /// assign them separately and throw EdiException 3008 if both come out true.
        /// </summary>
        private bool usesAction;
        private bool usesSignal;
        /// <summary>
        /// BuildRnif11Header writes 0 as Test and 1 as Production and omits GlobalUsageCode for any
        /// other value. ParseRnif11Header only ever stores 0 or 1.
        /// </summary>
        private int usageCode;
        /// <summary>
        /// When set, each attachment read by ParseRnif11Header is matched to one of its parts by
        /// content id, searching from firstAttachmentIndex. When null, a new MimeAttachment is
        /// created for each entry instead.
        /// </summary>
        private RnifMimeBody mimeBody;
        private int firstAttachmentIndex;
        private ByteBuffer2 actionInstanceId = new ByteBuffer2();
        private ByteBuffer2 activityIdentifier = new ByteBuffer2();
        /// <summary>
        /// Passed as the extra argument of every FreeFormText element written through
        /// AppendNestedElement. SetTextValue and GetTextValue2 set and read it.
        /// </summary>
        private ByteBuffer2 freeFormTextLanguage = new ByteBuffer2();
        private ByteBuffer2 fromRoleCode = new ByteBuffer2();
        private ByteBuffer2 fromServiceCode = new ByteBuffer2();
        private ByteBuffer2 responseActionCode = new ByteBuffer2();
        private ByteBuffer2 responseStandard = new ByteBuffer2();
        private ByteBuffer2 responseVersion = new ByteBuffer2();
        private ByteBuffer2 responseInstanceId = new ByteBuffer2();
        private ByteBuffer2 toRoleCode = new ByteBuffer2();
        private ByteBuffer2 toServiceCode = new ByteBuffer2();
        private ObjectList3 attachments = new ObjectList3();
        private ByteBuffer2 actionCode = new ByteBuffer2();
        private ByteBuffer2 serviceContentStandard = new ByteBuffer2();
        private ByteBuffer2 actionVersion = new ByteBuffer2();
        private ByteBuffer2 signalCode = new ByteBuffer2();
        private ByteBuffer2 signalVersion = new ByteBuffer2();
        private ByteBuffer2 payloadBindingId = new ByteBuffer2();
        private ByteBuffer2 processIndicatorCode = new ByteBuffer2();
        private ByteBuffer2 processInstanceId = new ByteBuffer2();
        private ByteBuffer2 processVersion = new ByteBuffer2();
        private ByteBuffer2 processCode = new ByteBuffer2();
        private ObjectList3 qualityOfServiceElements = new ObjectList3();
        private ByteBuffer2 partnerDomain = new ByteBuffer2();
        private ByteBuffer2 initiatingPartnerId = new ByteBuffer2();
        private ByteBuffer2 locationId = new ByteBuffer2();
        /// <summary>
        /// Chooses between KnownInitiatingPartner and UnknownInitiatingPartner. It also decides
        /// whether partnerUrl is written and, when parsing, which fields are read.
        /// </summary>
        private bool isKnownPartner = true;
        /// <summary>
        /// Given to each attachment matched from mimeBody during parsing.
        /// </summary>
        private string outputDirectory = "";
        /// <summary>
        /// When false, BuildDocument omits both the XML declaration and the DOCTYPE line.
        /// </summary>
        private bool includeXmlDeclaration = true;
        private ByteBuffer2 partnerUrl = new ByteBuffer2();
        private ByteBuffer2 fromPartnerId = new ByteBuffer2();
        private ByteBuffer2 fromPartnerClassification = new ByteBuffer2();
        private ByteBuffer2 toPartnerId = new ByteBuffer2();
        private ByteBuffer2 toPartnerClassification = new ByteBuffer2();
        private ByteBuffer2 transactionCode = new ByteBuffer2();
        private ByteBuffer2 transactionInstanceId = new ByteBuffer2();
        /// <summary>
        /// Only BuildRnif20Header uses these three durations. It writes PerformanceControlRequest
        /// only when at least one of them has a positive k().
        /// </summary>
        private ByteBuffer2 acknowledgeAcceptanceDuration = new ByteBuffer2();
        private ByteBuffer2 acknowledgeReceiptDuration = new ByteBuffer2();
        private ByteBuffer2 performDuration = new ByteBuffer2();
        public ServiceHeaderSerializer(object owner) : base(owner, "Service") {
            Initialize();
        }
        /// <summary>
        /// Sets defaults: empty strings for the listed fields, DUNS as partner domain, usage code
        /// 0, a known partner, and empty attachment and quality-of-service lists.
        /// SetUsesAction(false) sets usesSignal true; the following SetUsesSignal(false) flips it
        /// back, leaving usesAction true and usesSignal false, so a fresh object builds an action
        /// header. An EdiException skips the remaining defaults and is swallowed.
        /// base.FinishParsing runs in every case through finally.
        /// </summary>
        protected internal void Initialize() {
            try {
                SetActivityIdentifier("");
                SetFromRoleDescription("");
                SetFromServiceCode("");
                this.SetIsResponse(false);
                AddNamespace("");
                SetResponseStandard("");
                SetResponseVersion("");
                SetResponseInstanceId("");
                SetToRoleCode("");
                SetToServiceCode("");
                // The attachment list must be empty before ParseRnif11Header, because its
                // Attachment[n] lookups start at the list size plus one.
                attachments.Clear();
                SetUsesAction(false);
                SetActionCode("");
                SetServiceContentStandard("");
                SetActionVersion("");
                SetUsesSignal(false);
                SetSignalCode("");
                SetSignalVersion("");
                SetProcessCode("");
                // Besides storing 0, this call sets sectionChanged.
                SetUsageCode(0);
                SetPartnerPayloadBindingId("");
                SetProcessIndicatorCode("");
                SetProcessInstanceId("");
                SetProcessVersion("");
                qualityOfServiceElements.Clear();
                // ParseRnif11Header applies the same DUNS default when a known partner has no
                // domain element.
                SetPartnerDomain("DUNS");
                SetInitiatingPartnerId("");
                SetLocationId("");
                SetPartnerUrl("");
                SetIsKnownPartner(true);
                this.SetActionInstanceId("");
                SetFromPartnerId("");
                SetFromPartnerClassification("");
                SetToPartnerId("");
                SetToPartnerClassification("");
                this.SetTransactionInstanceId("");
                SetTransactionCode("");
                return;
            } catch (EdiException) {
                return;
            } finally {
                base.FinishParsing();
            }
        }
        /// <summary>
        /// Marks the section changed when the attachment list no longer has attachmentCount
        /// entries. For example, two attachments were parsed and a third was added through the list
        /// returned by GetIgnoreBadAttributePrefixes, giving 3 against 2.
        /// </summary>
        protected internal override void OnReset() {
            if (attachments.Count != attachmentCount) {
                sectionChanged = true;
            }
        }
        /// <summary>
        /// Only GetRnifVersion values 1 and 0 produce a body. Any other value yields just the
        /// ServiceHeader and ProcessControl tags, with no DOCTYPE. The number passed to
        /// AppendOpenTag and AppendCloseTag is the nesting level, 0 for the root.
        /// </summary>
        protected internal override string BuildDocument() {
            ByteBuffer2 output = new ByteBuffer2();
            if (includeXmlDeclaration) {
                output.x("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\r\n");
                // These calls go through base and reach the base class's GetRnifVersion, not the
                // string-returning GetRnifVersion declared further down in this class.
                if (base.GetRnifVersion() == 1) {
                    output.x("<!DOCTYPE ServiceHeader SYSTEM \"ServiceHeader_MS_V02_00.dtd\">\r\n");
                } else if (base.GetRnifVersion() == 0) {
                    output.x("<!DOCTYPE ServiceHeader SYSTEM \"ServiceHeaderPartMessageGuideline.dtd\">\r\n");
                }
            }
            AppendOpenTag(output, "ServiceHeader", 0, true);
            AppendOpenTag(output, "ProcessControl", 1, true);
            if (base.GetRnifVersion() == 1) {
                BuildRnif11Header(output);
            } else if (base.GetRnifVersion() == 0) {
                this.BuildRnif20Header(output);
            }
            AppendCloseTag(output, "ProcessControl", 1);
            AppendCloseTag(output, "ServiceHeader", 0);
            return output.f();
        }
        /// <summary>
        /// Tracks nesting in depth. A post-increment inside an open call writes the tag at the
        /// current level and moves its children one level deeper. "depth = depth - 1" inside a
        /// close call steps back before writing. Example: ProcessIdentity opens at 2, its five
        /// children go at 3, and its close tag is written at 2. The action or signal wrapper stays
        /// open around inResponseTo, PartnerRoute and the optional performance block, and closes
        /// only after them.
        /// </summary>
        private void BuildRnif20Header(ByteBuffer2 output) {
            int depth = 2;
            AppendOpenTag(output, "ProcessIdentity", depth++, true);
            AppendElement(output, "GlobalProcessCode", processCode, depth);
            AppendElement(output, "GlobalProcessIndicatorCode", processIndicatorCode, depth);
            AppendNamedElement(output, "initiatingPartner", "GlobalBusinessIdentifier", this.initiatingPartnerId, depth);
            AppendElement(output, "InstanceIdentifier", processInstanceId, depth);
            AppendElement(output, "VersionIdentifier", processVersion, depth);
            AppendCloseTag(output, "ProcessIdentity", depth = depth - 1);
            AppendOpenTag(output, "ServiceRoute", depth++, true);
            AppendOpenTag(output, "fromService", depth++, true);
            AppendNamedElement(output, "BusinessServiceDescription", "GlobalBusinessServiceCode", fromServiceCode, depth);
            AppendCloseTag(output, "fromService", depth = depth - 1);
            AppendOpenTag(output, "toService", depth++, true);
            AppendNamedElement(output, "BusinessServiceDescription", "GlobalBusinessServiceCode", toServiceCode, depth);
            AppendCloseTag(output, "toService", depth = depth - 1);
            AppendCloseTag(output, "ServiceRoute", depth = depth - 1);
            AppendOpenTag(output, "TransactionControl", depth++, true);
            // AttemptCount is always written as "1".
            AppendTextElement(output, "AttemptCount", "1", depth);
            AppendOpenTag(output, "PartnerRoleRoute", depth++, true);
            AppendOpenTag(output, "fromRole", depth++, true);
            AppendNamedElement(output, "PartnerRoleDescription", "GlobalPartnerRoleClassificationCode", this.fromRoleCode, depth);
            AppendCloseTag(output, "fromRole", depth = depth - 1);
            AppendOpenTag(output, "toRole", depth++, true);
            AppendNamedElement(output, "PartnerRoleDescription", "GlobalPartnerRoleClassificationCode", toRoleCode, depth);
            AppendCloseTag(output, "toRole", depth = depth - 1);
            AppendCloseTag(output, "PartnerRoleRoute", depth = depth - 1);
            AppendOpenTag(output, "TransactionIdentity", depth++, true);
            AppendElement(output, "GlobalTransactionCode", transactionCode, depth);
            AppendElement(output, "InstanceIdentifier", transactionInstanceId, depth);
            AppendCloseTag(output, "TransactionIdentity", depth = depth - 1);
            // usesAction is tested first, so if both flags were true only ActionControl would be
            // opened. With neither flag set, no wrapper opens, and inResponseTo and PartnerRoute
            // sit directly in TransactionControl.
            if (usesAction) {
                AppendOpenTag(output, "ActionControl", depth++, true);
                AppendOpenTag(output, "ActionIdentity", depth++, true);
                AppendElement(output, "GlobalBusinessActionCode", this.actionCode, depth);
                AppendElement(output, "InstanceIdentifier", actionInstanceId, depth);
                // VersionIdentifier is written only when actionVersion.k() is positive. The same
                // rule applies to responseVersion below.
                if (actionVersion.k() > 0) {
                    AppendElement(output, "VersionIdentifier", actionVersion, depth);
                }
                AppendCloseTag(output, "ActionIdentity", depth = depth - 1);
                // The document function code follows isResponse: "Response" when it is true,
                // "Request" otherwise.
                AppendTextElement(output, "GlobalDocumentFunctionCode", isResponse ? "Response" : "Request", depth);
            } else if (usesSignal) {
                AppendOpenTag(output, "SignalControl", depth++, true);
            }
            // inResponseTo is nested in the action or signal wrapper opened above. It carries the
            // response action code, its instance id and, when present, its version.
            if (isResponse) {
                AppendOpenTag(output, "inResponseTo", depth++, true);
                AppendOpenTag(output, "ActionIdentity", depth++, true);
                AppendElement(output, "GlobalBusinessActionCode", responseActionCode, depth);
                AppendElement(output, "InstanceIdentifier", this.responseInstanceId, depth);
                if (responseVersion.k() > 0) {
                    AppendElement(output, "VersionIdentifier", responseVersion, depth);
                }
                AppendCloseTag(output, "ActionIdentity", depth = depth - 1);
                AppendCloseTag(output, "inResponseTo", depth = depth - 1);
            }
            // For a signal, actionInstanceId is written as InstanceIdentifier directly under
            // SignalControl, after any inResponseTo block. This is where ParseRnif20Header reads
            // it with "../InstanceIdentifier".
            if (usesSignal) {
                AppendElement(output, "InstanceIdentifier", actionInstanceId, depth);
            }
            AppendOpenTag(output, "PartnerRoute", depth++, true);
            AppendOpenTag(output, "fromPartner", depth++, true);
            AppendOpenTag(output, "PartnerDescription", depth++, true);
            AppendNamedElement(output, "BusinessDescription", "GlobalBusinessIdentifier", fromPartnerId, depth);
            AppendElement(output, "GlobalPartnerClassificationCode", fromPartnerClassification, depth);
            AppendCloseTag(output, "PartnerDescription", depth = depth - 1);
            AppendCloseTag(output, "fromPartner", depth = depth - 1);
            AppendOpenTag(output, "toPartner", depth++, true);
            AppendOpenTag(output, "PartnerDescription", depth++, true);
            AppendNamedElement(output, "BusinessDescription", "GlobalBusinessIdentifier", toPartnerId, depth);
            AppendElement(output, "GlobalPartnerClassificationCode", toPartnerClassification, depth);
            AppendCloseTag(output, "PartnerDescription", depth = depth - 1);
            AppendCloseTag(output, "toPartner", depth = depth - 1);
            AppendCloseTag(output, "PartnerRoute", depth = depth - 1);
            // Each duration is optional, and the PerformanceControlRequest wrapper appears only if
            // at least one of them has a positive k().
            if (acknowledgeAcceptanceDuration.k() > 0 || acknowledgeReceiptDuration.k() > 0 || performDuration.k() > 0) {
                AppendOpenTag(output, "PerformanceControlRequest", depth++, true);
                if (acknowledgeAcceptanceDuration.k() > 0) {
                    AppendNamedElement(output, "timeToAcknowledgeAcceptance", "TimeDuration", acknowledgeAcceptanceDuration, depth);
                }
                if (acknowledgeReceiptDuration.k() > 0) {
                    AppendNamedElement(output, "timeToAcknowledgeReceipt", "TimeDuration", acknowledgeReceiptDuration, depth);
                }
                if (performDuration.k() > 0) {
                    AppendNamedElement(output, "timeToPerform", "TimeDuration", performDuration, depth);
                }
                AppendCloseTag(output, "PerformanceControlRequest", depth = depth - 1);
            }
            // Closing mirrors the choice made at opening. For a signal, SignalIdentity is written
            // only here, after PartnerRoute, just before SignalControl closes.
            if (usesAction) {
                AppendCloseTag(output, "ActionControl", depth = depth - 1);
            } else if (usesSignal) {
                AppendOpenTag(output, "SignalIdentity", depth++, true);
                AppendElement(output, "GlobalBusinessSignalCode", signalCode, depth);
                AppendElement(output, "VersionIdentifier", signalVersion, depth);
                AppendCloseTag(output, "SignalIdentity", depth = depth - 1);
                AppendCloseTag(output, "SignalControl", depth = depth - 1);
            }
            AppendCloseTag(output, "TransactionControl", depth = depth - 1);
        }
        /// <summary>
        /// Uses fixed levels rather than a counter: ActivityControl at 2, MessageControl at 3, its
        /// children at 4 and Manifest content at 5. An added element needs its level chosen by
        /// hand. The text buffer is reused as scratch space for each attachment field and for the
        /// attachment count.
        /// </summary>
        private void BuildRnif11Header(ByteBuffer2 output) {
            ByteBuffer2 text = new ByteBuffer2();
            AppendOpenTag(output, "ActivityControl", 2, true);
            AppendElement(output, "BusinessActivityIdentifier", activityIdentifier, 3);
            AppendOpenTag(output, "MessageControl", 3, true);
            AppendNamedElement(output, "fromRole", "GlobalPartnerRoleClassificationCode", this.fromRoleCode, 4);
            AppendNamedElement(output, "fromService", "GlobalBusinessServiceCode", fromServiceCode, 4);
            if (isResponse) {
                // The reply block nests inReplyTo, ActionControl and ActionIdentity at levels 4 to
                // 6. messageStandard and standardVersion appear only when their buffers have a
                // positive k().
                AppendOpenTag(output, "inReplyTo", 4, true);
                AppendOpenTag(output, "ActionControl", 5, true);
                AppendOpenTag(output, "ActionIdentity", 6, true);
                AppendElement(output, "GlobalBusinessActionCode", responseActionCode, 7);
                if (responseStandard.k() > 0) {
                    AppendNestedElement(output, "messageStandard", "FreeFormText", freeFormTextLanguage.f(), responseStandard, 7);
                }
                if (responseVersion.k() > 0) {
                    AppendNamedElement(output, "standardVersion", "VersionIdentifier", responseVersion, 7);
                }
                AppendCloseTag(output, "ActionIdentity", 6);
                AppendNamedElement(output, "messageTrackingID", "InstanceIdentifier", this.responseInstanceId, 6);
                AppendCloseTag(output, "ActionControl", 5);
                AppendCloseTag(output, "inReplyTo", 4);
            }
            AppendOpenTag(output, "Manifest", 4, true);
            // For each attachment, the IsText() result becomes a description only when it has a
            // positive k(). GetName fills GlobalMimeTypeQualifierCode, and the content location
            // becomes UniversalResourceIdentifier.
            for (int i = 0; i < attachments.Count; i++) {
                MimeAttachment attachment = (MimeAttachment)attachments[i];
                AppendOpenTag(output, "Attachment", 5, true);
                text.M(attachment.IsText());
                if (text.k() > 0) {
                    AppendNestedElement(output, "description", "FreeFormText", freeFormTextLanguage.f(), text, 6);
                }
                text.M(attachment.GetName());
                AppendElement(output, "GlobalMimeTypeQualifierCode", text, 6);
                text.M(attachment.GetContentLocation());
                // Unless text.uq("cid:") holds for the location, the identifier is rebuilt as
                // "cid:" followed by the attachment's content location.
                if (!text.uq("cid:")) {
                    text.M("cid:");
                    text.x(attachment.GetContentLocation());
                }
                AppendElement(output, "UniversalResourceIdentifier", text, 6);
                AppendCloseTag(output, "Attachment", 5);
            }
            // Recorded here, so OnReset reports no change until the list is altered again. The
            // same number is then written as numberOfAttachments.
            attachmentCount = attachments.Count;
            text.M("");
            text.R(attachmentCount);
            AppendNamedElement(output, "numberOfAttachments", "CountableAmount", text, 5);
            AppendOpenTag(output, "ServiceContentControl", 5, true);
            // ServiceContentControl holds either an ActionIdentity or a SignalIdentity. With
            // neither flag set it is written empty.
            if (usesAction) {
                AppendOpenTag(output, "ActionIdentity", 6, true);
                AppendElement(output, "GlobalBusinessActionCode", this.actionCode, 7);
                if (serviceContentStandard.k() > 0) {
                    AppendNestedElement(output, "messageStandard", "FreeFormText", freeFormTextLanguage.f(), serviceContentStandard, 7);
                }
                if (actionVersion.k() > 0) {
                    AppendNamedElement(output, "standardVersion", "VersionIdentifier", actionVersion, 7);
                }
                AppendCloseTag(output, "ActionIdentity", 6);
            } else if (usesSignal) {
                AppendOpenTag(output, "SignalIdentity", 6, true);
                AppendElement(output, "GlobalBusinessSignalCode", signalCode, 7);
                AppendElement(output, "VersionIdentifier", signalVersion, 7);
                AppendCloseTag(output, "SignalIdentity", 6);
            }
            AppendCloseTag(output, "ServiceContentControl", 5);
            AppendCloseTag(output, "Manifest", 4);
            AppendNamedElement(output, "toRole", "GlobalPartnerRoleClassificationCode", toRoleCode, 4);
            AppendNamedElement(output, "toService", "GlobalBusinessServiceCode", toServiceCode, 4);
            AppendCloseTag(output, "MessageControl", 3);
            AppendCloseTag(output, "ActivityControl", 2);
            // Only 0 and 1 produce GlobalUsageCode. ParseRnif11Header throws 3008 for a header
            // without a recognised value.
            switch (usageCode) {
            case 0:
                AppendTextElement(output, "GlobalUsageCode", "Test", 2);
                break;
            case 1:
                AppendTextElement(output, "GlobalUsageCode", "Production", 2);
                break;
            }
            // The payload binding id is optional and written only when payloadBindingId.k() is
            // positive.
            if (payloadBindingId.k() > 0) {
                AppendNamedElement(output, "partnerDefinedPIPPayloadBindingId", "ProprietaryReferenceIdentifier", payloadBindingId, 2);
            }
            AppendNamedElement(output, "pipCode", "GlobalProcessIndicatorCode", processIndicatorCode, 2);
            AppendNamedElement(output, "pipInstanceId", "InstanceIdentifier", processInstanceId, 2);
            AppendNamedElement(output, "pipVersion", "VersionIdentifier", processVersion, 2);
            // Written only when the list has entries. Each StringPair supplies the classification
            // code from GetName and the Value from GetValue.
            if (qualityOfServiceElements.Count > 0) {
                AppendOpenTag(output, "QualityOfServiceSpecification", 2, true);
                for (int k = 0; k < qualityOfServiceElements.Count; k++) {
                    StringPair element = (StringPair)qualityOfServiceElements[k];
                    AppendOpenTag(output, "QualityOfServiceElement", 3, true);
                    AppendTextElement(output, "QualityOfServiceClassificationCode", element.GetName(), 4);
                    AppendTextElement(output, "Value", element.GetValue(), 4);
                    AppendCloseTag(output, "QualityOfServiceElement", 3);
                }
                AppendCloseTag(output, "QualityOfServiceSpecification", 2);
            }
            // The same isKnownPartner test chooses both the opening and the closing tag, so the
            // pair always matches.
            AppendOpenTag(output, isKnownPartner ? "KnownInitiatingPartner" : "UnknownInitiatingPartner", 2, true);
            AppendOpenTag(output, "PartnerIdentification", 3, true);
            if (partnerDomain.k() > 0) {
                AppendNestedElement(output, "domain", "FreeFormText", freeFormTextLanguage.f(), partnerDomain, 4);
            }
            AppendElement(output, "GlobalBusinessIdentifier", this.initiatingPartnerId, 4);
            if (locationId.k() > 0) {
                AppendNamedElement(output, "locationID", "Value", locationId, 4);
            }
            // Only an unknown partner carries a URL. domain and locationID are written only when
            // their buffers have a positive k().
            if (!isKnownPartner) {
                AppendElement(output, "UniformResourceLocator", partnerUrl, 4);
            }
            AppendCloseTag(output, "PartnerIdentification", 3);
            AppendCloseTag(output, isKnownPartner ? "KnownInitiatingPartner" : "UnknownInitiatingPartner", 2);
        }
        /// <summary>
        /// Uses the same version switch as BuildDocument. A version other than 1 or 0 parses
        /// nothing and leaves the fields unchanged.
        /// </summary>
        protected internal override void ParseDocument() {
            if (base.GetRnifVersion() == 1) {
                this.ParseRnif11Header();
                return;
            }
            if (base.GetRnifVersion() == 0) {
                ParseRnif20Header();
            }
        }
        /// <summary>
        /// Reads with a moving position. TryReadHeader goes to an absolute or relative path. Each
        /// AppendHeaderWithValue pairs a child path with one ".." per segment, for example
        /// "initiatingPartner/GlobalBusinessIdentifier" with "../..". The next call therefore
        /// starts again from the element the path was read from, here ProcessIdentity.
        /// </summary>
        private void ParseRnif20Header() {
            this.TryReadHeader("/ServiceHeader/ProcessControl/ProcessIdentity", true);
            this.AppendHeaderWithValue(processCode, "GlobalProcessCode", "..", true);
            this.AppendHeaderWithValue(processIndicatorCode, "GlobalProcessIndicatorCode", "..", true);
            this.AppendHeaderWithValue(processInstanceId, "InstanceIdentifier", "..", true);
            this.AppendHeaderWithValue(processVersion, "VersionIdentifier", "..", true);
            this.AppendHeaderWithValue(this.initiatingPartnerId, "initiatingPartner/GlobalBusinessIdentifier", "../..", true);
            // "../ServiceRoute" steps from ProcessIdentity to its sibling.
            // "../TransactionControl/PartnerRoleRoute" and "../TransactionIdentity" later hop the
            // same way.
            this.TryReadHeader("../ServiceRoute", true);
            this.AppendHeaderWithValue(fromServiceCode, "fromService/BusinessServiceDescription/GlobalBusinessServiceCode", "../../..", true);
            this.AppendHeaderWithValue(toServiceCode, "toService/BusinessServiceDescription/GlobalBusinessServiceCode", "../../..", true);
            this.TryReadHeader("../TransactionControl/PartnerRoleRoute", true);
            this.AppendHeaderWithValue(this.fromRoleCode, "fromRole/PartnerRoleDescription/GlobalPartnerRoleClassificationCode", "../../..", true);
            this.AppendHeaderWithValue(toRoleCode, "toRole/PartnerRoleDescription/GlobalPartnerRoleClassificationCode", "../../..", true);
            this.TryReadHeader("../TransactionIdentity", true);
            this.AppendHeaderWithValue(transactionCode, "GlobalTransactionCode", "..", true);
            this.AppendHeaderWithValue(transactionInstanceId, "InstanceIdentifier", "..", true);
            // Returns to TransactionControl, where the action and signal wrappers are looked up.
            this.TryReadHeader("..", true);
            // The assignment inside the condition records whether ActionControl exists. After the
            // identity fields, "../.." climbs from ActionIdentity back to TransactionControl.
            if (usesAction = this.TryReadHeader("ActionControl", false)) {
                this.TryReadHeader("ActionIdentity", true);
                this.AppendHeaderWithValue(this.actionCode, "GlobalBusinessActionCode", "..", true);
                this.AppendHeaderWithValue(actionInstanceId, "InstanceIdentifier", "..", true);
                if (HasPath("VersionIdentifier")) {
                    this.AppendHeaderWithValue(actionVersion, "VersionIdentifier", "..", false);
                }
                this.TryReadHeader("../..", true);
            }
            // Here the flag argument is !usesAction, where the action lookup passed false. Inside
            // SignalIdentity, "../InstanceIdentifier" reads the InstanceIdentifier that sits
            // beside SignalIdentity, and it fills actionInstanceId, the same buffer the action
            // branch fills.
            if (usesSignal = this.TryReadHeader("SignalControl", !usesAction)) {
                this.TryReadHeader("SignalIdentity", true);
                this.AppendHeaderWithValue(signalCode, "GlobalBusinessSignalCode", "..", true);
                this.AppendHeaderWithValue(signalVersion, "VersionIdentifier", "..", true);
                this.AppendHeaderWithValue(actionInstanceId, "../InstanceIdentifier", "..", true);
                this.TryReadHeader("..", true);
            }
            // A header carrying both wrappers is rejected with 3008.
            if (usesAction && usesSignal) {
                throw new EdiException(3008, "Cannot specify both a signal and an action.");
            }
            // Re-enters the chosen wrapper, because PartnerRoute and inResponseTo are nested
            // inside it.
            if (usesAction) {
                this.TryReadHeader("ActionControl", true);
            } else if (usesSignal) {
                this.TryReadHeader("SignalControl", true);
            }
            this.TryReadHeader("PartnerRoute", true);
            // These paths are four and three segments deep, so their back paths use four and three
            // "..", ending at PartnerRoute each time.
            this.AppendHeaderWithValue(fromPartnerId, "fromPartner/PartnerDescription/BusinessDescription/GlobalBusinessIdentifier", "../../../..", true);
            this.AppendHeaderWithValue(fromPartnerClassification, "fromPartner/PartnerDescription/GlobalPartnerClassificationCode", "../../..", true);
            this.AppendHeaderWithValue(toPartnerId, "toPartner/PartnerDescription/BusinessDescription/GlobalBusinessIdentifier", "../../../..", true);
            this.AppendHeaderWithValue(toPartnerClassification, "toPartner/PartnerDescription/GlobalPartnerClassificationCode", "../../..", true);
            // From PartnerRoute, "../inResponseTo/ActionIdentity" reaches the sibling block.
            // usesSignal is passed as the flag here, where the optional lookups above pass false.
            // An action header without the block simply gets isResponse false.
            if (isResponse = this.TryReadHeader("../inResponseTo/ActionIdentity", usesSignal)) {
                this.AppendHeaderWithValue(responseActionCode, "GlobalBusinessActionCode", "..", true);
                this.AppendHeaderWithValue(this.responseInstanceId, "InstanceIdentifier", "..", true);
            }
        }
        /// <summary>
        /// Uses the same moving-position scheme as ParseRnif20Header, over the layout
        /// BuildRnif11Header writes. Attachments, the usage code, quality-of-service elements and
        /// the partner block are checked as they are read. Mismatches throw EdiException 3006 or
        /// 3008.
        /// </summary>
        private void ParseRnif11Header() {
            this.TryReadHeader("/ServiceHeader/ProcessControl/ActivityControl", true);
            this.AppendHeaderWithValue(activityIdentifier, "BusinessActivityIdentifier", "..", true);
            this.TryReadHeader("MessageControl", true);
            this.AppendHeaderWithValue(this.fromRoleCode, "fromRole/GlobalPartnerRoleClassificationCode", "../..", true);
            this.AppendHeaderWithValue(fromServiceCode, "fromService/GlobalBusinessServiceCode", "../..", true);
            // The reply block is optional. Inside it, ActionIdentity and its messageStandard and
            // standardVersion children are each read only when present.
            if (isResponse = this.TryReadHeader("inReplyTo/ActionControl", false)) {
                if (this.TryReadHeader("ActionIdentity", false)) {
                    this.AppendHeaderWithValue(responseActionCode, "GlobalBusinessActionCode", "..", true);
                    if (this.TryReadHeader("messageStandard", false)) {
                        this.AppendHeaderWithValue(responseStandard, "FreeFormText", "../..", true);
                    }
                    if (this.TryReadHeader("standardVersion", false)) {
                        this.AppendHeaderWithValue(responseVersion, "VersionIdentifier", "../..", true);
                    }
                    ValidatePath("..");
                }
                // This path has two segments, but its back path climbs four levels:
                // messageTrackingID, then ActionControl, then inReplyTo, then up to
                // MessageControl, where Manifest is looked for next.
                this.AppendHeaderWithValue(this.responseInstanceId, "messageTrackingID/InstanceIdentifier", "../../../..", true);
            }
            this.TryReadHeader("Manifest", true);
            ByteBuffer2 countText;
            int count;
            ByteBuffer2 usageText;
            // Attachment[n] indices are 1-based and follow the list size. The loop ends at the
            // first missing index. Example: with two entries the reads are Attachment[1],
            // Attachment[2], and then Attachment[3] fails.
            while (this.TryReadHeader("Attachment[" + (attachments.Count + 1) + "]", false)) {
                ByteBuffer2 description = new ByteBuffer2();
                ByteBuffer2 mimeType = new ByteBuffer2();
                ByteBuffer2 location = new ByteBuffer2();
                if (this.TryReadHeader("description", false)) {
                    this.AppendHeaderWithValue(description, "FreeFormText", "../..", true);
                }
                // GlobalMimeTypeQualifierCode returns to Attachment with "..".
                // UniversalResourceIdentifier climbs "../.." to Manifest, so the next
                // Attachment[n] lookup starts there.
                this.AppendHeaderWithValue(mimeType, "GlobalMimeTypeQualifierCode", "..", true);
                this.AppendHeaderWithValue(location, "UniversalResourceIdentifier", "../..", true);
                location.S(4);
                MimeAttachment attachment = null;
                // Parts are searched from firstAttachmentIndex. A leading "<" and a trailing ">"
                // on each content id are each passed through a StringUtil2 call before location.k
                // compares. The search stops at the first hit. It throws 3006 when no part
                // matches, including when there are no parts past the start index.
                if (mimeBody != null) {
                    ObjectList3 parts = mimeBody.GetParts();
                    bool found = false;
                    for (int index = this.firstAttachmentIndex; index < parts.Count && !found; index++) {
                        attachment = (MimeAttachment)parts[index];
                        string contentId = attachment.GetContentId();
                        if (contentId.StartsWith("<", System.StringComparison.Ordinal)) {
                            contentId = StringUtil2.GO(contentId, 1);
                        }
                        if (contentId.EndsWith(">", System.StringComparison.Ordinal)) {
                            contentId = StringUtil2.o(contentId, 0, contentId.Length - 1);
                        }
                        found = location.k(contentId);
                    }
                    if (!found) {
                        string message = "Cannot find attachment with matching content id.";
                        throw new EdiException(3006, message);
                    }
                    attachment.SetOutputDirectory(outputDirectory);
                } else {
                    // Without a mimeBody, a new MimeAttachment is created and the mime type text
                    // goes to SetBoundary.
                    attachment = new MimeAttachment();
                    attachment.SetBoundary(mimeType.f());
                }
                // Both branches store the location and pass the description text to
                // SanitizeFileName before the attachment joins the list.
                attachment.SetContentLocation(location.f());
                attachment.SanitizeFileName(description.f());
                attachments.Add(attachment);
            }
            countText = new ByteBuffer2();
            this.AppendHeaderWithValue(countText, "numberOfAttachments/CountableAmount", "../..", true);
            // The declared count must equal the number of Attachment entries read. For example,
            // numberOfAttachments 3 with two entries throws 3008.
            count = countText.R();
            if (count != attachments.Count) {
                throw new EdiException(3008, "Invalid number of attachments.");
            }
            attachmentCount = count;
            this.TryReadHeader("ServiceContentControl", true);
            // An action identity returns to ServiceContentControl with "..". A signal's
            // VersionIdentifier uses "../.." to reach the same place. SignalIdentity is looked up
            // with !usesAction as its flag.
            if (usesAction = this.TryReadHeader("ActionIdentity", false)) {
                this.AppendHeaderWithValue(this.actionCode, "GlobalBusinessActionCode", "..", true);
                if (this.TryReadHeader("messageStandard", false)) {
                    this.AppendHeaderWithValue(serviceContentStandard, "FreeFormText", "../..", true);
                }
                if (this.TryReadHeader("standardVersion", false)) {
                    this.AppendHeaderWithValue(actionVersion, "VersionIdentifier", "../..", true);
                }
                this.TryReadHeader("..", true);
            }
            if (usesSignal = this.TryReadHeader("SignalIdentity", !usesAction)) {
                this.AppendHeaderWithValue(signalCode, "GlobalBusinessSignalCode", "..", true);
                this.AppendHeaderWithValue(signalVersion, "VersionIdentifier", "../..", true);
            }
            if (usesAction && usesSignal) {
                throw new EdiException(3008, "Cannot specify both a signal and an action.");
            }
            // From ServiceContentControl, "../../toRole/..." climbs through Manifest to
            // MessageControl. The back path "../.." leaves the position on MessageControl for
            // toService.
            this.AppendHeaderWithValue(toRoleCode, "../../toRole/GlobalPartnerRoleClassificationCode", "../..", true);
            this.AppendHeaderWithValue(toServiceCode, "toService/GlobalBusinessServiceCode", "../..", true);
            usageText = new ByteBuffer2();
            // "../../GlobalUsageCode" moves from MessageControl to a child of ProcessControl, and
            // ".." returns to ProcessControl. When usageText.Y accepts "test" the code is 0, and
            // for "production" it is 1; anything else throws 3008.
            this.AppendHeaderWithValue(usageText, "../../GlobalUsageCode", "..", true);
            if (usageText.Y("test")) {
                usageCode = 0;
            } else if (usageText.Y("production")) {
                usageCode = 1;
            } else {
                throw new EdiException(3008, "Unknown value for GlobalUsageCode.");
            }
            if (this.TryReadHeader("partnerDefinedPIPPayloadBindingId", false)) {
                this.AppendHeaderWithValue(payloadBindingId, "ProprietaryReferenceIdentifier", "../..", true);
            }
            // AppendHeaderValue takes no back path. The following path begins with "../..", so it
            // is laid out for a position left on GlobalProcessIndicatorCode. pipVersion's "../.."
            // then returns to ProcessControl.
            AppendHeaderValue(processIndicatorCode, "pipCode/GlobalProcessIndicatorCode", true);
            AppendHeaderValue(processInstanceId, "../../pipInstanceId/InstanceIdentifier", true);
            this.AppendHeaderWithValue(processVersion, "../../pipVersion/VersionIdentifier", "../..", true);
            // Clearing first drops elements set before parsing. Elements are read as
            // QualityOfServiceElement[1], [2] and so on until one is missing, and each code and
            // Value pair becomes a StringPair. The final ".." leaves the specification.
            if (this.TryReadHeader("QualityOfServiceSpecification", false)) {
                qualityOfServiceElements.Clear();
                while (this.TryReadHeader("QualityOfServiceElement[" + (qualityOfServiceElements.Count + 1) + "]", false)) {
                    ByteBuffer2 code = new ByteBuffer2();
                    ByteBuffer2 value = new ByteBuffer2();
                    AppendHeaderValue(code, "QualityOfServiceClassificationCode", true);
                    this.AppendHeaderWithValue(value, "../Value", "../..", true);
                    qualityOfServiceElements.Add(new StringPair(code.f(), value.f()));
                }
                this.TryReadHeader("..", true);
            }
            // A header with both partner blocks throws 3008. A header without
            // KnownInitiatingPartner must supply UnknownInitiatingPartner, which is read with the
            // flag set to true.
            isKnownPartner = this.TryReadHeader("KnownInitiatingPartner", false);
            if (!isKnownPartner) {
                this.TryReadHeader("UnknownInitiatingPartner", true);
            } else if (isKnownPartner && this.TryReadHeader("../UnknownInitiatingPartner", false)) {
                throw new EdiException(3008, "Cannot specify both known and unkwnon partner.");
            }
            this.TryReadHeader("PartnerIdentification", true);
            // A known partner without a domain element gets DUNS, matching Initialize. locationID
            // is optional. An unknown partner reads only UniformResourceLocator.
            if (isKnownPartner) {
                if (this.TryReadHeader("domain", false)) {
                    this.AppendHeaderWithValue(partnerDomain, "FreeFormText/", "../..", true);
                } else {
                    partnerDomain.M("DUNS");
                }
                this.AppendHeaderWithValue(this.initiatingPartnerId, "GlobalBusinessIdentifier", "..", true);
                if (this.TryReadHeader("locationID", false)) {
                    this.AppendHeaderWithValue(locationId, "Value/", "../..", true);
                }
            } else {
                AppendHeaderValue(partnerUrl, "UniformResourceLocator", true);
            }
            this.TryReadHeader("..", true);
        }
        /// <summary>
        /// Returns the text passed with every FreeFormText element, which is the value SetTextValue
        /// stores.
        /// </summary>
        public string GetTextValue2() {
            return freeFormTextLanguage.f();
        }
        public string GetStringProcessingMode() {
            return processCode.f();
        }
        /// <summary>
        /// Returns the attachment list object itself, not a copy. Changes made through it show up
        /// in BuildRnif11Header and in OnReset's count check.
        /// </summary>
        public ObjectList3 GetIgnoreBadAttributePrefixes() {
            return attachments;
        }
        public string GetTokenText() {
            return fromPartnerClassification.f();
        }
        /// <summary>
        /// Returns the toPartnerClassification text. The version switches in BuildDocument and
        /// ParseDocument call base.GetRnifVersion instead.
        /// </summary>
        public string GetRnifVersion() {
            return toPartnerClassification.f();
        }
        public string GetTransactionCode() {
            return transactionCode.f();
        }
        public string GetSegmentText() {
            return transactionInstanceId.f();
        }
        public string GetTreatEntityAsText() {
            return acknowledgeAcceptanceDuration.f();
        }
        public string GetPreserveWhitespace() {
            return acknowledgeReceiptDuration.f();
        }
        public string GetUseRawNames() {
            return performDuration.f();
        }
        /// <summary>
        /// Every string setter stores its value through AppendValue into one buffer. The buffer is
        /// given by the field used, not always by the setter's name.
        /// </summary>
        public void SetActionInstanceId(string value) {
            AppendValue(actionInstanceId, value);
        }
        public void SetActivityIdentifier(string value) {
            AppendValue(activityIdentifier, value);
        }
        public void SetTextValue(string value) {
            AppendValue(freeFormTextLanguage, value);
        }
        /// <summary>
        /// Fills fromRoleCode, which both builders write as GlobalPartnerRoleClassificationCode.
        /// </summary>
        public void SetFromRoleDescription(string value) {
            AppendValue(this.fromRoleCode, value);
        }
        public void SetFromServiceCode(string value) {
            AppendValue(fromServiceCode, value);
        }
        public void SetIsResponse(bool value) {
            isResponse = value;
        }
        /// <summary>
        /// Fills responseActionCode, the action code written inside the reply block.
        /// </summary>
        public void AddNamespace(string value) {
            AppendValue(responseActionCode, value);
        }
        public void SetResponseStandard(string value) {
            AppendValue(responseStandard, value);
        }
        public void SetResponseVersion(string value) {
            AppendValue(responseVersion, value);
        }
        public void SetResponseInstanceId(string value) {
            AppendValue(this.responseInstanceId, value);
        }
        public void SetToRoleCode(string value) {
            AppendValue(toRoleCode, value);
        }
        public void SetToServiceCode(string value) {
            AppendValue(toServiceCode, value);
        }
        public void SetIncludeXmlDeclaration(bool value) {
            includeXmlDeclaration = value;
        }
        /// <summary>
        /// Sets usesSignal to the opposite of value and usesAction to value, so the two flags
        /// always differ afterwards. SetUsesAction(false) turns signals on.
        /// </summary>
        public void SetUsesAction(bool value) {
            usesAction = !(usesSignal = !value);
        }
        public void SetActionCode(string value) {
            AppendValue(this.actionCode, value);
        }
        public void SetServiceContentStandard(string value) {
            AppendValue(serviceContentStandard, value);
        }
        public void SetActionVersion(string value) {
            AppendValue(actionVersion, value);
        }
        /// <summary>
        /// Mirrors SetUsesAction: usesAction becomes the opposite of value. SetUsesSignal(false)
        /// therefore turns actions on.
        /// </summary>
        public void SetUsesSignal(bool value) {
            usesSignal = !(usesAction = !value);
        }
        public void SetSignalCode(string value) {
            AppendValue(signalCode, value);
        }
        public void SetSignalVersion(string value) {
            AppendValue(signalVersion, value);
        }
        /// <summary>
        /// Also sets sectionChanged.
        /// </summary>
        public void SetUsageCode(int value) {
            usageCode = value;
            sectionChanged = true;
        }
        public void SetPartnerPayloadBindingId(string value) {
            AppendValue(payloadBindingId, value);
        }
        public void SetProcessIndicatorCode(string value) {
            AppendValue(processIndicatorCode, value);
        }
        public void SetProcessInstanceId(string value) {
            AppendValue(processInstanceId, value);
        }
        public void SetProcessVersion(string value) {
            AppendValue(processVersion, value);
        }
        public void SetProcessCode(string value) {
            AppendValue(processCode, value);
        }
        public void SetIsKnownPartner(bool value) {
            isKnownPartner = value;
        }
        public void SetPartnerDomain(string value) {
            AppendValue(partnerDomain, value);
        }
        public void SetInitiatingPartnerId(string value) {
            AppendValue(this.initiatingPartnerId, value);
        }
        public void SetLocationId(string value) {
            AppendValue(locationId, value);
        }
        public void SetPartnerUrl(string value) {
            AppendValue(partnerUrl, value);
        }
        public void SetFromPartnerId(string value) {
            AppendValue(fromPartnerId, value);
        }
        public void SetFromPartnerClassification(string value) {
            AppendValue(fromPartnerClassification, value);
        }
        public void SetToPartnerId(string value) {
            AppendValue(toPartnerId, value);
        }
        public void SetToPartnerClassification(string value) {
            AppendValue(toPartnerClassification, value);
        }
        public void SetTransactionCode(string value) {
            AppendValue(transactionCode, value);
        }
        public void SetTransactionInstanceId(string value) {
            AppendValue(transactionInstanceId, value);
        }
        public void SetAcknowledgeAcceptanceDuration(string value) {
            AppendValue(acknowledgeAcceptanceDuration, value);
        }
        public void SetAcknowledgeReceiptDuration(string value) {
            AppendValue(acknowledgeReceiptDuration, value);
        }
        public void SetPerformDuration(string value) {
            AppendValue(performDuration, value);
        }
    }
}
