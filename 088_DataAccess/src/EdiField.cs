/*
 * Holds one data element of a segment, possibly repeated: for each repeat it keeps a simple string
 * in values and a list of component elements in groups, and currentIndex picks which repeat the
 * accessors read and write. A schema rule supplies the name, label and per-position component
 * rules, and its IsLengthTwo result decides whether the field is handled as composite. Validation
 * and repeat counting step through the repeats with SetCurrentRepeat; the validators leave the
 * current repeat at 0, while CountValidRepeats restores it.
 */
using System;
using System.Text;
using System.Collections.Generic;
namespace DataAccess
{
	internal sealed class EdiField : FieldBase
	{
		private ElementRuleBase schema;
		private string name = "";
		private string label = "";
		private int sourceLine;
		private int sourceColumn;
		/// <summary>
		/// One entry per repeat, parallel to groups; the entry at currentIndex is what the
		/// simple-value accessors use.
		/// </summary>
		private IList<string> values;
		/// <summary>
		/// One ElementList of component elements per repeat, indexed like values.
		/// </summary>
		private ObjectList3 groups;
		private int position;
		/// <summary>
		/// Starts at 1; AddRepeat and RemoveRepeat keep it in step with the lengths of values and
		/// groups.
		/// </summary>
		private int repeatCount;
		private int currentIndex;
		/// <summary>
		/// When set, GetValue prefers the label and GetDisplayValue prefers the schema's value;
		/// SetSchemaFlag also pushes it to the component elements.
		/// </summary>
		private bool schemaFlag;
		/// <summary>
		/// Starts with one repeat, an empty value and an empty component list, so the
		/// current-repeat accessors have a slot at index 0.
		/// </summary>
		public EdiField()
		{
			this.schema = null;
			this.position = 0;
			this.repeatCount = 1;
			this.currentIndex = 0;
			this.groups = new ObjectList3();
			ElementList d = new ElementList();
			this.groups.Add(d);
			this.values = new List<string>();
			this.values.Add("");
			this.schemaFlag = false;
		}

		public EdiField(int d, int h) : this()
		{
			this.sourceLine = d;
			this.sourceColumn = h;
		}

		public void LoadSchema(ElementRuleBase d)
		{
			this.LoadSchemaWithValue(d, "");
		}

		/// <summary>
		/// Discards all repeats and components and starts over with a single repeat holding h; with
		/// a null rule the name and label become empty strings.
		/// </summary>
		public void LoadSchemaWithValue(ElementRuleBase d, string h)
		{
			this.position = 0;
			this.repeatCount = 1;
			this.currentIndex = 0;
			this.schema = d;
			if (this.schema != null)
			{
				this.name = this.schema.GetValue();
				this.label = this.schema.GetLabel();
			}
			else
			{
				this.name = "";
				this.label = "";
			}
			ElementList i = new ElementList();
			this.values.Clear();
			this.groups.Clear();
			this.groups.Add(i);
			this.values.Add(h);
		}

		/// <summary>
		/// The label wins only when schemaFlag is on and the label is non-empty; with the flag off
		/// the name is returned even if a label exists.
		/// </summary>
		public string GetValue()
		{
			if(this.schemaFlag && (this.label.Length > 0))
				return this.label;
			return this.name;
		}

		/// <summary>
		/// Order of preference: the schema's own value when schemaFlag is on and a schema exists,
		/// then the name unless StringUtil2.TQ holds for it, then the label.
		/// </summary>
		public string GetDisplayValue()
		{
			if(this.schemaFlag && this.GetSchema() != null)
				return this.GetSchema().GetValue();
			if(!StringUtil2.TQ(this.name))
				return this.name;
			return this.label;
		}

		public void SetRawValue(string d)
		{
			this.name = d;
		}

		public string GetDefaultValue()
		{
			return this.label;
		}

		public ElementList GetCurrentGroup()
		{
			return (ElementList)this.groups[this.GetCurrentIndex()];
		}

		/// <summary>
		/// Applies the flag to the elements of every repeat, not just the current one; elements
		/// added later are not touched here.
		/// </summary>
		public void SetSchemaFlag(bool d)
		{
			this.schemaFlag = d;
			for(int i = 0; i < this.groups.Count; ++i)
			{
				ElementList group = (ElementList)this.groups[i];
				for(int j = 0; j < group.GetSize(); ++j)
				{
					EdiElement element = group.GetChild(j);
					element.SetUseSchemaDefault(this.schemaFlag);
				}
			}
		}

