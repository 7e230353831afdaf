using System.Globalization;
using System.Text;

namespace DataAccess
{
	/// <summary>
	/// The base of an EDI standard (held by no part): DxsStandard (7), EdifactStandard (1) and the wrappers X12Reader (JSON, 6)
	/// and EdiXmlWriter (XML), which hand each call to an inner standard. Each standard has its delimiters, the six tags of
	/// its control segments (interchange, group and transaction headers, then the transaction, group and interchange
	/// trailers; "" where it has none, as DxsStandard's group), the message version, and the envelope calls that each
	/// standard answers for itself. The first commit names the same members differently in each subclass; the overridden ones
	/// stand here under DxsStandard's and EdifactStandard's names (X12Reader's where neither overrides), the subclasses'
	/// other names are one-line forwarders, as the wrappers call their inner standard under their own names.
	/// </summary>
	internal abstract class EdiWriterBase
	{
		private readonly Delimiters delimiters = new Delimiters();
		private string messageVersion = "";
		private bool strictMode;
		private bool trimmed;
		private bool wrapped;

		// DxsStandard/EdifactStandard's InitControlSegments: the six control segment tags; X12Reader names the array SegmentTags, EdiXmlWriter tagTypeArray.
		protected string[] controlSegmentTags = new string[] { "", "", "", "", "", "" };
		protected string[] SegmentTags { get { return controlSegmentTags; } set { controlSegmentTags = value; } }
		protected string[] tagTypeArray { get { return controlSegmentTags; } set { controlSegmentTags = value; } }

		// DxsStandard and EdifactStandard set nothing of their delimiters themselves: a standard starts from its defaults (Reset2).
		protected EdiWriterBase()
		{
			Reset2();
		}

		// The standard's number (DxsStandard 7, EdifactStandard 1, X12Reader 6; EdiDocumentWriter's GetStandardId, SchemaLoader's GetStandardType: 1 is EDIFACT's CONTRL; EdiTranslator's IQ: 1, 2, 6).
		public abstract int GetStandardId();
		public int GetHandlerKind() { return GetStandardId(); }
		public int GetWriterKind() { return GetStandardId(); }
		public int GetStandardType() { return GetStandardId(); }
		public int IQ() { return GetStandardId(); }

		// The standard's default delimiters (DxsStandard's '*' '~' '>' '^', EdifactStandard's '+' '\'' ':' '*' '?'), set by Reset2.
		public abstract void ConfigureDelimiters(Delimiters delimiters);

		// The four envelope values each standard reads off a header at its own element (EdifactStandard: UNB's 4, UNG's 4, UNH's 0, UNH's message type);
		// the trailers below repeat the first three as the interchange, group and transaction control numbers.
		public abstract string GetSenderId(EdiSegment segment);
		public abstract string GetSenderQualifier(EdiSegment segment);
		public abstract string GetReceiverId(EdiSegment segment);
		public abstract string GetSegmentTag(EdiSegment segment);
		public string ReadElementText(EdiSegment segment) { return GetSenderId(segment); }
		public string ReadTagText(EdiSegment segment) { return GetSenderQualifier(segment); }
		public string ReadAttributeText(EdiSegment segment) { return GetReceiverId(segment); }
		public string ReadValueText(EdiSegment segment) { return GetSegmentTag(segment); }
		public string GetRequiredText(EdiSegment segment) { return GetSenderId(segment); }
		public string GetOptionalText(EdiSegment segment) { return GetSenderQualifier(segment); }
		public string GetNodeValue(EdiSegment segment) { return GetReceiverId(segment); }
		public string GetTextForNode(EdiSegment segment) { return GetSegmentTag(segment); }
		// EdiTranslator: the interchange's control number at its start (jP), the transaction's (jZ) and its type (GO, "transactionName").
		public string jP(EdiSegment segment) { return GetSenderId(segment); }
		public string jZ(EdiSegment segment) { return GetReceiverId(segment); }
		public string GO(EdiSegment segment) { return GetSegmentTag(segment); }

