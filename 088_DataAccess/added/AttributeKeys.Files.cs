namespace DataAccess
{
	internal static partial class AttributeKeys
	{
		/// <summary>A reader of the text of a stream in the named encoding (ReadLineAction's lines and chunks).</summary>
		public static System.IO.TextReader J(StreamWrapper stream, string encoding)
		{
			return new System.IO.StreamReader((System.IO.Stream)stream, System.Text.Encoding.GetEncoding(encoding));
		}
	}
}

namespace DataAccess
{
	internal static partial class AttributeKeys
	{
		/// <summary>A name in a folder (FileCopyOperation's target of each entry).</summary>
		public static string CombinePath(string folder, string name) { return StringUtil.CombinePath(folder, name); }

		/// <summary>Whether a file name matches a mask of '*' and '?' (FileCopyOperation's file mask).</summary>
		public static bool MatchesMask(string name, string mask) { return StringUtil.WildcardMatch(mask, name, true); }
	}
}
