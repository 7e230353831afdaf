/*
 * Orders strings with string.Compare while ignoring case; a null string sorts before any non-null
 * string.
 */
namespace DataAccess
{
	using System.Collections.Generic;

	internal class CaseInsensitiveComparer : IComparer<string>
	{
		public CaseInsensitiveComparer()
		{
		}

		public int Compare(string a, string b)
		{
			return string.Compare(a, b, true);
		}
	}
}
