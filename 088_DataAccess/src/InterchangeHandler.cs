using System;

namespace DataAccess
{
	/// <summary>
	/// The X12 standard (id 0; ConversionOptions/X12Reader/EdiXmlWriter's InterchangeHandler, held by no part), written as its
	/// siblings DxsStandard (X12's DXS/DXE envelope) and EdifactStandard are: ISA/GS/ST headers, SE/GE/IEA trailers, the
	/// fixed-width ISA whose characters 3, 82, 104 and 105 are the element, repetition and component separators and the
	/// segment terminator. Out of the build; the setters SetValidateTrailers, SetTrimValues, setAutoCreateIterate and setMaintainMode
	/// (X12Reader, EdiXmlWriter) have no caller or twin that tells what they change, so they are not written.
	/// </summary>
	internal sealed class InterchangeHandler : EdiWriterBase
	{
		private SegmentParser parser = new SegmentParser();
		private EdiSegmentDefinition isaDefinition = new EdiSegmentDefinition();
		private EdiSegmentDefinition gsDefinition = new EdiSegmentDefinition();
		private EdiSegmentDefinition geDefinition = new EdiSegmentDefinition();
		private EdiSegmentDefinition ieaDefinition = new EdiSegmentDefinition();
		private bool isa11RepetitionSeparator;
		private bool allowSpaceDelimiter = true;
		private bool allowGs6DigitsDate;

		// ConversionOptions' first writer (standard 0 before SetEdiStandard), with ConversionOptions' default ISA11 flag (true).
		public InterchangeHandler() : this(true) { }

		// ConversionOptions.SetEdiStandard(0), X12Reader.CreateHandler(0), EdiXmlWriter.SelectSyntax(X12): ISA11 read as the repetition separator.
		public InterchangeHandler(bool isa11RepetitionSeparator)
		{
			this.isa11RepetitionSeparator = isa11RepetitionSeparator;
			controlSegmentTags = new string[] { "ISA", "GS", "ST", "SE", "GE", "IEA" };
			InitSchemas();
		}

		// ConversionOptions.SetIsa11RepetitionSeparator: ISA11 is the repetition separator (else the standards identifier).
		public void f(bool value) { isa11RepetitionSeparator = value; }

		// ConversionOptions.SetAllowSpaceDelimiter: whether ParseEnvelope takes a space as a separator.
		public void C(bool value) { allowSpaceDelimiter = value; }

		// ConversionOptions.SetAllowGs6DigitsDate: GS04 may be a 6-digit date (YYMMDD) besides the 8-digit one.
		public void a(bool value)
		{
			allowGs6DigitsDate = value;
			InitSchemas();
		}

		public override int GetStandardId() { return 0; }

		// EdiTranslator.GetDelimiters' jA: the default delimiters (DxsStandard's ConfigureDelimiters under its caller's name).
		public void jA(Delimiters delimiters) { ConfigureDelimiters(delimiters); }

		public override void ConfigureDelimiters(Delimiters delimiters)
		{
			delimiters.SetElementSeparator('*');
			delimiters.SetSegmentTerminator('~');
			delimiters.SetComponentSeparator(':');
			delimiters.SetRepetitionSeparator('^');
			delimiters.SetReleaseCharacter('\0');
		}

		public override void Reset()
		{
			base.Reset();
			parser.Reset();
		}

		// The control numbers ISA13, GS06, ST02 and the transaction type ST01.
		public override string GetSenderId(EdiSegment segment) { return segment.GetElementValue(12); }
		public override string GetSenderQualifier(EdiSegment segment) { return segment.GetElementValue(5); }
		public override string GetReceiverId(EdiSegment segment) { return segment.GetElementValue(1); }
		public override string GetSegmentTag(EdiSegment segment) { return segment.GetElementValue(0); }

		// GS08 (version, release and industry code, "004010") is the message version SchemaLoader.FindSchema keys schemas by.
		public override void ValidateSegment(EdiSegment segment)
		{
			if ("GS".Equals(segment.GetTag()) && segment.HasElement(7))
			{
				SetMessageVersion(segment.GetElementValue(7));
			}
		}

		// Repeated elements need ISA11 as the repetition separator, which X12 has from version 00402 on (DxsStandard's 402).
		public override bool IsVersionSupported()
		{
			string version = GetMessageVersion();
			if (!isa11RepetitionSeparator || EdiHelper.IsNullOrEmpty(version))
			{
				return false;
			}
			return EdiHelper.ToInt(version.Length > 5 ? StringUtil2.Substring(version, 0, 5) : version) >= 402;
		}

		public override EdiSegment ParseEnvelope(EdiLookupContext context, string text)
		{
			if (!text.StartsWith("ISA", StringComparison.Ordinal))
			{
				throw new EdiException(1003, "Did not find ISA segment");
			}
			if (text.Length < 106)
			{
				throw new EdiException(1102, "Invalid segment: Missing elements in ISA or ISA too short.");
			}
			Delimiters delimiters = new Delimiters();
			delimiters.CopyFrom(GetDelimiters());
			delimiters.SetElementSeparator(text[3]);
			delimiters.SetComponentSeparator(text[104]);
			delimiters.SetSegmentTerminator(text[105]);
			delimiters.SetRepetitionSeparator(isa11RepetitionSeparator ? text[82] : '\0');
			if (!allowSpaceDelimiter && (text[3] == ' ' || text[104] == ' ' || text[105] == ' '))
			{
				throw new EdiException(1003, "Invalid ISA segment: space used as a delimiter.");
			}
			// The header splits on elements only, as DxsStandard parses DXS.
			Delimiters header = new Delimiters();
			header.CopyFrom(delimiters);
			header.SetComponentSeparator('\0');
			header.SetRepetitionSeparator('\0');
			parser.Clear();
			parser.SetDelimiters(header);
			parser.SetSegmentDefinition(GetSchema("ISA"));
			parser.SetInput(context, text);
			parser.Parse();
			EdiSegment segment = parser.GetSegment();
			if (segment.HasElement(11))
			{
				SetMessageVersion(segment.GetElementValue(11));
			}
			ApplyDelimiters(delimiters);
			return segment;
		}

