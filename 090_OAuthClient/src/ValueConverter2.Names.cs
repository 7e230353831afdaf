namespace OAuthClient
{
	public static partial class StringUtil2
	{
		/// <summary>
		/// Whether a region of one text equals a region of another, case kept (ValueConverter2.ContainsKeyword: a keyword
		/// against an item of a comma list, "DATE, TIME" containing "TIME").
		/// </summary>
		public static bool D(string text, int offset, string other, int otherOffset, int length)
		{
			return offset + length <= text.Length && otherOffset + length <= other.Length && string.CompareOrdinal(text, offset, other, otherOffset, length) == 0;
		}
	}
}
