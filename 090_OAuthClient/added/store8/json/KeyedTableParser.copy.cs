// Copy of the part of KeyedTableParser (src/JsonGetOperation2.cs, out of the build) that src/DmD.cs calls: the
// parser's type and SetKeyPrefix, the value of a key in the current row (DataRequestBase reads the result code and
// error of a JSON answer by it). JsonGetOperation2.cs waits on members no caller or twin explains (README, its row);
// this copy goes when that file builds. Until then no parser of this build is a KeyedTableParser.
using MelmeTro;

namespace OAuthClient
{
	internal class KeyedTableParser : JsonStreamFlatten2
	{
		public KeyedTableParser(MIRORELContext context) : base(context)
		{
		}

		public string SetKeyPrefix(string s)
		{
			if (ValueBuilder.g().ContainsKey(s))
			{
				ItemList2 vector = ValueBuilder.a();
				if (vector.D() > 0)
				{
					int pos = (int)ValueBuilder.g().k(s);
					// The stored position is checked against the current row's length because a
					// row can be shorter than the position recorded for the key.
					if (pos < vector.D())
					{
						if (vector.q(pos) is ItemList2)
						{
							return (string)((ItemList2)vector.q(pos)).q(0);
						}
						else
						{
							return (string)vector.q(pos);
						}
					}
				}
			}
			return null;
		}
	}
}