		public string GetCurrentValue()
		{
			return this.values[this.GetCurrentIndex()];
		}

		/// <summary>
		/// A null argument is stored as an empty string, so GetCurrentValue does not return null
		/// after this call.
		/// </summary>
		public void SetCurrentValue(string d)
		{
			if (d == null)
			{
				d = "";
			}
			this.values[this.GetCurrentIndex()] = d;
		}

		public char GetFirstChar()
		{
			string str = this.GetCurrentValue();
			if (str != null)
			{
				if (str.Length > 0)
				{
                    return str[0];
				}
			}
			return '\0';
		}

		public int GetCurrentInt()
		{
			return EdiHelper.U(this.GetCurrentValue());
		}

		public string GetCurrentText()
		{
			return this.GetCurrentValue();
		}

		/// <summary>
		/// The index must lie within the current repeat's present components; otherwise the
		/// exception built by EdiHelper.b from the field name and index is thrown.
		/// </summary>
		public string GetNodeValue(int d)
		{
			if (d >= 0)
			{
				if (d < this.GetNodeCount())
				{
					return this.GetNode(d).GetValue();
				}
			}
			throw EdiHelper.b(this.GetValue(), d);
		}

		/// <summary>
		/// The bound is the schema's component limit rather than the present count, so writing past
		/// the end pads the group through GetOrCreateNode; with one component present, index 2
		/// creates a filler at 1 and then the element at 2.
		/// </summary>
		public void SetNodeValue(int d, string h)
		{
			if (d >= 0)
			{
				if (d < this.GetMaxComponents())
				{
					this.GetOrCreateNode(d).SetValue(h);
					return;
				}
			}
			throw EdiHelper.b(this.GetValue(), d);
		}

		/// <summary>
		/// Same bounds and padding as SetNodeValue, but sets child h of component d instead of its
		/// value.
		/// </summary>
		public void SetNodeAttribute(int d, int h, string i)
		{
			if (d >= 0)
			{
				if (d < this.GetMaxComponents())
				{
					this.GetOrCreateNode(d).SetChildValue(h, i);
					return;
				}
			}
			throw EdiHelper.b(this.GetValue(), d);
		}

		public ElementRuleBase GetSchema()
		{
			return this.schema;
		}

		/// <summary>
		/// Keeps the existing repeats and values, unlike LoadSchemaWithValue; for a composite rule
		/// it reattaches component rule k to element k of every repeat.
		/// </summary>
		public void SetSchema(ElementRuleBase d)
		{
			this.schema = d;
			if (this.schema != null)
			{
				this.name = this.schema.GetValue();
				this.label = this.schema.GetLabel();
				if (this.schema.IsLengthTwo())
				{
					ComplexElementGroup complexGroup = (ComplexElementGroup)this.schema;
					int i = this.values.Count;
					for (int j = 0; j < i; ++j)
					{
						ElementList group = (ElementList)this.groups[j];
						for (int k = 0; k < group.GetSize(); ++k)
						{
							EdiElement element = group.GetChild(k);
							element.AttachSchema(complexGroup.GetChildAt(k));
						}
					}
				}
			}
		}

		/// <summary>
		/// A single repeat reports 0, so a nonzero result means real repetition: 1 gives 0, 3 gives
		/// 3.
		/// </summary>
		public int GetRepeatCount()
		{
			if (this.repeatCount <= 1)
			{
				return 0;
			}
			return this.repeatCount;
		}

		/// <summary>
		/// Scans from the last repeat down to the first one with content and returns its index plus
		/// one; a composite repeat has content when its effective component count is positive, a
		/// simple one when HasEmptyValue is false. Three repeats with only the second filled give
		/// 2; all empty give 0.
		/// </summary>
		public int CountValidRepeats()
		{
			int i = this.repeatCount;
			int z = this.GetCurrentIndex();
			for (; i > 0; --i)
			{
				this.SetCurrentRepeat(i - 1);
				if ((this.HasChildren() && this.GetEffectiveNodeCount() > 0) || (!this.HasChildren() && !this.HasEmptyValue()))
				{
					break;
				}
			}
			this.SetCurrentRepeat(z);
			return i;
		}

		public int GetCurrentIndex()
		{
			return this.currentIndex;
		}

		/// <summary>
		/// Throws EdiException 1022 for an index outside 0 to repeatCount-1.
		/// </summary>
		public void SetCurrentRepeat(int d)
		{
			if (d >= 0)
			{
				if (d < this.repeatCount)
				{
					this.currentIndex = d;
					this.position = 0;
					return;
				}
			}
			throw new EdiException(1022, "Invalid repeat index value.");
		}