		// The message version: EdifactStandard.ValidateSegment and DxsStandard.ParseEnvelope set it (SetMessageVersion), EdiDocumentWriter.StartInterchange
		// gives it (ApplyName), IsVersionSupported and BuildHeader read it (GetMessageVersion), SchemaLoader.FindSchema keys schemas by it (GetVersion).
		public virtual string ReadRawText() { return messageVersion; }
		protected internal virtual void ApplyRawText(string version) { messageVersion = version ?? ""; }
		public string GetMessageVersion() { return ReadRawText(); }
		public string GetVersion() { return ReadRawText(); }
		public string GetRootName() { return ReadRawText(); }
		public void SetMessageVersion(string version) { ApplyRawText(version); }
		public void ApplyName(string version) { ApplyRawText(version); }
		// ConversionOptions.GetVersionName (Iu); EdiTranslator.BeginTransaction gives the input's version to the output writer (GH).
		public string Iu() { return ReadRawText(); }
		public void GH(string version) { ApplyRawText(version); }

		// The definition of a control segment's tag, null for another tag (DxsStandard, EdifactStandard; EdiDocumentWriter falls back to it).
		public abstract EdiSegmentDefinition GetSchema(string tag);
		public EdiSegmentDefinition LookupNode(string tag) { return GetSchema(tag); }
		public EdiSegmentDefinition FindRecord(string tag) { return GetSchema(tag); }

		// The name a segment is written under: its tag, as EdiXmlWriter.WriteNode names a segment's element by getName().
		public virtual string ReadContentText(EdiSegment segment) { return segment.GetTag(); }
		public string GetNodeName(EdiSegment segment) { return ReadContentText(segment); }

		// Whether the standard's version allows repeated elements (EdiDocumentWriter.RepeatElement's SupportsRepetition; DxsStandard from version 402 on);
		// a standard that does not say allows them, as EdifactStandard, whose default delimiters have a repetition separator.
		public virtual bool IsVersionSupported() { return true; }
		public bool SupportsRepetition() { return IsVersionSupported(); }
		public bool IsAtEnd() { return IsVersionSupported(); }
		public bool HasPendingOutput() { return IsVersionSupported(); }

		// The inner standard of a wrapper (X12Reader's innerHandler, EdiXmlWriter's reader), none for a standard itself (SchemaLoader tests null).
		public virtual EdiWriterBase GetInnerHandler() { return null; }
		public EdiWriterBase GetInnerWriter() { return GetInnerHandler(); }
		public EdiWriterBase GetInnerStandard() { return GetInnerHandler(); }
		public EdiWriterBase Ic() { return GetInnerHandler(); }

		// A read segment's own checks (DxsStandard's DXS elements, EdifactStandard's UNH version).
		public abstract void ValidateSegment(EdiSegment segment);
		public void WriteNode(EdiSegment segment) { ValidateSegment(segment); }
		public void ApplyNode(EdiSegment segment) { ValidateSegment(segment); }

		// The interchange header read from its text (DxsStandard's DXS, EdifactStandard's UNA/UNB).
		public abstract EdiSegment ParseEnvelope(EdiLookupContext context, string text);
		public EdiSegment ReadTagNode(EdiLookupContext context, string text) { return ParseEnvelope(context, text); }
		public EdiSegment ResolveNode(EdiLookupContext context, string text) { return ParseEnvelope(context, text); }

		// The text written before the first interchange (EdifactStandard's UNA; EdiDocumentWriter's GetHeaderText).
		public abstract string GetControlHeader();
		public string GetEmptyText() { return GetControlHeader(); }
		public string GetPrefix() { return GetControlHeader(); }
		public string GetHeaderText() { return GetControlHeader(); }

		// The interchange and group headers and the transaction header of a type (EdiDocumentWriter's SetInterchangeSchema, SetGroupSchema, BuildHeader).
		public abstract void SetOpeningSchema(EdiSegment segment);
		public abstract void ResetClosing(EdiSegment segment);
		public abstract void BuildHeader(EdiSourceSegment loop, string transactionType, EdiSegment segment);
		public void WriteTypeInfo(EdiSegment segment) { SetOpeningSchema(segment); }
		public void WriteSenderId(EdiSegment segment) { SetOpeningSchema(segment); }
		public void SetInterchangeSchema(EdiSegment segment) { SetOpeningSchema(segment); }
		public void WriteTypeValue(EdiSegment segment) { ResetClosing(segment); }
		public void WriteVersion(EdiSegment segment) { ResetClosing(segment); }
		public void SetGroupSchema(EdiSegment segment) { ResetClosing(segment); }
		public void WriteNameValue(EdiSourceSegment loop, string transactionType, EdiSegment segment) { BuildHeader(loop, transactionType, segment); }
		public void WriteDocumentName(EdiSourceSegment loop, string transactionType, EdiSegment segment) { BuildHeader(loop, transactionType, segment); }

