/*
 * Supplies UN/EDIFACT rules to the EDI writer base. These cover default delimiters, the UNB, UNG,
 * UNE and UNZ control-segment schemas, the UNA service string, and where sender, receiver, tag and
 * control numbers sit. Each control schema is built twice, one form for syntax versions below 4
 * and one for 4 and above. GetSchema chooses between them by syntaxVersion, which ParseUnb sets
 * from the character after UNB's first component separator. ParseEnvelope either reads a UNA
 * string into the current delimiters and returns null, or parses UNB with the private
 * SegmentParser. Changing strict mode rebuilds every schema so that element descriptions are
 * registered with EdiValidationLog.
 */
using System;

namespace DataAccess
{
    internal sealed class EdifactStandard : EdiWriterBase
    {
        /// <summary>
        /// The integer form of versionText, which GetSchema uses. The text "X" maps to 4; any other
        /// text goes through EdiHelper.ToInt.
        /// </summary>
        private int syntaxVersion;

        private string versionText;

        /// <summary>
        /// The controlling agency that BuildHeader writes into UNH component 3. It starts as "UN",
        /// and Reset restores that value.
        /// </summary>
        private string agency;

        /// <summary>
        /// Reused for every UNB parse. Its event sink is cleared in the constructor and in Reset2.
        /// </summary>
        private SegmentParser parser = new SegmentParser();

        private EdiSegmentDefinition unbDefinition = new EdiSegmentDefinition();

        private EdiSegmentDefinition ungDefinition = new EdiSegmentDefinition();

        private EdiSegmentDefinition uneDefinition = new EdiSegmentDefinition();

        private EdiSegmentDefinition unzDefinition = new EdiSegmentDefinition();

        /// <summary>
        /// The V4 definitions start from the same base layout as the older ones and differ only in
        /// what UNB and UNG add. GetSchema returns them when syntaxVersion is 4 or more.
        /// </summary>
        private EdiSegmentDefinition unbDefinitionV4 = new EdiSegmentDefinition();

        private EdiSegmentDefinition ungDefinitionV4 = new EdiSegmentDefinition();

        private EdiSegmentDefinition uneDefinitionV4 = new EdiSegmentDefinition();

        private EdiSegmentDefinition unzDefinitionV4 = new EdiSegmentDefinition();

        /// <summary>
        /// SetVersion("1") starts the standard on the older schemas, while InitSchemas builds both
        /// forms whatever the version.
        /// </summary>
        public EdifactStandard()
        {
            SetVersion("1");
            this.agency = "UN";
            this.parser.SetEventSink((IEdiTranslatorEvents)null);
            InitControlSegments();
            this.InitSchemas();
        }

        public override void Reset2()
        {
            SetVersion("1");
            base.Reset2();
            this.parser.SetEventSink((IEdiTranslatorEvents)null);
        }

        public override int GetStandardId()
        {
            return 1;
        }

        public string GetVersionText()
        {
            return versionText;
        }

        /// <summary>
        /// Only the exact text "X" maps to 4. For example, "3" gives 3 and selects the older
        /// schemas, and "4" gives 4. Equals is called on version, so it must not be null.
        /// </summary>
        public void SetVersion(string version)
        {
            versionText = version;
            if (version.Equals("X"))
            {
                syntaxVersion = 4;
                return;
            }
            syntaxVersion = EdiHelper.ToInt(version);
        }

        public string GetAgency()
        {
            return this.agency;
        }

        public void SetAgency(string newAgency)
        {
            this.agency = newAgency;
        }

        /// <summary>
        /// The repetition separator is normalized before the base applies the set: a space becomes
        /// '\0' and any other character is kept.
        /// </summary>
        protected internal override void ApplyDelimiters(Delimiters delimiters)
        {
            ApplyRepetitionSeparator(delimiters, delimiters.GetRepetitionSeparator());
            base.ApplyDelimiters(delimiters);
        }

        /// <summary>
        /// Schemas are rebuilt only on a real change, because AddElement and AddComponent register
        /// descriptions only while strict mode is on.
        /// </summary>
        public override void SetStrictMode(bool strict)
        {
            if (strict != base.IsStrictMode())
            {
                base.SetStrictMode(strict);
                this.InitSchemas();
            }
        }

        public override void ConfigureDelimiters(Delimiters delimiters)
        {
            delimiters.SetElementSeparator('+');
            delimiters.SetSegmentTerminator('\'');
            delimiters.SetComponentSeparator(':');
            delimiters.SetRepetitionSeparator('*');
            delimiters.SetReleaseCharacter('?');
        }

