// ServiceHeaderWriter's base and pieces, like its twin 088's ServiceHeaderSerializer and the RnifDocumentBase it stands on
// (088's src/PgpMimeProcessor.cs): the RNIF header is written as indented XML into a ByteBuffer2 and read back from the
// reader's DOM (MarkupParser, fed with hw) by paths relative to the selected node. The short names are the base members
// ServiceHeaderWriter calls, each the RnifDocumentBase member its call stands for.
namespace ODataProvider {
    internal abstract class ServiceHeaderBase : XmlDocumentReader {
        // 088's RnifDocumentBase.sectionChanged: a field was set since the header was last written or parsed
        protected internal bool I;
        private readonly string headerName;
        private int rnifVersion = 1;

        // 088's RnifDocumentBase(owner, headerName): the header's tag name, told in a missing field's error
        public ServiceHeaderBase(object owner, string headerName) : base(null, owner) {
            this.headerName = headerName;
        }

        // 088's RnifDocumentBase.OnReset
        protected internal virtual void MarkDirtyOnAttachmentChange() {
        }

        // 088's RnifDocumentBase.BuildDocument
        protected internal abstract string BuildXml();

        // 088's RnifDocumentBase.ParseDocument
        protected internal abstract void ParseXml();

        // 088's RnifDocumentBase.GetRnifVersion: 1 (RNIF 1.1) or 0 (RNIF 2.0); anything else fails with 3004
        protected internal int X() {
            if (rnifVersion < 0 || rnifVersion >= 2) {
                throw new ProtocolException(3004, "Invalid RNIF version value.");
            }
            return rnifVersion;
        }

        // 088's RnifDocumentBase.TryReadHeader: selects the path when it is there; a missing required one fails with 3007
        protected internal bool d(string path, bool required) {
            if (mn(path)) {
                mY(path);
                return true;
            }
            if (required) {
                throw new ProtocolException(3007, headerName + " header is missing the required field \"" + path + "\".");
            }
            return false;
        }

        // 088's RnifDocumentBase.AppendHeaderValue: the buffer set to the path's text, "" when an optional one is missing
        protected internal void o(ByteBuffer2 buffer, string path, bool required) {
            buffer.H(d(path, required) ? TF() : "");
        }

        // 088's RnifDocumentBase.AppendHeaderWithValue: reads the path's text, then selects the way back (always required)
        protected internal void W(ByteBuffer2 buffer, string path, string back, bool required) {
            o(buffer, path, required);
            d(back, true);
        }

        // 088's RnifDocumentBase.AppendValue: a field set, the header marked changed
        protected internal void X(ByteBuffer2 buffer, string value) {
            buffer.H(value);
            I = true;
        }

        // 088's RnifDocumentBase.AppendOpenTag
        protected internal void m(ByteBuffer2 xml, string tag, int indent, bool newLine) {
            OpenTag(xml, tag, "", indent, newLine);
        }

        // 088's RnifDocumentBase.AppendOpenTagRaw: the attribute text only when there is one
        private static void OpenTag(ByteBuffer2 xml, string tag, string attributes, int indent, bool newLine) {
            for (int i = 0; i < indent; i++) {
                xml.N("  ");
            }
            xml.N("<" + tag);
            if (attributes.Length > 0) {
                xml.N(" " + attributes);
            }
            xml.N(">" + (newLine ? "\r\n" : ""));
        }

        // 088's RnifDocumentBase.AppendCloseTag: a line break only after an indented tag
        protected internal void X(ByteBuffer2 xml, string tag, int indent) {
            CloseTag(xml, tag, indent, indent > 0);
        }

        // 088's RnifDocumentBase.AppendCloseTagRaw
        private static void CloseTag(ByteBuffer2 xml, string tag, int indent, bool newLine) {
            for (int i = 0; i < indent; i++) {
                xml.N("  ");
            }
            xml.N("</" + tag + ">");
            if (newLine) {
                xml.N("\r\n");
            }
        }

        // 088's RnifDocumentBase.AppendElement
        protected internal void g(ByteBuffer2 xml, string tag, ByteBuffer2 value, int indent) {
            o(xml, tag, value.N(), indent);
        }

