/*
 * Describes the DXS/DXE envelope: its default delimiters, the schemas for the DXS header and DXE
 * trailer, how an incoming DXS line is parsed, and how header and trailer fields are checked and
 * filled. The constructor builds the segment-name table and both schemas once; nz hands them out
 * by name, and Ta and MF depend on that lookup. MF works out the delimiters from the raw DXS text,
 * parses it with the shared parser, and may store a version taken from the header before the
 * delimiters are applied with TV. nD checks a parsed DXS segment: its element count, its field
 * lengths, and two fixed codes.
 */
using System;

namespace ODataProvider
{
	/// <summary>
	/// Sits beside the other envelope standards as an EdiWriterContext subclass, and fills the same
	/// hooks with DXS rules.
	/// </summary>
	internal sealed class DxsStandard : EdiWriterContext
	{
		//------------------------------------------------------------------------------

		private Uki parser = new Uki();
		/// <summary>
		/// Built once by InitializeSchemas and returned by nz for "DXS"; Ta attaches it to outgoing
		/// headers.
		/// </summary>
		private SegmentSchema headerSchema = new SegmentSchema();
		/// <summary>
		/// Built once by InitializeSchemas and returned by nz for "DXE".
		/// </summary>
		private SegmentSchema trailerSchema = new SegmentSchema();

		//------------------------------------------------------------------------------

		public DxsStandard()
		{
				// Segment names are set before the schemas are built; both steps touch only state
				// owned by this object.
				InitializeSegmentNames();
				InitializeSchemas();
		}

		//------------------------------------------------------------------------------

		public override int wc()
		{
				// Fixed identifier for this standard, returned as is.
				return 7;
		}

		//------------------------------------------------------------------------------

		public override void nw(EdiDelimiters delimiters)
		{
				// Default delimiters for writing are '*' between elements, '~' after segments, '>'
				// between components and '^' between repetitions.
				delimiters.SetElementSeparator('*');
				delimiters.SetSegmentTerminator('~');
				delimiters.SetComponentSeparator('>');
				delimiters.SetRepetitionSeparator('^');
				// With no release character, EdiDelimiters.EscapeInto throws if any value contains
				// a delimiter, so values cannot be escaped.
				delimiters.SetReleaseChar('\0');
		}

		//------------------------------------------------------------------------------

		public override void we()
		{
				base.we();

				// Clears the shared parser after the base reset, so MF starts from a fresh parser
				// state.
				parser.v();
		}
		//------------------------------------------------------------------------------

		public override string ns(EdiSegment segment)
		{
				// Uses element 3 of the segment, the position Tr also checks for a control number
				// on segments that pass TJ.
				return segment.Z(3);
		}

		//------------------------------------------------------------------------------

		public override string nx(EdiSegment segment)
		{
				// There is no value to return for this key, so callers get an empty string instead
				// of null.
				return "";
		}

		public override string nk(EdiSegment segment)
		{
				// Element 1 of the segment is returned here.
				return segment.Z(1);
		}

		//------------------------------------------------------------------------------

		public override string np(EdiSegment segment)
		{
				// Element 0 of the segment is returned here.
				return segment.Z(0);
		}

		//------------------------------------------------------------------------------

		public override void nD(EdiSegment segment)
		{
				// validate DXS segment
				if("DXS".Equals(segment.X()))
				{
						// make sure we have enough elements
						if(segment.Z() < 6)
						{
								// Needs at least six elements, because DXS02 and DXS06 are read by
								// index further down (E(1) and E(5)).
								throw new ProtocolException(1102, "Invalid segment: Missing elements in DXS or DXS too short.");
						}
						// verify lengths
						for(int i = 0; i < segment.Z(); i++)
						{
								// Elements with no X12SegmentInfo attached are skipped, so only
								// elements that carry schema metadata are checked.
								EdiCompositeElement element = segment.E(i);
								X12SegmentInfo info = (X12SegmentInfo)element.E();
								if(info != null)
								{
										string value = element.P();
										// Only the maximum is enforced here; the message also
										// shows the minimum from info.H() so the allowed range
										// appears in full.
										if(value.Length > info.GetMaxLength())
										{
												string message = "Value for field " + info.GetName() + " has length (" + Convert.ToString(value.Length) + ") outside of range [" + Convert.ToString(info.H()) + "," + Convert.ToString(info.GetMaxLength()) + "].";
												throw new ProtocolException(1099, message);
										}
								}
						}

						// verify 'DX' in second position and 'T' or 'P' in 6th position
						string code = segment.E(1).P();
						// E(1) is the second element, DXS02, since indexes start at zero.
						if(!code.Equals("DX"))
						{
								throw new ProtocolException(1106, "DXS02 should be 'DX'.");
						}
						// E(5) is DXS06; the comparison is exact, so "p" or " T" is rejected.
						code = segment.E(5).P();
						if(!code.Equals("P") && !code.Equals("T"))
						{
								throw new ProtocolException(1107, "DXS06 should be 'P' or 'T'.");
						}
				}
		}

