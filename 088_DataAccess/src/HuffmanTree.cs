/*
 * Builds a binary trie from the Huffman tables and checks whether a bit sequence spells out a
 * complete code.
 */
namespace DataAccess
{
	internal sealed class HuffmanTree
	{
		private HuffmanNode root;

		internal HuffmanTree()
		{
			root = new HuffmanNode(null, null, null);
			Build();
		}

		private void Build()
		{
			for (int i = 0; i < Huffman.GetCodeCount(); i++)
			{
				AddCode(Huffman.GetCode(i), Huffman.GetSymbol(i));
			}
		}

		/// <summary>
		/// Follows or creates one child per bit, 1 to One and anything else to Zero, and stores the
		/// symbol on the node where the code ends.
		/// </summary>
		private void AddCode(byte[] b, char d)
		{
			HuffmanNode node = root;
			for (int i = 0; i < b.Length; i++)
			{
				if (b[i] == 1)
				{
					if (node.One == null)
					{
						node.One = new HuffmanNode(node, null, null);
					}
					node = node.One;
				}
				else
				{
					if (node.Zero == null)
					{
						node.Zero = new HuffmanNode(node, null, null);
					}
					node = node.Zero;
				}
			}
			node.Symbol = d;
		}

		/// <summary>
		/// Walks b from the root; a childless end node has its symbol appended to d and gives true,
		/// otherwise false. Bits that step off the trie leave node null, and the next access throws
		/// NullReferenceException.
		/// </summary>
		public bool TryDecode(byte[] b, TextBuffer2 d)
		{
			HuffmanNode node = root;
			for (int i = 0; i < b.Length; i++)
			{
				node = ((b[i] != 1) ? node.Zero : node.One);
			}
			if (node.Zero == null && node.One == null)
			{
				d.Py(node.Symbol);
				return true;
			}
			return false;
		}
	}
}
