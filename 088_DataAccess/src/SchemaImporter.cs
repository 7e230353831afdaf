/*
 * Builds an EDI schema tree from an XML Schema file or stream. Each import parses the document
 * into a DOM with a fresh parser and finds the root element. It then walks each
 * complexType/sequence: an element whose name contains the loop marker becomes a LoopNode with its
 * own children, and any other element becomes a segment whose child elements turn into simple or
 * composite element rules. ref and type attributes are resolved by name through the shared parser.
 * Condition rules come from annotation/appinfo/recordInfo.
 */
using DataAccess;
using System;


namespace DataAccess
{
	internal sealed class SchemaImporter : BaseCommand
	{
		/// <summary>
		/// Any element name containing this text, compared case-sensitively, is imported as a loop;
		/// set it before importing.
		/// </summary>
		private string loopMarker = "Loop";

		/// <summary>
		/// When non-empty, names the root element directly and skips the EDI schemaInfo lookup.
		/// </summary>
		private string rootElementName = "";

		/// <summary>
		/// Replaced by each import and then used for every ref and type lookup; its domCursor holds
		/// the node a path selected.
		/// </summary>
		private XmlTextParser parser;

		public void SetLoopMarker(string marker)
		{
			loopMarker = marker;
		}

		public void SetRootElementName(string name)
		{
			rootElementName = name;
		}

		public EdiSourceSegment ImportByName(string fileName)
		{
			EdiSourceSegment schema = new EdiSourceSegment();
			parser = new XmlTextParser(null, new object());
			parser.SetBuildDom(true);
			parser.ParseFile(fileName);
			EdiDocumentNode root = FindRootElement(schema);
			schema.SetName(this.GetAttribute(root, "name"));
			ImportChildren(schema, root);
			return schema;
		}

		public EdiSourceSegment ImportFromSource(DataStream source)
		{
			parser = new XmlTextParser(null, new object());
			parser.SetBuildDom(true);
			parser.ParseStream(source);
			EdiSourceSegment schema = new EdiSourceSegment();
			EdiDocumentNode root = FindRootElement(schema);
			schema.SetName(this.GetAttribute(root, "name"));
			ImportChildren(schema, root);
			return schema;
		}

		/// <summary>
		/// An element node is replaced by its complexType/sequence, and any other node is walked
		/// directly. Only element children are imported: refs through ImportReference, the rest in
		/// place.
		/// </summary>
		private void ImportChildren(SchemaNode parent, EdiDocumentNode node)
		{
			EdiDocumentNode element = node;
			if (element.GetLocalName().Equals("element"))
			{
				node = element.SelectChild("complexType/sequence");
			}
			if (node == null)
			{
				throw new EdiException(1099, "Complex Types with xs:all or xs:choice are not supported at this time.");
			}
			for (EdiDocumentNode child = node.GetFirstChild(); child != null; child = child.GetNextSibling())
			{
				if (child.GetLocalName().Equals("element"))
				{
					if (this.GetAttribute(child, "ref") != null)
					{
						ImportReference(parent, child);
					}
					else
					{
						ImportElement(parent, child);
					}
				}
			}
		}

		/// <summary>
		/// Imports the referenced top-level element, then applies the referencing node's minOccurs
		/// and maxOccurs, and its notes only when they are non-empty.
		/// </summary>
		private void ImportReference(SchemaNode parent, EdiDocumentNode node)
		{
			string reference = this.GetAttribute(node, "ref");
			string path = "/schema/element[@name='" + reference + "']";
			parser.ValidatePath(path);
			EdiDocumentNode target = parser.domCursor;
			SchemaNode imported = ImportElement(parent, target);
			imported.SetMinOccurs(ReadMinOccurs(node));
			imported.SetMaxOccurs(ReadMaxOccurs(node));
			string notes = ReadNotes(node);
			if (!StringUtil2.IsNullOrEmpty(notes))
			{
				imported.SetText(notes);
			}
		}

		private SchemaNode ImportElement(SchemaNode parent, EdiDocumentNode node)
		{
			string name = this.GetAttribute(node, "name");
			if (IsLoopName(name))
			{
				return ImportLoop(parent, node);
			}
			EdiSegmentDefinition segment = ImportSegment(parent, node);
			segment.SetSegmentId(GetSegmentId(segment.GetName()));
			return segment;
		}

