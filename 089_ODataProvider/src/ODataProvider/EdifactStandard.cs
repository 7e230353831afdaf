/*
 * Describes the EDIFACT envelope (UNA, UNB, UNG, UNE, UNZ, UNH). It sets default delimiters,
 * builds version 3 and version 4 schemas for the four service segments, and reads and writes the
 * UNA service string. The syntax version sets syntaxLevel, and nz uses that level to pick which
 * schema set to hand out. MF sends UNA input to ParseUnaChars, which updates the delimiters and
 * returns no segment, and sends anything else to ParseUnb, which reads the syntax version and
 * parses UNB. The schemas are rebuilt whenever TU changes the l() flag, because AddSimpleElement
 * and AddComponent check that flag.
 */
using System;

namespace ODataProvider
{
	/// <summary>
	/// Sits beside the other envelope standards as an EdiWriterContext subclass, and fills the same
	/// hooks with EDIFACT rules.
	/// </summary>
	internal sealed class EdifactStandard : EdiWriterContext
	{
		//------------------------------------------------------------------------------

		private int syntaxLevel;
		/// <summary>
		/// The text form of the syntax version. It always changes together with syntaxLevel through
		/// SetSyntaxVersion.
		/// </summary>
		private string syntaxVersion;
		/// <summary>
		/// Written as the last component of element 1 in UNH by Gq.
		/// </summary>
		private string syntaxIdentifier;
		/// <summary>
		/// Parses UNB in ParseUnb. Its translator events are cleared in the constructor and in wI.
		/// </summary>
		private Uki parser = new Uki();
		/// <summary>
		/// Version 3 schemas. nz returns them while syntaxLevel is below 4.
		/// </summary>
		private SegmentSchema unbSchema = new SegmentSchema();
		private SegmentSchema ungSchema = new SegmentSchema();
		private SegmentSchema uneSchema = new SegmentSchema();
		private SegmentSchema unzSchema = new SegmentSchema();
		/// <summary>
		/// Version 4 schemas, built on top of the same base elements. nz returns them when
		/// syntaxLevel is 4 or higher.
		/// </summary>
		private SegmentSchema unbSchemaV4 = new SegmentSchema();
		private SegmentSchema ungSchemaV4 = new SegmentSchema();
		private SegmentSchema uneSchemaV4 = new SegmentSchema();
		private SegmentSchema unzSchemaV4 = new SegmentSchema();

		//------------------------------------------------------------------------------

		public EdifactStandard()
		{
				// Starts at syntax version "1" with identifier "UN", the same values we restores.
				SetSyntaxVersion("1");
				syntaxIdentifier = "UN";
				parser.i((IEdiTranslatorEvents)null);
				InitializeSegmentNames();
				InitializeSchemas();
		}

		//------------------------------------------------------------------------------

		public override void wI()
		{
				SetSyntaxVersion("1");
				// The syntax version is reset before the base reset runs.
				base.wI();
				parser.i((IEdiTranslatorEvents)null);
		}

		//------------------------------------------------------------------------------

		public override int wc()
		{
				// Fixed identifier for this standard, returned as is.
				return 1;
		}

		//------------------------------------------------------------------------------

		public string GetSyntaxVersion()
		{
				return syntaxVersion;
		}

		//------------------------------------------------------------------------------

		public void SetSyntaxVersion(string version)
		{
				syntaxVersion = version;
				// "X" maps to level 4; any other version is converted with EdiUtilities.m. For
				// example, "3" gives level 3 and the version 3 schemas, while "4" or "X" selects
				// the version 4 schemas.
				if(version.Equals("X"))
				{
						syntaxLevel = 4;
				}
				else
				{
						syntaxLevel = EdiUtilities.m(version);
				}
		}

		//------------------------------------------------------------------------------

		public string GetSyntaxIdentifier()
		{
				return syntaxIdentifier;
		}

		//------------------------------------------------------------------------------

