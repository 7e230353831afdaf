/*
 * Converts between strings and a bit-packed form using a prefix code table: codes holds one bit
 * array per entry, and symbols holds the character at the same index. The static initializer runs
 * Initialize once. It fills both lists and then builds a HuffmanTree, which reads them back
 * through GetCodeCount, GetCode and GetSymbol, so the tree must be created last. Encode writes
 * each character's code most significant bit first and pads the last byte with ones. Decode feeds
 * bits one at a time to the tree, appending a character whenever a leaf is reached.
 */
using System;

namespace DataAccess
{
	internal sealed class Huffman
	{
		/// <summary>
		/// Each element is a byte[] of 0s and 1s, one item per code bit, in the order the bits are
		/// written.
		/// </summary>
		private static ObjectList3 codes;

		/// <summary>
		/// Boxed chars; symbols[i] is the character for codes[i], so the two lists must keep the
		/// same length and matching order.
		/// </summary>
		private static ObjectList3 symbols;

		/// <summary>
		/// Built from codes and symbols at the end of Initialize and used only by Decode.
		/// </summary>
		private static HuffmanTree tree;

		/// <summary>
		/// Runs Initialize when the type is first initialized; the field is still false during that
		/// call, so the tables really are built.
		/// </summary>
		private static bool initialized = Initialize();