		private SchemaNode ImportLoop(SchemaNode parent, EdiDocumentNode node)
		{
			LoopNode loop = new LoopNode();
			loop.SetName(this.GetAttribute(node, "name"));
			loop.SetMinOccurs(ReadMinOccurs(node));
			loop.SetMaxOccurs(ReadMaxOccurs(node));
			loop.SetText(ReadNotes(node));
			ImportChildren(loop, node);
			parent.AddChild(loop);
			return loop;
		}

		private EdiSegmentDefinition ImportSegment(SchemaNode parent, EdiDocumentNode node)
		{
			EdiSegmentDefinition segment = new EdiSegmentDefinition();
			segment.SetName(this.GetAttribute(node, "name"));
			segment.SetMinOccurs(ReadMinOccurs(node));
			segment.SetMaxOccurs(ReadMaxOccurs(node));
			segment.SetText(ReadNotes(node));
			// A segment without complexType/sequence has no element children.
			EdiDocumentNode sequence = node.SelectChild("complexType/sequence");
			for (EdiDocumentNode child = sequence == null ? null : sequence.GetFirstChild(); child != null; child = child.GetNextSibling())
			{
				if (child.GetLocalName().Equals("element"))
				{
					segment.AddElement(ParseElement(child));
				}
			}
			// Rules are added after all elements of the segment have been read.
			ImportSegmentRules(segment, node);
			parent.AddChild(segment);
			return segment;
		}

		private void ImportSegmentRules(EdiSegmentDefinition segment, EdiDocumentNode node)
		{
			EdiDocumentNode recordInfo = FindRecordInfo(node);
			if (recordInfo == null)
			{
				return;
			}
			for (EdiDocumentNode child = recordInfo.GetFirstChild(); child != null; child = child.GetNextSibling())
			{
				if (child.GetLocalName().Equals("Rule"))
				{
					segment.AddRule(ParseRule(child));
				}
			}
		}

		private EdiDocumentNode FindRecordInfo(EdiDocumentNode node)
		{
			TokenReader path = new TokenReader("annotation/appinfo/recordInfo", "/");
			return node.FindByPath(path);
		}

		/// <summary>
		/// The kind comes from the subjects attribute. The qualifier attribute is the first tag,
		/// followed by each Subject child's name in document order.
		/// </summary>
		private ContainerRule ParseRule(EdiDocumentNode node)
		{
			ContainerRule rule = new ContainerRule();
			string designator = this.GetAttribute(node, "subjects");
			rule.SetKind(GetRuleKind(designator));
			rule.AddTag(this.GetAttribute(node, "qualifier"));
			for (EdiDocumentNode child = node.GetFirstChild(); child != null; child = child.GetNextSibling())
			{
				if (child.GetLocalName().Equals("Subject"))
				{
					rule.AddTag(this.GetAttribute(child, "name"));
				}
			}
			return rule;
		}

		/// <summary>
		/// Matches X12 designators by exact name and EDIFACT dependency notes by prefix, so
		/// "EFACT_DependencyNote_D3_x" gives 3. Both families can yield the same number, as Paired
		/// and D2 both give 2. An unknown designator gives 0.
		/// </summary>
		private int GetRuleKind(string designator)
		{
			if ("X12ConditionDesignatorX_Paired".Equals(designator))
			{
				return 2;
			}
			if ("X12ConditionDesignatorX_Required".Equals(designator))
			{
				return 3;
			}
			if ("X12ConditionDesignatorX_Exclusion".Equals(designator))
			{
				return 1;
			}
			if ("X12ConditionDesignatorX_Conditional".Equals(designator))
			{
				return 5;
			}
			if ("X12ConditionDesignatorX_ListConditional".Equals(designator))
			{
				return 6;
			}
			if (designator.StartsWith("EFACT_DependencyNote_D1", StringComparison.Ordinal))
			{
				return 1;
			}
			if (designator.StartsWith("EFACT_DependencyNote_D2", StringComparison.Ordinal))
			{
				return 2;
			}
			if (designator.StartsWith("EFACT_DependencyNote_D3", StringComparison.Ordinal))
			{
				return 3;
			}
			if (designator.StartsWith("EFACT_DependencyNote_D4", StringComparison.Ordinal))
			{
				return 4;
			}
			if (designator.StartsWith("EFACT_DependencyNote_D5", StringComparison.Ordinal))
			{
				return 5;
			}
			if (designator.StartsWith("EFACT_DependencyNote_D6", StringComparison.Ordinal))
			{
				return 6;
			}
			if (designator.StartsWith("EFACT_DependencyNote_D7", StringComparison.Ordinal))
			{
				return 7;
			}
			return 0;
		}

