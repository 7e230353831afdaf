/*
 * Node of a binary trie: one child per bit value, a parent link, and a symbol used on leaves.
 */
namespace DataAccess
{
	internal sealed class HuffmanNode
	{
		public HuffmanNode Zero;

		public HuffmanNode One;

		public HuffmanNode Parent;

		public char Symbol;

		/// <summary>
		/// Argument order is parent, then the Zero child, then the One child.
		/// </summary>
		internal HuffmanNode(HuffmanNode a, HuffmanNode b, HuffmanNode d)
		{
			Zero = b;
			One = d;
			Parent = a;
		}
	}
}
