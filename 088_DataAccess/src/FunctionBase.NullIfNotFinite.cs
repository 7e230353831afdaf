namespace DataAccess
{
	internal abstract partial class FunctionBase
	{
		/// <summary>A result that is no finite number is null (LOG, LOG10): i, 087's SqlFunctionBase.NullIfNotFinite, under the
		/// name these functions call.</summary>
		protected object ConvertRet(double value) { return i(value); }
	}

	internal static partial class StringUtil
	{
		/// <summary>The text without its leading blanks, null for null (LTRIM; 087's StringUtil2.oD).</summary>
		public static string Md(string text) { return text == null ? null : text.TrimStart(); }
	}
}