        public override string GetSenderId(EdiSegment segment)
        {
            return segment.GetElementValue(4);
        }

        public override string GetSenderQualifier(EdiSegment segment)
        {
            return segment.GetElementValue(4);
        }

        public override string GetReceiverId(EdiSegment segment)
        {
            return segment.GetElementValue(0);
        }

        /// <summary>
        /// Reads field 1 of the segment. When the field has components, the first component is
        /// returned; otherwise the field's whole text.
        /// </summary>
        public override string GetSegmentTag(EdiSegment segment)
        {
            EdiField field = segment.GetField(1);
            if (field.GetNodeCount() > 0)
            {
                return field.GetNode(0).GetValue();
            }
            return field.GetCurrentText();
        }

        /// <summary>
        /// Restores version "1" and agency "UN" before the base reset, then clears the parser's
        /// state.
        /// </summary>
        public override void Reset()
        {
            SetVersion("1");
            this.agency = "UN";
            base.Reset();
            this.parser.Reset();
        }

        /// <summary>
        /// Only UNH is handled. The message version is built from components 1 and 2 of field 1, so
        /// "D" and "96A" give "D96A". With fewer than two components nothing is stored, and with
        /// exactly two only component 1 is used.
        /// </summary>
        public override void ValidateSegment(EdiSegment segment)
        {
            if ("UNH".Equals(segment.GetTag()))
            {
                EdiField field = segment.GetField(1);
                int count = field.GetNodeCount();
                if (count >= 2)
                {
                    EdiElement element = field.GetNode(1);
                    string version = element.GetValue();
                    if (count >= 3)
                    {
                        element = field.GetNode(2);
                        version = version + element.GetValue();
                    }
                    SetMessageVersion(version);
                }
            }
        }

        /// <summary>
        /// Tags other than the four service segments give null, so UNH and UNT have no schema here.
        /// </summary>
        public override EdiSegmentDefinition GetSchema(string tag)
        {
            if ("UNB".Equals(tag))
            {
                if (syntaxVersion >= 4)
                {
                    return unbDefinitionV4;
                }
                return unbDefinition;
            }
            if ("UNG".Equals(tag))
            {
                if (syntaxVersion >= 4)
                {
                    return ungDefinitionV4;
                }
                return ungDefinition;
            }
            if ("UNE".Equals(tag))
            {
                if (syntaxVersion >= 4)
                {
                    return uneDefinitionV4;
                }
                return uneDefinition;
            }
            if ("UNZ".Equals(tag))
            {
                if (syntaxVersion >= 4)
                {
                    return this.unzDefinitionV4;
                }
                return this.unzDefinition;
            }
            return null;
        }

        /// <summary>
        /// A UNA string only updates delimiters and yields null. Any other text must be a UNB
        /// segment.
        /// </summary>
        public override EdiSegment ParseEnvelope(EdiLookupContext context, string text)
        {
            if (text.StartsWith("UNA", StringComparison.Ordinal))
            {
                return ParseUna(context, text);
            }
            return ParseUnb(context, text);
        }

        /// <summary>
        /// Builds UNA from fixed positions: component, element, a literal '.', release, repetition
        /// (a space when unset), then the terminator if one is set. The defaults give "UNA:+.?*'".
        /// The '.' does not come from the decimal mark.
        /// </summary>
        public override string GetControlHeader()
        {
            Delimiters delimiters = GetDelimiters();
            string header = "UNA" + delimiters.GetComponentSeparator() + delimiters.GetElementSeparator() + "." + delimiters.GetReleaseCharacter() + GetRepetitionOrSpace(delimiters);
            char terminator = delimiters.GetSegmentTerminator();
            if (terminator != '\0')
            {
                header += terminator;
            }
            return header;
        }

        public override void SetOpeningSchema(EdiSegment segment)
        {
            segment.SetDefinition(GetSchema("UNB"));
        }

        public override void ResetClosing(EdiSegment segment)
        {
            segment.SetDefinition(GetSchema("UNG"));
        }

        /// <summary>
        /// Fills composite 1 of the header. Component 0 gets the transaction type and component 1
        /// the version's first character. Component 2 gets the version's characters from index 1 to
        /// 4, written only when the version has at least four characters. Component 3 gets the
        /// agency. For example, version "D96A" yields "D" and "96A".
        /// </summary>
        public override void BuildHeader(EdiSourceSegment loop, string transactionType, EdiSegment segment)
        {
            if (loop != null)
            {
                segment.SetDefinition(loop.GetDefinition(0));
            }
            else
            {
                segment.SetTag("UNH");
            }
            segment.SetComponentValue(1, 0, transactionType);
            string version = GetMessageVersion();
            if (version != null && version.Length >= 1)
            {
                segment.SetComponentValue(1, 1, StringUtil2.Substring(version, 0, 1));
            }
            if (version != null && version.Length >= 4)
            {
                segment.SetComponentValue(1, 2, StringUtil2.Substring(version, 1, 4));
            }
            segment.SetComponentValue(1, 3, this.GetAgency());
        }