		// A header's control number must be there (EdiDocumentWriter.ProcessHeaderSegment's ValidateControlNumber).
		public abstract void ValidateControlNumber(EdiSegment segment);
		public void WriteEmpty(EdiSegment segment) { ValidateControlNumber(segment); }

		// The interchange trailer (EdiDocumentWriter's BuildInterchangeTrailer(header, trailer, groups or transactions)): the standard's trailer tag and definition,
		// the count, then the header's control number (UNZ, IEA); DxsStandard swaps the two after it, as DXE01 is the control number and DXE02 the count.
		public virtual void SwapLeadingElements(EdiSegment header, EdiSegment trailer, int count)
		{
			FillTrailer(controlSegmentTags[5], header == null ? "" : GetSenderId(header), trailer, count);
		}

		// The group trailer (BuildGroupTrailer(header, trailer, transactions)): its count and the group header's control number (UNE, GE).
		public virtual void WriteLengthValue(EdiSegment header, EdiSegment trailer, int count)
		{
			FillTrailer(controlSegmentTags[4], header == null ? "" : GetSenderQualifier(header), trailer, count);
		}

		// The transaction trailer (BuildTransactionTrailer(loop, header, trailer, segments)): its count and the transaction header's control number (UNT, SE),
		// with the trailer's definition from the transaction's schema when there is one.
		public virtual void WriteAnnotation(EdiSourceSegment loop, EdiSegment header, EdiSegment trailer, int count)
		{
			FillTrailer(controlSegmentTags[3], header == null ? "" : GetReceiverId(header), trailer, count);
			if (loop != null && loop.FindSegment(controlSegmentTags[3]) != null)
			{
				trailer.SetDefinition(loop.FindSegment(controlSegmentTags[3]));
			}
		}

		private void FillTrailer(string tag, string controlNumber, EdiSegment trailer, int count)
		{
			trailer.SetTag(tag);
			trailer.SetDefinition(GetSchema(tag));
			trailer.SetElementValue(0, count.ToString(CultureInfo.InvariantCulture));
			trailer.SetElementValue(1, controlNumber);
		}

		public void WriteSizeValue(EdiSegment header, EdiSegment trailer, int count) { SwapLeadingElements(header, trailer, count); }
		public void WriteTrailerName(EdiSegment header, EdiSegment trailer, int count) { SwapLeadingElements(header, trailer, count); }
		public void BuildInterchangeTrailer(EdiSegment header, EdiSegment trailer, int count) { SwapLeadingElements(header, trailer, count); }
		public void WriteGroupName(EdiSegment header, EdiSegment trailer, int count) { WriteLengthValue(header, trailer, count); }
		public void BuildGroupTrailer(EdiSegment header, EdiSegment trailer, int count) { WriteLengthValue(header, trailer, count); }
		public void WriteSegmentName(EdiSourceSegment loop, EdiSegment header, EdiSegment trailer, int count) { WriteAnnotation(loop, header, trailer, count); }
		public void BuildTransactionTrailer(EdiSourceSegment loop, EdiSegment header, EdiSegment trailer, int count) { WriteAnnotation(loop, header, trailer, count); }

		// The state of a document (X12Reader's ResetAll, EdiXmlWriter's ResetState): the message version.
		public virtual void Reset() { messageVersion = ""; }
		public void ResetAll() { Reset(); }
		public void ResetState() { Reset(); }

		// The defaults (X12Reader.ResetState's Reset2, EdiXmlWriter.Reset's resetDefaults, before their state is reset): the standard's delimiters.
		public virtual void Reset2() { ConfigureDelimiters(delimiters); }
		public void resetDefaults() { Reset2(); }

