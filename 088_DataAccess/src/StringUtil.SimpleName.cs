namespace DataAccess
{
	internal static partial class StringUtil
	{
		/// <summary>A text as a simple name: letters and digits kept, any other character '_', as CreateSchemaOperation's
		/// simple names and the formula column names of 087's and 089's twins (QueryRewriter.f, FormulaName) read it.</summary>
		public static string aO(string text)
		{
			System.Text.StringBuilder simple = new System.Text.StringBuilder();
			foreach (char c in text ?? "")
			{
				simple.Append(char.IsLetterOrDigit(c) ? c : '_');
			}
			return simple.ToString();
		}
	}
}
