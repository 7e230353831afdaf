namespace SqlFunctions
{
	/// <summary>The names that the JSON readers and the JSON functions use for JsonNodeKind's members and kinds, one line each:
	/// C object, m array, n value node; x raw, s string, cwk number, E decimal number, q boolean, Y null value.</summary>
	abstract partial class JsonNodeKind<TNode>
	{
		public static int C { get { return NodeKind.NodeObject; } }
		public static int m { get { return NodeKind.NodeArray; } }
		public static int n { get { return NodeKind.NodeValue; } }
		public static int x { get { return NodeKind.ValueRaw; } }
		public static int s { get { return NodeKind.ValueString; } }
		public static int cwk { get { return NodeKind.ValueNumber; } }
		public static int E { get { return NodeKind.ValueReserved; } }
		public static int q { get { return NodeKind.ValueBoolean; } }
		public static int Y { get { return NodeKind.ValueNull; } }

		public string X() { return this.GetName(); }
		public void Bg(string name) { this.SetName(name); }
		public int k() { return this.GetNodeType(); }
		public void BB(int type) { this.SetNodeType(type); }
		public string H() { return this.GetValue(); }
		public void Bq(string value) { this.SetValue(value); }
		public int w() { return this.GetValueType(); }
		public void BW(int type) { this.SetValueType(type); }
		public TypedList<TNode> P() { return this.GetChildren(); }
		public TNode BF(int index) { return this.GetChild(index); }
		public void BN(TNode child) { this.AddChild(child); }
		public void d() { this.ClearChildren(); }
		public TNode e() { return this.GetParent(); }
		public void BU(TNode parent) { this.SetParent(parent); }
		public void Bo(char quote) { this.SetQuoteChar(quote); }
	}
}

namespace SqlFunctions
{
	partial class JsonNode3
	{
		/// <summary>The placeholder name of an empty key (EmptyName), under the names of the JSON readers and the XML writer.</summary>
		public static string G { get { return EmptyName; } }

		public static string DefaultName { get { return EmptyName; } }
	}
}
