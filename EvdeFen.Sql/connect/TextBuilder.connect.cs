namespace SqlFunctions
{
	public partial class TextBuilder
	{
		/// <summary>The position of the last occurrence of the text, -1 when there is none.</summary>
		public int LastIndexOf(string value)
		{
			return builder.ToString().LastIndexOf(value, System.StringComparison.Ordinal);
		}
	}
}