		/// <summary>
		/// With a schema the rule decides even when no components exist; without one the field
		/// counts as composite only when the current repeat already holds components.
		/// </summary>
		public bool HasChildren()
		{
			if (this.schema != null)
			{
				return this.schema.IsLengthTwo();
			}
			return this.GetNodeCount() > 0;
		}

		/// <summary>
		/// Returns null rather than throwing when d is at or beyond the current group's size.
		/// </summary>
		public EdiElement GetNode(int d)
		{
			EdiElement result = null;
			ElementList group = this.GetCurrentGroup();
			if (group.GetSize() > d)
			{
				result = group.GetChild(d);
			}
			return result;
		}

		public int GetNodeCount()
		{
			return this.GetCurrentGroup().GetSize();
		}

		/// <summary>
		/// Drops trailing components that are empty and may be omitted, because the field allows
		/// empty or the component is optional, and stops at the first one that must stay. Four
		/// components whose last two are empty and optional give 2.
		/// </summary>
		public int GetEffectiveNodeCount()
		{
			int i = this.GetNodeCount();
			for (; i > 0; --i)
			{
				EdiElement element = this.GetNode(i - 1);
				if (!element.IsEmpty() || (!this.AllowsEmpty() && !element.IsOptional()))
				{
					break;
				}
			}
			return i;
		}

		/// <summary>
		/// A field with no schema counts as optional.
		/// </summary>
		public bool AllowsEmpty()
		{
			return this.schema == null || this.schema.IsOptional();
		}

		public bool HasEmptyValue()
		{
			return EdiHelper.Y(this.GetCurrentValue());
		}

		/// <summary>
		/// The first component for which EdiHelper.U(d, element.ClearChildren()) holds decides:
		/// true when that component is non-empty; with no such component the result is false.
		/// </summary>
		public override bool MatchesNode(string d)
		{
			for (int i = 0; i < this.GetNodeCount(); ++i)
			{
				EdiElement element = this.GetNode(i);
				if (EdiHelper.U(d, element.ClearChildren()))
				{
					return !element.IsEmpty();
				}
			}
			return false;
		}

		public int GetSourceLine()
		{
			return this.sourceLine;
		}

		public int GetSourceColumn()
		{
			return this.sourceColumn;
		}

		/// <summary>
		/// Moves currentIndex forward by one, so when the last repeat was current the new empty one
		/// becomes current.
		/// </summary>
		public void AddRepeat()
		{
			ElementList d = new ElementList();
			this.groups.Add(d);
			this.values.Add("");
			this.repeatCount++;
			this.currentIndex++;
		}

		public void RemoveRepeat()
		{
			if (this.repeatCount > 0)
			{
				this.groups.ru(this.groups.Count - 1);
				this.values.RemoveAt(this.values.Count - 1);
				this.repeatCount--;
				this.currentIndex--;
			}
		}

		/// <summary>
		/// A component without its own rule gets the field's component rule for the position it is
		/// about to take, the current group size; a field whose rule is not composite rejects
		/// components with EdiException 1099.
		/// </summary>
		public void AddNode(EdiElement d)
		{
			ElementList group = this.GetCurrentGroup();
			int num = group.GetSize();
			if (d.GetSchema() == null && this.schema != null)
			{
				if (this.schema.IsLengthTwo())
				{
					ComplexElementGroup complexGroup = (ComplexElementGroup)this.schema;
					d.AttachSchema(complexGroup.GetChildAt(num));
				}
				else
				{
					string str = "Schema says element " + this.GetValue() + " is simple, but document contains composites.";
					throw new EdiException(1099, str);
				}
			}
			group.AddChild(d);
		}

		/// <summary>
		/// A simple field is written through EdiWriterBase.b unless it may be empty and its value
		/// is empty. A composite field writes all components when h is true, otherwise only up to
		/// the last significant one, with a component separator between neighbours and none after
		/// the last.
		/// </summary>
		public void AppendTo(Delimiters d, bool h, StringBuilder i)
		{
			if (!this.HasChildren())
			{
				if (!this.AllowsEmpty() || !this.HasEmptyValue())
				{
					EdiWriterBase.b((SimpleDataElement)this.schema, this.GetCurrentValue(), d, i);
				}
				return;
			}
			int num = h ? this.GetNodeCount() : this.GetEffectiveNodeCount();
			for (int j = 0; j < num; ++j)
			{
				this.GetNode(j).WriteTo(d, h, i);
				if (j < num - 1)
				{
					i.Append(d.GetComponentSeparator());
				}
			}
		}

