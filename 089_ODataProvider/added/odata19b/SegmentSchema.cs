using System.Collections.Generic;

namespace ODataProvider
{
	/// <summary>
	/// A segment's definition (088's EdiSegmentDefinition): its tag, its name and its elements, each an X12SegmentInfo
	/// (simple) or a ComplexType (composite).
	/// </summary>
	internal sealed class SegmentSchema
	{
		private string tag = "";
		private string name = "";
		private readonly List<object> elements = new List<object>();

		// 088's EdiSegmentDefinition.SetTag / GetTag / SetName.
		public void C(string value)
		{
			tag = value ?? "";
		}

		public string GetTag()
		{
			return tag;
		}

		public void i(string value)
		{
			name = value ?? "";
		}

		public string GetName()
		{
			return name;
		}

		// 088's EdiSegmentDefinition.Clear: the elements.
		public void A()
		{
			elements.Clear();
		}

		// 088's EdiSegmentDefinition.AddElement: a simple element.
		public void A(string id, int type, int minLength, int maxLength, bool optional, string description)
		{
			elements.Add(new X12SegmentInfo(id, type, minLength, maxLength, optional, description));
		}

		// 088's EdiSegmentDefinition.AddComposite: a composite element, its components added to it (K) after.
		public void A(string id, bool optional, string description)
		{
			elements.Add(new ComplexType(id, optional, description));
		}

		// 088's EdiSegmentDefinition.GetElementCount / GetElement / f (the rule at a place, null past the last).
		public int W()
		{
			return elements.Count;
		}

		public object t(int index)
		{
			return elements[index];
		}

		public ComplexType K(int index)
		{
			return (ComplexType)elements[index];
		}

		public object ElementAt(int index)
		{
			return index >= 0 && index < elements.Count ? elements[index] : null;
		}
	}

	/// <summary>
	/// A composite element's rule (088's ComplexElementGroup): its name and its components, each an X12SegmentInfo.
	/// </summary>
	internal sealed class ComplexType
	{
		private readonly string name;
		private readonly bool optional;
		private readonly string description;
		private readonly List<X12SegmentInfo> components = new List<X12SegmentInfo>();

		public ComplexType(string name, bool optional, string description)
		{
			this.name = name ?? "";
			this.optional = optional;
			this.description = description ?? "";
		}

		public string GetName()
		{
			return name;
		}

		public bool IsOptional()
		{
			return optional;
		}

		// 088's ComplexElementGroup.AddLeaf: a component named after the composite and its place (UNB1 gives UNB1.1, UNB1.2);
		// its label is set only in strict mode (UXm.d), as the twin keeps the description as a pattern.
		public void R(int type, int minLength, int maxLength, bool optional, string description)
		{
			components.Add(new X12SegmentInfo(name + "." + (components.Count + 1), type, minLength, maxLength, optional, ""));
		}

		// 088's ComplexElementGroup.GetChildAt / GetValue (the component count).
		public X12SegmentInfo A(int index)
		{
			return components[index];
		}

		public int m()
		{
			return components.Count;
		}
	}

	/// <summary>
	/// A simple element's rule (088's SimpleDataElement): name, data type, length range, whether optional, and the label
	/// validation messages name it by (a simple element's description).
	/// </summary>
	internal sealed class X12SegmentInfo
	{
		private readonly string name;
		private readonly int type;
		private int minLength;
		private int maxLength;
		private readonly bool optional;
		private string label;

		public X12SegmentInfo(string name, int type, int minLength, int maxLength, bool optional, string description)
		{
			this.name = name ?? "";
			this.type = type;
			this.minLength = minLength;
			this.maxLength = maxLength;
			this.optional = optional;
			this.label = description ?? "";
		}

		public string GetName()
		{
			return name;
		}

		public int GetDataType()
		{
			return type;
		}

		public bool IsOptional()
		{
			return optional;
		}

		// 088's SimpleDataElement.GetMinLength2 / GetMaxLength, and their setters (EdifactStandard's syntax 4 dates: 8 and 8).
		public int H()
		{
			return minLength;
		}

		public int GetMaxLength()
		{
			return maxLength;
		}

		public void A(int value)
		{
			minLength = value;
		}

		public void Q(int value)
		{
			maxLength = value;
		}

		// 088's SimpleDataElement.GetLabel / SetLabel.
		public string GetLabel()
		{
			return label;
		}

		public void SetLabel(string value)
		{
			label = value ?? "";
		}
	}

	/// <summary>
	/// A transaction's schema (088's EdiSourceSegment): its segment definitions in order, the first the transaction header.
	/// </summary>
	internal sealed class InterchangeSchema
	{
		private readonly List<SegmentSchema> segments = new List<SegmentSchema>();

		public void Add(SegmentSchema segment)
		{
			segments.Add(segment);
		}

		// 088's EdiSourceSegment.GetDefinition.
		public SegmentSchema Z(int index)
		{
			return index >= 0 && index < segments.Count ? segments[index] : null;
		}
	}
}