		public void SetSyntaxIdentifier(string identifier)
		{
				syntaxIdentifier = identifier;
		}

		//------------------------------------------------------------------------------

		protected internal override void TV(EdiDelimiters delimiters)
		{
				// A space repetition separator, as written in a UNA string, is stored as '\0'
				// (unset) before the base applies the delimiters.
				NormalizeRepetitionSeparator(delimiters, delimiters.GetRepetitionSeparator());
				base.TV(delimiters);
		}

		//------------------------------------------------------------------------------

		public override void TU(bool enabled)
		{
				// The schemas are rebuilt only when the flag actually changes, because the
				// descriptions added by AddSimpleElement and AddComponent depend on l().
				if(enabled != l())
				{
						base.TU(enabled);
						InitializeSchemas();
				}
		}

		//------------------------------------------------------------------------------

		public override void nw(EdiDelimiters delimiters)
		{
				// Default delimiters for writing are '+' between elements, an apostrophe after
				// segments, ':' between components, '*' between repetitions and '?' as the release
				// character.
				delimiters.SetElementSeparator('+');
				delimiters.SetSegmentTerminator('\'');
				delimiters.SetComponentSeparator(':');
				delimiters.SetRepetitionSeparator('*');
				delimiters.SetReleaseChar('?');
		}

		//------------------------------------------------------------------------------

		public override string ns(EdiSegment segment)
		{
				// Uses element 4, the position Tr checks for a control number on segments that
				// pass TJ or Tq.
				return segment.Z(4);
		}

		//------------------------------------------------------------------------------

		public override string nx(EdiSegment segment)
		{
				return segment.Z(4);
		}

		//------------------------------------------------------------------------------

		public override string nk(EdiSegment segment)
		{
				// Element 0 of the segment is returned here.
				return segment.Z(0);
		}

		//------------------------------------------------------------------------------

		public override string np(EdiSegment segment)
		{
				EdiCompositeElement element = segment.E(1);
				// When element 1 has components, only its first component is returned; otherwise
				// the element's whole value is used.
				if(element.Tk() > 0)
				{
						return element.H(0).m();
				}
				return element.H();
		}

		//------------------------------------------------------------------------------

		public override void we()
		{
				SetSyntaxVersion("1");
				syntaxIdentifier = "UN";
				base.we();
				// Syntax version and identifier go back to "1" and "UN", and then the shared
				// parser is cleared.
				parser.v();
		}

		//------------------------------------------------------------------------------

		public override void nD(EdiSegment segment)
		{
				if("UNH".Equals(segment.X()))
				{
						EdiCompositeElement element = segment.E(1);
						int count = element.Tk();
						// Needs at least two components in element 1 of UNH. Components 1 and 2
						// are joined, so "D" and "96A" are stored as "D96A". With only two
						// components, component 1 alone is stored.
						if(count >= 2)
						{
								EdiDataComponent component = element.H(1);
								string version = component.m();
								if(count >= 3)
								{
										component = element.H(2);
										version += component.m();
								}
								TG(version);
						}
				}
		}

		//------------------------------------------------------------------------------

		public override SegmentSchema nz(string segmentName)
		{
				// Names are matched exactly. Any name other than the four service segments returns
				// null.
				if("UNB".Equals(segmentName))
				{
						if(syntaxLevel >= 4)
						{
								return unbSchemaV4;
						}
						return unbSchema;
				}
				if("UNG".Equals(segmentName))
				{
						if(syntaxLevel >= 4)
						{
								return ungSchemaV4;
						}
						return ungSchema;
				}
				if("UNE".Equals(segmentName))
				{
						if(syntaxLevel >= 4)
						{
								return uneSchemaV4;
						}
						return uneSchema;
				}
				if("UNZ".Equals(segmentName))
				{
						if(syntaxLevel >= 4)
						{
								return unzSchemaV4;
						}
						return unzSchema;
				}
				return null;
		}

		//------------------------------------------------------------------------------