		/// <summary>
		/// Reports error 32 once if the repeat count exceeds the occurrence limit, then checks each
		/// repeat as composite or simple; nothing is checked without a schema or a reporter.
		/// </summary>
		public void Validate(EdiSegment d, int d1, ErrorReporter i)
		{
			if (this.schema == null || i == null)
			{
				return;
			}
			if (this.repeatCount > this.schema.GetOccurrence())
			{
				string str = string.Concat(new object[]
				{
					"Field ",
					this.GetValue(),
					" has ",
					this.repeatCount,
					" repetitions, but schema only allows ",
					this.schema.GetOccurrence(),
					"."
				});
				i.H(32, str, d.S(), d.C(), "000", "8", "12", d1, d.R(d1), d.E(d1));
			}
			for (int j = 0; j < this.repeatCount; ++j)
			{
				this.SetCurrentRepeat(j);
				if (this.HasChildren())
				{
					this.ValidateComponents(d, d1, i);
				}
				else
				{
					EdiSegment.C(d, i, (SimpleDataElement)this.schema, this.GetCurrentValue(), d1, 0);
				}
			}
			this.SetCurrentRepeat(0);
		}

		/// <summary>
		/// Same flow as Validate, but against rule d; composite repeats are checked on
		/// GetGroupForValidation, which may first turn a simple value into a component.
		/// </summary>
		public void ValidateAgainst(ElementRuleBase d, int d1, EdiSegment i, ErrorReporter j)
		{
			if (d == null || j == null)
			{
				return;
			}
			if (this.repeatCount > d.GetOccurrence())
			{
				string str = string.Concat(new object[]
				{
					"Field ",
					this.GetValue(),
					" has ",
					this.repeatCount,
					" repetitions, but schema only allows ",
					d.GetOccurrence(),
					"."
				});
				j.H(32, str, i.S(), i.C(), "000", "8", "12", d1, i.R(d1), i.E(d1));
			}
			for (int k = 0; k < this.repeatCount; ++k)
			{
				this.SetCurrentRepeat(k);
				if (d.IsLengthTwo())
				{
					EdiSegment.l(i, j, (ComplexElementGroup)d, d1, this.GetGroupForValidation());
				}
				else
				{
					EdiSegment.C(i, j, (SimpleDataElement)d, this.GetCurrentValue(), d1, 0);
				}
			}
			this.SetCurrentRepeat(0);
		}

		/// <summary>
		/// Runs the composite rule's Dispatch once per repeat with the field's source position;
		/// simple or schemaless fields are skipped, and the current repeat ends at 0.
		/// </summary>
		public void ValidateComposite(int d, string d1, int d2, ErrorReporter i)
		{
			if (this.schema == null || i == null)
			{
				return;
			}
			if (!this.HasChildren())
			{
				return;
			}
			ComplexElementGroup complexGroup = (ComplexElementGroup)this.schema;
			for (int j = 0; j < this.repeatCount; ++j)
			{
				this.SetCurrentRepeat(j);
				complexGroup.Dispatch(this, d, d1, d2, this.sourceLine, this.sourceColumn, i);
			}
			this.SetCurrentRepeat(0);
		}

		/// <summary>
		/// Reuses the element at d when present; a null slot is replaced in place, and an index
		/// past the end is reached by appending fillers, each given the component rule for its own
		/// position. A null schema casts to a null group, so ApplyComponentSchema then sets no
		/// rule.
		/// </summary>
		private EdiElement GetOrCreateNode(int d)
		{
			ElementList group = this.GetCurrentGroup();
			ComplexElementGroup complexGroup = (ComplexElementGroup)this.schema;
			int num = group.GetSize();
			EdiElement element = null;
			if (d < num)
			{
				element = group.GetChild(d);
			}
			if (element == null)
			{
				element = new EdiElement();
				this.ApplyComponentSchema(element, complexGroup, d);
				if (d < num)
				{
					group.ReplaceChild(element, d);
				}
				else if (d >= num)
				{
					for (int i = num; i < d; ++i)
					{
						EdiElement filler = new EdiElement();
						this.ApplyComponentSchema(filler, complexGroup, i);
						group.AddChild(filler);
					}
					group.AddChild(element);
				}
				element = group.GetChild(d);
			}
			return element;
		}

