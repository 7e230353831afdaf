/*
 * Holds the settings for one EDI conversion and keeps an EdiWriterBase instance in step with them.
 * SetEdiStandard picks the writer class for the chosen standard and pushes the stored flags into
 * it. After that, each flag setter forwards its new value only when the current standard's writer
 * takes that flag. ReadOrWriteOption maps option names to these getters and setters; it returns
 * the current value as text on reads and "" after writes, and passes unknown names to the base
 * class. Schema loading first copies the stored naming options into the SchemaLoader, and Report
 * routes validation errors by strictness level.
 */
using System;
using System.Text;

namespace DataAccess
{
    internal partial class ConversionOptions : ConnectionBase, ErrorReporter
    {
        /// <summary>
        /// Values 0 to 7 pick the writer classes in SetEdiStandard's switch; the flag setters test
        /// this value before casting writer to a concrete class.
        /// </summary>
        private int ediStandard;
        /// <summary>
        /// Passed as the second argument of the loader's Load and LoadFromStream calls.
        /// </summary>
        private int position;
        private bool isa11RepetitionSeparator = true;
        private bool allowSpaceDelimiter = true;
        private bool allowGs6DigitsDate = false;
        private bool checkIsaQualifiers = true;
        private bool outputCommentsToJson = true;
        private string jsonElementPrefix = "";
        private SchemaLoader schemas = new SchemaLoader();
        /// <summary>
        /// Holds 0, 1 or 2 as set by ParseStrictness; Report uses it to decide whether an error is
        /// passed on, thrown or dropped.
        /// </summary>
        private int strictness = 1;
        private string loopIdentifier = "Loop";
        private string rootElement = "";
        private string schemaVersion = "";
        private string schemaType = "";
        private string schemaDictionaryFile = "";
        /// <summary>
        /// Only 1 reads back as "True" through UseXMLComments. That option stores 0 or 1 from a
        /// boolean, or the number d.J() gives when the text is "2".
        /// </summary>
        private int xmlCommentMode;
        /// <summary>
        /// This initial writer matches the default standard 0, so the InterchangeHandler casts in
        /// the setters succeed before SetEdiStandard is called. It is built without the stored
        /// flags.
        /// </summary>
        private EdiWriterBase writer = new InterchangeHandler();

        public ConversionOptions(object d) : base(d) { }

        public string GetVersionName()
        {
            return writer.Iu();
        }

        public int GetEdiStandard()
        {
            return ediStandard;
        }

        /// <summary>
        /// Replaces writer with a fresh object each time, configured from the flags stored now, so
        /// flags set earlier carry over. Delimiters set through SetDelimiters on the old writer are
        /// not copied. A value outside 0 to 7 changes ediStandard but leaves the previous writer in
        /// place.
        /// </summary>
        public virtual void SetEdiStandard(int d)
        {
            ediStandard = d;
            switch (ediStandard)
            {
                case 0:
                {
                    // Standard 0 is the only case that forwards allowGs6DigitsDate. Cases 0, 1, 2
                    // and 6 forward checkIsaQualifiers; the other cases leave the new writer as
                    // its constructor made it.
                    writer = new InterchangeHandler(isa11RepetitionSeparator);
                    ((InterchangeHandler) writer).C(allowSpaceDelimiter);
                    writer.GQ(this.checkIsaQualifiers);
                    ((InterchangeHandler) writer).a(allowGs6DigitsDate);
                    break;
                }
                case 7:
                {
                    writer = new DxsStandard();
                    break;
                }
                case 1:
                {
                    writer = new EdifactStandard();
                    writer.GQ(this.checkIsaQualifiers);
                    break;
                }
                case 2:
                {
                    writer = new EdiXmlWriter(isa11RepetitionSeparator);
                    ((EdiXmlWriter) writer).SetIncludeMeta(allowSpaceDelimiter);
                    writer.GQ(this.checkIsaQualifiers);
                    break;
                }
                case 3:
                {
                    writer = new LoopHandler();
                    break;
                }
                case 4:
                {
                    writer = new ElementGroupHandler();
                    break;
                }
                case 5:
                {
                    writer = new FhsSyntaxWriter();
                    break;
                }
                case 6:
                {
                    // Standard 6 takes four stored flags, including the JSON prefix and the
                    // comments flag that no other writer receives.
                    writer = new X12Reader();
                    ((X12Reader) writer).SetStrictMode(isa11RepetitionSeparator);
                    ((X12Reader) writer).SetTrimValues(allowSpaceDelimiter);
                    ((X12Reader) writer).SetTagNames(jsonElementPrefix);
                    ((X12Reader) writer).SetEmitDescriptions(outputCommentsToJson);
                    writer.GQ(this.checkIsaQualifiers);
                    break;
                }
            }
        }