		public override EdiSegment MF(X12ItemFactory factory, string input)
		{
				// An input starting with "UNA" only updates the delimiters and returns null; the
				// UNB that follows is parsed by a later call.
				if(input.StartsWith("UNA", StringComparison.Ordinal))
				{
						return ParseUna(factory, input);
				}
				return ParseUnb(factory, input);
		}

		//------------------------------------------------------------------------------

		public override string wL()
		{
				EdiDelimiters delimiters = W();
				// Writes "UNA" followed by the component separator, the element separator, the
				// fixed decimal mark ".", the release character, and the repetition separator or a
				// space. With the defaults from nw the result is "UNA:+.?*'".
				string una = "UNA" + delimiters.GetComponentSeparator().ToString() + delimiters.GetElementSeparator().ToString() + "." + delimiters.GetReleaseChar().ToString() + GetRepetitionOrSpace(delimiters).ToString();
				char terminator = delimiters.GetSegmentTerminator();
				// The terminator is added only when one is set. When it is unset, the string ends
				// after the repetition position.
				if(terminator != 0)
				{
						una += terminator.ToString();
				}
				return una;
		}

		//------------------------------------------------------------------------------

		public override void Ta(EdiSegment segment)
		{
				// Outgoing interchange headers take the UNB schema that matches the current syntax
				// level.
				segment.N(nz("UNB"));
		}

		//------------------------------------------------------------------------------

		public override void TO(EdiSegment segment)
		{
				// Outgoing group headers take the UNG schema that matches the current syntax
				// level.
				segment.N(nz("UNG"));
		}

		//------------------------------------------------------------------------------

		public override void Gq(InterchangeSchema schema, string transactionType, EdiSegment header)
		{
				if(schema != null)
				{
						header.N(schema.Z(0));
				}
				else
				{
						header.f("UNH");
				}
				// Element 1 of UNH is filled component by component: the transaction type, the
				// first character of the version, the next three characters, then the syntax
				// identifier. For example, version "D96A" gives "D" and "96A".
				header.l(1, 0, transactionType);
				string version = wY();
				// Each part is written only when the version is long enough. A version shorter
				// than 4 characters leaves component 2 unset.
				if(version != null && version.Length >= 1)
				{
						header.l(1, 1, StringHelper.Mc(version, 0, 1));
				}
				if(version != null && version.Length >= 4)
				{
						header.l(1, 2, StringHelper.Mc(version, 1, 4));
				}
				header.l(1, 3, GetSyntaxIdentifier());
		}

		//------------------------------------------------------------------------------

		public override void Tr(EdiSegment segment)
		{
				// Segments that pass TJ or Tq need a control number at element 4; segments that
				// pass Tc need one at element 0. A missing value throws the error built by
				// EdiUtilities.i.
				if(TJ(segment.X()))
				{
						if(!segment.y(4))
						{
								throw EdiUtilities.i(segment.g(), "Control Number");
						}
				}
				else
				{
						if(Tq(segment.X()))
						{
								if(!segment.y(4))
								{
										throw EdiUtilities.i(segment.g(), "Control Number");
								}
						}
						else
						{
								if(Tc(segment.X()))
								{
										if(!segment.y(0))
										{
												throw EdiUtilities.i(segment.g(), "Control Number");
										}
								}
						}
				}
		}

		//------------------------------------------------------------------------------

		private EdiSegment ParseUna(X12ItemFactory factory, string input)
		{
				EdiDelimiters delimiters = W();
				// The UNA characters are written straight into the current delimiters and then
				// applied through TV, which normalizes the repetition separator again.
				ParseUnaChars(input, delimiters);
				TV(delimiters);
				return null;
		}

		//------------------------------------------------------------------------------