		/// <summary>
		/// A ref wins over a type attribute; an element with neither is parsed from its inline
		/// complexType or simpleType.
		/// </summary>
		private ElementRuleBase ParseElement(EdiDocumentNode node)
		{
			if (this.GetAttribute(node, "ref") != null)
			{
				return ParseElementReference(node);
			}
			if (this.GetAttribute(node, "type") != null)
			{
				return ParseTypedElement(node);
			}
			return ParseInlineElement(node);
		}

		/// <summary>
		/// A complexType of that name is probed first with SelectPath; only if none matches is a
		/// simpleType of that name looked up.
		/// </summary>
		private ElementRuleBase ParseTypedElement(EdiDocumentNode node)
		{
			string typeName = this.GetAttribute(node, "type");
			ElementRuleBase element = null;
			string path = "/schema/complexType[@name='" + typeName + "']";
			if (parser.SelectPath(path))
			{
				element = ParseComplexType(parser.domCursor);
				ImportElementRules((ComplexElementGroup)element, node);
			}
			else
			{
				path = "/schema/simpleType[@name='" + typeName + "']";
				parser.ValidatePath(path);
				SimpleDataElement simple = ParseSimpleType(parser.domCursor, null);
				// Taken from the type name, overriding the data type ParseSimpleType derived from
				// the restriction base.
				simple.SetDataType(ParseDataType(typeName));
				element = simple;
			}
			// Every element parser maps the same way: name to SetValue, minOccurs to SetUsage,
			// maxOccurs to SetOccurrence.
			element.SetValue(this.GetAttribute(node, "name"));
			element.SetUsage(ReadMinOccurs(node));
			element.SetOccurrence(ReadMaxOccurs(node));
			string notes = ReadNotes(node);
			if (!StringUtil2.IsNullOrEmpty(notes))
			{
				element.SetPattern(notes);
			}
			return element;
		}

		private ElementRuleBase ParseInlineElement(EdiDocumentNode node)
		{
			ElementRuleBase element = null;
			EdiDocumentNode complexType = node.SelectChild("complexType");
			if (complexType != null)
			{
				element = ParseComplexType(complexType);
				ImportElementRules((ComplexElementGroup)element, node);
			}
			else
			{
				// The element's annotation is passed so STD_Info can supply the data type when the
				// restriction base gives 0.
				element = ParseSimpleType(node.SelectChild("simpleType"), node.SelectChild("annotation"));
			}
			element.SetValue(this.GetAttribute(node, "name"));
			element.SetUsage(ReadMinOccurs(node));
			element.SetOccurrence(ReadMaxOccurs(node));
			// Unlike the typed and referenced cases, notes are set even when empty.
			element.SetPattern(ReadNotes(node));
			return element;
		}

		/// <summary>
		/// The target goes through ParseElement, so it may itself be a ref, typed or inline; the
		/// referencing node's occurrence and non-empty notes then override.
		/// </summary>
		private ElementRuleBase ParseElementReference(EdiDocumentNode node)
		{
			string reference = this.GetAttribute(node, "ref");
			string path = "/schema/element[@name='" + reference + "']";
			parser.ValidatePath(path);
			EdiDocumentNode target = parser.domCursor;
			ElementRuleBase element = ParseElement(target);
			element.SetUsage(ReadMinOccurs(node));
			element.SetOccurrence(ReadMaxOccurs(node));
			string notes = ReadNotes(node);
			if (!StringUtil2.IsNullOrEmpty(notes))
			{
				element.SetPattern(notes);
			}
			return element;
		}

		/// <summary>
		/// Occurrence is read from the complexType node itself, so it stays 1 and 1 unless that
		/// node carries the attributes. Sequence children are parsed recursively, which allows
		/// nested composites.
		/// </summary>
		private ComplexElementGroup ParseComplexType(EdiDocumentNode node)
		{
			ComplexElementGroup group = new ComplexElementGroup();
			group.SetValue(this.GetAttribute(node, "name"));
			group.SetUsage(ReadMinOccurs(node));
			group.SetOccurrence(ReadMaxOccurs(node));
			EdiDocumentNode sequence = node.SelectChild("sequence");
			if (sequence != null)
			{
				for (EdiDocumentNode child = sequence.GetFirstChild(); child != null; child = child.GetNextSibling())
				{
					if (child.GetLocalName().Equals("element"))
					{
						group.AddChild(ParseElement(child));
					}
				}
			}
			return group;
		}

