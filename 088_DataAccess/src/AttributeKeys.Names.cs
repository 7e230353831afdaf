namespace DataAccess
{
	internal static partial class AttributeKeys
	{
		/// <summary>Whether the text is an integer (the enum keyword's range "1..10" counts by numbers, "a..e" by letters).</summary>
		public static bool oU(string text) { return StringUtil.IsInteger(text); }
		/// <summary>The integer of the text (a range's bound once oU has said it is one).</summary>
		public static int x(string text) { return int.Parse(text, System.Globalization.CultureInfo.InvariantCulture); }
	}
}