		//------------------------------------------------------------------------------

		public override bool wh()
		{
				// The result is false when EdiUtilities.R flags the stored version, and otherwise
				// depends on whether EdiUtilities.m of the version reaches 402.
				string version = wY();
				if(EdiUtilities.R(version))
				{
						return false;
				}
				return EdiUtilities.m(version) >= 402;
		}

		//------------------------------------------------------------------------------

		public override EdiSegment MF(X12ItemFactory factory, string input)
		{
				// The comparison is ordinal, so the text must begin with exactly "DXS"; any other
				// start throws 1003.
				if(!input.StartsWith("DXS", StringComparison.Ordinal))
				{
						throw new ProtocolException(1003, "Did not find DXS segment");
				}

				// The element separator is the character right after "DXS", and the segment
				// terminator is the last character of the input, so the input must hold exactly
				// one complete segment.
				char elementSeparator = input[3];
				EdiDelimiters delimiters = new EdiDelimiters();
				char segmentTerminator = input[input.Length - 1];
				// Starts from a copy of the current delimiters and then replaces the fields read
				// from the input; components and repetitions are turned off, which suits the flat
				// DXS layout.
				delimiters.Yz(W());
				delimiters.SetElementSeparator(elementSeparator);
				delimiters.SetSegmentTerminator(segmentTerminator);
				delimiters.SetComponentSeparator('\0');
				delimiters.SetRepetitionSeparator('\0');

				SegmentSchema schema = nz("DXS");
				// The parser calls run in this order: A, then delimiters, then the DXS schema,
				// then the input, then wD, and finally B returns the parsed header.
				parser.A();
				parser.t(delimiters);
				parser.TM(schema);
				parser.qF(factory, input);
				parser.wD();
				EdiSegment header = parser.B();
				// Guards the read of E(2), the version field DXS03.
				if(header.Z() >= 2)
				{
						string version = header.E(2).P();
						// The version is replaced only when it ends in "UCS". For "004010UCS", the
						// suffix is removed to give "004010", the trailing "0" is removed to give
						// "00401", and that value is stored with TG.
						if(version.EndsWith("UCS", StringComparison.Ordinal))
						{
								version = StringHelper.Mc(version, 0, version.Length - 3);
								if(version.EndsWith("0", StringComparison.Ordinal))
								{
										version = StringHelper.Mc(version, 0, version.Length - 1);
								}
								TG(version);
						}
				}
				// The parsed delimiters are applied only after parsing succeeds; if any earlier
				// step throws, the current delimiters stay as they were.
				TV(delimiters);
				return header;
		}

		//------------------------------------------------------------------------------

		public override SegmentSchema nz(string segmentName)
		{
				// Names are matched exactly. Any name other than "DXS" or "DXE" returns null, so
				// callers must handle a missing schema.
				if("DXS".Equals(segmentName))
				{
						return headerSchema;
				}
				if("DXE".Equals(segmentName))
				{
						return trailerSchema;
				}
				return null;
		}

		//------------------------------------------------------------------------------

		public override string wL()
		{
				// This standard writes no preamble, so the result is empty.
				return "";
		}

		//------------------------------------------------------------------------------

		public override void Ta(EdiSegment segment)
		{
				// Outgoing interchange headers take the DXS schema.
				segment.N(nz("DXS"));
		}