		private void ImportElementRules(ComplexElementGroup group, EdiDocumentNode node)
		{
			EdiDocumentNode recordInfo = FindRecordInfo(node);
			if (recordInfo == null)
			{
				return;
			}
			for (EdiDocumentNode child = recordInfo.GetFirstChild(); child != null; child = child.GetNextSibling())
			{
				if (child.GetLocalName().Equals("Rule"))
				{
					group.AddHandler(ParseRule(child));
				}
			}
		}

		/// <summary>
		/// Facets and the data type come from the restriction child. If its base maps to 0 and an
		/// annotation is given, the DataType attribute of appinfo/STD_Info is tried instead.
		/// </summary>
		private SimpleDataElement ParseSimpleType(EdiDocumentNode node, EdiDocumentNode annotation)
		{
			SimpleDataElement element = new SimpleDataElement();
			EdiDocumentNode restriction = node.SelectChild("restriction");
			ApplyRestrictions(element, restriction);
			string baseType = this.GetAttribute(restriction, "base");
			int dataType = ParseDataType(baseType);
			if (annotation != null && dataType == 0)
			{
				EdiDocumentNode info = annotation.SelectChild("appinfo/STD_Info");
				if (info != null)
				{
					baseType = this.GetAttribute(info, "DataType");
					dataType = ParseDataType(baseType);
				}
			}
			element.SetDataType(dataType);
			element.SetUsage(ReadMinOccurs(node));
			element.SetOccurrence(ReadMaxOccurs(node));
			return element;
		}

		/// <summary>
		/// recordInfo notes win over fieldInfo notes; with neither block, or a null node, the
		/// result is "". A block without a notes attribute yields null, so callers test
		/// IsNullOrEmpty.
		/// </summary>
		private string ReadNotes(EdiDocumentNode node)
		{
			if (node != null)
			{
				EdiDocumentNode recordInfo = node.SelectChild("annotation/appinfo/recordInfo");
				if (recordInfo != null)
				{
					return this.GetAttribute(recordInfo, "notes");
				}
				EdiDocumentNode fieldInfo = node.SelectChild("annotation/appinfo/fieldInfo");
				if (fieldInfo != null)
				{
					return this.GetAttribute(fieldInfo, "notes");
				}
			}
			return "";
		}

		/// <summary>
		/// Only enumeration, minLength and maxLength are read, and other facets are ignored; a
		/// non-numeric length makes int.Parse throw.
		/// </summary>
		private void ApplyRestrictions(SimpleDataElement element, EdiDocumentNode restriction)
		{
			for (EdiDocumentNode child = restriction.GetFirstChild(); child != null; child = child.GetNextSibling())
			{
				string facet = child.GetLocalName();
				if (facet.Equals("enumeration"))
				{
					element.AddEnumValue(this.GetAttribute(child, "value"));
				}
				else if (facet.Equals("minLength"))
				{
					element.SetMinLength(int.Parse(this.GetAttribute(child, "value")));
				}
				else if (facet.Equals("maxLength"))
				{
					element.SetMaxLength(int.Parse(this.GetAttribute(child, "value")));
				}
			}
		}

