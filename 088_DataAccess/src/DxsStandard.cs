/*
 * Supplies the rules for an EDI standard whose interchange is framed by a DXS header and a DXE
 * trailer. These cover its default delimiters, the schemas of those two control segments, where
 * sender, receiver and control numbers sit, and checks on DXS content. The constructor fills the
 * control-tag table and builds both schemas once, and GetSchema hands back those shared
 * definitions. ParseEnvelope reads the element separator and terminator from the raw DXS text,
 * parses the text with the private SegmentParser, derives the message version from DXS03 and
 * applies the detected delimiters. The parser keeps state between calls, so Reset clears it along
 * with the base state.
 */
using System;

namespace DataAccess
{
    internal sealed class DxsStandard : EdiWriterBase
    {
        /// <summary>
        /// Reused for every envelope parse. ParseEnvelope clears it and sets delimiters, definition
        /// and input before each Parse.
        /// </summary>
        private SegmentParser parser = new SegmentParser();

        private EdiSegmentDefinition dxsDefinition = new EdiSegmentDefinition();

        private EdiSegmentDefinition dxeDefinition = new EdiSegmentDefinition();

        public DxsStandard()
        {
            InitControlSegments();
            InitSchemas();
        }

        public override int GetStandardId()
        {
            return 7;
        }

        public override void ConfigureDelimiters(Delimiters delimiters)
        {
            delimiters.SetElementSeparator('*');
            delimiters.SetSegmentTerminator('~');
            delimiters.SetComponentSeparator('>');
            delimiters.SetRepetitionSeparator('^');
            // There is no release character, so Delimiters.EscapeInto throws EdiException 1099 for
            // any value that contains one of these delimiters.
            delimiters.SetReleaseCharacter('\0');
        }

        public override void Reset()
        {
            base.Reset();
            parser.Reset();
        }

        public override string GetSenderId(EdiSegment segment)
        {
            return segment.GetElementValue(3);
        }

        public override string GetSenderQualifier(EdiSegment segment)
        {
            // This standard has no sender qualifier, so every segment yields an empty string.
            return "";
        }

        public override string GetReceiverId(EdiSegment segment)
        {
            return segment.GetElementValue(1);
        }

        public override string GetSegmentTag(EdiSegment segment)
        {
            return segment.GetElementValue(0);
        }

        /// <summary>
        /// Only DXS segments are checked; all others pass untouched. Field indexes count from zero:
        /// field 1 is DXS02 and field 5 is DXS06. At least six fields are required. Each field that
        /// has a schema is checked against its maximum length, then DXS02 must be exactly "DX" and
        /// DXS06 exactly "P" or "T", compared case-sensitively.
        /// </summary>
        public override void ValidateSegment(EdiSegment segment)
        {
            if ("DXS".Equals(segment.GetTag()))
            {
                if (segment.GetFieldCount() < 6)
                {
                    throw new EdiException(1102, "Invalid segment: Missing elements in DXS or DXS too short.");
                }
                string value;
                for (int i = 0; i < segment.GetFieldCount(); i++)
                {
                    EdiField field = segment.GetField(i);
                    SimpleDataElement element = (SimpleDataElement)field.GetSchema();
                    if (element != null)
                    {
                        string text = field.GetCurrentValue();
                        // Only the upper bound is tested here, while the message reports both
                        // bounds. For example, a 13-character DXS03 exceeds its maximum of 12 and
                        // throws 1099.
                        if (text.Length > element.GetMaxLength())
                        {
                            string message = "Value for field " + element.GetValue() + " has length (" + text.Length + ") outside of range [" + element.GetMinLength2() + "," + element.GetMaxLength() + "].";
                            throw new EdiException(1099, message);
                        }
                    }
                }
                value = segment.GetField(1).GetCurrentValue();
                if (!value.Equals("DX"))
                {
                    throw new EdiException(1106, "DXS02 should be 'DX'.");
                }
                value = segment.GetField(5).GetCurrentValue();
                if (!value.Equals("P") && !value.Equals("T"))
                {
                    throw new EdiException(1107, "DXS06 should be 'P' or 'T'.");
                }
            }
        }

        /// <summary>
        /// A missing or empty stored version is unsupported. Otherwise its integer value must be at
        /// least 402. For example, "4010UCS" is stored as "401" by ParseEnvelope and is rejected,
        /// while "5010UCS" is stored as "501" and accepted.
        /// </summary>
        public override bool IsVersionSupported()
        {
            string version = GetMessageVersion();
            if (EdiHelper.IsNullOrEmpty(version))
            {
                return false;
            }
            return EdiHelper.ToInt(version) >= 402;
        }

