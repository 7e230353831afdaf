using System.Collections.Generic;

namespace ODataProvider
{
	/// <summary>
	/// One segment (088's EdiSegment): its tag, its definition and its elements, each an EdiCompositeElement.
	/// </summary>
	internal sealed class EdiSegment
	{
		private string tag = "";
		private SegmentSchema definition;
		private readonly List<EdiCompositeElement> elements = new List<EdiCompositeElement>();

		// 088's EdiSegment.GetTag / SetTag / GetName.
		public string X()
		{
			return tag;
		}

		public void f(string value)
		{
			tag = value ?? "";
		}

		public string g()
		{
			return tag;
		}

		// 088's EdiSegment.SetSchema: the definition, and its tag when there is one.
		public void N(SegmentSchema value)
		{
			definition = value;
			if (value != null)
			{
				f(value.GetTag());
			}
		}

		// 088's EdiSegment.GetFieldCount / GetField / AddField.
		public int Z()
		{
			return elements.Count;
		}

		public EdiCompositeElement E(int position)
		{
			return elements[position];
		}

		public void Add(EdiCompositeElement element)
		{
			elements.Add(element);
		}

		// 088's EdiSegment.GetElementValue: "" past the last element.
		public string Z(int position)
		{
			return position >= 0 && position < elements.Count ? elements[position].P() : "";
		}

		// 088's EdiSegment.HasElement: the element is there and not empty.
		public bool y(int position)
		{
			return position >= 0 && position < elements.Count && elements[position].P().Length > 0;
		}

		// 088's EdiSegment.SetElementValue / SetComponentValue: the segment grows to the position.
		public void m(int position, string value)
		{
			Grow(position).SetValue(value);
		}

		public void l(int position, int component, string value)
		{
			Grow(position).SetComponentValue(component, value);
		}

		private EdiCompositeElement Grow(int position)
		{
			while (elements.Count <= position)
			{
				EdiCompositeElement element = new EdiCompositeElement();
				element.SetSchema(definition == null ? null : definition.ElementAt(elements.Count));
				elements.Add(element);
			}
			return elements[position];
		}
	}

	/// <summary>
	/// One element of a segment (088's EdiField): its name, its rule (X12SegmentInfo or ComplexType), its value and its
	/// components.
	/// </summary>
	internal sealed class EdiCompositeElement
	{
		private string name = "";
		private SegmentNodeBase schema;
		private string value = "";
		private readonly List<EdiDataComponent> components = new List<EdiDataComponent>();

		// 088's EdiField.SetValue (the name; X12ParseState names an element by its tag).
		public void C(string elementName)
		{
			name = elementName ?? "";
		}

		// 088's EdiField.GetSchema / LoadSchema: the rule, and the name from it.
		public SegmentNodeBase E()
		{
			return schema;
		}

		public void SetSchema(SegmentNodeBase rule)
		{
			schema = rule;
			if (rule != null)
			{
				name = rule.GetName();
			}
		}

		// 088's EdiField.GetCurrentValue (P, and H where EdifactStandard reads a simple UNH element) / SetCurrentValue.
		public string P()
		{
			return value;
		}

		public string H()
		{
			return value;
		}

		public void SetValue(string text)
		{
			value = text ?? "";
		}

		// 088's EdiField component count and GetNode.
		public int Tk()
		{
			return components.Count;
		}

		public EdiDataComponent H(int index)
		{
			return components[index];
		}

		// 088's EdiField.AddNode: a component, with the composite's rule of its place; a simple rule takes none.
		public void Add(EdiDataComponent component)
		{
			if (schema != null && !schema.IsComposite())
			{
				throw new ProtocolException(1099, "Schema says element " + name + " is simple, but document contains composites.");
			}
			ComplexType composite = schema as ComplexType;
			if (component.GetSchema() == null && composite != null && components.Count < composite.m())
			{
				component.SetSchema(composite.A(components.Count));
			}
			components.Add(component);
		}

		// 088's EdiField.SetNodeValue: the element grows to the component.
		public void SetComponentValue(int index, string text)
		{
			while (components.Count <= index)
			{
				Add(new EdiDataComponent());
			}
			components[index].SetValue(text);
		}
	}

	/// <summary>
	/// One component of a composite element (088's EdiElement): its rule and its value.
	/// </summary>
	internal sealed class EdiDataComponent
	{
		private SegmentNodeBase schema;
		private string value = "";

		// 088's EdiElement.GetValue / SetValue.
		public string m()
		{
			return value;
		}

		public void SetValue(string text)
		{
			value = text ?? "";
		}

		// 088's EdiElement.GetSchema / AttachSchema.
		public SegmentNodeBase GetSchema()
		{
			return schema;
		}

		public void SetSchema(SegmentNodeBase rule)
		{
			schema = rule;
		}
	}
}
