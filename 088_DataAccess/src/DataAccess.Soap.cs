using System;

namespace DataAccess {
    /// <summary>
    /// SoapClient helper class.
    /// </summary>
    internal sealed class SoapClient : ComponentBase {
        /// <summary>
        /// The status code that determines the operation the submitter is waiting for.
        /// </summary>
        private int state;

        /// <summary>
        /// The SOAP version (0 - SOAP 1.1, 1 - SOAP 1.2).
        /// </summary>
        private int soapVersion;

        /// <summary>
        /// The SAX parser.
        /// </summary>
        private XmlTextParser parser;

        /// <summary>
        /// The event sink that receives the parser events.
        /// </summary>
        private SoapEventSink eventSink;

        /// <summary>
        /// The parameter value encoding mode.
        /// </summary>
        private int valueMode = 1;

        /// <summary>
        /// The SOAP encoding namespace.
        /// </summary>
        private string encodingNamespace = "http://schemas.xmlsoap.org/soap/encoding/";

        /// <summary>
        /// Additional headers.
        /// </summary>
        private string headers = "";

        /// <summary>
        /// The method name.
        /// </summary>
        private string methodName = "";

        /// <summary>
        /// The method URI.
        /// </summary>
        private string methodUri = "";

        /// <summary>
        /// The SOAP action.
        /// </summary>
        private string soapAction = "";

        /// <summary>
        /// The collection of parameters.
        /// </summary>
        private ObjectList3 parameters = new ObjectList3();

        /// <summary>
        /// The method namespace prefix.
        /// </summary>
        private string methodNamespacePrefix = "m";

        /// <summary>
        /// The encoding style namespace prefix.
        /// </summary>
        private string encodingStylePrefix = "encodingStyle";

        /// <summary>
        /// Method attribute.
        /// </summary>
        private string methodAttributes = "";

        /// <summary>
        /// Flag to see if we should parse the response or not.
        /// </summary>
        protected internal bool ParseResponse = true;

        /// <summary>
        /// Initializes the SOAPClient class and internal parser.
        /// </summary>
        /// <param name="owner">The owner, which receives the parser events if it is an event sink.</param>
        /// <param name="context">The context passed to the base class and the parser.</param>
        public SoapClient(object owner, object context) : base(owner, context) {
            if (owner is SoapEventSink) {
                eventSink = (SoapEventSink)owner;
            }
            ON(0L);
            this.parser = new XmlTextParser(null, context);
            try
            {
                this.parser.SetTrackElements(true);
                this.parser.SetBuildDom(true);
                SetParameterCount(0);
            }
            catch (EdiException)
            {
            }
            b(true);
        }