		private EdiSegment ParseUnb(X12ItemFactory factory, string input)
		{
				// The comparison is ordinal, so input that does not begin with "UNB" throws 1099.
				if(!input.StartsWith("UNB", StringComparison.Ordinal))
				{
						throw new ProtocolException(1099, "Could not locate UNB segment. Make sure the Encoding set matches the document encoding.");
				}
				char componentSeparator = W().GetComponentSeparator();
				// The syntax version is the single character after the first component separator.
				// For "UNB+UNOC:3+...", that character is "3", which selects level 3.
				int index = input.IndexOf(componentSeparator);
				SetSyntaxVersion(StringHelper.Mc(input, index + 1, index + 2));
				// The parser calls run in this order: A, then delimiters, then the UNB schema for
				// the level just set, then the input, then wD, and finally B returns the parsed
				// segment.
				parser.A();
				parser.t(W());
				parser.TM(nz("UNB"));
				parser.qF(factory, input);
				parser.wD();
				return parser.B();
		}

		//------------------------------------------------------------------------------

		private void BuildVersion4Schema(string segmentName, SegmentSchema schema)
		{
				// Starts from the base elements and then extends them. The K indexes refer to
				// element positions that BuildBaseSchema has already created.
				BuildBaseSchema(segmentName, schema);
				ComplexType composite;
				if("UNB".Equals(segmentName))
				{
						// Adds two optional components to the syntax identifier composite (UNB1),
						// and two more to each of the sender and recipient composites.
						composite = schema.K(0);
						AddComponent(composite, 1, 1, 6, true, "Service code list directory version number");
						AddComponent(composite, 3, 1, 3, true, "Character encoding, coded");
						composite = schema.K(1);
						AddComponent(composite, 3, 1, 35, true, "Interchange sender internal identification");
						AddComponent(composite, 3, 1, 35, true, "Interchange sender internal sub-identification");
						composite = schema.K(2);
						AddComponent(composite, 3, 1, 35, true, "Interchange recipient internal identification");
						AddComponent(composite, 3, 1, 35, true, "Interchange recipient internal sub-identification");
						composite = schema.K(3);
						// The date component, which the base schema defines with lengths 6 to 6,
						// gets A(8) and Q(8) here.
						X12SegmentInfo date = (X12SegmentInfo)composite.A(0);
						date.A(8);
						date.Q(8);
				}
				else
				{
						if("UNG".Equals(segmentName))
						{
								composite = schema.K(3);
								X12SegmentInfo date = (X12SegmentInfo)composite.A(0);
								date.A(8);
								date.Q(8);
						}
				}
		}

		//------------------------------------------------------------------------------

		private void BuildVersion3Schema(string segmentName, SegmentSchema schema)
		{
				BuildBaseSchema(segmentName, schema);
				if("UNB".Equals(segmentName))
				{
						// Version 3 adds one optional routing component, up to 14 characters long,
						// to the sender (UNB2) and to the recipient (UNB3).
						ComplexType composite = schema.K(1);
						AddComponent(composite, 3, 1, 14, true, "Address for reverse routing");
						composite = schema.K(2);
						AddComponent(composite, 3, 1, 14, true, "Routing address");
				}
		}

		//------------------------------------------------------------------------------

