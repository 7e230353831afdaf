// ServiceHeaderDocument's base and pieces, like its twins 088's ServiceHeaderSerializer (its RnifDocumentBase, 088's
// src/PgpMimeProcessor.cs, and its sink ServiceHeaderForwarder) and 089's ServiceHeaderWriter (ServiceHeaderBase):
// the RNIF service header is written as indented XML into a ByteBuffer and read back through StreamClient's cursor by paths
// relative to the selected element. The short names are the ones ServiceHeaderDocument calls.
namespace OAuthClient {
  internal abstract class DocumentBase : StreamClient {
    // 088's RnifDocumentBase.sectionChanged: a field was set since the header was last written or parsed
    protected internal bool C;
    private readonly string headerName;
    private int rnifVersion = 1;

    // 088's RnifDocumentBase(owner, headerName): the header's tag name, told in a missing field's error
    protected DocumentBase(object owner, string headerName) : base(null, owner) {
      this.headerName = headerName;
    }

    // 088's RnifDocumentBase.OnReset
    protected internal virtual void DetectChanges() { }

    // 088's RnifDocumentBase.BuildDocument
    protected internal abstract string BuildXml();

    // 088's RnifDocumentBase.ParseDocument
    protected internal abstract void ParseDocument();

    // 088's RnifDocumentBase.GetRnifVersion: 1 (RNIF 1.1) or 0 (RNIF 2.0); anything else fails with 3004
    protected internal int j() {
      if (rnifVersion < 0 || rnifVersion >= 2) {
        throw new CryptoException(3004, "Invalid RNIF version value.");
      }
      return rnifVersion;
    }

    // 088's XmlTextParser.FinishParsing: what was fed forgotten, the cursor back on the document
    protected internal void GU() {
      Clear();
      CursorSelect("/");
    }

    // 088's XmlTextParser.HasPath
    protected internal bool gC(string path) { return CursorContains(path); }

    // 088's XmlTextParser.ValidatePath: the path's element selected
    protected internal void gw(string path) { CursorSelect(path); }

    // 088's RnifDocumentBase.TryReadHeader: selects the path when it is there; a missing required one fails with 3007
    protected internal bool u(string path, bool required) {
      if (gC(path)) {
        gw(path);
        return true;
      }
      if (required) {
        throw new CryptoException(3007, headerName + " header is missing the required field \"" + path + "\".");
      }
      return false;
    }

    // 088's RnifDocumentBase.AppendHeaderValue: the buffer set to the path's text, "" when an optional one is missing
    protected internal void E(ByteBuffer buffer, string path, bool required) {
      buffer.B(u(path, required) ? GetHint() : "");
    }

    // 088's RnifDocumentBase.AppendHeaderWithValue: reads the path's text, then selects the way back (always required)
    protected internal void c(ByteBuffer buffer, string path, string back, bool required) {
      E(buffer, path, required);
      u(back, true);
    }

    // 088's RnifDocumentBase.AppendValue: a field set, the header marked changed
    protected internal void E(ByteBuffer buffer, string value) {
      buffer.B(value);
      C = true;
    }

    // 088's RnifDocumentBase.AppendOpenTag
    protected internal void E(ByteBuffer xml, string tag, int indent, bool newLine) {
      OpenTag(xml, tag, "", indent, newLine);
    }

    // 088's RnifDocumentBase.AppendOpenTagRaw: the attribute text only when there is one
    private static void OpenTag(ByteBuffer xml, string tag, string attributes, int indent, bool newLine) {
      for (int i = 0; i < indent; i++) {
        xml.S("  ");
      }
      xml.S("<" + tag);
      if (attributes.Length > 0) {
        xml.S(" " + attributes);
      }
      xml.S(">" + (newLine ? "\r\n" : ""));
    }

    // 088's RnifDocumentBase.AppendCloseTag: a line break only after an indented tag
    protected internal void c(ByteBuffer xml, string tag, int indent) {
      CloseTag(xml, tag, indent, indent > 0);
    }

    // 088's RnifDocumentBase.AppendCloseTagRaw
    private static void CloseTag(ByteBuffer xml, string tag, int indent, bool newLine) {
      for (int i = 0; i < indent; i++) {
        xml.S("  ");
      }
      xml.S("</" + tag + ">");
      if (newLine) {
        xml.S("\r\n");
      }
    }

    // 088's RnifDocumentBase.AppendElement
    protected internal void V(ByteBuffer xml, string tag, ByteBuffer value, int indent) {
      k(xml, tag, value.P(), indent);
    }

    // 088's RnifDocumentBase.AppendTextElement
    protected internal void k(ByteBuffer xml, string tag, string text, int indent) {
      ElementWithText(xml, tag, "", text, indent);
    }