		public override EdiSegmentDefinition GetSchema(string tag)
		{
			if ("ISA".Equals(tag)) return isaDefinition;
			if ("GS".Equals(tag)) return gsDefinition;
			if ("GE".Equals(tag)) return geDefinition;
			if ("IEA".Equals(tag)) return ieaDefinition;
			return null;
		}

		public override string GetControlHeader() { return ""; }

		public override void SetOpeningSchema(EdiSegment segment) { segment.SetDefinition(GetSchema("ISA")); }

		public override void ResetClosing(EdiSegment segment) { segment.SetDefinition(GetSchema("GS")); }

		public override void BuildHeader(EdiSourceSegment loop, string transactionType, EdiSegment segment)
		{
			if (loop != null)
			{
				segment.SetDefinition(loop.GetDefinition(0));
			}
			else
			{
				segment.SetTag("ST");
			}
			segment.SetElementValue(0, transactionType);
		}

		// The control number: ISA13, GS06, ST02.
		public override void ValidateControlNumber(EdiSegment segment)
		{
			int index = IsInterchangeHeader(segment.GetTag()) ? 12 : IsGroupHeader(segment.GetTag()) ? 5 : IsTransactionHeader(segment.GetTag()) ? 1 : -1;
			if (index >= 0 && !segment.HasElement(index))
			{
				throw EdiHelper.MissingElementError(segment.GetName(), "Control Number");
			}
		}

		// The envelope definitions (types as DxsStandard/EdifactStandard use them: 1 ID, 3 AN, 4 numeric, 5 date, 6 time).
		private void InitSchemas()
		{
			isaDefinition.Clear();
			gsDefinition.Clear();
			geDefinition.Clear();
			ieaDefinition.Clear();
			Define(isaDefinition, "ISA");
			Define(gsDefinition, "GS");
			Define(geDefinition, "GE");
			Define(ieaDefinition, "IEA");
			isaDefinition.AddElement("ISA01", 1, 2, 2, false, "Authorization Information Qualifier");
			isaDefinition.AddElement("ISA02", 3, 10, 10, false, "Authorization Information");
			isaDefinition.AddElement("ISA03", 1, 2, 2, false, "Security Information Qualifier");
			isaDefinition.AddElement("ISA04", 3, 10, 10, false, "Security Information");
			isaDefinition.AddElement("ISA05", 1, 2, 2, false, "Interchange ID Qualifier");
			isaDefinition.AddElement("ISA06", 3, 15, 15, false, "Interchange Sender ID");
			isaDefinition.AddElement("ISA07", 1, 2, 2, false, "Interchange ID Qualifier");
			isaDefinition.AddElement("ISA08", 3, 15, 15, false, "Interchange Receiver ID");
			isaDefinition.AddElement("ISA09", 5, 6, 6, false, "Interchange Date");
			isaDefinition.AddElement("ISA10", 6, 4, 4, false, "Interchange Time");
			isaDefinition.AddElement("ISA11", 1, 1, 1, false, isa11RepetitionSeparator ? "Repetition Separator" : "Interchange Control Standards Identifier");
			isaDefinition.AddElement("ISA12", 1, 5, 5, false, "Interchange Control Version Number");
			isaDefinition.AddElement("ISA13", 4, 9, 9, false, "Interchange Control Number");
			isaDefinition.AddElement("ISA14", 1, 1, 1, false, "Acknowledgment Requested");
			isaDefinition.AddElement("ISA15", 1, 1, 1, false, "Usage Indicator");
			isaDefinition.AddElement("ISA16", 3, 1, 1, false, "Component Element Separator");
			gsDefinition.AddElement("GS01", 1, 2, 2, false, "Functional Identifier Code");
			gsDefinition.AddElement("GS02", 3, 2, 15, false, "Application Sender's Code");
			gsDefinition.AddElement("GS03", 3, 2, 15, false, "Application Receiver's Code");
			gsDefinition.AddElement("GS04", 5, allowGs6DigitsDate ? 6 : 8, 8, false, "Date");
			gsDefinition.AddElement("GS05", 6, 4, 8, false, "Time");
			gsDefinition.AddElement("GS06", 4, 1, 9, false, "Group Control Number");
			gsDefinition.AddElement("GS07", 1, 1, 2, false, "Responsible Agency Code");
			gsDefinition.AddElement("GS08", 3, 1, 12, false, "Version / Release / Industry Identifier Code");
			geDefinition.AddElement("GE01", 4, 1, 6, false, "Number of Transaction Sets Included");
			geDefinition.AddElement("GE02", 4, 1, 9, false, "Group Control Number");
			ieaDefinition.AddElement("IEA01", 4, 1, 5, false, "Number of Included Functional Groups");
			ieaDefinition.AddElement("IEA02", 4, 9, 9, false, "Interchange Control Number");
		}

		private static void Define(EdiSegmentDefinition definition, string tag)
		{
			definition.SetTag(tag);
			definition.SetName(tag);
		}
	}
}