		//------------------------------------------------------------------------------

		public override void TO(EdiSegment segment)
		{
		}

		//------------------------------------------------------------------------------

		public override void GJ(EdiSegment header, EdiSegment trailer, int count)
		{
				// After the base fills the trailer, elements 0 and 1 are swapped. For example, a
				// trailer whose base layout is (A, B) ends up as (B, A).
				base.GJ(header, trailer, count);
				string first = trailer.Z(0);
				trailer.m(0, trailer.Z(1));
				trailer.m(1, first);
		}

		//------------------------------------------------------------------------------

		public override void Gq(InterchangeSchema schema, string transactionType, EdiSegment header)
		{
				// A header takes the first segment schema from the given interchange schema; with
				// no schema it is only named "ST". In both cases element 0 then gets the
				// transaction type.
				if(schema != null)
				{
						header.N(schema.Z(0));
				}
				else
				{
						header.f("ST");
				}
				header.m(0, transactionType);
		}

		//------------------------------------------------------------------------------

		public override void Tr(EdiSegment segment)
		{
				// Segments that pass TJ need a control number at element 3; segments that pass Tc
				// need one at element 1. A missing value throws the error built by EdiUtilities.i.
				// Other segments are not checked.
				if(TJ(segment.X()))
				{
						if(!segment.y(3))
						{
								throw EdiUtilities.i(segment.g(), "Control Number");
						}
				}
				else
				{
						if(Tc(segment.X()))
						{
								if(!segment.y(1))
								{
										throw EdiUtilities.i(segment.g(), "Control Number");
								}
						}
				}
		}

		//------------------------------------------------------------------------------

		private void BuildSegmentSchema(string segmentName, SegmentSchema schema)
		{
				// The segment name is set on the schema through both C and i before any elements
				// are added.
				schema.C(segmentName);
				schema.i(segmentName);
				if(EdiUtilities.S(segmentName, "DXS"))
				{
						// AddSimpleElement takes its arguments in this order: name, type code,
						// minimum length, maximum length, optional flag, description. DXS01 to
						// DXS04 are required; DXS05 and DXS06 are optional.
						AddSimpleElement(schema, "DXS01", 3, 1, 10, false, "Communications ID");
						AddSimpleElement(schema, "DXS02", 1, 2, 2, false, "Functional Identifier Code");
						AddSimpleElement(schema, "DXS03", 3, 1, 12, false, "Version/Release/Industry Identifier Code");
						AddSimpleElement(schema, "DXS04", 0, 1, 5, false, "Transmission Control Number");
						AddSimpleElement(schema, "DXS05", 3, 1, 10, true, "Communications ID");
						AddSimpleElement(schema, "DXS06", 1, 1, 1, true, "Test Indicator");
				}
				else
				{
						if(EdiUtilities.S(segmentName, "DXE"))
						{
								// DXE has two required elements, with maximum lengths 5 and 6.
								AddSimpleElement(schema, "DXE01", 4, 1, 5, false, "Transmission Control Number");
								AddSimpleElement(schema, "DXE02", 4, 1, 6, false, "Number of Transaction Sets Included");
						}
				}
		}

		//------------------------------------------------------------------------------

		private void AddSimpleElement(SegmentSchema schema, string name, int type, int minLength, int maxLength, bool optional, string description)
		{
				// Simple elements are added to the schema in order, so their position matches the
				// element index used elsewhere.
				schema.A(name, type, minLength, maxLength, optional, description);
		}

		//------------------------------------------------------------------------------

		private void InitializeSegmentNames()
		{
				// The six slots follow a fixed order: interchange header, group header,
				// transaction header, transaction trailer, group trailer and interchange trailer.
				// This standard leaves both group slots empty.
				p = new string[] { "DXS", "", "ST", "SE", "", "DXE" };
		}

		//------------------------------------------------------------------------------

		private void InitializeSchemas()
		{
				// Each schema gets A() before it is built.
				headerSchema.A();
				trailerSchema.A();
				BuildSegmentSchema("DXS", headerSchema);
				BuildSegmentSchema("DXE", trailerSchema);
		}
	}
}
