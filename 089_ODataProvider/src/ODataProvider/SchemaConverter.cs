/*
 * Converts an XML Schema document describing EDI transactions into an InterchangeSchema tree of
 * loops, segments, composites and simple data elements. Both Convert methods load the document
 * into the reader field, locate the transaction root with FindRootElement, and hand it to
 * ParseGroup. From there the parse methods recurse: elements whose names contain the loop marker
 * become LoopElement nodes, the rest become SegmentSchema nodes with data elements. "ref" and
 * "type" attributes are resolved by XPath lookups against the same reader, so the reader field is
 * shared state for one conversion at a time. SetLoopMarker and SetRootName take effect only for
 * conversions started after they are called.
 */
using System;

namespace ODataProvider 
	{
	
	internal  sealed class SchemaConverter : AmqpObject
		{
		public SchemaConverter()
			{
			}
	
		/// <summary> Specify the loop name. This will identify Loop elements which will
		/// be parsed into their own loop schemas.
		/// 
		/// </summary>
		public void SetLoopMarker(string marker)
			{
			loopMarker = marker;
			}
        private string loopMarker = "Loop";
	
		/// <summary> Force root node to be the specified element. This is helpful if there are more
		/// than one transaction sets defined within the same schema. If this is not specified,
		/// a schema should contain one and only one transaction set.
		/// 
		/// </summary>
		public void SetRootName(string name)
			{
			rootName = name;
			}
        private string rootName = "";

		private XmlDocumentReader reader;
	
		/// <summary> Parse specified file.
		/// The file has to be an XMLSchema file that can be deconstructed into ediXML
		/// schema set.
		/// 
		/// </summary>
		public InterchangeSchema ConvertFromFile(string fileName)
			{
			InterchangeSchema schema = new InterchangeSchema();
			
			reader = new XmlDocumentReader(null, new System.Object());
			reader.mm( true);
			reader.JK(fileName);

			// When no root name was configured, FindRootElement also stores version and
			// document-type values on schema, so schema must be passed in before parsing starts.
			XmlNode root = FindRootElement(schema);
			schema.C(GetAttribute(root, "name"));

			ParseGroup((ElementSpec) schema, root);

			return schema;
			}

		/// <summary> Parse the specified XMLSchema document into an ediXML schema set.
		/// 
		/// </summary>
		public InterchangeSchema ConvertFromDocument(ByteSink document)
			{
			reader = new XmlDocumentReader(null, new System.Object());
			reader.mm( true);
			reader.JH(document);

			InterchangeSchema schema = new InterchangeSchema();
			XmlNode root = FindRootElement(schema);
			schema.C(GetAttribute(root, "name"));

			ParseGroup((ElementSpec) schema, root);

			return schema;
			}
	
		// Process groups recursively
		private void ParseGroup(ElementSpec parentCT, XmlNode node)
			{
			XmlNode current = node;
			if (current.y().Equals("element"))
				{
				// We are under: 'transactionSet'
				node = current.hk("complexType/sequence");
				}
			if (node == null)
				{
				throw new ProtocolException(1099, "Complex Types with xs:all or xs:choice are not supported at this time.");
				}

			XmlNode child;
			for (child = node.o(); child != null; child = child.C())
				{
				if (child.y().Equals("element"))
					{
					// Check if this element is a reference
					if (GetAttribute(child, "ref") != null)
						{
						ParseReference(parentCT, child);
						}
					else
						{
						ParseComplexElement(parentCT, child);
						}
					}
				}
			}
	
		/// <summary>
		/// The target's own min/max occurrence values are overwritten by the referencing element's
		/// values, because they are set after ParseComplexElement has read them.
		/// </summary>
		private void ParseReference(ElementSpec parentCT, XmlNode e)
			{
			string refName = GetAttribute(e, "ref");
	
			string xp = "/schema/element[@name='" + refName + "']";
			reader.mY(xp);
			XmlNode target = reader.dld;
	
			ElementSpec newCT = ParseComplexElement(parentCT, target);
	
			newCT.d(GetMinOccurs(e));
			newCT.f(GetMaxOccurs(e));
			// Add loop note if we have one
			string note = GetNotes(e);
			if (!StringHelper.ia(note))
				{
				newCT.m(note);
				}
			}
	
	
		// Parse complex type name
		private ElementSpec ParseComplexElement(ElementSpec parentCT, XmlNode n)
			{
			string name = GetAttribute(n, "name");
			// IsLoop is an ordinal, case-sensitive substring test, so with the default marker
			// "Loop" a name such as "N1Loop1" is parsed as a loop.
			if (IsLoop(name))
				{
				return ParseLoop(parentCT, n);
				}
			SegmentSchema newCT = ParseSegment(parentCT, n);
			newCT.i(StripSuffix(newCT.u()));
			return newCT;
			}
	
		private ElementSpec ParseLoop(ElementSpec parentCT, XmlNode n)
			{
			LoopElement newCT = new LoopElement();
			newCT.C(GetAttribute(n, "name"));
			newCT.d(GetMinOccurs(n));
			newCT.f(GetMaxOccurs(n));
			newCT.m(GetNotes(n));

			// Child groups are parsed before the loop is added to parentCT, so the loop reaches
			// its parent already filled in.
			ParseGroup((ElementSpec) newCT, n);
			parentCT.E(newCT);
			return newCT;
			}
	
		private SegmentSchema ParseSegment(ElementSpec parentCT, XmlNode n)
			{
			SegmentSchema newCT = new SegmentSchema();
			newCT.C(GetAttribute(n, "name"));
			newCT.d(GetMinOccurs(n));
			newCT.f(GetMaxOccurs(n));
			newCT.m(GetNotes(n));

			// A segment with no complexType/sequence gets no data elements, but it still gets its
			// rules and is added to the parent.
			XmlNode sequence = n.hk("complexType/sequence");
			for (XmlNode child = sequence == null ? null : sequence.o(); child != null; child = child.C())
				{
				if (child.y().Equals("element"))
					{
					newCT.E(ParseDataElement(child));
					}
				}

			ParseSegmentRules(newCT, n);
			parentCT.E(newCT);
			return newCT;
			}
	
		private void ParseSegmentRules(SegmentSchema oNewCT, XmlNode n)
			{
			// Rules come only from "Rule" children of annotation/appinfo/recordInfo; a segment
			// without recordInfo gets none.
			XmlNode recordInfo = FindRecordInfo(n);
			if (recordInfo == null)
				{
				// No rule
				return ;
				}
			XmlNode child;
			for (child = recordInfo.o(); child != null; child = child.C())
				{
				if (child.y().Equals("Rule"))
					{
					oNewCT.C(ParseRule(child));
					}
				}
			}
	
		private XmlNode FindRecordInfo(XmlNode parentNode)
			{
			PathQuery query = new PathQuery("annotation/appinfo/recordInfo", "/");
			return parentNode.hp(query);
			}
	
	// Parse RangeRule
		private DependencyRule ParseRule(XmlNode n)
			{
			DependencyRule newRR = new DependencyRule();
			string subjects = GetAttribute(n, "subjects");
			newRR.g(GetRuleType(subjects));
			// The qualifier attribute and then each Subject child's name, in document order, all
			// go to the same member v.
			newRR.v(GetAttribute(n, "qualifier"));
			XmlNode child;
			for (child = n.o(); child != null; child = child.C())
				{
				if (child.y().Equals("Subject"))
					{
					newRR.v(GetAttribute(child, "name"));
					}
				}
				return newRR;
			}
	
		/// <summary>
		/// X12 designators need an exact match, while EDIFACT notes match by prefix, e.g.
		/// "EFACT_DependencyNote_D3_x" gives 3; an unrecognised value gives 0.
		/// </summary>
		private int GetRuleType(string s)
			{
			if ("X12ConditionDesignatorX_Paired".Equals(s))
				{
				return 2;
				}
			if ("X12ConditionDesignatorX_Required".Equals(s))
				{
				return 3;
				}
			if ("X12ConditionDesignatorX_Exclusion".Equals(s))
				{
				return 1;
				}
			if ("X12ConditionDesignatorX_Conditional".Equals(s))
				{
				return 5;
				}
			if ("X12ConditionDesignatorX_ListConditional".Equals(s))
				{
				return 6;
				}
			// EDIFACT options
			if (s.StartsWith("EFACT_DependencyNote_D1", System.StringComparison.Ordinal))
				{
				return 1;
				}
			if (s.StartsWith("EFACT_DependencyNote_D2", System.StringComparison.Ordinal))
				{
				return 2;
				}
			if (s.StartsWith("EFACT_DependencyNote_D3", System.StringComparison.Ordinal))
				{
				return 3;
				}
			if (s.StartsWith("EFACT_DependencyNote_D4", System.StringComparison.Ordinal))
				{
				return 4;
				}
			if (s.StartsWith("EFACT_DependencyNote_D5", System.StringComparison.Ordinal))
				{
				return 5;
				}
			if (s.StartsWith("EFACT_DependencyNote_D6", System.StringComparison.Ordinal))
				{
				return 6;
				}
			if (s.StartsWith("EFACT_DependencyNote_D7", System.StringComparison.Ordinal))
				{
				return 7;
				}
			return 0;
			}
	
	
		// Parse data element type node
		private SegmentNodeBase ParseDataElement(XmlNode n)
			{
			if (GetAttribute(n, "ref") != null)
				{
				return ParseReferencedElement(n);
				}

			if (GetAttribute(n, "type") != null)
				{
				return ParseTypedElement(n);
				}

			return ParseInlineElement(n);
			}
	
		// Specify data type with 'type' attribute.
		// It could either refer to another structure or an elementary data type.
		private SegmentNodeBase ParseTypedElement(XmlNode n)
			{
			string type = GetAttribute(n, "type");
			SegmentNodeBase newCDT = null;
			
			// A named complexType is tried first; only when mK rejects that path is a simpleType
			// of the same name looked up. For a simple type, the data type is then taken from the
			// type name, replacing the one ParseSimpleType derived from the restriction base.
			string xp = "/schema/complexType[@name='" + type + "']";
			if (reader.mK(xp))
				{
				newCDT = ParseComposite(reader.dld);
				this.ParseCompositeRules((ComplexType) newCDT, n);
				}
			else
				{
				xp = "/schema/simpleType[@name='" + type + "']";
				reader.mY(xp);
				X12SegmentInfo simple = ParseSimpleType(reader.dld, null);
				simple.d(GetDataType(type));
				newCDT = simple;
				}
	
			// Override data element name if defined
			newCDT.SetName(GetAttribute(n, "name"));
			newCDT.SetRepeat(GetMinOccurs(n));
			newCDT.SetSequence(GetMaxOccurs(n));
			string note = GetNotes(n);
			if (!StringHelper.ia(note))
				{
				newCDT.SetLabel(note);
				}
			return newCDT;
			}

	
		// Specify the data type on the 'element' element
		private SegmentNodeBase ParseInlineElement(XmlNode n)
			{
			SegmentNodeBase newCDT = null;
			XmlNode complexNode = n.hk("complexType");
			if (complexNode != null)
				{
				// Element containing all sub elements
				newCDT = ParseComposite(complexNode);
				this.ParseCompositeRules((ComplexType) newCDT, n);
				}
			else
				{
				// Element containing annotation
				newCDT = ParseSimpleType(n.hk("simpleType"), n.hk("annotation"));
				}

			newCDT.SetName(GetAttribute(n, "name"));
			newCDT.SetRepeat(GetMinOccurs(n));
			newCDT.SetSequence(GetMaxOccurs(n));
			// Unlike the referenced and typed paths, the label is set even when the note is empty.
			newCDT.SetLabel(GetNotes(n));

			return newCDT;
			}
	
		// Referenced element
		private SegmentNodeBase ParseReferencedElement(XmlNode n)
			{
			string refName = GetAttribute(n, "ref");
	
			string xp = "/schema/element[@name='" + refName + "']";
			reader.mY(xp);
			XmlNode target = reader.dld;
			
			// Going through ParseDataElement again means a referenced element that itself carries
			// "ref" or "type" is resolved the same way.
			SegmentNodeBase newCDT = ParseDataElement(target);

			newCDT.SetRepeat(GetMinOccurs(n));
			newCDT.SetSequence(GetMaxOccurs(n));
			string note = GetNotes(n);
			if (!StringHelper.ia(note))
				{
				newCDT.SetLabel(note);
				}
			return newCDT;
			}
	
		// Parse complex type(composite) design
		private ComplexType ParseComposite(XmlNode n)
			{
			ComplexType newCT = new ComplexType();
	
			newCT.SetName(GetAttribute(n, "name"));
			// These come from the complexType node itself, where the attributes are usually absent
			// and so default to 1.
			newCT.SetRepeat(GetMinOccurs(n));
			newCT.SetSequence(GetMaxOccurs(n));

			XmlNode sequence = n.hk("sequence");
			if (sequence != null)
				{
				XmlNode child;
				for (child = sequence.o(); child != null; child = child.C())
					{
					if (child.y().Equals("element"))
						{
						newCT.Q(ParseDataElement(child));
						}
					}
				}
	
			return newCT;
			}
	
		private void ParseCompositeRules(ComplexType oNewCT, XmlNode n)
			{
			XmlNode recordInfo = FindRecordInfo(n);
			if (recordInfo == null)
				{
				return ;
				}
			XmlNode child;
			for (child = recordInfo.o(); child != null; child = child.C())
				{
				if (child.y().Equals("Rule"))
					{
					oNewCT.o(ParseRule(child));
					}
				}
			}
	
		private X12SegmentInfo ParseSimpleType(XmlNode n, XmlNode o)
			{
			X12SegmentInfo simple = new X12SegmentInfo();
			XmlNode restriction = n.hk("restriction");
			
			ParseRestrictionFacets(simple, restriction);
	
			string type = GetAttribute(restriction, "base");

			// When the restriction base gives no known type (0) and an annotation was passed, the
			// DataType attribute of appinfo/STD_Info is tried instead.
			int dataType = GetDataType(type);
			
			if (o != null && dataType == 0)
				{
				// Handle annotation:appInfo:stdInfo
				XmlNode stdInfo = o.hk("appinfo/STD_Info");
				if (stdInfo != null)
					{
					type = GetAttribute(stdInfo, "DataType");
					dataType = GetDataType(type);
					}
				}
			
			simple.d(dataType);
			((SegmentNodeBase) simple).SetRepeat(GetMinOccurs(n));
			simple.SetSequence(GetMaxOccurs(n));

			return simple;
			}
	
		/// <summary>
		/// recordInfo notes take precedence over fieldInfo notes. null is returned only when an
		/// info node exists without a "notes" attribute.
		/// </summary>
		private string GetNotes(XmlNode n)
			{
			if (n != null)
				{
				XmlNode recordInfo = n.hk("annotation/appinfo/recordInfo");
				if (recordInfo != null)
					{
					return GetAttribute(recordInfo, "notes");
					}

				XmlNode fieldInfo = n.hk("annotation/appinfo/fieldInfo");
				if (fieldInfo != null)
					{
					return GetAttribute(fieldInfo, "notes");
					}
				}
			// We need to return "" so that we can distinguish unknown(null) from ""
			return "";
			}

		private void ParseRestrictionFacets(X12SegmentInfo simple, XmlNode restriction)
			{
			XmlNode facet = restriction.o();
			for (; facet != null; facet = facet.C())
				{
				string facetName = facet.y();
				if (facetName.Equals("enumeration"))
					{
					simple.f(GetAttribute(facet, "value"));
					}
				else if (facetName.Equals("minLength"))
					{
					// Non-numeric minLength or maxLength values make Int32.Parse throw
					// FormatException.
					simple.Q(System.Int32.Parse(GetAttribute(facet, "value")));
					}
				else if (facetName.Equals("maxLength"))
					{
					simple.A(System.Int32.Parse(GetAttribute(facet, "value")));
					}
				}
			}
	
		private bool IsLoop(string s)
			{
			if (s.IndexOf(loopMarker, System.StringComparison.Ordinal) >= 0)
				return true;
			return false;
			}
	
		private string StripSuffix(string s)
			{
			// i is the first '_' position, and for "BEG_X" the value 3 is passed to
			// StringHelper.Mc; a name with no '_', or one starting with '_', is returned
			// unchanged.
			int i = s.IndexOf('_');
			// Find _ from the name and truncate the rest
			if (i > 0)
				return StringHelper.Mc(s, 0, i);
			return s;
			}


		/// <summary>
		/// A missing or empty minOccurs gives 1; any other text must parse as an integer.
		/// </summary>
		private int GetMinOccurs(XmlNode a)
			{
			string t = GetAttribute(a, "minOccurs");
			if (t == null || t.Length == 0)
				{
				return 1;
				}
			else
				{
				return System.Int32.Parse(t);
				}
			}
		/// <summary>
		/// A missing or empty maxOccurs gives 1, "unbounded" gives -1, and anything else must parse
		/// as an integer.
		/// </summary>
		private int GetMaxOccurs(XmlNode n)
			{
			string s = GetAttribute(n, "maxOccurs");
			if (s == null || s.Length == 0)
				{
				return 1;
				}
			if (s.Equals("unbounded"))
				{
				return -1;
				}
			return System.Int32.Parse(s);
			}
		private XmlNode FindRootElement(InterchangeSchema schema)
			{
			// A configured root name is looked up directly and skips the EDI annotation entirely;
			// only that lookup, and the annotation lookup, are rethrown as 207.
			string xp = "";
			if (!StringHelper.SQ(rootName, ""))
				{
				// Match root element
				try
					{
					xp = "/schema/element[@name='" + rootName + "']";
					reader.mY(xp);
					}
				catch (System.Exception)
					{
					throw new ProtocolException(207, "Invalid XPath: " + xp + ". Failed to find transaction set root element, try config 'XsdRootElement'");
					}
				return reader.dld;
				}

			xp = "/xs:schema/xs:annotation/xs:appinfo/schemaInfo[@standard='EDI']";
			try
				{
				reader.mY(xp);
				}
			catch (System.Exception)
				{
				throw new ProtocolException(207, "Invalid XPath: " + xp + ". Failed to find transaction set root element, try config 'XsdRootElement'");
				}

			schema.f(reader.JE("standards_version"));
			schema.Q(reader.JE("document_type"));
			string rootRef = reader.JE("root_reference");
			// When schema.l() is empty, a document type is derived from root_reference: the start
			// index is just past the version text plus one character, and the result is cut at its
			// first '_' when that is not at position 0.
			if (schema.l() == null || schema.l().Length == 0)
				{
				string version = schema.o();
				int pos = rootRef.IndexOf(version, System.StringComparison.Ordinal);
				string docType = StringHelper.Sy(rootRef, pos + version.Length + 1);
				pos = docType.IndexOf('_');
				if (pos > 0)
					{
					docType = StringHelper.Mc(docType, 0, pos);
					}
				schema.Q(docType);
				}

			xp = "/schema/element[@name='" + rootRef + "']";
			reader.mY(xp);
			return reader.dld;
			}
	
		/// <summary>
		/// Linear scan over the node's attributes returning the first exact, case-sensitive name
		/// match, or null when the attribute is absent.
		/// </summary>
		private string GetAttribute(XmlNode n, string s)
			{
			ObjectList2 attributes = n.dki;
			for (int i = 0; i < attributes.Count; i++)
				{
				XmlAttributeInfo attribute = (XmlAttributeInfo) attributes[i];
				if (attribute.A().Equals(s))
					{
					return attribute.u();
					}
				}
			return null;
			}
	
		/// <summary>
		/// Substring tests run in a fixed order, so "ID" and "AN" are checked before the single
		/// letter "A" that they contain. For example, "X12_N0" fails the ID, AN, A, DT and TM tests
		/// and gives 4, while 0 signals an unrecognised type to ParseSimpleType.
		/// </summary>
		private int GetDataType(string type)
			{
			if (type.IndexOf("ID", System.StringComparison.Ordinal) >= 0)
				{
				return 1;
				}
			if (type.IndexOf("AN", System.StringComparison.Ordinal) >= 0)
				{
				return 3;
				}
			if (type.IndexOf("A", System.StringComparison.Ordinal) >= 0)
				{
				return 2;
				}
			if (type.IndexOf("DT", System.StringComparison.Ordinal) >= 0)
				{
				return 5;
				}
			if (type.IndexOf("TM", System.StringComparison.Ordinal) >= 0)
				{
				return 6;
				}
			if (type.IndexOf("N", System.StringComparison.Ordinal) >= 0)
				{
				return 4;
				}
			if (type.IndexOf("R", System.StringComparison.Ordinal) >= 0)
				{
				return 7;
				}
			// Couldn't determine the type
			return 0;
			}
		}

	}