        /// <summary>
        /// Interchange and group headers must have element 4, and transaction headers element 0.
        /// Other tags are not checked.
        /// </summary>
        public override void ValidateControlNumber(EdiSegment segment)
        {
            if (IsInterchangeHeader(segment.GetTag()))
            {
                if (!segment.HasElement(4))
                {
                    throw EdiHelper.MissingElementError(segment.GetName(), "Control Number");
                }
            }
            else if (IsGroupHeader(segment.GetTag()))
            {
                if (!segment.HasElement(4))
                {
                    throw EdiHelper.MissingElementError(segment.GetName(), "Control Number");
                }
            }
            else if (this.IsTransactionHeader(segment.GetTag()) && !segment.HasElement(0))
            {
                throw EdiHelper.MissingElementError(segment.GetName(), "Control Number");
            }
        }

        /// <summary>
        /// The parsed characters go into the current delimiter object, which is then applied. No
        /// segment is produced.
        /// </summary>
        private EdiSegment ParseUna(EdiLookupContext context, string text)
        {
            Delimiters delimiters = GetDelimiters();
            ParseUnaString(text, delimiters);
            ApplyDelimiters(delimiters);
            return null;
        }

        /// <summary>
        /// The syntax version is the single character after the first component separator, so
        /// "UNB+UNOC:3+..." gives "3". The version is set before GetSchema("UNB") so that the
        /// matching schema form is chosen for the parse.
        /// </summary>
        private EdiSegment ParseUnb(EdiLookupContext context, string text)
        {
            if (!text.StartsWith("UNB", StringComparison.Ordinal))
            {
                throw new EdiException(1099, "Could not locate UNB segment. Make sure the Encoding set matches the document encoding.");
            }
            char componentSeparator = GetDelimiters().GetComponentSeparator();
            int position = text.IndexOf(componentSeparator);
            SetVersion(StringUtil2.Substring(text, position + 1, position + 2));
            this.parser.Clear();
            this.parser.SetDelimiters(GetDelimiters());
            this.parser.SetSegmentDefinition(GetSchema("UNB"));
            this.parser.SetInput(context, text);
            this.parser.Parse();
            return this.parser.GetSegment();
        }

        /// <summary>
        /// Extends the base layout. UNB composite 0 gets two more components, and UNB composites 1
        /// and 2 each get two internal-identification components. The date component in UNB and UNG
        /// becomes exactly 8 characters instead of 6. UNE and UNZ keep the base layout.
        /// </summary>
        private void DefineSegmentV4(string tag, EdiSegmentDefinition definition)
        {
            DefineBaseSegment(tag, definition);
            ComplexElementGroup group;
            if ("UNB".Equals(tag))
            {
                group = definition.GetComposite(0);
                AddComponent(group, 1, 1, 6, true, "Service code list directory version number");
                AddComponent(group, 3, 1, 3, true, "Character encoding, coded");
                group = definition.GetComposite(1);
                AddComponent(group, 3, 1, 35, true, "Interchange sender internal identification");
                AddComponent(group, 3, 1, 35, true, "Interchange sender internal sub-identification");
                group = definition.GetComposite(2);
                AddComponent(group, 3, 1, 35, true, "Interchange recipient internal identification");
                AddComponent(group, 3, 1, 35, true, "Interchange recipient internal sub-identification");
                group = definition.GetComposite(3);
                SimpleDataElement dateElement = (SimpleDataElement)group.GetChildAt(0);
                dateElement.SetMaxLength(8);
                dateElement.SetMinLength(8);
                return;
            }
            if ("UNG".Equals(tag))
            {
                group = definition.GetComposite(3);
                SimpleDataElement groupDateElement = (SimpleDataElement)group.GetChildAt(0);
                groupDateElement.SetMaxLength(8);
                groupDateElement.SetMinLength(8);
            }
        }