		internal static bool Initialize()
		{
			if (initialized)
			{
				return initialized;
			}
			// Set before building, so a nested call made while the tables are being filled returns
			// at once instead of starting over.
			initialized = true;
			codes = new ObjectList3();
			symbols = new ObjectList3();
			codes.Add(new byte[6] { 0, 1, 0, 1, 0, 0 });
			codes.Add(new byte[10] { 1, 1, 1, 1, 1, 1, 1, 0, 0, 0 });
			codes.Add(new byte[10] { 1, 1, 1, 1, 1, 1, 1, 0, 0, 1 });
			codes.Add(new byte[12]
			{
				1, 1, 1, 1, 1, 1, 1, 1, 1, 0,
				1, 0
			});
			codes.Add(new byte[13]
			{
				1, 1, 1, 1, 1, 1, 1, 1, 1, 1,
				0, 0, 1
			});
			codes.Add(new byte[6] { 0, 1, 0, 1, 0, 1 });
			codes.Add(new byte[8] { 1, 1, 1, 1, 1, 0, 0, 0 });
			codes.Add(new byte[11]
			{
				1, 1, 1, 1, 1, 1, 1, 1, 0, 1,
				0
			});
			codes.Add(new byte[10] { 1, 1, 1, 1, 1, 1, 1, 0, 1, 0 });
			codes.Add(new byte[10] { 1, 1, 1, 1, 1, 1, 1, 0, 1, 1 });
			codes.Add(new byte[8] { 1, 1, 1, 1, 1, 0, 0, 1 });
			codes.Add(new byte[11]
			{
				1, 1, 1, 1, 1, 1, 1, 1, 0, 1,
				1
			});
			codes.Add(new byte[8] { 1, 1, 1, 1, 1, 0, 1, 0 });
			codes.Add(new byte[6] { 0, 1, 0, 1, 1, 0 });
			codes.Add(new byte[6] { 0, 1, 0, 1, 1, 1 });
			codes.Add(new byte[6] { 0, 1, 1, 0, 0, 0 });
			codes.Add(new byte[5]);
			codes.Add(new byte[5] { 0, 0, 0, 0, 1 });
			codes.Add(new byte[5] { 0, 0, 0, 1, 0 });
			codes.Add(new byte[6] { 0, 1, 1, 0, 0, 1 });
			codes.Add(new byte[6] { 0, 1, 1, 0, 1, 0 });
			codes.Add(new byte[6] { 0, 1, 1, 0, 1, 1 });
			codes.Add(new byte[6] { 0, 1, 1, 1, 0, 0 });
			codes.Add(new byte[6] { 0, 1, 1, 1, 0, 1 });
			codes.Add(new byte[6] { 0, 1, 1, 1, 1, 0 });
			codes.Add(new byte[6] { 0, 1, 1, 1, 1, 1 });
			codes.Add(new byte[7] { 1, 0, 1, 1, 1, 0, 0 });
			codes.Add(new byte[8] { 1, 1, 1, 1, 1, 0, 1, 1 });
			codes.Add(new byte[15]
			{
				1, 1, 1, 1, 1, 1, 1, 1, 1, 1,
				1, 1, 1, 0, 0
			});
			codes.Add(new byte[6] { 1, 0, 0, 0, 0, 0 });
			codes.Add(new byte[12]
			{
				1, 1, 1, 1, 1, 1, 1, 1, 1, 0,
				1, 1
			});
			codes.Add(new byte[10] { 1, 1, 1, 1, 1, 1, 1, 1, 0, 0 });
			codes.Add(new byte[13]
			{
				1, 1, 1, 1, 1, 1, 1, 1, 1, 1,
				0, 1, 0
			});
			codes.Add(new byte[6] { 1, 0, 0, 0, 0, 1 });
			codes.Add(new byte[7] { 1, 0, 1, 1, 1, 0, 1 });
			codes.Add(new byte[7] { 1, 0, 1, 1, 1, 1, 0 });
			codes.Add(new byte[7] { 1, 0, 1, 1, 1, 1, 1 });
			codes.Add(new byte[7] { 1, 1, 0, 0, 0, 0, 0 });
			codes.Add(new byte[7] { 1, 1, 0, 0, 0, 0, 1 });
			codes.Add(new byte[7] { 1, 1, 0, 0, 0, 1, 0 });
			codes.Add(new byte[7] { 1, 1, 0, 0, 0, 1, 1 });
			codes.Add(new byte[7] { 1, 1, 0, 0, 1, 0, 0 });
			codes.Add(new byte[7] { 1, 1, 0, 0, 1, 0, 1 });
			codes.Add(new byte[7] { 1, 1, 0, 0, 1, 1, 0 });
			codes.Add(new byte[7] { 1, 1, 0, 0, 1, 1, 1 });
			codes.Add(new byte[7] { 1, 1, 0, 1, 0, 0, 0 });
			codes.Add(new byte[7] { 1, 1, 0, 1, 0, 0, 1 });
			codes.Add(new byte[7] { 1, 1, 0, 1, 0, 1, 0 });
			codes.Add(new byte[7] { 1, 1, 0, 1, 0, 1, 1 });
			codes.Add(new byte[7] { 1, 1, 0, 1, 1, 0, 0 });
			codes.Add(new byte[7] { 1, 1, 0, 1, 1, 0, 1 });
			codes.Add(new byte[7] { 1, 1, 0, 1, 1, 1, 0 });
			codes.Add(new byte[7] { 1, 1, 0, 1, 1, 1, 1 });
			codes.Add(new byte[7] { 1, 1, 1, 0, 0, 0, 0 });
			codes.Add(new byte[7] { 1, 1, 1, 0, 0, 0, 1 });
			codes.Add(new byte[7] { 1, 1, 1, 0, 0, 1, 0 });
			codes.Add(new byte[8] { 1, 1, 1, 1, 1, 1, 0, 0 });
			codes.Add(new byte[7] { 1, 1, 1, 0, 0, 1, 1 });
			codes.Add(new byte[8] { 1, 1, 1, 1, 1, 1, 0, 1 });
			codes.Add(new byte[13]
			{
				1, 1, 1, 1, 1, 1, 1, 1, 1, 1,
				0, 1, 1
			});
			codes.Add(new byte[19]
			{
				1, 1, 1, 1, 1, 1, 1, 1, 1, 1,
				1, 1, 1, 1, 1, 0, 0, 0, 0
			});
			codes.Add(new byte[13]
			{
				1, 1, 1, 1, 1, 1, 1, 1, 1, 1,
				1, 0, 0
			});
			codes.Add(new byte[14]
			{
				1, 1, 1, 1, 1, 1, 1, 1, 1, 1,
				1, 1, 0, 0
			});
			codes.Add(new byte[6] { 1, 0, 0, 0, 1, 0 });
			codes.Add(new byte[15]
			{
				1, 1, 1, 1, 1, 1, 1, 1, 1, 1,
				1, 1, 1, 0, 1
			});
			codes.Add(new byte[5] { 0, 0, 0, 1, 1 });
			codes.Add(new byte[6] { 1, 0, 0, 0, 1, 1 });
			codes.Add(new byte[5] { 0, 0, 1, 0, 0 });
			codes.Add(new byte[6] { 1, 0, 0, 1, 0, 0 });
			codes.Add(new byte[5] { 0, 0, 1, 0, 1 });
			codes.Add(new byte[6] { 1, 0, 0, 1, 0, 1 });
			codes.Add(new byte[6] { 1, 0, 0, 1, 1, 0 });
			codes.Add(new byte[6] { 1, 0, 0, 1, 1, 1 });
			codes.Add(new byte[5] { 0, 0, 1, 1, 0 });
			codes.Add(new byte[7] { 1, 1, 1, 0, 1, 0, 0 });
			codes.Add(new byte[7] { 1, 1, 1, 0, 1, 0, 1 });
			codes.Add(new byte[6] { 1, 0, 1, 0, 0, 0 });
			codes.Add(new byte[6] { 1, 0, 1, 0, 0, 1 });
			codes.Add(new byte[6] { 1, 0, 1, 0, 1, 0 });
			codes.Add(new byte[5] { 0, 0, 1, 1, 1 });
			codes.Add(new byte[6] { 1, 0, 1, 0, 1, 1 });
			codes.Add(new byte[7] { 1, 1, 1, 0, 1, 1, 0 });
			codes.Add(new byte[6] { 1, 0, 1, 1, 0, 0 });
			codes.Add(new byte[5] { 0, 1, 0, 0, 0 });
			codes.Add(new byte[5] { 0, 1, 0, 0, 1 });
			codes.Add(new byte[6] { 1, 0, 1, 1, 0, 1 });
			codes.Add(new byte[7] { 1, 1, 1, 0, 1, 1, 1 });
			codes.Add(new byte[7] { 1, 1, 1, 1, 0, 0, 0 });
			codes.Add(new byte[7] { 1, 1, 1, 1, 0, 0, 1 });
			codes.Add(new byte[7] { 1, 1, 1, 1, 0, 1, 0 });
			codes.Add(new byte[7] { 1, 1, 1, 1, 0, 1, 1 });
			codes.Add(new byte[15]
			{
				1, 1, 1, 1, 1, 1, 1, 1, 1, 1,
				1, 1, 1, 1, 0
			});
			codes.Add(new byte[11]
			{
				1, 1, 1, 1, 1, 1, 1, 1, 1, 0,
				0
			});
			codes.Add(new byte[14]
			{
				1, 1, 1, 1, 1, 1, 1, 1, 1, 1,
				1, 1, 0, 1
			});
			codes.Add(new byte[13]
			{
				1, 1, 1, 1, 1, 1, 1, 1, 1, 1,
				1, 0, 1
			});
			// Symbols run in character order from space to tilde; each Add must line up with the
			// code added at the same position above.
			symbols.Add(' ');
			symbols.Add('!');
			symbols.Add('"');
			symbols.Add('#');
			symbols.Add('$');
			symbols.Add('%');
			symbols.Add('&');
			symbols.Add('\'');
			symbols.Add('(');
			symbols.Add(')');
			symbols.Add('*');
			symbols.Add('+');
			symbols.Add(',');
			symbols.Add('-');
			symbols.Add('.');
			symbols.Add('/');
			symbols.Add('0');
			symbols.Add('1');
			symbols.Add('2');
			symbols.Add('3');
			symbols.Add('4');
			symbols.Add('5');
			symbols.Add('6');
			symbols.Add('7');
			symbols.Add('8');
			symbols.Add('9');
			symbols.Add(':');
			symbols.Add(';');
			symbols.Add('<');
			symbols.Add('=');
			symbols.Add('>');
			symbols.Add('?');
			symbols.Add('@');
			symbols.Add('A');
			symbols.Add('B');
			symbols.Add('C');
			symbols.Add('D');
			symbols.Add('E');
			symbols.Add('F');
			symbols.Add('G');
			symbols.Add('H');
			symbols.Add('I');
			symbols.Add('J');
			symbols.Add('K');
			symbols.Add('L');
			symbols.Add('M');
			symbols.Add('N');
			symbols.Add('O');
			symbols.Add('P');
			symbols.Add('Q');
			symbols.Add('R');
			symbols.Add('S');
			symbols.Add('T');
			symbols.Add('U');
			symbols.Add('V');
			symbols.Add('W');
			symbols.Add('X');
			symbols.Add('Y');
			symbols.Add('Z');
			symbols.Add('[');
			symbols.Add('\\');
			symbols.Add(']');
			symbols.Add('^');
			symbols.Add('_');
			symbols.Add('`');
			symbols.Add('a');
			symbols.Add('b');
			symbols.Add('c');
			symbols.Add('d');
			symbols.Add('e');
			symbols.Add('f');
			symbols.Add('g');
			symbols.Add('h');
			symbols.Add('i');
			symbols.Add('j');
			symbols.Add('k');
			symbols.Add('l');
			symbols.Add('m');
			symbols.Add('n');
			symbols.Add('o');
			symbols.Add('p');
			symbols.Add('q');
			symbols.Add('r');
			symbols.Add('s');
			symbols.Add('t');
			symbols.Add('u');
			symbols.Add('v');
			symbols.Add('w');
			symbols.Add('x');
			symbols.Add('y');
			symbols.Add('z');
			symbols.Add('{');
			symbols.Add('|');
			symbols.Add('}');
			symbols.Add('~');
			// Must stay after both lists are complete, because the HuffmanTree constructor walks
			// them by index to build its trie.
			tree = new HuffmanTree();
			return initialized;
		}