        // 088's RnifDocumentBase.AppendTextElement
        protected internal void o(ByteBuffer2 xml, string tag, string text, int indent) {
            ElementWithText(xml, tag, "", text, indent);
        }

        // 088's RnifDocumentBase.AppendElementWithText: the inline element's close tag is not indented and ends the line
        private static void ElementWithText(ByteBuffer2 xml, string tag, string attributes, string text, int indent) {
            OpenTag(xml, tag, attributes, indent, false);
            xml.N(text);
            CloseTag(xml, tag, 0, true);
        }

        // 088's RnifDocumentBase.AppendNamedElement: an outer element holding one inner text element
        protected internal void y(ByteBuffer2 xml, string outer, string inner, ByteBuffer2 value, int indent) {
            m(xml, outer, inner, "", value, indent);
        }

        // 088's RnifDocumentBase.AppendNestedElement: the same, with the inner element's attributes
        protected internal void m(ByteBuffer2 xml, string outer, string inner, string attributes, ByteBuffer2 value, int indent) {
            m(xml, outer, indent, true);
            ElementWithText(xml, inner, attributes, value.N(), indent + 1);
            X(xml, outer, indent);
        }
    }

    internal partial class XmlDocumentReader {
        // 088's XmlTextParser.HasPath (JP, ContainsPath, under the name ServiceHeaderWriter calls)
        public bool mn(string path) { return JP(path); }

        // 088's XmlTextParser.FinishParsing: the pending text told and the parser's state reset (MarkupParser.ResetInternal)
        public void Yq() {
            if (feed != null) {
                feed.ResetInternal();
            }
            lastPath = "";
        }
    }

    // 088's RnifMimeBody as ServiceHeaderWriter reads it: the MIME parts of the payload, among which the attachments are
    internal interface PayloadSource {
        // 088's RnifMimeBody.GetParts
        ObjectList2 YO();
    }

    // 088's MimeAttachment as ServiceHeaderWriter reads and makes it: a part of the payload listed in the header's Manifest
    internal sealed class Attachment {
        private string description = "";
        private string contentType = "";
        private string contentLocation = "";
        private string contentId = "";
        private string outputDirectory = "";

        // 088's MimeAttachment.IsText (its file label): the description
        public string C() { return description; }

        // 088's MimeAttachment.SanitizeFileName
        public void A(string value) { description = value; }

        // 088's MimeAttachment.GetName: the content type
        public string H() { return contentType; }

        // 088's MimeAttachment.SetBoundary
        public void R(string value) { contentType = value; }

        // 088's MimeAttachment.GetContentLocation: the URI
        public string d() { return contentLocation; }

        // 088's MimeAttachment.SetContentLocation
        public void S(string value) { contentLocation = value; }

        // 088's MimeEntity.GetContentId
        public string o() { return contentId; }

        // 088's MimeAttachment.SetOutputDirectory
        public void m(string value) { outputDirectory = value; }
    }

    // 088's StringPair (ServiceHeaderSerializer's quality of service elements): a classification code and its value
    internal sealed class QualityElement {
        private readonly string code;
        private readonly string value;

        public QualityElement(string code, string value) {
            this.code = code;
            this.value = value;
        }

        public string i() { return code; }

        public string t() { return value; }
    }

    internal sealed partial class ByteBuffer2 {
        // 088's ByteBuffer2.uq: whether the text starts with the given text
        public bool TA(string prefix) { return N().StartsWith(prefix, System.StringComparison.Ordinal); }

        // 088's ByteBuffer2.S (qR): drops the first count bytes
        public void TC(int count) {
            byte[] rest = C();
            d();
            data.Write(rest, count, rest.Length - count);
        }

        // 088's ByteBuffer2.k: whether the text equals the given text
        public bool Td(string text) { return string.Equals(N(), text, System.StringComparison.Ordinal); }

        // 088's ByteBuffer2.Y: whether the text equals the given text, case ignored
        public bool Tf(string text) { return string.Equals(N(), text, System.StringComparison.OrdinalIgnoreCase); }

        // 088's ByteBuffer2.R: the text as a whole number, 0 when it is none (StringUtil.NG)
        public int E() { return StringUtil.NG(N()); }
    }
}
