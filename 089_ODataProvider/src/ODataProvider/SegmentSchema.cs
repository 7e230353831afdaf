using System.Collections.Generic;

namespace ODataProvider
{
	/// <summary>
	/// A node of a transaction's schema (088's SchemaNode): its name, its occurrence range, its notes and its children
	/// (segments and loops), as SchemaConverter builds the tree from an XSD.
	/// </summary>
	internal abstract class ElementSpec : AmqpObject
	{
		private string name = "";
		private int minOccurs = 1;
		private int maxOccurs = 1;
		private string notes = "";
		private readonly List<ElementSpec> children = new List<ElementSpec>();

		// 088's SchemaNode.SetName / GetName.
		public void C(string value)
		{
			name = value ?? "";
		}

		public string u()
		{
			return name;
		}

		// 088's SchemaNode.SetMinOccurs / SetMaxOccurs (-1 unbounded) / SetText (the notes).
		public void d(int value)
		{
			minOccurs = value;
		}

		public void f(int value)
		{
			maxOccurs = value;
		}

		public void m(string value)
		{
			notes = value ?? "";
		}

		// 088's SchemaNode.AddChild / GetChild.
		public void E(ElementSpec child)
		{
			children.Add(child);
		}

		public ElementSpec ChildAt(int index)
		{
			return index >= 0 && index < children.Count ? children[index] : null;
		}
	}

	/// <summary>
	/// A loop of a transaction's schema (088's LoopNode).
	/// </summary>
	internal sealed class LoopElement : ElementSpec
	{
	}

	/// <summary>
	/// A transaction's schema (088's EdiSourceSegment): the root of the tree, with the standard's version and the document
	/// type; its first child is the transaction header's definition.
	/// </summary>
	internal sealed class InterchangeSchema : ElementSpec
	{
		private string version = "";
		private string documentType = "";

		// 088's EdiSourceSegment.SetStandard / GetStandard.
		public void f(string value)
		{
			version = value ?? "";
		}

		public string o()
		{
			return version;
		}

		// 088's EdiSourceSegment.SetDocumentType / GetDocumentType.
		public void Q(string value)
		{
			documentType = value ?? "";
		}

		public string l()
		{
			return documentType;
		}

		// 088's EdiSourceSegment.GetDefinition: the segment definition at a place of the root, null for a loop.
		public SegmentSchema Z(int index)
		{
			return ChildAt(index) as SegmentSchema;
		}
	}

	/// <summary>
	/// A segment's definition (088's EdiSegmentDefinition): its tag (segment id), its elements, each an X12SegmentInfo
	/// (simple) or a ComplexType (composite), and its dependency rules.
	/// </summary>
	internal sealed class SegmentSchema : ElementSpec
	{
		private string tag = "";
		private readonly List<SegmentNodeBase> elements = new List<SegmentNodeBase>();
		private readonly List<DependencyRule> rules = new List<DependencyRule>();

		// 088's EdiSegmentDefinition.SetSegmentId (SetTag) / GetTag.
		public void i(string value)
		{
			tag = value ?? "";
		}

		public string GetTag()
		{
			return tag;
		}

		// 088's EdiSegmentDefinition.Clear: the elements.
		public void A()
		{
			elements.Clear();
		}

		// 088's EdiSegmentDefinition.AddElement (a rule SchemaConverter built) and AddRule.
		public void E(SegmentNodeBase element)
		{
			elements.Add(element);
		}

		public void C(DependencyRule rule)
		{
			rules.Add(rule);
		}

		// 088's EdiSegmentDefinition.AddElement(id, type, lengths, optional, description): a simple element, required
		// (minimum occurrence 1) unless optional, labelled by its description.
		public void A(string id, int type, int minLength, int maxLength, bool optional, string description)
		{
			X12SegmentInfo element = new X12SegmentInfo();
			element.SetName(id);
			element.d(type);
			element.Q(minLength);
			element.A(maxLength);
			element.SetRepeat(optional ? 0 : 1);
			element.SetLabel(description ?? "");
			elements.Add(element);
		}