        /// <summary>
        /// The text must begin with "DXS". The fourth character is taken as the element separator
        /// and the last character as the segment terminator, so "DXS*...~" yields '*' and '~'. The
        /// other delimiters are copied from the current set, but the component and repetition
        /// separators are cleared to '\0' for this parse.
        /// </summary>
        public override EdiSegment ParseEnvelope(EdiLookupContext context, string text)
        {
            if (!text.StartsWith("DXS", StringComparison.Ordinal))
            {
                throw new EdiException(1003, "Did not find DXS segment");
            }
            char elementSeparator = text[3];
            Delimiters delimiters = new Delimiters();
            char segmentTerminator = text[text.Length - 1];
            // CopyFrom runs before the two setters so the detected characters replace the copied
            // ones and are not overwritten by them.
            delimiters.CopyFrom(GetDelimiters());
            delimiters.SetElementSeparator(elementSeparator);
            delimiters.SetSegmentTerminator(segmentTerminator);
            delimiters.SetComponentSeparator('\0');
            delimiters.SetRepetitionSeparator('\0');
            EdiSegmentDefinition definition = GetSchema("DXS");
            parser.Clear();
            parser.SetDelimiters(delimiters);
            parser.SetSegmentDefinition(definition);
            parser.SetInput(context, text);
            parser.Parse();
            EdiSegment segment = parser.GetSegment();
            // Field 2 (DXS03) is read. When it ends in "UCS", that suffix is cut and then one
            // trailing '0' is cut, so "4010UCS" gives "401". A value without the suffix leaves the
            // stored version unchanged.
            if (segment.GetFieldCount() >= 2)
            {
                string version = segment.GetField(2).GetCurrentValue();
                if (version.EndsWith("UCS", StringComparison.Ordinal))
                {
                    version = StringUtil2.Substring(version, 0, version.Length - 3);
                    if (version.EndsWith("0", StringComparison.Ordinal))
                    {
                        version = StringUtil2.Substring(version, 0, version.Length - 1);
                    }
                    SetMessageVersion(version);
                }
            }
            // ApplyDelimiters is not reached if any earlier step throws.
            ApplyDelimiters(delimiters);
            return segment;
        }

        /// <summary>
        /// Returns the single definitions built in the constructor, so any change a caller makes
        /// affects every later lookup. Tags other than DXS and DXE give null.
        /// </summary>
        public override EdiSegmentDefinition GetSchema(string tag)
        {
            if ("DXS".Equals(tag))
            {
                return dxsDefinition;
            }
            if ("DXE".Equals(tag))
            {
                return this.dxeDefinition;
            }
            return null;
        }

        public override string GetControlHeader()
        {
            return "";
        }

        public override void SetOpeningSchema(EdiSegment segment)
        {
            segment.SetDefinition(GetSchema("DXS"));
        }

        public override void ResetClosing(EdiSegment segment)
        {
        }

        /// <summary>
        /// After the base swap, the first two elements of target are exchanged, so values "A" and
        /// "B" at indexes 0 and 1 become "B" and "A".
        /// </summary>
        public override void SwapLeadingElements(EdiSegment source, EdiSegment target, int index)
        {
            base.SwapLeadingElements(source, target, index);
            string first = target.GetElementValue(0);
            target.SetElementValue(0, target.GetElementValue(1));
            target.SetElementValue(1, first);
        }

        /// <summary>
        /// With a loop, the header takes the loop's first definition; without one it only gets the
        /// tag ST. In both cases element 0 receives the transaction type.
        /// </summary>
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

        /// <summary>
        /// Interchange headers must have element 3 and transaction headers element 1. Other headers
        /// are not checked here.
        /// </summary>
        public override void ValidateControlNumber(EdiSegment segment)
        {
            if (IsInterchangeHeader(segment.GetTag()))
            {
                if (!segment.HasElement(3))
                {
                    throw EdiHelper.MissingElementError(segment.GetName(), "Control Number");
                }
            }
            else if (this.IsTransactionHeader(segment.GetTag()) && !segment.HasElement(1))
            {
                throw EdiHelper.MissingElementError(segment.GetName(), "Control Number");
            }
        }

        /// <summary>
        /// The numeric arguments are data type, minimum length and maximum length, followed by the
        /// optional flag. The order of the calls fixes each element's position, with DXS01 at index
        /// 0.
        /// </summary>
        private void DefineSegment(string tag, EdiSegmentDefinition definition)
        {
            definition.SetTag(tag);
            definition.SetName(tag);
            if (EdiHelper.AreEqual(tag, "DXS"))
            {
                AddElement(definition, "DXS01", 3, 1, 10, false, "Communications ID");
                AddElement(definition, "DXS02", 1, 2, 2, false, "Functional Identifier Code");
                AddElement(definition, "DXS03", 3, 1, 12, false, "Version/Release/Industry Identifier Code");
                AddElement(definition, "DXS04", 0, 1, 5, false, "Transmission Control Number");
                AddElement(definition, "DXS05", 3, 1, 10, true, "Communications ID");
                AddElement(definition, "DXS06", 1, 1, 1, true, "Test Indicator");
                return;
            }
            if (EdiHelper.AreEqual(tag, "DXE"))
            {
                AddElement(definition, "DXE01", 4, 1, 5, false, "Transmission Control Number");
                AddElement(definition, "DXE02", 4, 1, 6, false, "Number of Transaction Sets Included");
            }
        }

        private void AddElement(EdiSegmentDefinition definition, string id, int dataType, int minLength, int maxLength, bool optional, string description)
        {
            definition.AddElement(id, dataType, minLength, maxLength, optional, description);
        }

        /// <summary>
        /// Two slots hold empty strings, so no tag of this standard fills them. DXS opens the list
        /// and DXE closes it.
        /// </summary>
        private void InitControlSegments()
        {
            controlSegmentTags = new string[]
            {
                "DXS",
                "",
                "ST",
                "SE",
                "",
                "DXE"
            };
        }

        /// <summary>
        /// Clearing first keeps a repeated call from appending the same elements a second time.
        /// </summary>
        private void InitSchemas()
        {
            dxsDefinition.Clear();
            this.dxeDefinition.Clear();
            this.DefineSegment("DXS", dxsDefinition);
            this.DefineSegment("DXE", this.dxeDefinition);
        }
    }
}
