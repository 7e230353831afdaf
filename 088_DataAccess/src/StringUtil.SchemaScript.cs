namespace DataAccess
{
	internal static partial class StringUtil
	{
		// DataAccessBase2.RunSchemaScript, as 087's twin (CachingDataAccess.RunSchemaScript) at the same step (the caller settles it):
		// the script's file name that the script manager is asked for ("CreateSchema.mirorel").
		public static string Y(CacheContext context, string scriptName) { return System.IO.Path.GetFileName(scriptName ?? ""); }

		// The same step: the object's name that "Invalid object name" logs, the script's name without its extension.
		public static string h(CacheContext context, string scriptName) { return System.IO.Path.GetFileNameWithoutExtension(scriptName ?? ""); }
	}
}