		// The delimiters in use: EdifactStandard.ParseUna and EdiXmlWriter read them, change them and give them back (ApplyDelimiters, setDelimiter).
		public Delimiters GetDelimiters() { return delimiters; }
		public Delimiters getDelimiter() { return delimiters; }
		protected internal virtual void ApplyDelimiters(Delimiters value)
		{
			if (value != delimiters)
			{
				delimiters.CopyFrom(value);
			}
		}
		public void setDelimiter(Delimiters value) { ApplyDelimiters(value); }
		// ConversionOptions' delimiter getter and setter (h, GK), EdiTranslator's copy of the input's delimiters to the output writer.
		public Delimiters h() { return delimiters; }
		public void GK(Delimiters value) { ApplyDelimiters(value); }

		// EdifactStandard's strict mode (its schemas then register validation descriptions), X12Reader's trimming, EdiXmlWriter's wrapping: each set
		// by its own setter, which the subclass overrides to hand it to its inner standard.
		public virtual void SetStrictMode(bool value) { strictMode = value; }
		public bool IsStrictMode() { return strictMode; }
		public virtual void SetTrimmed(bool value) { trimmed = value; }
		public bool IsTrimmed() { return trimmed; }
		public virtual void SetWrapped(bool value) { wrapped = value; }
		public bool isWrapped() { return wrapped; }

		// The control segment tags by place, under DxsStandard/EdifactStandard's (IsInterchangeHeader...), X12Reader's (IsInterchangeStart/End, Get*Tag)
		// and EdiXmlWriter's (isHeaderRoot: it writes the interchange's namespaces and Meta; isHeaderDedicatedTag: the group's Meta; isTransactionSetRoot;
		// isDocumentHeader: the transaction trailer, which first closes the TX- element; isDocumentRoot/isDocumentType: the other two trailers) names.
		private bool IsTag(int index, string tag) { return controlSegmentTags[index].Length > 0 && controlSegmentTags[index].Equals(tag); }
		public bool IsInterchangeHeader(string tag) { return IsTag(0, tag); }
		public bool IsGroupHeader(string tag) { return IsTag(1, tag); }
		public bool IsTransactionHeader(string tag) { return IsTag(2, tag); }
		public bool IsInterchangeStart(string tag) { return IsTag(0, tag); }
		public bool IsGroupStart(string tag) { return IsTag(1, tag); }
		public bool IsTransactionStart(string tag) { return IsTag(2, tag); }
		public bool IsTransactionEnd(string tag) { return IsTag(3, tag); }
		public bool IsGroupEnd(string tag) { return IsTag(4, tag); }
		public bool IsInterchangeEnd(string tag) { return IsTag(5, tag); }
		public bool isHeaderRoot(string tag) { return IsTag(0, tag); }
		public bool isHeaderDedicatedTag(string tag) { return IsTag(1, tag); }
		public bool isTransactionSetRoot(string tag) { return IsTag(2, tag); }
		public bool isDocumentHeader(string tag) { return IsTag(3, tag); }
		public bool isDocumentType(string tag) { return IsTag(4, tag); }
		public bool isDocumentRoot(string tag) { return IsTag(5, tag); }
		public bool HasInterchangeHeader() { return controlSegmentTags[0].Length > 0; }
		public string GetInterchangeTag() { return controlSegmentTags[0]; }
		public string GetGroupTag() { return controlSegmentTags[1]; }
		public string GetTransactionTag() { return controlSegmentTags[2]; }
		public string GetTransactionEndTag() { return controlSegmentTags[3]; }
		public string GetGroupEndTag() { return controlSegmentTags[4]; }
		public string GetInterchangeEndTag() { return controlSegmentTags[5]; }
		public string getInterchangeHeaderTag() { return controlSegmentTags[0]; }
		public string getGroupHeaderTag() { return controlSegmentTags[1]; }
		public string getTransactionHeaderTag() { return controlSegmentTags[2]; }
		public string getTransactionTrailerTag() { return controlSegmentTags[3]; }
		public string getGroupTrailerTag() { return controlSegmentTags[4]; }
		public string getInterchangeTrailerTag() { return controlSegmentTags[5]; }
		public string[] getTagTypes() { return controlSegmentTags; }

		// EdiField.AppendTo and EdiElement.WriteTo: a simple element's value written with the release character before each delimiter (Delimiters.EscapeInto,
		// which refuses a delimiter when the standard has no release character).
		public static void b(SimpleDataElement element, string value, Delimiters delimiters, StringBuilder text)
		{
			delimiters.EscapeInto(value, text);
		}
	}
}
