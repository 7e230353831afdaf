namespace SqlFunctions
{
	/// <summary>The node kinds under the names that the structured-value builder of db2.cs uses: E for the array that
	/// EnterScope opens (closed by "]": JsonStreamRow's FinishAll), r for the object that EnterValue opens (closed by
	/// "}": CloseAll) and W for a name-value pair (AddPair).</summary>
	partial class NodeKind
	{
		public static int E { get { return NodeArray; } }

		public static int r { get { return NodeObject; } }

		public static int W { get { return NodeValue; } }
	}
}
