using System.IO;

namespace SqlFunctions
{
	/// <summary>CachingDataAccess.RunSchemaScript's two names of EvdeFen.Sql's StringUtil2, static extensions.
	/// No part or twin defines them (088's DataAccessBase2 calls StringUtil.Y/h, 090's DataAccessBase3 GetScriptPath/GetScriptName,
	/// none of them defined): the call site looks the script up by the first and logs the second as the object name.</summary>
	internal static class StringUtil2Scripts
	{
		extension(StringUtil2)
		{
			// 090's StringUtil2.GetScriptPath (from its call site): the script's file name, as the schema registry lists it
			public static string G(ConnectionProperties context, string name)
			{
				return name;
			}

			// 090's StringUtil2.GetScriptName (from its call site): the object's name, the script's file name without its extension
			public static string i(ConnectionProperties context, string name)
			{
				return name == null ? null : Path.GetFileNameWithoutExtension(name);
			}
		}
	}
}
