using System;

namespace DataAccess
{
	/// <summary>
	/// The HL7 v2 standard (id 5; ConversionOptions/X12Reader/EdiXmlWriter's FhsSyntaxWriter, held by no part), written as its
	/// siblings DxsStandard and EdifactStandard are: FHS/BHS/MSH headers, BTS/FTS trailers (a message has none), '|' '^' '~'
	/// '\' '&amp;' delimiters read off the FHS after its tag, carriage return as the segment terminator. The field separator is
	/// FHS-1 itself, so the parsed FHS/BHS/MSH hold field n at element n - 2. Out of the build, as its callers are.
	/// </summary>
	internal sealed class FhsSyntaxWriter : EdiWriterBase
	{
		private SegmentParser parser = new SegmentParser();
		private EdiSegmentDefinition fhsDefinition = new EdiSegmentDefinition();
		private EdiSegmentDefinition bhsDefinition = new EdiSegmentDefinition();
		private EdiSegmentDefinition btsDefinition = new EdiSegmentDefinition();
		private EdiSegmentDefinition ftsDefinition = new EdiSegmentDefinition();

		public FhsSyntaxWriter()
		{
			controlSegmentTags = new string[] { "FHS", "BHS", "MSH", "", "BTS", "FTS" };
			DefineHeader(fhsDefinition, "FHS", "File");
			DefineHeader(bhsDefinition, "BHS", "Batch");
			DefineTrailer(btsDefinition, "BTS", "Batch Message Count", "Batch Comment");
			btsDefinition.AddElement("BTS03", 3, 0, 100, true, "Batch Totals");
			DefineTrailer(ftsDefinition, "FTS", "File Batch Count", "File Trailer Comment");
		}

		public override int GetStandardId() { return 5; }

		// EdiTranslator.GetDelimiters' jA: the default delimiters (DxsStandard's ConfigureDelimiters under its caller's name).
		public void jA(Delimiters delimiters) { ConfigureDelimiters(delimiters); }

		public override void ConfigureDelimiters(Delimiters delimiters)
		{
			delimiters.SetElementSeparator('|');
			delimiters.SetSegmentTerminator('\r');
			delimiters.SetComponentSeparator('^');
			delimiters.SetRepetitionSeparator('~');
			delimiters.SetReleaseCharacter('\\');
			delimiters.SetSubElementSeparator('&');
		}

		public override void Reset()
		{
			base.Reset();
			parser.Reset();
		}

		// The control numbers FHS-11, BHS-11, MSH-10 and the message type MSH-9 (its first component when it has components).
		public override string GetSenderId(EdiSegment segment) { return segment.GetElementValue(9); }
		public override string GetSenderQualifier(EdiSegment segment) { return segment.GetElementValue(9); }
		public override string GetReceiverId(EdiSegment segment) { return segment.GetElementValue(8); }
		public override string GetSegmentTag(EdiSegment segment)
		{
			EdiField field = segment.GetField(7);
			return field.GetNodeCount() > 0 ? field.GetNode(0).GetValue() : field.GetCurrentText();
		}

		// MSH-12, the version ID ("2.5.1"), is the message version.
		public override void ValidateSegment(EdiSegment segment)
		{
			if ("MSH".Equals(segment.GetTag()) && segment.HasElement(10))
			{
				SetMessageVersion(segment.GetElementValue(10));
			}
		}

		public override EdiSegment ParseEnvelope(EdiLookupContext context, string text)
		{
			if (!text.StartsWith("FHS", StringComparison.Ordinal))
			{
				throw new EdiException(1003, "Did not find FHS segment");
			}
			if (text.Length < 8)
			{
				throw new EdiException(1102, "Invalid segment: Missing elements in FHS or FHS too short.");
			}
			// FHS-1 and the four encoding characters of FHS-2: component, repetition, escape, subcomponent.
			Delimiters delimiters = new Delimiters();
			delimiters.CopyFrom(GetDelimiters());
			delimiters.SetElementSeparator(text[3]);
			delimiters.SetComponentSeparator(text[4]);
			delimiters.SetRepetitionSeparator(text[5]);
			delimiters.SetReleaseCharacter(text[6]);
			delimiters.SetSubElementSeparator(text[7]);
			// The header splits on fields only, so FHS-2 stays whole, as DxsStandard parses DXS.
			Delimiters header = new Delimiters();
			header.CopyFrom(delimiters);
			header.SetComponentSeparator('\0');
			header.SetRepetitionSeparator('\0');
			header.SetReleaseCharacter('\0');
			header.SetSubElementSeparator('\0');
			parser.Clear();
			parser.SetDelimiters(header);
			parser.SetSegmentDefinition(GetSchema("FHS"));
			parser.SetInput(context, text);
			parser.Parse();
			EdiSegment segment = parser.GetSegment();
			ApplyDelimiters(delimiters);
			return segment;
		}