        /// <summary>
        /// The older form adds one routing-address component to each of UNB composites 1 and 2.
        /// Other tags keep the base layout.
        /// </summary>
        private void DefineSegmentV3(string tag, EdiSegmentDefinition definition)
        {
            DefineBaseSegment(tag, definition);
            if ("UNB".Equals(tag))
            {
                ComplexElementGroup group = definition.GetComposite(1);
                AddComponent(group, 3, 1, 14, true, "Address for reverse routing");
                group = definition.GetComposite(2);
                AddComponent(group, 3, 1, 14, true, "Routing address");
            }
        }

        /// <summary>
        /// The order of the calls fixes element positions. UNB element 4 is the interchange control
        /// reference and UNG element 4 the group reference, which ValidateControlNumber requires.
        /// Composites and plain elements share one index sequence, which is why UNB6 is composite
        /// 5.
        /// </summary>
        private void DefineBaseSegment(string tag, EdiSegmentDefinition definition)
        {
            definition.SetTag(tag);
            definition.SetName(tag);
            ComplexElementGroup group;
            if ("UNB".Equals(tag))
            {
                definition.AddComposite("UNB1", false, "SYNTAX IDENTIFIER");
                group = definition.GetComposite(0);
                AddComponent(group, 1, 4, 4, false, "Syntax identifier");
                AddComponent(group, 3, 1, 1, false, "Syntax version number");
                definition.AddComposite("UNB2", false, "INTERCHANGE SENDER");
                group = definition.GetComposite(1);
                AddComponent(group, 3, 1, 35, false, "Interchange sender identification");
                AddComponent(group, 3, 1, 4, true, "Identification code qualifier");
                definition.AddComposite("UNB3", false, "INTERCHANGE RECIPIENT");
                group = definition.GetComposite(2);
                AddComponent(group, 3, 1, 35, false, "Interchange recipient identification");
                AddComponent(group, 3, 1, 4, true, "Identification code qualifier");
                definition.AddComposite("UNB4", false, "DATE AND TIME OF PREPARATION");
                group = definition.GetComposite(3);
                AddComponent(group, 5, 6, 6, false, "Date");
                AddComponent(group, 6, 4, 4, false, "Time");
                AddElement(definition, "UNB5", 3, 1, 35, false, "Interchange control reference");
                definition.AddComposite("UNB6", true, "RECIPIENT'S REFERENCE/PASSWORD DETAILS");
                group = definition.GetComposite(5);
                AddComponent(group, 3, 1, 14, true, "Recipient reference/password");
                AddComponent(group, 3, 2, 2, true, "Recipient reference/password qualifier");
                AddElement(definition, "UNB7", 3, 1, 14, true, "Application reference");
                AddElement(definition, "UNB8", 3, 0, 1, true, "Processing priority code");
                AddElement(definition, "UNB9", 4, 0, 1, true, "Acknowledgement request");
                AddElement(definition, "UNB10", 3, 0, 35, true, "Interchange agreement identifier");
                AddElement(definition, "UNB11", 4, 0, 1, true, "Test indicator");
                return;
            }
            if ("UNG".Equals(tag))
            {
                AddElement(definition, "UNG1", 3, 1, 6, false, "Message group identification");
                definition.AddComposite("UNG2", false, "APPLICATION SENDER IDENTIFICATION");
                group = definition.GetComposite(1);
                AddComponent(group, 3, 1, 35, false, "Application sender identification");
                AddComponent(group, 3, 1, 4, true, "Identification code qualifier");
                definition.AddComposite("UNG3", false, "APPLICATION RECIPIENT IDENTIFICATION");
                group = definition.GetComposite(2);
                AddComponent(group, 3, 1, 35, false, "Application recipient identification");
                AddComponent(group, 3, 1, 4, true, "Identification code qualifier");
                definition.AddComposite("UNG4", false, "DATE AND TIME OF PREPARATION");
                group = definition.GetComposite(3);
                AddComponent(group, 5, 6, 6, false, "Date");
                AddComponent(group, 6, 4, 4, false, "Time");
                AddElement(definition, "UNG5", 3, 1, 14, false, "Group reference number");
                AddElement(definition, "UNG6", 3, 1, 3, true, "Controlling agency, coded");
                definition.AddComposite("UNG7", true, "MESSAGE VERSION");
                group = definition.GetComposite(6);
                AddComponent(group, 3, 1, 3, false, "Message version number");
                AddComponent(group, 3, 1, 3, false, "Message release number");
                AddComponent(group, 3, 1, 6, true, "Association assigned code");
                AddElement(definition, "UNG8", 3, 1, 14, true, "Application password");
                return;
            }
            if ("UNE".Equals(tag))
            {
                AddElement(definition, "UNE1", 4, 1, 6, false, "Group control count");
                AddElement(definition, "UNE2", 3, 1, 14, false, "Group reference number");
                return;
            }
            if ("UNZ".Equals(tag))
            {
                AddElement(definition, "UNZ1", 4, 1, 6, false, "Interchange control count");
                AddElement(definition, "UNZ2", 3, 1, 14, false, "Interchange control reference");
            }
        }

