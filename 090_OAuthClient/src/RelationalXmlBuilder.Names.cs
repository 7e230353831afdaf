namespace OAuthClient
{
	/// <summary>
	/// RelationalXmlBuilder's names for what its base reader holds, where XmlStreamFlatten and TableXmlBuilder read the
	/// same (the open row's path against the current element's): Y the current element's path (XmlStream.CurrentPath, t
	/// its length), and the row writer's a, the values of the row being built (OutputFlattener.GetCurrentRow).
	/// </summary>
	internal partial class RelationalXmlBuilder
	{
		protected internal XPathBuilder Y { get { return this.CurrentPath; } }
	}

	internal partial class OutputFlattener
	{
		public ItemList2 a() { return this.GetCurrentRow(); }
	}

	internal partial class XPathBuilder
	{
		public int t() { return this.Length(); }
	}
}