		private void BuildBaseSchema(string segmentName, SegmentSchema schema)
		{
				schema.C(segmentName);
				schema.i(segmentName);
				ComplexType composite;
				if("UNB".Equals(segmentName))
				{
						// schema.A(name, optional, description) adds a composite element, and K(i)
						// then fetches it by its zero-based position. The indexes must therefore
						// follow the order in which elements are added: for example, UNB6 is K(5)
						// because UNB5 is a simple element at position 4.
						schema.A("UNB1", false, "SYNTAX IDENTIFIER");
						composite = schema.K(0);
						AddComponent(composite, 1, 4, 4, false, "Syntax identifier");
						AddComponent(composite, 3, 1, 1, false, "Syntax version number");
						schema.A("UNB2", false, "INTERCHANGE SENDER");
						composite = schema.K(1);
						AddComponent(composite, 3, 1, 35, false, "Interchange sender identification");
						AddComponent(composite, 3, 1, 4, true, "Identification code qualifier");
						schema.A("UNB3", false, "INTERCHANGE RECIPIENT");
						composite = schema.K(2);
						AddComponent(composite, 3, 1, 35, false, "Interchange recipient identification");
						AddComponent(composite, 3, 1, 4, true, "Identification code qualifier");
						schema.A("UNB4", false, "DATE AND TIME OF PREPARATION");
						composite = schema.K(3);
						// Component arguments are, in order: type code, minimum length, maximum
						// length, optional flag, description. Date is fixed at 6 characters and
						// Time at 4.
						AddComponent(composite, 5, 6, 6, false, "Date");
						AddComponent(composite, 6, 4, 4, false, "Time");
						AddSimpleElement(schema, "UNB5", 3, 1, 35, false, "Interchange control reference");
						schema.A("UNB6", true, "RECIPIENT'S REFERENCE/PASSWORD DETAILS");
						composite = schema.K(5);
						AddComponent(composite, 3, 1, 14, true, "Recipient reference/password");
						AddComponent(composite, 3, 2, 2, true, "Recipient reference/password qualifier");
						AddSimpleElement(schema, "UNB7", 3, 1, 14, true, "Application reference");
						// Minimum length 0 lets these optional one-character fields be present but
						// empty.
						AddSimpleElement(schema, "UNB8", 3, 0, 1, true, "Processing priority code");
						AddSimpleElement(schema, "UNB9", 4, 0, 1, true, "Acknowledgement request");
						AddSimpleElement(schema, "UNB10", 3, 0, 35, true, "Interchange agreement identifier");
						AddSimpleElement(schema, "UNB11", 4, 0, 1, true, "Test indicator");
				}
				else if("UNG".Equals(segmentName))
				{
						AddSimpleElement(schema, "UNG1", 3, 1, 6, false, "Message group identification");
						schema.A("UNG2", false, "APPLICATION SENDER IDENTIFICATION");
						composite = schema.K(1);
						AddComponent(composite, 3, 1, 35, false, "Application sender identification");
						AddComponent(composite, 3, 1, 4, true, "Identification code qualifier");
						schema.A("UNG3", false, "APPLICATION RECIPIENT IDENTIFICATION");
						composite = schema.K(2);
						AddComponent(composite, 3, 1, 35, false, "Application recipient identification");
						AddComponent(composite, 3, 1, 4, true, "Identification code qualifier");
						schema.A("UNG4", false, "DATE AND TIME OF PREPARATION");
						composite = schema.K(3);
						AddComponent(composite, 5, 6, 6, false, "Date");
						AddComponent(composite, 6, 4, 4, false, "Time");
						AddSimpleElement(schema, "UNG5", 3, 1, 14, false, "Group reference number");
						AddSimpleElement(schema, "UNG6", 3, 1, 3, true, "Controlling agency, coded");
						schema.A("UNG7", true, "MESSAGE VERSION");
						// UNG7 is the seventh element added, so it is fetched as K(6).
						composite = schema.K(6);
						AddComponent(composite, 3, 1, 3, false, "Message version number");
						AddComponent(composite, 3, 1, 3, false, "Message release number");
						AddComponent(composite, 3, 1, 6, true, "Association assigned code");
						AddSimpleElement(schema, "UNG8", 3, 1, 14, true, "Application password");
				}
				else if("UNE".Equals(segmentName))
				{
						// UNE and UNZ contain only simple elements: a count and a reference.
						AddSimpleElement(schema, "UNE1", 4, 1, 6, false, "Group control count");
						AddSimpleElement(schema, "UNE2", 3, 1, 14, false, "Group reference number");
				}
				else if("UNZ".Equals(segmentName))
				{
						AddSimpleElement(schema, "UNZ1", 4, 1, 6, false, "Interchange control count");
						AddSimpleElement(schema, "UNZ2", 3, 1, 14, false, "Interchange control reference");
				}
		}

		//------------------------------------------------------------------------------

