namespace DataAccess
{
	internal sealed partial class FeedInfo
	{
		// The methods (f()) under the name SchemaFileConnection reads the script's allowed HTTP methods by
		public string k { get { return f(); } }
	}

	internal static class ScriptElementNames
	{
		// GetInfo under the name SchemaFileConnection reads a script's info block by
		public static FeedInfo V(this ScriptElement script) { return script.GetInfo(); }
	}
}
