using System.Collections.Generic;

namespace DataAccess
{
	/// <summary>
	/// The element rules of a segment's schema, in order from 0: DxsStandard and EdifactStandard define their envelope
	/// segments with Clear and AddElement(id, data type, min length, max length, optional, description); EdiTranslator's
	/// AppendSegment reads E() rules through f(index), EdiSegment.GetElementRule one by position (null past the last);
	/// composite rules are added in src/EdiSegmentDefinition.Composites.cs, as ComplexElementGroup is.
	/// </summary>
	internal partial class EdiSegmentDefinition
	{
		private readonly List<ElementRuleBase> elements = new List<ElementRuleBase>();
		private readonly List<ContainerRule> rules = new List<ContainerRule>();

		// DxsStandard.InitSchemas clears both definitions before DefineSegment fills them again.
		public void Clear() { elements.Clear(); }

		// DxsStandard/EdifactStandard's AddElement: a simple element (SimpleDataElement) with its id, type, lengths, usage (0 optional, 1 required, as IsOptional reads it) and description (its label).
		public void AddElement(string id, int dataType, int minLength, int maxLength, bool optional, string description)
		{
			SimpleDataElement element = new SimpleDataElement();
			element.SetValue(id);
			element.SetDataType(dataType);
			element.SetMinLength(minLength);
			element.SetMaxLength(maxLength);
			element.SetUsage(optional ? 0 : 1);
			element.SetLabel(description);
			elements.Add(element);
		}

		// SchemaImporter.ImportSegment: an element rule read from the XSD (ParseElement).
		public void AddElement(ElementRuleBase rule) { elements.Add(rule); }

		// SchemaImporter.ImportSegmentRules: a cross-field rule of the segment (recordInfo's Rule: paired, required, exclusion...).
		public void AddRule(ContainerRule rule) { rules.Add(rule); }

		// SchemaImporter.ImportSegment: the segment's id, its tag (GetSegmentId of its name).
		public void SetSegmentId(string id) { SetTag(id); }

		// X12Reader and EdiXmlWriter write a segment's description: its schema text, the notes SchemaImporter sets (SetText(ReadNotes)).
		public string GetDescription() { return GetText(); }
		public string getDescription() { return GetText(); }

		// EdiTranslator.AppendSegment: the number of element rules and a rule by index.
		public int E() { return elements.Count; }
		public ElementRuleBase f(int index) { return index >= 0 && index < elements.Count ? elements[index] : null; }

		// EdifactStandard.AddElement: the last rule added (GetElement(GetElementCount() - 1)) gets its validation description.
		public int GetElementCount() { return elements.Count; }
		public ElementRuleBase GetElement(int index) { return elements[index]; }
	}
}
