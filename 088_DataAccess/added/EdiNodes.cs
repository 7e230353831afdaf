namespace DataAccess
{
	/// <summary>A reference from an element group of an EDI schema to an element defined elsewhere.</summary>
	internal sealed class ElementReference
	{
	}

	internal partial class ResultNode
	{
		/// <summary>The state of a result node, shared by the copies of a node.</summary>
		internal sealed class iH
		{
		}
	}
}

namespace DataAccess
{
	/// <summary>
	/// A name bound to a value in an XML element: a namespace prefix and its URI, or an attribute name and its value.
	/// q() is the name (prefix), x() the value (URI).
	/// </summary>
	internal sealed class NamespaceBinding
	{
		private readonly string value;
		private readonly string name;

		public NamespaceBinding(string value, string name)
		{
			this.value = value;
			this.name = name;
		}

		public string q() { return name; }
		public string x() { return value; }

		/// <summary>Whether the value (URI) is the one given.</summary>
		public bool R(string other) { return value == null ? other == null : value.Equals(other); }
	}
}

namespace DataAccess
{
	/// <summary>An item of an EDI schema (element, repeat, ...): its kind (l) and its name (J, n).</summary>
	internal abstract class ItemBase : BaseCommand
	{
		private int kind;
		private string name = "";

		public void l(int value) { kind = value; }
		public string J() { return name; }
		public void n(string value) { name = value ?? ""; }
	}

	/// <summary>An element item of an EDI schema; n(true) marks it as the first of a repeat.</summary>
	internal sealed class ElementItem : ItemBase
	{
		private bool first;

		public void n(bool value) { first = value; }
	}
}