		public static int GetCodeCount()
		{
			return codes.Count;
		}

		public static byte[] GetCode(int b)
		{
			return (byte[])codes[b];
		}

		public static char GetSymbol(int b)
		{
			return (char)symbols[b];
		}

		/// <summary>
		/// The result holds the total code bits rounded up to whole bytes; an empty string places
		/// no bits and adds no padding byte.
		/// </summary>
		public static byte[] Encode(string b)
		{
			ByteBuilder builder = new ByteBuilder();
			// num is the next bit position in the byte being built, with 0 as the high bit, and b2
			// holds the bits placed so far.
			int num = 0;
			byte b2 = 0;
			for (int i = 0; i < b.Length; i++)
			{
				int num2 = symbols.IndexOf(b[i]);
				// Characters absent from symbols produce no bits, so they do not survive a round
				// trip through Decode.
				if (num2 < 0)
				{
					continue;
				}
				byte[] array = (byte[])codes[num2];
				byte[] array2 = array;
				foreach (byte b3 in array2)
				{
					if (b3 == 1)
					{
						// Only 1 bits need setting, since b2 starts at 0. For example, code 1,0,1
						// starting from num = 0 sets bits 7 and 5, leaving b2 = 0xA0 and num = 3.
						b2 = (byte)(b2 | (byte)(1 << 7 - num));
					}
					num++;
					// A code may straddle two bytes, which is why num and b2 carry over from one
					// character to the next.
					if (num == 8)
					{
						builder.f(b2);
						b2 = 0;
						num = 0;
					}
				}
			}
			if (num != 0)
			{
				// Leftover positions are filled with 1s: with num = 3, bits 4 down to 0 are set,
				// so a partial 0xA0 becomes 0xBF.
				for (int j = num; j < 8; j++)
				{
					b2 = (byte)(b2 | (byte)(1 << 7 - j));
				}
				builder.f(b2);
			}
			return builder.g();
		}

		/// <summary>
		/// Walks every bit of b, most significant first, gathering the bits of the current code and
		/// restarting whenever the tree reports a complete code.
		/// </summary>
		public static string Decode(byte[] b)
		{
			TextBuffer2 text = new TextBuffer2();
			ByteBuilder bits = new ByteBuilder();
			for (int i = 0; i < b.Length; i++)
			{
				for (int j = 0; j < 8; j++)
				{
					if ((b[i] & (1 << 7 - j)) > 0)
					{
						bits.D(1);
					}
					else
					{
						bits.D(0);
					}
					// Each call rewalks the trie from the root over all bits gathered so far; on
					// success the character has been appended and a fresh collection begins.
					if (tree.TryDecode(bits.g(), text))
					{
						bits = new ByteBuilder();
					}
				}
			}
			// Bits still gathered when the input ends never completed a code, and they are
			// discarded without error.
			return text.S();
		}
	}
}