		// 088's EdiSegmentDefinition.AddComposite: a composite element, its components added to it (K) after.
		public void A(string id, bool optional, string description)
		{
			ComplexType element = new ComplexType();
			element.SetName(id);
			element.SetRepeat(optional ? 0 : 1);
			element.SetLabel(description ?? "");
			elements.Add(element);
		}

		// 088's EdiSegmentDefinition.GetElementCount / GetElement / f (the rule at a place, null past the last).
		public int W()
		{
			return elements.Count;
		}

		public SegmentNodeBase t(int index)
		{
			return elements[index];
		}

		public ComplexType K(int index)
		{
			return (ComplexType)elements[index];
		}

		public SegmentNodeBase ElementAt(int index)
		{
			return index >= 0 && index < elements.Count ? elements[index] : null;
		}
	}

	/// <summary>
	/// A composite element's rule (088's ComplexElementGroup, category 2): its components and its dependency rules.
	/// </summary>
	internal sealed class ComplexType : SegmentNodeBase
	{
		private readonly List<SegmentNodeBase> components = new List<SegmentNodeBase>();
		private readonly List<DependencyRule> rules = new List<DependencyRule>();

		public override int GetCategory()
		{
			return 2;
		}

		// 088's ComplexElementGroup.GetMaxLength: the sum of its components'.
		public override int GetMaxLength()
		{
			int total = 0;
			for (int k = 0; k < components.Count; k++)
			{
				total += components[k].GetMaxLength();
			}
			return total;
		}

		// 088's ComplexElementGroup.AddChild / AddHandler (a rule).
		public void Q(SegmentNodeBase component)
		{
			components.Add(component);
		}

		public void o(DependencyRule rule)
		{
			rules.Add(rule);
		}

		// 088's ComplexElementGroup.AddLeaf: a component named after the composite and its place (UNB1 gives UNB1.1, UNB1.2);
		// its label is set only in strict mode (EdiValidationLog.d), as the twin keeps the description as a pattern.
		public void R(int type, int minLength, int maxLength, bool optional, string description)
		{
			X12SegmentInfo component = new X12SegmentInfo();
			component.SetName(GetName() + "." + (components.Count + 1));
			component.d(type);
			component.Q(minLength);
			component.A(maxLength);
			if (optional)
			{
				component.SetRepeat(0);
			}
			components.Add(component);
		}

		// 088's ComplexElementGroup.GetChildAt / GetValue (the component count).
		public SegmentNodeBase A(int index)
		{
			return components[index];
		}

		public int m()
		{
			return components.Count;
		}
	}

	/// <summary>
	/// A simple element's rule (088's SimpleDataElement, category 1): data type, length range and code values.
	/// </summary>
	internal sealed class X12SegmentInfo : SegmentNodeBase
	{
		private int type;
		private int minLength;
		private int maxLength;
		private readonly List<string> codes = new List<string>();

		public override int GetCategory()
		{
			return 1;
		}

		// 088's SimpleDataElement.SetDataType.
		public void d(int value)
		{
			type = value;
		}

		// 088's SimpleDataElement.AddCode: an enumeration value of the XSD.
		public void f(string code)
		{
			codes.Add(code);
		}

		// 088's SimpleDataElement.SetMinLength / GetMinLength2, SetMaxLength / GetMaxLength.
		public void Q(int value)
		{
			minLength = value;
		}

		public int H()
		{
			return minLength;
		}

		public void A(int value)
		{
			maxLength = value;
		}

		public override int GetMaxLength()
		{
			return maxLength;
		}
	}

	/// <summary>
	/// A dependency rule of a segment or composite (088's ContainerRule): its kind (SchemaConverter.GetRuleType: 1
	/// exclusion, 2 paired, 3 required, 5 conditional, 6 list conditional; EDIFACT's D1-D7) and its tags, the qualifier
	/// first, then the subjects.
	/// </summary>
	internal sealed class DependencyRule
	{
		private int kind;
		private readonly List<string> tags = new List<string>();

		// 088's ContainerRule.SetKind.
		public void g(int value)
		{
			kind = value;
		}

		// 088's ContainerRule.AddTag: a null or empty tag (a rule without qualifier) is dropped.
		public void v(string tag)
		{
			if (!string.IsNullOrEmpty(tag))
			{
				tags.Add(tag);
			}
		}
	}
}
