using System;
using System.IO;
using System.Data;
namespace DataAccess {
	internal sealed class ComplexElementGroup : ElementRuleBase {
		private ObjectList3 children = new ObjectList3();
		private ObjectList3 handlers = new ObjectList3();

		public ComplexElementGroup() {
		}

		public override int GetMinLength() {
			return 2;
		}

		public override int GetMaxLength() {
			int total = 0;
			for (int index = 0; index < children.Count; index++) {
				ElementRuleBase child = (ElementRuleBase)children[index];
				total += child.GetMaxLength();
			}
			return total;
		}

		public int GetValue() {
			return children.Count;
		}

		public ElementRuleBase GetChildAt(int index) {
			if (index >= children.Count) {
				return null;
			}
			return (ElementRuleBase)children[index];
		}

		public void AddChild(ElementRuleBase child) {
			children.Add(child);
		}

		public void AddLeafDefault(int dataType, int minLength, int maxLength, bool optional) {
			AddLeaf(dataType, minLength, maxLength, optional, "");
		}

		public void AddLeaf(int dataType, int minLength, int maxLength, bool optional, string pattern) {
			SimpleDataElement element = new SimpleDataElement();
			element.SetValue(string.Concat(base.GetValue(), ".", GetValue() + 1));
			element.SetDataType(dataType);
			element.SetMinLength(minLength);
			element.SetMaxLength(maxLength);
			element.SetPattern(pattern);
			if (optional) {
				element.SetUsage(0);
			}
			AddChild(element);
		}

		public void AddHandler(ContainerRule handler) {
			handlers.Add(handler);
		}

		public void SetHandlers(ObjectList3 list) {
			handlers = list;
		}

		public void Dispatch(FieldBase field, int position, string value, int line, int column, int offset, ErrorReporter reporter) {
			for (int index = 0; index < handlers.Count; index++) {
				((ContainerRule)handlers[index]).Validate(field, position, value, line, column, offset, reporter);
			}
		}

		public override bool IsEquivalentTo(ElementRuleBase other) {
			if (other.GetMinLength() != 2) {
				return false;
			}
			if (!base.IsEquivalentTo(other)) {
				return false;
			}
			ComplexElementGroup group = (ComplexElementGroup)other;
			ObjectList3 mine = children;
			ObjectList3 theirs = group.children;
			if (mine == null) {
				mine = new ObjectList3();
			}
			if (theirs == null) {
				theirs = new ObjectList3();
			}
			if (mine.Count != theirs.Count) {
				return false;
			}
			for (int index = 0; index < mine.Count; index++) {
				ElementRuleBase left = (ElementRuleBase)mine[index];
				ElementRuleBase right = (ElementRuleBase)theirs[index];
				if (left.GetMinLength() != right.GetMinLength() || !left.IsEquivalentTo(right)) {
					return false;
				}
			}
			return true;
		}

		public override EdiDocumentNode GetValueSource() {
			ObjectList3 attributes = new ObjectList3();
			attributes.Add(ElementFactory.CreateAttribute("name", base.GetValue()));
			attributes.Add(ElementFactory.CreateIntAttribute("minOccurs", GetUsage()));
			attributes.Add(ElementFactory.CreateIntAttribute("maxOccurs", GetOccurrence()));
			EdiDocumentNode node = ElementFactory.CreateElement("cde", attributes, "");
			for (int index = 0; index < GetValue(); index++) {
				ElementRuleBase child = GetChildAt(index);
				node.AppendChild(child.GetValueSource());
			}
			for (int index = 0; index < handlers.Count; index++) {
				ContainerRule handler = (ContainerRule)handlers[index];
				node.AppendChild(handler.ToDocument());
			}
			return node;
		}

		public void CopyFrom(ComplexElementGroup source) {
			base.CopyFrom(source);
			children.Clear();
			handlers.Clear();
			for (int index = 0; index < source.children.Count; index++) {
				children.Add(source.children[index]);
			}
			for (int index = 0; index < source.handlers.Count; index++) {
				handlers.Add(source.handlers[index]);
			}
		}
	}
}
