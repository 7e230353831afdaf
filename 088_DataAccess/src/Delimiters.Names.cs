namespace DataAccess
{
	/// <summary>
	/// Delimiters under the names EdiDocumentWriter's delimiter properties call (ComponentDelimiter, ElementDelimiter,
	/// SegmentDelimiter, RepetitionChar, ReleaseChar), each joined to the accessor of the same character.
	/// </summary>
	internal static class DelimitersNames
	{
		public static char GetComponentDelimiter(this Delimiters d) { return d.GetComponentSeparator(); }
		public static void SetComponentDelimiter(this Delimiters d, char c) { d.SetComponentSeparator(c); }
		public static char GetElementDelimiter(this Delimiters d) { return d.GetElementSeparator(); }
		public static void SetElementDelimiter(this Delimiters d, char c) { d.SetElementSeparator(c); }
		public static char GetSegmentDelimiter(this Delimiters d) { return d.GetSegmentTerminator(); }
		public static void SetSegmentDelimiter(this Delimiters d, char c) { d.SetSegmentTerminator(c); }
		public static char GetRepetitionChar(this Delimiters d) { return d.GetRepetitionSeparator(); }
		public static void SetRepetitionChar(this Delimiters d, char c) { d.SetRepetitionSeparator(c); }
		public static char GetReleaseChar(this Delimiters d) { return d.GetReleaseCharacter(); }
		public static void SetReleaseChar(this Delimiters d, char c) { d.SetReleaseCharacter(c); }
	}
}