        public int GetPosition()
        {
            return position;
        }

        public void SetPosition(int d)
        {
            position = d;
        }

        public int GetStrictness()
        {
            return strictness;
        }

        public void SetStrictness(int d)
        {
            strictness = d;
        }

        public bool IsIsa11RepetitionSeparator()
        {
            return isa11RepetitionSeparator;
        }

        /// <summary>
        /// Each flag setter stores the value first, so a later SetEdiStandard picks it up even when
        /// the current writer has no matching setter. The cast chosen by ediStandard assumes writer
        /// was built by SetEdiStandard for that same value.
        /// </summary>
        public void SetIsa11RepetitionSeparator(bool d)
        {
            isa11RepetitionSeparator = d;
            if (ediStandard == 0)
            {
                ((InterchangeHandler) writer).f(d);
            }
            if (ediStandard == 2)
            {
                ((EdiXmlWriter) writer).SetStrictSyntax(d);
            }
            if (ediStandard == 6)
            {
                ((X12Reader) writer).SetStrictMode(d);
            }
        }

        public bool IsAllowSpaceDelimiter()
        {
            return allowSpaceDelimiter;
        }

        public void SetAllowSpaceDelimiter(bool d)
        {
            allowSpaceDelimiter = d;
            if (ediStandard == 0)
            {
                ((InterchangeHandler) writer).C(d);
            }
            if (ediStandard == 2)
            {
                ((EdiXmlWriter) writer).SetIncludeMeta(d);
            }
            if (ediStandard == 6)
            {
                ((X12Reader) writer).SetTrimValues(d);
            }
        }

        public string GetJsonElementPrefix()
        {
            return jsonElementPrefix;
        }

        public void SetJsonElementPrefix(string d)
        {
            jsonElementPrefix = d;
            if (ediStandard == 6)
            {
                ((X12Reader) writer).SetTagNames(d);
            }
        }

        public bool IsCheckIsaQualifiers()
        {
            return this.checkIsaQualifiers;
        }

        /// <summary>
        /// Skips the call when writer.D() already equals the new value. Unlike the other setters,
        /// it works for every standard because it calls GQ through the base type rather than
        /// through a cast.
        /// </summary>
        public virtual void SetCheckIsaQualifiers(bool d)
        {
            this.checkIsaQualifiers = d;
            if (writer != null && writer.D() != this.checkIsaQualifiers)
            {
                writer.GQ(this.checkIsaQualifiers);
            }
        }

        public bool GetAllowGs6DigitsDate()
        {
            return allowGs6DigitsDate;
        }

        /// <summary>
        /// Only standard 0 receives this flag right away; for other standards it waits until a
        /// later SetEdiStandard(0) builds the writer.
        /// </summary>
        public void SetAllowGs6DigitsDate(bool d)
        {
            allowGs6DigitsDate = d;
            if (ediStandard == 0 && writer != null)
            {
                ((InterchangeHandler) writer).a(allowGs6DigitsDate);
            }
        }

        public int GetXmlCommentMode()
        {
            return xmlCommentMode;
        }

        public void SetXmlCommentMode(int d)
        {
            xmlCommentMode = d;
        }

        public bool IsOutputCommentsToJson()
        {
            return outputCommentsToJson;
        }

        public void SetOutputCommentsToJson(bool d)
        {
            outputCommentsToJson = d;
            if (ediStandard == 6)
            {
                ((X12Reader) writer).SetEmitDescriptions(d);
            }
        }

        public SchemaLoader GetSchemaCollection()
        {
            return schemas;
        }

        public virtual void SetSchemaCollection(SchemaLoader d)
        {
            schemas = d;
        }

        protected internal Delimiters GetDelimiters()
        {
            return writer.h();
        }

        /// <summary>
        /// Applies only to the current writer, so call it after SetEdiStandard, which replaces the
        /// writer.
        /// </summary>
        protected internal void SetDelimiters(Delimiters d)
        {
            writer.GK(d);
        }

        protected internal EdiWriterBase GetWriter()
        {
            return writer;
        }

        /// <summary>
        /// Copies the five stored naming options into the loader before every load, so changes made
        /// through ReadOrWriteOption take effect at the next load. The current position is passed
        /// along.
        /// </summary>
        public virtual void SetLoopFromString(string d)
        {
            schemas.SetLoopName(loopIdentifier);
            schemas.SetVersion(rootElement);
            schemas.SetPrefix(schemaVersion);
            schemas.SetSuffix(schemaType);
            schemas.SetTag(schemaDictionaryFile);
            schemas.Load(d, position);
        }

