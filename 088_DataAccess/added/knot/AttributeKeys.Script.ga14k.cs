namespace DataAccess
{
	internal static partial class AttributeKeys
	{
		/// <summary>The file name of a script's path (ScriptElement and InfoProvider name a script's info by it; 087's MirorelUtils.GetResolvedFileName, whose "~" host path 088's document context does not map).</summary>
		public static string n(string path)
		{
			return System.IO.Path.GetFileName(path);
		}
	}
}
