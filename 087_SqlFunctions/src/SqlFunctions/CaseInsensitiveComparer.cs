/*
 * Orders strings alphabetically while ignoring letter case, via string.Compare.
 */
using System.Collections.Generic;

namespace SqlFunctions
{
	internal class CaseInsensitiveComparer : IComparer<string>
	{
		public int Compare(string x, string y)
		{
			return string.Compare(x, y, true);
		}
	}
}