        /// <summary>
        /// Does the same preparation as SetLoopFromString but reads the schema from a DataStream.
        /// </summary>
        public virtual void SetLoopFromStream(DataStream d)
        {
            schemas.SetLoopName(loopIdentifier);
            schemas.SetVersion(rootElement);
            schemas.SetPrefix(schemaVersion);
            schemas.SetSuffix(schemaType);
            schemas.SetTag(schemaDictionaryFile);
            schemas.LoadFromStream(d, position);
        }

        /// <summary>
        /// Each branch tests the option name with d.a. When d.S() is true, it returns the current
        /// value as text; otherwise it stores the new value from d.T(), d.b() or d.J() and falls
        /// through to return "". Booleans read back through bool.ToString() as "True" or "False".
        /// Names that match no branch go to the base class.
        /// </summary>
        protected internal override string ReadOrWriteOption(SettingRequest d)
        {
            if (d.a("XsdLoopIdentifier"))
            {
                if (d.S())
                {
                    return loopIdentifier;
                }
                loopIdentifier = d.T();
            }
            else if (d.a("XsdRootElement"))
            {
                if (d.S())
                {
                    return rootElement;
                }
                rootElement = d.T();
            }
            else if (d.a("ISA11IsRepetitionSeparator"))
            {
                if (d.S())
                {
                    return IsIsa11RepetitionSeparator().ToString() ?? "";
                }
                SetIsa11RepetitionSeparator(d.b());
            }
            else if (d.a("AllowSpaceCharAsComponentDelimiter"))
            {
                if (d.S())
                {
                    return this.IsAllowSpaceDelimiter().ToString() ?? "";
                }
                SetAllowSpaceDelimiter(d.b());
            }
            else if (d.a("CheckISAQualifiers"))
            {
                if (d.S())
                {
                    return this.IsCheckIsaQualifiers().ToString() ?? "";
                }
                this.SetCheckIsaQualifiers(d.b());
            }
            else if (d.a("X12AllowGS6DigitsDate"))
            {
                if (d.S())
                {
                    return GetAllowGs6DigitsDate().ToString() ?? "";
                }
                this.SetAllowGs6DigitsDate(d.b());
            }
            else if (d.a("printSchemas") && d.S())
            {
                return PrintSchemas();
            }
            else if (d.a("SchemaVersion"))
            {
                if (d.S())
                {
                    return schemaVersion;
                }
                schemaVersion = d.T();
            }
            else if (d.a("SchemaType"))
            {
                if (d.S())
                {
                    return schemaType;
                }
                schemaType = d.T();
            }
            else if (d.a("SchemaDictionaryFile"))
            {
                if (d.S())
                {
                    return schemaDictionaryFile;
                }
                schemaDictionaryFile = d.T();
            }
            else if (d.a("AddSchemaFilename") && !d.S())
            {
                schemas.RegisterFileName(d.T());
            }
            else if (d.a("UseXMLComments"))
            {
                if (d.S())
                {
                    // Only mode 1 reads as "True"; modes 0 and 2 both read as "False".
                    if (GetXmlCommentMode() != 1)
                    {
                        return "False";
                    }
                    return "True";
                }
                // string.Concat((object) 2) is "2", so the trimmed text "2" takes the numeric path
                // through d.J(). Any other text is read as a boolean, giving mode 1 or 0.
                if (d.T().Trim().Equals(string.Concat((object) 2)))
                {
                    SetXmlCommentMode(d.J());
                }
                else
                {
                    SetXmlCommentMode(d.b() ? 1 : 0);
                }
            }
            else if (d.a("OutputCommentsToJSON"))
            {
                if (d.S())
                {
                    return this.IsOutputCommentsToJson().ToString() ?? "";
                }
                this.SetOutputCommentsToJson(d.b());
            }
            else if (d.a("StrictSchemaValidation"))
            {
                if (d.S())
                {
                    return string.Concat((object) GetStrictness());
                }
                // The text is parsed rather than read as a number, so words and digits are both
                // handled by ParseStrictness.
                ParseStrictness(d.T());
            }
            else if (d.a("EDIStandard"))
            {
                if (d.S())
                {
                    return string.Concat((object) GetEdiStandard());
                }
                // Replaces the writer; see SetEdiStandard.
                SetEdiStandard(d.J());
            }
            else if (d.a("CacheJSONSchemas"))
            {
                if (d.S())
                {
                    // SchemaCache.fgl is static, so this read and the write below apply to every
                    // ConversionOptions instance.
                    return string.Concat((object) SchemaCache.fgl);
                }
                SchemaCache.fgl = d.b();
                // Turning caching off also calls SchemaCache.f(); turning it on leaves the cache
                // untouched.
                if (!d.b())
                {
                    SchemaCache.f();
                }
            }
            else if (d.a("ClearSchemaCache"))
            {
                // Runs on reads and writes alike and returns "".
                SchemaCache.f();
            }
            else if (d.a("JSONElementPrefix"))
            {
                if (d.S())
                {
                    return this.GetJsonElementPrefix() ?? "";
                }
                SetJsonElementPrefix(d.T());
            }
            else
            {
                return base.ReadOrWriteOption(d);
            }
            return "";
        }