        /// <summary>
        /// In strict mode the new element's description is also registered with EdiValidationLog.
        /// The element looked up is the last one added, at the element count minus one.
        /// </summary>
        private void AddElement(EdiSegmentDefinition definition, string id, int dataType, int minLength, int maxLength, bool optional, string description)
        {
            definition.AddElement(id, dataType, minLength, maxLength, optional, description);
            if (base.IsStrictMode())
            {
                EdiValidationLog.AddDescription(1, (SimpleDataElement)definition.GetElement(definition.GetElementCount() - 1), description);
            }
        }

        /// <summary>
        /// In strict mode the description is also registered for the child at index
        /// group.GetValue() minus one.
        /// </summary>
        private void AddComponent(ComplexElementGroup group, int dataType, int minLength, int maxLength, bool optional, string description)
        {
            group.AddLeaf(dataType, minLength, maxLength, optional, description);
            if (base.IsStrictMode())
            {
                EdiValidationLog.AddDescription(1, (SimpleDataElement)group.GetChildAt(group.GetValue() - 1), description);
            }
        }

        /// <summary>
        /// Fills all six slots, including the group header UNG and its trailer UNE.
        /// </summary>
        private void InitControlSegments()
        {
            controlSegmentTags = new string[]
            {
                "UNB",
                "UNG",
                "UNH",
                "UNT",
                "UNE",
                "UNZ"
            };
        }

        /// <summary>
        /// All eight definitions are cleared before rebuilding, so SetStrictMode can call this
        /// again without duplicating elements.
        /// </summary>
        private void InitSchemas()
        {
            unbDefinition.Clear();
            ungDefinition.Clear();
            uneDefinition.Clear();
            this.unzDefinition.Clear();
            unbDefinitionV4.Clear();
            ungDefinitionV4.Clear();
            uneDefinitionV4.Clear();
            this.unzDefinitionV4.Clear();
            DefineSegmentV3("UNB", unbDefinition);
            DefineSegmentV3("UNG", ungDefinition);
            DefineSegmentV3("UNE", uneDefinition);
            DefineSegmentV3("UNZ", this.unzDefinition);
            DefineSegmentV4("UNB", unbDefinitionV4);
            DefineSegmentV4("UNG", ungDefinitionV4);
            DefineSegmentV4("UNE", uneDefinitionV4);
            DefineSegmentV4("UNZ", this.unzDefinitionV4);
        }

        /// <summary>
        /// Fills the UNA repetition slot, where ' ' stands for no repetition separator.
        /// ApplyRepetitionSeparator reverses this mapping.
        /// </summary>
        private static char GetRepetitionOrSpace(Delimiters delimiters)
        {
            if (delimiters.GetRepetitionSeparator() != '\0')
            {
                return delimiters.GetRepetitionSeparator();
            }
            return ' ';
        }

        private static void ApplyRepetitionSeparator(Delimiters delimiters, char separator)
        {
            if (separator != ' ')
            {
                delimiters.SetRepetitionSeparator(separator);
                return;
            }
            delimiters.SetRepetitionSeparator('\0');
        }

        /// <summary>
        /// Reads UNA by fixed offsets after the three-letter tag: 3 component, 4 element, 5 skipped
        /// (the decimal mark is left unchanged), 6 release, 7 repetition, 8 terminator. For
        /// example, "UNA:+.? '" gives ':' and '+', release '?', no repetition separator and
        /// terminator '\''. A missing ninth character, or a CR or LF there, leaves the terminator
        /// '\0', so line breaks then end segments. text needs at least eight characters or the
        /// indexing throws.
        /// </summary>
        public static void ParseUnaString(string text, Delimiters delimiters)
        {
            int position = 3;
            delimiters.SetComponentSeparator(text[position++]);
            delimiters.SetElementSeparator(text[position++]);
            position++;
            delimiters.SetReleaseCharacter(text[position++]);
            ApplyRepetitionSeparator(delimiters, text[position++]);
            char terminator = '\0';
            if (text.Length > position)
            {
                terminator = text[position];
                if (terminator == '\r' || terminator == '\n')
                {
                    terminator = '\0';
                }
            }
            delimiters.SetSegmentTerminator(terminator);
        }
    }
}