		private void AddSimpleElement(SegmentSchema schema, string name, int type, int minLength, int maxLength, bool optional, string description)
		{
				schema.A(name, type, minLength, maxLength, optional, description);
				// When l() is true, each new element also receives its description through EdiValidationLog.d.
				if(l())
				{
						// The description goes to the element just added, found at index W() - 1.
						EdiValidationLog.d(1, (X12SegmentInfo)schema.t(schema.W() - 1), description);
				}
		}

		//------------------------------------------------------------------------------

		private void AddComponent(ComplexType composite, int type, int minLength, int maxLength, bool optional, string description)
		{
				composite.R(type, minLength, maxLength, optional, description);
				if(l())
				{
						// The description goes to the component just added, found at index m() -
						// 1.
						EdiValidationLog.d(1, (X12SegmentInfo)composite.A(composite.m() - 1), description);
				}
		}

		//------------------------------------------------------------------------------

		private void InitializeSegmentNames()
		{
				// The six slots follow a fixed order: interchange header, group header, message
				// header, message trailer, group trailer and interchange trailer.
				base.p = new string[] { "UNB", "UNG", "UNH", "UNT", "UNE", "UNZ" };
		}

		//------------------------------------------------------------------------------

		private void InitializeSchemas()
		{
				// Each of the eight schemas gets A() before it is built. The same objects are
				// built again when TU changes the flag.
				unbSchema.A();
				ungSchema.A();
				uneSchema.A();
				unzSchema.A();
				unbSchemaV4.A();
				ungSchemaV4.A();
				uneSchemaV4.A();
				unzSchemaV4.A();
				BuildVersion3Schema("UNB", unbSchema);
				BuildVersion3Schema("UNG", ungSchema);
				BuildVersion3Schema("UNE", uneSchema);
				BuildVersion3Schema("UNZ", unzSchema);
				BuildVersion4Schema("UNB", unbSchemaV4);
				BuildVersion4Schema("UNG", ungSchemaV4);
				BuildVersion4Schema("UNE", uneSchemaV4);
				BuildVersion4Schema("UNZ", unzSchemaV4);
		}

		//------------------------------------------------------------------------------

		private static char GetRepetitionOrSpace(EdiDelimiters delimiters)
		{
				// The repetition position in UNA is fixed, so an unset separator is written as a
				// space to keep later characters in place.
				if(delimiters.GetRepetitionSeparator() != 0)
				{
						return delimiters.GetRepetitionSeparator();
				}
				return ' ';
		}

		//------------------------------------------------------------------------------

		private static void NormalizeRepetitionSeparator(EdiDelimiters delimiters, char repetition)
		{
				// Reverses GetRepetitionOrSpace: a space means that no repetition separator is
				// set.
				if(repetition != ' ')
				{
						delimiters.SetRepetitionSeparator(repetition);
				}
				else
				{
						delimiters.SetRepetitionSeparator('\0');
				}
		}

		//------------------------------------------------------------------------------

		public static void ParseUnaChars(string una, EdiDelimiters delimiters)
		{
				// The UNA characters sit at fixed positions: 3 is the component separator, 4 the
				// element separator, 5 the decimal mark (skipped, not stored), 6 the release
				// character, 7 the repetition separator and 8 the terminator. The string needs at
				// least 8 characters to reach position 7.
				int index = 3;
				delimiters.SetComponentSeparator(una[index++]);
				delimiters.SetElementSeparator(una[index++]);
				index++;
				delimiters.SetReleaseChar(una[index++]);
				NormalizeRepetitionSeparator(delimiters, una[index++]);
				char terminator = '\0';
				// A missing terminator, or a CR or LF in its place, leaves it '\0'.
				// IsSegmentTerminator then treats line ends as segment ends.
				if(una.Length > index)
				{
						terminator = una[index];
						if(terminator == '\r' || terminator == '\n')
						{
								terminator = '\0';
						}
				}
				delimiters.SetSegmentTerminator(terminator);
		}
	}
}