        /// <summary>
        /// At strictness 1 the error goes to the WriteSegment hook. At 2 it throws EdiException
        /// with code 1099 and message j. At 0, or any other value, it is dropped.
        /// </summary>
        public void Report(int d, string j, int s, string aa, string ab, string ac, string ad, int ae, int af, int ag)
        {
            if (GetStrictness() == 1)
            {
                WriteSegment(d, j, s, aa, ab, ac, ad, ae, af, ag);
            }
            else if (GetStrictness() == 2)
            {
                throw new EdiException(1099, j);
            }
        }

        /// <summary>
        /// Empty here; subclasses override it to receive errors at strictness 1.
        /// </summary>
        public virtual void WriteSegment(int d, string j, int s, string aa, string ab, string ac, string ad, int ae, int af, int ag) { }

        /// <summary>
        /// Builds a text dump of the loaded schemas: each EdiSourceSegment's i() on its own line,
        /// followed by its SchemaNode children indented two spaces. List items that are not
        /// EdiSourceSegment are skipped. A dashed line precedes each printed segment whose list
        /// index is above 0.
        /// </summary>
        private string PrintSchemas()
        {
            StringBuilder sb = new StringBuilder();
            ObjectList3 loaded = schemas.GetSchemas();
            for (int i = 0; i < loaded.Count; i++)
            {
                object obj = loaded[i];
                if (obj is EdiSourceSegment)
                {
                    EdiSourceSegment segment = (EdiSourceSegment) obj;
                    int indent = 0;
                    if (i > 0)
                    {
                        sb.Append("\r\n------------------------------------------\r\n");
                    }
                    sb.Append(segment.i());
                    sb.Append("\r\n");
                    indent += 2;
                    for (int j = 0; j < segment.o(); j++)
                    {
                        object element = segment.x(j);
                        if (element is SchemaNode)
                        {
                            AppendSchemaNode(indent, (SchemaNode) element, sb);
                        }
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Writes d spaces, the name, then "[NOT USED]" for an omitted node or "[min,max]" from its
        /// occurs values. It then recurses into SchemaNode children two spaces deeper. For example,
        /// a node N1 with occurs 0 and 1 at depth 2 prints "  N1[0,1]", and its children start at
        /// four spaces.
        /// </summary>
        private void AppendSchemaNode(int d, SchemaNode j, StringBuilder s)
        {
            for (int i = 0; i < d; i++)
            {
                s.Append(" ");
            }
            s.Append(j.GetName());
            if (j.IsOmitted())
            {
                s.Append("[NOT USED]");
            }
            else
            {
                s.Append("[");
                s.Append(j.GetMinOccurs());
                s.Append(",");
                s.Append(j.GetMaxOccurs());
                s.Append("]");
            }
            s.Append("\r\n");
            d += 2;
            for (int k = 0; k < j.ChildCount(); k++)
            {
                object element = j.GetChild(k);
                if (element is SchemaNode)
                {
                    AppendSchemaNode(d, (SchemaNode) element, s);
                }
            }
        }

        /// <summary>
        /// The literal "2" gives 2 and "1" gives 1. Text passing the StringUtil2.Gd test against
        /// "Fail" or "Warn" does the same. Anything matching neither branch sets 0, which makes
        /// Report drop errors.
        /// </summary>
        private void ParseStrictness(string d)
        {
            if (StringUtil2.Gd(d, "Fail") || d.Equals("2"))
            {
                strictness = 2;
            }
            else if (StringUtil2.Gd(d, "Warn") || d.Equals("1"))
            {
                strictness = 1;
            }
            else
            {
                strictness = 0;
            }
        }

        /// <summary>
        /// The lookup receives the current writer, so its result follows the standard last chosen
        /// through SetEdiStandard.
        /// </summary>
        internal EdiSourceSegment FindSchemaLoop(string d)
        {
            return schemas.FindSchema(this.GetWriter(), d);
        }

        internal char ReadChar(SettingRequest d)
        {
            return this.ReadCharOrEmpty(d, false);
        }

        /// <summary>
        /// Accepts exactly one character. With j true, an empty value yields '\0'. Any other length
        /// throws EdiException code 0, naming the property from d.D().
        /// </summary>
        internal char ReadCharOrEmpty(SettingRequest d, bool j)
        {
            string s = d.T();
            if (s.Length == 1)
            {
                return s[0];
            }
            if (j && s.Length == 0)
            {
                return '\0';
            }
            throw new EdiException(0, "Invalid value for property: " + d.D());
        }
    }
}