        /// <summary>
        /// Releases the resources held by the client.
        /// </summary>
        /// <param name="disposing">Dispose type.</param>
        public override void Dispose(bool disposing) {
            if (this.parser != null) {
                this.parser.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Prepares the outgoing request packet.
        /// </summary>
        /// <returns>Returns the outgoing request packet as a string.</returns>
        public string GetRequestXml() {
            return StringUtil2.xE(bs());
        }

        /// <summary>
        /// Handles property Setting/Getting.
        /// </summary>
        /// <param name="request">The property request.</param>
        /// <returns>A string representation of the resultant data.</returns>
        protected internal override string GetProperty(SettingRequest request) {
            if (request.a("IgnoreBadAttributePrefixes") || request.a("IgnoreBadElementPrefixes") || request.a("CacheContent") || request.a("PreserveWhitespace")) {
                return parser.ReadProperty(request);
            }
            if (request.a("MethodNamespacePrefix")) {
                if (request.S()) {
                    return methodNamespacePrefix;
                }
                methodNamespacePrefix = request.p();
            }
            else if (request.a("EncodingStyleNamespacePrefix")) {
                if (request.S()) {
                    return encodingStylePrefix;
                }
                encodingStylePrefix = request.p();
            }
            else {
                if (request.a("XSubTree") && request.S()) {
                    return GetSubTreeXml();
                }
                if (request.a("RequestPacket") && request.S()) {
                    return GetRequestXml();
                }
                if (request.a("MethodAttributes")) {
                    if (request.S()) {
                        return methodAttributes;
                    }
                    methodAttributes = request.p();
                }
                else if (request.a("ParseResponse")) {
                    if (request.S()) {
                        return ParseResponse.ToString();
                    }
                    ParseResponse = request.b();
                }
                else {
                    return base.GetProperty(request);
                }
            }
            return "";
        }

        /// <summary>
        /// Resets the client.
        /// </summary>
        public override void ResetState() {
            ProcessState(0);
        }

        /// <summary>
        /// Ends the current request.
        /// </summary>
        public override void EndRequest() {
            ProcessState(2);
        }

        /// <summary>
        /// Gets the current status of the SoapClient class.
        /// </summary>
        /// <returns>Returns the current status of the SoapClient class.</returns>
        public override int GetCurrentState() {
            return state;
        }

        /// <summary>
        /// Sets the SOAP action.
        /// </summary>
        /// <param name="action">The SOAP action.</param>
        public void SetSoapAction(string action) {
            soapAction = action != null ? action : "";
        }

        /// <summary>
        /// Sets the method name and updates the SOAP action.
        /// </summary>
        /// <param name="name">The method name.</param>
        public void SetMethodName(string name) {
            methodName = name != null ? name : "";
            if (methodUri.Length > 0 || methodName.Length > 0) {
                soapAction = methodUri + "#" + methodName;
            }
        }

        /// <summary>
        /// Sets the method namespace and updates the SOAP action.
        /// </summary>
        /// <param name="uri">The method namespace.</param>
        public void SetMethodNamespace(string uri) {
            methodUri = uri != null ? uri : "";
            if (methodUri.Length > 0 || methodName.Length > 0) {
                soapAction = methodUri + "#" + methodName;
            }
        }

        /// <summary>
        /// Gets the SOAP version of the SoapClient class.
        /// </summary>
        /// <returns>0 - SOAP 1.1, 1 - SOAP 1.2.</returns>
        public int GetSoapVersion() {
            return soapVersion;
        }

        /// <summary>
        /// Gets the XML of the current sub tree.
        /// </summary>
        /// <returns>The XML of the current sub tree.</returns>
        public string GetSubTreeXml() {
            return parser.GetDomValue();
        }

        /// <summary>
        /// Gets the namespace mappings of the parser.
        /// </summary>
        /// <returns>The namespace mappings of the parser.</returns>
        public ObjectList3 GetNamespaceDeclarations() {
            return parser.GetNamespaces();
        }

        /// <summary>
        /// Sets the parameter count.
        /// </summary>
        /// <param name="count">Parameter count.</param>
        private void SetParameterCount(int count) {
            if (count < 0) {
                throw new EdiException(202, "SOAPParamCount must be greater than or equal to 0.");
            }
            parameters.f(count);
        }

        /// <summary>
        /// Sets the SOAP encoding namespace used for SOAP parameters.
        /// </summary>
        /// <param name="encoding">The SOAP encoding namespace.</param>
        public void SetEncodingNamespace(string encoding) {
            encodingNamespace = encoding != null ? encoding : "";
        }

        /// <summary>
        /// Gets the incoming response string.
        /// </summary>
        /// <returns>Returns the incoming response packet, or the outgoing packet if no response was received.</returns>
        public string GetResponseText() {
            byte[] response = bZ();
            return StringUtil2.xE(response.Length != 0 ? response : bs());
        }

        /// <summary>
        /// Applies the specified path to the parser.
        /// </summary>
        /// <param name="path">The path.</param>
        public void RemoveNode(string path) {
            parser.ValidatePath(path);
        }

        /// <summary>
        /// Gets the envelope namespace for the current SOAP version.
        /// </summary>
        /// <returns>The envelope namespace.</returns>
        public string GetEnvelopeNamespace() {
            int version = GetSoapVersion();
            if (version == 1) {
                return "http://www.w3.org/2003/05/soap-envelope";
            }
            return "http://schemas.xmlsoap.org/soap/envelope/";
        }

        /// <summary>
        /// Gets the mime type of the outgoing request packet.
        /// </summary>
        /// <returns>Returns the mime-type of the outgoing request packet.</returns>
        public string GetContentType() {
            int version = GetSoapVersion();
            if (version == 1) {
                return "application/soap+xml; action=\"" + soapAction + "\";charset=UTF-8";
            }
            return "text/xml;charset=UTF-8";
        }

        /// <summary>
        /// Processes the specified event.
        /// </summary>
        /// <param name="action">The event to process.</param>
        public override void ProcessState(int action) {
            HandleEvent(action);
        }

        /// <summary>
        /// Escapes special characters
        /// </summary>
        /// <param name="source">Source string.</param>
        /// <param name="escapeQuotes">true to escape quotes - for attribute value, false - for element content.</param>
        /// <returns>Escaped string.</returns>
        private static string EscapeXml(string source, bool escapeQuotes) {
            TextBuffer2 result = new TextBuffer2();
            for (int i = 0; i < source.Length; i++) {
                char c = source[i];
                switch (c) {
                    case '\t':
                    case '\n':
                    case '\r':
                    case ' ':
                        result.Py(c);
                        continue;
                    case '<':
                        result.Py("&lt;");
                        continue;
                    case '>':
                        result.Py("&gt;");
                        continue;
                    case '&':
                        result.Py("&amp;");
                        continue;
                    case '"':
                        if (escapeQuotes) {
                            result.Py("&quot;");
                            continue;
                        }
                        result.Py(c);
                        continue;
                    default:
                        result.Py(c);
                        continue;
                }
            }
            return result.S();
        }

        /// <summary>
        /// Handles client requests.
        /// </summary>
        /// <param name="action">An event.</param>
        private void HandleEvent(int action) {
            if (action == 0) {
                uI();
                return;
            }
            object lockObject = syncRoot;
            bool lockTaken = false;
            try {
                System.Threading.Monitor.Enter(lockObject, ref lockTaken);
                if (state != 0) {
                    throw new EdiException(168, "Busy performing current operation.");
                }
                uG();
                state = action;
            } finally {
                if (lockTaken) {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
            try {
                switch (action) {
                    case 1:
                        WriteEnvelope();
                        try {
                            base.ProcessState(2);
                        }
                        catch (EdiException requestError) {
                            if (requestError.n() == 151 || requestError.n() == 163) {
                                if (bN().IndexOf("xml", System.StringComparison.Ordinal) >= 0) {
                                    aS(bZ());
                                    ReadResponseParameters();
                                }
                            }
                            throw requestError;
                        }
                        if (ParseResponse) {
                            ReadResponseParameters();
                            break;
                        }
                        break;
                    case 2:
                        aS(EmptyBytes.hmj);
                        parser.FinishParsing();
                        SetParameterCount(0);
                        base.ProcessState(4);
                        break;
                    case 3:
                        WriteEnvelope();
                        break;
                    case 4:
                        try {
                            base.ProcessState(2);
                        }
                        catch (EdiException sendError) {
                            if (sendError.n() == 151 || sendError.n() == 163) {
                                if (bN().IndexOf("xml", System.StringComparison.Ordinal) >= 0) {
                                    aS(bZ());
                                    ReadResponseParameters();
                                }
                            }
                            throw sendError;
                        }
                        aS(EmptyBytes.hmj);
                        break;
                    case 5:
                        ReadResponseParameters();
                        break;
                }
                return;
            }
            catch (EdiException error) {
                aS(EmptyBytes.hmj);
                vQ(error);
                return;
            } finally {
                lockObject = syncRoot;
                lockTaken = false;
                try {
                    System.Threading.Monitor.Enter(lockObject, ref lockTaken);
                    state = 0;
                    if (O != null) {
                        if (O.n() == 201) {
                            VM();
                        }
                        ((EmptyBytes)this).J();
                    }
                } finally {
                    if (lockTaken) {
                        System.Threading.Monitor.Exit(lockObject);
                    }
                }
            }
        }

        /// <summary>
        /// Add the Soap Action to the headers if using SOAP 1.1
        /// </summary>
        /// <param name="headerBuffer">The buffer to add the action to.</param>
        protected internal override void WriteSoapActionHeader(TextBuffer2 headerBuffer) {
            if (GetSoapVersion() == 0) {
                headerBuffer.Py("SOAPAction: " + soapAction + "\r\n");
            }
        }

        /// <summary>
        /// Gets the current prefix for the envelope namespace.
        /// </summary>
        /// <returns>Returns the encoding prefix (i.e. SOAP-ENV).</returns>
        private string GetEnvelopePrefix() {
            string envelopeNamespace = GetEnvelopeNamespace();
            for (int i = 0; i < GetNamespaceDeclarations().Count; i++) {
                NamespaceBinding binding = (NamespaceBinding)GetNamespaceDeclarations()[i];
                if (StringUtil2.Gd(envelopeNamespace, binding.x())) {
                    return binding.q();
                }
            }
            return "SOAP-ENV";
        }

        /// <summary>
        /// Initiates SOAP XML creation.
        /// </summary>
        protected internal void WriteEnvelope() {
            if (methodName.Length == 0) {
                throw new EdiException(171, "No method name. Please specify a valid MethodName.");
            }
            if (methodUri.Length == 0) {
                throw new EdiException(172, "No method URI. Please specify a valid MethodURI.");
            }
            if (StringUtil2.TQ(uW())) {
                rr(GetContentType());
            }
            string prefix = GetEnvelopePrefix();
            string envelopeNamespace = GetEnvelopeNamespace();
            ByteBuilder buffer = new ByteBuilder();
            buffer.x("UTF-8");
            buffer.l("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            buffer.l("<" + prefix + ":Envelope xmlns:" + prefix + "=\"" + envelopeNamespace + "\"");
            if (encodingNamespace.Length > 0) {
                buffer.l(" " + prefix + ":" + encodingStylePrefix + "=\"" + encodingNamespace + "\"");
            }
            for (int i = 0; i < parser.GetNamespaceCount(); i++) {
                NamespaceBinding binding = parser.GetNamespace(i);
                if (!binding.R(envelopeNamespace)) {
                    buffer.l(" xmlns:" + binding.q() + "=\"" + binding.x() + "\"");
                }
            }
            buffer.l(">");
            if (headers.Length > 0) {
                buffer.l("<" + prefix + ":Header>" + headers + "</" + prefix + ":Header>");
            }
            buffer.l("<" + prefix + ":Body><");
            if (methodNamespacePrefix.Length > 0) {
                buffer.l(methodNamespacePrefix + ":");
            }
            buffer.l(methodName);
            if (methodUri.Length > 0) {
                buffer.l("");
                if (methodNamespacePrefix.Length > 0) {
                    buffer.l(":" + methodNamespacePrefix);
                }
                buffer.l("=\"" + methodUri + "\"");
            }
            if (methodAttributes != null && methodAttributes.Length > 0) {
                if (!methodAttributes.StartsWith(" ", System.StringComparison.Ordinal)) {
                    buffer.l(" ");
                }
                buffer.l(methodAttributes);
            }
            buffer.l(">");
            for (int i = 0; i < parameters.Count; i++) {
                SoapParameter parameter = (SoapParameter)parameters[i];
                if (parameter != null) {
                    string name = parameter.GetElementName();
                    if (name == null) {
                        name = "";
                    }
                    string attributes = parameter.GetAttributes();
                    if (attributes == null) {
                        attributes = "";
                    }
                    else if (attributes.Length > 0) {
                        if (valueMode == 1) {
                            attributes = EscapeXml(attributes, true);
                        }
                        attributes = " " + attributes;
                    }
                    buffer.l("<" + name + attributes + ">");
                    int length = parameter.GetBufferLength();
                    if (length == 0) {
                        buffer.l("");
                    }
                    else if (valueMode == 0) {
                        string text = parameter.GetBufferText();
                        text = EscapeXml(text, false);
                        buffer.l(text);
                    }
                    else {
                        int offset = 0;
                        int remaining = length;
                        while (remaining > 0) {
                            int chunk = remaining > 65536 ? 65536 : remaining;
                            buffer.C(parameter.GetBufferChunk(offset, chunk));
                            remaining -= chunk;
                            offset += chunk;
                        }
                    }
                    buffer.l("</" + name + ">");
                }
            }
            if (methodNamespacePrefix.Length > 0) {
                buffer.l("</" + methodNamespacePrefix + ":");
            }
            else {
                buffer.l("</");
            }
            buffer.l(methodName + "></" + prefix + ":Body>");
            buffer.l("</" + prefix + ":Envelope>");
            aS(buffer.g());
        }

        /// <summary>
        /// Parses the incoming SOAP response packet.
        /// </summary>
        protected internal void ParseResponseText() {
            parser.ParseFragment(GetResponseText(), false);
        }

        /// <summary>
        /// Populates the contents of the SoapClient class when a response has been received.
        /// </summary>
        protected internal void ReadResponseParameters() {
            ParseResponseText();
            if (parser.HasPath("/Envelope/Body/Fault")) {
                parser.ValidatePath("/Envelope/Body/Fault");
                throw new EdiException(173, "SOAP Fault. See the FaultCode or FaultString property for details.");
            }
            SetParameterCount(0);
            if (!parser.TrySelectPath("/Envelope/Body/[1]")) {
                return;
            }
            for (int count = parser.GetSelectedNodes().Count, index = 1; index <= count; index++) {
                if (!parser.TrySelectPath("/Envelope/Body/[1]/[" + index + "]")) {
                    break;
                }
                TextBuffer2 attributes = new TextBuffer2();
                bool first = true;
                for (int i = 0; i < parser.Attributes.Count; i++) {
                    HtmlAttribute attribute = (HtmlAttribute)parser.Attributes[i];
                    if (!first) {
                        attributes.Py(' ');
                    }
                    attributes.Py(attribute.C()).Py("=\"").Py(attribute.f()).Py("\"");
                    first = false;
                }
                parameters.Add(new SoapParameter(parser.GetDomName(), parser.GetDomText(), attributes.S()));
            }
        }

        /// <summary>
        /// Forwards the node start event to the event sink.
        /// </summary>
        public override void OnNodeStart(int kind, string text) {
            if (eventSink != null) {
                eventSink.KG(kind, text);
            }
        }

        /// <summary>
        /// Forwards the attribute event to the event sink.
        /// </summary>
        public override void OnAttribute(string name, int index, string value, string uri) {
            if (eventSink != null) {
                eventSink.tu(name, index, value);
            }
        }

        /// <summary>
        /// Forwards the flags event to the event sink.
        /// </summary>
        public override void OnFlagsRead(string name, bool[] flags) {
            if (eventSink != null) {
                eventSink.KF(name, flags);
            }
        }

        /// <summary>
        /// Forwards the indexed text event to the event sink.
        /// </summary>
        public override void OnIndexedText(int index, string text) {
            base.OnIndexedText(index, text);
            if (eventSink != null) {
                eventSink.KI(index, text);
            }
        }

        /// <summary>
        /// Forwards the name and value event to the event sink.
        /// </summary>
        public override void OnNameValue(string name, string value) {
            if (eventSink != null) {
                eventSink.Km(name, value);
            }
        }

        /// <summary>
        /// Forwards the full element event to the event sink.
        /// </summary>
        public override void OnFullElement(string name, string prefix, string uri, string localName, string text, bool flag) {
            if (eventSink != null) {
                eventSink.P(name, prefix, uri, localName, text, flag);
            }
        }

        /// <summary>
        /// Forwards the binary start event to the event sink.
        /// </summary>
        public override void OnBinaryStart(int index) {
            if (index == 1 && eventSink != null) {
                eventSink.cd(index);
            }
        }

        /// <summary>
        /// Forwards a binary chunk to the event sink.
        /// </summary>
        public override void OnBinaryChunk(int index, long length, byte[] data) {
            if (index == 1 && eventSink != null) {
                eventSink.tc(index, length, cjm[index].V(length));
            }
        }

        /// <summary>
        /// Forwards the binary end event to the event sink.
        /// </summary>
        public override void OnBinaryEnd(int index) {
            if (index == 1 && eventSink != null) {
                eventSink.cZ(index);
            }
        }

        /// <summary>
        /// Forwards the text event to the event sink.
        /// </summary>
        public override void OnTextInt(int kind, string text) {
            if (eventSink != null) {
                eventSink.KA(kind, text);
            }
        }

        /// <summary>
        /// Forwards the text pair event to the event sink.
        /// </summary>
        public override void OnTextPair(int kind, string first, string second) {
            if (eventSink != null) {
                eventSink.tL(kind, first, second);
            }
        }
    }
}

namespace DataAccess {
    /// <summary>
    /// A SOAP parameter.
    /// </summary>
    internal sealed class SoapParameter : BaseCommand {
        /// <summary>
        /// The parameter name.
        /// </summary>
        private string name;

        /// <summary>
        /// The attributes in form of name="value" name="value" etc.
        /// </summary>
        private string attributes;

        public SoapParameter() : this("", "", "") {
        }

        private ByteBuilder buffer = new ByteBuilder();

        /// <summary>
        /// Creates a SOAPParam object with the specified information.
        /// </summary>
        /// <param name="name">SOAP parameter name.</param>
        /// <param name="value">SOAP parameter value in string form.</param>
        /// <param name="attributes">SOAP parameter attribute values.</param>
        public SoapParameter(string name, string value, string attributes) {
            this.name = name;
            buffer.x("UTF-8");
            buffer.U(value);
            this.attributes = attributes;
        }

        /// <summary>
        /// Get the SOAP Parameter name.
        /// </summary>
        /// <returns>The SOAP Parameter name.</returns>
        public string GetElementName() {
            return name;
        }

        /// <summary>
        /// Gets the parameter value in string form.
        /// </summary>
        /// <returns>The Parameter value in string form.</returns>
        public string GetBufferText() {
            return buffer.C();
        }

        /// <summary>
        /// Gets the Parameter in binary form.
        /// </summary>
        /// <param name="offset">Start position.</param>
        /// <param name="length">Length to read.</param>
        /// <returns>The Parameter value in binary form.</returns>
        public byte[] GetBufferChunk(int offset, int length) {
            return buffer.g(offset, offset + length);
        }

        /// <summary>
        /// Gets the parameter length.
        /// </summary>
        /// <returns>The Parameter length.</returns>
        public int GetBufferLength() {
            return buffer.U();
        }

        /// <summary>
        /// Gets the parameter attribute values.
        /// </summary>
        /// <returns>The parameter attribute values.</returns>
        public string GetAttributes() {
            return attributes;
        }

        /// <summary>
        /// Copy this object.
        /// </summary>
        /// <returns>Clone of this object.</returns>
        public override object Clone() {
            return MemberwiseClone();
        }
    }
}
