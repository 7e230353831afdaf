namespace SqlFunctions
{
	internal partial interface ConnectionProperties
	{
		/// <summary>The count of an input's values (SchemaScriptBase's column lists): 090's twin CreateSchemaBaseOperation calls
		/// GetInputCount at the same place, its input item's attribute count, as GetCount(key) of the input item (BB) is here.</summary>
		int NW(string name) { return this.BB().GetCount(name); }
	}
}
