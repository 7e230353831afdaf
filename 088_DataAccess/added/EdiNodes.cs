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