		private bool IsLoopName(string name)
		{
			if (name.IndexOf(loopMarker, StringComparison.Ordinal) >= 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Cuts at the first '_' only when it is past position 0, so "BEG_Beginning" gives "BEG",
		/// while "_X" and "BEG" stay whole.
		/// </summary>
		private string GetSegmentId(string name)
		{
			int index = name.IndexOf('_');
			if (index > 0)
			{
				return StringUtil2.Substring(name, 0, index);
			}
			return name;
		}

		private int ReadMinOccurs(EdiDocumentNode node)
		{
			string value = this.GetAttribute(node, "minOccurs");
			if (value == null || value.Length == 0)
			{
				return 1;
			}
			return int.Parse(value);
		}

		/// <summary>
		/// Absent or empty gives 1, and "unbounded" gives -1; any other text must parse as an
		/// integer.
		/// </summary>
		private int ReadMaxOccurs(EdiDocumentNode node)
		{
			string value = this.GetAttribute(node, "maxOccurs");
			if (value == null || value.Length == 0)
			{
				return 1;
			}
			if (value.Equals("unbounded"))
			{
				return -1;
			}
			return int.Parse(value);
		}

		/// <summary>
		/// A configured root name is looked up directly; otherwise the EDI schemaInfo annotation
		/// supplies the standards version, the document type and root_reference, the root element's
		/// name. A failed lookup of the configured root or of schemaInfo becomes error 207.
		/// </summary>
		private EdiDocumentNode FindRootElement(EdiSourceSegment schema)
		{
			string path = "";
			if (!StringUtil2.AreEqual(rootElementName, ""))
			{
				try
				{
					path = "/schema/element[@name='" + rootElementName + "']";
					parser.ValidatePath(path);
				}
				catch (Exception)
				{
					throw new EdiException(207, "Invalid XPath: " + path + ". Failed to find transaction set root element, try config 'XsdRootElement'");
				}
				return parser.domCursor;
			}
			path = "/xs:schema/xs:annotation/xs:appinfo/schemaInfo[@standard='EDI']";
			try
			{
				parser.ValidatePath(path);
			}
			catch (Exception)
			{
				throw new EdiException(207, "Invalid XPath: " + path + ". Failed to find transaction set root element, try config 'XsdRootElement'");
			}
			schema.SetStandardsVersion(parser.GetAttributeValue("standards_version"));
			schema.SetDocumentType(parser.GetAttributeValue("document_type"));
			string rootReference = parser.GetAttributeValue("root_reference");
			// Without a standards version, the document type is cut from root_reference: the text
			// after the standard name and one separator, up to the next '_'. With a standard name
			// "X12" and root_reference "X12_850_PO", the rest is "850_PO", giving "850".
			if (schema.GetStandardsVersion() == null || schema.GetStandardsVersion().Length == 0)
			{
				string standard = schema.GetStandardName();
				int index = rootReference.IndexOf(standard, StringComparison.Ordinal);
				string documentType = StringUtil2.SubstringFrom(rootReference, index + standard.Length + 1);
				index = documentType.IndexOf('_');
				if (index > 0)
				{
					documentType = StringUtil2.Substring(documentType, 0, index);
				}
				schema.SetDocumentType(documentType);
			}
			path = "/schema/element[@name='" + rootReference + "']";
			parser.ValidatePath(path);
			return parser.domCursor;
		}

		/// <summary>
		/// Exact, case-sensitive match on the attribute name; the first match wins and an absent
		/// attribute gives null.
		/// </summary>
		private string GetAttribute(EdiDocumentNode node, string name)
		{
			System.Collections.ArrayList attributes = node.Attributes;
			for (int index = 0; index < attributes.Count; index++)
			{
				HtmlAttribute attribute = (HtmlAttribute)attributes[index];
				if (attribute.GetName().Equals(name))
				{
					return attribute.GetValue();
				}
			}
			return null;
		}

		/// <summary>
		/// Case-sensitive substring tests where the first match wins, so the order matters. "AN" is
		/// tested before "A" and gives 3, and any name holding 'A' gives 2 before DT, TM, N or R
		/// are tried. For example, "X12_AN" gives 3, "N0" gives 4, "DATE" gives 2, and no match
		/// gives 0.
		/// </summary>
		private int ParseDataType(string typeName)
		{
			if (typeName.IndexOf("ID", StringComparison.Ordinal) >= 0)
			{
				return 1;
			}
			if (typeName.IndexOf("AN", StringComparison.Ordinal) >= 0)
			{
				return 3;
			}
			if (typeName.IndexOf("A", StringComparison.Ordinal) >= 0)
			{
				return 2;
			}
			if (typeName.IndexOf("DT", StringComparison.Ordinal) >= 0)
			{
				return 5;
			}
			if (typeName.IndexOf("TM", StringComparison.Ordinal) >= 0)
			{
				return 6;
			}
			if (typeName.IndexOf("N", StringComparison.Ordinal) >= 0)
			{
				return 4;
			}
			if (typeName.IndexOf("R", StringComparison.Ordinal) >= 0)
			{
				return 7;
			}
			return 0;
		}
	}
}