		/// <summary>
		/// Without a schema the limit is effectively unbounded; with one it is the composite rule's
		/// GetValue.
		/// </summary>
		private int GetMaxComponents()
		{
			int result;
			if (this.schema == null)
			{
				result = 999999999;
			}
			else
			{
				result = ((ComplexElementGroup)this.schema).GetValue();
			}
			return result;
		}

		private void ApplyComponentSchema(EdiElement d, ComplexElementGroup h, int i)
		{
			if (h != null)
			{
                d.SetSchema(h.GetChildAt(i));
			}
		}

		/// <summary>
		/// Normalizes first, so a plain string on a composite field is checked as component 1. An
		/// optional field that has no components or an empty first component is not checked
		/// further. Components are emitted with 1-based positions, and only the first missing
		/// component is tested: with four component rules and two present, rule index 2 is checked
		/// and error 13 is reported if it is required.
		/// </summary>
		private void ValidateComponents(EdiSegment d, int i, ErrorReporter reporter)
		{
			this.NormalizeGroups();
			if (reporter == null)
			{
				return;
			}
			if (this.AllowsEmpty())
			{
				if (this.GetNodeCount() <= 0)
				{
					return;
				}
				if (this.GetNode(0).IsEmpty())
				{
					return;
				}
			}
			for (int j = 0; j < this.GetNodeCount(); ++j)
			{
				this.GetNode(j).Emit(d, j + 1, reporter);
			}
			if (this.schema != null)
			{
				ComplexElementGroup complexGroup = (ComplexElementGroup)this.schema;
				if (complexGroup.GetValue() > this.GetNodeCount())
				{
					ElementRuleBase rule = complexGroup.GetChildAt(this.GetNodeCount());
					if (!rule.IsOptional())
					{
						string str = "Component " + rule.GetValue() + " is required, but it's missing.";
						this.Report(reporter, 13, str, d, "1", i, this.sourceLine, this.sourceColumn);
					}
				}
			}
		}

		private void Report(ErrorReporter d, int i, string j, EdiSegment k, string l, int m, int n, int d1)
		{
			d.H(i, j, k.S(), k.C(), "000", "8", l, m, n, d1);
		}

		/// <summary>
		/// A failure to fetch the current group is swallowed and yields null. When the group is
		/// empty and EdiHelper.Y does not hold for the current value, that value is added to the
		/// stored group itself as a new component, so the change persists.
		/// </summary>
		private ElementList GetGroupForValidation()
		{
			ElementList group = null;
			try
			{
				group = this.GetCurrentGroup();
			}
			catch (Exception)
			{
			}
			if (group != null && group.GetSize() <= 0 && !EdiHelper.Y(this.GetCurrentValue()))
			{
				EdiElement element = new EdiElement();
				element.SetValue(this.GetCurrentValue());
				group.AddChild(element);
			}
			return group;
		}

		/// <summary>
		/// For each repeat, pads groups up to the length of values and, where a group is empty and
		/// EdiHelper.Y does not hold for that repeat's value, turns the value into a first
		/// component carrying component rule 0.
		/// </summary>
		private void NormalizeGroups()
		{
			if (!this.HasChildren())
			{
				return;
			}
			ElementRuleBase rule = ((ComplexElementGroup)this.GetSchema()).GetChildAt(0);
			int count = this.values.Count;
			for (int i = 0; i < count; ++i)
			{
				while (this.groups.Count <= i)
				{
					this.groups.Add(new ElementList());
				}
				ElementList group = (ElementList)this.groups[i];
				if (group.GetSize() <= 0 && !EdiHelper.Y(this.values[i]))
				{
					EdiElement element = new EdiElement();
					element.SetValue(this.values[i]);
					element.AttachSchema(rule);
					group.AddChild(element);
				}
			}
		}

		/// <summary>
		/// Only the current repeat is carried over, so the copy has one repeat; the schema
		/// reference is shared, composite components are passed to AddNode as the same instances,
		/// and the flag is set before they are added.
		/// </summary>
		public override object Clone()
		{
			EdiField copy = new EdiField();
			copy.schema = this.schema;
			copy.name = this.name;
			copy.label = this.label;
			copy.sourceLine = this.sourceLine;
			copy.sourceColumn = this.sourceColumn;
			copy.SetSchemaFlag(this.schemaFlag);
			if (this.HasChildren())
			{
				for (int i = 0; i < this.GetNodeCount(); ++i)
				{
					copy.AddNode(this.GetNode(i));
				}
			}
			else
			{
				copy.SetCurrentValue(this.GetCurrentValue());
			}
			return copy;
		}
	}
}