		public override EdiSegmentDefinition GetSchema(string tag)
		{
			if ("FHS".Equals(tag)) return fhsDefinition;
			if ("BHS".Equals(tag)) return bhsDefinition;
			if ("BTS".Equals(tag)) return btsDefinition;
			if ("FTS".Equals(tag)) return ftsDefinition;
			return null;
		}

		public override string GetControlHeader() { return ""; }

		public override void SetOpeningSchema(EdiSegment segment) { segment.SetDefinition(GetSchema("FHS")); }

		public override void ResetClosing(EdiSegment segment) { segment.SetDefinition(GetSchema("BHS")); }

		// A new MSH: MSH-2 the encoding characters, MSH-9 the message type, MSH-12 the version when there is one.
		public override void BuildHeader(EdiSourceSegment loop, string transactionType, EdiSegment segment)
		{
			if (loop != null)
			{
				segment.SetDefinition(loop.GetDefinition(0));
			}
			else
			{
				segment.SetTag("MSH");
			}
			Delimiters delimiters = GetDelimiters();
			segment.SetElementValue(0, new string(new char[] { delimiters.GetComponentSeparator(), delimiters.GetRepetitionSeparator(), delimiters.GetReleaseCharacter(), delimiters.GetSubElementSeparator() }));
			segment.SetElementValue(7, transactionType);
			if (!EdiHelper.IsNullOrEmpty(GetMessageVersion()))
			{
				segment.SetElementValue(10, GetMessageVersion());
			}
		}

		// The control number: FHS-11, BHS-11, MSH-10.
		public override void ValidateControlNumber(EdiSegment segment)
		{
			int index = IsInterchangeHeader(segment.GetTag()) || IsGroupHeader(segment.GetTag()) ? 9 : IsTransactionHeader(segment.GetTag()) ? 8 : -1;
			if (index >= 0 && !segment.HasElement(index))
			{
				throw EdiHelper.MissingElementError(segment.GetName(), "Control Number");
			}
		}

		// The HL7 trailers hold the count and a comment, no control number (the base's second element).
		public override void SwapLeadingElements(EdiSegment header, EdiSegment trailer, int count) { FillTrailer("FTS", trailer, count); }
		public override void WriteLengthValue(EdiSegment header, EdiSegment trailer, int count) { FillTrailer("BTS", trailer, count); }

		private void FillTrailer(string tag, EdiSegment trailer, int count)
		{
			trailer.SetTag(tag);
			trailer.SetDefinition(GetSchema(tag));
			trailer.SetElementValue(0, count.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}

		// FHS-2..FHS-12 (BHS the same), types as DxsStandard uses them (3 AN).
		private static void DefineHeader(EdiSegmentDefinition definition, string tag, string kind)
		{
			definition.SetTag(tag);
			definition.SetName(tag);
			definition.AddElement(tag + "02", 3, 4, 5, false, "Encoding Characters");
			definition.AddElement(tag + "03", 3, 0, 227, true, "Sending Application");
			definition.AddElement(tag + "04", 3, 0, 227, true, "Sending Facility");
			definition.AddElement(tag + "05", 3, 0, 227, true, "Receiving Application");
			definition.AddElement(tag + "06", 3, 0, 227, true, "Receiving Facility");
			definition.AddElement(tag + "07", 3, 0, 26, true, kind + " Creation Date/Time");
			definition.AddElement(tag + "08", 3, 0, 40, true, kind + " Security");
			definition.AddElement(tag + "09", 3, 0, 20, true, kind + " Name/ID");
			definition.AddElement(tag + "10", 3, 0, 80, true, kind + " Header Comment");
			definition.AddElement(tag + "11", 3, 0, 20, true, kind + " Control ID");
			definition.AddElement(tag + "12", 3, 0, 20, true, "Reference " + kind + " Control ID");
		}

		private static void DefineTrailer(EdiSegmentDefinition definition, string tag, string count, string comment)
		{
			definition.SetTag(tag);
			definition.SetName(tag);
			definition.AddElement(tag + "01", 4, 0, 10, true, count);
			definition.AddElement(tag + "02", 3, 0, 80, true, comment);
		}
	}
}