    // 088's RnifDocumentBase.AppendElementWithText: the inline element's close tag is not indented and ends the line
    private static void ElementWithText(ByteBuffer xml, string tag, string attributes, string text, int indent) {
      OpenTag(xml, tag, attributes, indent, false);
      xml.S(text);
      CloseTag(xml, tag, 0, true);
    }

    // 088's RnifDocumentBase.AppendNamedElement: an outer element holding one inner text element
    protected internal void M(ByteBuffer xml, string outer, string inner, ByteBuffer value, int indent) {
      F(xml, outer, inner, "", value, indent);
    }

    // 088's RnifDocumentBase.AppendNestedElement: the same, with the inner element's attributes
    protected internal void F(ByteBuffer xml, string outer, string inner, string attributes, ByteBuffer value, int indent) {
      E(xml, outer, indent, true);
      ElementWithText(xml, inner, attributes, value.P(), indent + 1);
      c(xml, outer, indent);
    }
  }

  // 088's RnifMimeBody as ServiceHeaderDocument reads it (089's PayloadSource): the MIME parts among which the attachments are
  internal interface AttachmentSource {
    // 088's RnifMimeBody.GetParts
    DirEntryList Sc();
  }

  internal partial class IAttachmentContent {
    private string contentId = "";

    // 088's MimeEntity.GetContentId: the part's Content-ID
    public string D() { return contentId; }
  }

  // 088's MimeAttachment as ServiceHeaderDocument reads and makes it (089's Attachment): a part listed in the header's Manifest
  internal sealed class AttachmentItem : IAttachmentContent {
    private string description = "", contentType = "", contentLocation = "", outputDirectory = "";

    // 088's MimeAttachment.IsText (its file label) and SanitizeFileName: the description
    public string F() { return description; }

    public void u(string value) { description = value; }

    // 088's MimeAttachment.GetName and SetBoundary: the content type
    public string r() { return contentType; }

    public void j(string value) { contentType = value; }

    // 088's MimeAttachment.GetContentLocation and SetContentLocation: the URI
    public string t() { return contentLocation; }

    public void W(string value) { contentLocation = value; }

    // 088's MimeAttachment.SetOutputDirectory
    public void o(string value) { outputDirectory = value; }
  }

  // 088's StringPair (ServiceHeaderSerializer's quality of service elements): a classification code and its value
  internal sealed class QualityOfServiceItem {
    private readonly string code, value;

    public QualityOfServiceItem(string code, string value) {
      this.code = code;
      this.value = value;
    }

    public string S() { return code; }

    public string g() { return value; }
  }

  // 088's lPX: the owner ServiceHeaderAttachmentSink relays its parts and events to, in the order of its Send*/Emit* methods
  internal interface ServiceMessageTarget {
    void JU(string name, string contentType, byte[] data);
    void nJ(string name, string contentType, string contentId, string fileName, string encoding, string content);
    void JK(string name, string contentType, string content);
    void JT(int type, string name, string value);
    void Kw(int type, string text);
    void KJ(string name, bool[] values);
  }

  internal abstract partial class ClientBase {
    // 088's ComponentBase.Mh (transferredHeaders): the headers of the last response, one "Name: value" a line
    protected internal string transferredHeaders = "";

    public string gu() { return transferredHeaders; }

    // 088's ComponentBase.Release: the component's work ended, its state put back (ServiceHeaderAttachmentSink's)
    public virtual void Reset() { ClearState(); }

    // 088's ComponentBase.ResetFields: the request state put back; a component extends it with its own fields
    protected internal virtual void ClearState() { Az(); }

    // 088's ComponentBase.GetResponseText: a component's own settings before ConfigBase's (ProcessSetting's last step)
    protected internal virtual string ReadTransferredOrResponse(SettingReader setting) { return ProcessProperty(setting); }

    // 088's ComponentBase.ForwardError/ForwardCode/ForwardFlags: the log, coded-message and flags events raised, which
    // ServiceHeaderAttachmentSink relays to its owner instead
    public virtual void EmitTypedValue(int type, string name, string value) { NotifyResult(type, name, value); }

    public virtual void EmitTypedText(int type, string text) { NotifyCodedMessage(type, text); }

    public virtual void EmitBooleanArray(string name, bool[] values) { NotifyFlags(name, values); }
  }

  internal sealed partial class CipherTransform {
    // 088's HexCodec.LQ: strict
    public void gv(bool value) { yu(value); }
  }
}
namespace OAuthClient {
  internal partial class ByteBuffer {
    // 088's ByteBuffer2.S (089's TC): the first count bytes dropped (a resource id's "cid:")
    public void V(int count) { SM(count); }
  }
}
